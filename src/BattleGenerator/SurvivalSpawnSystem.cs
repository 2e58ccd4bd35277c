/*
 * Runs a survival battle: on start it spawns the main character at this object's position, then
 * fills the arena with enemy bots in waves of three phases each, moving on whenever only the
 * player remains. The static kill event drives everything. An enemy death removes it from the
 * spawned-warrior map, counts a frag and starts body cleanup. When the map is down to the player,
 * the handler moves to the next phase or wave and starts a countdown coroutine that spawns the
 * next group. A player death ends the attempt and reports frags, survival time, gold and waves to
 * the battle generator, while melee weapons created during play are grouped into per-phase buckets
 * so older drops can be destroyed as phases pass.
 */
using AdapterRPGtoTPC;
using DZ_RPG_Engine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Спавнит персонажей на волне выживания
/// </summary>
namespace BattleGenerator
{
    public class SurvivalSpawnSystem : MonoBehaviour
    {
        /// <summary>
        /// Скорость увеличения боли
        /// </summary>
        public float CurrentGps
        {
            get
            {
                return _currentGps;
            }
        }

        /// <summary>
        /// Прошло длительности игры
        /// </summary>
        public float CurrentTime { get; set;  }

        /// <summary>
        /// Текущая волна игры
        /// </summary>
        public int CurrentWave
        {
            get
            {
                return _currentWave;
            }
        }

        /// <summary>
        /// Текущая фаза внутри волны. 0 - первая фаза, против ботов без оружия, 1 - вторая фаза, 2 - финальная
        /// </summary>
        public int CurrentPhase
        {
            get
            {
                return _currentPhase;
            }
        }

        /// <summary>
        /// Текущая награда за прохождение выживания в виде монет
        /// </summary>
        public int CurrentGoldReward
        {
            get
            {
                return (int)_currentGold;
            }
        }

        /// <summary>
        /// Текущий накопитель золота
        /// </summary>
        public int CurrentGoldAccumulator
        {
            get
            {
                return (int)_currentGoldAccumulator;
            }
        }

        /// <summary>
        /// Gold added to the reward when a wave is completed; it grows by 50 after each payout, so
        /// the first three waves pay 50, 100 and 150.
        /// </summary>
        public int GoldRewardByWave = 50;

        public GameObject ReviveDialogPrefab;
        public GameObject MessageCanvasPrefab;

        /// <summary>
        /// Every live fighter on the scene keyed by its transform, the player included; the player
        /// is the first entry added, so a count of 1 after an enemy death means all enemies of the
        /// phase are dead.
        /// </summary>
        private readonly Dictionary<Transform, HumanCharacter> _spawnedWariors = new Dictionary<Transform, HumanCharacter>();
        private Transform _playerTransform;

        private float _currentGps = 1;

        private const float _spawnMinimumDistance = 10f;
        // текущая волна игры
        private int _currentWave;
        // текущая фаза внутри волны. 0 - первая фаза, против ботов без оружия, 1 - вторая фаза, 2 - финальная
        private int _currentPhase;
        // текущая награда за прохождение выживания в виде монет
        private float _currentGold;

        private float _currentGoldAccumulator;
        // флаг говорящий о том, что сражаемся
        private bool isFighting;

        // массив интерактивных объектов, которые заспавнены в течении текущей волны
        private List<List<InteractiveObject>> _interactiveObjects = new List<List<InteractiveObject>>();

