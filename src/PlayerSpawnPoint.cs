/*
 * Places the main character at this transform when the scene starts. It sets fraction mask 1,
 * copies position and rotation, restores full health and spawns the character. It then tags as
 * Player the first mixamorig:Head child that has a Rigidbody.
 */
#region

using AdapterRPGtoTPC;
using DZ_RPG_Engine;
using UnityEngine;

#endregion

public class PlayerSpawnPoint : MonoBehaviour
{
    private void Start()
    {
        Spawn(GameData.GetGameData().MainCharacter);
    }

    public void Spawn(HumanCharacter humanData)
    {
        humanData.FractionMask = 1;
        humanData.Position = transform.position;
        humanData.Orientation = transform.rotation;
        humanData.CurrentHealth = humanData.MaxHealth;

        TPC_Controller.DZInteractiveObject.InteractiveObject player;
        player = SpawnerRPGObjects.Spawn(humanData);
        var child = player.ObjTransform.parent.GetComponentsInChildren<Transform>();
        foreach (var t in child)
        {
            if (t.name == "mixamorig:Head" && t.GetComponent<Rigidbody>() != null)
            {
                t.gameObject.tag = "Player";
                break;
            }
        }
    }

    private void Update()
    {
    }
}
