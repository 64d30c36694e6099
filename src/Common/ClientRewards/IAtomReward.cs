namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    /// <summary>
    /// A reward that does not split further and carries one quantity.
    /// </summary>
    public interface IAtomReward
    {
        int TheQuantity { get; }
    }
}
