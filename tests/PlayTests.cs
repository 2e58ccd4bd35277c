/*
 * Plays the example end to end, one scenario per test: Game.Save or Game.NewSave prepares a save
 * folder, Game.Play runs the game's own Main on it in a fresh load with Random seeded and feeds it
 * semicolon-separated commands, and the returned text is searched for screens and log lines.
 * Splitting the output on "> show" puts the text before the first show at index 0, so shows[1] is
 * the first screen printed, and Game.LastShow gives the last. Results that outlast a play are read
 * back with Game.Saved, from PlayerPrefs.json in the save folder or from files beside it.
 */
using System;
using System.IO;
using System.Linq;
using DZ_RPG_Engine;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each thing the game does, played through the example as a user plays it.
/// </summary>
public class PlayTests
{
    [Fact]
    public void StartOpensTutorialOnFirstRunThenMenu()
    {
        var save = Game.NewSave();
        // With no region the culture is invariant; the first screen is checked only in the output
        // before the Accept tap, and after it the first run lands in scene 2.
        var first = Game.Play(save, "wait 1;show;tap Accept;wait 1;show", region: null);
        Assert.Contains("[CloudSaver] Connected to PlayFab", first);
        Assert.Contains("Cell5 <cell-on>", first.Substring(0, first.IndexOf("> tap Accept")));
        Assert.Contains("scene 2", Game.LastShow(first));

        // Marking the tutorial done and saving is enough for the next start to open scene 4; the
        // save goes through GetGameData(), which the test expects to return the data Saved just
        // loaded.
        Game.Saved(save).TutorialProgress = 1;
        GameData.GetGameData().Save();
        Assert.Contains("scene 4", Game.LastShow(Game.Play(save, "wait 1;show")));
    }

    [Fact]
    public void GdprConsentAcceptPrivacyLinkAndWithdraw()
    {
        var save = Game.NewSave();
        // In de-DE the consent dialog is up before any tap, the privacy link goes out through
        // OpenURL, and accepting leads on to scene 2.
        var first = Game.Play(save, "wait 0.5;show;tap PrivacyPolicy;tap Accept;wait 1;show", region: "de-DE");
        Assert.Contains("GdprDialog", first.Substring(0, first.IndexOf("> tap")));
        Assert.Contains("OpenURL: http://studio.example/PrivacyPolicy.pdf", first);
        Assert.Contains("scene 2", Game.LastShow(first));

        Game.Saved(save).TutorialProgress = 1;
        GameData.GetGameData().Save();
        // Withdrawing from Settings brings the dialog back in the same play.
        var withdrawn = Game.Play(save, "wait 1;tap Settings;tap WithdrawConsent;wait 1;show", region: "de-DE");
        Assert.Contains("GdprDialog", Game.LastShow(withdrawn));

        // With en-US the same save goes straight to scene 4 and Settings has no withdraw button,
        // yet a later de-DE play asks again, so the withdrawal is kept between plays and the
        // question depends on the region.
        var outsideEu = Game.Play(save, "wait 1;tap Settings;show", region: "en-US");
        Assert.Contains("scene 4", Game.LastShow(outsideEu));
        Assert.DoesNotContain("WithdrawConsent", Game.LastShow(outsideEu));
        Assert.Contains("GdprDialog", Game.LastShow(Game.Play(save, "wait 1;show", region: "de-DE")));
    }

    [Fact]
    public void TutorialTeachesEachActionThenOpensMenu()
    {
        var save = Game.NewSave();
        // Thirty attack taps 0.6 s apart, then 8 s, let the tutorial fight finish; the analytics
        // lines mark the power-attack step and the end.
        var played = Game.Play(save, "wait 2;tap Attack;wait 4;show;axis Horizontal 1;wait 1;axis Horizontal 0;wait 2;show;hold Attack 1;wait 3;"
                                     + Game.Times(30, "tap Attack;wait 0.6") + "wait 8;show");
        Assert.Contains("Swipe the joystick left or right to dodge!", played);
        Assert.Contains("He blocks! Hold the attack button for a power attack!", played);
        Assert.Contains("[Analytics] Tutorial_Step_ForceAttack", played);
        Assert.Contains("[Analytics] Tutorial_Step_Finish", played);
        Assert.Contains("scene 4", Game.LastShow(played));
        Assert.Contains("BattlePanel(Clone)", Game.LastShow(played));
        Assert.Equal(1, Game.Saved(save).TutorialProgress);

        // Tapping Pause twice early also ends in the menu, and the tutorial still counts as done.
        var skipped = Game.NewSave();
        Assert.Contains("scene 4", Game.LastShow(Game.Play(skipped, "wait 2;tap Pause;wait 0.5;tap Pause;wait 1;show")));
        Assert.Equal(1, Game.Saved(skipped).TutorialProgress);
    }

