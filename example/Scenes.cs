using System.Linq;
using BattleGenerator;
using BattleGenerator.Tutorial;
using DZTimeScale;
using GladiatorMainMenu;
using TPC_Controller;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The scenes of the build, each holding only what the game uses there, wired as the Unity scene is.
/// </summary>
static class Scenes
{
    public static void Register()
    {
        Host.Scenes[0] = Loading;
        Host.Scenes[1] = () => Arena(1);
        Host.Scenes[2] = () => Arena(2);
        Host.Scenes[3] = () => Arena(3);
        Host.Scenes[4] = MainMenu;
        Host.Scenes[5] = TestArena;
        Host.Scenes[6] = Survival;
    }

    static Sprite S(string name) => Kit.Sprite(name);
    static Vector3 V(float x, float z) => Kit.V(x, z);

    static void Close(Transform parent, string name) => Kit.Add<DestroyRootBtn>(Kit.Button(parent, name, "Close").gameObject);

    static void Loading()
    {
        var screen = Kit.Root("LoadingScreen");
        Kit.Label(screen.transform, "Title", "Loading...");
        var bar = Kit.Obj(screen.transform, "ProgressBar");
        for (int i = 0; i < 10; i++) Kit.Image(bar.transform, "Cell" + i, i == 0 ? "cell-on" : "cell-off");
        var progress = Kit.Add<ProgressBar>(bar);

        var switcherObject = Kit.Root("SceneSwitcher", false);
        var saver = Kit.Add<CloudSaverInitializer>(switcherObject);
        var switcher = Kit.Add<SceneSwitcher>(switcherObject, new { LoadingProgress = progress, Saver = saver });

        var gdpr = Kit.Root("Gdpr");
        var dialog = Kit.Obj(gdpr.transform, "GdprDialog", false);
        Kit.Label(dialog.transform, "Text", "We and our partners use your data to show ads and improve the game. Do you accept?");
        var gdprDialog = Kit.Add<GdprDialog>(gdpr, new { Switcher = switcher, Dialog = dialog });
        Kit.Button(dialog.transform, "Accept", "Accept", gdprDialog, "Accept");
        Kit.Button(dialog.transform, "PrivacyPolicy", "Privacy policy", gdprDialog, "OpenPrivacyPolicy");
        Kit.Add<GeoCountry>(gdpr).enabled = false;
        Kit.Activate();
    }

    static void Messages()
    {
        var root = Kit.Root("Messages");
        var message = Kit.Obj(root.transform, "Message", false);
        Kit.Label(message.transform, "Text");
        var dialog = Kit.Prefab("Dialog", d =>
        {
            Kit.Label(d.transform, "Title");
            Kit.Label(d.transform, "Text");
            Kit.Button(d.transform, "Ok", "");
            Kit.Button(d.transform, "Cancel", "");
        });
        var reward = Kit.Prefab("RewardCard", p =>
        {
            var card = Kit.Add<InAppsCompletePanel>(p, new
            {
                _inAppImage = Kit.Image(p.transform, "Picture"),
                _inAppText = Kit.Label(p.transform, "Reward"),
                _adRewardText = Kit.Label(p.transform, "ForVideo", "Reward for watching the video", false).gameObject
            });
            Kit.Set(card, new { _checkButton = Kit.Button(p.transform, "Collect", "Collect", card, "CloseCard") });
        });
        Kit.Add<MessagesManager>(root, new { DialogPrefab = dialog, MessagePanel = message, RewardPrefab = reward });
    }

    // ---------------------------------------------------------------- main menu

