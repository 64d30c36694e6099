/*
 * Tests how each client reward class changes a UserData: currencies, hero cards, stamina and
 * element shards, and the "Analytics Currency" lines each change writes to Output. They also check
 * each reward's description, rarity and reward type, and that every reward class serializes and
 * reads back intact. Each test works on its own _user, which the constructor installs as the user
 * data of ClientUserDataManager.Instance. The Rewards table feeds both the description theory and
 * the round-trip test. The round-trip test picks entries by their position in that table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Game.Tests.Ui;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;
using Xunit;
using static Common.Assets.Scripts.Common.GlobalCommon;
using static SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardBase;

namespace Game.Tests.Rules
{
    /// <summary>
    /// Reward rules: every reward class applied to the user's data, described and serialized.
    /// </summary>
    public class RewardRulesTests : EngineTestBase
    {
        private readonly UserData _user = new UserData();

        public RewardRulesTests()
        {
            // Rewards go through the shared manager, so it must point at this test's UserData.
            // Otherwise ObtainRewards and IsHeroCardNew would act on another object than the one
            // the assertions read. xUnit builds a new instance for each test, so no data carries
            // over from one test to the next.
            ClientUserDataManager.Instance.UserData = _user;
        }

        /// <summary>
        /// Each row holds a reward, its expected ToString text, whether it counts as rare, and its
        /// RewardType. EveryRewardClassRoundTrips reads rows by index: row 5 is the new "Mu" hero
        /// card and row 9 is the gold pack with DiamondCost 3. Reordering the rows breaks those
        /// casts.
        /// </summary>
        public static readonly TheoryData<ClientRewardBase, string, bool, RewardType> Rewards = new TheoryData<ClientRewardBase, string, bool, RewardType>
        {
            { new ClientRewardGold { Quantity = 7 }, "7 Gold", false, RewardType.Gold },
            { new ClientRewardDiamond { Quantity = 7 }, "7 Diamond", true, RewardType.Diamond },
            { new ClientRewardMythril { Quantity = 7 }, "7 Mythril", true, RewardType.Mythril },
            { new ClientRewardElementShard { Element = GemElement.Water, Quantity = 7 }, "7 Water Shard", true, RewardType.ElementShardWater },
            { new ClientRewardHeroCard { Quantity = 7, HeroData = { OccupationName = "Yi" } }, "7 x Yi hero card", false, RewardType.HeroCard },
            { new ClientRewardHeroCard { Quantity = 1, IsNew = true, HeroData = { OccupationName = "Mu" } }, "1 x Mu hero card", true, RewardType.HeroCard },
            { new ClientRewardStamina { Stamina = 7 }, "7 Stamina", false, RewardType.Stamina },
            { new ClientRewardDoubleStamina(), "Double Stamina x1", true, RewardType.DoubleStamina },
            { new ClientRewardNothing(), "Nothing", false, RewardType.ComboRewards },
            { new PurchasedItemGoldPack { Quantity = 7, DiamondCost = 3 }, "A GoldPack contains 7 gold", false, RewardType.Gold },
            { new PurchasedItemDiamondPack { Quantity = 7 }, "A DiamondPack contains 7 diamonds", true, RewardType.Diamond },
            { new PurchasedItemAdRemover(), "One Ad Remover", false, RewardType.AdRemover },
        };

        [Fact]
        public void RewardsApplyToUserDataWithAnalyticsEvents()
        {
            // Diamonds start at 50 so the gold pack's cost has something to draw from. The
            // expected 85 is 50 + 5 (diamond reward) − 10 (gold pack cost) + 40 (diamond pack).
            _user.InventoryData.Diamond = 50;
            // The card count for a hero the user already owns is added to, not replaced. 2
            // existing cards plus 4 rewarded gives the 6 checked below.
            _user.AddHero(new UserHeroData { OccupationName = "Owned", CardCount = 2 });
            ClientUserDataManager.Instance.ObtainRewards(new List<ClientRewardBase>
            {
                new ClientRewardGold { Quantity = 100 },
                new ClientRewardDiamond { Quantity = 5 },
                new ClientRewardMythril { Quantity = 3 },
                new PurchasedItemGoldPack { Quantity = 2000, DiamondCost = 10 },
                new PurchasedItemDiamondPack { Quantity = 40 },
                new PurchasedItemAdRemover(),
                new ClientRewardNothing(),
                new ClientRewardHeroCard { Quantity = 4, HeroData = { OccupationName = "Owned" } },
                new ClientRewardHeroCard { Quantity = 1, IsNew = true, HeroData = { OccupationName = "Fresh" } },
            }, SourceAndSinks.Campaign);

            // Gold is 100 from the plain reward plus 2000 from the pack. The pack's DiamondCost
            // appears only as a Diamond sink.
            Assert.Equal(2100, _user.InventoryData.Gold);
            Assert.Equal(85, _user.InventoryData.Diamond);
            Assert.Equal(3, _user.InventoryData.Mythril);
            Assert.True(_user.AdRemoved);
            Assert.Equal(6, _user.InventoryHeroes[0].CardCount);
            // The hero not yet owned is added after "Owned" and is flagged as new.
            Assert.Equal("Fresh", _user.InventoryHeroes[1].OccupationName);
            Assert.True(ClientUserDataManager.Instance.IsHeroCardNew("Fresh"));
            Assert.Contains("Analytics Currency: Campaign Gold 100", Output);
            Assert.Contains("Analytics Currency: Campaign Mythril 3", Output);
            // The pack's price is logged under its own sink name with a negative amount. The
            // reward source passed in is Campaign, but this line does not use it.
            Assert.Contains("Analytics Currency: Sink_Shop_GoldPack Diamond -10", Output);
            Assert.Contains("Analytics Currency: Campaign Diamond 40", Output);
        }

        [Fact]
        public void StaminaRewardsFillToTheDoubledCapThenExceedIt()
        {
            // Clearing the singleton before and after the test keeps a stamina manager from
            // another test from being used here or carried into the next one.
            UserStaminaManager.Instance = null;
            new GameObject("Stamina").AddComponent<UserStaminaManager>();
            _user.CurrentStamina = 7;

            new ClientRewardDoubleStamina().Reward(_user, SourceAndSinks.Client);
            Assert.True(_user.DoubleStamina);
            // Starting from 7, the double-stamina reward sets the flag and raises stamina to 20,
            // which the test's name calls the doubled cap.
            Assert.Equal(20, _user.CurrentStamina);

            new ClientRewardStamina { Stamina = 25 }.Reward(_user, SourceAndSinks.Client);
            // A plain stamina reward is not clipped to that cap: 20 + 25 gives 45.
            Assert.Equal(45, _user.CurrentStamina);
            UserStaminaManager.Instance = null;
        }

        [Theory]
        [InlineData(GemElement.Gold)]
        [InlineData(GemElement.Wood)]
        [InlineData(GemElement.Water)]
        [InlineData(GemElement.Fire)]
        [InlineData(GemElement.Earth)]
        public void ElementShardGoesToItsOwnCounter(GemElement element)
        {
            var reward = new ClientRewardElementShard { Element = element, Quantity = 12 };
            reward.Reward(_user, SourceAndSinks.DailyRift);

            // Reflection finds every field whose name starts with "ElementShard". Only the counter
            // named after the element may hold the 12; all others must stay 0. The fields are read
            // as short.
            var counters = typeof(UserInventoryData).GetFields().Where(f => f.Name.StartsWith("ElementShard"));
            Assert.All(counters, f => Assert.Equal(f.Name == "ElementShard" + element ? 12 : 0, (short)f.GetValue(_user.InventoryData)));
            Assert.Equal("ElementShard" + element, reward.GetRewardType().ToString());
            // The analytics line uses the single label "ElementShard" whatever the element.
            Assert.Contains("Analytics Currency: DailyRift ElementShard 12", Output);
        }

        [Fact]
        public void VoidElementShardThrows()
        {
            var reward = new ClientRewardElementShard { Element = GemElement.Void, Quantity = 1 };
            // Void has no shard counter, so both applying the reward and asking for its type
            // throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => reward.Reward(_user, SourceAndSinks.Client));
            Assert.Throws<ArgumentOutOfRangeException>(() => reward.GetRewardType());
        }

        [Theory]
        [MemberData(nameof(Rewards))]
        public void RewardIsItsOwnAtomAndDescribesItself(ClientRewardBase reward, string text, bool rare, RewardType type)
        {
            // Assert.Single returns the only atom, and Assert.Same requires it to be this very
            // reward object, not a copy.
            Assert.Same(reward, Assert.Single(reward.GetAtomRewards()));
            Assert.Equal(text, reward.ToString());
            Assert.Equal(rare, reward.IsRareReward());
            Assert.Equal(type, reward.GetRewardType());
        }

        [Fact]
        public void EveryRewardClassRoundTrips()
        {
            var rewards = Rewards.Select(row => (ClientRewardBase)row[0]).ToList();
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            SerializeRewards(writer, rewards);
            // Flushing pushes all buffered bytes into the stream before it is rewound and read
            // back.
            writer.Flush();
            stream.Position = 0;
            var read = DeserializeRewards(new BinaryReader(stream));

            // The reader must end exactly at the stream's end, so it consumed every byte the
            // writer wrote and nothing more.
            Assert.Equal(stream.Length, stream.Position);
            Assert.Equal(rewards.Select(r => r.GetType()), read.Select(r => r.GetType()));
            Assert.Equal(rewards.Select(r => r.ToString()), read.Select(r => r.ToString()));
            // IsNew and DiamondCost do not show in ToString, so they are checked directly to prove
            // they survive serialization.
            Assert.True(((ClientRewardHeroCard)read[5]).IsNew);
            Assert.Equal(3, ((PurchasedItemGoldPack)read[9]).DiamondCost);
        }

        /// <summary>ClientRewardResources is abstract and has no subclass in the fragment.</summary>
        private class Bundle : ClientRewardResources
        {
            /// <summary>
            /// Yields the bundle itself as its single atom, in the same way the other reward
            /// classes are checked to behave.
            /// </summary>
            public override IEnumerable<ClientRewardBase> GetAtomRewards()
            {
                yield return this;
            }
        }

        [Fact]
        public void ResourceBundleAppliesPrintsAndSerializesEachCurrency()
        {
            var bundle = new Bundle { Diamond = 4, Mythril = 1, ElementShardGold = 2, ElementShardFire = 3 };
            bundle.Reward(_user, SourceAndSinks.Client);

            Assert.Equal(4, _user.InventoryData.Diamond);
            Assert.Equal(3, _user.InventoryData.ElementShardFire);
            // The gold and fire shards, 2 + 3, are logged together as one ElementShard amount of
            // 5.
            Assert.Contains("Analytics Currency: Client ElementShard 5", Output);
            // Only the non-zero currencies appear in the description, in the order shown.
            Assert.Equal("4 Diamond, 1 Mythril, 2 ElementShardGold, 3 ElementShardFire", bundle.ToString());
            Assert.Equal(bundle.ToString(), BinarySerializableExtensions.FromBytes<Bundle>(bundle.ToBytes()).ToString());
            Assert.True(new Bundle().HasNothing());
        }
    }
}
