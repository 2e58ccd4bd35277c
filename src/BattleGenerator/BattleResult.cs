/*
 * Carries the outcome of one finished battle (the start parameters it ran with, whether the player
 * lived, kill count, time and survival gold) to BattleResultHandler, whose Execute and
 * AllGoldForResult read it. Every value is fixed by the constructor except WavesSurvived, which
 * callers set afterwards.
 */
using UnityEngine;
using DZ_RPG_Engine;

namespace BattleGenerator{
	public class BattleResult{
		private BattleStartParams _startParams;
		private bool _isPlayerAlive=true;
		private int _killingCount;
		private float _timeSurvived;
		private int _goldForSurvival;
		private int _wavesSurvived;
		public BattleResult(BattleStartParams startParams,bool isPlayerAlive,int killingCount,float timeSurvived=0,int goldForSurvival=0){
			_startParams = startParams;
			_isPlayerAlive = isPlayerAlive;
			_killingCount = killingCount;
			_timeSurvived=timeSurvived;
			_goldForSurvival=goldForSurvival;
		}
        public BattleStartParams StartParams
        {
			get{
				return _startParams;
			}
		}
		public bool IsPlayerAlive{
			get{
				return _isPlayerAlive;
			}
		}
		public int KillingCount{
			get{
				return _killingCount;
			}
		}
		public float TimeSurvived{
			get{
				return _timeSurvived;
			}
		}
		public int WavesSurvived
		{
			get{
				return _wavesSurvived;
			}
			set
			{
				_wavesSurvived = value;
			}
		}
		/// <summary>
		/// Added to the reward as is, without RewardMultiplier scaling.
		/// </summary>
		public int GoldForSurvival{
			get{
				return _goldForSurvival;
			}
		}
	}
}