    static void MainMenu()
    {
        Messages();
        var menu = Kit.Root("Menu");
        var manager = Kit.Add<MainMenuManager>(menu, new { _rewardSprite = S("gold") });
        Kit.Add<ScreenNoSleep>(menu);
        Kit.Add<CurrentGoldShower>(Kit.Label(menu.transform, "Gold").gameObject);
        Kit.Add<MainCharacterSpawner>(Kit.Obj(menu.transform, "Preview", position: V(0, 3)));
        Kit.Add<MainCharacterRotater>(Kit.Obj(menu.transform, "PreviewRotater"));
        for (int liga = 1; liga <= 3; liga++) League(menu.transform, liga);
        var fight = Kit.Button(menu.transform, "Fight", "Fight");
        Kit.Bind(fight.onClick, Kit.Add<StartTournamentButton>(fight.gameObject), "OnClick");
        Kit.Button(menu.transform, "Survival", "Survival", manager, "ShowWindow", SurvivalPanel().transform);
        Kit.Button(menu.transform, "BestScores", "Best scores", manager, "ShowWindow", BestScoresPanel().transform);
        var shop = Kit.Button(menu.transform, "Shop", "Shop", manager, "ShowWindow", ShopPanel().transform);
        shop.gameObject.AddComponent<Outline>();
        Kit.Add<HighlightImage>(shop.gameObject, new { StartOnEnable = true, Loop = true });
        Kit.Button(menu.transform, "Settings", "Settings", manager, "ShowWindow", SettingsPanel().transform);
        Kit.Activate();
    }

    static void League(Transform menu, int liga)
    {
        var button = Kit.Button(menu, "League" + liga, "League " + liga);
        var inProgress = Kit.Image(button.transform, "InProgress", "league-in-progress").gameObject;
        var completed = Kit.Image(button.transform, "Completed", "league-completed").gameObject;
        var blocked = Kit.Image(button.transform, "Blocked", "league-blocked").gameObject;
        Kit.Add<TextBatlsInTargetLiga>(Kit.Label(button.transform, "Battles").gameObject);
        Kit.Add<TextCurrentBtl>(Kit.Label(button.transform, "Current").gameObject);
        Kit.Add<TournamentBtnLigaStart>(button.gameObject, new
        {
            _battlePanel = (RectTransform)BattlePanel().transform, targetLiga = liga, _inProgressImg = inProgress, _complitedImg = completed, _blockedImg = blocked
        });
    }

    static GameObject BattlePanel() => Kit.Prefab("BattlePanel", p =>
    {
        var t = p.transform;
        Kit.Add<TournamentAfterStoryIndexRandomizer>(p);
        var ligaIcon = Kit.Add<TournamentLigaShowIcon>(Kit.Image(t, "LeagueIcon").gameObject, new
        {
            _icons = new[] { S("league1"), S("league2"), S("league3") },
            _colors = new[] { Color.white, new Color(1f, 0.8f, 0.3f), new Color(0.6f, 0.8f, 1f) }
        });
        var progress = Kit.Image(t, "LeagueProgress");
        Kit.Add<TournamentLigaProgressShower>(progress.gameObject, new { _text = Kit.Label(progress.transform, "Won"), _text1 = Kit.Label(progress.transform, "Of") });

        var current = Kit.Obj(t, "CurrentBattle").transform;
        Kit.Add<TournamentShowName>(Kit.Label(current, "Name").gameObject);
        Kit.Add<TournamentShowIcon>(Kit.Image(current, "Icon").gameObject);
        Kit.Add<TournamentShowText>(Kit.Label(current, "Story").gameObject);
        Kit.Add<TournamentShowGold>(Kit.Label(current, "Gold").gameObject);
        Kit.Add<TournamentShowCmdCount>(Kit.Label(current, "Team").gameObject, new { _cmd = 1 });
        Kit.Add<TournamentShowCmdCount>(Kit.Label(current, "Rivals").gameObject, new { _cmd = 2 });

        Kit.Add<TournamentBattlePanel>(p, new
        {
            _title = Kit.Label(t, "Title"), _description = Kit.Label(t, "Description"), _icon = Kit.Image(t, "BattleIcon"),
            _reward = Kit.Label(t, "Reward"), _aliesCount = Kit.Label(t, "Allies"), _enemiesCount = Kit.Label(t, "Enemies"), _ligaIcon = ligaIcon,
            _prevBattleBtn = Kit.Button(t, "Prev", "<"), _nextBattleBtn = Kit.Button(t, "Next", ">"),
            _startBattle = Kit.Button(t, "Start", "Fight!"), _complitedBattle = Kit.Button(t, "Won", "Won")
        });
        Close(t, "CloseBattle");
    });