    [Fact]
    public void TournamentMapShowsLeaguesAndBrowsesBattles()
    {
        // Progress 6 is the first battle of League 2, which has 6 battles; League 3 stays locked.
        var save = Game.Save(d => d.CurrentProgress = 6);
        var map = Game.Play(save, "wait 1;show;tap League2;show;tap Prev;show;tap Next;show");
        // The map's assertions look only at the output before tapping League2.
        var menu = map.Substring(0, map.IndexOf("> tap League2"));
        Assert.Matches("League1 \\[button\\]\\s+Label \"League 1\"\\s+Completed", menu);
        Assert.Matches("League2 \\[button\\]\\s+Label \"League 2\"\\s+InProgress <league-in-progress>\\s+Battles \"6\"\\s+Current \"1\"", menu);
        Assert.Contains("League3 [button, disabled]", menu);

        var panel = map.Substring(map.IndexOf("BattlePanel(Clone)"));
        Assert.Contains("LeagueIcon <league2>", panel);
        // The bar is one battle of six: 1/6 ≈ 0.167, printed as 0.17.
        Assert.Contains("LeagueProgress fill 0.17", panel);
        Assert.Contains("Reward \"110\"", panel);
        // Prev shows the previous, already won battle; Next returns to the current one with its
        // Start button.
        var previous = map.Substring(map.IndexOf("> tap Prev"));
        Assert.Contains("Description \"The Stone Circle greets you with a free-for-all.\"", previous);
        Assert.Contains("Won [button]", previous);
        Assert.Contains("Start [button]", Game.LastShow(map));
    }

    [Fact]
    public void StoryTeamBattleIsWonByAttackingAndLostByWaiting()
    {
        var save = Game.Save();
        // Fourteen attacks half a second apart win the first story battle, paying 50 gold and
        // moving progress from 0 to 1.
        var won = Game.Play(save, "wait 1;tap Fight;wait 1;" + Game.Times(14, "tap Attack;wait 0.5") + "wait 3;show");
        Assert.Contains("Victory!", Game.LastShow(won));
        Assert.Contains("TotalGold \"50\"", Game.LastShow(won));
        var data = Game.Saved(save);
        Assert.Equal(50, data.CurrentGold);
        Assert.Equal(1, data.CurrentProgress);

        var lost = Game.Save();
        // Waiting 40 s without attacking and then giving up is a defeat that leaves progress at 0.
        var played = Game.Play(lost, "wait 1;tap Fight;wait 40;tap GiveUp;wait 4;show");
        Assert.Contains("Defeat", Game.LastShow(played));
        Assert.Equal(0, Game.Saved(lost).CurrentProgress);
    }

    [Fact]
    public void StoryFreeForAllIsWonByAttacking()
    {
        var save = Game.Save(d => d.CurrentProgress = 2);
        // Progress 2 starts story battle 3, as the analytics line counts battles from 1; 80
        // attacks win it for 70 gold and progress 3.
        var won = Game.Play(save, "wait 1;tap Fight;wait 1;" + Game.Times(80, "tap Attack;wait 0.5") + "show");
        Assert.Contains("[Analytics] Story_Start_3", won);
        Assert.Contains("TotalGold \"70\"", Game.LastShow(won));
        Assert.Equal(3, Game.Saved(save).CurrentProgress);
    }

