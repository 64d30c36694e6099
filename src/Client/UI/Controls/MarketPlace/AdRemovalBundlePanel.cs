/*
 * Draws the ad-removal bundle tile, whose whole area acts as the buy button. It shows the store
 * price beside a "Was" price of roughly double. On iPhone, the tile destroys itself once the
 * user's data shows that ads are removed.
 */
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public class AdRemovalBundlePanel : MarketPlaceProductPanel
    {
        public Button WholeAreaButton;
        public TMP_Text PriceText;
        public TMP_Text OriginalPriceText;

        /// <summary>
        /// Multiplier applied to the numeric price to get the "Was" price.
        /// </summary>
        private const float OriginalValue = 2f;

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
            // A result of -1 means the price string has no digit, so the "Was" label is left
            // blank.
            if (firstDigitIndex == -1)
            {
                OriginalPriceText.text = string.Empty;
            }
            else
            {
                var price = MarketPlaceCommon.GetPrice(product);
                // For example, a price of 1.99 gives Floor(3.98) = 3, plus 0.99, which is 3.99.
                // The text before the first digit, such as a currency sign, is kept as the prefix.
                var originalPrice = Mathf.Floor(price * OriginalValue) + 0.99f;
                OriginalPriceText.text = ("Was " + Product.ProductPrice.Substring(0, firstDigitIndex) + originalPrice.ToString("F2"));
            }
        }

        private void Update()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Checked every frame, and only in the iPhone player, so on other platforms the
                // tile stays after purchase.
                if (ClientUserDataManager.Instance.UserData.AdRemoved)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
