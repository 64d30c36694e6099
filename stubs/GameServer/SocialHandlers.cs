// Part of the game server stand-in (stubs/GameServer): claiming pending rewards (leaderboard prizes and gifts).
using System;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        /// <summary>
        /// Grants the named pending rewards of the user's record and drops them from it; answers
        /// Result with the rewards granted, which PendingRewardScreen grants again on the client's copy.
        /// An id the user does not have fails the whole claim before anything changes.
        /// </summary>
        public ClaimPendingUserRewardMessage.ResponseData OnClaimPendingUserReward(UserData user,
            ClaimPendingUserRewardMessage.RequestData request)
        {
            var claimed = request.PendingRewardIds.ConvertAll(id => user.UserPendingRewards.Find(r => r.Id == id));
            if (claimed.Contains(null))
            {
                throw new InvalidOperationException("No such pending reward");
            }

            var response = new ClaimPendingUserRewardMessage.ResponseData { Result = true };
            foreach (var pendingReward in claimed)
            {
                var reward = CreatePendingReward(pendingReward);
                reward.Reward(user, pendingReward.RewardSource < ClientRewardBase.RewardSource.FeedbackBonus
                    ? GlobalCommon.SourceAndSinks.Source_Leaderboards
                    : GlobalCommon.SourceAndSinks.Client);
                user.UserPendingRewards.Remove(pendingReward);
                response.Rewards.Add(reward);
            }
            Print(string.Format("User {0} claimed pending rewards {1}", user.UserId, string.Join(", ", request.PendingRewardIds)));
            return response;
        }

        /// <summary>
        /// The reward of a pending entry, for the types PendingRewardScreen shows but hero cards (a
        /// pending entry does not say which hero).
        /// </summary>
        private static ClientRewardBase CreatePendingReward(UserPendingRewardData pendingReward)
        {
            var quantity = pendingReward.RewardQuantity;
            switch (pendingReward.RewardType)
            {
                case ClientRewardBase.RewardType.Gold:
                    return new ClientRewardGold { Quantity = quantity };
                case ClientRewardBase.RewardType.Diamond:
                    return new ClientRewardDiamond { Quantity = quantity };
                case ClientRewardBase.RewardType.Mythril:
                    return new ClientRewardMythril { Quantity = (short)quantity };
                case ClientRewardBase.RewardType.ElementShardGold:
                    return new ClientRewardElementShard { Element = GlobalCommon.GemElement.Gold, Quantity = (short)quantity };
                case ClientRewardBase.RewardType.ElementShardWood:
                    return new ClientRewardElementShard { Element = GlobalCommon.GemElement.Wood, Quantity = (short)quantity };
                case ClientRewardBase.RewardType.ElementShardWater:
                    return new ClientRewardElementShard { Element = GlobalCommon.GemElement.Water, Quantity = (short)quantity };
                case ClientRewardBase.RewardType.ElementShardFire:
                    return new ClientRewardElementShard { Element = GlobalCommon.GemElement.Fire, Quantity = (short)quantity };
                case ClientRewardBase.RewardType.ElementShardEarth:
                    return new ClientRewardElementShard { Element = GlobalCommon.GemElement.Earth, Quantity = (short)quantity };
                default:
                    throw new InvalidOperationException("Pending reward " + pendingReward.Id + " has no reward of type " + pendingReward.RewardType);
            }
        }
    }
}
