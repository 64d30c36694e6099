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
            return ResourceReward(pendingReward.RewardType, pendingReward.RewardQuantity)
                ?? throw new InvalidOperationException("Pending reward " + pendingReward.Id + " has no reward of type " + pendingReward.RewardType);
        }
    }
}
