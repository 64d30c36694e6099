/*
 * Maps each leaderboard reward tier to the rank label shown for it.
 */
namespace SellaRo.Assets.Scripts.Common
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// The rank label of a leaderboard reward tier, e.g. "Rank 4-10".
        /// </summary>
        public static string ToString(this LeaderboardRewards.LeaderboardRewardTier rewardTier)
        {
            // Rank1 through Rank11To20 have their own labels; any other tier value, including
            // numbers without a name, falls to the default "Rank 21-50".
            switch (rewardTier)
            {
                case LeaderboardRewards.LeaderboardRewardTier.Rank1:
                    return "Rank 1";
                case LeaderboardRewards.LeaderboardRewardTier.Rank2:
                    return "Rank 2";
                case LeaderboardRewards.LeaderboardRewardTier.Rank3:
                    return "Rank 3";
                case LeaderboardRewards.LeaderboardRewardTier.Rank4To10:
                    return "Rank 4-10";
                case LeaderboardRewards.LeaderboardRewardTier.Rank11To20:
                    return "Rank 11-20";
                default:
                    return "Rank 21-50";
            }
        }
    }
}
