/*
 * Decides after a battle whether to open the help window that suggests a better weapon. On enable
 * it treats the last battle's start parameters as a team match and ignores anything else. It then
 * compares the player's melee attack power with the strongest armor worn by anyone on another
 * team. When that armor is at least as strong, Show opens the window, but only for tournament
 * battle indices 11 and 12, and sends analytics events.
 */
using UnityEngine;
using DZ_RPG_Engine;
using TPC_Controller;

namespace BattleGenerator
{
    public class OnFailNeedWeapon : MonoBehaviour
    {
        [SerializeField]
        private GameObject _needWeaponWindow;

        /// <summary>
        /// Static, so the count and the battle it belongs to carry over between instances and scene
        /// loads.
        /// </summary>
        private static int _failsCount = 0;
        private static int _currentBattle;

        private void OnEnable()
        {
            BattleSPCommandMatch comandMatch = StaticBattleGenerator.LastResult.StartParams as BattleSPCommandMatch;
            CheckComandMatch(comandMatch);
        }

        private void CheckComandMatch(BattleSPCommandMatch commandMatch)
        {
            if (commandMatch == null)
            {
                return;
            }

            // powerPlayer starts at 1, so a player with no qualifying weapon still needs enemy
            // armor of at least 1 to trigger the window; powerEnemy starts at 0 and only grows.
            float powerPlayer = 1;
            float powerEnemy = 0;

            // Records the index of the team holding the player-controlled warrior; it stays 0 when
            // none is found.
            int plIndex = 0;
            for (int i = 0; i < commandMatch.Wariors.Length; i++)
            {
                HumanCharacter[] team = commandMatch.Wariors[i];
                foreach (HumanCharacter war in team)
                {
                    if (war.ControlledByPlayer)
                    {
                        plIndex = i;
                        foreach (CarredObject co in war.ClosedOnHuman.AllCarringObjects)
                        {
                            Weapon w = co.CarredRPGGameObject as Weapon;
                            if (w != null)
                            {
                                if (w.Weapon_Type == WeaponType.CloseCombat || w.Weapon_Type == WeaponType.TwoHanded)
                                {
                                    // Only close-combat and two-handed weapons count; the last one
                                    // found wins.
                                    powerPlayer = MathFunctions.WeaponAttackPower(w.Length, w.Mass) * MathFunctions.AttackPowerMultiplier(war.MaxSterngth);
                                }
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < commandMatch.Wariors.Length; i++)
            {
                HumanCharacter[] team = commandMatch.Wariors[i];
                foreach (HumanCharacter war in team)
                {
                    // The player's own team is skipped, so allies' armor never counts.
                    if (plIndex == i)
                    {
                        continue;
                    }

                    foreach (CarredObject co in war.ClosedOnHuman.AllCarringObjects)
                    {
                        ClothArmor ca = co.CarredRPGGameObject as ClothArmor;
                        if (ca != null)
                        {
                            powerEnemy= Mathf.Max(powerEnemy, ca.ArmorPower);
                        }
                    }
                }
            }

            // Example: a player weapon power of 8 against an enemy armor of 10 gives 10 >= 8, so
            // Show runs.
            if (powerEnemy >= powerPlayer)
            {
                Show();
            }
        }

        private void Show()
        {
            if (TournamentAdapterStatic.GetCurrentBattleIndex() != 11
               && TournamentAdapterStatic.GetCurrentBattleIndex() != 12)
            {
                return;
            }

            MediatorUnityAnalytics.SendEvent("Start_5th_battle_with_Gladius", AnalyticEventOnBtnUp.dictionryForAnalityc);

            // A repeat on the same battle increments the counter; a different battle resets it to
            // 1 and remembers the new index.
            if (_currentBattle == TournamentAdapterStatic.GetCurrentBattleIndex())
            {
                _failsCount++;
            }
            else
            {
                _failsCount = 1;
                _currentBattle = TournamentAdapterStatic.GetCurrentBattleIndex();
            }

            if (_failsCount > 0)
            {
                MediatorUnityAnalytics.SendEvent("Show_help_window_with_Mace", AnalyticEventOnBtnUp.dictionryForAnalityc);
                _needWeaponWindow.SetActive(true);
                _failsCount = 0;
            }
        }

        private void Update()
        {
        }
    }
}
