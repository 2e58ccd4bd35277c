/*
 * Builds one AI-controlled human from inspector fields and spawns it at this object's position and
 * rotation. It sets stats, faction, optional armor and weapons, and an AI skill mask. Equipment
 * fields use -1 for none. A two-handed weapon, when set, replaces both the one-handed weapon and
 * the shield.
 */
using UnityEngine;
using TPC_Controller.DZInteractiveObject;
using DZ_RPG_Engine;
using AdapterRPGtoTPC;
using TPC_Controller;

public class BotConfigurator : MonoBehaviour {
	public float MaxStrength=10;
	public float MaxHealth=10;
	public float MaxEndurance=10;

	public int Fraction;

	public int Armor=-1;
	public int Shield=-1;
	public int OneHand=-1;
	public int TwoHand=-1;

	public bool CanBlock=false;
	public bool CanPowerAttack=false;
	public bool CanDoudge=false;
	public bool CanKick=false;

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void SpawnBot(){
		Spawn ();
	}

	public Transform Spawn(){
		HumanCharacter hum = new HumanCharacter (transform.position, transform.rotation, MaxHealth, 80);
		hum.MaxSterngth = MaxStrength;
		hum.MaxEndurence = MaxEndurance;

		hum.FractionMask = Fraction;
		if (Armor >= 0) {
			int index = Armor;
			// Faction 2 is moved into the upper half of the cloth list. For example, with 10
			// clothes index 3 becomes 8, while an index already in the upper half is kept.
			if (Fraction == 2) {
				if (index < RPGObjectsAsset.Instance.Clothes.Length / 2) {
					index += RPGObjectsAsset.Instance.Clothes.Length / 2;
				}
			} 
			hum.ClosedOnHuman.TryCarryObject (CarringType.Clothes, RPGObjectsAsset.Instance.GetCloth(index));
		}
		if (TwoHand < 0) {
			if (OneHand >= 0) {
				hum.ClosedOnHuman.TryCarryObject (CarringType.RightWeapon, RPGObjectsAsset.Instance.GetWeapon(OneHand,WeaponType.CloseCombat));
			}
			if (Shield >= 0) {
				int index = Shield;
				if (Fraction == 2) {
					// Same upper-half shift as armor, applied to the shield list for faction 2.
					if (index < RPGObjectsAsset.Instance.GetWeaponsCount(WeaponType.Shield) / 2) {
						index += RPGObjectsAsset.Instance.GetWeaponsCount(WeaponType.Shield)/ 2;
					}
				} 
				hum.ClosedOnHuman.TryCarryObject (CarringType.LeftWeapon, RPGObjectsAsset.Instance.GetWeapon(index,WeaponType.Shield));
			}
		}
		else {
			hum.ClosedOnHuman.TryCarryObject (CarringType.TwoHandWeapon, RPGObjectsAsset.Instance.GetWeapon(TwoHand,WeaponType.TwoHanded));
		}
		InteractiveObject inter=AdapterRPGtoTPC.SpawnerRPGObjects.Spawn (hum);
		// The mask is a sum of flags: block 1, dodge 2, power attack 4, kick 8. For example, block
		// with kick gives 9. It is written after the character is spawned.
		hum.AILevelMask = 0;
		if (CanBlock) {
			hum.AILevelMask += 1;
		}
		if (CanKick) {
			hum.AILevelMask += 8;
		}
		if (CanPowerAttack) {
			hum.AILevelMask += 4;
		}
		if (CanDoudge) {
			hum.AILevelMask += 2;
		}
		return inter.ObjTransform;
	}
}
