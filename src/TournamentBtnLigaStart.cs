/*
 * A tournament league button that picks one of three looks at Start by comparing its target league
 * with the adapter's current league number. The target can be blocked and not clickable, in
 * progress (the next league), or completed. A completed league stores the index of its last battle
 * in AllBattles. On pointer up that index is passed to TournamentBattlePanel.SetBattle before the
 * battle panel window is shown.
 */
using BattleGenerator;
using GladiatorMainMenu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TournamentBtnLigaStart : MonoBehaviour, IPointerUpHandler
{
    [SerializeField]
    RectTransform _battlePanel;

    [SerializeField]
    int targetLiga = 1;

    [SerializeField]
    GameObject _inProgressImg, _complitedImg, _blockedImg;

    /// <summary>
    /// Holds -1 unless a completed league finds one of its battles. It is the value handed to
    /// TournamentBattlePanel.SetBattle.
    /// </summary>
    int _battleForLoad = -1;
    Button _btn;

    public int TargetLiga => targetLiga;

    // Use this for initialization
    void Start()
    {
        Init();
    }

    void Init()
    {
        _btn = GetComponent<Button>();

        // Leagues count from 1. If the current league number is 2, target 3 is in progress, 1 and
        // 2 are completed, and 0 or 4 and above are blocked.
        if (targetLiga < 1 || targetLiga > TournamentAdapterStatic.GetCurrentLigaNum() + 1)
        {
            SetBlocked();
            return;
        }

        if (targetLiga == TournamentAdapterStatic.GetCurrentLigaNum() + 1)
        {
            SetInProgress();
            return;
        }

        // Any target that reaches this point is below current + 1, so it always counts as
        // completed.
        if (targetLiga < TournamentAdapterStatic.GetCurrentLigaNum() + 1)
        {
            SetComlited();
            return;
        }
    }

    void SetBlocked()
    {
        _inProgressImg.SetActive(false);
        _complitedImg.SetActive(false);
        _blockedImg.SetActive(true);
        _btn.interactable = false;
    }

    void SetInProgress()
    {
        _inProgressImg.SetActive(true);
        _complitedImg.SetActive(false);
        _blockedImg.SetActive(false);
        _battleForLoad = -1;
        _btn.interactable = true;
    }

    void SetComlited()
    {
        // The loop keeps the last match. With arenas [1,1,2,2,2] and target 2 the result is 4, and
        // with no match the value stays -1.
        for (int i = 0; i < TournamentAsset.Instance.AllBattles.Length; i++)
        {
            var battle = TournamentAsset.Instance.AllBattles[i];
            if (battle.ArenaNum == targetLiga)
            {
                _battleForLoad = i;
            }
        }

        // If the player's current battle is in this league, the value is reset to -1, the same as
        // for an in-progress league.
        if (TournamentAdapterStatic.GetCurrentBattle(0).ArenaNum == targetLiga)
        {
            _battleForLoad = -1;
        }

        _inProgressImg.SetActive(false);
        _complitedImg.SetActive(true);
        _blockedImg.SetActive(false);
        _btn.interactable = true;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // This handler runs on pointer release apart from the Button's own click handling, so this
        // check keeps blocked leagues from opening the panel.
        if (_btn.interactable)
        {
            TournamentBattlePanel.SetBattle(_battleForLoad);
            MainMenuManager.Inst.ShowWindow(_battlePanel);
        }
    }
}
