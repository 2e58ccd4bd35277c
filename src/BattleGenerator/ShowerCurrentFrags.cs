/*
 * Every frame, copies the global frag counter from StaticBattleGenerator into the Text component
 * on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class ShowerCurrentFrags : MonoBehaviour
    {
        private Text _text;

        private void Start()
        {
            _text = GetComponent<Text>();
        }

        void Update()
        {
            _text.text = StaticBattleGenerator.CurrentFragsCount.ToString();
        }
    }
}