    static GameObject SurvivalPanel() => Kit.Prefab("SurvivalPanel", p =>
    {
        var t = p.transform;
        Kit.Label(t, "Title", "Survival");
        var noGold = Kit.Obj(t, "NoGoldDialog", false);
        var adWatched = Kit.Obj(t, "AdWatchedDialog", false);
        var fight = Kit.Button(t, "SurvivalFight", "Fight");
        var settings = Kit.Add<BattleGenerator.SurvivalSettings>(p, new
        {
            _btnFight = fight.gameObject, _notEnoughGoldDialog = noGold, _adWatchedDialog = adWatched, BetText = Kit.Label(t, "Bet", "100")
        });
        Kit.Bind(fight.onClick, settings, "StartDeathMatch");
        Kit.Button(t, "FreeGold", "Free gold", noGold, "SetActive", true);
        Kit.Label(noGold.transform, "Text", "Watch a video to get 100 gold?");
        Kit.Button(noGold.transform, "WatchVideo", "Watch", settings, "ShowAd");
        Kit.Button(noGold.transform, "NotNow", "Not now", settings, "CloseDialog");
        Kit.Label(adWatched.transform, "Text", "You got 100 gold!");
        Kit.Button(adWatched.transform, "Great", "OK", settings, "CloseDialog");
        Close(t, "CloseSurvival");
    });

    static GameObject BestScoresPanel() => Kit.Prefab("BestScores", p =>
    {
        var t = p.transform;
        var spinner = Kit.Image(t, "Spinner", "spinner", false).gameObject;
        Kit.Add<SpinnerLoader>(spinner);
        var row = Kit.Prefab("ScoreRow", r =>
        {
            r.AddComponent<Image>();
            Kit.Label(r.transform, "Name");
            Kit.Label(r.transform, "Value");
            Kit.Image(r.transform, "Icon");
        });
        var list = Kit.Add<BestScoreList>(Kit.Obj(t, "List"), new
        {
            LoadingSpinner = spinner, BestScoreListItem = row, ListItemsIcon = S("time"),
            LoginListItem = Kit.Prefab("LoginRow", r => Kit.Label(r.transform, "Text", "Log in to compare with other players")),
            EtcListItem = Kit.Prefab("EtcRow", r => Kit.Label(r.transform, "Text", "..."))
        });
        var tabs = Kit.Add<BestScoreTabsController>(p, new { BestScoreList = list, TimeSprite = S("time"), KillsSprite = S("kills"), WavesSprite = S("waves") });
        var time = Kit.Button(t, "TimeTab", "Time", tabs, "OpenTime");
        time.interactable = false;
        Kit.Set(tabs, new { TimeButton = time, KillsButton = Kit.Button(t, "KillsTab", "Kills", tabs, "OpenKills"), WavesButton = Kit.Button(t, "WavesTab", "Waves", tabs, "OpenWaves") });
        Close(t, "CloseScores");
    });

    static GameObject SettingsPanel() => Kit.Prefab("Settings", p =>
    {
        var t = p.transform;
        var withdraw = Kit.Add<GdprWithdraw>(p);
        Kit.Set(withdraw, new { HideIfNotGdpr = new[] { Kit.Button(t, "WithdrawConsent", "Withdraw consent", withdraw, "Withdraw").gameObject } });
        Kit.Button(t, "PrivacyPolicy", "Privacy policy", withdraw, "OpenPrivacyPolicy");
        Close(t, "CloseSettings");
    });

    static readonly (string id, string label, int gold)[] _products =
    {
        ("com.lornemex.gwf.gold1000", "Gold1000", 1000), ("com.lornemex.gwf.gold5000", "Gold5000", 5000), ("com.lornemex.gwf.gold10000", "Gold10000", 10000),
        ("com.lornemex.gwf.gold20000", "Gold20000", 20000), ("com.lornemex.gwf.gold30000", "Gold30000", 30000)
    };

