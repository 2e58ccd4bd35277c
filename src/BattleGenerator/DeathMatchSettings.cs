namespace BattleGenerator
{
    public class DeathMatchSettings
    {
        /// <summary>
        /// The gold staked on a death match; 0 unless something sets it.
        /// </summary>
        public static int CurrentBet = 0;
    }
}
