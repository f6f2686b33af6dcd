// Stand-in for the App42 SDK's scoreboard service and its Game/Score results
// (com.shephertz.app42.paas.sdk.csharp.game): a working in-memory scoreboard in place of the
// remote service. Callbacks are called synchronously; the scores are dropped on Engine.Resetting.
using System;
using System.Collections.Generic;
using System.Linq;
using com.shephertz.app42.paas.sdk.csharp;

namespace com.shephertz.app42.paas.sdk.csharp.game
{
    public class ScoreBoardService
    {
        // Every saved score per game name, in the order saved.
        private static readonly Dictionary<string, List<Game.Score>> scoresByGame =
            new Dictionary<string, List<Game.Score>>();

        static ScoreBoardService()
        {
            UnityEngine.Engine.Resetting += () => scoresByGame.Clear();
        }

        /// <summary>Stores the score and answers a Game holding just that score.</summary>
        public void SaveUserScore(string gameName, string userName, double score, App42CallBack callBack)
        {
            Game.Score saved = new Game.Score(userName, score);
            if (!scoresByGame.TryGetValue(gameName, out List<Game.Score> scores))
            {
                scores = new List<Game.Score>();
                scoresByGame[gameName] = scores;
            }
            scores.Add(saved);
            callBack.OnSuccess(new Game(gameName, new List<Game.Score> { saved }));
        }

        /// <summary>
        /// Answers a Game whose score list is the ranking: each user's best score, highest first
        /// (on a tie the earlier saved first), at most max entries. An unknown game gives an empty list.
        /// </summary>
        public void GetTopNRankings(string gameName, int max, App42CallBack callBack)
        {
            List<Game.Score> ranking = new List<Game.Score>();
            if (scoresByGame.TryGetValue(gameName, out List<Game.Score> scores))
            {
                ranking = scores
                    .GroupBy(s => s.userName)
                    .Select(g => g.OrderByDescending(s => s.value).First())
                    .OrderByDescending(s => s.value)
                    .ThenBy(s => scores.IndexOf(s))
                    .Take(Math.Max(0, max))
                    .Select(s => new Game.Score(s.userName, s.value))
                    .ToList();
            }
            callBack.OnSuccess(new Game(gameName, ranking));
        }
    }

    /// <summary>A scoreboard's answer: the game name and a list of scores.</summary>
    public class Game
    {
        private readonly string name;
        private readonly IList<Score> scoreList;

        public Game(string name, IList<Score> scoreList)
        {
            this.name = name;
            this.scoreList = scoreList;
        }

        public string GetName()
        {
            return name;
        }

        public IList<Score> GetScoreList()
        {
            return scoreList;
        }

        public class Score
        {
            public string userName;
            public double value;

            public Score(string userName, double value)
            {
                this.userName = userName;
                this.value = value;
            }

            public string GetUserName()
            {
                return userName;
            }

            public double GetValue()
            {
                return value;
            }
        }
    }
}
