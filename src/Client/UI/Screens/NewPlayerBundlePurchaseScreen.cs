/*
 * Shows a time-limited new-player bundle offer with a live countdown, a current price and a
 * derived earlier price. Setup must be called with the product before the prices show, and
 * BuyProductClicked carries the purchase back to the caller. Update counts down from the account's
 * creation time and closes the screen once the offer window ends. Buy and close both remove the
 * screen, and the info button opens a hero details popup.
 */
using System;
using System.Collections.Generic;

using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using Scripts.Client.UI.BasicControls;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    using global::Assets.Scripts.Client.Common.User;
    using global::Assets.Scripts.Client.UI.Screens;

    using global::Common.Assets.Scripts.Common;

    public class NewPlayerBundlePurchaseScreen : ScreenLogic
    {
        public IMarketPlaceProduct Product;

        [SerializeField]
        private Button _buttonBuy;

        [SerializeField]
        private Button _buttonClose;

        [SerializeField]
        private TMP_Text _oldPriceText;

        [SerializeField]
        private TMP_Text _newPriceText;

        [SerializeField]
        private TMP_Text _countdownText;

        [SerializeField]
        private Button _buttonInfo;

        /// <summary>
        /// Multiplier for the "Was" price: the price times this, floored, plus 0.99.
        /// </summary>
        private const float OriginalValue = 2.5f;

        /// <summary>
        /// Set once the countdown reaches zero, so Update stops and the screen is removed only
        /// once.
        /// </summary>
        private bool _expired;

        /// <summary>
        /// Optional; the buy button invokes it with Product when it is set, and the screen closes
        /// either way.
        /// </summary>
        public Action<IMarketPlaceProduct> BuyProductClicked;

        private void Awake()
        {
            _buttonBuy.onClick.AddListener(this.OnButtonBuyClicked);
            _buttonClose.onClick.AddListener(this.OnbuttonCloseClicked);
            _buttonInfo.onClick.AddListener(this.OnButtonInfoClicked);
        }

        void Update()
        {
            if (_expired) return;

            // Elapsed time since the account was created, clamped at zero so a CreatedTime in the
            // future cannot lengthen the offer.
            var sessionTime = DateTime.UtcNow - ClientUserDataManager.Instance.UserData.CreatedTime;
            if (sessionTime < TimeSpan.Zero) sessionTime = TimeSpan.Zero;
            var duration = GlobalCommon.NewPlayerBundleValidDuration - sessionTime;
            // At or past the end, the text is cleared and buying is disabled before the screen
            // removes itself.
            if (duration <= TimeSpan.Zero)
            {
                _countdownText.text = string.Empty;
                _buttonBuy.interactable = false;
                _expired = true;

                ScreenStack.Instance.RemoveScreen(this);
            }
            else
            {
                // Hours are shown as a total, so 25 h 3 min 9 s left shows "Offer ends in
                // 25:03:09".
                _countdownText.text = string.Format("Offer ends in {0}:{1:00}:{2:00}", (int)duration.TotalHours, duration.Minutes, duration.Seconds);
            }
        }

        public void Setup(IMarketPlaceProduct product)
        {
            Product = product;
            _newPriceText.text = "Now Only " + product.ProductPrice;
            // With no digit in the price string (index -1), the old price is left blank.
            var digitIndex = MarketPlaceCommon.GetFirstDigitIndex(Product.ProductPrice);
            if (digitIndex == -1)
            {
                _oldPriceText.text = string.Empty;
            }
            else
            {
                var price = MarketPlaceCommon.GetPrice(product);
                // If GetPrice yields 1.99 for "$1.99", then 1.99 × 2.5 = 4.975, the floor is 4,
                // and adding 0.99 gives 4.99. The text keeps the part before the first digit,
                // giving "Was $4.99".
                var originalPrice = Mathf.Floor(price * OriginalValue) + 0.99f;
                _oldPriceText.text = "Was " + Product.ProductPrice.Substring(0, digitIndex) + originalPrice.ToString("F2");
            }
        }

        private void OnbuttonCloseClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }

        private void OnButtonBuyClicked()
        {
            // The callback runs before removal, so the caller can start the purchase while this
            // screen still exists.
            if (BuyProductClicked != null)
            {
                BuyProductClicked(Product);
            }

            ScreenStack.Instance.RemoveScreen(this);
        }

        private void OnButtonInfoClicked()
        {
            // Opens a details popup for a level 1 Common hero with four ability levels of 1,
            // marked undiscovered but with that overlay hidden.
            StartCoroutine(
                ScreenStack.Instance.PushScreenNew<HeroDetailsPopup>(
                    "HeroDetailsPopup/Screen",
                    popup =>
                    {
                        popup.HeroData = new HeroData()
                        {
                            OccupationName = "Player Hero HW2GO Robot",
                            HeroLevel = 1,
                            Tier = HeroTier.Common,
                            AbilityLevels = new List<int>() { 1, 1, 1, 1 }
                        };
                        popup.Undiscovered = true;
                        popup.HideUndiscoveredOverlay = true;
                    }));
        }
    }
}
