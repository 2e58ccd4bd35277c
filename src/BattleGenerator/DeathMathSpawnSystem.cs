/*
 * Runs a free-for-all scene when the current battle parameters are a BattleSPDeathMatch. On Start
 * it spawns the first warrior and sets the enemy counter to the rest. After two seconds it tries
 * once per second to spawn the next warrior, and a spawn is less likely the more warriors are
 * alive. Every spawn gets its own faction number, so all of them fight each other. Kill events
 * count frags and enemies. When the player dies, story mode shows a revive dialog and deathmatch
 * ends as a loss. The battle is won once every warrior has been spawned and one remains.
 */
using UnityEngine;
using TPC_Controller;
using System.Collections.Generic;
using DZ_RPG_Engine;
using TPC_Controller.DZInteractiveObject;
using AdapterRPGtoTPC;

namespace BattleGenerator
{
	public class DeathMathSpawnSystem:MonoBehaviour
	{
		/// <summary>
		/// Index of the next warrior in Wariors to spawn. It advances only on a successful spawn.
		/// </summary>
		private int _warriorIndex;
		private int _fractionIndex=1;
		private const float _spawnMinimumDistance=10;
		public GameObject ReviveDialogPrefab;
		/// <summary>
		/// Holds live warriors by transform. The player's entry is never removed on death, only
		/// enemies' entries are.
		/// </summary>
		private Dictionary<Transform,HumanCharacter> _spawnedWariors=new Dictionary<Transform, HumanCharacter>();
		void Start()
		{
			if (StaticBattleGenerator.CurrentBattleParams is BattleSPDeathMatch) {

				SpawnCharacterInRandomPoint ((StaticBattleGenerator.CurrentBattleParams as BattleSPDeathMatch).Wariors [0]);
				StaticBattleGenerator.CurrentFragsCount=0;
				StaticBattleGenerator.CurrentEnemiesCount=(StaticBattleGenerator.CurrentBattleParams as BattleSPDeathMatch).Wariors.Length-1;
				InvokeRepeating("TrySpawn",2,1);
				AdapterRPGtoTPC.HumanAdapter.OnKillingHum+=OnHumKilling;

			}
		}
		void OnDestroy()
		{
			AdapterRPGtoTPC.HumanAdapter.OnKillingHum-=OnHumKilling;
		}
		void ShowReviveDialog(){
			Instantiate(ReviveDialogPrefab);
		}
		private void OnHumKilling(HumanCharacter source,HumanCharacter hum){
			Transform hTransform = AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform (hum);
			if (hTransform == null) {
				return;
			}
			if (hum.ControlledByPlayer){
				if(StaticBattleGenerator.CurrentBattleParams.ResultHandler.GameProgress>0){
					Invoke("ShowReviveDialog",1);
				}
				else{
					// In deathmatch (GameProgress 0) the bet is taken from gold before finishing,
					// with gold floored at 0. A win deducts the bet in the same way.
					GameData.Unload();
					if(StaticBattleGenerator.CurrentBattleParams.ResultHandler.GameProgress==0){
						GameData.GetGameData().CurrentGold-=DeathMatchSettings.CurrentBet;
						if(GameData.GetGameData().CurrentGold<0){
							GameData.GetGameData().CurrentGold=0;
						}
					}
					StaticBattleGenerator.Finish(new BattleResult (StaticBattleGenerator.CurrentBattleParams, false, StaticBattleGenerator.CurrentFragsCount,0,0));
					GameData.GetGameData().Save();
				}
			}
			else
            {
				_spawnedWariors.Remove (hTransform);
				StaticBattleGenerator.CurrentEnemiesCount--;
			if(source.ControlledByPlayer){
				StaticBattleGenerator.CurrentFragsCount++;
			}
			// Win condition: no warriors are left to spawn and only one spawned entry remains.
			if (_spawnedWariors.Count == 1&&StaticBattleGenerator.CurrentBattleParams is BattleSPDeathMatch&&_warriorIndex>=(StaticBattleGenerator.CurrentBattleParams as BattleSPDeathMatch).Wariors.Length){
						GameData.Unload();
						if(StaticBattleGenerator.CurrentBattleParams.ResultHandler.GameProgress==0){
							GameData.GetGameData().CurrentGold-=DeathMatchSettings.CurrentBet;
							if(GameData.GetGameData().CurrentGold<0){
								GameData.GetGameData().CurrentGold=0;
							}
						}
						StaticBattleGenerator.Finish(new BattleResult (StaticBattleGenerator.CurrentBattleParams, true, StaticBattleGenerator.CurrentFragsCount,0,0));
						GameData.GetGameData().Save();
			}
            }
        }
		private void TrySpawn(){
			if(!(StaticBattleGenerator.CurrentBattleParams is BattleSPDeathMatch)){
				return;
			}
			if((StaticBattleGenerator.CurrentBattleParams as BattleSPDeathMatch).Wariors.Length<=_warriorIndex){
				return;
			}
			// Example: with 1 spawned the chance is 1, with 2 it is (2/3)^3 ≈ 0.30, and with 3 it
			// is (1/3)^3 ≈ 0.04. With 4 it is 0. From 5 it is negative, so Random.Range never
			// meets it.
			float spawnChance=1.0f-(_spawnedWariors.Count-1)/(3.0f);
			spawnChance=spawnChance*spawnChance*spawnChance;
			if(Random.Range(0.0f,1.0f)<=spawnChance){
				SpawnCharacterInRandomPoint((StaticBattleGenerator.CurrentBattleParams as BattleSPDeathMatch).Wariors[_warriorIndex]);
			}
		}
		/// <summary>
		/// Picks random child points until one is at least 10 units from every recorded warrior.
		/// After 11 rejected points it returns without spawning, and _warriorIndex stays put, so
		/// TrySpawn retries that warrior later.
		/// </summary>
		private void SpawnCharacterInRandomPoint(HumanCharacter humChar){
			Transform spawnPoint=null;
			int tries=0;
			do {
				int index = Random.Range (0, transform.childCount);
				spawnPoint=transform.GetChild(index);
				if(tries++>10){
					return;
				}
			} while(!IsAcceptableSpawnPoint(spawnPoint));
			// Each spawn takes the next faction number, starting at 1, so no two warriors spawned
			// here share a faction.
			humChar.FractionMask=_fractionIndex;
			_fractionIndex++;
			humChar.Position = spawnPoint.position;
			humChar.Orientation=spawnPoint.rotation;
			humChar.CurrentHealth=humChar.MaxHealth;
			humChar.CurrentEndurence=humChar.MaxEndurence;
			InteractiveObject inter=AdapterRPGtoTPC.SpawnerRPGObjects.Spawn (humChar);
			_spawnedWariors.Add(inter.ObjTransform,humChar);
			_warriorIndex++;
		}
		private bool IsAcceptableSpawnPoint(Transform spawnPoint){
			foreach(KeyValuePair<Transform,HumanCharacter> keyVal in _spawnedWariors){
				if(Vector3.Distance(keyVal.Key.position,spawnPoint.position)<_spawnMinimumDistance){
					return false;
				}
			}
			return true;
		}
	}
}
