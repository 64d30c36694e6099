using System;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    /// <summary>
    /// Base of the shop tiles: Setup shows a product, and a click on the tile reports the product
    /// through BuyButtonClicked.
    /// </summary>
    public abstract class MarketPlaceProductPanel : MonoBehaviour
    {
        public IMarketPlaceProduct Product { get; protected set; }

        public event Action<IMarketPlaceProduct> BuyButtonClicked;

        public abstract void Setup(IMarketPlaceProduct product);

        protected void FireBuyButtonClickedEvent()
        {
            if (BuyButtonClicked != null)
            {
                BuyButtonClicked(Product);
            }
        }
    }
}
