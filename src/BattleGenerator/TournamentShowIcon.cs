/*
 * Puts the current tournament battle's icon into this Image each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class TournamentShowIcon : MonoBehaviour
    {
        private void OnEnable()
        {
            GetComponent<Image>().sprite = TournamentAdapterStatic.GetCurrentBattle().Icon;
        }
    }
}
