/*
 * Holds the fixed login-bonus table: for each consecutive login day from 1 to 30, a list of bonus
 * kinds with their amounts. The static constructor fills it once, before the first use of the
 * class. AddReward creates a day's list the first time that day is seen, so a day can hold several
 * entries; as filled now, each day has exactly one.
 */
using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common
{
    public class DailyBonus
    {
        public enum DailyBonusType
        {
            Gold,
            Diamond,
            RandomHeroCard,
            Mythril,
            ElementShardGold,
            ElementShardWood,
            ElementShardWater,
            ElementShardFire,
            ElementShardEarth,
        }

        /// <summary>
        /// The last day in the table; day 30's entry is keyed by this constant, so changing it
        /// moves that entry.
        /// </summary>
        public const int MaxConsecutiveLoginDayCount = 30;

        /// <summary>
        /// Only the reference is readonly; the dictionary and its lists can still be changed.
        /// Looking up a day outside 1 to 30 with the indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<int, List<Tuple<DailyBonusType, int>>> DailyBonusTable;

        static DailyBonus()
        {
            DailyBonusTable = new Dictionary<int, List<Tuple<DailyBonusType, int>>>();
            AddReward(1, DailyBonusType.Gold, 100);
            AddReward(2, DailyBonusType.RandomHeroCard, 2);
            AddReward(3, DailyBonusType.Gold, 200);
            AddReward(4, DailyBonusType.RandomHeroCard, 3);
            AddReward(5, DailyBonusType.Gold, 300);
            AddReward(6, DailyBonusType.Mythril, 1);
            AddReward(7, DailyBonusType.Diamond, 2);
            AddReward(8, DailyBonusType.RandomHeroCard, 5);
            AddReward(9, DailyBonusType.ElementShardGold, 1);
            AddReward(10, DailyBonusType.ElementShardWood, 1);
            AddReward(11, DailyBonusType.ElementShardWater, 1);
            AddReward(12, DailyBonusType.ElementShardFire, 1);
            AddReward(13, DailyBonusType.ElementShardEarth, 1);
            AddReward(14, DailyBonusType.Diamond, 4);
            AddReward(15, DailyBonusType.Gold, 500);
            AddReward(16, DailyBonusType.RandomHeroCard, 7);
            AddReward(17, DailyBonusType.Gold, 700);
            AddReward(18, DailyBonusType.RandomHeroCard, 8);
            AddReward(19, DailyBonusType.Gold, 1000);
            AddReward(20, DailyBonusType.Mythril, 3);
            AddReward(21, DailyBonusType.Diamond, 6);
            AddReward(22, DailyBonusType.RandomHeroCard, 10);
            AddReward(23, DailyBonusType.ElementShardGold, 3);
            AddReward(24, DailyBonusType.ElementShardWood, 3);
            AddReward(25, DailyBonusType.ElementShardWater, 3);
            AddReward(26, DailyBonusType.ElementShardFire, 3);
            AddReward(27, DailyBonusType.ElementShardEarth, 3);
            AddReward(28, DailyBonusType.Diamond, 10);
            AddReward(29, DailyBonusType.RandomHeroCard, 15);
            AddReward(MaxConsecutiveLoginDayCount, DailyBonusType.Diamond, 20);
        }

        /// <summary>
        /// Appends to the day's list instead of replacing it, so calling this twice for the same
        /// day gives that day two rewards.
        /// </summary>
        private static void AddReward(int day, DailyBonusType bonusType, int quantity)
        {
            if (!DailyBonusTable.ContainsKey(day))
            {
                DailyBonusTable.Add(day, new List<Tuple<DailyBonusType, int>>());
            }
            DailyBonusTable[day].Add(new Tuple<DailyBonusType, int>(bonusType, quantity));
        }
    }
}