    static IAPButton Product(Transform parent, string name, string productId, Object onPurchase, InAppsLoadingSpinner spinner)
    {
        var button = Kit.Button(parent, name, name);
        var iap = Kit.Add<IAPButton>(button.gameObject, new { productId, priceText = Kit.Label(button.transform, "Price") });
        Kit.Bind(iap.onPurchaseComplete, onPurchase, "OnCompletePurchased");
        if (spinner != null)
        {
            Kit.Bind(iap.onPurchaseFailed, onPurchase, "OnFailPurchase");
            Kit.Bind(button.onClick, spinner, "StartSpin");
        }
        return iap;
    }

    static GameObject ShopPanel() => Kit.Prefab("Shop", p =>
    {
        var t = p.transform;
        var manager = Kit.Add<InAppsManager>(p);
        var spinnerImage = Kit.Image(t, "PurchaseSpinner", "spinner", false);
        var spinner = Kit.Add<InAppsLoadingSpinner>(Kit.Obj(t, "PurchaseWait"), new { _spinner = spinnerImage.transform });
        foreach (var product in _products) Product(t, product.label, product.id, manager, spinner);

        var packs = Kit.Obj(t, "StarterPacks", false);
        Kit.Label(packs.transform, "Text", "Starter packs: gold, weapons and a daily bonus for 15 days");
        Product(packs.transform, "StarterPackLow", "com.lornemex.gwf.start.pack.low", manager, spinner);
        Product(packs.transform, "StarterPackMedium", "com.lornemex.gwf.start.pack.medium", manager, spinner);
        Kit.Button(packs.transform, "ClosePacks", "Close", packs, "SetActive", false);
        var packsButton = Kit.Button(t, "StarterPack", "Starter pack", packs, "SetActive", true);

        var deficit = Kit.Obj(t, "DeficitPanel", false);
        Kit.Add<BuyDificitGoldPanel>(deficit, new { _description = Kit.Label(deficit.transform, "Text"), _buyBtn = Kit.Button(deficit.transform, "BuyDeficit", "Buy") });
        Kit.Bind(Kit.Add<IAPButton>(deficit.transform.Find("BuyDeficit").gameObject).onPurchaseComplete, manager, "OnCompletePurchased");
        Kit.Button(deficit.transform, "CloseDeficit", "Close", deficit, "SetActive", false);

        var freeGold = Kit.Obj(t, "FreeGold");
        var adReward = Kit.Add<InAppsAdReward>(freeGold, new
        {
            _timerText = Kit.Label(freeGold.transform, "Timer"), _titleText = Kit.Label(freeGold.transform, "Amount"), _currentSprite = S("gold"),
            _lockIcon = Kit.Image(freeGold.transform, "Lock", "lock").gameObject,
            _adRewardErrorPanelPrefab = Kit.Prefab("AdError", e =>
            {
                var panel = Kit.Add<InAppsAdErrorPanel>(e, new { _errorTitleText = Kit.Label(e.transform, "Title"), _errorDescriptionText = Kit.Label(e.transform, "Text") });
                Kit.Button(e.transform, "CloseAdError", "OK", panel, "OnClose");
            })
        });
        Kit.Set(adReward, new
        {
            _correctButton = Kit.Button(freeGold.transform, "WatchForGold", "Watch a video", adReward, "ShowRewardVideo").gameObject,
            _uncorrectButton = Kit.Button(freeGold.transform, "VideoLocked", "Watch a video", adReward, "OnRewardError").gameObject
        });

        Kit.Set(manager, new
        {
            _starterPacksPanel = packs, _dificitGoldBuyPanel = deficit, _starterPackButton = packsButton,
            _sprites = new[] { "gold1000", "gold5000", "gold10000", "gold20000", "gold30000", "pack-low", "pack-medium" }.Select(S).ToArray(),
            _goldForPurchaseRewards = _products.Select(x => new InAppsManager.GoldForPurchaseReward { productID = x.id, goldReward = x.gold }).ToArray(),
            _errorPurchasePanelPrefab = Kit.Prefab("PurchaseError", e =>
            {
                var panel = Kit.Add<InAppsErrorPanel>(e, new { _errorTitleText = Kit.Label(e.transform, "Title"), _errorDescriptionText = Kit.Label(e.transform, "Text") });
                Kit.Set(panel, new
                {
                    _okeyButton = Kit.Button(e.transform, "OkError", "OK", panel, "OnClose").gameObject,
                    _closeButton = Kit.Button(e.transform, "CloseError", "Close", panel, "OnClose").gameObject,
                    _repeatButton = Product(e.transform, "Retry", null, panel, null)
                });
            })
        });
        Kit.Button(t, "CloseShop", "Close", manager, "OnCloseInAppPanel");
    });

