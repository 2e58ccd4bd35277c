using UnityEngine;
using AdapterRPGtoTPC;
using DZ_RPG_Engine;

public class MainCharacterSpawner : MonoBehaviour {

    // Use this for initialization
    void Awake () {
        // Runs in Awake so the character is placed at this transform before any Start runs.
        StaticCharacterCustomizator.LoadCharOnScene(transform.position, transform.rotation);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
