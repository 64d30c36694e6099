/*
 * Shows a bundle offer with its current price and a "Was" price computed from it, and passes the
 * product out when Buy is tapped. Awake wires both buttons, and Setup fills the price texts and
 * stores the product that the Buy handler later passes on, so Setup should run before Buy can be
 * tapped. Both buttons remove the screen from the ScreenStack without a fade.
 */
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls.Button_Action_Listener;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class DoubleStaminaBundlePurchaseScreen : ScreenLogic
    {
        /// <summary>
        /// Multiplier applied to the current price to build the displayed "Was" price.
        /// </summary>
        private const float OriginalValue = 2;
        public IMarketPlaceProduct Product;
        [SerializeField]
        private Button _buttonBuy;
        [SerializeField]
        private Button _buttonClose;
        [SerializeField]
        private TMP_Text _oldPriceText;
        [SerializeField]
        private TMP_Text _newPriceText;
        /// <summary>
        /// Raised with the stored Product when Buy is tapped; the screen closes whether or not
        /// anyone subscribed.
        /// </summary>
        public Action<IMarketPlaceProduct> BuyProductClicked;

        void Awake() 
        {
            _buttonBuy.onClick.AddListener(OnButtonBuyClicked);
            _buttonClose.onClick.AddListener(OnbuttonCloseClicked);
        }

        public void Setup(IMarketPlaceProduct product) 
        {
            Product = product;
            _newPriceText.text = "Now Only " + product.ProductPrice;
            // The text before the first digit is treated as the currency prefix; -1 means the
            // price string has no digit, so no old price is shown.
            var index = MarketPlaceCommon.GetFirstDigitIndex(Product.ProductPrice);
            if (index == -1)
            {
                _oldPriceText.text = string.Empty;
            }
            else
            {
                var price = MarketPlaceCommon.GetPrice(product);
                // Doubling, flooring and adding 0.99 gives a price ending in .99, e.g. if GetPrice
                // returns 4.99 for "$4.99": 9.98 floors to 9, plus 0.99 gives 9.99, shown as "Was
                // $9.99".
                var oldPrice = Mathf.Floor(price * OriginalValue) + 0.99f;
                _oldPriceText.text = "Was " + Product.ProductPrice.Substring(0, index) + oldPrice.ToString("F2");
            }
        }

        private void OnbuttonCloseClicked() 
        {
            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
        }

        private void OnButtonBuyClicked() 
        {
            // Null check avoids invoking the delegate when no listener has been attached.
            if (BuyProductClicked != null)
            {
                BuyProductClicked(Product);
            }

            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
        }
    }
}
