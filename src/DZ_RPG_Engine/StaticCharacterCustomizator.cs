/*
 * LoadCharOnScene spawns the saved main character at the given pose with full health and keeps the
 * Human. ClothObject changes that character's equipment, then destroys the shown hierarchy from
 * its root and spawns it again at the same pose, so the preview shows the new gear.
 */
using System.Linq;
using AdapterRPGtoTPC;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;

namespace DZ_RPG_Engine
{
    /// <summary>
    /// Shows the saved main character in a scene (the menu's preview) and dresses it.
    /// </summary>
    public static class StaticCharacterCustomizator
    {
        private static Human _shown;

        public static void LoadCharOnScene(Vector3 position, Quaternion rotation)
        {
            var character = GameData.GetGameData().MainCharacter;
            character.Position = position;
            character.Orientation = rotation;
            character.CurrentHealth = character.MaxHealth;
            _shown = SpawnerRPGObjects.Spawn(character);
        }

        /// <summary>
        /// Puts the item on the shown character, in its slot, replacing what was there.
        /// </summary>
        public static void ClothObject(RPGGameObject item)
        {
            var weapon = item as Weapon;
            // Anything that is not a Weapon goes to Clothes; two-handed weapons take the two-hand
            // slot, shields the left hand, and other weapons the right.
            var slot = weapon == null ? CarringType.Clothes
                : weapon.Weapon_Type == WeaponType.TwoHanded ? CarringType.TwoHandWeapon
                : weapon.Weapon_Type == WeaponType.Shield ? CarringType.LeftWeapon : CarringType.RightWeapon;
            var closed = GameData.GetGameData().MainCharacter.ClosedOnHuman;
            // Every carried item that would block the slot is removed first; a two-hand weapon
            // takes off both hand weapons, and a right-hand weapon takes off a two-hand one.
            foreach (var carred in closed.AllCarringObjects.Where(c => ClosedOnHuman.Excludes(c.UsedClosingType, slot)))
            {
                closed.Breake(carred.CarredRPGGameObject);
            }
            // After the clearing above this normally succeeds; a null item only removes what was
            // in the slot.
            closed.TryCarryObject(slot, item);

            if (_shown != null)
            {
                // The pose is read from the shown Human before its hierarchy is destroyed and then
                // reused for the new spawn.
                var shown = _shown.ObjTransform;
                Object.Destroy(shown.root.gameObject);
                LoadCharOnScene(shown.position, shown.rotation);
            }
        }
    }
}