        /// <summary>
        /// Only acts when the current battle parameters are a survival battle; the analytics start
        /// event below is sent in either case.
        /// </summary>
        private void Start()
        {
            if (StaticBattleGenerator.CurrentBattleParams is BattleSPSurvival)
            {
                // The dictionary is still empty here, so SpawnCharacterInPoint gives the main
                // character faction 1 and it becomes the only key, read back on the next line as
                // the player's transform.
                SpawnCharacterInPoint(GameData.GetGameData().MainCharacter, transform);
                _playerTransform = _spawnedWariors.Keys.First();
                
                // обнуляем статистические данные за попытку
                StaticBattleGenerator.CurrentFragsCount = 0;
                StaticBattleGenerator.CurrentTimeSurvived = 0f;

                // ивенты бота игрока
                HumanAdapter.OnKillingHum += OnHumKilling;

                // регистрируем изменения списка подбираемых предметов
                InteractiveObject.OnInteractiveObjectCreated += OnInteractiveObjectCreated;
                // These static subscriptions are undone in OnDestroy; without that, the static
                // events would still hold these handlers after this object is gone.
                InteractiveObject.OnInteractiveObjectDestroyed += OnInteractiveObjectDestroyed;
                // поехали!
                StartCoroutine(CountdouwnAndStartWaveCoroutine(true));
            }

            MediatorUnityAnalytics.SendEvent("Survival_Start", new Dictionary<string, object>());
        }

        private void OnInteractiveObjectDestroyed(InteractiveObject obj)
        {
        }

        /// <summary>
        /// Collects melee weapons into the newest bucket of _interactiveObjects; the first bucket
        /// is created lazily here, and OnHumKilling opens a new bucket at each phase change.
        /// </summary>
        private void OnInteractiveObjectCreated(InteractiveObject obj)
        {
            // если волны нет - создаем
            if (_interactiveObjects.Count == 0)
            {
                _interactiveObjects.Add(new List<InteractiveObject>());
            }

            // интересует только оружие
            if (obj is MeleeWeapon)
            {
                _interactiveObjects.Last().Add(obj);
            }
        }

        private void OnDestroy()
        {
            // ивенты бота игрока
            HumanAdapter.OnKillingHum -= OnHumKilling;

            // ивенты подбираимых предметов
            InteractiveObject.OnInteractiveObjectCreated -= OnInteractiveObjectCreated;
            InteractiveObject.OnInteractiveObjectDestroyed -= OnInteractiveObjectDestroyed;
        }

        /// <summary>
        /// Оставляет две первые волны предметов, текущую и предыдущую. Остальное - уничтожает.
        /// </summary>
        private void ClearInteractiveObjects()
        {
            // Buckets are ordered oldest first; once there are three or more, the oldest is
            // emptied: objects whose ActiveInteractions array is non-empty are carried into the
            // next bucket and the rest are destroyed, then the empty oldest bucket is dropped.
            // With buckets [A, B, C], items of A end up in B or destroyed, leaving [B, C].
            if (_interactiveObjects.Count > 2)
            {
                // проверяем текущую и предыдущую волны
                for (int j = 0; j < _interactiveObjects[0].Count; j++)
                {
                    var obj = _interactiveObjects[0][j];
                    if (obj.ActiveInteractions.Length > 0)
                    {
                        // лежит рядом - оставляем его
                        _interactiveObjects[0].RemoveAt(j);
                        // Stepping j back after RemoveAt keeps the loop on the element that
                        // shifted into slot j, so no item is skipped.
                        j--;

                        // в следующем списке
                        _interactiveObjects[1].Add(obj);
                    }
                    else
                    {
                        // не лежит рядом - уничтожаем его
                        _interactiveObjects[0].RemoveAt(j);
                        j--;
                        Destroy(obj.ObjTransform.gameObject);
                    }
                }

                _interactiveObjects.RemoveAt(0);
            }
        }

        /// <summary>
        /// Отображает диалог возрождения
        /// </summary>
        private void ShowReviveDialog()
        {
            Instantiate(ReviveDialogPrefab);
        }

        /// <summary>
        /// Both counters use scaled delta time, so they stop while Time.timeScale is 0 but keep
        /// running during the countdowns between phases.
        /// </summary>
        private void Update()
        {
            // считаем длительность игры - упрощенно
            StaticBattleGenerator.CurrentTimeSurvived += Time.deltaTime;
            CurrentTime += Time.deltaTime;
        }

