/*
 * An empty reward. Reward does nothing, nothing is stored after the type name, IsRareReward stays
 * false, and GetRewardType reports ComboRewards. It does not implement IAtomReward.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public class ClientRewardNothing : ClientRewardBase
    {
        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
        }

        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            yield return this;
        }

        public override string ToString()
        {
            return "Nothing";
        }

        public override RewardType GetRewardType()
        {
            return RewardType.ComboRewards;
        }
    }
}
