/*
 * Sends the survival exit analytics event and switches to the main menu, without charging any
 * gold.
 */
#region

using UnityEngine;
using UnityEngine.EventSystems;

#endregion

public class GamePauseLeaveSurvivalConfirmBtn : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        string nameEvent = "Survival_Exit";
        MediatorUnityAnalytics.SendEvent(nameEvent, AnalyticEventOnBtnUp.dictionryForAnalityc);
        SceneSwitcher.SwitchScene(Scene.MainMenu);
    }
}
