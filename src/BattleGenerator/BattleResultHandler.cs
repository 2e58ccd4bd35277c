/*
 * Turns a battle outcome into saved gold and story progress, and sends analytics events for start,
 * win and loss. The constructor sends the start event. In story mode (gameProgress > 0) the event
 * is numbered from the current progress + 1. Otherwise it is a deathmatch event keyed by
 * difficulty 1 to 3, and any other difficulty sends nothing. On a win, Execute snapshots gold and
 * progress, adds AllGoldForResult, advances progress unless the battle was restarted, and saves.
 * Reverse restores that snapshot once. _notExecuted keeps win and lose events to the first Execute
 * call only.
 */
using DZ_RPG_Engine;

namespace BattleGenerator{
	public class BattleResultHandler{
		protected int _fragsGoldMultiplier;
		protected int _goldForWin;
		private float _rewardMultiplier=1;
		private bool _battleRestarted;
		private int _gameProgress;
		private bool _rewardForAllEnemies;
		/// <summary>
		/// -1 means no snapshot is held. Reverse does nothing until a won Execute fills it, and
		/// sets it back to -1 after restoring.
		/// </summary>
		private int _prevGold=-1;
		private int _prevProgress=-1;
		private int _difficulty=1;
		private bool _notExecuted=true;
		public BattleResultHandler(int fragsGoldMultiplier,int goldForWin,int difficulty,int gameProgress, bool restarted=false){

			_battleRestarted=restarted;
			_fragsGoldMultiplier = fragsGoldMultiplier;
			_goldForWin = goldForWin;
			_gameProgress=gameProgress;
			_difficulty=difficulty;
			if(_gameProgress>0){
				MediatorUnityAnalytics.SendEvent("Story_Start_"+(GameData.GetGameData().CurrentProgress+1), AnalyticEventOnBtnUp.dictionryForAnalityc);
			}
			else{
				switch (_difficulty) {
				case 1:
					MediatorUnityAnalytics.SendEvent("DM_Start_low", AnalyticEventOnBtnUp.dictionryForAnalityc);
					break;
				case 2:
					MediatorUnityAnalytics.SendEvent("DM_Start_medium", AnalyticEventOnBtnUp.dictionryForAnalityc);
					break;
				case 3:
					MediatorUnityAnalytics.SendEvent("DM_Start_high", AnalyticEventOnBtnUp.dictionryForAnalityc);
					break;
				}
			}
		}
		public int FragsGoldMultiplier{
			get{
				return _fragsGoldMultiplier;
			}
			set{
				_fragsGoldMultiplier=value;
			}
		}
		public int GoldForWin{
			get{
				return _goldForWin;
			}
		}
		public float RewardMultiplier{
			get{
				return _rewardMultiplier;
			}
			set{
				_rewardMultiplier=value;
			}
		}
		public int GameProgress{
			get{
				return _gameProgress;
			}
		}
		public bool RewardForAllEnemies{
			get{
				return _rewardForAllEnemies;
			}
			set{
				_rewardForAllEnemies=value;
			}
		}
		public int Difficulty{
			get{
				return _difficulty;
			}
		}
		public virtual void Execute(BattleResult result){
			if (result.IsPlayerAlive) {
				// The snapshot is taken before any gold or progress change, so Reverse can undo
				// exactly this win.
				_prevGold=GameData.GetGameData().CurrentGold;
				_prevProgress=GameData.GetGameData().CurrentProgress;
				GameData.GetGameData().CurrentGold += AllGoldForResult(result);
				if(_gameProgress>0){
					// A restarted battle still pays gold but does not advance story progress a
					// second time.
					if(!_battleRestarted){
					TournamentAdapterStatic.IncreaseGameProgress(_gameProgress);
					}
					if(_notExecuted){
						// Uses the progress snapshot from before IncreaseGameProgress, so the
						// number refers to the stage just won.
						MediatorUnityAnalytics.SendEvent("Story_Win_"+(_prevProgress+1), AnalyticEventOnBtnUp.dictionryForAnalityc);
					}
				}
				if(_gameProgress==0&&_notExecuted){
					switch (_difficulty) {
					case 1:
						MediatorUnityAnalytics.SendEvent("DM_Win_low", AnalyticEventOnBtnUp.dictionryForAnalityc);
						break;
					case 2:
						MediatorUnityAnalytics.SendEvent("DM_Win_medium", AnalyticEventOnBtnUp.dictionryForAnalityc);
						break;
					case 3:
						MediatorUnityAnalytics.SendEvent("DM_Win_high", AnalyticEventOnBtnUp.dictionryForAnalityc);
						break;
					}
				}
				GameData.GetGameData ().Save ();
			} else {
				if(_gameProgress>0&&_notExecuted){
					MediatorUnityAnalytics.SendEvent("Story_Lose_"+(GameData.GetGameData().CurrentProgress+1), AnalyticEventOnBtnUp.dictionryForAnalityc);
				}
				if(_gameProgress==0&&_notExecuted){
					switch (_difficulty) {
					case 1:
						MediatorUnityAnalytics.SendEvent("DM_Lose_low", AnalyticEventOnBtnUp.dictionryForAnalityc);
						break;
					case 2:
						MediatorUnityAnalytics.SendEvent("DM_Lose_medium", AnalyticEventOnBtnUp.dictionryForAnalityc);
						break;
					case 3:
						MediatorUnityAnalytics.SendEvent("DM_Lose_high", AnalyticEventOnBtnUp.dictionryForAnalityc);
						break;
					}
				}
			}
			_notExecuted = false;
		}
		/// <summary>
		/// Example: 5 kills, multiplier 10, reward multiplier 1.5, win gold 100, survival gold 20
		/// gives (int)(5*10*1.5)=75 + 20 + (int)(100*1.5)=150, a total of 245. With
		/// RewardForAllEnemies set, EnemiesCount replaces the kill count. Each scaled part is
		/// truncated separately.
		/// </summary>
		public virtual int AllGoldForResult(BattleResult result){
			int res = 0;
			if (_rewardForAllEnemies) {
				res += (int)(result.StartParams.EnemiesCount * _fragsGoldMultiplier*_rewardMultiplier);
			} else {
				res += (int)(result.KillingCount * _fragsGoldMultiplier*_rewardMultiplier);
			}
			res += result.GoldForSurvival;
			res += (int)(_goldForWin*_rewardMultiplier);
			return res;
		}
		/// <summary>
		/// Only undoes a won Execute. After a loss or a second call, _prevGold is -1 and nothing
		/// changes. Analytics events already sent stay sent.
		/// </summary>
		public virtual void Reverse(){
			if (_prevGold >= 0) {
				GameData.GetGameData ().CurrentGold = _prevGold;
				GameData.GetGameData ().CurrentProgress = _prevProgress;
				GameData.GetGameData ().Save ();
				_prevGold = -1;
			}
		}
	}
}
