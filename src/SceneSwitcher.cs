/*
 * Drives the loading screen. SwitchScene stores the target and loads this scene, and Start then
 * loads the target asynchronously, holding its activation until cloud saves have loaded and
 * GdprReady is set. The static target survives scene loads. On first launch it still holds
 * LoadingScreen, so Start picks the main menu when tutorial progress is positive and the tutorial
 * arena otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSwitcher : MonoBehaviour
{
    private static Scene _sceneToSwitchTo = Scene.LoadingScreen;

    private AsyncOperation asyncLoad;
    public  ProgressBar    LoadingProgress;
    public  CloudSaverInitializer Saver;
    public  bool GdprReady;

    public void Start()
    {
        Saver.StartSaverInitializer(CloudSaveType.AndroidDeviceId);
        if (_sceneToSwitchTo == Scene.LoadingScreen)
        {
             MediatorUnityAnalytics.SendEvent("Start_Application", AnalyticEventOnBtnUp.dictionryForAnalityc);
            if (GameData.GetGameData().TutorialProgress > 0)
            {
                _sceneToSwitchTo = Scene.MainMenu;
            }
            else
            {
                _sceneToSwitchTo = Scene.TutorialArena;
            }
        }
        asyncLoad = SceneManager.LoadSceneAsync((int) _sceneToSwitchTo);
        asyncLoad.allowSceneActivation = false;
        LoadingProgress.Marquee = false;
    }

    private void Update()
    {
        LoadingProgress.Marquee = !Saver.FinishedLoading;
        if (asyncLoad != null)
        {
            asyncLoad.allowSceneActivation = Saver.FinishedLoading;
            asyncLoad.allowSceneActivation = Saver.FinishedLoading && GdprReady;
            // The bar closes deltaTime × 3 of the gap to the load progress each frame, capped at
            // the whole gap; at 60 fps that is about 5% per frame.
            float time_change = Time.deltaTime * 3;
            if (time_change > 1) time_change = 1;
            LoadingProgress.Progress = LoadingProgress.Progress +
                                       (asyncLoad.progress - LoadingProgress.Progress) * time_change;
        }
    }

    public static void SwitchScene(Scene scene)
    {
        _sceneToSwitchTo = scene;
        SceneManager.LoadScene((int) Scene.LoadingScreen);
    }
}
