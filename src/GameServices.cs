using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scenes in the build, by build index. Arena N is build index N (1-3), survival is 6 and the
/// developers' test arena 5.
/// </summary>
public enum Scene
{
    LoadingScreen = 0,
    TutorialArena = 2,
    MainMenu = 4
}

public enum CloudSaveType
{
    DontCloudSave,
    AppleGameCenter,
    AndroidDeviceId,
    GooglePlayGames,
    TestEditorId
}

public enum GdprState
{
    NotChecked = 0,
    NotEuCountry,
    Accepted,
    Rejected
}

public enum AdButtonState
{
    FullActive,
    TimerActive,
    NoInternet,
    AdNotFound
}

/// <summary>
/// What the cloud saver stores: flat string fields and integer statistics, and how loaded ones
/// are applied back.
/// </summary>
public interface ICloudSaverAdapter
{
    Dictionary<string, string> GetDataToSave();
    Dictionary<string, int> GetStatisticsToSave();
    void OnDataLoaded(Dictionary<string, PlayFab.ClientModels.UserDataRecord> updatedFields);
    void OnStatisticsLoaded(Dictionary<string, int> updatedStatistics);
}

/// <summary>
/// Sends analytics events; there is no analytics service here, so they go to the log.
/// </summary>
public static class MediatorUnityAnalytics
{
    public static void SendEvent(string eventName, Dictionary<string, object> data)
    {
        Debug.Log("[Analytics] " + eventName);
    }
}

public static class AnalyticEventOnBtnUp
{
    /// <summary>
    /// The shared, empty event parameters.
    /// </summary>
    public static readonly Dictionary<string, object> dictionryForAnalityc = new Dictionary<string, object>();
}

public enum NotificationType
{
    starterPackInApp,
    adsInApp
}

/// <summary>
/// Schedules the device's local notifications; here they go to the log.
/// </summary>
public static class NotifyController
{
    public static void SetNotificationStatic(NotificationType type, int seconds)
    {
        Debug.Log("[Notification] " + type + " in " + seconds + " s");
    }
}

/// <summary>
/// The quality level the player chose, kept in PlayerPrefs.
/// </summary>
public static class QualitySettingsParam
{
    private const string _key = "QualitySetting";

    public static int SavedQualitySetting
    {
        get { return PlayerPrefs.GetInt(_key, QualitySettings.GetQualityLevel()); }
        set { PlayerPrefs.SetInt(_key, value); }
    }
}

/// <summary>
/// Texts by key from the strings file in Resources; the key itself when it has none.
/// </summary>
public static class XLocalization
{
    private static Dictionary<string, string> _strings;

    public static string Get(string key)
    {
        if (_strings == null)
        {
            _strings = new Dictionary<string, string>();
            var file = Resources.Load<TextAsset>("Localization");
            foreach (var line in file != null ? file.text.Split('\n') : new string[0])
            {
                int separator = line.IndexOf('=');
                if (separator > 0) _strings[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
            }
        }

        string text;
        return key != null && _strings.TryGetValue(key, out text) ? text : key;
    }
}
