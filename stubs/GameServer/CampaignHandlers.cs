// Stand-in for the game's server (part of the game server stand-in): campaign and daily-rift fights, their rewards, and diamond exchanges.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Configs;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.GamePlay.Hero;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace GameServerStandIn
{
    /// <summary>
    /// A fight the server let a user join: the level, the shards its monsters drop, and once it has
    /// ended the extra reward an ad or COLLECT can still claim (its id is the fight id).
    /// </summary>
    public class CampaignFightRecord
    {
        public int FightId;
        public int UserId;
        public CampaignRace Race;
        public int LevelOrder;
        public List<int> ElementShardDrops = new List<int>();
        public GemElement ElementShardElement;
        public bool Ended;
        public byte[] ExtraReward;
    }

    public partial class UsersFile
    {
        public int LastCampaignFightId;
        public List<CampaignFightRecord> CampaignFights = new List<CampaignFightRecord>();
    }

    public partial class GameServer
    {
        /// <summary>
        /// "exchange 1 diamond for 2 stamina" (NoStaminaPopup): the stamina of one small refill.
        /// </summary>
        private const int SmallStaminaRefillStamina = 2;

        private readonly System.Random _random = new System.Random();

        /// <summary>
        /// A fight takes one stamina, as the client takes it on success; at 0 the join is refused
        /// with a message the client shows. The user's older fights (and their unclaimed extra
        /// rewards) end here.
        /// </summary>
        public JoinCampaignFightMessage.ResponseData OnJoinCampaignFight(UserData user, JoinCampaignFightMessage.RequestData request)
        {
            var level = LevelConfig(request.Race, request.LevelOrder);
            if (user.CurrentStamina <= 0)
            {
                return new JoinCampaignFightMessage.ResponseData { Result = false, ErrorMessage = "Your heroes have depleted their stamina!" };
            }

            user.CurrentStamina--;
            File.CampaignFights.RemoveAll(f => f.UserId == user.UserId);
            var fight = new CampaignFightRecord
            {
                FightId = ++File.LastCampaignFightId,
                UserId = user.UserId,
                Race = request.Race,
                LevelOrder = request.LevelOrder,
                ElementShardElement = level.ElementShardDropElement,
                // One entry per monster, wave by wave: 1 when it drops a shard.
                ElementShardDrops = level.Waves.SelectMany(w => w)
                    .Select(m => _random.Next(10000) < level.ElementShardDropRateOf10000 ? 1 : 0).ToList(),
            };
            File.CampaignFights.Add(fight);
            Print(string.Format("User {0} joins fight {1} on {2} {3}, stamina left {4}", user.UserId, fight.FightId,
                fight.Race, fight.LevelOrder, user.CurrentStamina));

            return new JoinCampaignFightMessage.ResponseData
            {
                Result = true,
                FightId = fight.FightId,
                MonsterElementShardDrops = fight.ElementShardDrops,
                ElementShardElement = fight.ElementShardElement,
            };
        }

        /// <summary>
        /// Grants the won fight's loot: the first-time loot on the user's current level, the
        /// afterwards loot on a replay (daily-rift counts scaled by DailyCampaignLootDrop), plus the
        /// monsters' shards. The current level also moves the progress on. The extra reward is as
        /// much gold again.
        /// </summary>
        public ReportCampaignFightEndMessage.ResponseData OnReportCampaignFightEnd(UserData user, ReportCampaignFightEndMessage.RequestData request)
        {
            var fight = File.CampaignFights.FirstOrDefault(f => f.FightId == request.FightId && f.UserId == user.UserId && !f.Ended);
            if (fight == null)
            {
                throw new InvalidOperationException("No running fight " + request.FightId);
            }

            var level = LevelConfig(fight.Race, fight.LevelOrder);
            var isDaily = fight.Race >= CampaignRace.RaceDaily;
            var firstTime = isDaily
                ? user.DailyCampaign.Race == fight.Race && user.DailyCampaign.LevelOrder == fight.LevelOrder && !user.DailyCampaign.Finished
                : user.Campaign.Race == fight.Race && user.Campaign.LevelOrder == fight.LevelOrder;
            var source = isDaily ? SourceAndSinks.DailyRift : SourceAndSinks.Campaign;

            var response = new ReportCampaignFightEndMessage.ResponseData();
            foreach (var loot in firstTime ? level.LootDropsFirstTime : level.LootDropsAfterwards)
            {
                var count = _random.Next(loot.MinDropCount, loot.MaxDropCount + 1);
                if (isDaily)
                {
                    count = DailyCampaignLootDrop.GetLootDropCount(user.DailyCampaign.HeroTotalLevel, count);
                }
                var reward = LootReward(user, loot, count, fight.Race);
                if (reward != null)
                {
                    // Granted at once, so a later hero-card drop sees the hero as owned.
                    reward.Reward(user, source);
                    response.Rewards.Add(reward);
                }
            }

            var shards = fight.ElementShardDrops.Sum();
            if (shards > 0 && fight.ElementShardElement != GemElement.Void)
            {
                var shardReward = new ClientRewardElementShard { Element = fight.ElementShardElement, Quantity = (short)shards };
                shardReward.Reward(user, source);
                response.Rewards.Add(shardReward);
            }

            if (isDaily)
            {
                if (firstTime)
                {
                    if (CampaignLevelConfigs.ContainsKey(fight.Race) && CampaignLevelConfigs[fight.Race].ContainsKey(fight.LevelOrder + 1))
                        user.DailyCampaign.LevelOrder = fight.LevelOrder + 1;
                    else
                        user.DailyCampaign.Finished = true;
                }
                response.DailyCampaignData = user.DailyCampaign;
            }
            else
            {
                Dictionary<int, int> stars;
                if (!user.Campaign.StarCountMap.TryGetValue(fight.Race, out stars))
                {
                    stars = new Dictionary<int, int>();
                    user.Campaign.StarCountMap.Add(fight.Race, stars);
                }
                int oldStars;
                stars.TryGetValue(fight.LevelOrder, out oldStars);
                stars[fight.LevelOrder] = Math.Max(oldStars, request.StarCount);

                if (firstTime)
                {
                    CampaignRace nextRace;
                    int nextLevelOrder;
                    GamePlayConfigManager.Instance.ProceedToNextLevel(fight.Race, fight.LevelOrder, out nextRace, out nextLevelOrder);
                    user.Campaign.Race = nextRace;
                    user.Campaign.LevelOrder = nextLevelOrder;
                }
                response.CampaignData = user.Campaign;
            }

            var gold = response.Rewards.OfType<ClientRewardGold>().FirstOrDefault();
            response.ExtraRewards = gold != null ? new ClientRewardGold { Quantity = gold.Quantity } : (ClientRewardBase)new ClientRewardNothing();
            response.DbExtraRewardId = fight.FightId;
            response.PendingRewards = user.UserPendingRewards;

            fight.Ended = true;
            fight.ExtraReward = RewardBytes(response.ExtraRewards);
            Print(string.Format("User {0} won fight {1} ({2}, {3} stars): {4}; extra {5}", user.UserId, fight.FightId,
                firstTime ? "first time" : "again", request.StarCount, string.Join(", ", response.Rewards), response.ExtraRewards));
            return response;
        }

        /// <summary>
        /// Grants an ended fight's extra reward once.
        /// </summary>
        public WatchAdsAfterFightMessage.ResponseData OnWatchAdsAfterFight(UserData user, WatchAdsAfterFightMessage.RequestData request)
        {
            var fight = File.CampaignFights.FirstOrDefault(f => f.FightId == request.ExtraRewardId && f.UserId == user.UserId && f.Ended);
            if (fight == null)
            {
                return new WatchAdsAfterFightMessage.ResponseData { Result = false, ErrorMessage = "This reward is no longer available." };
            }

            var reward = RewardFromBytes(fight.ExtraReward);
            reward.Reward(user, fight.Race >= CampaignRace.RaceDaily ? SourceAndSinks.DailyRift : SourceAndSinks.Campaign);
            File.CampaignFights.Remove(fight);
            Print(string.Format("User {0} collects the extra reward of fight {1}: {2}", user.UserId, fight.FightId, reward));
            return new WatchAdsAfterFightMessage.ResponseData { Result = true };
        }

        /// <summary>
        /// Sells a gold pack or a small stamina refill at its PurchaseCommon price, with its content
        /// plus bonus. The reward takes the diamonds again when the client applies it.
        /// </summary>
        public ExchangeDiamondForProductMessage.ResponseData OnExchangeDiamondForProduct(UserData user, ExchangeDiamondForProductMessage.RequestData request)
        {
            var price = PurchaseCommon.ExchangeProductPriceMap[request.ProductType];
            var content = PurchaseCommon.ExchangeProductContentMap[request.ProductType] + PurchaseCommon.ExchangeProductBonusContentMap[request.ProductType];
            if (user.InventoryData.Diamond < price)
            {
                throw new InvalidOperationException(string.Format("Not enough diamonds: {0} costs {1}", request.ProductType, price));
            }

            ClientRewardBase reward;
            switch (request.ProductType)
            {
                case PurchaseCommon.ExchangeProductType.GoldPackSmall:
                case PurchaseCommon.ExchangeProductType.GoldPackMedium:
                case PurchaseCommon.ExchangeProductType.GoldPackLarge:
                case PurchaseCommon.ExchangeProductType.GoldPackSuper:
                    reward = new PurchasedItemGoldPack { Quantity = content, DiamondCost = price };
                    user.InventoryData.Gold += content;
                    break;
                case PurchaseCommon.ExchangeProductType.SmallStaminaRefill:
                    reward = new PurchasedItemStaminaRefill { Stamina = (short)(content * SmallStaminaRefillStamina), DiamondCost = price };
                    user.CurrentStamina += content * SmallStaminaRefillStamina;
                    break;
                default:
                    throw new InvalidOperationException(request.ProductType + " is not sold for diamonds");
            }

            user.InventoryData.Diamond -= price;
            Print(string.Format("User {0} exchanges {1} diamonds for {2}", user.UserId, price, reward));
            return new ExchangeDiamondForProductMessage.ResponseData { Reward = reward };
        }

        private static Dictionary<CampaignRace, Dictionary<int, CampaignLevelConfig>> CampaignLevelConfigs
        {
            get { return GamePlayConfigManager.Instance.CampaignLevelConfigs; }
        }

        private static CampaignLevelConfig LevelConfig(CampaignRace race, int levelOrder)
        {
            Dictionary<int, CampaignLevelConfig> levels;
            if (!CampaignLevelConfigs.TryGetValue(race, out levels) || !levels.ContainsKey(levelOrder))
            {
                throw new InvalidOperationException(string.Format("No level {0} {1}", race, levelOrder));
            }
            return levels[levelOrder];
        }

        /// <summary>
        /// The reward of one loot entry, or null when it cannot drop (no owned hero for a
        /// RandomOwnedHeroCard).
        /// </summary>
        private ClientRewardBase LootReward(UserData user, LootDropItemData loot, int count, CampaignRace race)
        {
            // The resource loot types carry the reward types' names.
            ClientRewardBase.RewardType rewardType;
            if (Enum.TryParse(loot.LootType.ToString(), out rewardType))
            {
                return ResourceReward(rewardType, count);
            }

            // Hero cards drop from the heroes found in an area; RandomAreaHeroCard only from this
            // race's area ("Area 1" for Area1).
            var owned = user.InventoryHeroes.Select(h => h.OccupationName).ToList();
            var droppable = HeroFactory.Instance.OccupationMap.Values
                .Where(o => o.OccupationName.StartsWith("Player Hero") && o.DropArea.StartsWith("Area "))
                .Select(o => o.OccupationName).ToList();
            List<string> candidates;
            switch (loot.LootType)
            {
                case LootDropType.FixedHeroCard:
                    candidates = new List<string> { loot.OccupationName };
                    break;
                case LootDropType.RandomOwnedHeroCard:
                    candidates = owned;
                    break;
                case LootDropType.RandomNewHeroCard:
                    // Once every hero is owned, a new-hero drop gives an owned one.
                    candidates = droppable.Except(owned).ToList();
                    if (candidates.Count == 0)
                        candidates = owned;
                    break;
                case LootDropType.RandomAreaHeroCard:
                    candidates = droppable.Where(n => HeroFactory.Instance.OccupationMap[n].DropArea == "Area " + (1 + (int)race)).ToList();
                    break;
                default:
                    candidates = droppable;
                    break;
            }
            if (candidates.Count == 0)
            {
                return null;
            }

            var occupationName = candidates[_random.Next(candidates.Count)];
            var hero = user.InventoryHeroes.FirstOrDefault(h => h.OccupationName == occupationName);
            return new ClientRewardHeroCard
            {
                Quantity = count,
                IsNew = hero == null,
                HeroData = hero != null
                    ? new UserHeroData(hero)
                    : new UserHeroData
                    {
                        OccupationName = occupationName,
                        HeroLevel = 1,
                        Tier = HeroTier.Original,
                        AbilityLevels = HeroFactory.Instance.GetHeroOccupation(occupationName).AbilitySlots.Select(a => 0).ToList(),
                        CardCount = count,
                    },
            };
        }

        /// <summary>
        /// The reward of a resource type (gold, diamonds, Mythril or a shard) in that quantity, or
        /// null for any other type.
        /// </summary>
        private static ClientRewardBase ResourceReward(ClientRewardBase.RewardType rewardType, int quantity)
        {
            switch (rewardType)
            {
                case ClientRewardBase.RewardType.Gold:
                    return new ClientRewardGold { Quantity = quantity };
                case ClientRewardBase.RewardType.Diamond:
                    return new ClientRewardDiamond { Quantity = quantity };
                case ClientRewardBase.RewardType.Mythril:
                    return new ClientRewardMythril { Quantity = (short)quantity };
                case ClientRewardBase.RewardType.ElementShardGold:
                case ClientRewardBase.RewardType.ElementShardWood:
                case ClientRewardBase.RewardType.ElementShardWater:
                case ClientRewardBase.RewardType.ElementShardFire:
                case ClientRewardBase.RewardType.ElementShardEarth:
                    // The shard types follow the elements' order from Gold on.
                    return new ClientRewardElementShard { Element = GemElement.Gold + (rewardType - ClientRewardBase.RewardType.ElementShardGold), Quantity = (short)quantity };
                default:
                    return null;
            }
        }

        private static byte[] RewardBytes(ClientRewardBase reward)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    ClientRewardBase.SerializeReward(writer, reward);
                }
                return stream.ToArray();
            }
        }

        private static ClientRewardBase RewardFromBytes(byte[] bytes)
        {
            using (var reader = new BinaryReader(new MemoryStream(bytes)))
            {
                return ClientRewardBase.DeserializeReward(reader);
            }
        }
    }
}
