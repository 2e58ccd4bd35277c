/*
 * Returns to the main menu scene when the pointer is released on this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BattleGenerator
{
    public class ResultBtnNext : MonoBehaviour, IPointerUpHandler
    {
        public void OnPointerUp(PointerEventData eventData)
        {
            SceneSwitcher.SwitchScene(Scene.MainMenu);
        }
    }
}