    // ---------------------------------------------------------------- battles

    static GameObject Hud()
    {
        var hud = Kit.Root("HUD");
        var listener = Kit.Add<TPCStaticActionListner>(hud);
        var attack = Kit.Button(hud.transform, "Attack", "Attack");
        Kit.Trigger(attack.gameObject, EventTriggerType.PointerDown, listener, "OnAttackDown");
        Kit.Trigger(attack.gameObject, EventTriggerType.PointerUp, listener, "OnAttackUp");
        var joystick = Kit.Image(hud.transform, "Joystick", "joystick");
        Kit.Image(joystick.transform, "Stick", "stick");
        Kit.Button(hud.transform, "Pause", "Pause");
        return hud;
    }

    static GameEndController GameEnd(GameObject hud, bool survival)
    {
        var end = Kit.Root("GameEnd");
        var controller = Kit.Add<GameEndController>(end, new
        {
            _hideOnEnd = new[] { hud }, _vctrPanelPrefub = VictoryPanel().transform, _deadPanelPrefub = DefeatPanel().transform,
            _survivalOverPanelPrefub = SurvivalOverPanel().transform, _pausePanelPrefub = PausePanel(survival).transform, RateAppDialogPrefab = RateAppDialog()
        });
        Kit.Trigger(hud.transform.Find("Pause").gameObject, EventTriggerType.PointerClick, controller, "TogglePause");
        return controller;
    }

    static void Points(Transform parent, string name, params Vector3[] points)
    {
        for (int i = 0; i < points.Length; i++) Kit.Obj(parent, name + i, position: points[i]);
    }

    static void Arena(int arena)
    {
        Messages();
        var world = Kit.Root("Arena" + arena, false);
        var teams = Kit.Obj(world.transform, "TeamMatch");
        Points(Kit.Obj(teams.transform, "Team1").transform, "Point", V(0, -6), V(-2, -6), V(2, -6), V(-4, -6));
        Points(Kit.Obj(teams.transform, "Team2").transform, "Point", V(0, 6), V(-2, 6), V(2, 6), V(4, 6));
        Kit.Add<CommandMathSpawnSystem>(teams, new { ReviveDialogPrefab = ReviveDialog() });
        var freeForAll = Kit.Obj(world.transform, "FreeForAll");
        Points(freeForAll.transform, "Point", Enumerable.Range(0, 6).Select(i => new Vector3(12 * Mathf.Sin(i * Mathf.PI / 3), 0, 12 * Mathf.Cos(i * Mathf.PI / 3))).ToArray());
        Kit.Add<DeathMathSpawnSystem>(freeForAll, new { ReviveDialogPrefab = ReviveDialog() });

        var hud = Hud();
        var score = Kit.Obj(hud.transform, "Score");
        Kit.Add<ShowerCurrentFrags>(Kit.Label(score.transform, "Kills").gameObject);
        Kit.Add<ShowerCurrentEnemies>(Kit.Label(score.transform, "EnemiesLeft").gameObject);
        Kit.Add<FpsWatcher>(hud);
        Kit.Add<TutorialInitializer>(hud, new
        {
            AttackButton = hud.transform.Find("Attack").GetComponent<Button>(), MoveJoystick = hud.transform.Find("Joystick").gameObject,
            HeroHpBar = Kit.Label(hud.transform, "HeroHealth", "Hero").gameObject, EnemyHpBar = Kit.Label(hud.transform, "EnemyHealth", "Enemy").gameObject,
            ScoreBar = score, PauseButton = hud.transform.Find("Pause").GetComponent<Button>()
        });
        GameEnd(hud, false);
        if (arena == 2) Tutorial(world.transform);
        Kit.Activate();
    }

