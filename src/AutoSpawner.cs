using UnityEngine;

public class AutoSpawner : MonoBehaviour {
	void Start () {
		// Spawns once a second after start, then every 50 seconds, using the BotConfigurator on
		// the same GameObject.
		InvokeRepeating ("Work", 1F, 50F);
	}
	
	// Update is called once per frame
	void Update () {

	}

	void Work(){
		GetComponent<BotConfigurator> ().Spawn ();
	}
}
