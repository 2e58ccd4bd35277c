/*
 * Switches the shared BestScoreList between the time, kills and waves statistics. Each handler
 * disables its own tab button to mark it as selected and enables the other two. It then sets the
 * list's statistic name, time formatting and icon before refreshing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BestScoreTabsController : MonoBehaviour
{
    public Button TimeButton;
    public Button KillsButton;
    public Button WavesButton;

    public Sprite TimeSprite;
    public Sprite KillsSprite;
    public Sprite WavesSprite;

    public BestScoreList BestScoreList;
    
    public void OpenTime()
    {
        TimeButton.interactable = false;
        KillsButton.interactable = true;
        WavesButton.interactable = true;
        BestScoreList.StatisticName = "BestSurvivalTime";
        BestScoreList.FormatAsTime = true;
        BestScoreList.ListItemsIcon = TimeSprite;
        // Refresh comes last because the requests read StatisticName, and the rows built later
        // read FormatAsTime and ListItemsIcon.
        BestScoreList.Refresh();
    }

    public void OpenKills()
    {
        TimeButton.interactable = true;
        KillsButton.interactable = false;
        WavesButton.interactable = true;
        BestScoreList.StatisticName = "BestSurvivalKills";
        BestScoreList.FormatAsTime = false;
        BestScoreList.ListItemsIcon = KillsSprite;
        BestScoreList.Refresh();
    }

    public void OpenWaves()
    {
        TimeButton.interactable = true;
        KillsButton.interactable = true;
        WavesButton.interactable = false;
        BestScoreList.StatisticName = "BestSurvivalWaves";
        BestScoreList.FormatAsTime = false;
        BestScoreList.ListItemsIcon = WavesSprite;
        BestScoreList.Refresh();
    }
}