    static void Tutorial(Transform world)
    {
        var tutorial = Kit.Obj(world, "Tutorial").transform;
        GameObject Step(string name, float timeScale)
        {
            var step = Kit.Obj(tutorial, name, false);
            Kit.Add<TimeScaleLimitContainer>(step, new { _limit = new TimeScaleLimit(timeScale) }).enabled = false;
            return step;
        }
        var clickHint = Kit.Prefab("ClickHint", h =>
        {
            var finger = Kit.Image(h.transform, "Finger", "finger");
            var animator = Kit.Add<Animator>(finger.gameObject, new { updateMode = AnimatorUpdateMode.UnscaledTime });
            animator.runtimeAnimatorController = new RuntimeAnimatorController
            {
                states = new[] { new AnimatorState { name = "FingerDown", parameter = "down", length = 0.3f }, new AnimatorState { name = "FingerUp", parameter = "down", value = false, length = 0.3f } }
            };
            Kit.Add<ButtonClickHint>(h, new { _animator = animator, _circle = Kit.Image(h.transform, "Circle", "circle", false).gameObject });
        });
        var swipeHint = Kit.Prefab("SwipeHint", h =>
        {
            Kit.Add<Animator>(Kit.Image(h.transform, "Hand", "hand").gameObject, new { updateMode = AnimatorUpdateMode.UnscaledTime });
            Kit.Add<JoystickSwipeHint>(h);
        });

        var final = Kit.Add<TSCutsceneFinal>(Step("Cutscene", 1), new { _preloadedPanel = (RectTransform)BattlePanel().transform });
        var kill = Kit.Add<TSKill>(Step("KillStep", 0.2f), new { _nextStep = final, _skipToStep = final });
        var power = Kit.Add<TSPowerAttack>(Step("PowerAttackStep", 0), new { _buttonClickHintPrefab = clickHint.GetComponent<ButtonClickHint>(), _nextStep = kill, _skipToStep = final });
        var evade = Kit.Add<TSEvade>(Step("DodgeStep", 0), new { _joystickSwipeHintPrefab = swipeHint.GetComponent<JoystickSwipeHint>(), _nextStep = power, _skipToStep = final });
        var attack = Kit.Add<TSSimpleAttack>(Step("AttackStep", 0), new { _buttonClickHintPrefab = clickHint.GetComponent<ButtonClickHint>(), _nextStep = evade, _skipToStep = final });
        Kit.Add<TutorialSpawner>(tutorial.gameObject, new
        {
            _playerSpawnPoint = Kit.Obj(tutorial, "PlayerPoint", position: V(0, -2)).transform,
            _enemieSpawnPoint = Kit.Obj(tutorial, "EnemyPoint", position: V(0, 2)).transform,
            _initTutStep = attack, _skipButton = S("skip")
        });
    }

    static GameObject VictoryPanel() => Kit.Prefab("VictoryPanel", p =>
    {
        var t = p.transform;
        Kit.Label(t, "Title", "Victory!");
        Kit.Add<ResultAllGoldShower>(Kit.Label(t, "TotalGold").gameObject);
        var doubled = Kit.Label(t, "GoldDoubled", "Gold doubled!", false).gameObject;
        var allPaid = Kit.Label(t, "AllEnemiesPaid", "Gold for every enemy!", false).gameObject;
        var doubleButton = Kit.Button(t, "DoubleGold", "Double gold for a video");
        Kit.Add<BtnDoubleGoldForAds>(doubleButton.gameObject, new { _showObjs = new[] { doubled } });
        var maxButton = Kit.Button(t, "MaxGold", "Gold for every enemy for a video");
        Kit.Add<BtnMaxGoldForAds>(maxButton.gameObject, new { _objectForHide = maxButton.gameObject, _objectForShow = allPaid, _objectForMove = (RectTransform)doubleButton.transform });
        ExitButtons(t, false);
    });

