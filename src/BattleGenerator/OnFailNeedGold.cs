/*
 * Sets up the help window shown after a failed battle for the close-combat weapon with appearance
 * 7. On Start it works out how much gold the player lacks for the 120 price, then shows one of
 * three states. An equip button appears when the weapon is already purchased. The ad button and
 * the missing amount appear when gold is short. The buy button appears when gold is enough.
 */
using UnityEngine;
using DZ_RPG_Engine;
using TPC_Controller;

namespace BattleGenerator
{
    public class OnFailNeedGold : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Text _nededGoldText;

        [SerializeField]
        private GameObject _nededGoldObject;

        [SerializeField]
        private GameObject _btnForAds;

        [SerializeField]
        private GameObject _btnEquip;

        [SerializeField]
        private GameObject _btnBuy;

        private Weapon wpn;

        private void Start()
        {

            // Gold is read before the Unload call below. Example: 45 gold gives a delta of 75,
            // shown as the missing amount; 120 or more gives zero or less, which selects the buy
            // state.
            int delta = 120 - GameData.GetGameData().CurrentGold;
            
            GameData.Unload();
            foreach (RPGGameObject item in GameData.GetGameData().GetPurchasedItems())
            {
                Weapon w = item as Weapon;
                if (w != null)
                {
                    if (w.Weapon_Type == WeaponType.CloseCombat && w.Appearance == 7)
                    {
                        wpn = w;
                        break;
                    }
                }
            }

            if (wpn != null)
            {
                _btnForAds.SetActive(false);
                _btnBuy.SetActive(false);
                _btnEquip.SetActive(true);

                _nededGoldObject.SetActive(false);
            }
            else if (delta > 0)
            {
                _btnForAds.SetActive(true);
                _btnBuy.SetActive(false);


                _nededGoldObject.SetActive(true);
                _nededGoldText.text = string.Empty + delta;
            }
            else
            {
                _btnForAds.SetActive(false);
                _btnBuy.SetActive(true);
                _nededGoldObject.SetActive(false);

            }
        }

        private void Update()
        {
        }
    }
}
