/*
 * Defines leaderboard prize tiers, the gold and diamond amounts for each tier, and how ranks and
 * leaderboard types map onto tiers and reward sources. The static constructor fills RewardTable
 * through AddReward before any member is used. GetLeaderboardRewardTier turns a rank into a tier
 * for lookups in that table, and GetRewardSource names the reward source for a leaderboard type.
 */
using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using GlobalCommon = Common.Assets.Scripts.Common.GlobalCommon;

namespace SellaRo.Assets.Scripts.Common
{
    public class LeaderboardRewards
    {
        public enum LeaderboardRewardTier
        {
            Rank1,
            Rank2,
            Rank3,
            Rank4To10,
            Rank11To20,
            Rank21To50,
        }

        /// <summary>
        /// Each tier maps to its (bonus type, amount) pairs in the order they were added, gold
        /// first and then diamonds. The field is readonly, but the dictionary and its lists can
        /// still be changed.
        /// </summary>
        public static readonly Dictionary<LeaderboardRewardTier, List<Tuple<DailyBonus.DailyBonusType, int>>> RewardTable;

        static LeaderboardRewards()
        {
            // Must be assigned before the AddReward calls, because they index into it.
            RewardTable = new Dictionary<LeaderboardRewardTier, List<Tuple<DailyBonus.DailyBonusType, int>>>();
            AddReward(LeaderboardRewardTier.Rank1, DailyBonus.DailyBonusType.Gold, 4000);
            AddReward(LeaderboardRewardTier.Rank1, DailyBonus.DailyBonusType.Diamond, 20);
            AddReward(LeaderboardRewardTier.Rank2, DailyBonus.DailyBonusType.Gold, 3000);
            AddReward(LeaderboardRewardTier.Rank2, DailyBonus.DailyBonusType.Diamond, 15);
            AddReward(LeaderboardRewardTier.Rank3, DailyBonus.DailyBonusType.Gold, 2500);
            AddReward(LeaderboardRewardTier.Rank3, DailyBonus.DailyBonusType.Diamond, 13);
            AddReward(LeaderboardRewardTier.Rank4To10, DailyBonus.DailyBonusType.Gold, 2000);
            AddReward(LeaderboardRewardTier.Rank4To10, DailyBonus.DailyBonusType.Diamond, 10);
            AddReward(LeaderboardRewardTier.Rank11To20, DailyBonus.DailyBonusType.Gold, 1200);
            AddReward(LeaderboardRewardTier.Rank11To20, DailyBonus.DailyBonusType.Diamond, 6);
            AddReward(LeaderboardRewardTier.Rank21To50, DailyBonus.DailyBonusType.Gold, 700);
            AddReward(LeaderboardRewardTier.Rank21To50, DailyBonus.DailyBonusType.Diamond, 3);
        }

        /// <summary>
        /// Creates a tier's list on first use and then appends to it; adding the same type twice
        /// for one tier gives two separate entries.
        /// </summary>
        private static void AddReward(LeaderboardRewardTier rewardTier, DailyBonus.DailyBonusType rewardType, int quantity)
        {
            if (!RewardTable.ContainsKey(rewardTier))
            {
                RewardTable.Add(rewardTier, new List<Tuple<DailyBonus.DailyBonusType, int>>());
            }
            RewardTable[rewardTier].Add(new Tuple<DailyBonus.DailyBonusType, int>(rewardType, quantity));
        }

        /// <summary>
        /// Example: rank 7 gives Rank4To10, worth 2000 gold and 10 diamonds. Ranks below 1 or above
        /// 50 match no tier and throw ArgumentOutOfRangeException.
        /// </summary>
        public static LeaderboardRewardTier GetLeaderboardRewardTier(int rank)
        {
            if (rank == 1) return LeaderboardRewardTier.Rank1;
            if (rank == 2) return LeaderboardRewardTier.Rank2;
            if (rank == 3) return LeaderboardRewardTier.Rank3;
            if (rank >= 4 && rank <= 10) return LeaderboardRewardTier.Rank4To10;
            if (rank >= 11 && rank <= 20) return LeaderboardRewardTier.Rank11To20;
            if (rank >= 21 && rank <= 50) return LeaderboardRewardTier.Rank21To50;

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Covers the six daily and three-day leaderboard types; any other value throws
        /// ArgumentOutOfRangeException naming the parameter.
        /// </summary>
        public static ClientRewardBase.RewardSource GetRewardSource(
            GlobalCommon.LeaderboardType leaderboardType)
        {
            switch (leaderboardType)
            {
                case GlobalCommon.LeaderboardType.DailyWinFight:
                    return ClientRewardBase.RewardSource.LeaderboardDailyWinFight;
                case GlobalCommon.LeaderboardType.DailyCardsGot:
                    return ClientRewardBase.RewardSource.LeaderboardDailyCardsGot;
                case GlobalCommon.LeaderboardType.DailyTotalComboCount:
                    return ClientRewardBase.RewardSource.LeaderboardDailyTotalComboCount;
                case GlobalCommon.LeaderboardType.ThreeDaysWinFight:
                    return ClientRewardBase.RewardSource.LeaderboardThreeDaysWinFight;
                case GlobalCommon.LeaderboardType.ThreeDaysCardsGot:
                    return ClientRewardBase.RewardSource.LeaderboardThreeDaysCardsGot;
                case GlobalCommon.LeaderboardType.ThreeDaysTotalComboCount:
                    return ClientRewardBase.RewardSource.LeaderboardThreeDaysTotalComboCount;
            }
            throw new ArgumentOutOfRangeException("leaderboardType");
        }

    }
}
