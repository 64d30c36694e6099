// Stand-in for the App42 cloud's stored data: the score boards and users the App42 stand-in
// services answer from, held in memory and seeded from a JSON file.
//
// The file is named by the environment variable APP42_DATA; without it, Resources/App42Data.json
// beside the running assembly. A missing file gives a cloud with no boards and no users.
// Format:
// {
//   "leaderboards": {
//     "<game name>": [ { "user": "<user name>", "score": 12 }, ... ],
//     ...
//   },
//   "users": [
//     { "name": "<user name>", "password": "<optional>", "firstName": "<text>", "mobile": "<text>" },
//     ...
//   ]
// }
// A board's ranking is computed from its scores: each user's best score, highest first, ranks
// 1, 2, 3, ... (equal scores keep file order).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static class App42Data
    {
        public const string Setting = "APP42_DATA";

        internal class ScoreEntry
        {
            public string User;
            public double Score;
        }

        internal class UserEntry
        {
            public string Name;
            public string Password;
            public string FirstName;
            public string Mobile;
        }

        private static Dictionary<string, List<ScoreEntry>> _leaderboards;
        private static Dictionary<string, UserEntry> _users;

        internal static Dictionary<string, List<ScoreEntry>> Leaderboards
        {
            get
            {
                EnsureLoaded();
                return _leaderboards;
            }
        }

        internal static Dictionary<string, UserEntry> Users
        {
            get
            {
                EnsureLoaded();
                return _users;
            }
        }

        /// <summary>Replaces the cloud's data with the given file's (the setting's file is read on first use).</summary>
        public static void Load(string path)
        {
            _leaderboards = new Dictionary<string, List<ScoreEntry>>();
            _users = new Dictionary<string, UserEntry>();
            if (!File.Exists(path))
            {
                return;
            }

            var root = JObject.Parse(File.ReadAllText(path));
            var leaderboards = root["leaderboards"] as JObject;
            if (leaderboards != null)
            {
                foreach (var board in leaderboards.Properties())
                {
                    var scores = new List<ScoreEntry>();
                    foreach (var score in board.Value)
                    {
                        scores.Add(new ScoreEntry {User = (string) score["user"], Score = (double) score["score"]});
                    }

                    _leaderboards[board.Name] = scores;
                }
            }

            var users = root["users"] as JArray;
            if (users != null)
            {
                foreach (var user in users)
                {
                    var entry = new UserEntry
                    {
                        Name = (string) user["name"],
                        Password = (string) user["password"],
                        FirstName = (string) user["firstName"],
                        Mobile = (string) user["mobile"]
                    };
                    _users[entry.Name] = entry;
                }
            }
        }

        private static void EnsureLoaded()
        {
            if (_leaderboards == null)
            {
                Load(Environment.GetEnvironmentVariable(Setting)
                     ?? Path.Combine(AppContext.BaseDirectory, "Resources", "App42Data.json"));
            }
        }
    }
}
