/*
 * Lets a survival death match start only when the player has at least 100 gold, and offers a
 * rewarded ad when they do not. While enabled it listens for gold changes and re-runs
 * CheckEnoughGold, which dims the fight button and publishes the shortfall to InAppsManager.
 * Disabling unsubscribes and resets that shortfall to 0. StartDeathMatch builds and starts the
 * battle itself and does not check gold.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
    public class SurvivalSettings : MonoBehaviour
    {
        [SerializeField] GameObject _btnFight, _notEnoughGoldDialog, _adWatchedDialog;

        public Text BetText;

        private void OnEnable()
        {
            // Subscribing before the first check keeps the button current on later gold changes
            // for as long as the panel is shown.
            GameData.OnGoldChanged += OnGoldChanged;
            CheckEnoughGold();
        }

        private void OnDisable()
        {
            GameData.OnGoldChanged -= OnGoldChanged;
            // Clears the shortfall so the in-app flow does not see a stale value once this panel
            // is closed.
            InAppsManager.difficitGold = 0;
        }

        void OnGoldChanged(int gold)
        {
            CheckEnoughGold();
        }

        /// <summary>
        /// Rewarded-ad callback. It sets gold to exactly 100, not adding to it, then saves and
        /// swaps the no-gold dialog for the ad-watched one.
        /// </summary>
        void OnAddComplited()
        {
            MediatorUnityAnalytics.SendEvent("RV_noMoneyDM", AnalyticEventOnBtnUp.dictionryForAnalityc);
            GameData.GetGameData().CurrentGold = 100;
            GameData.GetGameData().Save();

            _notEnoughGoldDialog.SetActive(false);
            _adWatchedDialog.SetActive(true);
        }

        /// <summary>
        /// The internet check comes first, so an offline player sees the connection message rather
        /// than the ad-not-found one.
        /// </summary>
        public void ShowAd()
        {
            if (!AdsManager.IsInternetConection())
            {
                MessagesManager.ShowDialog(XLocalization.Get("internetErrorTitle"), XLocalization.Get("in-apps-internet-description"));
                return;
            }

            if (!AdsManager.IsReadyRewardedVideoStatic(PrilaVo.AdvertisingManager.UnityPlacementIDs.noMoneyDM))
            {
                MessagesManager.ShowDialog(XLocalization.Get("in-apps-ad-not-found"), XLocalization.Get("in-apps-ad-not-found-description"));
                return;
            }

            AdsManager.Instance.ShowRewardedVideo(OnAddComplited, PrilaVo.AdvertisingManager.UnityPlacementIDs.noMoneyDM);
        }

        public void CloseDialog()
        {
            _notEnoughGoldDialog.SetActive(false);
            _adWatchedDialog.SetActive(false);
        }

        public void StartDeathMatch()
        {
            // The handler gets zeros and false, and the survival battle gets 100, the same amount
            // CheckEnoughGold requires.
            BattleResultHandler battleResultHandler = new BattleResultHandler(0, 0, 0, 0, false);
            BattleSPSurvival bSurvival = new BattleSPSurvival(battleResultHandler, 100);
            StaticBattleGenerator.Start(bSurvival);
        }

        void CheckEnoughGold()
        {
            bool enoughGold = GameData.GetGameData().CurrentGold >= 100;

            // At 1 alpha the button and its label are shown fully opaque, and below 100 gold both
            // drop to 0.5. The button stays clickable either way.
            _btnFight.GetComponent<Image>().color = new Color(1f, 1f, 1f, enoughGold? 1f : 0.5f);
            Color color = _btnFight.GetComponentInChildren<Text>().color;
            color.a = enoughGold ? 1f : 0.5f;
            _btnFight.GetComponentInChildren<Text>().color = color;

            // Records how much gold is missing for the in-app flow: 0, or what is short of the 100
            // needed.
            InAppsManager.difficitGold = enoughGold ? 0 : 100 - GameData.GetGameData().CurrentGold;
        }
    }
}
