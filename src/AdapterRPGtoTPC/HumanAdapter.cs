using System;
using System.Collections.Generic;
using System.Linq;
using DZ_RPG_Engine;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;

namespace AdapterRPGtoTPC
{
    /// <summary>
    /// Joins a Human to its RPG character: hits take health by the RPG rules, at 0 the human goes
    /// down and drops its weapons, and OnKillingHum(killer, killed) fires.
    /// </summary>
    public class HumanAdapter : MonoBehaviour
    {
        private const float _enduranceRegeneration = 1.5f;

        /// <summary>
        /// Killer and killed; with no one to blame, the killed one is also the killer.
        /// </summary>
        public static Action<HumanCharacter, HumanCharacter> OnKillingHum;

        public HumanCharacter HumanRPGObject;

        /// <summary>
        /// Seconds in which damage is ignored.
        /// </summary>
        public float UndeadDelay;

        private Human _human;

        private void Awake()
        {
            _human = GetComponent<Human>();
            _human.OnHit += ApplyDamage;
        }

        private void Update()
        {
            UndeadDelay = Mathf.Max(0, UndeadDelay - Time.deltaTime);
            if (HumanRPGObject.CurrentHealth > 0)
            {
                HumanRPGObject.CurrentEndurence = Mathf.Min(HumanRPGObject.MaxEndurence, HumanRPGObject.CurrentEndurence + _enduranceRegeneration * Time.deltaTime);
            }
        }

        /// <summary>
        /// The hit's power less the strongest armour worn, never below 0.
        /// </summary>
        public static float Damage(float power, HumanCharacter target)
        {
            float armor = target.ClosedOnHuman.AllCarringObjects.Select(c => c.CarredRPGGameObject).OfType<ClothArmor>()
                .Select(c => c.ArmorPower).DefaultIfEmpty(0).Max();
            return Mathf.Max(0, power - armor);
        }

        private void ApplyDamage(DamageInteraction damage)
        {
            if (UndeadDelay > 0 || HumanRPGObject.CurrentHealth <= 0)
            {
                return;
            }

            HumanRPGObject.CurrentHealth -= Damage(damage.Parameters.Power, HumanRPGObject);
            if (HumanRPGObject.CurrentHealth > 0)
            {
                return;
            }

            HumanRPGObject.CurrentHealth = 0;
            _human.GoDown();
            var killer = damage.Source != null ? damage.Source.Character : HumanRPGObject;
            if (OnKillingHum != null) OnKillingHum(killer, HumanRPGObject);
        }
    }

    public static class RPGGOTransformsManager
    {
        private static readonly Dictionary<RPGGameObject, Transform> _transforms = new Dictionary<RPGGameObject, Transform>();

        public static void Register(RPGGameObject rpg, Transform transform)
        {
            foreach (var dead in _transforms.Where(p => p.Value == null).Select(p => p.Key).ToList()) _transforms.Remove(dead);
            _transforms[rpg] = transform;
        }

        /// <summary>
        /// Null when it was not spawned or is destroyed.
        /// </summary>
        public static Transform GetTransform(RPGGameObject rpg)
        {
            Transform t;
            return rpg != null && _transforms.TryGetValue(rpg, out t) && t != null ? t : null;
        }

        public static RPGGameObject GetRPGGO(Transform transform)
        {
            return transform == null ? null : _transforms.FirstOrDefault(p => p.Value == transform).Key;
        }

        public static RPGGameObject[] GetAllRPG()
        {
            return _transforms.Where(p => p.Value != null).Select(p => p.Key).ToArray();
        }
    }

    /// <summary>
    /// Builds a character in the scene, without art: a root, under it the character with its
    /// controls (the player's or the AI's), the head bone, and a weapon object per carried weapon.
    /// </summary>
    public static class SpawnerRPGObjects
    {
        public static Human Spawn(HumanCharacter character)
        {
            var root = new GameObject(character.ControlledByPlayer ? "Player" : "Fighter");
            root.transform.position = character.Position;
            root.transform.rotation = Quaternion.Dot(character.Orientation, character.Orientation) < 0.5f ? Quaternion.identity : character.Orientation;

            var body = new GameObject("Character");
            body.SetActive(false);
            body.transform.SetParent(root.transform, false);
            body.AddComponent<Animator>();
            body.AddComponent<CapsuleCollider>();
            var head = new GameObject("mixamorig:Head");
            head.transform.SetParent(body.transform, false);
            head.AddComponent<Rigidbody>();
            head.AddComponent<Collider>();

            var human = body.AddComponent<Human>();
            body.AddComponent<HumanAdapter>().HumanRPGObject = character;
            if (character.ControlledByPlayer)
            {
                body.AddComponent<TPCController>();
                TPCStaticActionListner.TPCHuman = human;
            }
            else
            {
                body.AddComponent<AICharacterAdapter>();
            }

            foreach (var weapon in character.ClosedOnHuman.AllCarringObjects.Select(c => c.CarredRPGGameObject).OfType<Weapon>())
            {
                var meleeWeapon = new GameObject("Weapon " + weapon.Weapon_Type + " " + weapon.Appearance).AddComponent<MeleeWeapon>();
                meleeWeapon.Weapon = weapon;
                human.Hold(meleeWeapon);
            }

            RPGGOTransformsManager.Register(character, body.transform);
            body.SetActive(true);
            return human;
        }
    }
}
