/*
 * Drops the cached game data on destroy, forcing a reload.
 */
using UnityEngine;

public class SerialTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
	    
	}


	void OnDestroy () {
        GameData.Unload();
	}

	void Save(){
		GameData.GetGameData().Save ();
	}
}
