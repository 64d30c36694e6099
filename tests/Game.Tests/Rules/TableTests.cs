/*
 * Checks the game's static tables and shared helpers against fixed values. These cover daily login
 * bonuses, leaderboard tiers and reward sources, loot-drop counts, store product identifiers, and
 * the exchange price and content maps. They also cover element-shard counters and their analytics
 * lines, binary round trips of inventory, daily-campaign and stats data, the LINQ replacement
 * extensions, and the search for a consecutive run. Each test reads the tables directly and needs
 * no setup beyond EngineTestBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Assets.Scripts.Common;
using Game.Tests.Ui;
using Newtonsoft.Json;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using SellaRo.Assets.Scripts.Common.User;
using Xunit;
using static Common.Assets.Scripts.Common.GlobalCommon;
using static SellaRo.Assets.Scripts.Common.DailyBonus;
using static SellaRo.Assets.Scripts.Common.LeaderboardRewards;
using static SellaRo.Assets.Scripts.Common.PurchaseCommon;

namespace Game.Tests.Rules
{
    /// <summary>
    /// The shared tables and data.
    /// </summary>
    public class TableTests : EngineTestBase
    {
        [Fact]
        public void DailyBonusHasOneRewardForEachOfThirtyDays()
        {
            // The keys are sorted first, so the check does not depend on the dictionary's order.
            // The days must be exactly 1 through MaxConsecutiveLoginDayCount, with no gaps or
            // extra days.
            Assert.Equal(Enumerable.Range(1, MaxConsecutiveLoginDayCount), DailyBonusTable.Keys.OrderBy(d => d));
            Assert.All(DailyBonusTable.Values, day => Assert.Single(day));
            Assert.Equal(Tuple.Create(DailyBonusType.Gold, 100), DailyBonusTable[1][0]);
            Assert.Equal(Tuple.Create(DailyBonusType.Diamond, 20), DailyBonusTable[30][0]);
        }

        [Theory]
        [InlineData(1, LeaderboardRewardTier.Rank1, 4000, 20)]
        [InlineData(2, LeaderboardRewardTier.Rank2, 3000, 15)]
        [InlineData(3, LeaderboardRewardTier.Rank3, 2500, 13)]
        [InlineData(4, LeaderboardRewardTier.Rank4To10, 2000, 10)]
        [InlineData(10, LeaderboardRewardTier.Rank4To10, 2000, 10)]
        [InlineData(11, LeaderboardRewardTier.Rank11To20, 1200, 6)]
        [InlineData(20, LeaderboardRewardTier.Rank11To20, 1200, 6)]
        [InlineData(21, LeaderboardRewardTier.Rank21To50, 700, 3)]
        [InlineData(50, LeaderboardRewardTier.Rank21To50, 700, 3)]
        public void RankGivesTierWithGoldThenDiamonds(int rank, LeaderboardRewardTier tier, int gold, int diamond)
        {
            // The ranks sit on both edges of each tier, for example 10 and 11, and 20 and 21. The
            // sequence comparison is order-sensitive, so gold must come before diamonds.
            Assert.Equal(tier, GetLeaderboardRewardTier(rank));
            Assert.Equal(new[] { Tuple.Create(DailyBonusType.Gold, gold), Tuple.Create(DailyBonusType.Diamond, diamond) }, RewardTable[tier]);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(51)]
        public void RankWithoutPrizeThrows(int rank)
        {
            // Rank 0 and rank 51 lie outside every prize tier, so they throw rather than return a
            // default tier.
            Assert.Throws<ArgumentOutOfRangeException>(() => GetLeaderboardRewardTier(rank));
        }

        [Fact]
        public void EachLeaderboardHasItsOwnRewardSource()
        {
            foreach (LeaderboardType type in Enum.GetValues(typeof(LeaderboardType)))
            {
                // The reward source's name must be "Leaderboard" followed by the leaderboard
                // type's name. The cast value 99 is not a defined type and must throw.
                Assert.Equal("Leaderboard" + type, GetRewardSource(type).ToString());
            }
            Assert.Throws<ArgumentOutOfRangeException>(() => GetRewardSource((LeaderboardType)99));
        }

        [Theory]
        [InlineData(56, 10, 16)]
        [InlineData(28, 10, 10)]
        [InlineData(4, 10, 10)]
        public void LootDropScalesWithAverageHeroLevelAboveSeven(int heroTotalLevel, int basic, int expected)
        {
            // With a basic count of 10, hero totals 4 and 28 leave it at 10, while 56 raises it to
            // 16.
            Assert.Equal(expected, DailyCampaignLootDrop.GetLootDropCount(heroTotalLevel, basic));
        }

        [Fact]
        public void ProductIdsConsumablesAndExchangeTables()
        {
            var products = Enum.GetValues(typeof(RealMoneyProductType)).Cast<RealMoneyProductType>().ToList();
            // GetProductIdentifiers must list one identifier for each product, in enum order.
            Assert.Equal(products.Select(GetProductIdentifier), GetProductIdentifiers());
            Assert.Equal("org.cytetec.heroes.adplusstaminabundle", GetProductIdentifier(RealMoneyProductType.AdPlusStaminaBundle));
            // A product counts as consumable exactly when its name starts with "DiamondPack".
            // Every other product must carry the attribute set to false.
            Assert.All(products, p => Assert.Equal(p.ToString().StartsWith("DiamondPack"), p.GetAttributeOfType<IsConsumableProductAttribute>().Value));

            foreach (ExchangeProductType type in Enum.GetValues(typeof(ExchangeProductType)))
            {
                // The type name is the failure message, so a missing map entry names the exchange
                // product that lacks it.
                Assert.True(ExchangeProductPriceMap.ContainsKey(type) && ExchangeProductContentMap.ContainsKey(type) && ExchangeProductBonusContentMap.ContainsKey(type), type.ToString());
            }
            // The large gold pack's base content plus its bonus must total 11000.
            Assert.Equal(11000, ExchangeProductContentMap[ExchangeProductType.GoldPackLarge] + ExchangeProductBonusContentMap[ExchangeProductType.GoldPackLarge]);
        }

        [Theory]
        [InlineData(GemElement.Gold)]
        [InlineData(GemElement.Wood)]
        [InlineData(GemElement.Water)]
        [InlineData(GemElement.Fire)]
        [InlineData(GemElement.Earth)]
        public void ShardCountIsSetWithItsSignedChange(GemElement element)
        {
            var inventory = new UserInventoryData();
            inventory.SetElementShardCount(element, 10, SourceAndSinks.Client);
            inventory.SetElementShardCount(element, 4, SourceAndSinks.Campaign);

            // SetElementShardCount sets an absolute value rather than adding to the count.
            Assert.Equal(4, inventory.GetElementShardCount(element));
            var counters = typeof(UserInventoryData).GetFields().Where(f => f.Name.StartsWith("ElementShard"));
            Assert.All(counters, f => Assert.Equal(f.Name == "ElementShard" + element ? 4 : 0, (short)f.GetValue(inventory)));
            Assert.Contains("Analytics Currency: Client ElementShard 10", Output);
            // The analytics line carries the signed change, not the new total: 0 to 10 logs 10,
            // and 10 to 4 logs −6. Each line is tagged with the source passed to that call.
            Assert.Contains("Analytics Currency: Campaign ElementShard -6", Output);
        }

        [Fact]
        public void VoidShardCountThrowsBeforeAnyEvent()
        {
            var inventory = new UserInventoryData();
            Assert.Throws<ArgumentOutOfRangeException>(() => inventory.GetElementShardCount(GemElement.Void));
            Assert.Throws<ArgumentOutOfRangeException>(() => inventory.SetElementShardCount(GemElement.Void, 1, SourceAndSinks.Client));
            // No analytics line may appear, so both calls throw for Void before they log anything.
            Assert.DoesNotContain("Analytics", Output);
        }

        [Fact]
        public void InventoryDailyCampaignAndStatsRoundTrip()
        {
            var inventory = new UserInventoryData
            {
                Gold = 1, Diamond = 2, ExpPotionSmall = 3, ExpPotionMedium = 4, ExpPotionLarge = 5, Mythril = 6,
                ElementShardGold = 7, ElementShardWood = 8, ElementShardWater = 9, ElementShardFire = 10, ElementShardEarth = 11
            };
            var daily = new DailyCampaignData
            {
                Race = CampaignRace.RaceDaily4, LevelOrder = 3, Finished = true, CountDown = TimeSpan.FromMinutes(83),
                HeroTotalLevel = 56, HighestHeroLevel = 20, HeroTotalTier = 9
            };
            var stats = new GamePlayStatsData
            {
                MoveGemCount = 1, ComboCount = 2, CascadeCount = 3, Match5CountStraightLine = 4, Match5CountCrossLine = 5,
                Match4Count = 6, EnergyChargeCount = 7, EquavalentGemCountPerMove = new List<float> { 1.5f, 3f }
            };

            // The serialized size of the inventory is fixed at 26 bytes, so any change to its
            // field layout fails here first.
            Assert.Equal(26, inventory.ToBytes().Length);
            AssertRoundTrips(inventory);
            AssertRoundTrips(daily);
            AssertRoundTrips(stats);
        }

        private static void AssertRoundTrips<T>(T data) where T : IBinarySerializable, new()
        {
            var copy = BinarySerializableExtensions.FromBytes<T>(data.ToBytes());
            // Comparing JSON forms checks every serialized public member without needing an
            // equality method on each type.
            Assert.Equal(JsonConvert.SerializeObject(data), JsonConvert.SerializeObject(copy));
        }

        [Fact]
        public void LinqReplacementsAnswerLikeLinq()
        {
            var items = new List<int> { 3, 1, 4, 1, 5 };
            Assert.Equal(5, items.MyCount());
            Assert.Equal(2, items.MyCount(i => i == 1));
            Assert.Equal(14, items.MySum());
            Assert.Equal(7f, new[] { 2.5f, 4.5f }.MySum());
            Assert.Equal(28, items.MySum(i => i * 2));
            Assert.Equal(7f, items.MySum(i => i / 2f));
            Assert.True(items.MyAny(i => i > 4));
            Assert.False(items.MyAll(i => i > 1));
            Assert.Equal(3, items.MyFirst());
            Assert.Equal(4, items.MyFirst(i => i > 3));
            // Assert.Throws needs the exact type, so MyFirst with no match must throw plain
            // Exception, not a subclass.
            Assert.Throws<Exception>(() => items.MyFirst(i => i > 5));
            // The OrDefault form returns 0, the default for int, when nothing matches.
            Assert.Equal(0, items.MyFirstOrDefault(i => i > 5));
            // Over 3, 1, 4, 1, 5, the last item below 4 is the second 1.
            Assert.Equal(1, items.MyLastOrDefault(i => i < 4));
            Assert.Equal(new[] { 1, 1 }, items.MyWhere(i => i == 1));
            // A null predicate keeps every item rather than throwing.
            Assert.Equal(items, items.MyWhere(null));
            Assert.Equal(new[] { 6, 2, 8, 2, 10 }, items.MySelect(i => i * 2));
            Assert.Equal(items, items.MyToList());
        }

        [Theory]
        [InlineData("TTFTTT", 3, true, "345")]
        [InlineData("TTFTTF", 3, false, "")]
        [InlineData("FT", 0, true, "1")]
        public void ConsecutiveRunMustBeUnbroken(string pattern, int number, bool found, string run)
        {
            var indexes = Enumerable.Range(0, pattern.Length);
            // For "TTFTTT" and a count of 3, indexes 3, 4 and 5 form the run. "TTFTTF" has only
            // runs of two, so the result is false and items is empty but not null. "FT" with a
            // count of 0 still gives true with index 1.
            Assert.Equal(found, indexes.HasConsequtiveItem(number, i => pattern[i] == 'T', out var items));
            Assert.Equal(run, string.Concat(items));
        }
    }
}
