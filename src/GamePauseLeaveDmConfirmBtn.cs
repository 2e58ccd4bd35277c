/*
 * Charges the current death-match bet when the player confirms leaving, clamps gold at zero and
 * saves. It then sends an analytics event named by difficulty and returns to the main menu.
 */
#region

using BattleGenerator;
using UnityEngine.EventSystems;

#endregion

public class GamePauseLeaveDmConfirmBtn : UnityEngine.MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        GameData.GetGameData().CurrentGold -= DeathMatchSettings.CurrentBet;
        if (GameData.GetGameData().CurrentGold < 0)
        {
            GameData.GetGameData().CurrentGold = 0;
        }

        GameData.GetGameData().Save();

        // Difficulty 1, 2 and 3 map to low, medium and high; any other value keeps the low name.
        string nameEvent = "Menu_DM_low";
        switch (StaticBattleGenerator.CurrentBattleParams.ResultHandler.Difficulty)
        {
            case 1:
            {
                nameEvent = "Menu_DM_low";
                break;
            }
            case 2:
            {
                nameEvent = "Menu_DM_medium";
                break;
            }
            case 3:
            {
                nameEvent = "Menu_DM_high";
                break;
            }
        }

        MediatorUnityAnalytics.SendEvent(nameEvent, AnalyticEventOnBtnUp.dictionryForAnalityc);

        SceneSwitcher.SwitchScene(Scene.MainMenu);
    }
}
