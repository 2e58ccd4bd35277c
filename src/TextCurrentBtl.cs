/*
 * Shows, once at Start, the current battle index within the parent button's league, or "0" when
 * the player's current battle belongs to another league.
 */
using BattleGenerator;
using UnityEngine;
using UnityEngine.UI;

public class TextCurrentBtl : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Text text = GetComponent<Text>();
        TournamentBtnLigaStart ligaStart = GetComponentInParent<TournamentBtnLigaStart>();

        if (TournamentAdapterStatic.GetCurrentBattle(0).ArenaNum == ligaStart.TargetLiga)
        {
            text.text = string.Empty + TournamentAdapterStatic.GetCurrentLigaBattleIndex();
        }
        else
        {
            text.text = "0";
        }
    }
    // Update is called once per frame
    void Update()
    {
    }
}
