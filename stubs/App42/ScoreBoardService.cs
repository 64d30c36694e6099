// Stand-in for the App42 score-board service (com.shephertz.app42.paas.sdk.csharp.game): boards
// ("games") and their rankings come from App42Data. Error codes: 3002 for a board it does not
// know, 3004 for a user with no score on the board.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace com.shephertz.app42.paas.sdk.csharp.game
{
    public class Game
    {
        public IList<Score> scoreList = new List<Score>();

        public class Score
        {
            public string userName;
            public double value;
            public string rank;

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

    public class ScoreBoardService
    {
        /// <summary>Answers a Game whose scoreList holds the best score of the top max users, ranked.</summary>
        public void GetTopNRankers(string gameName, int max, App42CallBack callBack)
        {
            var ranking = GetRanking(gameName, callBack);
            if (ranking != null)
            {
                callBack.OnSuccess(new Game {scoreList = ranking.Take(max).ToList()});
            }
        }

        /// <summary>Answers a Game whose scoreList holds the user's best score with its rank.</summary>
        public void GetUserRanking(string gameName, string userName, App42CallBack callBack)
        {
            var ranking = GetRanking(gameName, callBack);
            if (ranking == null)
            {
                return;
            }

            var score = ranking.FirstOrDefault(s => s.userName == userName);
            if (score == null)
            {
                callBack.OnException(new App42Exception(
                    "Scores for the user '" + userName + "' do not exist.", 3004));
                return;
            }

            callBack.OnSuccess(new Game {scoreList = new List<Game.Score> {score}});
        }

        private static List<Game.Score> GetRanking(string gameName, App42CallBack callBack)
        {
            List<App42Data.ScoreEntry> scores;
            if (gameName == null || !App42Data.Leaderboards.TryGetValue(gameName, out scores))
            {
                callBack.OnException(new App42Exception("Game with the name '" + gameName + "' does not exist.", 3002));
                return null;
            }

            var best = scores.GroupBy(s => s.User).Select(g => g.OrderByDescending(s => s.Score).First())
                .OrderByDescending(s => s.Score).ToList();
            return best.Select((s, i) => new Game.Score
            {
                userName = s.User,
                value = s.Score,
                rank = (i + 1).ToString(CultureInfo.InvariantCulture)
            }).ToList();
        }
    }
}
