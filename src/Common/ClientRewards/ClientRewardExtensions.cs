namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public static class ClientRewardExtensions
    {
        /// <summary>
        /// True when both rewards give the same kind of thing, e.g. two gold rewards or two fire
        /// shard rewards, whatever their quantities.
        /// </summary>
        public static bool IsSameType(this ClientRewardBase reward, ClientRewardBase other)
        {
            return reward.GetRewardType() == other.GetRewardType();
        }
    }
}