    [Fact]
    public void ReviveForGoldThenDoubleCostThenShopThenVideo()
    {
        var save = Game.Save(d => d.CurrentGold = 30);
        // Waiting 40 s lets the hero die. The first revive costs 25 of the 30 gold and restores
        // full health; at the next death the cost doubles to 50, and with 5 left the player is 45
        // short, so the gold offer appears. After closing it the revive for a video works, and 30
        // − 25 = 5 is the gold saved.
        var played = Game.Play(save, "wait 1;tap Fight;wait 40;show;tap ReviveForGold;wait 0.5;show;wait 60;tap ReviveForGold;wait 0.2;show;"
                                     + "tap CloseShop;wait 0.1;tap ReviveForVideo;wait 0.5;show");
        var shows = played.Split("> show");
        Assert.Contains("Cost \"25\"", shows[1]);
        Assert.Contains("Character hp 10/10, team 1, Standing", shows[2]);
        Assert.Contains("Cost \"50\"", shows[3]);
        Assert.Contains("Text \"You need 45 more gold. Get 1000 gold for $0.99?\"", shows[3]);
        Assert.Contains("[Ads] rewarded video watched: recoveryAfterDeath", played);
        Assert.Contains("Character hp 10/10, team 1, Standing", shows[4]);
        Assert.Equal(5, Game.Saved(save).CurrentGold);
    }

    [Fact]
    public void ResultScreenPaysDoubleAndMaxRewardForVideosAndAsksForRating()
    {
        // A strengthened hero on story battle 4 walks forward, then attacks 30 times. Winning pays
        // 80; MaxGold and DoubleGold together bring it to 160, which is also the saved total.
        var save = Game.Save(d => { d.CurrentProgress = 3; d.MainCharacter.MaxHealth = 100; d.MainCharacter.MaxSterngth = 30; });
        var played = Game.Play(save, "wait 1;tap Fight;wait 25;axis Vertical 1;wait 2;axis Vertical 0;" + Game.Times(30, "tap Attack;wait 0.5")
                                     + "show;tap MaxGold;tap DoubleGold;wait 0.1;show;tap Next;wait 1;show");
        var shows = played.Split("> show");
        Assert.Contains("MaxGold [button]", shows[1]);
        Assert.Contains("TotalGold \"80\"", shows[1]);
        Assert.Contains("TotalGold \"160\"", shows[2]);
        Assert.Contains("AllEnemiesPaid", shows[2]);
        Assert.Contains("scene 4", shows[3]);
        Assert.Equal(160, Game.Saved(save).CurrentGold);

        var rated = Game.Save(d => { d.CurrentProgress = 9; d.MainCharacter.MaxHealth = 100; d.MainCharacter.MaxSterngth = 30; });
        // On battle 10 (progress 9) a win brings up the rating screen; five stars open the market
        // link and record AppRated as 1 in PlayerPrefs.json.
        played = Game.Play(rated, "wait 1;tap Fight;wait 1;axis Vertical 1;wait 2.3;axis Vertical 0;" + Game.Times(20, "tap Attack;wait 0.5") + "show;tap Star5");
        Assert.Contains("RateApp(Clone)", Game.LastShow(played));
        Assert.Contains("OpenURL: market://details?id=com.example.app", played);
        Assert.Contains("\"AppRated\":\"i:1\"", System.IO.File.ReadAllText(System.IO.Path.Combine(rated, "PlayerPrefs.json")));
    }

    [Fact]
    public void LossOnBattle12OffersTheMaceForGoldOrVideo()
    {
        // Progress 11 is battle 12. The figures fit a mace price of 120: with 50 gold the panel
        // shows 70 missing and offers only the video, and with 150 the purchase leaves 30.
        var save = Game.Save(d => { d.CurrentProgress = 11; d.CurrentGold = 50; });
        var played = Game.Play(save, "wait 1;tap Fight;wait 70;tap GiveUp;wait 4;show;tap MaceForVideo;wait 0.5;show");
        var help = played.Split("> show")[1];
        Assert.Contains("Amount \"70\"", help);
        Assert.Contains("MaceForVideo [button]", help);
        Assert.DoesNotContain("BuyMace [button]", help);
        Assert.Contains("MaceTaken \"The mace is in your hand!\"", Game.LastShow(played));
        var data = Game.Saved(save);
        Assert.Equal(0, data.CurrentGold);
        Assert.Contains(data.MainCharacter.ClosedOnHuman.AllCarringObjects, c => c.CarredRPGGameObject.Appearance == 7);

        var rich = Game.Save(d => { d.CurrentProgress = 11; d.CurrentGold = 150; });
        Game.Play(rich, "wait 1;tap Fight;wait 70;tap GiveUp;wait 4;tap BuyMace");
        Assert.Equal(30, Game.Saved(rich).CurrentGold);
    }

