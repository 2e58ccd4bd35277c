/*
 * Runs a team match scene when the current battle parameters are a BattleSPCommandMatch. On Start
 * it places each faction's warriors in that faction's spawn group and records which faction holds
 * the player. It also counts the enemies into StaticBattleGenerator and subscribes to kill events.
 * Kills update the shared frag and enemy counters, and either the player's death or the last
 * enemy's death marks the match complete. Update then waits one second and calls Finish. Finish
 * reports the result or, in story mode with a dead player, opens a revive dialog that can reopen
 * the match.
 */
using System.Collections.Generic;
using UnityEngine;
using TPC_Controller;
using DZ_RPG_Engine;
using TPC_Controller.DZInteractiveObject;
using AdapterRPGtoTPC;

namespace BattleGenerator
{
	public class CommandMathSpawnSystem:MonoBehaviour
	{

		/// <summary>
		/// Starts at 1, so faction masks are 1-based and follow the order of battle.Wariors.
		/// </summary>
		private int _fractionIndex=1;
		private const float _deleyConstFinish=1;
		private bool _isMatchComleteted;
		private Dictionary<Transform,HumanCharacter> _spawnedWariors=new Dictionary<Transform, HumanCharacter>();
		private int _playerFraction=1;
		public GameObject ReviveDialogPrefab;
		private float _delayBeforeFinish=_deleyConstFinish;
		void Start()
		{
			if (StaticBattleGenerator.CurrentBattleParams is BattleSPCommandMatch) {
				StaticBattleGenerator.CurrentFragsCount=0;
				StaticBattleGenerator.CurrentEnemiesCount=0;
				BattleSPCommandMatch battle = StaticBattleGenerator.CurrentBattleParams as BattleSPCommandMatch;
				StaticBattleGenerator.CurrentEnemiesCount=0;
				foreach (HumanCharacter[] fractWariors in battle.Wariors) {
					int fractWarrCount=0;
					// Counts this faction's warriors while it is non-negative. It becomes -1 once
					// the player is found, so the player's faction adds nothing to the enemy
					// count.
					int isEnemiesFract=0;
					foreach (HumanCharacter warior in fractWariors) {
						if(isEnemiesFract>=0){
							isEnemiesFract++;
						}
						if (warior.ControlledByPlayer) {
							isEnemiesFract=-1;
							_playerFraction = _fractionIndex;
						}
						int spawnPointIndex=0;
						// Faction N uses child N-1 as its spawn group. Extra factions reuse the
						// last group, and extra warriors in a faction reuse that group's last
						// point.
						spawnPointIndex=_fractionIndex-1;
						if(spawnPointIndex>=transform.childCount){
							spawnPointIndex=transform.childCount-1;
						}
						if(fractWarrCount>=transform.GetChild(spawnPointIndex).childCount){
							fractWarrCount=transform.GetChild(spawnPointIndex).childCount-1;
						}
						SpawnCharacterInRandomPoint (warior,transform.GetChild(spawnPointIndex).GetChild(fractWarrCount),_fractionIndex);
						fractWarrCount++;
					} 
					if(isEnemiesFract>0){
						StaticBattleGenerator.CurrentEnemiesCount+=isEnemiesFract;
					}
					_fractionIndex++;
				} 
				// The handler is removed in OnDestroy, so the static event does not keep calling a
				// destroyed component.
				AdapterRPGtoTPC.HumanAdapter.OnKillingHum+=OnHumKilling;
			}
		}
		void OnDestroy()
		{
			AdapterRPGtoTPC.HumanAdapter.OnKillingHum-=OnHumKilling;
		}
		private void OnHumKilling(HumanCharacter source,HumanCharacter hum){
			Transform hTransform=AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(hum);
			if (hTransform == null) {
				return;
			}
			_spawnedWariors.Remove (hTransform);

			// The player's death only marks the match complete, and leaves the frag and enemy
			// counters unchanged.
			if (hum.ControlledByPlayer && !_isMatchComleteted) {
				_isMatchComleteted = true;
				return;
			}
			if(source.ControlledByPlayer){
				StaticBattleGenerator.CurrentFragsCount++;
			}
			// Only deaths outside the player's faction lower the enemy count, so a teammate's
			// death does not.
			if (hum.FractionMask!=_playerFraction) {
				StaticBattleGenerator.CurrentEnemiesCount--;
			}
			if (StaticBattleGenerator.CurrentEnemiesCount <= 0){
				if(!_isMatchComleteted){
					_isMatchComleteted = true;
				}
			}
		}
		/// <summary>
		/// While the match is complete, counts down from one second and calls Finish once when the
		/// timer crosses zero. While it is open, the timer is held at its full value, so a reopened
		/// match waits the whole second again.
		/// </summary>
		void Update(){
			if(_isMatchComleteted){
			if(_delayBeforeFinish>0){
					_delayBeforeFinish-=Time.deltaTime;
					if(_delayBeforeFinish<=0){
						Finish();
					}
				}
			}else{
				_delayBeforeFinish=_deleyConstFinish;
			}
		}
		private void Finish(){
			HumanCharacter hc=AdapterRPGtoTPC.RPGGOTransformsManager.GetRPGGO(TPCStaticActionListner.TPCHuman.ObjTransform) as HumanCharacter;
			// A dead player in story mode gets a revive dialog instead of a loss. On revive the
			// match reopens, unless all enemies are already gone, in which case it completes again
			// and the finish timer restarts.
			if(hc.CurrentHealth<=0){
				if(StaticBattleGenerator.CurrentBattleParams.ResultHandler.GameProgress>0){
                    ReviveCharacterDialog reviveCharDialog = Instantiate(ReviveDialogPrefab).GetComponentInChildren<ReviveCharacterDialog>();
					reviveCharDialog.OnRevived = delegate{
						_isMatchComleteted=false;
						if (StaticBattleGenerator.CurrentEnemiesCount <= 0)
						{
						_isMatchComleteted = true; _delayBeforeFinish=_deleyConstFinish;
						}
					};
				}else{
					StaticBattleGenerator.Finish(new BattleResult (StaticBattleGenerator.CurrentBattleParams, false, StaticBattleGenerator.CurrentFragsCount,0,0));
				}
			}else{
				StaticBattleGenerator.Finish(new BattleResult (StaticBattleGenerator.CurrentBattleParams, true, StaticBattleGenerator.CurrentFragsCount,0,0));
			}
		}
		/// <summary>
		/// Puts the character at the given point with full health and endurance and tags it with
		/// the faction. It then spawns its scene object and records it by transform, so kill events
		/// can remove it.
		/// </summary>
		private void SpawnCharacterInRandomPoint(HumanCharacter humChar,Transform spawnPoint,int fraction){
			humChar.FractionMask=fraction;
			humChar.Position = spawnPoint.position;
			humChar.Orientation=spawnPoint.rotation;
			humChar.CurrentHealth=humChar.MaxHealth;
			humChar.CurrentEndurence=humChar.MaxEndurence;
			InteractiveObject inter=AdapterRPGtoTPC.SpawnerRPGObjects.Spawn (humChar);
			_spawnedWariors.Add(inter.ObjTransform,humChar);
		}
	}
}
