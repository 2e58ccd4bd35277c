// Stand-in for the PlayFab client SDK and its server (a game's back end and sign-in): accounts by
// login, user data with versions, statistics and leaderboards, kept in memory and, when
// PlayFabSettings.LocalAccountsFile names one, in a JSON file. Callbacks run before the call returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;
        /// <summary>
        /// Only the message is returned here; the PlayFab SDK's report also names the API endpoint
        /// and appends any error details the server sent.
        /// </summary>
        public string GenerateErrorReport() => ErrorMessage;
    }

    public static class PlayFabSettings
    {
        public static string TitleId = "";
        /// <summary>Where the stand-in server keeps its accounts; in memory only when null.</summary>
        public static string LocalAccountsFile;
    }

    public static class PlayFabClientAPI
    {
        public class Account
        {
            public string PlayFabId { get; set; }
            public string DisplayName { get; set; }
            public uint DataVersion { get; set; }
            public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> Statistics { get; set; } = new Dictionary<string, int>();
        }

        class Store
        {
            public Dictionary<string, string> Logins { get; set; } = new Dictionary<string, string>();
            public List<Account> Accounts { get; set; } = new List<Account>();
        }

        static Store _store;
        static string _storeFile;
        static Account _player;

        static Store Server
        {
            get
            {
                if (_store == null || _storeFile != PlayFabSettings.LocalAccountsFile)
                {
                    _storeFile = PlayFabSettings.LocalAccountsFile;
                    _store = _storeFile != null && File.Exists(_storeFile) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(_storeFile)) : new Store();
                }
                return _store;
            }
        }

        static void Keep()
        {
            if (_storeFile != null) File.WriteAllText(_storeFile, JsonSerializer.Serialize(_store));
        }

        static void Fail(Action<PlayFabError> onError, string message) => onError?.Invoke(new PlayFabError { ErrorMessage = message });

        static void Login(string kind, string id, bool? create, Action<LoginResult> onSuccess, Action<PlayFabError> onError)
        {
            if (!Reachable(onError)) return;
            if (string.IsNullOrEmpty(id)) { Fail(onError, "Invalid input parameters: " + kind + " id is empty"); return; }
            var server = Server;
            if (!server.Logins.TryGetValue(kind + ":" + id, out var playFabId))
            {
                if (create != true) { Fail(onError, "User not found"); return; }
                playFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
                server.Logins[kind + ":" + id] = playFabId;
                server.Accounts.Add(new Account { PlayFabId = playFabId });
                Keep();
            }
            _player = server.Accounts.First(a => a.PlayFabId == playFabId);
            onSuccess?.Invoke(new LoginResult { PlayFabId = playFabId });
        }

        static bool Reachable(Action<PlayFabError> onError)
        {
            // Being offline is read from Unity's reachability flag before anything else is
            // checked, whereas the PlayFab SDK sends the request and reports a connection failure
            // when it gets no answer.
            bool online = UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable;
            if (!online) Fail(onError, "Cannot connect to the server");
            return online;
        }

        static bool LoggedIn(Action<PlayFabError> onError)
        {
            if (!Reachable(onError)) return false;
            if (_player == null) Fail(onError, "Must be logged in to call this method");
            return _player != null;
        }

        public static bool IsClientLoggedIn() => _player != null;

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Login("custom", request.CustomId, request.CreateAccount, resultCallback, errorCallback);
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Login("android", request.AndroidDeviceId, request.CreateAccount, resultCallback, errorCallback);
        /// <summary>
        /// The server auth code itself is used as the account's identity, so a fresh code for the
        /// same Google user reaches a new or missing account here, while PlayFab redeems the code
        /// with Google and finds the same account.
        /// </summary>
        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Login("google", request.ServerAuthCode, request.CreateAccount, resultCallback, errorCallback);
        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Login("gamecenter", request.PlayerId, request.CreateAccount, resultCallback, errorCallback);

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback)) return;
            // An empty name clears the display name, and no length is checked here, while PlayFab
            // rejects display names outside 3 to 25 characters with an error.
            _player.DisplayName = string.IsNullOrEmpty(request.DisplayName) ? null : request.DisplayName;
            Keep();
            resultCallback?.Invoke(new UpdateUserTitleDisplayNameResult { DisplayName = _player.DisplayName });
        }

        // Records only when the account's data version is above the one the caller has.
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback)) return;
            var data = new Dictionary<string, UserDataRecord>();
            if (_player.DataVersion > (request.IfChangedFromDataVersion ?? 0))
                foreach (var pair in _player.Data.Where(p => request.Keys == null || request.Keys.Contains(p.Key)))
                    data[pair.Key] = new UserDataRecord { Value = pair.Value };
            resultCallback?.Invoke(new GetUserDataResult { Data = data, DataVersion = _player.DataVersion });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback)) return;
            // The request's Permission is ignored and records keep no permission, while PlayFab
            // stores one with each key it updates.
            foreach (var pair in request.Data ?? new Dictionary<string, string>()) _player.Data[pair.Key] = pair.Value;
            _player.DataVersion++;
            Keep();
            resultCallback?.Invoke(new UpdateUserDataResult { DataVersion = _player.DataVersion });
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback)) return;
            resultCallback?.Invoke(new GetPlayerStatisticsResult
            {
                Statistics = _player.Statistics.Where(s => request.StatisticNames == null || request.StatisticNames.Contains(s.Key))
                    .Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList()
            });
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback)) return;
            // Each value replaces the stored one, as with PlayFab's default Last aggregation; a
            // statistic set to Max, Min or Sum in PlayFab would combine the values instead.
            foreach (var s in request.Statistics) _player.Statistics[s.StatisticName] = s.Value;
            Keep();
            resultCallback?.Invoke(new UpdatePlayerStatisticsResult());
        }

        // Best first; positions are 0-based.
        static List<PlayerLeaderboardEntry> Ranking(string statistic, bool withPlayer) =>
            Server.Accounts.Where(a => a.Statistics.ContainsKey(statistic) || (withPlayer && a == _player))
                .OrderByDescending(a => a.Statistics.TryGetValue(statistic, out var v) ? v : 0).ThenBy(a => a.PlayFabId)
                .Select((a, i) => new PlayerLeaderboardEntry
                {
                    PlayFabId = a.PlayFabId, DisplayName = a.DisplayName, Position = i,
                    StatValue = a.Statistics.TryGetValue(statistic, out var v) ? v : 0
                }).ToList();

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback)) return;
            resultCallback?.Invoke(new GetLeaderboardResult
            {
                Leaderboard = Ranking(request.StatisticName, false).Take(request.MaxResultsCount ?? 10).ToList()
            });
        }

        // Always holds the player, with 0 while it has no value yet.
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback)) return;
            var ranking = Ranking(request.StatisticName, true);
            int count = request.MaxResultsCount ?? 10;
            int me = ranking.FindIndex(e => e.PlayFabId == _player.PlayFabId);
            int start = Math.Max(0, Math.Min(me - count / 2, ranking.Count - count));
            resultCallback?.Invoke(new GetLeaderboardAroundPlayerResult { Leaderboard = ranking.Skip(start).Take(count).ToList() });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginResult { public string PlayFabId; }
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    public class LoginWithAndroidDeviceIDRequest { public string AndroidDeviceId; public bool? CreateAccount; }
    public class LoginWithGoogleAccountRequest { public string TitleId; public string ServerAuthCode; public bool? CreateAccount; }
    public class LoginWithGameCenterRequest { public string PlayerId; public bool? CreateAccount; }
    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

    public enum UserDataPermission { Private, Public }
    public class UserDataRecord { public string Value; }
    public class GetUserDataRequest { public List<string> Keys; public uint? IfChangedFromDataVersion; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; public uint DataVersion; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; public UserDataPermission? Permission; }
    public class UpdateUserDataResult { public uint DataVersion; }

    public class StatisticValue { public string StatisticName; public int Value; }
    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class GetPlayerStatisticsRequest { public List<string> StatisticNames; }
    public class GetPlayerStatisticsResult { public List<StatisticValue> Statistics; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }

    public class PlayerLeaderboardEntry { public string DisplayName; public string PlayFabId; public int Position; public int StatValue; }
    public class GetLeaderboardRequest { public string StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
}
