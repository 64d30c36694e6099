/*
 * Shows a discounted bundle offer. Setup prints the store price as the current price and derives a
 * higher "was" price from it. The buy button passes the product to BuyProductClicked, if set, and
 * removes the screen; the close button removes it without the callback.
 */
using System;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    class AdPlusStaminaBundlePurchaseScreen : ScreenLogic
    {
        /// <summary>
        /// Multiplier applied to the real price to invent the struck-through original.
        /// </summary>
        private const float OriginalValue = 2.5f;
        public IMarketPlaceProduct Product;

        [SerializeField]
        private Button _buttonBuy;

        [SerializeField] 
        private Button _buttonClose;

        [SerializeField] 
        private TMP_Text _oldPriceText;

        [SerializeField]
        private TMP_Text _newPriceText;

        public Action<IMarketPlaceProduct> BuyProductClicked;

        private void Awake()
        {
            _buttonBuy.onClick.AddListener(OnButtonBuyClicked);
            _buttonClose.onClick.AddListener(OnbuttonCloseClicked);
        }

        public void Setup(IMarketPlaceProduct product)
        {
            Product = product;

            _newPriceText.text = "Now Only " + product.ProductPrice;

            // Characters before the first digit are kept as the currency prefix; a price with no
            // digit (-1) leaves the old price blank.
            var firstDigitIndex = MarketPlaceCommon.GetFirstDigitIndex(Product.ProductPrice);
            if (firstDigitIndex == -1)
            {
                _oldPriceText.text = string.Empty;
            }
            else
            {
                var realPrice = MarketPlaceCommon.GetPrice(product);
                // Example: a real price of 1.99 gives 1.99 * 2.5 = 4.975, floored to 4 plus 0.99,
                // so "$1.99" shows "Was $4.99".
                var oldPrice = Mathf.Floor(realPrice * OriginalValue) + 0.99f;
                _oldPriceText.text = "Was " + Product.ProductPrice.Substring(0, firstDigitIndex) + oldPrice.ToString("F2"); 
            }
        }

        private void OnbuttonCloseClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }

        private void OnButtonBuyClicked()
        {
            if (BuyProductClicked != null)
            {
                BuyProductClicked(Product);
            }

            // The screen closes whether or not a listener handled the purchase.
            ScreenStack.Instance.RemoveScreen(this);
        }
    }
}
