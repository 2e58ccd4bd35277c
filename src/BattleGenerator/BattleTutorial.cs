using UnityEngine;

namespace BattleGenerator{
	public class BattleTutorial:BattleStartParams {
		/// <summary>
		/// Scene 2 with a handler that pays nothing and has difficulty 0, so no deathmatch start
		/// event is sent.
		/// </summary>
		public BattleTutorial():base(2,new BattleResultHandler(0,0,0,0)){
		}
	}
}