        /// <summary>
        /// Реагирует на убийство персонажа
        /// </summary>
        /// <param name="source"></param>
        /// <param name="hum"></param>
        private void OnHumKilling(HumanCharacter source, HumanCharacter hum)
        {
            // A character with no registered transform is ignored entirely, so it is neither
            // counted as a frag nor able to end the attempt.
            var humGo = RPGGOTransformsManager.GetTransform(hum);
            if (humGo == null)
            {
                // игрока нет на сцене
                return;
            }

            // Player death: fighting stops, the attempt result is built from the static frag and
            // time counters plus the gold truncated to int, and an analytics event tagged with
            // phase and wave is sent; no phase logic runs after it.
            if(hum.ControlledByPlayer)
            {
                isFighting = false;
                GameData.Unload();

                // сообщаем статистические данные за попытку
                StaticBattleGenerator.Finish(new BattleResult(StaticBattleGenerator.CurrentBattleParams, true, StaticBattleGenerator.CurrentFragsCount, StaticBattleGenerator.CurrentTimeSurvived, (int)_currentGold) { WavesSurvived = _currentWave});
                GameData.GetGameData().Save();

                MediatorUnityAnalytics.SendEvent("Survival_Die_" + _currentPhase + "_" + _currentWave, new Dictionary<string, object>());
                return;
            }

            // Removing the dead enemy first is what lets the count check below reach 1 once only
            // the player is left.
            _spawnedWariors.Remove(humGo);

            // фиксируем убийство
            StaticBattleGenerator.CurrentFragsCount++;

            // через 5 секунд окончательно уничтожаем труп
            StartCoroutine(CleanUpDeadBodyCoroutine(hum));

            // если остался только один персонаж на карте, запускаем следующую фазу
            if (_spawnedWariors.Count == 1)
            {
                // Phases run 0, 1, 2; when the third phase is cleared the counter reaches 3 and
                // rolls over to phase 0 of the next wave. The analytics name uses the already
                // incremented phase, so clearing phase 0 of wave 0 sends
                // "Survival_Complete_Phase_1_0".
                _currentPhase++;

                MediatorUnityAnalytics.SendEvent("Survival_Complete_Phase_" + _currentPhase + "_" + _currentWave, new Dictionary<string, object>());

                // если прошли все фазы - переходим к следующей волне
                if (_currentPhase == 3)
                {
                    _currentWave++;
                    _currentPhase = 0;

                    // полное востановление игрока после каждой волны
                    GameData.GetGameData().MainCharacter.CurrentHealth = GameData.GetGameData().MainCharacter.MaxHealth;

                    // награда за прохождение
                    _currentGold += GoldRewardByWave;
                    // The current reward is paid before it is raised, so with the default starting
                    // value wave n, counting from 0, pays 50 × (n + 1).
                    GoldRewardByWave += 50;
                }

                // Opens a new bucket for weapons dropped during the coming phase, so
                // ClearInteractiveObjects can retire older buckets.
                _interactiveObjects.Add(new List<InteractiveObject>());

                // The countdown shows the wave message when the phase has rolled over to 0 and the
                // phase message otherwise.
                StartCoroutine(CountdouwnAndStartWaveCoroutine(_currentPhase == 0));
            }
        }

