/*
 * Lets the player watch a rewarded video ad to receive the reward for every enemy instead of only
 * those killed. If all enemies were already killed, OnEnable swaps in the alternative object at
 * once and moves the marked RectTransform to this button's position. Otherwise a pointer release
 * checks the connection and ad readiness, then plays the ad. The ad's completion callback re-runs
 * the last result with RewardForAllEnemies set, refreshes the UI root and performs the same swap.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BattleGenerator
{
    public class BtnMaxGoldForAds : MonoBehaviour, IPointerUpHandler
    {
        [SerializeField]
        private GameObject _objectForHide;

        [SerializeField]
        private GameObject _objectForShow;

        [SerializeField]
        private RectTransform _objectForMove;

        private void OnEnable()
        {
            // Example: 5 kills out of 5 enemies leaves nothing extra to unlock, so the button is
            // replaced as soon as it is enabled.
            if (StaticBattleGenerator.LastResult.KillingCount == StaticBattleGenerator.LastResult.StartParams.EnemiesCount)
            {
                if (_objectForHide != null)
                {
                    _objectForHide.SetActive(false);
                    _objectForShow.SetActive(true);
                    _objectForMove.position = transform.position;
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!AdsManager.IsInternetConection())
            {
                MessagesManager.ShowDialog(XLocalization.Get("internetErrorTitle"), XLocalization.Get("in-apps-internet-description"));
                return;
            }

            if (!AdsManager.IsReadyRewardedVideoStatic(PrilaVo.AdvertisingManager.UnityPlacementIDs.getMaxReward))
            {
                MessagesManager.ShowDialog(XLocalization.Get("in-apps-ad-not-found"), XLocalization.Get("in-apps-ad-not-found-description"));
            }
            else
            {
                AdsManager.Instance.ShowRewardedVideo(OnAdsCompleted, PrilaVo.AdvertisingManager.UnityPlacementIDs.getMaxReward);
            }
        }

        private void OnAdsCompleted()
        {
            MediatorUnityAnalytics.SendEvent("RV_getMaxReward", AnalyticEventOnBtnUp.dictionryForAnalityc);
            StaticBattleGenerator.LastResult.StartParams.ResultHandler.Reverse();
            // This is set between Reverse and Execute, so the re-run result counts all enemies
            // rather than only KillingCount.
            StaticBattleGenerator.LastResult.StartParams.ResultHandler.RewardForAllEnemies = true;
            StaticBattleGenerator.LastResult.StartParams.ResultHandler.Execute(StaticBattleGenerator.LastResult);

            transform.root.gameObject.SetActive(false);
            // The off/on toggle re-runs OnEnable on the active children so the result texts show
            // the new reward.
            transform.root.gameObject.SetActive(true);

            if (_objectForHide != null)
            {
                _objectForHide.SetActive(false);
                _objectForShow.SetActive(true);
                _objectForMove.position = transform.position;
            }
        }
    }
}
