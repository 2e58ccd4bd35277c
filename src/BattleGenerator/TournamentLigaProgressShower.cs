/*
 * On enable, fills this Image by the fraction of the current league already played, and writes the
 * number of battles played and the league's total into two texts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class TournamentLigaProgressShower : MonoBehaviour
    {
        [SerializeField]
        private Text _text;
        [SerializeField]
        private Text _text1;

        private void OnEnable()
        {
            GetComponent<Image>().fillAmount = TournamentAdapterStatic.GetCurrentLigaProgress();
            _text.text = string.Empty + TournamentAdapterStatic.GetCurrentLigaBattleIndex();

            _text1.text = string.Empty + TournamentAdapterStatic.GetCurrentLigaBattlesCount();
        }
    }
}