    static void ExitButtons(Transform t, bool retry)
    {
        var tournament = Kit.Obj(t, "TournamentButtons");
        Kit.Add<ResultBtnNext>(Kit.Button(tournament.transform, "Next", "Next").gameObject);
        if (retry)
        {
            var again = Kit.Button(tournament.transform, "Retry", "Try again");
            Kit.Bind(again.onClick, Kit.Add<StartTournamentButton>(again.gameObject), "OnClick");
        }
        var single = Kit.Obj(t, "SingleButtons");
        Kit.Add<ResultBtnNext>(Kit.Button(single.transform, "ToMenu", "Menu").gameObject);
        Kit.Add<ExitBtnsContainer>(Kit.Obj(t, "Exit"), new { _btnsForTournament = tournament, _btnsForSingle = single });
    }

    static GameObject DefeatPanel() => Kit.Prefab("DefeatPanel", p =>
    {
        var t = p.transform;
        Kit.Label(t, "Title", "Defeat");
        var help = Kit.Obj(t, "HelpWindow", false);
        var h = help.transform;
        Kit.Label(h, "Text", "Your sword cannot pierce their armour. Take the mace!");
        var needed = Kit.Obj(h, "NeededGold");
        Kit.Label(needed.transform, "Text", "Gold missing:");
        var taken = Kit.Label(h, "MaceTaken", "The mace is in your hand!", false).gameObject;
        var buttons = Kit.Obj(h, "MaceButtons");
        GameObject MaceButton(string name, string label, bool active = true)
        {
            var b = Kit.Button(buttons.transform, name, label).gameObject;
            b.SetActive(active);
            Kit.Add<OnFailNWBuyMace>(b, new { _toHide = new[] { buttons }, _toShow = new[] { taken } });
            return b;
        }
        Kit.Add<OnFailNeedGold>(help, new
        {
            _nededGoldObject = needed, _nededGoldText = Kit.Label(needed.transform, "Amount"),
            _btnBuy = MaceButton("BuyMace", "Buy the mace: 120 gold"), _btnForAds = MaceButton("MaceForVideo", "Mace for a video"), _btnEquip = MaceButton("EquipMace", "Take the mace", false)
        });
        Kit.Add<OnFailNeedWeapon>(p, new { _needWeaponWindow = help });
        ExitButtons(t, true);
    });

    static GameObject SurvivalOverPanel() => Kit.Prefab("SurvivalOverPanel", p =>
    {
        var t = p.transform;
        Kit.Label(t, "Title", "Survival over");
        Kit.Add<ResultAllGoldShower>(Kit.Label(t, "TotalGold").gameObject);
        Kit.Add<ShowerCurrentTime>(Kit.Label(t, "Time").gameObject);
        Kit.Add<ShowerCurrentFrags>(Kit.Label(t, "Kills").gameObject);
        ExitButtons(t, false);
    });

    static GameObject PausePanel(bool survival) => Kit.Prefab(survival ? "SurvivalPausePanel" : "PausePanel", p =>
    {
        var t = p.transform;
        Kit.Add<TimeScaleLimitContainer>(p, new { _limit = new TimeScaleLimit(0) });
        Kit.Label(t, "Title", "Pause");
        var resume = Kit.Button(t, "Resume", "Resume");
        Kit.Bind(resume.onClick, Kit.Add<GamePauseBackBtn>(resume.gameObject), "Back");
        var leave = Kit.Button(t, "Leave", "Leave the battle").gameObject;
        var confirm = Kit.Obj(t, "LeaveConfirm", false);
        Kit.Label(confirm.transform, "Text", survival ? "Leave? This attempt will be lost." : "Leave? You lose your bet.");
        var yes = Kit.Button(confirm.transform, "ConfirmLeave", "Leave").gameObject;
        if (survival) yes.AddComponent<GamePauseLeaveSurvivalConfirmBtn>(); else yes.AddComponent<GamePauseLeaveDmConfirmBtn>();
        Kit.Add<GamePauseMenuBtn>(leave, new { _hideElements = new[] { leave }, _showElements = new[] { confirm } });
    });

    static GameObject ReviveDialog() => Kit.Prefab("ReviveDialog", p =>
    {
        var dialog = Kit.Obj(p.transform, "Dialog");
        var t = dialog.transform;
        Kit.Label(t, "Title", "You fell! Stand up and fight on?");
        var revive = Kit.Add<ReviveCharacterDialog>(dialog, new { InAppManagerPrefab = ShopPanel(), GoldCostText = Kit.Label(t, "Cost") });
        Kit.Button(t, "ReviveForGold", "Revive for gold", revive, "ForGold");
        Kit.Set(revive, new { ForAdsButton = Kit.Button(t, "ReviveForVideo", "Revive for a video", revive, "ForAd") });
        Kit.Button(t, "GiveUp", "Give up", revive, "OnRejected");
    });

