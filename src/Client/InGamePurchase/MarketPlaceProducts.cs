using UnityEngine.Purchasing;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// A store product shown in the shop, priced in the store's own price text.
    /// </summary>
    public abstract class ProductRealMoney : IMarketPlaceProduct
    {
        protected ProductRealMoney(Product product)
        {
            Product = product;
        }

        public Product Product { get; private set; }

        public string ProductPrice
        {
            get { return Product.metadata.localizedPriceString; }
        }

        public string ProductContents
        {
            get { return Product.metadata.localizedDescription; }
        }

        public string BonusContents
        {
            get { return string.Empty; }
        }
    }

    public class ProductNewPlayerBundle : ProductRealMoney
    {
        public ProductNewPlayerBundle(Product product) : base(product)
        {
        }
    }

    public class ProductAdRemovalBundle : ProductRealMoney
    {
        public ProductAdRemovalBundle(Product product) : base(product)
        {
        }
    }

    public class ProductDoubleStaminaBundle : ProductRealMoney
    {
        public ProductDoubleStaminaBundle(Product product) : base(product)
        {
        }
    }

    public class ProductAdPlusStaminaBundle : ProductRealMoney
    {
        public ProductAdPlusStaminaBundle(Product product) : base(product)
        {
        }
    }

    /// <summary>
    /// The starter hero pack tile's product: the new-player bundle, locked until the campaign
    /// level that unlocks it is finished.
    /// </summary>
    public class ProductStarterRobotCardPack : ProductRealMoney
    {
        public ProductStarterRobotCardPack(Product product, bool locked) : base(product)
        {
            Locked = locked;
        }

        public bool Locked { get; private set; }
    }
}
