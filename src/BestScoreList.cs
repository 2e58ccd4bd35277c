/*
 * Fills this transform with leaderboard rows for one PlayFab statistic. Refresh sends two requests
 * at once, one for the top entries and one for the entries around the player. Each success
 * callback stores its list and calls OnLoaded, which redraws only when both lists are present. Not
 * being logged in, or either request failing, goes to OnError, which shows one row with the local
 * best value from GameData. The tab controller changes StatisticName, FormatAsTime and
 * ListItemsIcon before calling Refresh.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BestScoreList : MonoBehaviour
{
    public string StatisticName = "BestSurvivalTime";
    public bool FormatAsTime = true;
    public Sprite ListItemsIcon = default;
    public Color ActiveListItem = new Color(0.8f, 0.3f, 0.3f, 0.3f);
    public GameObject LoadingSpinner;
    public GameObject BestScoreListItem;
    public GameObject LoginListItem;
    public GameObject EtcListItem;
    public int TopPlayersCount = 3;
    public int AroundPlayersCount = 3;

    List<PlayerLeaderboardEntry> _topLeaderboard;
    List<PlayerLeaderboardEntry> _aroundLeaderboard;

    private void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        // When logged out, the local-best row from OnError is followed by a login prompt row.
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            OnError();
            Instantiate(LoginListItem, transform);
            return;
        }

        LoadingSpinner.SetActive(true);
        // Clearing both lists makes OnLoaded wait for this Refresh's own two responses.
        _topLeaderboard = _aroundLeaderboard = null;

        // The top list asks for TopPlayersCount + AroundPlayersCount entries. A player close to
        // the top can then be shown in one unbroken block.
        GetLeaderboardRequest topRequest = new GetLeaderboardRequest
        {
            MaxResultsCount = TopPlayersCount + AroundPlayersCount,
            StatisticName = StatisticName
        };
        PlayFabClientAPI.GetLeaderboard(topRequest, result =>
        {
            _topLeaderboard = result.Leaderboard;
            OnLoaded();
        }, error => 
        {
            OnError();
            Debug.Log(error.ErrorMessage);
        });
        
        GetLeaderboardAroundPlayerRequest aroundRequest = new GetLeaderboardAroundPlayerRequest
        {
            MaxResultsCount = AroundPlayersCount,
            StatisticName = StatisticName,
        };
        PlayFabClientAPI.GetLeaderboardAroundPlayer(aroundRequest, result =>
        {
            _aroundLeaderboard = result.Leaderboard;
            OnLoaded();
        }, error =>
        {
            Debug.Log(error.ErrorMessage);
            OnError();
        });
    }

    void OnLoaded()
    {
        // Each callback calls this method, and it draws only once both lists of this Refresh are
        // present.
        if (_topLeaderboard == null || _aroundLeaderboard == null) return;

        foreach (Transform child in transform) Destroy(child.gameObject);

        // Positions are zero-based. If the last entry around the player is above place
        // TopPlayersCount + AroundPlayersCount, the top list already covers the player. An empty
        // around list (the player has no score yet) shows the top list alone.
        bool isClose = _aroundLeaderboard.Count == 0 || _aroundLeaderboard[_aroundLeaderboard.Count - 1].Position < TopPlayersCount + AroundPlayersCount;
        if (isClose)
        {
            foreach (PlayerLeaderboardEntry entry in _topLeaderboard) AddEntry(entry);
        }
        else
        {
            foreach (PlayerLeaderboardEntry entry in _topLeaderboard.Take(TopPlayersCount)) AddEntry(entry);
            Instantiate(EtcListItem, transform);
            foreach (PlayerLeaderboardEntry entry in _aroundLeaderboard) AddEntry(entry);
        }
        Instantiate(EtcListItem, transform);

        LoadingSpinner.SetActive(false);
    }

    void OnError()
    {
        foreach (Transform child in transform) Destroy(child.gameObject);

        GameObject entry = Instantiate(BestScoreListItem, transform);

        // Any statistic name other than the two checked here falls back to BestSurvivalWaves.
        int stat =
            StatisticName == "BestSurvivalTime" ? GameData.GetGameData().BestSurvivalTime :
            StatisticName == "BestSurvivalKills" ? GameData.GetGameData().BestSurvivalKills :
            GameData.GetGameData().BestSurvivalWaves;
        Text[] texts = entry.GetComponentsInChildren<Text>();
        texts[0].text = $"?. {"You"}";
        if (FormatAsTime)
        {
            // Seconds are shown as minutes:seconds, so 125 gives "02:05". Minutes are not capped,
            // so 6000 gives "100:00".
            texts[1].text = string.Format("{0:00}:{1:00}", stat / 60, stat % 60);
        }
        else
        {
            texts[1].text = stat.ToString();
        }
        // GetComponentsInChildren lists the row's own Image first, so index 1 is the first Image
        // below it.
        entry.GetComponentsInChildren<Image>()[1].sprite = ListItemsIcon;
        entry.GetComponent<Image>().color = ActiveListItem;

        LoadingSpinner.SetActive(false);
    }
    
    void AddEntry(PlayerLeaderboardEntry entry)
    {
        GameObject entryObj = Instantiate(BestScoreListItem, transform);
        var texts = entryObj.GetComponentsInChildren<Text>();
        // Players without a display name are shown by the first five characters of their PlayFab
        // id.
        string displayName = entry.DisplayName ?? entry.PlayFabId.Substring(0, 5);
        // Positions are zero-based, so the first place reads "1.".
        texts[0].text = $"{entry.Position + 1}. {displayName}";
        if (FormatAsTime)
        {
            texts[1].text = string.Format("{0:00}:{1:00}", entry.StatValue / 60, entry.StatValue % 60);
        }
        else
        {
            texts[1].text = entry.StatValue.ToString();
        }
        // Highlights the row that belongs to the signed-in player.
        if (entry.PlayFabId == CloudSaver.PlayFabId)
        {
            entryObj.GetComponent<Image>().color = ActiveListItem;
        }
        entryObj.GetComponentsInChildren<Image>()[1].sprite = ListItemsIcon;
    }
}
