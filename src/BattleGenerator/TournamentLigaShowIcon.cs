/*
 * Shows the icon for a league, either the current one shifted by _offset or one fixed through
 * SetLiga, and tints it when the league is at or past the last sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class TournamentLigaShowIcon : MonoBehaviour
    {
        [SerializeField]
        private int _offset;

        [SerializeField]
        private Sprite[] _icons = new Sprite[3];

        [SerializeField]
        private Color[] _colors;

        /// <summary>
        /// -1 means follow current progress; any value from 0 up, set through SetLiga, overrides
        /// it.
        /// </summary>
        private int _targetLiga = -1;

        public void SetLiga(int liga)
        {
            _targetLiga = liga;

            OnEnable();
        }

        private void OnEnable()
        {
            int liga = TournamentAdapterStatic.GetCurrentLigaNum() + _offset;
            if (_targetLiga >= 0)
            {
                liga = _targetLiga;

                // Clearing _offset also changes the PlayerPrefs key read below, and it stays
                // cleared even if the league is later reset to -1.
                _offset = 0;
            }

            // Clamped, so for example league 7 with 3 icons uses the last icon.
            GetComponent<Image>().sprite = _icons[Mathf.Clamp(liga, 0, _icons.Length - 1)];

            // From the last icon onward, colour tells leagues apart, read from a PlayerPrefs index
            // (default 0); below it the icon is not tinted.
            if (liga >= _icons.Length - 1)
            {
                GetComponent<Image>().color = _colors[PlayerPrefs.GetInt("afterStoryColor" + _offset, 0)];
            }
            else
            {
                GetComponent<Image>().color = Color.white;
            }
        }
    }
}
