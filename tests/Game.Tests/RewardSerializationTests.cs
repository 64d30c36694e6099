using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using Xunit;

namespace Game.Tests
{
    public class RewardSerializationTests
    {
        [Fact]
        public void RewardListKeepsEveryTypeAndValue()
        {
            var rewards = new List<ClientRewardBase>
            {
                new ClientRewardGold { Quantity = 1500 },
                new ClientRewardHeroCard
                {
                    Quantity = 3,
                    IsNew = true,
                    HeroData = new UserHeroData
                    {
                        OccupationName = "Player Hero Yi",
                        HeroLevel = 7,
                        Tier = HeroTier.Rare,
                        AbilityLevels = new List<int> { 2, 1, 1, 3 },
                        Experience = 420,
                        CardCount = 5
                    }
                },
                new ClientRewardElementShard { Element = GlobalCommon.GemElement.Fire, Quantity = 12 }
            };

            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            ClientRewardBase.SerializeRewards(writer, rewards);
            writer.Flush();
            stream.Position = 0;
            var read = ClientRewardBase.DeserializeRewards(new BinaryReader(stream));

            Assert.Equal(3, read.Count);
            Assert.Equal(stream.Length, stream.Position);

            var gold = Assert.IsType<ClientRewardGold>(read[0]);
            Assert.Equal(1500, gold.Quantity);

            var heroCard = Assert.IsType<ClientRewardHeroCard>(read[1]);
            Assert.Equal(3, heroCard.Quantity);
            Assert.True(heroCard.IsNew);
            Assert.Equal("Player Hero Yi", heroCard.HeroData.OccupationName);
            Assert.Equal(7, heroCard.HeroData.HeroLevel);
            Assert.Equal(HeroTier.Rare, heroCard.HeroData.Tier);
            Assert.Equal(new List<int> { 2, 1, 1, 3 }, heroCard.HeroData.AbilityLevels);
            Assert.Equal(420, heroCard.HeroData.Experience);
            Assert.Equal(5, heroCard.HeroData.CardCount);

            var shard = Assert.IsType<ClientRewardElementShard>(read[2]);
            Assert.Equal(GlobalCommon.GemElement.Fire, shard.Element);
            Assert.Equal(12, shard.Quantity);
        }
    }
}
