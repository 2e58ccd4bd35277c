using System;
using UnityEngine;

namespace DZ_RPG_Engine
{
    public enum CarringType
    {
        Clothes,
        RightWeapon,
        LeftWeapon,
        TwoHandWeapon
    }

    public enum WeaponType
    {
        CloseCombat,
        TwoHanded,
        Shield
    }

    /// <summary>
    /// Anything of the RPG world: its pose, its look and, while someone carries it, the carrier.
    /// </summary>
    [Serializable]
    public class RPGGameObject
    {
        public Vector3 Position;
        public Quaternion Orientation;
        public int Appearance;
        public float Mass;

        /// <summary>
        /// Not saved: GameData restores it after loading.
        /// </summary>
        [NonSerialized]
        public HumanCharacter CarredBy;

        public RPGGameObject(Vector3 position, Quaternion orientation, int appearance, float mass)
        {
            Position = position;
            Orientation = orientation;
            Appearance = appearance;
            Mass = mass;
        }

        /// <summary>
        /// Equal for items of one kind: each weapon type is a kind, and cloth is another.
        /// </summary>
        public virtual int ConvertToItemType()
        {
            return -1;
        }

        public RPGGameObject Copy()
        {
            var copy = (RPGGameObject)MemberwiseClone();
            copy.CarredBy = null;
            return copy;
        }
    }

    [Serializable]
    public class Weapon : RPGGameObject
    {
        public WeaponType Weapon_Type;
        public float Length;

        public Weapon(Vector3 position, Quaternion orientation, WeaponType weaponType, float length, int appearance, float mass)
            : base(position, orientation, appearance, mass)
        {
            Weapon_Type = weaponType;
            Length = length;
        }

        public override int ConvertToItemType()
        {
            return (int)Weapon_Type;
        }
    }

    [Serializable]
    public class ClothArmor : RPGGameObject
    {
        public float ArmorPower;

        public ClothArmor(Vector3 position, Quaternion orientation, float armorPower, int appearance, float mass)
            : base(position, orientation, appearance, mass)
        {
            ArmorPower = armorPower;
        }

        public override int ConvertToItemType()
        {
            return 100;
        }
    }

    public static class MathFunctions
    {
        /// <summary>
        /// A hit's power is this times AttackPowerMultiplier; a longer and heavier weapon hits harder.
        /// </summary>
        public static float WeaponAttackPower(float length, float mass)
        {
            return length * mass;
        }

        /// <summary>
        /// Strength 10 is the base of 1.
        /// </summary>
        public static float AttackPowerMultiplier(float strength)
        {
            return strength / 10f;
        }
    }
}
