/*
 * Picks a new random after-story battle whenever this object wakes.
 */
using UnityEngine;

namespace BattleGenerator
{
    public class TournamentAfterStoryIndexRandomizer : MonoBehaviour
    {
        private void Awake()
        {
            TournamentAdapterStatic.RandomizeIndexAfterStory();
        }
    }
}
