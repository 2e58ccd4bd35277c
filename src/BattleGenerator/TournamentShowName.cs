using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    /// <summary>
    /// Shows the current battle's localized name when enabled.
    /// </summary>
    public class TournamentShowName : MonoBehaviour
    {
        public TournamentShowName()
        {
        }

        private void OnEnable()
        {
            GetComponent<Text>().text = XLocalization.Get(TournamentAdapterStatic.GetCurrentBattle().Name);
        }
    }
}
