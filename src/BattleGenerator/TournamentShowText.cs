/*
 * Shows the localized story text of the current tournament battle in this Text when enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator {
    public class TournamentShowText : MonoBehaviour
    {
        private void OnEnable()
        {
            GetComponent<Text>().text = XLocalization.Get(TournamentAdapterStatic.GetCurrentBattle().Hystory);
        }
    }
}
