/*
 * Runs the dialog shown when the player dies in battle, offering a revive paid with gold or with a
 * rewarded video, or ending the battle as lost. Both paid paths call DoRevive, which refills
 * health and endurance and sets a flag. Update then waits for the ragdoll stand-up action to
 * exist, starts it, raises the revive callbacks and destroys the dialog. The static cost, counter
 * and ad flag outlive the dialog and carry over between deaths, and the tutorial is hidden while
 * the dialog exists.
 */
using UnityEngine;
using DZ_RPG_Engine;
using AdapterRPGtoTPC;
using TPC_Controller;
using UnityEngine.UI;
using System;
using PrilaVo.AdvertisingManager;

public class ReviveCharacterDialog : MonoBehaviour
{
    public Action OnRevived;
    public static Action OnRevivedStatic;
    public static int GoldCost;
    public static int ShowedCount;
    public static bool AdAvailible;
    public GameObject InAppManagerPrefab;
    public Button ForAdsButton;
    public Text GoldCostText;

    private TutorialInitializer _tutInit;

    // Use this for initialization
    void Start()
    {
        InAppsManager.OnEndManager += UpdateEnoughGold;

        ShowedCount++;
        var key = "Death_Window_Open_" + (GameData.GetGameData().CurrentProgress + 1);
        MediatorUnityAnalytics.SendEvent(key, AnalyticEventOnBtnUp.dictionryForAnalityc);
        UpdateEnoughGold();

        // The ad button shows only while an ad is still allowed, a connection exists and a
        // rewarded video is ready.
        var adsActive = AdAvailible && AdsManager.IsInternetConection() && AdsManager.Instance.IsReadyRewardedVideo(UnityPlacementIDs.rewardedVideo);
        ForAdsButton.gameObject.SetActive(adsActive);
        _tutInit = FindObjectOfType<TutorialInitializer>();
        if (_tutInit != null)
        {
            _tutInit.gameObject.SetActive(false);
        }
    }

    void UpdateEnoughGold()
    {
        GoldCostText.text = GoldCost.ToString();
    }

    private bool _tryStanding;
    int _secondsLeft = 6;
    // Update is called once per frame
    void Update()
    {
        {
            if (_tryStanding && TPCStaticActionListner.TPCHuman.Actions.Moving.RagdollToStand != null)
            {
                TPCStaticActionListner.TPCHuman.Actions.Moving.RagdollToStand.StartAction(null);
                if (OnRevived != null) OnRevived();
                if (OnRevivedStatic != null)
                {
                    OnRevivedStatic();
                    Debug.Log("revived");
                }
                Destroy(transform.parent.gameObject);
            }
        }
    }

    public void ForAd()
    {
        string key = "Death_Window_Ads_" + (GameData.GetGameData().CurrentProgress + 1) +"_"+ ShowedCount;
        MediatorUnityAnalytics.SendEvent(key, AnalyticEventOnBtnUp.dictionryForAnalityc);
        AdsManager.Instance.ShowRewardedVideo(this.DoRevive, UnityPlacementIDs.recoveryAfterDeath);
        // Clearing the flag hides the ad option the next time the dialog opens.
        AdAvailible = false;
        StopAllCoroutines();
    }

    public void ForGold()
    {
        var enoughGold = GameData.GetGameData().CurrentGold >= GoldCost;
        // With too little gold, the shortfall is passed to the in-app purchase screen instead of
        // reviving; when that screen's manager ends, UpdateEnoughGold refreshes the cost text.
        if (!enoughGold) {
            InAppsManager.difficitGold = GoldCost - GameData.GetGameData().CurrentGold;
            InAppsManager.showDificitGoldMessage = true;
            Instantiate(InAppManagerPrefab);
            return;

        }
        // Cost as a percentage of the battle's win reward, for analytics: a cost of 150 against a
        // reward of 300 gives 50.
        int procent = (100 * GoldCost) / BattleGenerator.StaticBattleGenerator.CurrentBattleParams.ResultHandler.GoldForWin;
        string key = "Death_Window_" + (GameData.GetGameData().CurrentProgress + 1) + "_Gold_" + procent;
        MediatorUnityAnalytics.SendEvent(key, AnalyticEventOnBtnUp.dictionryForAnalityc);
        GameData.GetGameData().CurrentGold -= GoldCost;
        GameData.GetGameData().Save();

        // Each gold revive doubles the price of the next, so 150 becomes 300, then 600.
        GoldCost *= 2;
        DoRevive();
        StopAllCoroutines();
    }

    public void OnRejected()
    {
        string key = "Death_Window_Close_" + (GameData.GetGameData().CurrentProgress + 1);
        MediatorUnityAnalytics.SendEvent(key, AnalyticEventOnBtnUp.dictionryForAnalityc);
        Close();
    }

    void Close()
    {
        // Reports the battle as lost with the current frag count before the dialog closes.
        BattleGenerator.StaticBattleGenerator.Finish(
            new BattleGenerator.BattleResult(BattleGenerator.StaticBattleGenerator.CurrentBattleParams,
                                             false, BattleGenerator.StaticBattleGenerator.CurrentFragsCount,
                                             0, 0));
        Destroy(transform.parent.gameObject);
    }

    void DoRevive()
    {
        var player = AdapterRPGtoTPC.RPGGOTransformsManager.GetRPGGO(TPCStaticActionListner.TPCHuman.ObjTransform) as DZ_RPG_Engine.HumanCharacter;
        player.CurrentHealth = player.MaxHealth;
        player.CurrentEndurence = player.MaxEndurence;
        _tryStanding = true;
        TPCStaticActionListner.TPCHuman.ObjTransform.GetComponent<AdapterRPGtoTPC.HumanAdapter>().UndeadDelay = 5f;
    }

    void OnDestroy()
    {
        if (_tutInit != null)
        {
            _tutInit.gameObject.SetActive(true);
        }
        InAppsManager.OnEndManager -= UpdateEnoughGold;
    }
}
