/*
 * Builds survival bot settings from the wave and phase. Equipment indexes come from a fixed table
 * for three waves that repeats with a boost every three waves, stats grow by one per wave up to
 * 30, and abilities unlock as the overall phase count grows. The one-hand and two-hand weapon
 * indexes are then mapped from table order to asset order through ItemIdConverter.
 * SurvivalSpawnSystem calls Create for every enemy it spawns and turns the result into a
 * character.
 */
using AdapterRPGtoTPC;
using DZ_RPG_Engine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Equipment slots hold item indexes where -1 means the slot is empty; a two-hand index of 0 or
/// more makes the spawner skip the one-hand weapon and the shield.
/// </summary>
public class SurvivalBotConfiguration
{
    // количество пунктов во всех скиллах
    public float MaxStrength = 10;
    public float MaxHealth = 10;
    public float MaxEndurance = 10;

    // фракция и экипировка. -1 - предмета нет
    public int Fraction = 1;

    public int Armor = -1;
    public int Shield = -1;
    public int OneHand = 0;
    public int TwoHand = -1;

    // способности
    public bool CanBlock;
    public bool CanPowerAttack;
    public bool CanDoudge;
    public bool CanKick;
}

/// <summary>
/// Генератор ботов с заданными характеристиками.
/// </summary>
public class SurvivalBotConfigurationFabric
{
    /// <summary>
    /// Создает конфигурацию бота для спавна.
    /// </summary>
    /// <param name="currentWave"></param>
    /// <param name="currentPhase"></param>
    /// <returns></returns>
    public static SurvivalBotConfiguration Create(int currentWave, int currentPhase)
    {
        var conf = new SurvivalBotConfiguration();

        var wave = currentWave;
        // waveIncrementer counts finished three-wave cycles: waves 0–2 give 0, 3–5 give 1, 6–8
        // give 2. Wave 4, phase 1 takes table row 1 (OneHand 1), adds 1 to get 2, and
        // ConvertItemsId maps 2 to asset index 7.
        var waveIncrementer = wave / 3;
        var waveCount = 3;

        // progression numbers every phase in order across waves; wave 2, phase 2 gives 2 + 2 × 3 =
        // 8.
        var progression = currentPhase + (wave * waveCount);

        // From wave 3 on, the equipment table is reused: wave 4 uses the row for wave 1.
        if (currentWave > waveCount - 1)
        {
            // после первых волн циклически повторяется один и тот же набор волн
            wave = currentWave % waveCount;
        }

        // распределяем экипировку
        switch (wave)
        {
            case 0:
                switch (currentPhase)
                {
                    case 0:
                        conf.Armor = -1;
                        conf.Shield = -1;
                        conf.OneHand = 0;
                        conf.TwoHand = -1;
                        break;
                    case 1:
                        conf.Armor = -1;
                        conf.Shield = 0;
                        conf.OneHand = 0;
                        conf.TwoHand = -1;
                        break;
                    case 2:
                        conf.Armor = -1;
                        conf.Shield = 0;
                        conf.OneHand = 1;
                        conf.TwoHand = -1;
                        break;
                }
                break;
            case 1:
                switch (currentPhase)
                {
                    case 0:
                        conf.Armor = -1;
                        conf.Shield = 0;
                        conf.OneHand = 0;
                        conf.TwoHand = -1;
                        break;
                    case 1:
                        conf.Armor = -1;
                        conf.Shield = 0;
                        conf.OneHand = 1;
                        conf.TwoHand = -1;
                        break;
                    case 2:
                        conf.Armor = 0;
                        conf.Shield = 0;
                        conf.OneHand = 1;
                        conf.TwoHand = 0;
                        break;
                }
                break;
            case 2:
                switch (currentPhase)
                {
                    case 0:
                        conf.Armor = -1;
                        conf.Shield = 0;
                        conf.OneHand = 1;
                        conf.TwoHand = -1;
                        break;
                    case 1:
                        conf.Armor = 0;
                        conf.Shield = 0;
                        conf.OneHand = 1;
                        conf.TwoHand = 0;
                        break;
                    case 2:
                        conf.Armor = 0;
                        conf.Shield = 1;
                        conf.OneHand = 1;
                        conf.TwoHand = 0;
                        break;
                }
                break;
        }

        // каждые три волны экипировка улучшается
        conf.Armor += waveIncrementer;
        conf.Shield += waveIncrementer;
        conf.OneHand += waveIncrementer;
        conf.TwoHand += waveIncrementer;

        // распределяем характеристики
        conf.MaxStrength = UnityEngine.Random.Range(9,11) + currentWave;
        // The int overload of Random.Range excludes 11, so each stat starts at 9 or 10 plus the
        // wave; from wave 21 on, every roll is clamped to 30.
        conf.MaxStrength = Mathf.Clamp(conf.MaxStrength, 0, 30);

        conf.MaxHealth = UnityEngine.Random.Range(9, 11) + currentWave;
        conf.MaxHealth = Mathf.Clamp(conf.MaxHealth, 0, 30);

        conf.MaxEndurance = UnityEngine.Random.Range(9, 11) + currentWave;
        conf.MaxEndurance = Mathf.Clamp(conf.MaxEndurance, 0, 30);

        // распределяем способности
        conf.CanBlock = progression >= 1;
        // Thresholds on progression: block from the second phase of wave 0, kick from its third,
        // power attack from 8 (wave 2, phase 2) and dodge from 11 (wave 3, phase 2).
        conf.CanPowerAttack = progression >= 8;
        conf.CanKick = progression >= 2;
        conf.CanDoudge = progression >= 11;

        return ConvertItemsId(conf);
    }

    /// <summary>
    /// Преобразует индексы предметов с учетом одноручки и двуручки
    /// </summary>
    /// <param name="botConfiguration"></param>
    /// <returns></returns>
    private static SurvivalBotConfiguration ConvertItemsId(SurvivalBotConfiguration botConfiguration)
    {
        // Indexes not found as keys, such as a one-hand value of 7 in later waves, pass through
        // unchanged.
        if (ItemIdConverter.OneHandWeapons.ContainsKey(botConfiguration.OneHand))
        {
            botConfiguration.OneHand = ItemIdConverter.OneHandWeapons[botConfiguration.OneHand];
        }
        if (ItemIdConverter.TwoHandWeapons.ContainsKey(botConfiguration.TwoHand))
        {
            botConfiguration.TwoHand = ItemIdConverter.TwoHandWeapons[botConfiguration.TwoHand];
        }

        return botConfiguration;
    }
}

/// <summary>
/// Keys are table positions used by the factory and values are positions in the asset lists; -1
/// maps to -1, so an empty slot stays empty.
/// </summary>
public class ItemIdConverter
{
    /// <summary>
    /// Соответствие индексов одноручного оружия индексам в ассете.
    /// </summary>
    public static Dictionary<int, int> OneHandWeapons = new Dictionary<int, int>
    {
        { -1, -1 },
        { 0, 3 },
        { 1, 4 },
        { 2, 7 },
        { 3, 0 },
        { 4, 8 },
        { 5, 2 },
        { 6, 5 },
    };

    /// <summary>
    /// Соответствие индексов двуручного оружия индексам в ассете.
    /// </summary>
    public static Dictionary<int, int> TwoHandWeapons = new Dictionary<int, int>
    {
        { -1, -1 },
        { 0, 1 },
        { 1, 2 },
        { 2, 0 },
    };

    /// <summary>
    /// Соответствие индексов щитов индексам в ассете.
    /// </summary>
    public static Dictionary<int, int> Shields = new Dictionary<int, int>();
}
