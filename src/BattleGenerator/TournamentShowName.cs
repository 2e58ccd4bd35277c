/*
 * Shows the localized name of the current tournament battle in this Text on enable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class TournamentShowName : MonoBehaviour
    {
        private void OnEnable()
        {
            GetComponent<Text>().text = XLocalization.Get(TournamentAdapterStatic.GetCurrentBattle().Name);
        }
    }
}