        /// <summary>
        /// Очищает данные объекты, чтобы подобранную волну для спавнера была чистой.
        /// </summary>
        /// <param name="dead"></param>
        /// <returns></returns>
        private IEnumerator CleanUpDeadBodyCoroutine(HumanCharacter dead)
        {
            // The transform is fetched once, before the 5-second wait, and reused for every
            // cleanup step.
            var deadTransform = RPGGOTransformsManager.GetTransform(dead);

            // Scaled-time wait, so a paused game also delays the cleanup.
            yield return new WaitForSeconds(5);

            // Strips the components that animate, control and collide with the body, then the
            // child objects named "Behaviours" and "PuppetMaster" when present.
            Destroy(deadTransform.GetComponentInChildren<RootMotion.FinalIK.LookAtIK>());
            Destroy(deadTransform.GetComponentInChildren<CapsuleCollider>());
            Destroy(deadTransform.GetComponentInChildren<Animator>());
            Destroy(deadTransform.GetComponentInChildren<DZ_TPCEffectSystem.BloodUVPaintAutoRestore>());
            Destroy(deadTransform.GetComponentInChildren<HumanAdapter>());
            Destroy(deadTransform.GetComponentInChildren<TPC_Controller.TPCController>());
            Destroy(deadTransform.GetComponentInChildren<RootMotion.FinalIK.GrounderFBBIK>());

            if (deadTransform.Find("Behaviours"))
            {
                Destroy(deadTransform.Find("Behaviours").gameObject);
            }
            if (deadTransform.Find("PuppetMaster"))
            {
                Destroy(deadTransform.Find("PuppetMaster").gameObject);
            }
            Destroy(deadTransform.parent.gameObject);

            // After the joints, rigidbodies and colliders, the oldest weapon bucket is cleared, so
            // item cleanup runs once per enemy death, 5 seconds after it.
            foreach (var joint in deadTransform.GetComponentsInChildren<ConfigurableJoint>())
            {
                Destroy(joint);
            }
            foreach (var rb in deadTransform.GetComponentsInChildren<Rigidbody>())
            {
                Destroy(rb);
            }
            foreach (var rb in deadTransform.GetComponentsInChildren<Collider>())
            {
                Destroy(rb);
            }

            // уничтожаем старую волну
            ClearInteractiveObjects();
        }

        /// <summary>
        /// Отсчитывает волну и начинает ее
        /// </summary>
        /// <returns></returns>
        private IEnumerator CountdouwnAndStartWaveCoroutine(bool firstPhase = false)
        {
            // The opening phase of the first wave spawns at once with no countdown; every later
            // phase gets a countdown.
            if(_currentWave == 0 && _currentPhase == 0)
            {
                // первая фаза начинается сразу
                SpawnEnemies();
                isFighting = true;
                yield break;
            }

            isFighting = false;

            // Real-time one-second pause before the message, unaffected by time scale; the
            // countdown ticks below use scaled seconds.
            yield return new WaitForSecondsRealtime(1);

            var messageCanvas = Instantiate(MessageCanvasPrefab);
            string message = string.Empty;

            // The localized text is expected to carry a "$N$" placeholder, replaced with 3, 2 and
            // 1 at one-second intervals; phase 0 here means a new wave has begun.
            if (_currentPhase == 0)
            {
                message = XLocalization.Get("NextWaveNotify");
                messageCanvas.GetComponentInChildren<Text>().text = message.Replace("$N$", 3.ToString());
                yield return new WaitForSeconds(1);
                messageCanvas.GetComponentInChildren<Text>().text = message.Replace("$N$", 2.ToString());
                yield return new WaitForSeconds(1);
                messageCanvas.GetComponentInChildren<Text>().text = message.Replace("$N$", 1.ToString());
                yield return new WaitForSeconds(1);
            }
            else
            {
                message = XLocalization.Get("NextPhaseNotify");
                messageCanvas.GetComponentInChildren<Text>().text = message.Replace("$N$", 3.ToString());
                yield return new WaitForSeconds(1);
                messageCanvas.GetComponentInChildren<Text>().text = message.Replace("$N$", 2.ToString());
                yield return new WaitForSeconds(1);
                messageCanvas.GetComponentInChildren<Text>().text = message.Replace("$N$", 1.ToString());
                yield return new WaitForSeconds(1);
            }

            // With the 1-second lead, three ticks and this 3-second message, enemies appear about
            // 7 seconds after the last kill.
            messageCanvas.GetComponentInChildren<Text>().text = XLocalization.Get("StartPhaseNotify");
            yield return new WaitForSeconds(3);
            Destroy(messageCanvas.gameObject);

            // isFighting is set only after the spawn, so it stays false for the whole countdown.
            SpawnEnemies();
            isFighting = true;
        }

