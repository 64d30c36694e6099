namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// What a shop tile or offer screen shows of a product: its price and contents as display text.
    /// </summary>
    public interface IMarketPlaceProduct
    {
        string ProductPrice { get; }

        string ProductContents { get; }

        string BonusContents { get; }
    }
}
