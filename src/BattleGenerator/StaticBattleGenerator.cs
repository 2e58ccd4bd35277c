/*
 * Holds battle state in static fields that outlive scenes: running counters, the parameters of the
 * battle in progress and the last result. Start stores the parameters, resets the revive dialog's
 * settings and switches to the battle's scene. Finish records the result, hands it to the
 * parameters' result handler, clears the parameters and then raises OnFinish.
 */
using System;

namespace BattleGenerator
{
    public class StaticBattleGenerator
    {
        private static int _currentEnemiesCount = 0;

        public static int CurrentEnemiesCount
        {
            get { return _currentEnemiesCount; }
            set { _currentEnemiesCount = value; }
        }

        private static int _currentFragsCount = 0;

        public static int CurrentFragsCount
        {
            get { return _currentFragsCount; }
            set { _currentFragsCount = value; }
        }

        private static float _currentTimeSurvived = 0;

        public static float CurrentTimeSurvived 
        {
            get { return _currentTimeSurvived; }
            set { _currentTimeSurvived = value; }
        }

        private static BattleStartParams _currentBattleParams;

        public static BattleStartParams CurrentBattleParams
        { 
            get
            {
                // Before any Start, or after Finish, each read returns a new BattleTutorial that
                // is not stored, so callers never get null.
                if (_currentBattleParams == null)
                    return new BattleTutorial();

                return _currentBattleParams;
            } 
        }

        private static BattleResult _lastResult;

        public static BattleResult LastResult
        {
            get { return _lastResult; }
        }

        public static Action<BattleResult> OnFinish;

        public static void Start(BattleStartParams battleParams)
        {
            GameData.Unload();

            _currentBattleParams = battleParams;
            // Revive cost is half the win gold with integer division; for example, GoldForWin 25
            // gives 12.
            ReviveCharacterDialog.GoldCost = battleParams.ResultHandler.GoldForWin / 2;
            ReviveCharacterDialog.ShowedCount = 0;
            ReviveCharacterDialog.AdAvailible = true;

            SceneSwitcher.SwitchScene((Scene)_currentBattleParams.SceneID);
        }

        public static void Finish(BattleResult result)
        {
            _lastResult = result;

            if (_currentBattleParams != null && _currentBattleParams.ResultHandler != null)
            {
                _currentBattleParams.ResultHandler.Execute(result);
            }

            // Once cleared, reads of CurrentBattleParams fall back to a fresh BattleTutorial.
            _currentBattleParams = null;

            // Subscribers get the stored result only after the handler has run and the parameters
            // are cleared.
            if (OnFinish != null) OnFinish(_lastResult);
        }
    }
}