        /// <summary>
        /// спавнит врагов
        /// </summary>
        private void SpawnEnemies()
        {
            // количество врагов растет каждые 10 волн, но не больше 5
            var spawnCount = Mathf.Min(2 + _currentWave / 10, 5);
            // Waves 0–9 spawn 2 enemies, waves 10–19 spawn 3, and from wave 30 on the cap of 5
            // holds.
            for (var i = 0; i < spawnCount; i++)
            {
                // Each enemy gets its own configuration, so the random stat rolls differ between
                // enemies of the same phase.
                var conf = SurvivalBotConfigurationFabric.Create(_currentWave, _currentPhase);
                var humChar = GetCharacterToSpawn(conf);

                SpawnCharacterInRandomPoint(humChar);
            }
        }

        private void SpawnCharacterInRandomPoint(HumanCharacter humChar)
        {
            Transform spawnPointTransform;

            // The int overload of Random.Range excludes the upper bound, so any child transform
            // can be picked, including one already used in this spawn; this object needs at least
            // one child to act as a spawn point.
            spawnPointTransform = transform.GetChild(Random.Range(0, transform.childCount));

            SpawnCharacterInPoint(humChar, spawnPointTransform);
        }

        /// <summary>
        /// Assigns faction 1 only when no one is spawned yet, which is the player in Start; every
        /// later character gets faction 2, overriding the fraction set by GetCharacterToSpawn.
        /// </summary>
        private void SpawnCharacterInPoint(HumanCharacter humChar, Transform point)
        {
            // задаем фракцию для нового персонажа
            humChar.FractionMask = _spawnedWariors.Count == 0 ? 1 : 2;

            // задаем позицию
            humChar.Position = point.position;
            humChar.Orientation = point.rotation;

            // задаем характеристики
            humChar.CurrentHealth = humChar.MaxHealth;
            // Characters always enter at full health and endurance, whatever values they carried
            // before.
            humChar.CurrentEndurence = humChar.MaxEndurence;

            // The spawned object is cast with "as", so Spawn is expected to return a Human;
            // otherwise the next call fails on null.
            var spawnedHum = SpawnerRPGObjects.Spawn(humChar);
            var human = spawnedHum as Human;

            // задаем параметры видимости
            human.SetVisibleParameters(200);

            // Registering the transform here is what OnHumKilling later uses to find and remove
            // the dead character.
            _spawnedWariors.Add(spawnedHum.ObjTransform, humChar);

            // The target-center flag is set only when the spawned object has an
            // AICharacterAdapter.
            var botAdapter = spawnedHum.ObjTransform.GetComponent<AICharacterAdapter>();
            if (botAdapter != null)
            {
                botAdapter.IsCharacterTargetsCenter = true;
            }
        }

