/*
 * Offers the player a rewarded video ad in exchange for a doubled battle reward. On pointer
 * release it checks the connection and whether the ad is ready, and shows a localized dialog if
 * either check fails. Otherwise it plays the ad with OnAdsCompleted as the callback. That callback
 * re-runs the last battle result through its handler with a multiplier of 2, refreshes the UI
 * root, and swaps this button for the configured objects.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BattleGenerator
{
    public class BtnDoubleGoldForAds : MonoBehaviour, IPointerUpHandler
    {
        [SerializeField]
        private GameObject[] _showObjs = new GameObject[0];

        [SerializeField]
        private GameObject[] _hideObjs = new GameObject[0];

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!AdsManager.IsInternetConection())
            {
                MessagesManager.ShowDialog(XLocalization.Get("internetErrorTitle"), XLocalization.Get("in-apps-internet-description"));
                return;
            }

            if (!AdsManager.IsReadyRewardedVideoStatic(PrilaVo.AdvertisingManager.UnityPlacementIDs.doubleBonus))
            {
                MessagesManager.ShowDialog(XLocalization.Get("in-apps-ad-not-found"), XLocalization.Get("in-apps-ad-not-found-description"));
            }
            else
            {
                AdsManager.Instance.ShowRewardedVideo(OnAdsCompleted, PrilaVo.AdvertisingManager.UnityPlacementIDs.doubleBonus);
            }
        }

        private void OnAdsCompleted()
        {
            MediatorUnityAnalytics.SendEvent("RV_doubleBonus", AnalyticEventOnBtnUp.dictionryForAnalityc);

            // The handler is reversed, reconfigured and then executed again on the same
            // LastResult, so the result is applied anew with the doubled reward.
            StaticBattleGenerator.LastResult.StartParams.ResultHandler.Reverse();
            StaticBattleGenerator.LastResult.StartParams.ResultHandler.RewardMultiplier = 2;
            StaticBattleGenerator.LastResult.StartParams.ResultHandler.Execute(StaticBattleGenerator.LastResult);
            // Turning the root off and on makes every active child run OnDisable and OnEnable
            // again, so displays such as the total-gold text recompute their amounts.
            transform.root.gameObject.SetActive(false);
            transform.root.gameObject.SetActive(true);

            gameObject.SetActive(false);
            foreach (var item in _showObjs)
            {
                item.SetActive(true);
            }

            foreach (var item in _hideObjs)
            {
                item.SetActive(false);
            }
        }
    }
}
