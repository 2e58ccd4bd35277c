/*
 * Holds the tournament's battle list, the after-story battles and a reward delta, loaded from
 * Resources or created empty, as a lazily built singleton. Remote settings can replace the battle
 * list. Each remote update builds a new asset from pipe-separated battle strings and copies the
 * after-story data from the current one. BattleParameters turns one such string into gold, arena
 * and NPC index lists. Its Start method uses the enemy list sizes to choose between a death match
 * and a two-team match.
 */
using DZ_RPG_Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BattleGenerator
{
    public class TournamentAsset : ScriptableObject
    {
        [SerializeField]
        BattleParameters[] _battles = new BattleParameters[0];

        [SerializeField]
        int _afterStoryRewardDelta = 40;

        [SerializeField]
        BattleParameters[] _battlesAfterStory = new BattleParameters[0];

        static TournamentAsset _instance = null;

        public static TournamentAsset Instance
        {
            get
            {
                if (_instance == null)
                {
                    // This subscribes once, on the first access. The remote handler runs after
                    // the null fallback, so it always has an asset to copy from.
                    _instance = Resources.Load<TournamentAsset>("TournamentAsset");
                    if (_instance == null)
                    {
                        _instance = CreateInstance<TournamentAsset>();
                    }
                    RemoteSettings.Updated += HandleRemoteUpdate;
                    HandleRemoteUpdate();
                }
                return _instance;
            }
        }

        static void HandleRemoteUpdate()
        {
            // A missing version key reads as int.MaxValue, so only settings that explicitly carry
            // version 1 or lower are applied.
            int remoteSettingsVersion = RemoteSettings.GetInt("remoteSettingsVersion", int.MaxValue);
            if (remoteSettingsVersion > 1)
            {
                return;
            }

            if (!RemoteSettings.HasKey("battleCount"))
            {
                return;
            }
            // The battles are read from keys "battle0" through "battle{battleCount-1}". A count of
            // 0 gives an empty battle list.
            int battleCount = RemoteSettings.GetInt("battleCount", 0);
            TournamentAsset newAsset = CreateInstance<TournamentAsset>();
            newAsset._battles = new BattleParameters[battleCount];
            for (int i = 0; i < battleCount; ++i)
            {
                String serializedBattle = RemoteSettings.GetString("battle" + i);
                newAsset._battles[i] = new BattleParameters(serializedBattle, i);
            }
            // The reward delta and the after-story battles come from the asset being replaced,
            // unless remote settings override the delta. The new array holds the same
            // BattleParameters objects.
            newAsset._afterStoryRewardDelta = RemoteSettings.GetInt("afterStoryRewardDelta", _instance._afterStoryRewardDelta);
            newAsset._battlesAfterStory = new BattleParameters[_instance._battlesAfterStory.Length];
            for (int i = 0; i < _instance._battlesAfterStory.Length; ++i)
            {
                newAsset._battlesAfterStory[i] = _instance._battlesAfterStory[i];
            }
            // Swapping the reference means only later reads of Instance see the new data. Anyone
            // still holding the old asset keeps the old battles.
            _instance = newAsset;
        }

        public BattleParameters[] AllBattles => _battles;

        public int AfterStoryRewardDelta => _afterStoryRewardDelta;

        public BattleParameters[] BattlesAfterStory => _battlesAfterStory;

        [Serializable]
        public class BattleParameters
        {
            /// <summary>
            /// Expects "gold|arena|allies|enemiesDM|enemiesCmd", each list being colon-separated
            /// NPC indices. For example "50|3|4:7||2" gives gold 50, arena 3, allies [4,7], no DM
            /// enemies and command enemies [2]. Fewer than five fields throws
            /// IndexOutOfRangeException, and non-numbers throw FormatException.
            /// </summary>
            public BattleParameters(string serialized, int num)
            {
                char[] delimiters = { '|' };
                var parameters = serialized.Split(delimiters);
                _goldReward = int.Parse(parameters[0]);
                _arenaNum = int.Parse(parameters[1]);
                _allies = ParseArray(parameters[2]);
                _enemiesDM = ParseArray(parameters[3]);
                _enemiesCmd = ParseArray(parameters[4]);
                // Icon and name follow the arena number as two digits, such as "icon03". The
                // history key uses the battle's position in the list instead.
                _icon = Resources.Load<Sprite>("icon" + _arenaNum.ToString("D2"));
                _hystory = "arena_description_" + num.ToString("D2");
                _name = "arenaName" + _arenaNum.ToString("D2");
            }

            /// <summary>
            /// Writes the constructor's format back out. Icon, history and name are not included
            /// because the constructor rebuilds them from the arena number and index.
            /// </summary>
            public string Serialize()
            {
                return _goldReward + "|" + _arenaNum + "|" + SerializeArray(_allies) + "|" + SerializeArray(_enemiesDM) + "|" + SerializeArray(_enemiesCmd);
            }

            static string SerializeArray(IEnumerable<int> array)
            {
                return string.Join(":", array.Select(i => i.ToString()).ToArray());
            }

            static int[] ParseArray(string serializedArray)
            {
                // An empty list segment, as produced by SerializeArray for an empty array, parses
                // back to an empty array, so round trips keep empty lists.
                if (serializedArray == string.Empty)
                {
                    return new int[0];
                }
                return serializedArray.Split(':').Select(int.Parse).ToArray();
            }

            [SerializeField]
            Sprite _icon = null;

            [SerializeField]
            int _goldReward = 50;

            [SerializeField]
            int _arenaNum = 1;

            [SerializeField]
            int[] _allies = new int[0];

            /// <summary>
            /// These defaults each hold one entry, NPC 0. A default battle therefore runs as a
            /// command match against one enemy.
            /// </summary>
            [SerializeField]
            int[] _enemiesCmd = new int[1];

            [SerializeField]
            int[] _enemiesDM = new int[1];

            [SerializeField]
            string _hystory = string.Empty;

            [SerializeField]
            string _name = string.Empty;

            public int GoldReward
            {
                get { return _goldReward; }
                set { _goldReward = value; }
            }

            public int ArenaNum => _arenaNum;

            public int[] Allies => _allies;

            public int[] AnemiesCmd => _enemiesCmd;

            public int[] EnemiesDM => _enemiesDM;

            /// <summary>
            /// Lists the NPC indices that take part without the main character. A death match uses
            /// only the DM enemies, and any other battle lists allies followed by command enemies.
            /// </summary>
            public int[] AllCharacters
            {
                get
                {
                    List<int> res = new List<int>();
                    // More than one DM enemy selects death-match mode, and Start uses the same
                    // test.
                    if (_enemiesDM.Length > 1)
                    {
                        foreach (int i in _enemiesDM) res.Add(i);
                    }
                    else
                    {
                        foreach (int i in _allies) res.Add(i);
                        foreach (int i in _enemiesCmd) res.Add(i);
                    }
                    return res.ToArray();
                }
            }

            public Sprite Icon => _icon;

            public string Hystory => _hystory;

            public string Name => _name;

            public void Start(bool restarted = false)
            {
                if (_enemiesDM.Length > 1)
                {
                    // Slot 0 holds the player's main character and each later slot i holds DM
                    // enemy i-1. Two DM enemies make an array of 3.
                    var arr = new HumanCharacter[_enemiesDM.Length + 1];
                    arr[0] = GameData.GetGameData().MainCharacter;
                    for (int i = 1; i < arr.Length; i++)
                    {
                        arr[i] = RPGObjectsAsset.Instance.Npcs[_enemiesDM[i - 1]].GetHuman(2);
                    }

                    var deathmatch = new BattleSPDeathMatch(_arenaNum, new BattleResultHandler(0, _goldReward, 1, 1, restarted), arr);
                    StaticBattleGenerator.Start(deathmatch);
                }
                else
                {
                    // Team 0 is the main character followed by the allies, and team 1 is the
                    // command enemies. Allies are built with -1 and enemies with 2.
                    var arr = new HumanCharacter[2][];
                    arr[0] = new HumanCharacter[_allies.Length + 1];
                    arr[0][0] = GameData.GetGameData().MainCharacter;
                    for (int i = 0; i < _allies.Length; i++)
                    {
                        arr[0][i + 1] = RPGObjectsAsset.Instance.Npcs[_allies[i]].GetHuman(-1);
                    }

                    arr[1] = new HumanCharacter[_enemiesCmd.Length];
                    for (int i = 0; i < _enemiesCmd.Length; i++)
                        arr[1][i] = RPGObjectsAsset.Instance.Npcs[_enemiesCmd[i]].GetHuman(2);

                    var cmdMatch = new BattleSPCommandMatch(_arenaNum, new BattleResultHandler(0, _goldReward, 1, 1, restarted), arr);
                    StaticBattleGenerator.Start(cmdMatch);
                }
            }
        }

    }
}
