/*
 * Common base for battle start parameters: a scene ID, the result handler that settles the battle,
 * and an enemy count. The enemy count stays 0 unless a subclass sets it.
 */
using DZ_RPG_Engine;

namespace BattleGenerator{
	public abstract class BattleStartParams {
		private int _sceneID=1;
		private BattleResultHandler _resultHandler;
		protected int _enemiesCount;
		public BattleStartParams(int sceneID,BattleResultHandler resultHandler){
			_resultHandler = resultHandler;
			_sceneID=sceneID;
		}
        public int SceneID{
			get{
				return _sceneID;
			}
		}
		public int EnemiesCount{
			get{
				return _enemiesCount;
			}
		}
		public BattleResultHandler ResultHandler{
			get{
				return _resultHandler;
			}
		}

	}
}
