namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    /// <summary>
    /// An item bought with diamonds.
    /// </summary>
    public interface IDiamondExchanged
    {
    }
}
