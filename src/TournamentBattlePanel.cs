/*
 * Drives the tournament panel that shows either the next battle to play or a completed battle the
 * player is browsing. The static _battleNum selects the mode: -1 reads everything through
 * TournamentAdapterStatic, and any other value indexes AllBattles directly. Start wires the four
 * buttons and calls Init, which fills the texts and icons and toggles the buttons for the current
 * mode. The next and previous handlers move _battleNum and call Init again, and in browse mode
 * starting opens a dialog offering to return to the current battle.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleGenerator;

public class TournamentBattlePanel : MonoBehaviour
{
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _description;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Text _reward;
    [SerializeField]
    private Text _aliesCount;
    [SerializeField]
    private Text _enemiesCount;
    [SerializeField]
    private TournamentLigaShowIcon _ligaIcon;

    [SerializeField]
    private Button _nextBattleBtn;
    [SerializeField]
    private Button _prevBattleBtn;
    [SerializeField]
    private Button _startBattle;
    [SerializeField]
    private Button _complitedBattle;

    /// <summary>
    /// Static, so a value set through SetBattle before the panel starts, or left by earlier
    /// browsing, carries over to the next panel instance.
    /// </summary>
    private static int _battleNum = -1;

    public static void SetBattle(int btlNum)
    {
        _battleNum = btlNum;
    }

    private void Start()
    {
        // Both start buttons share OnStartPressed, which acts according to the mode.
        _startBattle.onClick.AddListener(OnStartPressed);
        _complitedBattle.onClick.AddListener(OnStartPressed);
        _nextBattleBtn.onClick.AddListener(OnNext);
        _prevBattleBtn.onClick.AddListener(OnPrev);
       
        Init();
    }

    private void Update()
    {
       
    }

    private void Init()
    {
        if (_battleNum == -1)
        {
            // -1 makes the league icon follow the current league instead of a fixed one.
            _ligaIcon.SetLiga(-1);
            if (GameData.GetGameData().CurrentProgress == 0)
            {
                _prevBattleBtn.gameObject.SetActive(false);
            }
            else
            {
                _prevBattleBtn.gameObject.SetActive(true);
            }

            // There is nothing after the current battle to browse, so next is hidden.
            _nextBattleBtn.gameObject.SetActive(false);

            _title.text = XLocalization.Get(TournamentAdapterStatic.GetCurrentBattle().Name);
            _description.text = XLocalization.Get(TournamentAdapterStatic.GetCurrentBattle().Hystory);
            _icon.sprite = TournamentAdapterStatic.GetCurrentBattle().Icon;
            // More than one EnemiesDM entry means the player stands alone; otherwise the player is
            // added to the Allies count.
            if (TournamentAdapterStatic.GetCurrentBattle().EnemiesDM.Length > 1)
            {
                _enemiesCount.text = TournamentAdapterStatic.GetCurrentBattle().EnemiesDM.Length.ToString();
                _aliesCount.text = "1";
            }
            else
            {
                _enemiesCount.text = TournamentAdapterStatic.GetCurrentBattle().AnemiesCmd.Length.ToString();
                _aliesCount.text = (TournamentAdapterStatic.GetCurrentBattle().Allies.Length + 1).ToString();
            }
            _reward.text = TournamentAdapterStatic.GetCurrentBattle().GoldReward.ToString();

            _complitedBattle.gameObject.SetActive(false);
            _startBattle.gameObject.SetActive(true);
        }
        else
        {
            // ArenaNum starts at 1 while league indices start at 0.
            _ligaIcon.SetLiga(TournamentAsset.Instance.AllBattles[_battleNum].ArenaNum - 1);
            _complitedBattle.gameObject.SetActive(true);
            _startBattle.gameObject.SetActive(false);
            if (_battleNum == 0)
            {
                _prevBattleBtn.gameObject.SetActive(false);
            }
            else
            {
                _prevBattleBtn.gameObject.SetActive(true);
            }

            // Next is shown for every completed battle, because OnNext turns the step onto the
            // current battle into current mode.
            if (_battleNum < GameData.GetGameData().CurrentProgress)
            {
                _nextBattleBtn.gameObject.SetActive(true);
            }
            else
            {
                _nextBattleBtn.gameObject.SetActive(false);
            }

            _title.text = XLocalization.Get(TournamentAsset.Instance.AllBattles[_battleNum].Name);
            _description.text = XLocalization.Get(TournamentAsset.Instance.AllBattles[_battleNum].Hystory);
            _icon.sprite = TournamentAsset.Instance.AllBattles[_battleNum].Icon;
            if (TournamentAsset.Instance.AllBattles[_battleNum].EnemiesDM.Length > 1)
            {
                _enemiesCount.text = TournamentAsset.Instance.AllBattles[_battleNum].EnemiesDM.Length.ToString();
                _aliesCount.text = "1";
            }
            else
            {
                _enemiesCount.text = TournamentAsset.Instance.AllBattles[_battleNum].AnemiesCmd.Length.ToString();
                _aliesCount.text = (TournamentAsset.Instance.AllBattles[_battleNum].Allies.Length + 1).ToString();
            }
            _reward.text = TournamentAsset.Instance.AllBattles[_battleNum].GoldReward.ToString();
        }
    }

    private void OnStartPressed()
    {
        if (_battleNum == -1)
        {
            TournamentAdapterStatic.GetCurrentBattle().Start(false);
        }
        else
        {
            // On confirm, ToCurrentBattle switches the panel back to the current battle;
            // cancelling keeps the browsed one.
            MessagesManager.ShowDialog(XLocalization.Get("storyCompletedBattle"), XLocalization.Get("storyGoToCurrentBattle"), XLocalization.Get("storyGoTo"), XLocalization.Get("cancel"), ToCurrentBattle);
        }
    }

    private void ToCurrentBattle(bool result)
    {
        if (result)
        {
            _battleNum = -1;
            Init();
        }
    }

    private void OnNext()
    {
        if (_battleNum == -1)
        {
            return;
        }

        _battleNum++;
        // Example: with CurrentProgress 5, stepping forward from battle 4 reaches 5 and switches
        // back to the current-battle view.
        if (_battleNum == GameData.GetGameData().CurrentProgress)
        {
            _battleNum = -1;
        }
        Init();
    }

    private void OnPrev()
    {
        if (_battleNum == -1)
        {
            if (GameData.GetGameData().CurrentProgress == 0)
            {
                return;
            }
            // Stepping back from the current battle lands on the latest completed one; with no
            // progress there is nothing to browse.
            _battleNum = GameData.GetGameData().CurrentProgress - 1;
            Init();
        }
        else
        {
            // At battle 0, the previous step does nothing.
            if (_battleNum > 0)
            {
                _battleNum--;
                Init();
            }
        }
    }
}
