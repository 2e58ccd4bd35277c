/*
 * Every frame, shows the survival phase as a one-based count out of a fixed three, followed by the
 * localized word for phase.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class ShowerCurrentSurvivalState : MonoBehaviour
    {
        public SurvivalSpawnSystem SurvivalSpawnSystem;

        private Text _text;

        void Start()
        {
            _text = GetComponent<Text>();
        }


        void Update()
        {
            // CurrentPhase 0 renders as "1/3 " plus the localized text.
            var text = string.Format("{0}/{1} {2}", SurvivalSpawnSystem.CurrentPhase + 1, 3, XLocalization.Get("Phase"));

            _text.text = text;
        }
    }
}
