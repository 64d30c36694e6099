/*
 * Draws a store bundle tile whose whole area acts as the buy button. It shows the store price next
 * to a higher "Was" price derived from it. On iPhone, the tile destroys itself once the user has
 * both ad removal and double stamina.
 */
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    class AdPlusStaminaBundlePanel : MarketPlaceProductPanel
    {
        public Button WholeAreaButton;
        public TMP_Text PriceText;
        public TMP_Text OriginalPriceText;
        
        /// <summary>
        /// Multiplier applied to the numeric price to get the "Was" price.
        /// </summary>
        private const float OriginalValue = 2.5f;

        private void Awake()
        {
            WholeAreaButton.onClick.AddListener(OnButtonBuyClicked);
        }

        private void OnButtonBuyClicked()
        {
            FireBuyButtonClickedEvent();
        }

        public override void Setup(IMarketPlaceProduct product)
        {
            Product = product;
            PriceText.text = Product.ProductPrice;

            var firstDigitIndex = MarketPlaceCommon.GetFirstDigitIndex(Product.ProductPrice);
            // A result of -1 means the price string has no digit, so no "Was" price is shown.
            if (firstDigitIndex == -1)
            {
                OriginalPriceText.text = string.Empty;
            }
            else
            {
                var price = MarketPlaceCommon.GetPrice(product);
                // For example, a price of 1.99 gives Floor(4.975) = 4, plus 0.99, which is 4.99.
                // If the prefix before the first digit is "$", the label reads "Was $4.99".
                var originalPrice = Mathf.Floor(price*OriginalValue) + 0.99f;
                OriginalPriceText.text = ("Was " + Product.ProductPrice.Substring(0, firstDigitIndex) + originalPrice.ToString("F2"));
            }
        }

        private void Update()
        {
            // Checked every frame, and only in the iPhone player.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (ClientUserDataManager.Instance.UserData.AdRemoved && ClientUserDataManager.Instance.UserData.DoubleStamina)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
