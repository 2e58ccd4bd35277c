using UnityEngine;

namespace BattleGenerator{
	public class BattleTutorial:BattleStartParams {
		/// <summary>
		/// The tutorial arena scene with a handler that pays nothing and has difficulty 0, so no
		/// deathmatch start event is sent.
		/// </summary>
		public BattleTutorial():base((int)Scene.TutorialArena,new BattleResultHandler(0,0,0,0)){
		}
	}
}
