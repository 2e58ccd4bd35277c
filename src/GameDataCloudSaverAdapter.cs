/*
 * Moves game progress between GameData and cloud storage. GetDataToSave and GetStatisticsToSave
 * flatten gold, progress, character stats, worn and bought items, tutorial state, completed
 * purchases and dated rewards into string and integer maps. OnDataLoaded and OnStatisticsLoaded
 * write the returned values back and save. Lists become comma-joined tokens built by the Serialize
 * overloads and parsed back by the Deserialize methods. Key strings on both sides must match
 * exactly, spellings included, or a field silently stops loading.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DZ_RPG_Engine;
using UnityEngine;

#endregion

public class GameDataCloudSaverAdapter : ICloudSaverAdapter
{
    /// <summary>
    /// Item lists become comma-separated tokens. A worn cloth in slot type 2 with appearance 7
    /// becomes "2c7", and a bought weapon with appearance 5 and weapon type 3 becomes "w5:3".
    /// </summary>
    public Dictionary<string, string> GetDataToSave()
    {
        GameData gameData = GameData.GetGameData();
        HumanCharacter mainCharacter = gameData.MainCharacter;
        return new Dictionary<string, string>()
               {
                       {"gold", gameData.CurrentGold.ToString()},
                       {"progress", gameData.CurrentProgress.ToString()},
                       {"maxHp", mainCharacter.MaxHealth.ToString(System.Globalization.CultureInfo.InvariantCulture)},
                       {"maxSterngth", mainCharacter.MaxSterngth.ToString(System.Globalization.CultureInfo.InvariantCulture)},
                       {"maxEndurance", mainCharacter.MaxEndurence.ToString(System.Globalization.CultureInfo.InvariantCulture)},
                       {"clothedItems", Serialize(mainCharacter.ClosedOnHuman.AllCarringObjects)},
                       {"puchasedItems", Serialize(gameData.GetPurchasedItems())},
                       {"tutorialProgress", gameData.TutorialProgress.ToString()},
                       {"afterStoryProgress", gameData.AfterStoryProgress.ToString()},
                       {"complitedNonConcumeblePurchases", Serialize(gameData.ComplitedNonConcumeblePurchases)},
                       {"rewardsByDates", Serialize(gameData.RewardsByDates)},
               };
    }

    public Dictionary<string, int> GetStatisticsToSave()
    {
        GameData gameData = GameData.GetGameData();
        return new Dictionary<string, int>
               {
                       {"BestSurvivalTime", gameData.BestSurvivalTime},
                       {"BestSurvivalKills", gameData.BestSurvivalKills},
                       {"BestSurvivalWaves", gameData.BestSurvivalWaves},
               };
    }

    public void OnDataLoaded(Dictionary<string, PlayFab.ClientModels.UserDataRecord> updatedFields)
    {
        // With no fields the method returns without touching or saving GameData. Otherwise each
        // known key overwrites its field and unknown keys are ignored.
        if (!updatedFields.Any())
        {
            return;
        }

        HumanCharacter mainCharacter = GameData.GetGameData().MainCharacter;

        foreach (var field in updatedFields)
        {
            var value = field.Value.Value;

            switch (field.Key)
            {
                case "gold":
                {
                    GameData.GetGameData().CurrentGold = int.Parse(value);
                    break;
                }
                case "progress":
                {
                    GameData.GetGameData().CurrentProgress = int.Parse(value);
                    break;
                }
                case "maxHp":
                {
                    mainCharacter.MaxHealth = int.Parse(value);
                    break;
                }
                case "maxSterngth":
                {
                    mainCharacter.MaxSterngth = int.Parse(value);
                    break;
                }
                case "maxEndurance":
                {
                    mainCharacter.MaxEndurence = int.Parse(value);
                    break;
                }
                case "puchasedItems":
                {
                    // The purchased list is cleared before refilling, so an empty stored value
                    // leaves no purchased items.
                    GameData.GetGameData().ClearPuchasedItems();
                    foreach (RPGGameObject rpg in DeserializeRPGs(value))
                    {
                        GameData.GetGameData().AddPurchasedItem(rpg);
                    }

                    break;
                }
                case "tutorialProgress":
                {
                    GameData.GetGameData().TutorialProgress = int.Parse(value);
                    break;
                }
                case "afterStoryProgress":
                {
                    GameData.GetGameData().AfterStoryProgress = int.Parse(value);
                    break;
                }
                case "complitedNonConcumeblePurchases":
                {
                    // An empty value yields null here, so the existing completed-purchase list is
                    // kept rather than cleared.
                    var serializedValue = DeserializeStrings(value);
                    if (serializedValue != null)
                    {
                        GameData.GetGameData().ComplitedNonConcumeblePurchases = DeserializeStrings(value).ToList();
                    }

                    break;
                }
                case "rewardsByDates":
                {
                    // Unlike completed purchases, an empty value clears the rewards, because
                    // DeserializeRewards returns an empty list.
                    GameData.GetGameData().RewardsByDates = DeserializeRewards(value).ToList();
                    break;
                }
            }
        }

        //clothes handling
        if (updatedFields.ContainsKey("clothedItems"))
        {
            // Worn items are handled after the loop because FindPuchasedRpgObject searches the
            // purchased list, which the puchasedItems case has just replaced.
            var serializedValue = DeserializeCarrieds(updatedFields["clothedItems"].Value);
            if (serializedValue != null)
            {
                // Breake is called on the first worn object until none remain, so the loop ends
                // only when Breake removes that object from AllCarringObjects.
                while (mainCharacter.ClosedOnHuman.AllCarringObjects.Any())
                {
                    mainCharacter.ClosedOnHuman.Breake(mainCharacter.ClosedOnHuman.AllCarringObjects.First().CarredRPGGameObject);
                }

                // DeserializeCarrieds is lazy, so the string is parsed again here. Each item is
                // matched to a purchased object, and null is passed when none matches.
                foreach (CarredObject carrieCarredObject in DeserializeCarrieds(updatedFields["clothedItems"].Value))
                {
                    mainCharacter.ClosedOnHuman.TryCarryObject(carrieCarredObject.UsedClosingType, FindPuchasedRpgObject(carrieCarredObject));
                }
            }
        }

        GameData.GetGameData().Save();
    }

    /// <summary>
    /// Each known statistic keeps the larger of the local and cloud values, so loading never lowers
    /// a local best. The data is saved even when nothing changed.
    /// </summary>
    public void OnStatisticsLoaded(Dictionary<string, int> updatedStatistics)
    {
        GameData gameData = GameData.GetGameData();

        foreach (var field in updatedStatistics)
        {
            switch (field.Key)
            {
                case "BestSurvivalTime":
                {
                    gameData.BestSurvivalTime = Mathf.Max(gameData.BestSurvivalTime, field.Value);
                    break;
                }
                case "BestSurvivalKills":
                {
                    gameData.BestSurvivalKills = Mathf.Max(gameData.BestSurvivalKills, field.Value);
                    break;
                }
                case "BestSurvivalWaves":
                {
                    gameData.BestSurvivalWaves = Mathf.Max(gameData.BestSurvivalWaves, field.Value);
                    break;
                }
            }
        }

        GameData.GetGameData().Save();
    }


    /// <summary>
    /// Returns the first purchased item with the same Appearance and item type as the worn one, or
    /// null. Loaded clothes therefore refer to instances in the purchased list, not to the ones
    /// built while parsing.
    /// </summary>
    private static RPGGameObject FindPuchasedRpgObject(CarredObject carredObject)
    {
        foreach (RPGGameObject puchasedObject in GameData.GetGameData().GetPurchasedItems())
        {
            if (puchasedObject.Appearance == carredObject.CarredRPGGameObject.Appearance && puchasedObject.ConvertToItemType() == carredObject.CarredRPGGameObject.ConvertToItemType())
            {
                return puchasedObject;
            }
        }

        return null;
    }

    #region Serialization

    private string Serialize(IEnumerable<CarredObject> carredObjects)
    {
        // Each token is the slot type's integer followed directly by the item token; for example,
        // slot 1 with weapon w4:0 gives "1w4:0".
        return string.Join(",", carredObjects.Select(o => (int)o.UsedClosingType + Serialize(o.CarredRPGGameObject)).ToArray());
    }

    private string Serialize(IEnumerable<RPGGameObject> rpgGameObjects)
    {
        return string.Join(",", rpgGameObjects.Select(o => Serialize(o)).ToArray());
    }

    private string Serialize(IEnumerable<string> strings)
    {
        return string.Join(",", strings.ToArray());
    }

    private string Serialize(IEnumerable<GameData.GoldRewardByDate> rewards)
    {
        return string.Join(",", rewards.Select(r => Serialize(r)).ToArray());
    }

    /// <summary>
    /// Weapons become w&lt;appearance&gt;:&lt;weapon type&gt; and cloth armour becomes
    /// c&lt;appearance&gt;. Any other object becomes an empty string.
    /// </summary>
    private string Serialize(RPGGameObject rpgGameObject)
    {
        var weapon = rpgGameObject as Weapon;
        if (weapon != null)
        {
            return string.Format("w{0}:{1}", weapon.Appearance, (int)weapon.Weapon_Type);
        }

        var cloth = rpgGameObject as ClothArmor;
        if (cloth != null)
        {
            return string.Format("c{0}", cloth.Appearance);
        }

        return string.Empty;
    }

    private string Serialize(GameData.GoldRewardByDate reward)
    {
        // Each reward becomes gold|date|ID. The date is written with the invariant culture so
        // DeserializeReward can parse it on any device.
        return string.Format("{0}|{1}|{2}", reward.Gold, reward.Date.ToString(System.Globalization.CultureInfo.InvariantCulture), reward.ID);
    }

    #endregion

    #region Deserialization

    /// <summary>
    /// Returns null for empty input, which OnDataLoaded uses to leave worn items unchanged.
    /// </summary>
    private IEnumerable<CarredObject> DeserializeCarrieds(string serialized)
    {
        if (string.IsNullOrEmpty(serialized))
        {
            return null;
        }

        return serialized.Split(',').Select(DeserializeCarried);
    }

    private CarredObject DeserializeCarried(string serialized)
    {
        // The slot type prefix ends at the first 'w', or at the first 'c' if there is none. For
        // "2c7", sepIndex is 1, the type is 2 and "c7" goes to DeserializeRPG.
        int sepIndex = serialized.IndexOf("w", StringComparison.Ordinal);
        if (sepIndex < 0)
        {
            sepIndex = serialized.IndexOf("c", StringComparison.Ordinal);
        }

        var type = (CarringType)int.Parse(serialized.Substring(0, sepIndex));
        return new CarredObject(type, DeserializeRPG(serialized.Substring(sepIndex)));
    }

    private IEnumerable<RPGGameObject> DeserializeRPGs(string serialized)
    {
        // Empty input gives an empty list rather than null, so the purchased items end up cleared.
        if (string.IsNullOrEmpty(serialized))
        {
            return new List<RPGGameObject>();
        }

        return serialized.Split(',').Select(DeserializeRPG);
    }

    private IEnumerable<string> DeserializeStrings(string serialized)
    {
        if (string.IsNullOrEmpty(serialized))
        {
            return null;
        }

        return serialized.Split(',');
    }

    private IEnumerable<GameData.GoldRewardByDate> DeserializeRewards(string serialized)
    {
        if (string.IsNullOrEmpty(serialized))
        {
            return new List<GameData.GoldRewardByDate>();
        }

        return serialized.Split(',').Select(DeserializeReward);
    }

    /// <summary>
    /// Only a leading 'w' marks a weapon; anything else is read as cloth from the digits after the
    /// first character. "w5:3" asks RPGObjectsAsset for weapon appearance 5 of type 3.
    /// </summary>
    private DZ_RPG_Engine.RPGGameObject DeserializeRPG(string serialized)
    {
        if (serialized[0] == 'w')
        {
            string[] getMarks = serialized.Substring(1).Split(':');

            int appearance = int.Parse(getMarks[0]);
            var wepType = (WeaponType)int.Parse(getMarks[1]);
            return RPGObjectsAsset.Instance.GetWeapon(appearance, wepType);
        }

        int clothAppearance = int.Parse(serialized.Substring(1));
        return RPGObjectsAsset.Instance.GetCloth(clothAppearance);
    }


    private GameData.GoldRewardByDate DeserializeReward(string serialized)
    {
        // Splits a gold|date|ID token at each '|' and parses the date with the invariant culture,
        // matching Serialize.
        string[] getMarks = serialized.Split('|');

        var culture = System.Globalization.CultureInfo.InvariantCulture;
        return new GameData.GoldRewardByDate(int.Parse(getMarks[0]), DateTime.Parse(getMarks[1], culture), getMarks[2]);
    }

    #endregion
}
