/*
 * Maps saved tournament progress onto the battle lists in TournamentAsset. While CurrentProgress
 * is below the number of story battles, it indexes AllBattles directly and groups them into
 * leagues by ArenaNum. Once progress reaches that number, play continues with a randomly chosen
 * after-story battle whose gold reward grows with AfterStoryProgress, in leagues of 20, 25, 30 and
 * so on. UI scripts read the current battle, league number, progress fraction and counts from
 * here, and IncreaseGameProgress advances and saves progress.
 */
using System;
using UnityEngine;

namespace BattleGenerator
{
    public class TournamentAdapterStatic
    {
        /// <summary>
        /// Index into BattlesAfterStory; set by RandomizeIndexAfterStory and read by
        /// GetCurrentBattle.
        /// </summary>
        private static int _indexAfterStory = 0;
        private const int _afterStoryBaseBatlsCount = 20;

        public static int GetCurrentBattleIndex()
        {
            // Past the end of the story the index stays at the last story battle; for example,
            // progress 35 with 30 battles gives 29.
            int result = GameData.GetGameData().CurrentProgress;
            if (result >= TournamentAsset.Instance.AllBattles.Length)
            {
                result = TournamentAsset.Instance.AllBattles.Length - 1;
            }
            return result;
        }

        public static void RandomizeIndexAfterStory()
        {
            // The upper bound is exclusive, so the index stays within BattlesAfterStory.
            _indexAfterStory = UnityEngine.Random.Range(0, TournamentAsset.Instance.BattlesAfterStory.Length);
        }

        public static TournamentAsset.BattleParameters GetCurrentBattle(int offset = 0)
        {
            if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length)
            {
                // Example: a last story reward of 500, a reward delta of 20 and AfterStoryProgress
                // 3 give a reward of 560. The offset argument is not used on this path.
                int delta = GameData.GetGameData().AfterStoryProgress * TournamentAsset.Instance.AfterStoryRewardDelta;
                var result = TournamentAsset.Instance.BattlesAfterStory[_indexAfterStory];
                result.GoldReward = TournamentAsset.Instance.AllBattles[TournamentAsset.Instance.AllBattles.Length -1].GoldReward +  delta;
                return result;
            }

            int index = GetCurrentBattleIndex() + offset;
            // In the story, offset is clamped into the list, so offset 1 on the last battle
            // returns the last battle again.
            index = Mathf.Clamp(index, 0, TournamentAsset.Instance.AllBattles.Length - 1);
            return TournamentAsset.Instance.AllBattles[index];
        }

        public static void IncreaseGameProgress(int progress)
        {
            if (progress == 0)
            {
                return;
            }

            // The last story battle and every later win also advance AfterStoryProgress, while
            // CurrentProgress only moves until it reaches the story length. Example with 30 story
            // battles: winning index 29 makes CurrentProgress 30 and AfterStoryProgress 1; later
            // wins only raise AfterStoryProgress.
            if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length - 1)
            {
                GameData.GetGameData().AfterStoryProgress++;
            }

            if (GameData.GetGameData().CurrentProgress < TournamentAsset.Instance.AllBattles.Length)
            {
                GameData.GetGameData().CurrentProgress += progress;
            }

            GameData.GetGameData().Save();
        }

        public static int GetCurrentLigaNum()
        {
            if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length)
            {
                // After the story, leagues of 20, 25 and 30 battles become league numbers 3, 4 and
                // 5.
                return GetCurrentLigaBattlesCount() /5 - 1;
            }
            return GetCurrentBattle().ArenaNum - 1;
        }

        public static float GetCurrentLigaProgress()
        {
            if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length)
            {
                return (float)GetCurrentLigaBattleIndex() / (float)GetCurrentLigaBattlesCount();
            }
            else
            {
                // startIndex and finalIndex become the first and last indices sharing the current
                // battle's ArenaNum, and finalIndex is then moved one past the end. Example: arena
                // battles 4 to 8 with current index 6 give (6 - 4) / (9 - 4) = 0.4.
                int startIndex = -1;
                int finalIndex = 0;
                for (int i = 0; i < TournamentAsset.Instance.AllBattles.Length; i++)
                {
                    if (TournamentAsset.Instance.AllBattles[GetCurrentBattleIndex()].ArenaNum == TournamentAsset.Instance.AllBattles[i].ArenaNum)
                    {
                        if (startIndex == -1)
                        {
                            startIndex = i;
                        }
                        finalIndex = i; 
                    }
                }
                finalIndex++;

                return (float)(GetCurrentBattleIndex() - startIndex)  / (float)(finalIndex - startIndex);
            }
        }

        public static int GetCurrentLigaBattlesCount()
        {
            if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length)
            {
                int currentCout = _afterStoryBaseBatlsCount;
                // Each pass subtracts a full league from n and makes the next league 5 larger.
                // Example: AfterStoryProgress 30 is above 20, leaving 10 against a league of 25,
                // so the current league has 25 battles.
                for (int n = GameData.GetGameData().AfterStoryProgress; n > currentCout; n-= currentCout, currentCout+=5)
                {
                  //calc ligaCount   
                }

                return currentCout;
            }
            else
            {
                // Counts the story battles sharing the current battle's ArenaNum.
                int count = 0;
                for (int i = 0; i < TournamentAsset.Instance.AllBattles.Length; i++)
                {
                    if (TournamentAsset.Instance.AllBattles[GetCurrentBattleIndex()].ArenaNum == TournamentAsset.Instance.AllBattles[i].ArenaNum)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public static int GetCurrentLigaBattleIndex()
        {
            if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length)
            {
                int afterStoryIndex = GameData.GetGameData().AfterStoryProgress;
                int indexOffset = _afterStoryBaseBatlsCount;
                // Same walk as GetCurrentLigaBattlesCount, but returns the remainder.
                // AfterStoryProgress 30 gives 10, and 20 gives 20, because the loop needs strictly
                // more than the league size.
                while (afterStoryIndex > indexOffset)
                {
                    afterStoryIndex -= indexOffset;
                    indexOffset += 5;
                }

                return afterStoryIndex;
            }
            else
            {
                // Counts earlier battles in the current arena, so the first battle of an arena
                // gives 0.
                int count = 0;
                for (int i = 0; i < TournamentAsset.Instance.AllBattles.Length; i++)
                {
                    if (TournamentAsset.Instance.AllBattles[GetCurrentBattleIndex()].ArenaNum == TournamentAsset.Instance.AllBattles[i].ArenaNum)
                    {
                        if (GetCurrentBattleIndex() > i)
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
        }
    }
}
