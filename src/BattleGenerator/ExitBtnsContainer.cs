/*
 * Chooses which exit buttons the result screen shows. Tournament buttons appear when the last
 * result handler reports GameProgress above zero. Single-battle buttons appear otherwise,
 * including when there is no last result or no start parameters.
 */
using UnityEngine;

namespace BattleGenerator
{
    public class ExitBtnsContainer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _btnsForTournament;

        [SerializeField]
        private GameObject _btnsForSingle;

        private void OnEnable()
        {
            if (StaticBattleGenerator.LastResult != null
                && StaticBattleGenerator.LastResult.StartParams != null
                && StaticBattleGenerator.LastResult.StartParams.ResultHandler.GameProgress > 0)
            {
                _btnsForSingle.SetActive(false);
                _btnsForTournament.SetActive(true);
            }
            else
            {
                _btnsForSingle.SetActive(true);
                _btnsForTournament.SetActive(false);
            }
        }
    }
}
