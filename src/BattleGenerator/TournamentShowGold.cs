/*
 * Shows the current tournament battle's gold reward in this Text on enable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class TournamentShowGold : MonoBehaviour
    {
        private void OnEnable()
        {
            GetComponent<Text>().text = TournamentAdapterStatic.GetCurrentBattle().GoldReward.ToString();
        }
    }
}
