/*
 * Each time it is enabled, writes into this Text the total gold the last battle result is worth,
 * as computed by its result handler. With no last result, start parameters or handler, the text is
 * left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class ResultAllGoldShower : MonoBehaviour
    {
        private void OnEnable()
        {
            if (StaticBattleGenerator.LastResult == null || StaticBattleGenerator.LastResult.StartParams == null
                || StaticBattleGenerator.LastResult.StartParams.ResultHandler == null)
            {
                return;
            }

            GetComponent<Text>().text = string.Empty + StaticBattleGenerator.LastResult.StartParams.ResultHandler.AllGoldForResult(StaticBattleGenerator.LastResult);
        }

        private void Update()
        {
        }
    }
}
