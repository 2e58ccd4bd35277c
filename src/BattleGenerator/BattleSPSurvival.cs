/*
 * Survival start parameters: fixed scene ID 6 plus a read-only bet.
 */
using UnityEngine;

namespace BattleGenerator{
	public class BattleSPSurvival:BattleStartParams {
		public readonly int Bet;
		public BattleSPSurvival(BattleResultHandler resultHandler,int bet):base(6,resultHandler){
			Bet=bet;
		}
	}
}
