/*
 * Every frame, writes a number into the Text component on the same GameObject. If a survival spawn
 * system is assigned, the number is its gold reward; otherwise it is the global enemy counter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class ShowerCurrentEnemies : MonoBehaviour
    {
        private Text _text;
        public SurvivalSpawnSystem SurvivalSpawnSystem;

        private void Start()
        {
            // Only Start caches the Text, so Update expects one on this GameObject.
            _text = GetComponent<Text>();
        }

        void Update()
        {
            if (this.SurvivalSpawnSystem != null)
            {
                _text.text = SurvivalSpawnSystem.CurrentGoldReward.ToString();
            }
            else
            {
                _text.text = StaticBattleGenerator.CurrentEnemiesCount.ToString();
            }
        }
    }
}
