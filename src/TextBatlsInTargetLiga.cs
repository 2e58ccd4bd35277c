/*
 * Shows, once at Start, how many battles the league of the parent TournamentBtnLigaStart has.
 */
using BattleGenerator;
using UnityEngine;
using UnityEngine.UI;

public class TextBatlsInTargetLiga : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Text text = GetComponent<Text>();
        TournamentBtnLigaStart ligaStart = GetComponentInParent<TournamentBtnLigaStart>();

        // For the player's current league the count comes from the tournament adapter. Other
        // leagues count the AllBattles entries whose ArenaNum matches, so three battles with arena
        // 2 show "3".
        if (TournamentAdapterStatic.GetCurrentBattle(0).ArenaNum == ligaStart.TargetLiga)
        {
            text.text = string.Empty + TournamentAdapterStatic.GetCurrentLigaBattlesCount();
        }
        else
        {
            int battleCount = 0;
            foreach (TournamentAsset.BattleParameters battle in TournamentAsset.Instance.AllBattles)
            {
                if (battle.ArenaNum == ligaStart.TargetLiga) battleCount++;
            }
            text.text = string.Empty + battleCount;
        }
    }
    // Update is called once per frame
    void Update()
    {
    }
}
