/*
 * Start parameters for a free-for-all: a flat warrior list whose enemy count leaves out one entry,
 * its length minus one.
 */
using DZ_RPG_Engine;

namespace BattleGenerator{
	public class BattleSPDeathMatch:BattleStartParams{
		private HumanCharacter[] _wariors;
		public BattleSPDeathMatch(int sceneID,BattleResultHandler resultHandler,HumanCharacter[] wariors):base(sceneID,resultHandler){
			_wariors = wariors;
			_enemiesCount = _wariors.Length - 1;
		}
		public HumanCharacter[] Wariors{
			get{
				return _wariors;
			}
		}
	}
}
