/*
 * Handles the help-window button that gets the player a close-combat weapon with appearance 7
 * after a failed battle. On release it reloads game data and looks for that weapon among the
 * purchased items. If it is owned, it is equipped at once; if not, it is fetched from the object
 * asset and paid for with 120 gold when the player has enough, or through a rewarded ad otherwise.
 * Each successful path ends in OnMaceBayed, which flips the window's objects, replaces whatever is
 * in the right-weapon slot with the weapon, and saves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BattleGenerator
{
    public class OnFailNWBuyMace : MonoBehaviour, IPointerUpHandler
    {
        [SerializeField]
        private GameObject[] _toHide;

        [SerializeField]
        private GameObject[] _toShow;

        /// <summary>
        /// Assigned in OnPointerUp and read later by OnMaceBayed, including from the ad callback,
        /// so it must be set before the ad is shown.
        /// </summary>
        private DZ_RPG_Engine.Weapon wpn;

        public void OnPointerUp(PointerEventData eventData)
        {
            GameData.Unload();
            wpn = null;
            // The first purchased close-combat weapon with appearance 7 is taken; non-weapon items
            // are skipped.
            foreach (DZ_RPG_Engine.RPGGameObject item in GameData.GetGameData().GetPurchasedItems())
            {
                DZ_RPG_Engine.Weapon w = item as DZ_RPG_Engine.Weapon;
                if (w == null)
                {
                    continue;
                }

                if (w.Weapon_Type == DZ_RPG_Engine.WeaponType.CloseCombat && w.Appearance == 7)
                {
                    wpn = w;
                    break;
                }

            }

            if (wpn == null)
            {
                wpn = DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(7, DZ_RPG_Engine.WeaponType.CloseCombat);
                GameData.GetGameData().AddPurchasedItem(wpn);

                // Example: with 150 gold the player pays and keeps 30; with 100 gold the ad route
                // is taken instead.
                if (GameData.GetGameData().CurrentGold >= 120)
                {
                    GameData.GetGameData().CurrentGold -= 120;
                    MediatorUnityAnalytics.SendEvent("Help_window_with_Mace_Buy", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    OnMaceBayed();
                }
                else
                {
                    MediatorUnityAnalytics.SendEvent("Help_window_with_Mace_Ads", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    if (!AdsManager.IsInternetConection())
                    {
                        MessagesManager.ShowDialog(XLocalization.Get("internetErrorTitle"), XLocalization.Get("in-apps-internet-description"));
                        return;
                    }

                    if (!AdsManager.IsReadyRewardedVideoStatic(PrilaVo.AdvertisingManager.UnityPlacementIDs.getItemMarket))
                    {
                        MessagesManager.ShowDialog(XLocalization.Get("in-apps-ad-not-found"), XLocalization.Get("in-apps-ad-not-found-description"));
                    }
                    else
                    {
                        AdsManager.Instance.ShowRewardedVideo(OnAdsCompleted, PrilaVo.AdvertisingManager.UnityPlacementIDs.getItemMarket);
                    }
                }
            }
            else
            {
                MediatorUnityAnalytics.SendEvent("Help_window_with_Mace_Equip", AnalyticEventOnBtnUp.dictionryForAnalityc);
                OnMaceBayed();
            }
        }

        private void OnMaceBayed()
        {
            foreach (var item in _toHide)
            {
                item.SetActive(false);
            }

            foreach (var item in _toShow)
            {
                item.SetActive(true);
            }

            DZ_RPG_Engine.RPGGameObject obj = null;
            // Scans every carried object and keeps the last one in the right-weapon slot. obj
            // stays null when that slot is empty and is passed to Breake either way.
            foreach (DZ_RPG_Engine.CarredObject c in GameData.GetGameData().MainCharacter.ClosedOnHuman.AllCarringObjects)
            {
                if (c.UsedClosingType == DZ_RPG_Engine.CarringType.RightWeapon)
                {
                    obj = c.CarredRPGGameObject;
                }
            }
            GameData.GetGameData().MainCharacter.ClosedOnHuman.Breake(obj);
            GameData.GetGameData().MainCharacter.ClosedOnHuman.TryCarryObject(DZ_RPG_Engine.CarringType.RightWeapon, wpn);

            // The gold and purchase changes made in OnPointerUp are not saved before this call;
            // this Save comes after them.
            GameData.GetGameData().Save();
        }

        private void OnAdsCompleted()
        {
            GameData.GetGameData().CurrentGold = 0;
            OnMaceBayed();
        }
    }
}
