/*
 * Loads the customizable character at this object's position and rotation. One second later, and
 * then every two seconds, it dresses the character in a random object from all RPG objects.
 */
using UnityEngine;
using DZ_RPG_Engine;

public class TestCharacterC : MonoBehaviour
{

	// Use this for initialization
	void Start () {
        StaticCharacterCustomizator.LoadCharOnScene(transform.position, transform.rotation);
        InvokeRepeating("Work", 1, 2);
    }

    void Work () {
        RPGGameObject[] objs = RPGObjectsAsset.Instance.GetAll();

        // The upper bound of the integer Random.Range is exclusive, so any index in the array can
        // be picked.
        StaticCharacterCustomizator.ClothObject(objs[Random.Range(0, objs.Length)]);
    }
}
