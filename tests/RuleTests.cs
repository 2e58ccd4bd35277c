/*
 * Exercises the game's rules through its public entry points: item slots, tournament league
 * arithmetic, battle payouts and their undo, battle start-up, starter packs with dated gold, the
 * cloud save round trip and upload batching, region detection and the loading-bar marquee. Each
 * test reads and changes the shared game state returned by GameData.GetGameData() and the asset
 * singletons, so its expected numbers hold only for the fresh scene that the field initializer
 * prepares. The cloud upload test instead runs its steps in a separate run reached by reflection
 * and checks that run's log and account file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BattleGenerator;
using DZ_RPG_Engine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules the game rests on: items and slots, the tournament, battle results, the starter
/// packs, the cloud save's fields and uploads, the region check and the loading bar.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from its own fresh scene and
    /// save folder.
    /// </summary>
    readonly string _save = Game.FreshScene();

    [Fact]
    public void SlotsHoldOneItemAndATwoHandWeaponTakesBothHands()
    {
        var human = new HumanCharacter(Vector3.zero, Quaternion.identity, 10, 80);
        var closed = human.ClosedOnHuman;
        var sword = RPGObjectsAsset.Instance.GetWeapon(4, WeaponType.CloseCombat);
        // GetWeapon hands out a new object on each call, so the later Same/Null checks are about
        // this exact sword instance.
        Assert.NotSame(sword, RPGObjectsAsset.Instance.GetWeapon(4, WeaponType.CloseCombat));
        Assert.False(closed.TryCarryObject(CarringType.RightWeapon, null));
        Assert.True(closed.TryCarryObject(CarringType.RightWeapon, sword));
        Assert.Same(human, sword.CarredBy);
        // A second right-hand weapon is refused while the first is still held.
        Assert.False(closed.TryCarryObject(CarringType.RightWeapon, RPGObjectsAsset.Instance.GetWeapon(3, WeaponType.CloseCombat)));
        // The two-hand slot is refused because the right hand is already taken.
        Assert.False(closed.TryCarryObject(CarringType.TwoHandWeapon, RPGObjectsAsset.Instance.GetWeapon(0, WeaponType.TwoHanded)));
        Assert.True(closed.TryCarryObject(CarringType.LeftWeapon, RPGObjectsAsset.Instance.GetWeapon(0, WeaponType.Shield)));

        // Breaking null, and then a cloth that was never worn, must not throw or drop anything.
        // After the sword goes, only the shield is left.
        closed.Breake(null);
        closed.Breake(RPGObjectsAsset.Instance.GetCloth(0));
        closed.Breake(sword);
        Assert.Null(sword.CarredBy);
        Assert.Single(closed.AllCarringObjects);
        // Index 9 is past the close-combat weapon list and throws rather than returning null.
        Assert.Throws<ArgumentOutOfRangeException>(() => RPGObjectsAsset.Instance.GetWeapon(9, WeaponType.CloseCombat));
        Assert.Equal(1.5f, RPGObjectsAsset.Instance.GetBestCloth().ArmorPower);
        Assert.Equal(5, RPGObjectsAsset.Instance.GetBestWeapon(WeaponType.CloseCombat).Appearance);

        var guard = RPGObjectsAsset.Instance.Npcs[12].GetHuman(2);
        Assert.Equal(2, guard.FractionMask);
        // NPC 12 comes out wearing its items in this order, with appearances 5, 4 and 3.
        Assert.Equal(new[] { 5, 4, 3 }, guard.ClosedOnHuman.AllCarringObjects.Select(c => c.CarredRPGGameObject.Appearance));
    }

    [Fact]
    public void TournamentCountsLeaguesAndAfterStoryLeaguesGrowByFive()
    {
        var data = GameData.GetGameData();
        // With progress 7 the test expects league 1, battle index 2 of 6 in that league, so league
        // progress is 2/6.
        data.CurrentProgress = 7;
        Assert.Equal(1, TournamentAdapterStatic.GetCurrentLigaNum());
        Assert.Equal(2, TournamentAdapterStatic.GetCurrentLigaBattleIndex());
        Assert.Equal(6, TournamentAdapterStatic.GetCurrentLigaBattlesCount());
        Assert.Equal(2f / 6, TournamentAdapterStatic.GetCurrentLigaProgress(), 4);
        Assert.Equal(130, TournamentAdapterStatic.GetCurrentBattle(1).GoldReward);

        int story = TournamentAsset.Instance.AllBattles.Length;
        // Progress stops at the number of story battles. The next increase goes to
        // AfterStoryProgress instead.
        data.CurrentProgress = story - 1;
        TournamentAdapterStatic.IncreaseGameProgress(1);
        Assert.Equal(story, data.CurrentProgress);
        Assert.Equal(0, data.AfterStoryProgress);
        TournamentAdapterStatic.IncreaseGameProgress(1);
        Assert.Equal(story, data.CurrentProgress);
        Assert.Equal(1, data.AfterStoryProgress);

        // With after-story progress 30 the test expects league 4, battle index 10 of 25, and a
        // reward of 300 + 30 × 40 = 1500 gold.
        data.AfterStoryProgress = 30;
        Assert.Equal(25, TournamentAdapterStatic.GetCurrentLigaBattlesCount());
        Assert.Equal(10, TournamentAdapterStatic.GetCurrentLigaBattleIndex());
        Assert.Equal(4, TournamentAdapterStatic.GetCurrentLigaNum());
        Assert.Equal(300 + 30 * 40, TournamentAdapterStatic.GetCurrentBattle().GoldReward);
    }

    [Fact]
    public void ResultPaysKillsSurvivalAndWinScaledThenReverses()
    {
        var data = GameData.GetGameData();
        data.CurrentGold = 10;
        var team = new[] { new[] { data.MainCharacter }, RPGObjectsAsset.Instance.Npcs.Take(3).Select(n => n.GetHuman(2)).ToArray() };
        // Worked payout with a 1.5 multiplier: 2 kills × 10 × 1.5 = 30, the unscaled 20 from the
        // result, and a win of 100 × 1.5 = 150, which makes 200. When every enemy is counted, the
        // kill part becomes 3 × 10 × 1.5 = 45.
        var handler = new BattleResultHandler(10, 100, 1, 1) { RewardMultiplier = 1.5f };
        var result = new BattleResult(new BattleSPCommandMatch(1, handler, team), true, 2, 0, 20);
        Assert.Equal(30 + 20 + 150, handler.AllGoldForResult(result));
        handler.RewardForAllEnemies = true;
        Assert.Equal(45 + 20 + 150, handler.AllGoldForResult(result));

        // Execute pays the 215 total and moves progress on by one.
        handler.Execute(result);
        Assert.Equal(10 + 215, data.CurrentGold);
        Assert.Equal(1, data.CurrentProgress);
        // Reverse is called twice, but gold and progress go back only once. A second call does not
        // undo anything further.
        handler.Reverse();
        handler.Reverse();
        Assert.Equal(10, data.CurrentGold);
        Assert.Equal(0, data.CurrentProgress);

        // With the fifth argument true, a win pays 50 and a loss pays nothing, and neither changes
        // progress. Gold goes 10 → 60 while progress stays 0.
        var restarted = new BattleResultHandler(0, 50, 1, 1, true);
        restarted.Execute(new BattleResult(new BattleSPCommandMatch(1, restarted, team), true, 0));
        restarted.Execute(new BattleResult(new BattleSPCommandMatch(1, restarted, team), false, 0));
        Assert.Equal(60, data.CurrentGold);
        Assert.Equal(0, data.CurrentProgress);
    }

    [Fact]
    public void BattleStartsAsATeamMatchOrAFreeForAllWithTheMainCharacter()
    {
        var player = GameData.GetGameData().MainCharacter;
        // Battle 3 must start as a 2-versus-2 team match with the main character first in team 0.
        TournamentAsset.Instance.AllBattles[3].Start();
        var team = Assert.IsType<BattleSPCommandMatch>(StaticBattleGenerator.CurrentBattleParams);
        Assert.Same(player, team.Wariors[0][0]);
        Assert.Equal(new[] { 2, 2 }, team.Wariors.Select(w => w.Length));
        Assert.Equal(2, team.EnemiesCount);
        Assert.Equal(40, ReviveCharacterDialog.GoldCost);

        // Battle 5 must start as a free-for-all of four, where every warrior except the player is
        // in faction mask 2.
        TournamentAsset.Instance.AllBattles[5].Start();
        var all = Assert.IsType<BattleSPDeathMatch>(StaticBattleGenerator.CurrentBattleParams);
        Assert.Equal(4, all.Wariors.Length);
        Assert.Equal(3, all.EnemiesCount);
        Assert.All(all.Wariors.Skip(1), w => Assert.Equal(2, w.FractionMask));
        // The battle is finished with a loss so that the generator does not keep the started
        // battle open.
        StaticBattleGenerator.Finish(new BattleResult(all, false, 0));
    }

    [Fact]
    public void StarterPackIsPaidOnceAndItsDailyGoldFallsDueByDate()
    {
        var data = GameData.GetGameData();
        int items = data.GetPurchasedItems().Length;
        // The same pack is added twice, but its gold, health, five items and fifteen daily rewards
        // must be granted only once.
        data.AddComplitedNonConsameblePurchase("com.lornemex.gwf.start.pack.medium");
        data.AddComplitedNonConsameblePurchase("com.lornemex.gwf.start.pack.medium");
        Assert.Equal(11000, data.CurrentGold);
        Assert.Equal(20, data.MainCharacter.MaxHealth);
        Assert.Equal(items + 5, data.GetPurchasedItems().Length);
        Assert.Equal(15, data.RewardsByDates.Count);
        // Daily rewards begin tomorrow, so none are due yet.
        Assert.Equal(DateTime.Today.AddDays(1), data.RewardsByDates[0].Date);
        Assert.Empty(data.TryExecuteRewardsOnCurrentDate());

        // Two entries are made due a minute ago. Collecting them pays 2 × 800, so 11000 + 1600 =
        // 12600, and removes them, so 15 − 2 = 13 remain.
        data.RewardsByDates[3] = new GameData.GoldRewardByDate(800, DateTime.Now.AddMinutes(-1), "pack");
        data.RewardsByDates[9] = new GameData.GoldRewardByDate(800, DateTime.Now.AddMinutes(-1), "pack");
        Assert.Equal(2, data.TryExecuteRewardsOnCurrentDate().Length);
        Assert.Equal(12600, data.CurrentGold);
        Assert.Equal(13, data.RewardsByDates.Count);
    }

    [Fact]
    public void CloudFieldsBringBackTheGameIntoAFreshSave()
    {
        var data = GameData.GetGameData();
        var mace = RPGObjectsAsset.Instance.GetWeapon(7, WeaponType.CloseCombat);
        var cloth = RPGObjectsAsset.Instance.GetCloth(4);
        data.AddPurchasedItem(mace);
        data.AddPurchasedItem(cloth);
        // The first worn item is taken off to free a slot, so the mace and cloth can be worn in
        // its place.
        data.MainCharacter.ClosedOnHuman.Breake(data.MainCharacter.ClosedOnHuman.AllCarringObjects.First().CarredRPGGameObject);
        data.MainCharacter.ClosedOnHuman.TryCarryObject(CarringType.RightWeapon, mace);
        data.MainCharacter.ClosedOnHuman.TryCarryObject(CarringType.Clothes, cloth);
        data.AddComplitedNonConsameblePurchase("com.lornemex.gwf.start.pack.low");
        data.CurrentProgress = 12;
        data.AfterStoryProgress = 4;
        data.TutorialProgress = 1;
        data.BestSurvivalKills = 9;
        var adapter = new GameDataCloudSaverAdapter();
        // The saved key/value pairs are wrapped as cloud user-data records, in the same shape the
        // loader receives from the server.
        var fields = adapter.GetDataToSave().ToDictionary(f => f.Key, f => new PlayFab.ClientModels.UserDataRecord { Value = f.Value });
        var statistics = adapter.GetStatisticsToSave();

        // Unloading after pointing to a new save path makes the loaded callbacks fill an empty
        // save, not the one that was just serialized.
        Application.persistentDataPath = Game.NewSave();
        GameData.Unload();
        adapter.OnDataLoaded(fields);
        adapter.OnStatisticsLoaded(statistics);
        var loaded = Game.Saved(Application.persistentDataPath);
        Assert.Equal(3500, loaded.CurrentGold);
        Assert.Equal((12, 4, 1, 9, 15f), (loaded.CurrentProgress, loaded.AfterStoryProgress, loaded.TutorialProgress, loaded.BestSurvivalKills, loaded.MainCharacter.MaxHealth));
        Assert.Equal(new[] { "com.lornemex.gwf.start.pack.low" }, loaded.ComplitedNonConcumeblePurchases);
        // Dates are compared through their invariant-culture strings, so only what that format
        // shows has to survive the round trip.
        Assert.Equal(data.RewardsByDates.Select(r => (r.Gold, r.Date.ToString(CultureInfo.InvariantCulture))),
                     loaded.RewardsByDates.Select(r => (r.Gold, r.Date.ToString(CultureInfo.InvariantCulture))));
        var worn = loaded.MainCharacter.ClosedOnHuman.AllCarringObjects.Select(c => c.CarredRPGGameObject).ToList();
        Assert.Equal(new[] { 7, 4 }, worn.Select(o => o.Appearance));
        // Loaded worn items must be the same objects as the purchased ones, not separate copies.
        Assert.All(worn, o => Assert.Contains(o, loaded.GetPurchasedItems()));
    }

    [Fact]
    public void CloudSaverUploadsOnlyChangedFieldsTenAtATime()
    {
        var server = Path.Combine(_save, "cloud.json");
        // Game.Run resolves types by name inside its own run and returns the console log. Every
        // step here therefore goes through reflection.
        var log = Game.Run(type =>
        {
            type("UnityEngine.Application").GetField("persistentDataPath").SetValue(null, _save);
            type("PlayFab.PlayFabSettings").GetField("LocalAccountsFile").SetValue(null, server);
            var saver = type("CloudSaver");
            // A zero timeout lets each SaveData call upload right away.
            saver.GetProperty("SaveTimeout").SetValue(null, 0f);
            var adapter = Activator.CreateInstance(type("GameDataCloudSaverAdapter"));
            saver.GetMethod("Initialize").Invoke(null, new[] { adapter, Enum.Parse(type("CloudSaveType"), "TestEditorId"), (Action)(() => { }), null });
            var data = type("GameData").GetMethod("GetGameData").Invoke(null, null);
            void Save(string line)
            {
                Console.WriteLine(line);
                saver.GetMethod("SaveData").Invoke(null, null);
            }
            // The first save uploads all fields in two batches: 10, then 1. The unchanged save
            // uploads nothing, and after the change only one user-data field goes up.
            Save("first");
            Save("unchanged");
            data.GetType().GetProperty("CurrentGold").SetValue(data, 40);
            data.GetType().GetProperty("BestSurvivalWaves").SetValue(data, 3);
            Save("gold and waves");
        });
        Assert.Contains("first\n[CloudSaver] Saved 10 fields of user data version 1\n[CloudSaver] Saved 1 fields of user data version 2\nunchanged\n"
                        + "gold and waves\n[CloudSaver] Saved 1 fields of user data version 3\n", log);
        var account = File.ReadAllText(server);
        // Gold is stored as a string user-data value, while waves show up as a numeric statistic
        // in the account file.
        Assert.Contains("\"gold\":\"40\"", account);
        Assert.Contains("\"BestSurvivalWaves\":3", account);
    }

    [Fact]
    public void RegionTellsGdprCountriesFromOthersAndNoRegion()
    {
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // The empty name gives the invariant culture, which has no country, so detection must
            // report failure.
            foreach (var (region, expected) in new[] { ("de-DE", "gdpr"), ("en-US", "approved"), ("", "failed") })
            {
                CultureInfo.CurrentCulture = new CultureInfo(region);
                var events = new List<string>();
                var geo = new GameObject("Geo").AddComponent<GeoCountry>();
                // The component is disabled while handlers attach. Detection happens when it is
                // enabled again, so each event is raised after subscription and exactly once.
                geo.enabled = false;
                geo.OnGDPRCountryDetected += () => events.Add("gdpr");
                geo.OnCountryApproved += () => events.Add("approved");
                geo.OnFailedDetectCountry += () => events.Add("failed");
                geo.enabled = true;
                Assert.Equal(new[] { expected }, events);
            }
        }
        finally
        {
            // The culture is process-wide, so it is put back even when an assert fails.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void LoadingBarMarqueeMovesAWindowOfLitCells()
    {
        var bar = new GameObject("Bar");
        // The bar stays inactive while its cells are built and Marquee is set. Activation then
        // starts the progress bar with all ten cells in place.
        bar.SetActive(false);
        for (int i = 0; i < 10; i++)
        {
            var cell = new GameObject("Cell" + i).AddComponent<Image>();
            // Cell 0 carries the lit sprite and the others the unlit one, so the bar can tell both
            // sprites apart from its own children.
            cell.sprite = new Sprite { name = i == 0 ? "on" : "off" };
            cell.transform.SetParent(bar.transform);
        }
        var progress = bar.AddComponent<ProgressBar>();
        progress.Marquee = true;
        bar.SetActive(true);
        string Lit() => string.Concat(bar.GetComponentsInChildren<Image>().Select(c => c.sprite.name == "on" ? '#' : '.'));
        Host.Run(0.2f);
        var first = Lit();
        Host.Run(0.35f);
        Assert.Equal(4, first.Count(c => c == '#'));
        // The string is doubled so that a lit window wrapping past the last cell still shows as
        // four lit cells in a row.
        Assert.Contains("####", first + first);
        Assert.Equal(4, Lit().Count(c => c == '#'));
        // After another 0.35 seconds the window must have moved while still lighting four cells.
        Assert.NotEqual(first, Lit());
    }
}
