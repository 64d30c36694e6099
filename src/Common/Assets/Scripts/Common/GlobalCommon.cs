using System;

namespace Common.Assets.Scripts.Common
{
    /// <summary>
    /// Enums and rules shared by the client and the server.
    /// </summary>
    public static class GlobalCommon
    {
        public enum CampaignRace
        {
            Area1,
            Area2,
            Area3,
            Area4,
            Event1,

            /// <summary>
            /// The daily rift races start here; every race from RaceDaily on is a daily one.
            /// </summary>
            RaceDaily = 100,
            RaceDaily4 = 103,
        }

        public enum GemElement
        {
            Void,
            Gold,
            Wood,
            Water,
            Fire,
            Earth,
        }

        public enum CurrencyType
        {
            Gold,
            Diamond,
            Mythril,
            ElementShard,
        }

        /// <summary>
        /// Where a currency change comes from or goes to, as the analytics events report it.
        /// </summary>
        public enum SourceAndSinks
        {
            Client,
            ClientLeaderboard,
            Campaign,
            DailyRift,
            Source_PurchaseWithDiamonds,
            Source_Leaderboards,
            Sink_Shop_GoldPack,
            Sink_Shop_RandomHeroCard,
            Sink_Shop_RandomRareResource,
            Sink_InstantStaminaRefill,
        }

        public enum LeaderboardType
        {
            DailyWinFight,
            DailyCardsGot,
            DailyTotalComboCount,
            ThreeDaysWinFight,
            ThreeDaysCardsGot,
            ThreeDaysTotalComboCount,
        }

        public enum LootDropType
        {
            Gold,
            Diamond,
            Mythril,
            FixedHeroCard,
            RandomOwnedHeroCard,
            RandomHeroCard,
            RandomAreaHeroCard,
            RandomNewHeroCard,
            ElementShardGold,
            ElementShardWood,
            ElementShardWater,
            ElementShardFire,
            ElementShardEarth,
        }

        private const int MaxStamina = 10;

        /// <summary>
        /// Below the cap, one stamina point comes back after each interval.
        /// </summary>
        public static readonly TimeSpan StaminaRefillInterval = TimeSpan.FromMinutes(5);

        /// <summary>
        /// How long after the user was created the new-player bundle can be bought.
        /// </summary>
        public static readonly TimeSpan NewPlayerBundleValidDuration = TimeSpan.FromDays(3);

        /// <summary>
        /// The double-stamina bundle doubles the cap.
        /// </summary>
        public static int GetUserMaxStamina(bool doubleStamina)
        {
            return doubleStamina ? MaxStamina * 2 : MaxStamina;
        }

        /// <summary>
        /// One star for a win, two when every hero survived, three when every hero also kept more
        /// than half of its HP.
        /// </summary>
        public static int GetCampaignLevelStarCount(bool allHeroAlive, bool allHero50PlusPercentHpLeft)
        {
            if (!allHeroAlive)
            {
                return 1;
            }

            return allHero50PlusPercentHpLeft ? 3 : 2;
        }
    }
}