        /// <summary>
        /// Reports whether a point lies at least _spawnMinimumDistance (10 units) from every
        /// spawned fighter; an empty map accepts any point.
        /// </summary>
        private bool IsAcceptableSpawnPoint(Transform spawnPoint)
        {
            foreach (var spawnedHuman in _spawnedWariors)
            {
                if (Vector3.Distance(spawnedHuman.Key.position, spawnPoint.position) < _spawnMinimumDistance)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Создает персонажа для спавна
        /// </summary>
        /// <returns></returns>
        public HumanCharacter GetCharacterToSpawn(SurvivalBotConfiguration botConfiguration)
        {
            // Новый персонаж с безопасными для спавна координатами
            var spawnPointPosition = transform.position;

            // Builds the character at this object's position; SpawnCharacterInPoint later moves it
            // to the chosen spawn point.
            HumanCharacter newHum = new HumanCharacter(spawnPointPosition, transform.rotation, botConfiguration.MaxHealth, 80f);
            newHum.MaxSterngth = botConfiguration.MaxStrength;
            newHum.MaxEndurence = botConfiguration.MaxEndurance;
            newHum.FractionMask = botConfiguration.Fraction;

            // одеваем броню
            if (botConfiguration.Armor >= 0)
            {
                // For faction 2, an index in the first half of the clothes list is shifted into
                // the second half; with 10 clothes, index 2 becomes 7 while 6 stays 6.
                var clothId = botConfiguration.Armor;
                // если другая фракция - берем предмет из второй половины списка
                if (botConfiguration.Fraction == 2 && clothId < RPGObjectsAsset.Instance.Clothes.Length / 2)
                {
                    clothId += RPGObjectsAsset.Instance.Clothes.Length / 2;
                }
                // If fetching or equipping the indexed cloth throws, the best cloth is equipped
                // instead; the weapon and shield branches below follow the same pattern.
                try
                {
                    newHum.ClosedOnHuman.TryCarryObject(CarringType.Clothes, RPGObjectsAsset.Instance.GetCloth(clothId));
                }
                catch (System.Exception)
                {
                    // выдаем лучшее сравнительно с настройками
                    newHum.ClosedOnHuman.TryCarryObject(CarringType.Clothes, RPGObjectsAsset.Instance.GetBestCloth());
                }
            }

            // если нет двуручки - выдаем одноручку и щит, иначе двуручку
            if (botConfiguration.TwoHand < 0)
            {
                // если одноручка - выдаем ее
                if (botConfiguration.OneHand >= 0)
                {
                    // The one-hand index has already been mapped through ItemIdConverter by the
                    // configuration factory; the shield index below is not mapped, only shifted
                    // for faction 2.
                    try
                    {
                        newHum.ClosedOnHuman.TryCarryObject(CarringType.RightWeapon, RPGObjectsAsset.Instance.GetWeapon(botConfiguration.OneHand, WeaponType.CloseCombat));
                    }
                    catch (System.Exception)
                    {
                        // выдаем лучшее сравнительно с настройками
                        newHum.ClosedOnHuman.TryCarryObject(CarringType.RightWeapon, RPGObjectsAsset.Instance.GetBestWeapon(WeaponType.CloseCombat));
                    }
                }

                // если есть щит - выдаем его
                if (botConfiguration.Shield >= 0)
                {
                    var shieldId = botConfiguration.Shield;
                    // если другая фракция - берем предмет из второй половины списка
                    if (botConfiguration.Fraction == 2 && botConfiguration.Shield < RPGObjectsAsset.Instance.GetWeaponsCount(WeaponType.Shield) / 2)
                    {
                        shieldId += RPGObjectsAsset.Instance.GetWeaponsCount(WeaponType.Shield) / 2;
                    }

                    try
                    {
                        newHum.ClosedOnHuman.TryCarryObject(CarringType.LeftWeapon, RPGObjectsAsset.Instance.GetWeapon(shieldId, WeaponType.Shield));
                    }
                    catch (System.Exception)
                    {
                        // выдаем лучшее сравнительно с настройками
                        newHum.ClosedOnHuman.TryCarryObject(CarringType.LeftWeapon, RPGObjectsAsset.Instance.GetBestWeapon(WeaponType.Shield));
                    }
                }
            }
            else
            {
                // A two-handed weapon replaces the one-hand and shield slots: when TwoHand is 0 or
                // more, OneHand and Shield are ignored.
                try
                {
                    newHum.ClosedOnHuman.TryCarryObject(CarringType.TwoHandWeapon, RPGObjectsAsset.Instance.GetWeapon(botConfiguration.TwoHand, WeaponType.TwoHanded));
                }
                catch (System.Exception)
                {
                    // выдаем лучшее сравнительно с настройками
                    newHum.ClosedOnHuman.TryCarryObject(CarringType.TwoHandWeapon, RPGObjectsAsset.Instance.GetBestWeapon(WeaponType.TwoHanded));
                }
            }

            // собираем возможности
            newHum.AILevelMask = 0;

            // The abilities are packed as bits: block 1, dodge 2, power attack 4, kick 8; a bot
            // that can block and kick gets mask 9.
            if (botConfiguration.CanBlock)
            {
                newHum.AILevelMask++;
            }
            if (botConfiguration.CanKick)
            {
                newHum.AILevelMask += 8;
            }
            if (botConfiguration.CanPowerAttack)
            {
                newHum.AILevelMask += 4;
            }
            if (botConfiguration.CanDoudge)
            {
                newHum.AILevelMask += 2;
            }

            return newHum;
        }
    }
}
