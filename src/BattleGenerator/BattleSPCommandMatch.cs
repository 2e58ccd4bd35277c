/*
 * Start parameters for a team match, given as an array of factions. The enemy count is the summed
 * size of every faction that has no player-controlled warrior.
 */
using UnityEngine;
using DZ_RPG_Engine;

namespace BattleGenerator{
	public class BattleSPCommandMatch:BattleStartParams {
		private HumanCharacter[][] _wariors;
		public BattleSPCommandMatch(int sceneID,BattleResultHandler resultHandler,HumanCharacter[][] wariors):base(sceneID,resultHandler){
			_wariors = wariors;
			int sum=0;
			foreach(HumanCharacter[] fractWariors in _wariors){
				// Set once this faction holds a player-controlled warrior, and such a faction is
				// left out of the sum. Example: factions of 3 (with the player) and 4 give 4.
				bool notPlayerFraction=false;
				foreach(HumanCharacter warior in fractWariors){
					if(warior.ControlledByPlayer){
						notPlayerFraction=true;
						break;
					}
				}
				if(!notPlayerFraction){
					sum+=fractWariors.Length;
				}
			}
			_enemiesCount=sum;
		}
		public HumanCharacter[][] Wariors{
			get{
				return _wariors;
			}
		}
	}
}