    [Fact]
    public void PauseResumeAndLeaveStoryAndSurvival()
    {
        var save = Game.Save(d => d.CurrentGold = 100);
        // While paused the show reports time scale 0 and the pause panel, and after Resume no time
        // scale line is printed. Leaving a story battle returns to the menu at once, while leaving
        // survival first asks for confirmation.
        var played = Game.Play(save, "wait 1;tap Fight;wait 1;tap Pause;wait 1;show;tap Resume;wait 0.5;show;tap Pause;tap Leave;wait 1;show;"
                                     + "tap Survival;tap SurvivalFight;wait 1;tap Pause;tap Leave;show;tap ConfirmLeave;wait 1;show");
        var shows = played.Split("> show");
        Assert.Contains("time scale 0", shows[1]);
        Assert.Contains("PausePanel(Clone)", shows[1]);
        Assert.DoesNotContain("time scale", shows[2]);
        Assert.Contains("scene 4", shows[3]);
        Assert.Contains("LeaveConfirm", shows[4]);
        Assert.Contains("scene 4", shows[5]);
        Assert.Contains("[Analytics] Survival_Exit", played);
    }

    /// <summary>
    /// A seasoned gladiator: more health and strength, the best one-hand weapon and armour.
    /// </summary>
    static void Veteran(GameData data)
    {
        var character = data.MainCharacter;
        character.MaxHealth = 100;
        character.MaxSterngth = 20;
        // Everything carried is broken off first, so weapon 5 and cloth 5 replace the starting
        // gear.
        foreach (var carried in character.ClosedOnHuman.AllCarringObjects) character.ClosedOnHuman.Breake(carried.CarredRPGGameObject);
        character.ClosedOnHuman.TryCarryObject(CarringType.RightWeapon, RPGObjectsAsset.Instance.GetWeapon(5, WeaponType.CloseCombat));
        character.ClosedOnHuman.TryCarryObject(CarringType.Clothes, RPGObjectsAsset.Instance.GetCloth(5));
    }

    static void PayingStore(Func<string, Type> type)
    {
        // This runs inside the play's own load, so the store singleton is reached by type name and
        // reflection; with Paid set, purchases succeed, where the unpaid shop test sees them fail.
        var store = type("UnityEngine.Purchasing.IAPButton+IAPButtonStoreManager").GetProperty("Instance").GetValue(null);
        store.GetType().GetProperty("Paid").SetValue(store, true);
    }

    [Fact]
    public void SurvivalWavesPayGoldUntilDeathAndKeepBestScores()
    {
        var save = Game.Save(d => { Veteran(d); d.CurrentGold = 50; });
        // The survival button is drawn at half alpha until FreeGold, WatchVideo and Great have
        // been tapped. Each round of two attacks is followed by a show, and 200 s of waiting end
        // the run with a death on wave 1.
        var played = Game.Play(save, "wait 1;tap Survival;show;tap FreeGold;tap WatchVideo;tap Great;show;tap SurvivalFight;wait 1;"
                                     + Game.Times(40, "tap Attack;wait 0.5;tap Attack;wait 0.5;show") + "wait 200;show");
        var shows = played.Split("> show");
        Assert.Contains("SurvivalFight [button] colour RGBA(1.00, 1.00, 1.00, 0.50)", shows[1]);
        Assert.Contains("SurvivalFight [button]\n", shows[2]);
        Assert.Contains("Text \"Next phase in ", played);
        Assert.Contains("Text \"Next wave in ", played);
        Assert.Contains("Reward \"50\"", played);
        Assert.Contains("[Analytics] Survival_Die_1_1", played);
        Assert.Contains("TotalGold \"50\"", Game.LastShow(played));
        var data = Game.Saved(save);
        // 150 is 50 more than the starting 50 plus the run's TotalGold of 50.
        Assert.Equal(150, data.CurrentGold);
        Assert.Equal(1, data.BestSurvivalWaves);
        Assert.True(data.BestSurvivalKills >= 6);
    }

