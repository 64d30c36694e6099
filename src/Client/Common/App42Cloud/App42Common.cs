using System;

namespace SellaRo.Assets.Scripts.Client.Common.App42Cloud
{
    public static class App42Common
    {
        /// <summary>
        /// Start of the first three-day leaderboard period (UTC). Payouts come every 72 hours from
        /// here.
        /// </summary>
        public static readonly DateTime ThreeDaysLeaderboardStartTime = new DateTime(2017, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The App42 user name of a game user, e.g. "User_1001". Users of the development server
        /// get their own names, e.g. "DevUser_1001".
        /// </summary>
        public static string GetUserName(int userId, bool devServer)
        {
            return (devServer ? "DevUser_" : "User_") + userId;
        }
    }
}
