/*
 * Decides what the pause menu button does. With no battle params it goes straight to the main
 * menu. A death match with zero GameProgress, or a survival battle with a positive bet, swaps UI
 * elements to show a confirmation. Anything else logs a story exit and leaves.
 */
#region

using BattleGenerator;
using UnityEngine;
using UnityEngine.EventSystems;

#endregion

public class GamePauseMenuBtn : MonoBehaviour, IPointerUpHandler
{
    [SerializeField]
    private GameObject[] _hideElements = new GameObject[0];

    [SerializeField]
    private GameObject[] _showElements = new GameObject[0];

    public void OnPointerUp(PointerEventData eventData)
    {
        if (StaticBattleGenerator.CurrentBattleParams == null)
        {
            SceneSwitcher.SwitchScene(Scene.MainMenu);
        }
        else if (StaticBattleGenerator.CurrentBattleParams is BattleSPDeathMatch && StaticBattleGenerator.CurrentBattleParams.ResultHandler.GameProgress == 0)
        {
            OnUpDeathMatchLogic();
        }
        else if (StaticBattleGenerator.CurrentBattleParams is BattleSPSurvival && ((BattleSPSurvival)StaticBattleGenerator.CurrentBattleParams).Bet > 0)
        {
            OnUpDeathMatchLogic();
        }
        else
        {
            OnUpStoryLogic();
        }
    }

    private void OnUpStoryLogic()
    {
        // Adds one to CurrentProgress, so progress 4 sends Menu_Story_5.
        string nameEvent = "Menu_Story_" + (GameData.GetGameData().CurrentProgress + 1);
        MediatorUnityAnalytics.SendEvent(nameEvent, AnalyticEventOnBtnUp.dictionryForAnalityc);
        SceneSwitcher.SwitchScene(Scene.MainMenu);
    }

    private void OnUpDeathMatchLogic()
    {
        foreach (var hideObject in _hideElements)
        {
            hideObject.SetActive(false);
        }

        foreach (var showObject in _showElements)
        {
            showObject.SetActive(true);
        }
    }
}
