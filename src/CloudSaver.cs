/*
 * Keeps game data in step with PlayFab through static methods that forward to one private
 * instance. Initialize logs in with the chosen identity provider. On success it stores the adapter
 * and marks the instance connected. Until then, LoadData only calls back and SaveData does
 * nothing. LoadData pulls user data and statistics into the adapter. SaveData sends only the
 * fields whose hash differs from the one kept in PlayerPrefs. PlayerPrefs also holds the last
 * server data version, which is sent with each load request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GooglePlayGames;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class CloudSaver
{
    /// <summary>
    /// PlayerPrefs key for the last user-data version reported by PlayFab; it is written after a
    /// load and after each successful save batch.
    /// </summary>
    private const string _prefsDataVersionKey = "PlayFabDataVersion";

    private static readonly CloudSaver _instance = new CloudSaver();

    private bool _isConnected;
    private ICloudSaverAdapter _adapter;
    /// <summary>
    /// Starts at negative infinity so the first SaveData call after connecting passes the throttle
    /// check.
    /// </summary>
    private float _lastSavedTime = Single.NegativeInfinity;

    /// <summary>
    /// Minimum unscaled seconds between saves; calls inside this window are dropped, not queued.
    /// For example, with 0.5, a save at 10.0 blocks further saves until 10.5.
    /// </summary>
    public static float SaveTimeout { get; set; } = 0.5f;
    /// <summary>
    /// Set from the login result on success and stays null until then.
    /// </summary>
    public static string PlayFabId { get; private set; }

    public static void Initialize(ICloudSaverAdapter adapter, CloudSaveType cloudSaveType,
        Action onSuccess, Action<PlayFabError> onFail = null)
    {
        _instance.InitializePrivate(adapter, cloudSaveType, onSuccess, onFail);

    }

    public static void LoadData(Action onFinished)
    {
        _instance.LoadDataPrivate(onFinished);
    }

    public static void SaveData()
    {
        _instance.SaveDataPrivate();
    }

    /// <summary>
    /// Returns without logging in when cloud saving is off or a login has already succeeded,
    /// calling onSuccess in both cases. Each provider branch sets _isConnected, _adapter and
    /// PlayFabId only inside its success callback, so a failed login leaves the passed adapter
    /// unused.
    /// </summary>
    private void InitializePrivate(ICloudSaverAdapter adapter, CloudSaveType cloudSaveType,
        Action onSuccess, Action<PlayFabError> onFail)
    {
        if (cloudSaveType == CloudSaveType.DontCloudSave)
        {
            onSuccess();
            return;
        }

        if (_isConnected)
        {
            Debug.LogWarning("[CloudSaver] Trying to login second time");
            onSuccess();
            return;
        }

        switch (cloudSaveType)
        {
            case CloudSaveType.DontCloudSave:
                onSuccess();
                break;
            case CloudSaveType.AppleGameCenter:
                // CreateAccount makes PlayFab create a new player for an unseen Game Center id
                // instead of returning an error.
                PlayFabClientAPI.LoginWithGameCenter(new LoginWithGameCenterRequest
                    {
                        PlayerId = Social.localUser.id,
                        CreateAccount = true
                    },
                    result =>
                    {
                        Debug.Log("[CloudSaver] Connected to PlayFab");
                        _isConnected = true;
                        _adapter = adapter;
                        PlayFabId = result.PlayFabId;
                        // Display-name update is fire-and-forget: both callbacks are empty, and
                        // onSuccess runs without waiting for it.
                        PlayFabClientAPI.UpdateUserTitleDisplayName(
                            new UpdateUserTitleDisplayNameRequest()
                            {
                                DisplayName = Social.localUser.userName
                            }, res => { }, err => { } );
                        onSuccess();
                    },
                    error =>
                    {
                        Debug.Log("[CloudSaver] Got error connecting to PlayFab:");
                        Debug.Log(error.GenerateErrorReport());
                        // onFail is optional; _isConnected stays false, so later load and save
                        // calls are no-ops.
                        if (onFail != null) onFail(error);
                    });
                break;
            case CloudSaveType.AndroidDeviceId:
                PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest()
                {
                    AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
                    CreateAccount = true
                },
                    result =>
                    {
                        Debug.Log("[CloudSaver] Connected to PlayFab");
                        _isConnected = true;
                        _adapter = adapter;
                        PlayFabId = result.PlayFabId;
                        onSuccess();
                    },
                    error =>
                    {
                        Debug.Log("[CloudSaver] Got error connecting to PlayFab:");
                        Debug.Log(error.GenerateErrorReport());
                        if (onFail != null) onFail(error);
                    });
                break;
            case CloudSaveType.GooglePlayGames:
                // The Google Play Games server auth code is sent to PlayFab in place of a player
                // id for the Google account login.
                var serverAuthCode = PlayGamesPlatform.Instance.GetServerAuthCode();
                PlayFabClientAPI.LoginWithGoogleAccount(new LoginWithGoogleAccountRequest()
                {
                    TitleId = PlayFabSettings.TitleId,
                    ServerAuthCode = serverAuthCode,
                    CreateAccount = true
                },
                    result =>
                    {
                        Debug.Log("[CloudSaver] Connected to PlayFab");
                        _isConnected = true;
                        _adapter = adapter;
                        PlayFabId = result.PlayFabId;
                        PlayFabClientAPI.UpdateUserTitleDisplayName(
                            new UpdateUserTitleDisplayNameRequest()
                            {
                                DisplayName = PlayGamesPlatform.Instance.GetUserDisplayName()
                            }, res => { }, err => { } );
                        onSuccess();
                    },
                    error =>
                    {
                        Debug.Log("[CloudSaver] Got error connecting to PlayFab:");
                        Debug.Log(error.GenerateErrorReport());
                        if (onFail != null) onFail(error);
                    });
                break;
            case CloudSaveType.TestEditorId:
                PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest()
                    {
                        CustomId = "testId",
                        CreateAccount = true
                    },
                    result =>
                    {
                        Debug.Log("[CloudSaver] Connected to PlayFab");
                        _isConnected = true;
                        _adapter = adapter;
                        PlayFabId = result.PlayFabId;
                        onSuccess();
                    },
                    error =>
                    {
                        Debug.Log("[CloudSaver] Got error connecting to PlayFab:");
                        Debug.Log(error.GenerateErrorReport());
                        if (onFail != null) onFail(error);
                    });
                break;
        }
    }

    /// <summary>
    /// Fires the user-data and statistics requests back to back without waiting. onFinished is tied
    /// only to the user-data request, so statistics may reach the adapter before or after it.
    /// </summary>
    private void LoadDataPrivate(Action onFinished)
    {
        if (!_isConnected)
        {
            onFinished();
            return;
        }

        PlayFabClientAPI.GetUserData(new GetUserDataRequest()
        {
            Keys = null,
            IfChangedFromDataVersion = (uint)PlayerPrefs.GetInt(_prefsDataVersionKey)
        }, result =>
        {
            // The version is stored before the adapter sees the data, so it is kept even if
            // deserialization throws below.
            PlayerPrefs.SetInt(_prefsDataVersionKey, (int)result.DataVersion);
            Debug.Log("[CloudSaver] Loaded user data version " + result.DataVersion);
            // Adapter exceptions are logged and swallowed so that onFinished still runs.
            try
            {
                _adapter.OnDataLoaded(result.Data);
            }
            catch (Exception)
            {
                Debug.LogWarning("Can't deserialize data from PlayFab");
            }

            onFinished();
        }, error =>
        {
            Debug.Log("[CloudSaver] Got error retrieving user data:");
            Debug.Log(error.GenerateErrorReport());
            onFinished();
        });

        // Only the names of statistics the adapter would save are requested; their current local
        // values are ignored here.
        var statisticsList = _adapter.GetStatisticsToSave().Select(p => p.Key).ToList();
        PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest()
        {
            StatisticNames = statisticsList
        }, result =>
        {
            try
            {
                _adapter.OnStatisticsLoaded(result.Statistics.ToDictionary(x => x.StatisticName, x => x.Value));
            }
            catch (Exception)
            {
                Debug.LogWarning("Can't deserialize data from PlayFab");
            }
        }, error =>
        {
            Debug.Log("[CloudSaver] Got error retrieving user statistic:");
            Debug.Log(error.GenerateErrorReport());
        });
    }

    /// <summary>
    /// Throttles by unscaled time, so the game's time scale does not change the interval. The
    /// timestamp is set before sending, so a failed send still blocks the next save for
    /// SaveTimeout.
    /// </summary>
    private void SaveDataPrivate()
    {
        if (!_isConnected) return;

        if (Time.unscaledTime - _lastSavedTime < SaveTimeout) return;

        _lastSavedTime = Time.unscaledTime;

        SaveUserData();
        SaveUserStatistics();
    }

    /// <summary>
    /// Sends changed fields in batches of up to 10 keys per UpdateUserData request; for example, 23
    /// changed fields go out as 10, 10 and 3. Batches are sent without waiting for earlier ones.
    /// Each batch records its hashes only on success, so fields from a failed batch count as
    /// changed on the next save.
    /// </summary>
    private void SaveUserData()
    {
        var allUserData =
            _adapter.GetDataToSave().Where(f => IsFieldChanged(f.Key, f.Value)).ToDictionary(p => p.Key, p => p.Value);

        while (allUserData.Any())
        {
            var dataPart = new Dictionary<string, string>();
            // Taking up to 10 and then removing them shrinks the dictionary on every pass, so the
            // loop ends once it is empty.
            foreach (var pair in allUserData.Take(10))
                dataPart.Add(pair.Key, pair.Value);

            foreach (var key in dataPart.Keys)
                allUserData.Remove(key);

            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
            {
                Permission = UserDataPermission.Private,
                Data = dataPart
            }, result =>
                {
                    // Each batch overwrites the stored version, so with several batches the last
                    // response to arrive sets it.
                    PlayerPrefs.SetInt(_prefsDataVersionKey, (int)result.DataVersion);

                    Debug.LogFormat("[CloudSaver] Saved {0} fields of user data version {1}", dataPart.Count, result.DataVersion);

                    foreach (var pair in dataPart)
                        SetFieldSavedValue(pair.Key, pair.Value);
                },
                error =>
                {
                    Debug.Log("[CloudSaver] Got error saving user data:");
                    Debug.Log(error.GenerateErrorReport());
                });
        }
    }

    /// <summary>
    /// Statistic values are compared as strings through the same PfHash-prefixed PlayerPrefs keys
    /// that user data fields use, keyed by statistic name.
    /// </summary>
    private void SaveUserStatistics()
    {
        var allStatistics = _adapter.GetStatisticsToSave()
            .Where(f => IsFieldChanged(f.Key, f.Value.ToString()))
            .ToDictionary(p => p.Key, p => p.Value);

        // Skips the request entirely when no statistic has changed.
        if (!allStatistics.Any()) return;

        var statisticsValues = allStatistics.Select(s => new StatisticUpdate()
        {
            StatisticName = s.Key,
            Value = s.Value
        });

        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest()
        {
            Statistics = statisticsValues.ToList()
        }, result =>
        {
            // All statistics went in one request, so they are marked saved together.
            foreach (var pair in allStatistics)
                SetFieldSavedValue(pair.Key, pair.Value.ToString());
        }, error =>
        {
            Debug.Log(error.ErrorMessage);
        });
    }

    /// <summary>
    /// Compares the Base64 MD5 digest of the UTF-8 value with the digest stored under PfHash plus
    /// the field name. A field that was never saved reads back as an empty string, which never
    /// matches a digest, so it counts as changed.
    /// </summary>
    private static bool IsFieldChanged(string field, string value)
    {
        using (MD5 md5Hash = MD5.Create())
        {
            md5Hash.Initialize();
            md5Hash.ComputeHash(Encoding.UTF8.GetBytes(value));

            string currentHashed = Convert.ToBase64String(md5Hash.Hash);
            string prefsHashed = PlayerPrefs.GetString("PfHash" + field, string.Empty);
            return currentHashed != prefsHashed;
        }
    }

    /// <summary>
    /// Stores the digest that IsFieldChanged compares against; it is called only after PlayFab
    /// confirms the write.
    /// </summary>
    private static void SetFieldSavedValue(string field, string value)
    {
        using (MD5 md5Hash = MD5.Create())
        {
            md5Hash.Initialize();
            md5Hash.ComputeHash(Encoding.UTF8.GetBytes(value));

            string currentHashed = Convert.ToBase64String(md5Hash.Hash);
            PlayerPrefs.SetString("PfHash" + field, currentHashed);
        }
    }

}
