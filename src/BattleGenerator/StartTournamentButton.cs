using UnityEngine;

namespace BattleGenerator
{
    public class StartTournamentButton : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {

        }

        public void OnClick()
        {
            // Starts the current tournament battle, not as a restart.
            TournamentAdapterStatic.GetCurrentBattle(0).Start(false);
        }
        // Update is called once per frame
        void Update()
        {
        }
    }
}
