/*
 * Reports scores and achievement progress through Unity's Social API, behind an interface. IDs are
 * built from the world and area numbers, and every result callback is empty.
 */
using System;
using UnityEngine;

namespace Main.Game
{
    public interface IGameServiceHelper
    {
        void SubmitLeaderBoard(int world, int score);

        void SubmitStageClearAchievement(int world, int area, int areaClearCount, int totalClearCount);
    }

    /// <summary>
    /// Game services: a leaderboard per world, an achievement per world and area, and one of all clears.
    /// </summary>
    public class GameServiceHelper : IGameServiceHelper
    {
        public static IGameServiceHelper Create()
        {
            return new GameServiceHelper();
        }

        public void SubmitLeaderBoard(int world, int score)
        {
            // World 1 gives the ID "leaderboard_world1".
            Social.ReportScore(score, string.Format("leaderboard_world{0}", world), success => { });
        }

        public void SubmitStageClearAchievement(int world, int area, int areaClearCount, int totalClearCount)
        {
            // Progress is the area's share of its stages as a percentage, areaClearCount /
            // MaxStageNumber × 100.
            Social.ReportProgress(string.Format("achievement_world{0}_area{1}", world, area),
                100.0 * areaClearCount / Constants.MaxStageNumber, success => { });
            // The total is capped at 100 percent.
            Social.ReportProgress("achievement_total_clear",
                Math.Min(100.0, 100.0 * totalClearCount / (Constants.MaxLevelNumber * Constants.MaxStageNumber)), success => { });
        }
    }
}
