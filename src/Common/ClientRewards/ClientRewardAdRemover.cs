namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    /// <summary>
    /// Base of the rewards that turn ads off.
    /// </summary>
    public abstract class ClientRewardAdRemover : ClientRewardBase
    {
        public override RewardType GetRewardType()
        {
            return RewardType.AdRemover;
        }
    }
}
