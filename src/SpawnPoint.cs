/*
 * Spawns characters of one faction around this point. Start creates _count characters, and Spawn
 * places each one at a random offset, may dress it in armor, then creates its scene object and
 * scales that object's parent by 0.95 to 1.05.
 */
using UnityEngine;
using DZ_RPG_Engine;

public class SpawnPoint : MonoBehaviour
{
    [SerializeField]
    bool _controlledByUser = false;
    [SerializeField]
    int _fraction = 1;
    [SerializeField]
    int _count = 2;

    public int Fraction { get { return _fraction; } }

    void Start()
    {
        for (int i = 0; i < _count; i++)
        {
            Spawn(new DZ_RPG_Engine.HumanCharacter(transform.position, transform.rotation,
                                                   Random.Range(0, 5), 10, 80));
        }
    }

    public void Spawn(DZ_RPG_Engine.HumanCharacter humanData)
    {
        humanData.FractionMask = _fraction;

        // Integer Random.Range excludes its maximum, so the offsets run from -3 to 2 on X and on
        // Z.
        humanData.Position = transform.position + new Vector3(Random.Range(-3, 3), 0, Random.Range(-3, 3));
        humanData.Orientation = transform.rotation;
        // About nine characters in ten get armor. Each tier test draws a new random value, and
        // faction 2 adds 3 to the armor's integer argument.
        if (Random.value > 0.1f)
        {
            var plus =0;
            if (humanData.FractionMask == 2) plus = 3;
            if (Random.value > 0.66f)
            {
                humanData.ClosedOnHuman.TryCarryObject(DZ_RPG_Engine.CarringType.Clothes,
                             new DZ_RPG_Engine.ClothArmor(Vector3.zero, new Quaternion(), 0.5f, 1+plus, 5f));
            }
            else
            if (Random.value > 0.33f)
            {
                humanData.ClosedOnHuman.TryCarryObject(DZ_RPG_Engine.CarringType.Clothes,
                             new DZ_RPG_Engine.ClothArmor(Vector3.zero, new Quaternion(), 0.3f, 0 + plus, 5f));
            }
            else
            {
                humanData.ClosedOnHuman.TryCarryObject(DZ_RPG_Engine.CarringType.Clothes,
                             new DZ_RPG_Engine.ClothArmor(Vector3.zero, new Quaternion(), 0.7f, 2 + plus, 5f));
            }
        }


        var RPGObj = AdapterRPGtoTPC.SpawnerRPGObjects.Spawn(humanData);

        RPGObj.ObjTransform.parent.localScale = Vector3.one * Random.Range(0.95f, 1.05f);
    }

    // Update is called once per frame
    void Update()
    {

    }

}