    [Fact]
    public void BestScoresShowTopAndAroundMeOrTheLocalBest()
    {
        var save = Game.Save(d => { d.BestSurvivalTime = 125; d.BestSurvivalKills = 9; });
        // Eight rivals: Rival i has i × 100 s and i kills, so Rival 8 leads with 800 s, printed as
        // 13:20.
        var others = string.Join(",", Enumerable.Range(1, 8).Select(i =>
            $"{{\"PlayFabId\":\"RIVAL{i}000\",\"DisplayName\":\"Rival {i}\",\"Statistics\":{{\"BestSurvivalTime\":{i * 100},\"BestSurvivalKills\":{i}}}}}"));
        File.WriteAllText(save + "-cloud.json", "{\"Accounts\":[" + others + "]}");

        var online = Game.Play(save, "wait 1;tap BestScores;show;tap KillsTab;show");
        var time = online.Split("> show")[1];
        // The local best of 125 s (02:05) beats only Rival 1's 100 s, so the player ranks 8th,
        // listed after the top entries and a gap, with Rival 2 at 7th just above; the player's row
        // is tinted and named by five hex characters.
        Assert.Matches("Name \"1. Rival 8\"\\s+Value \"13:20\"[\\s\\S]*Name \"3. Rival 6\"[\\s\\S]*\\.\\.\\.[\\s\\S]*Name \"7. Rival 2\"", time);
        Assert.Matches("ScoreRow\\(Clone\\) colour RGBA\\(0.80, 0.30, 0.30, 0.30\\)\\s+Name \"8. [0-9A-F]{5}\"\\s+Value \"02:05\"", time);
        Assert.Contains("KillsTab [button, disabled]", Game.LastShow(online));
        // With 9 kills against at most 8, the player tops the kills tab.
        Assert.Matches("Name \"1. [0-9A-F]{5}\"\\s+Value \"9\"", Game.LastShow(online));

        // Without network the board shows only the local best as "?. You", with a row for logging
        // in.
        var offline = Game.Play(Game.Save(d => d.BestSurvivalTime = 125), "net off;wait 1;tap BestScores;show");
        Assert.Contains("Name \"?. You\"", Game.LastShow(offline));
        Assert.Contains("Value \"02:05\"", Game.LastShow(offline));
        Assert.Contains("LoginRow(Clone)", Game.LastShow(offline));
    }

    [Fact]
    public void ShopSellsGoldAndStarterPacksOnlyWhenPaid()
    {
        // Without a paying store the 1000 gold purchase fails and offers Retry.
        var unpaid = Game.Play(Game.Save(), "wait 1;tap Shop;show;tap ClosePacks;tap Gold1000;wait 0.3;show");
        Assert.Contains("StarterPackLow [button]", unpaid.Split("> show")[1]);
        Assert.Contains("Price \"$0.99\"", unpaid);
        Assert.Contains("Title \"Purchase failed\"", Game.LastShow(unpaid));
        Assert.Contains("Retry [button]", Game.LastShow(unpaid));

        var save = Game.Save();
        // Paying for the low starter pack and then the 1000 pack ends with 4500 gold and 15
        // entries in RewardsByDates in the save.
        var paid = Game.Play(save, "wait 1;tap Shop;tap StarterPackLow;wait 0.3;show;tap Collect;tap Gold1000;wait 0.3;show", setup: PayingStore);
        Assert.Contains("Reward \"Starter pack\"", paid.Split("> show")[1]);
        Assert.DoesNotContain("StarterPack [button]", paid.Split("> show")[1]);
        Assert.Contains("Reward \"1000\"", Game.LastShow(paid));
        var data = Game.Saved(save);
        Assert.Equal(4500, data.CurrentGold);
        Assert.Equal(15, data.RewardsByDates.Count);

        // Of two dated rewards, the one due yesterday is paid at start-up as 500 gold and removed,
        // and the one due tomorrow stays.
        var due = Game.Save(d => d.RewardsByDates = new System.Collections.Generic.List<GameData.GoldRewardByDate>
        {
            new GameData.GoldRewardByDate(500, DateTime.Now.AddDays(-1), "com.lornemex.gwf.start.pack.low"),
            new GameData.GoldRewardByDate(500, DateTime.Now.AddDays(1), "com.lornemex.gwf.start.pack.low")
        });
        Assert.Contains("Reward \"500\"", Game.LastShow(Game.Play(due, "wait 1;show")));
        Assert.Equal(500, Game.Saved(due).CurrentGold);
        Assert.Single(GameData.GetGameData().RewardsByDates);
    }