    static GameObject RateAppDialog() => Kit.Prefab("RateApp", p =>
    {
        var dialog = Kit.Obj(p.transform, "Dialog");
        var t = dialog.transform;
        Kit.Label(t, "Title", "Do you like the game?");
        var stars = Kit.Obj(t, "Stars");
        var rate = Kit.Add<RateAppDialog>(dialog, new { LayoutStars = stars, StarActive = S("star-on"), StarInctive = S("star-off") });
        for (int i = 1; i <= 5; i++) Kit.Button(stars.transform, "Star" + i, null, rate, "Rate", i).GetComponent<Image>().sprite = S("star-off");
        Kit.Button(t, "Later", "Later", rate, "Close");
    });

    // ---------------------------------------------------------------- survival and the test arena

    static void Survival()
    {
        Messages();
        var world = Kit.Root("SurvivalArena", false);
        var spawner = Kit.Obj(world.transform, "SpawnSystem");
        Points(spawner.transform, "Point", Enumerable.Range(0, 6).Select(i => new Vector3(10 * Mathf.Sin(i * Mathf.PI / 3), 0, 10 * Mathf.Cos(i * Mathf.PI / 3))).ToArray());
        var survival = Kit.Add<SurvivalSpawnSystem>(spawner, new
        {
            ReviveDialogPrefab = ReviveDialog(),
            MessageCanvasPrefab = Kit.Prefab("WaveMessage", m => Kit.Label(m.transform, "Text"))
        });
        var hud = Hud();
        Kit.Add<ShowerCurrentTime>(Kit.Label(hud.transform, "Time").gameObject);
        Kit.Add<ShowerCurrentEnemies>(Kit.Label(hud.transform, "Reward").gameObject, new { SurvivalSpawnSystem = survival });
        Kit.Add<ShowerCurrentSurvivalState>(Kit.Label(hud.transform, "Phase").gameObject, new { SurvivalSpawnSystem = survival });
        Kit.Add<ShowerCurrentFrags>(Kit.Label(hud.transform, "Kills").gameObject);
        GameEnd(hud, true);
        Kit.Activate();
    }

    static void TestArena()
    {
        Messages();
        var world = Kit.Root("TestArena", false);
        var w = world.transform;
        Kit.Add<PlayerSpawnPoint>(Kit.Obj(w, "PlayerSpawn", position: V(0, -6)));
        Kit.Add<SpawnPoint>(Kit.Obj(w, "Team1Spawn", position: V(-8, 4)), new { _fraction = 1, _count = 2 });
        Kit.Add<SpawnPoint>(Kit.Obj(w, "Team2Spawn", position: V(8, 4)), new { _fraction = 2, _count = 2 });
        var bots = Kit.Add<BotConfigurator>(Kit.Obj(w, "BotSpawner", position: V(0, 10)), new { Fraction = 2, Armor = 1, OneHand = 3, Shield = 0, CanBlock = true });
        var pit = Kit.Obj(w, "SpikePit", position: new Vector3(15, -2, 15));
        Kit.Add<BotConfigurator>(pit, new { Fraction = 2, OneHand = 4 });
        Kit.Add<AutoSpawner>(pit);
        Kit.Add<SpikesKiller>(Kit.Obj(w, "Spikes", position: new Vector3(15, -1, 15)));
        Kit.Add<TestCharacterC>(Kit.Obj(w, "DressTest", position: V(-12, -12)));
        Kit.Add<SerialTest>(Kit.Obj(w, "SerialTest"));
        Kit.Add<SurvivalBotsConfigurationTest>(Kit.Obj(w, "BotTable"));
        var hud = Hud();
        Kit.Button(hud.transform, "SpawnBot", "Spawn a bot", bots, "SpawnBot");
        Kit.Activate();
    }
}
