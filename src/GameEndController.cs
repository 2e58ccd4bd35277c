/*
 * Ends a battle: when StaticBattleGenerator reports a finish, it slows time with a 0.3 time-scale
 * limit. One second later it opens the survival, victory or defeat panel and hides the listed
 * objects. Survival runs also record best time, kills and waves, and victories may offer the
 * rating dialog. Death and command matches may offer to lower graphics quality. The pause panel
 * toggles only until the battle ends.
 */
#region

using System.Linq;
using BattleGenerator;
using DZTimeScale;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;

#endregion

public class GameEndController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _hideOnEnd = new GameObject[0];

    [SerializeField]
    private Transform _vctrPanelPrefub;

    [SerializeField]
    private Transform _deadPanelPrefub;

    [SerializeField]
    private Transform _survivalOverPanelPrefub;

    [SerializeField]
    private Transform _pausePanelPrefub;

    private Transform _pausePanel;
    public GameObject RateAppDialogPrefab;

    private DZ_RPG_Engine.HumanCharacter _userChar;

    private bool _isGameEnded = false;

    private TimeScaleLimit _scaleLimit = null;

    /// <summary>
    /// Static, so the quality offer appears at most once while the app runs, across battles and
    /// scenes.
    /// </summary>
    private static bool _fpsChecked = false;

    private void Start()
    {
        StaticBattleGenerator.OnFinish += OnFinish;
    }

    public void TogglePause()
    {
        if (_isGameEnded)
        {
            return;
        }

        if (_pausePanel == null)
        {
            _pausePanel = Instantiate(_pausePanelPrefub, transform, false);
        }
        else
        {
            Destroy(_pausePanel.gameObject);
        }
    }

    /// <summary>
    /// Unsubscribes after the first finish so later events are ignored. Invoke uses method names,
    /// so renaming Win, Dead or SurvivalOver stops the panel from opening.
    /// </summary>
    private void OnFinish(BattleResult result)
    {
        _isGameEnded = true;

        _scaleLimit = new TimeScaleLimit(0.3f);
        TimeScaleManager.Add(_scaleLimit);

        if (StaticBattleGenerator.LastResult.StartParams is BattleSPSurvival)
        {
            Invoke("SurvivalOver", 1);
        }
        else
        {
            if (result.IsPlayerAlive)
            {
                Invoke("Win", 1f);
            }
            else
            {
                Invoke("Dead", 1f);
            }
        }

        StaticBattleGenerator.OnFinish -= OnFinish;
    }

    private void OnDestroy()
    {
        // Removes the time-scale limit, which is null when the battle never finished, and
        // unsubscribes in case OnFinish never ran.
        TimeScaleManager.Remove(_scaleLimit);
        StaticBattleGenerator.OnFinish -= OnFinish;
    }

    private void SurvivalOver()
    {
        Instantiate(_survivalOverPanelPrefub, transform, false);

        foreach (var fobj in _hideOnEnd)
        {
            fobj.SetActive(false);
        }

        var gameData = GameData.GetGameData();

        // Each best is replaced only when this run beats it; a best of 120 and a run of 95.7 keeps
        // 120. Time is truncated to whole seconds.
        int time = (int)StaticBattleGenerator.LastResult.TimeSurvived;
        gameData.BestSurvivalTime = Mathf.Max(gameData.BestSurvivalTime, time);

        int kills = StaticBattleGenerator.LastResult.KillingCount;
        gameData.BestSurvivalKills = Mathf.Max(gameData.BestSurvivalKills, kills);

        int waves = StaticBattleGenerator.LastResult.WavesSurvived;
        gameData.BestSurvivalWaves = Mathf.Max(gameData.BestSurvivalWaves, waves);
        gameData.Save();

        CheckTooHighQuality();
    }

    private void Win()
    {
        Instantiate(_vctrPanelPrefub, transform, false);

        foreach (var fobj in _hideOnEnd)
        {
            fobj.SetActive(false);
        }

        CheckTooHighQuality();
        ShowRateAppIfNeeded();
    }

    private void Dead()
    {
        Instantiate(_deadPanelPrefub, transform, false);

        foreach (var fobj in _hideOnEnd)
        {
            fobj.SetActive(false);
        }

        CheckTooHighQuality();
    }

    private static void CheckTooHighQuality()
    {
        if (!(StaticBattleGenerator.LastResult.StartParams is BattleSPDeathMatch || StaticBattleGenerator.LastResult.StartParams is BattleSPCommandMatch))
        {
            return;
        }

        if (QualitySettings.GetQualityLevel() == 0 || !FpsWatcher.Availible || _fpsChecked)
        {
            return;
        }

        // Both must be low: a second minimum of 15 with an average of 25 fails the test. The flag
        // is set before the dialog, so a declined offer is not repeated.
        if (FpsWatcher.SecondMinFps < 18 && FpsWatcher.AverageFps < 22)
        {
            _fpsChecked = true;
            MessagesManager.ShowDialog(XLocalization.Get("qualityLowerTitle"), XLocalization.Get("qualityLowerText"),
                                       XLocalization.Get("confirm"), XLocalization.Get("cancel"), agreed =>
                                       {
                                           if (agreed)
                                           {
                                               QualitySettingsParam.SavedQualitySetting--;
                                               QualitySettings.SetQualityLevel(QualitySettingsParam.SavedQualitySetting);
                                           }
                                       });
        }
    }

    private void ShowRateAppIfNeeded()
    {
        if (PlayerPrefs.GetInt("AppRated", 0) == 1)
        {
            // already rated
            return;
        }

        // Shows only at the progress values from RemoteSettings keys RateAppBattle1 and
        // RateAppBattle2, which default to 10 and 19. RateAppDialog sets AppRated when the player
        // rates.
        bool rateBattle = GameData.GetGameData().CurrentProgress == RemoteSettings.GetInt("RateAppBattle1", 10)
                          || GameData.GetGameData().CurrentProgress == RemoteSettings.GetInt("RateAppBattle2", 19);

        if (rateBattle)
        {
            Instantiate(RateAppDialogPrefab);
        }
    }
}
