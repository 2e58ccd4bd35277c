/*
 * Drives the rewarded-video button for gold. Each frame it derives one of four states from
 * internet reachability, a cooldown end time kept in PlayerPrefs and ad readiness, then toggles
 * the active button, the inactive button and a lock icon. A finished video grants gold by arena
 * number, saves, shows a reward message and starts a three-hour cooldown with a matching
 * notification. OnRewardError opens an error panel chosen from the state computed in the last
 * Update. Instance is assigned in Awake, and InAppsAdErrorPanel reads the cooldown through it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
public class InAppsAdReward : MonoBehaviour
{
    [SerializeField] private Text _timerText;
    [SerializeField] private Text _titleText;
    [SerializeField] private GameObject _adRewardCompletePanelPrefab;
    [SerializeField] private GameObject _adRewardErrorPanelPrefab;
    [SerializeField] private Sprite _currentSprite;
    [SerializeField] private GameObject _correctButton;
    [SerializeField] private GameObject _uncorrectButton;
    [SerializeField] private GameObject _lockIcon;
    /// <summary>
    /// Written only in Update; before the first Update it holds the enum's default value.
    /// </summary>
    private AdButtonState _CurrentAdButtonState;
    public static InAppsAdReward Instance;
    /// <summary>
    /// End of the cooldown. Awake raises a past value to the moment it ran, and ShowRewardPanel
    /// moves it three hours ahead.
    /// </summary>
    private DateTime _benchmarkTimer;
    /// <summary>
    /// PlayerPrefs key under which the cooldown end is stored as text.
    /// </summary>
    [SerializeField]
    private string _rewardTimerID = "RewardTimerID";
    /// <summary>
    /// These and the following strings are localization keys handed to InAppsAdErrorPanel, not
    /// display text.
    /// </summary>
    [SerializeField] private string _internetErrorTitle = "internetErrorTitle";
    [SerializeField] private string _internetErrorDescription = "in-apps-internet-description";
    [SerializeField] private string _inAppsAdNotFound = "in-apps-ad-not-found";
    [SerializeField] private string _inAppsAdNotFoundDescription = "in-apps-ad-not-found-description";
    [SerializeField] private string _inAppsTimerDescription = "in-apps-timer-decsription";
    public AdButtonState CurrentAdButtonState
    {
        get
        {
            return _CurrentAdButtonState;
        }
    }

    public DateTime BenchmarkTimer
    {
        get
        {
            return _benchmarkTimer;
        }
    }

    void Awake()
    {
        Instance = this;
        // On first run the key is missing and GetString returns an empty string, so the current
        // time is stored and the cooldown counts as already over.
        if (PlayerPrefs.GetString(_rewardTimerID) == string.Empty)
        {
            string strTime = DateTime.Now.ToString();
            PlayerPrefs.SetString(_rewardTimerID, strTime);
        }

        // The time is written with DateTime.ToString and read with Convert.ToDateTime; both use
        // the current culture's format.
        _benchmarkTimer = Convert.ToDateTime(PlayerPrefs.GetString(_rewardTimerID));
        // An expired cooldown is reset to now, so Update finds it not greater than DateTime.Now
        // and shows no countdown.
        if (_benchmarkTimer < DateTime.Now)
        {
            _benchmarkTimer = DateTime.Now;
            _timerText.text = XLocalization.Get("in-apps-ad-button-free");
        }
    }

    void Start()
    {
        // Shows the same amounts that ShowRewardPanel grants for arenas 0 to 3; other arenas keep
        // the title text from the scene.
        switch (BattleGenerator.TournamentAdapterStatic.GetCurrentBattle().ArenaNum)
        {
            case (0):
            case (1):
                {
                    _titleText.text = "" + 10;
                    break;
                }
            case (2):
                {
                    _titleText.text = "" + 100;
                    break;
                }
            case (3):
                {
                    _titleText.text = "" + 300;
                    break;
                }
        }
    }

    public void ShowRewardVideo()
    {
        // ShowRewardPanel is passed as the callback, and gold is granted only inside it.
        AdsManager.Instance.ShowRewardedVideo(ShowRewardPanel, PrilaVo.AdvertisingManager.UnityPlacementIDs.buyMoneyMagazine);    
    }

    public void OnRewardError()
    {
        // The panel is parented to the nearest Canvas above this object, so it is drawn in the
        // same UI.
        GameObject errorPanelObject = Instantiate(_adRewardErrorPanelPrefab, GetComponentInParent<Canvas>().transform);
        InAppsAdErrorPanel errorPanel = errorPanelObject.GetComponent<InAppsAdErrorPanel>();
        // The FullActive state has no case here, so the panel keeps its prefab texts.
        switch (_CurrentAdButtonState)
        {
            case (AdButtonState.NoInternet):
                {

                    errorPanel.SetAdErrorPanel(_internetErrorTitle, _internetErrorDescription, false);
                    break;
                }
            case (AdButtonState.TimerActive):
                {

                    // Only the cooldown state turns on the live countdown in the error panel.
                    errorPanel.SetAdErrorPanel(_inAppsAdNotFound, _inAppsTimerDescription, true);
                    break;
                }
            case (AdButtonState.AdNotFound):
                {
                    errorPanel.SetAdErrorPanel(_inAppsAdNotFound, _inAppsAdNotFoundDescription, false);
                    break;
                }
        }    
    }

    private void ShowRewardPanel()
    {
        int goldReward = 0;
        // For example, arena 2 grants 100 gold; arenas outside 0–3 use the integer
        // Random.Range(10, 300), which yields 10 to 299.
        switch (BattleGenerator.TournamentAdapterStatic.GetCurrentBattle().ArenaNum)
        {
            case (0):
            case (1):
                {
                    goldReward = 10;
                    break;
                }
            case (2):
                {
                    goldReward = 100;
                    break;
                }
            case (3):
                {
                    goldReward = 300;
                    break;
                }
            default:
                {
                    goldReward = UnityEngine.Random.Range(10, 300);
                    break;
                }
        }

        // The gold is saved before the message is shown and the cooldown is written.
        GameData.GetGameData().CurrentGold += goldReward;
        GameData.GetGameData().Save();
        MessagesManager.ShowReward(_currentSprite, goldReward.ToString(), true);
        // The cooldown ends at now plus three hours, so a reward at 14:00 locks the button until
        // 17:00. It is persisted, so it also holds after a restart.
        _benchmarkTimer = DateTime.Now;
        _benchmarkTimer = _benchmarkTimer.AddHours(3);
        string strTime = _benchmarkTimer.ToString();
        PlayerPrefs.SetString(_rewardTimerID, strTime);
        // 10800 seconds is the same three hours as the cooldown.
        NotifyController.SetNotificationStatic(NotificationType.adsInApp, 10800);
    }

    private void Update()
    {
        // Going offline overrides the cooldown: without internet the state is NoInternet and the
        // free label shows, even while a cooldown runs.
        if(AdsManager.IsInternetConection())
        {
            // Only the Hours, Minutes and Seconds parts are shown; 2h 59m 30s left shows
            // "02:59:30".
            if (_benchmarkTimer > DateTime.Now)
            {
                _CurrentAdButtonState = AdButtonState.TimerActive;
                TimeSpan timer = _benchmarkTimer - DateTime.Now;
                _timerText.text = string.Format("{0:00}:{1:00}:{2:00}", timer.Hours, timer.Minutes, timer.Seconds);
            }
            else if (!AdsManager.Instance.IsReadyRewardedVideo(PrilaVo.AdvertisingManager.UnityPlacementIDs.buyMoneyMagazine))
            {
                // The cooldown is over, but no rewarded video is ready for this placement.
                _CurrentAdButtonState = AdButtonState.AdNotFound;
                _timerText.text = XLocalization.Get("in-apps-ad-button-free"); 
            }
            else
            {
                _CurrentAdButtonState = AdButtonState.FullActive;
                _timerText.text = XLocalization.Get("in-apps-ad-button-free");
            }
        }
        else
        {
            _CurrentAdButtonState = AdButtonState.NoInternet;
            _timerText.text = XLocalization.Get("in-apps-ad-button-free");
        }

        // Only FullActive shows the working button; the other three states show the inactive one,
        // and only the cooldown adds the lock icon.
        switch (_CurrentAdButtonState)
        {
            case (AdButtonState.TimerActive):
                {
                    _uncorrectButton.SetActive(true);
                    _correctButton.SetActive(false);
                    _lockIcon.SetActive(true);
                    break;
                }
            case (AdButtonState.NoInternet):
                {
                    _uncorrectButton.SetActive(true);
                    _correctButton.SetActive(false);
                    _lockIcon.SetActive(false);
                    break;
                }
            case (AdButtonState.AdNotFound):
                {
                    _uncorrectButton.SetActive(true);
                    _correctButton.SetActive(false);
                    _lockIcon.SetActive(false);
                    break;
                }
            case (AdButtonState.FullActive):
                {
                    _uncorrectButton.SetActive(false);
                    _lockIcon.SetActive(false);
                    _correctButton.SetActive(true);
                    break;
                }
        }
    }
}