    [Fact]
    public void DeficitPanelSellsTheSmallestPackThatCovers()
    {
        var save = Game.Save();
        // With no gold the revive is 25 short; BuyDeficit buys the 1000 pack in place without
        // opening the shop, and the revive then leaves 1000 − 25 = 975.
        var played = Game.Play(save, "wait 1;tap Fight;wait 40;tap ReviveForGold;wait 0.1;show;tap BuyDeficit;wait 0.3;show;tap Collect;tap ReviveForGold;wait 0.5;show",
                               setup: PayingStore);
        var shows = played.Split("> show");
        Assert.Contains("Text \"You need 25 more gold. Get 1000 gold for $0.99?\"", shows[1]);
        Assert.DoesNotContain("Shop(Clone)", shows[2]);
        Assert.Contains("Reward \"1000\"", shows[2]);
        Assert.Contains("Character hp 10/10, team 1, Standing", shows[3]);
        Assert.Equal(975, Game.Saved(save).CurrentGold);
    }

    [Fact]
    public void FreeGoldForAVideoEveryThreeHours()
    {
        var save = Game.Save();
        // With ads off the free video reports no video, and with the network off no internet; with
        // both on it pays 10 and starts a timer of about three hours, matched with or without a
        // leading zero, and after collecting, the locked button names the wait.
        var played = Game.Play(save, "wait 1;tap Shop;tap ClosePacks;ads off;wait 0.1;tap VideoLocked;show;tap CloseAdError;net off;wait 0.1;tap VideoLocked;show;"
                                     + "tap CloseAdError;net on;ads on;wait 0.1;tap WatchForGold;wait 0.1;show;tap Collect;tap VideoLocked;show");
        var shows = played.Split("> show");
        Assert.Contains("Title \"No video\"", shows[1]);
        Assert.Contains("Title \"No internet\"", shows[2]);
        Assert.Contains("Reward \"10\"", shows[3]);
        Assert.Matches("Timer \"0?2:59:[0-9]{2}\"", shows[3]);
        Assert.Contains("Text \"The next free gold comes in 02:59:", shows[4]);
        Assert.Equal(10, Game.Saved(save).CurrentGold);
    }

    [Fact]
    public void SaveLoadsBackMigratesOldKeysAndClears()
    {
        var save = Game.NewSave();
        var data = Game.Saved(save);
        data.CurrentGold = 77;
        data.Save();
        // The save file's name is fixed by the game; it is used below to damage the save on disk.
        var file = Path.Combine(save, "gladiatorSaveFile_ver03.bin");
        var loaded = Game.Saved(save);
        Assert.Equal(77, loaded.CurrentGold);
        // Loading restores the back references: every carried object's CarredBy is the loaded main
        // character itself.
        Assert.All(loaded.MainCharacter.ClosedOnHuman.AllCarringObjects, c => Assert.Same(loaded.MainCharacter, c.CarredRPGGameObject.CarredBy));

        // Old PlayerPrefs keys are picked up on load: IsTutorialStarted becomes TutorialProgress,
        // the two after-story keys give AfterStoryProgress 23, and the old key is deleted.
        PlayerPrefs.SetInt("IsTutorialStarted", 2);
        PlayerPrefs.SetInt("afterStoryCurrentBattle", 3);
        PlayerPrefs.SetInt("afterStoryCurrentBattlesCount", 25);
        var migrated = Game.Saved(save);
        Assert.Equal(2, migrated.TutorialProgress);
        Assert.Equal(23, migrated.AfterStoryProgress);
        Assert.False(PlayerPrefs.HasKey("afterStoryCurrentBattle"));

        // An empty save file loads as fresh data with no gold and is deleted; three arbitrary
        // bytes also load as fresh data.
        File.WriteAllBytes(file, new byte[0]);
        Assert.Equal(0, Game.Saved(save).CurrentGold);
        Assert.False(File.Exists(file));
        File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
        Assert.Equal(0, Game.Saved(save).CurrentGold);

        Game.Saved(save).CurrentGold = 5;
        GameData.GetGameData().Save();
        // Clear leaves nothing to load back, so the 5 gold just saved is gone.
        GameData.Clear();
        Assert.Equal(0, Game.Saved(save).CurrentGold);
    }

