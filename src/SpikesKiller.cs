/*
 * Kills any Human that falls below this object's height. Starting one second after Start and then
 * once a second, it scans every interactive object. It gives each living Human below this object's
 * y a damage interaction built with 1000 and Vector3.up.
 */
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;

public class SpikesKiller : MonoBehaviour
{
    private void Start()
    {
        InvokeRepeating("Check", 1, 1);
    }
    private void Check()
    {

        foreach (InteractiveObject interactiveObject in InteractiveObject.GetAll())
        {
            Human human = interactiveObject as Human;
            if(human != null)
            {
                if(human.ObjTransform.position.y < transform.position.y)
                {
                    AdapterRPGtoTPC.HumanAdapter hm = human.ObjTransform.GetComponent<AdapterRPGtoTPC.HumanAdapter>();
                    // Humans whose RPG health is already 0 or less are skipped, so a dead body is
                    // not hit again every second.
                    if(hm != null && hm.HumanRPGObject.CurrentHealth > 0)
                    {
                        DamageParameters damage = new DamageParameters(human, 1000, Vector3.up, human.ObjTransform.position, 0);
                        human.AddActiveInteraction(new DamageInteraction(null, damage, null, human));
                    }
                }
            }
        }
    }
}
