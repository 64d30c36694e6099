/*
 * Shows the entry button for a new-player real-money bundle, with a countdown until the offer
 * lapses. The entry stays invisible and disabled until the store product whose id contains
 * "newplayerbundle" is found. It destroys itself once the player owns the robot hero or the offer
 * window has passed. Clicking opens the purchase screen, which routes a purchase through
 * OnlineShopPanel.BuyRealMoneyProduct.
 */
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class NewPlayerBundleEntry : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _parent;
        [SerializeField] private Button _buttonEntry;
        [SerializeField] private TMP_Text _countdownText;

        private Product _newPlayerBundleProduct;
        private bool _purchaseInProgress;

        private bool OwnHW2GO()
        {
            // Ownership is detected by the hero's occupation name in the local inventory.
            return ClientUserDataManager.Instance.UserData.InventoryHeroes.Any(ih => ih.OccupationName == "Player Hero HW2GO Robot");
        }

        public static bool OfferExpired(out TimeSpan countdown)
        {

            // A creation time in the future is clamped to zero elapsed, so the full duration
            // remains. With a 48-hour duration and 50 hours elapsed, countdown is -2 hours and
            // this returns true.
            var passed = DateTime.UtcNow - ClientUserDataManager.Instance.UserData.CreatedTime;
            if (passed < TimeSpan.Zero)
            {
                passed = TimeSpan.Zero;
            }
            countdown = GlobalCommon.NewPlayerBundleValidDuration - passed;

            return countdown <= TimeSpan.Zero;
        }

        private void Awake()
        {
            _buttonEntry.onClick.AddListener(OnButtonEntryClicked);
        }

        private void Start()
        {
            // Owners of the hero are removed before the first frame. Update repeats the check in
            // case the hero is gained later.
            if (OwnHW2GO())
            {
                Destroy(gameObject);
            }
        }

        private void OnButtonEntryClicked()
        {
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<NewPlayerBundlePurchaseScreen>("Screens/NewPlayerBundlePurchaseScreen/Screen",
                screen =>
                {
                    // Uses the product cached by Update. The button is only interactable after
                    // that lookup succeeds.
                    screen.Setup(new ProductNewPlayerBundle(_newPlayerBundleProduct));

                    screen.BuyProductClicked = product =>
                    {
                        // The cast assumes the purchase screen passes back the
                        // ProductNewPlayerBundle set up above.
                        PendingAction action = OnlineShopPanel.BuyRealMoneyProduct((product as ProductNewPlayerBundle).Product);
                        LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
                    };
                },
                ScreenFade.FadeinTypes.ClassicPopup, true, false, false, null));
        }

        private void Update()
        {
            if (OwnHW2GO())
            {
                Destroy(gameObject);
                return;
            }

            if (_newPlayerBundleProduct == null)
            {
                // The lookup is retried every frame until the store list contains a match, then
                // cached.
                _newPlayerBundleProduct = OnlineShopPanel.Products
                    .FirstOrDefault(p => p.definition.id.Contains("newplayerbundle"));
            }

            if (_newPlayerBundleProduct == null)
            {
                _parent.alpha = 0.0f;
                _buttonEntry.interactable = false;
                return;
            }

            _parent.alpha = 1.0f;
            _buttonEntry.interactable = true;

            TimeSpan countdown;
            if (OfferExpired(out countdown))
            {
                Destroy(gameObject);
                return;
            }

            // Total hours are used, so 30 hours 4 minutes 5 seconds shows as "30:04:05" rather
            // than rolling into days.
            _countdownText.text = string.Format("{0}:{1:00}:{2:00}", (int)countdown.TotalHours, countdown.Minutes, countdown.Seconds);
        }
    }
}
