/*
 * A HumanCharacter holds RPG stats and owns one ClosedOnHuman, which lists carried items with
 * their slots. TryCarryObject checks the wanted slot against every carried slot through Excludes
 * before adding and sets the item's CarredBy. Breake removes the item and clears that
 * back-reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DZ_RPG_Engine
{
    [Serializable]
    public class HumanCharacter : RPGGameObject
    {
        public float MaxHealth;
        public float CurrentHealth;
        public float MaxSterngth = 10;
        public float MaxEndurence = 10;
        public float CurrentEndurence = 10;
        public int FractionMask;
        public bool ControlledByPlayer;

        /// <summary>
        /// The AI's abilities: block 1, dodge 2, power attack 4, kick 8.
        /// </summary>
        public int AILevelMask;

        /// <summary>
        /// Created once in the constructor with a back-reference to this character, which
        /// TryCarryObject writes into each item's CarredBy.
        /// </summary>
        public readonly ClosedOnHuman ClosedOnHuman;

        public HumanCharacter(Vector3 position, Quaternion orientation, float maxHealth, float mass)
            : this(position, orientation, 0, maxHealth, mass)
        {
        }

        public HumanCharacter(Vector3 position, Quaternion orientation, int appearance, float maxHealth, float mass)
            : base(position, orientation, appearance, mass)
        {
            MaxHealth = maxHealth;
            // A new character starts at full health.
            CurrentHealth = maxHealth;
            ClosedOnHuman = new ClosedOnHuman(this);
        }
    }

    /// <summary>
    /// One carried item and the slot it is carried in.
    /// </summary>
    [Serializable]
    public class CarredObject
    {
        public readonly CarringType UsedClosingType;
        public readonly RPGGameObject CarredRPGGameObject;

        public CarredObject(CarringType usedClosingType, RPGGameObject carredRPGGameObject)
        {
            UsedClosingType = usedClosingType;
            CarredRPGGameObject = carredRPGGameObject;
        }
    }

    /// <summary>
    /// What a human carries: one item a slot, and a two-hand weapon takes both hands.
    /// </summary>
    [Serializable]
    public class ClosedOnHuman
    {
        private readonly HumanCharacter _owner;
        private readonly List<CarredObject> _carried = new List<CarredObject>();

        public ClosedOnHuman(HumanCharacter owner)
        {
            _owner = owner;
        }

        public IEnumerable<CarredObject> AllCarringObjects
        {
            // A copy is returned, so callers can Breake items while looping over it.
            get { return _carried.ToArray(); }
        }

        public bool TryCarryObject(CarringType type, RPGGameObject rpgObject)
        {
            // A conflict is refused, not resolved: carrying a RightWeapon, a TwoHandWeapon request
            // returns false and nothing changes.
            if (rpgObject == null || _carried.Any(c => Excludes(c.UsedClosingType, type)))
            {
                return false;
            }

            _carried.Add(new CarredObject(type, rpgObject));
            rpgObject.CarredBy = _owner;
            return true;
        }

        public void Breake(RPGGameObject rpgObject)
        {
            // Every entry holding this object is removed; CarredBy is cleared only if at least one
            // was found.
            if (_carried.RemoveAll(c => c.CarredRPGGameObject == rpgObject) > 0)
            {
                rpgObject.CarredBy = null;
            }
        }

        /// <summary>
        /// Whether an item in the first slot keeps one out of the second.
        /// </summary>
        public static bool Excludes(CarringType taken, CarringType wanted)
        {
            // Any slot blocks itself, so at most one item of clothes and one weapon per hand.
            if (taken == wanted)
            {
                return true;
            }

            bool handTaken = taken == CarringType.RightWeapon || taken == CarringType.LeftWeapon;
            bool handWanted = wanted == CarringType.RightWeapon || wanted == CarringType.LeftWeapon;
            // Left and right weapons can be held together, and Clothes conflicts only with
            // Clothes.
            return (taken == CarringType.TwoHandWeapon && handWanted) || (wanted == CarringType.TwoHandWeapon && handTaken);
        }
    }
}
