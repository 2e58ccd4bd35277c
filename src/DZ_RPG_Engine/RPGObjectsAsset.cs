/*
 * A lazily loaded singleton holds the weapon and cloth catalogues and the NPC list. Items are
 * found by Appearance within their kind and handed out as copies, so equipping or changing one
 * does not touch the catalogue entry. Npc.GetHuman builds a HumanCharacter from an NPC's stats and
 * equips it through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DZ_RPG_Engine
{
    /// <summary>
    /// The item catalogue and the NPCs, from Resources "RPGObjectsAsset". Every item handed out is a
    /// new copy.
    /// </summary>
    public class RPGObjectsAsset : ScriptableObject
    {
        /// <summary>
        /// A fighter of the tournament: its stats and, by catalogue index (-1 for none), its items.
        /// </summary>
        [Serializable]
        public class Npc
        {
            public int Appearance;
            public float MaxHealth = 10;
            public float MaxStrength = 10;
            public float MaxEndurance = 10;
            public int AILevelMask;
            public int Cloth = -1;
            public int OneHand = -1;
            public int Shield = -1;
            public int TwoHand = -1;

            public HumanCharacter GetHuman(int fraction)
            {
                // Every NPC starts at the origin with mass 80.
                var human = new HumanCharacter(Vector3.zero, Quaternion.identity, Appearance, MaxHealth, 80);
                human.MaxSterngth = MaxStrength;
                human.MaxEndurence = MaxEndurance;
                human.CurrentEndurence = MaxEndurance;
                human.AILevelMask = AILevelMask;
                human.FractionMask = fraction;
                // Each stored number is matched against an item's Appearance by GetCloth or
                // GetWeapon, and any negative value skips the slot; a number with no matching item
                // throws.
                if (Cloth >= 0) human.ClosedOnHuman.TryCarryObject(CarringType.Clothes, Instance.GetCloth(Cloth));
                // The two-hand weapon is equipped before the one-hand weapon and shield, so if all
                // are set, the later calls are refused by Excludes and their false results are
                // ignored.
                if (TwoHand >= 0) human.ClosedOnHuman.TryCarryObject(CarringType.TwoHandWeapon, Instance.GetWeapon(TwoHand, WeaponType.TwoHanded));
                if (OneHand >= 0) human.ClosedOnHuman.TryCarryObject(CarringType.RightWeapon, Instance.GetWeapon(OneHand, WeaponType.CloseCombat));
                if (Shield >= 0) human.ClosedOnHuman.TryCarryObject(CarringType.LeftWeapon, Instance.GetWeapon(Shield, WeaponType.Shield));
                return human;
            }
        }

        [SerializeField] private Weapon[] _weapons = new Weapon[0];
        public ClothArmor[] Clothes = new ClothArmor[0];
        public Npc[] Npcs = new Npc[0];

        private static RPGObjectsAsset _instance;

        public static RPGObjectsAsset Instance
        {
            get
            {
                if (_instance == null)
                {
                    // With no asset named RPGObjectsAsset in Resources, an empty instance is
                    // created, and later lookups by appearance throw.
                    _instance = Resources.Load<RPGObjectsAsset>("RPGObjectsAsset") ?? CreateInstance<RPGObjectsAsset>();
                }
                return _instance;
            }
        }

        private IEnumerable<Weapon> WeaponsOf(WeaponType type)
        {
            // The filter is deferred and reruns over _weapons on each use.
            return _weapons.Where(w => w.Weapon_Type == type);
        }

        /// <summary>
        /// Throws when there is no such weapon.
        /// </summary>
        public Weapon GetWeapon(int appearance, WeaponType type)
        {
            // If several weapons share an appearance, the first in array order wins.
            var weapon = WeaponsOf(type).FirstOrDefault(w => w.Appearance == appearance);
            if (weapon == null)
            {
                throw new ArgumentOutOfRangeException("appearance", "No " + type + " weapon " + appearance);
            }
            // Copy clears CarredBy, so the returned weapon belongs to no one.
            return (Weapon)weapon.Copy();
        }

        /// <summary>
        /// Throws when there is no such cloth.
        /// </summary>
        public ClothArmor GetCloth(int appearance)
        {
            var cloth = Clothes.FirstOrDefault(c => c.Appearance == appearance);
            if (cloth == null)
            {
                throw new ArgumentOutOfRangeException("appearance", "No cloth " + appearance);
            }
            return (ClothArmor)cloth.Copy();
        }

        public int GetWeaponsCount(WeaponType type)
        {
            return WeaponsOf(type).Count();
        }

        public ClothArmor GetBestCloth()
        {
            // First throws when the catalogue is empty; ties keep their array order.
            return (ClothArmor)Clothes.OrderByDescending(c => c.ArmorPower).First().Copy();
        }

        public Weapon GetBestWeapon(WeaponType type)
        {
            // Ranked by length times mass: a 1.2 by 3 weapon (3.6) beats a 2 by 1.5 one (3.0).
            return (Weapon)WeaponsOf(type).OrderByDescending(w => MathFunctions.WeaponAttackPower(w.Length, w.Mass)).First().Copy();
        }

        public RPGGameObject[] GetAll()
        {
            // Weapons come first, then clothes, each as a fresh copy.
            return _weapons.Cast<RPGGameObject>().Concat(Clothes).Select(o => o.Copy()).ToArray();
        }
    }
}