    [Fact]
    public void CloudSaveRestoresAReinstallAndLogsInEveryWay()
    {
        var save = Game.Save();
        // A won battle pushes two fields of user data to the cloud. Deleting the save folder
        // stands for a reinstall: the next play restores the 50 gold and progress 1 from the
        // cloud.
        var played = Game.Play(save, "wait 1;tap Fight;wait 1;" + Game.Times(14, "tap Attack;wait 0.5") + "wait 3");
        Assert.Contains("[CloudSaver] Saved 2 fields of user data", played);
        Directory.Delete(save, true);
        var reinstalled = Game.Play(save, "wait 1;show");
        Assert.Contains("Gold \"50\"", Game.LastShow(reinstalled));
        Assert.Equal(1, Game.Saved(save).CurrentProgress);

        var server = Path.Combine(Game.NewSave(), "cloud.json");
        // Each login kind runs in its own fresh load against one shared accounts file, with a Game
        // Center user and a Google user filled in by reflection; the connect callback must have
        // run by the time Initialize returns.
        foreach (var login in new[] { "AppleGameCenter", "GooglePlayGames", "TestEditorId" })
        {
            Game.Run(type =>
            {
                type("PlayFab.PlayFabSettings").GetField("LocalAccountsFile").SetValue(null, server);
                var user = type("UnityEngine.Social").GetField("localUser").GetValue(null);
                user.GetType().GetField("id").SetValue(user, "G:1");
                user.GetType().GetField("userName").SetValue(user, "Spartacus");
                var google = type("GooglePlayGames.PlayGamesPlatform").GetProperty("Instance").GetValue(null);
                google.GetType().GetField("SignedInUserId").SetValue(google, "google-7");
                google.GetType().GetField("SignedInUserName").SetValue(google, "Crixus");
                bool connected = false;
                type("CloudSaver").GetMethod("Initialize").Invoke(null, new object[]
                {
                    Activator.CreateInstance(type("GameDataCloudSaverAdapter")), Enum.Parse(type("CloudSaveType"), login), (Action)(() => connected = true), null
                });
                Assert.True(connected);
            });
        }
        bool loaded = false;
        Game.Run(type =>
        {
            var saver = type("CloudSaver");
            Action load = () => saver.GetMethod("LoadData").Invoke(null, new object[] { (Action)(() => loaded = true) });
            // DontCloudSave still calls the connect callback, which loads the data and reports
            // back through its own callback.
            saver.GetMethod("Initialize").Invoke(null, new object[] { null, Enum.Parse(type("CloudSaveType"), "DontCloudSave"), load, null });
        });
        Assert.True(loaded);
        var accounts = File.ReadAllText(server);
        // Each login kind left an account keyed by its own prefix, with the display names taken
        // from the platform users.
        Assert.Contains("\"gamecenter:G:1\"", accounts);
        Assert.Contains("\"google:google-7\"", accounts);
        Assert.Contains("\"custom:testId\"", accounts);
        Assert.Contains("\"DisplayName\":\"Spartacus\"", accounts);
        Assert.Contains("\"DisplayName\":\"Crixus\"", accounts);
    }

    [Fact]
    public void MenuPreviewWearsTheGearAndTurnsByDrag()
    {
        // The veteran's gear shows on the menu model; a drag of 150 turns it 30 degrees, and 3 s
        // later the player's section, searched from its own entry so other sections don't count,
        // no longer reports a turn.
        var played = Game.Play(Game.Save(Veteran), "wait 1;show;drag 150;show;wait 3;show");
        var shows = played.Split("> show");
        Assert.Matches("Character hp 100/100, team 0, Standing at \\(0, 3\\), wears cloth 5\\s+mixamorig:Head\\s+Weapon CloseCombat 5", shows[1]);
        Assert.Contains("Character turned 30 deg", shows[2]);
        Assert.DoesNotContain("turned", shows[3].Substring(shows[3].IndexOf("  Player")));
    }

