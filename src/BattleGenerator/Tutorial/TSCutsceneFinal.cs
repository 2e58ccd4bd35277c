/*
 * Ends the tutorial. On start it destroys the root object of the player-controlled character found
 * among the RPG objects and logs a cutscene-start event, then waits _duration seconds of frame
 * time before completing. Finishing, by timer or by skip, logs a skip event and leaves the
 * preloaded panel as the only entry on the main menu window stack. It then sets tutorial progress
 * to 1, saves, and switches to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TPC_Controller;
using BattleGenerator.Tutorial;
using DZTimeScale;
using GladiatorMainMenu;

namespace BattleGenerator.Tutorial
{
    public class TSCutsceneFinal : TutorialStep
    {
        [SerializeField]
        private RectTransform _preloadedPanel;

        protected override void OnStepStart()
        {
            _timer = 0;

            Transform player = null;
            // If several player-controlled humans exist, only the last one found is destroyed.
            foreach (DZ_RPG_Engine.RPGGameObject obj in AdapterRPGtoTPC.RPGGOTransformsManager.GetAllRPG())
            {
                if (obj is DZ_RPG_Engine.HumanCharacter && (obj as DZ_RPG_Engine.HumanCharacter).ControlledByPlayer)
                    player = AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(obj);
            }

            // The whole root object is destroyed, not just the transform's own object.
            if (player != null)
                GameObject.Destroy(player.root.gameObject);

            MediatorUnityAnalytics.SendEvent("CutScene2_Start", AnalyticEventOnBtnUp.dictionryForAnalityc);
        }

        private float _timer;

        [SerializeField] private float _duration = 5;
        protected override void OnStepUpdate(float deltaTime)
        {
            // deltaTime comes from the base class as scaled Time.deltaTime, so the time scale
            // stretches or shrinks the wait.
            _timer += deltaTime;
            if (_timer >= _duration)
            {
                StepCompleted();
            }
        }

        protected override void OnStepFinished()
        {
            MediatorUnityAnalytics.SendEvent("CutScene2_Skip", AnalyticEventOnBtnUp.dictionryForAnalityc);

            // Clearing first leaves the preloaded panel as the only window on the stack.
            MainMenuManager.WindowPrefubsStack.Clear();
            MainMenuManager.WindowPrefubsStack.Push(_preloadedPanel);

            GameData.Unload();
            GameData.GetGameData().TutorialProgress = 1;
            GameData.GetGameData().Save();

            SceneSwitcher.SwitchScene(Scene.MainMenu);
        }
    }
}
