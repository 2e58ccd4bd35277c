/*
 * On enable, writes the size of one side of the current tournament battle into this Text: the
 * player's side when _cmd is 1, the opposing side otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator {
    public class TournamentShowCmdCount : MonoBehaviour
    {
        [SerializeField]
        private int _cmd = 2;

        private void OnEnable()
        {
            // More than one EnemiesDM entry means the player stands alone, so that side is 1 and
            // the enemy count is EnemiesDM.Length. Otherwise the sizes come from Allies plus the
            // player, and from AnemiesCmd.
            if (_cmd == 1)
            {
                if (TournamentAdapterStatic.GetCurrentBattle().EnemiesDM.Length > 1)
                {
                    GetComponent<Text>().text = "1";
                }
                else
                {
                    GetComponent<Text>().text = string.Empty + (TournamentAdapterStatic.GetCurrentBattle().Allies.Length + 1);
                }
            }
            else
            {
                if (TournamentAdapterStatic.GetCurrentBattle().EnemiesDM.Length > 1)
                {
                    GetComponent<Text>().text = string.Empty + TournamentAdapterStatic.GetCurrentBattle().EnemiesDM.Length;
                }
                else
                {
                    GetComponent<Text>().text = string.Empty + TournamentAdapterStatic.GetCurrentBattle().AnemiesCmd.Length;
                }
            }
        }
    }
}