    [Fact]
    public void SlowBattleAsksOnceToLowerTheQuality()
    {
        var save = Game.Save();
        // At 15 frames per second the first win asks to lower the quality; Ok stores
        // QualitySetting 2 in PlayerPrefs.json, and the second win does not ask again.
        var played = Game.Play(save, "fps 15;wait 1;tap Fight;wait 1;" + Game.Times(14, "tap Attack;wait 0.5") + "wait 4;show;tap Ok;tap Next;wait 1;tap Fight;wait 1;"
                                     + Game.Times(20, "tap Attack;wait 0.5") + "wait 4;show");
        Assert.Contains("Title \"The game runs slowly\"", played.Split("> show")[1]);
        Assert.Contains("Victory!", Game.LastShow(played));
        Assert.DoesNotContain("The game runs slowly", Game.LastShow(played));
        Assert.Contains("\"QualitySetting\":\"i:2\"", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
    }

    [Fact]
    public void RemoteSettingsReplaceTheStoryAndAfterStoryBattlesGoOn()
    {
        // Writes remote settings next to the save folder, with the given version and two battles.
        string Remote(int version)
        {
            var save = Game.Save();
            File.WriteAllText(save + "-remote.json", "{\"remoteSettingsVersion\": " + version + ", \"battleCount\": 2, \"battle0\": \"500|2|8||1\", \"battle1\": \"600|3|||0:1\"}");
            return save;
        }
        // With version 1 battle 1 pays 500; the same file with version 2 leaves the built-in
        // reward of 50.
        var played = Game.Play(Remote(1), "wait 1;tap League1;show");
        Assert.Contains("Reward \"500\"", Game.LastShow(played));
        Assert.Contains("Title \"Stone Circle\"", Game.LastShow(played));
        Assert.Contains("Allies \"2\"", Game.LastShow(played));
        Assert.Contains("Reward \"50\"", Game.LastShow(Game.Play(Remote(2), "wait 1;tap League1;show")));

        // Progress 17 with AfterStoryProgress 3 opens the after-story battles under League 3: 3
        // won of 20 gives a fill of 0.15, the start is logged as story battle 18 and the battle
        // runs in scene 3.
        var afterStory = Game.Play(Game.Save(d => { d.CurrentProgress = 17; d.AfterStoryProgress = 3; }), "wait 1;tap League3;show;tap Start;wait 1;show");
        var panel = afterStory.Split("> show")[1];
        Assert.Contains("Reward \"420\"", panel);
        Assert.Matches("LeagueProgress fill 0.15\\s+Won \"3\"\\s+Of \"20\"", panel);
        Assert.Contains("LeagueIcon <league3>", panel);
        Assert.Contains("[Analytics] Story_Start_18", afterStory);
        Assert.Contains("scene 3", Game.LastShow(afterStory));
    }

    [Fact]
    public void UiEffectsPulseSpinCloseKeepAwakeAndHint()
    {
        // In the tutorial the click hint is up at 1.5 s, and by 1.8 s the Attack button shows the
        // pressed colour of 0.78.
        var tutorial = Game.Play(Game.NewSave(), "wait 1.5;show;wait 0.3;show");
        Assert.Contains("ClickHint(Clone)", tutorial.Split("> show")[1]);
        Assert.Contains("Attack [button] colour RGBA(0.78, 0.78, 0.78, 1.00)", Game.LastShow(tutorial));

        // In the menu the screen is kept awake, the Shop outline changes within 0.2 s, closing the
        // battle panel removes it, and after tapping Gold1000 the purchase spinner is shown
        // turned.
        var menu = Game.Play(Game.Save(), "wait 1;show;wait 0.2;show;tap League1;tap CloseBattle;wait 0.1;show;tap Shop;tap ClosePacks;tap Gold1000;show");
        var shows = menu.Split("> show");
        Assert.Contains("scene 4, screen never sleeps", shows[1]);
        string Outline(string show) => show.Substring(show.IndexOf("Shop [button] outline"), 50);
        Assert.NotEqual(Outline(shows[1]), Outline(shows[2]));
        Assert.DoesNotContain("BattlePanel(Clone)", shows[3]);
        Assert.Contains("PurchaseSpinner <spinner> turned 30 deg", shows[4]);
    }

    [Fact]
    public void DevelopersTestArenaSpawnsKillsDressesAndExports()
    {
        // The export file is deleted first so the check below reads only this run's export.
        var table = Application.dataPath + "\\BotConfigurationTest.txt";
        File.Delete(table);
        // load 5 opens the test arena directly; after SpawnBot more characters are listed, the
        // BotTable Test menu item writes the table, and load 4 returns to the menu model holding
        // weapon 3.
        var played = Game.Play(Game.Save(), "load 5;wait 3;show;tap SpawnBot;wait 3;show;menu BotTable Test;load 4;wait 0.1;show");
        var shows = played.Split("> show");
        Assert.Contains("Character hp 0/10, team 2, Down at (15, 15)", shows[1]);
        Assert.Contains("Standing at (-12, -12), wears cloth 0", shows[1]);
        Assert.True(System.Text.RegularExpressions.Regex.Matches(shows[2], "Character ").Count > System.Text.RegularExpressions.Regex.Matches(shows[1], "Character ").Count);
        Assert.Contains("Wave:100", File.ReadAllText(table));
        Assert.Matches("Standing at \\(0, 3\\)\\s+mixamorig:Head\\s+Weapon CloseCombat 3", Game.LastShow(played));
    }
}
