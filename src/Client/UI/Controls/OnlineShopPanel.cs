/*
 * Runs MainScreen's shop page and the real-money purchase flow behind it. Start wires each bundle
 * tile's click to open that bundle's purchase screen, and the screen's buy callback goes back
 * through BuyFromPurchaseScreen. BuyRealMoneyProduct wraps DoBuyRealMoneyProduct in a
 * PendingAction. That coroutine subscribes to UnityPurchaser's static result events, starts the
 * store purchase, waits until a handler reports a result, then unsubscribes. ShowHeroPacks
 * rebuilds the tiles from the store's product list and the user's offers; it runs on start, on
 * focus and when the purchaser finishes initialising.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// MainScreen's shop sub-panel. Its tiles show the store's bundles and the user's special
    /// offers; a bundle tile opens that bundle's purchase screen, whose Buy starts the store
    /// purchase.
    /// </summary>
    public class OnlineShopPanel : MainScreen.SubPanel
    {
        public Toggle ResourcesToggle;
        public Toggle DiamondPackToggle;

        public AdRemovalBundlePanel AdRemovalBundlePanel;
        public DoubleStaminaBundlePanel DoubleStaminaBundlePanel;
        /// <summary>
        /// Set in the inspector. Both tiles are handled like the public ones; only the field's
        /// access differs.
        /// </summary>
        [SerializeField]
        private AdPlusStaminaBundlePanel _adPlusStaminaBundlePanel;
        [SerializeField]
        private StarterRobotCardPackPanel _starterRobotCardPackPanel;

        /// <summary>
        /// ShowSpecialOffers fills these in list order. Panels beyond the number of offers get a
        /// null offer.
        /// </summary>
        public List<HeroCardSpecialOfferPanel> HeroCardSpecialOfferPanels = new List<HeroCardSpecialOfferPanel>();
        [SerializeField]
        private List<RareResourceSpecialOfferPanel> _rareResourceSpecialOfferPanels = new List<RareResourceSpecialOfferPanel>();

        /// <summary>
        /// The store's products, or none before the purchaser is initialised.
        /// </summary>
        public static Product[] Products
        {
            // Before initialisation this returns a new empty array, so every FindProduct call
            // returns null and every bundle tile is hidden.
            get { return UnityPurchaser.Instance != null ? UnityPurchaser.Instance.GetAllProducts() : new Product[0]; }
        }

        /// <summary>
        /// Buys the product from the store. The action ends when the store purchase has succeeded
        /// (PurchaseSuccessScreen is shown) or failed (the reason is shown).
        /// </summary>
        public static PendingAction BuyRealMoneyProduct(Product product)
        {
            // The action's name carries the store id. For example, an id ending in
            // "adremovalbundle" gives "Buy " followed by that id.
            return PendingAction.CreateNew("Buy " + product.definition.id, () => DoBuyRealMoneyProduct(product), null);
        }

        private static IEnumerator DoBuyRealMoneyProduct(Product product)
        {
            // Shared by the three handler closures below. Whichever handler runs first clears it,
            // which ends the wait loop.
            bool purchasing = true;

            Action<Product, List<ClientRewardBase>, Action> onSuccess = (purchasedProduct, rewards, rewardsCollected) =>
            {
                // StartCoroutine runs the push up to its first yield, so the screen is built, set
                // up and stacked before the flag is cleared. Only the fade-in continues
                // afterwards.
                ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PurchaseSuccessScreen>(
                    "Screens/PurchaseSuccessScreen/Screen",
                    screen =>
                    {
                        screen.Rewards = rewards;
                        screen.RewardSource = GlobalCommon.SourceAndSinks.Client;
                        screen.ShowTutorialBackToInventoryScreen = false;
                        // The success screen is asked to refresh the shop tiles only when a
                        // MainScreen exists to hold them.
                        screen.RefreshOnlineShopPanelProductPanels = MainScreen.Instance != null;
                        // The purchaser starts the next queued purchase once the rewards are collected.
                        screen.RewardsCollected = rewardsCollected;
                    }));
                purchasing = false;
            };
            Action<Product, string, Action> onFailed = (failedProduct, error, failureFlowFinished) =>
            {
                // failureFlowFinished becomes the popup's close action, so it runs only after the
                // player dismisses the popup and it has faded out.
                ScreenStack.Instance.PopupNoCloseButton("Purchase failed: " + error, "OK", failureFlowFinished);
                purchasing = false;
            };
            Action<string, string> onNetworkError = (error, errorDetails) =>
            {
                // The error details are not shown, and no action is attached, so nothing further
                // runs when this popup closes.
                ScreenStack.Instance.PopupNoCloseButton("Network error, please check you connection condition.", "OK");
                purchasing = false;
            };

            // The handlers are attached before the request, so a result raised during
            // PurchaseProduct itself is still caught.
            UnityPurchaser.PurchaseSuccessHandler += onSuccess;
            UnityPurchaser.PurchaseFailedHandler += onFailed;
            UnityPurchaser.NetworkErrorHandler += onNetworkError;

            UnityPurchaser.Instance.PurchaseProduct(product.definition.id);
            while (purchasing)
            {
                // Checks the flag once per frame.
                yield return null;
            }

            // Removing the handlers stops these closures from reacting to the results of later
            // purchases.
            UnityPurchaser.PurchaseSuccessHandler -= onSuccess;
            UnityPurchaser.PurchaseFailedHandler -= onFailed;
            UnityPurchaser.NetworkErrorHandler -= onNetworkError;
        }

        private void Start()
        {
            // These subscriptions are made once, in Start. ShowHeroPacks may run many times but
            // only calls Setup, so clicks never open duplicate screens.
            AdRemovalBundlePanel.BuyButtonClicked += OpenBundleScreen<AdRemovalBundlePurchaseScreen>("Screens/AdRemovalBundlePurchaseScreen/Screen",
                (screen, product) => { screen.Setup(product); screen.BuyProductClicked = BuyFromPurchaseScreen; });
            DoubleStaminaBundlePanel.BuyButtonClicked += OpenBundleScreen<DoubleStaminaBundlePurchaseScreen>("Screens/DoubleStaminaBundlePurchaseScreen/Screen",
                (screen, product) => { screen.Setup(product); screen.BuyProductClicked = BuyFromPurchaseScreen; });
            _adPlusStaminaBundlePanel.BuyButtonClicked += OpenBundleScreen<AdPlusStaminaBundlePurchaseScreen>("Screens/AdPlusStaminaBundlePurchaseScreen/Screen",
                (screen, product) => { screen.Setup(product); screen.BuyProductClicked = BuyFromPurchaseScreen; });

            // The store may finish initialising after the panel starts.
            UnityPurchaser.InitializedHandler += OnPurchaserInitialized;
            // Fills the tiles with whatever the store lists at start. OnPurchaserInitialized
            // repeats this once the store is ready.
            ShowHeroPacks();
        }

        private void OnDestroy()
        {
            // The event is static, so it would keep calling this panel after destruction unless it
            // is removed here.
            UnityPurchaser.InitializedHandler -= OnPurchaserInitialized;
        }

        public override void GettingFocus()
        {
            // Rebuilding on each focus picks up offers or store products that changed while
            // another page was shown.
            ShowHeroPacks();
        }

        public override void LostFocus()
        {
        }

        /// <summary>
        /// Sets up the tiles from the store's products and the user's special offers. A tile whose
        /// product the store does not list is hidden.
        /// </summary>
        public void ShowHeroPacks()
        {
            var adRemovalBundle = FindProduct("adremovalbundle");
            SetupBundlePanel(AdRemovalBundlePanel, adRemovalBundle == null ? null : new ProductAdRemovalBundle(adRemovalBundle));
            var doubleStaminaBundle = FindProduct("doublestaminabundle");
            SetupBundlePanel(DoubleStaminaBundlePanel, doubleStaminaBundle == null ? null : new ProductDoubleStaminaBundle(doubleStaminaBundle));
            var adPlusStaminaBundle = FindProduct("adplusstaminabundle");
            SetupBundlePanel(_adPlusStaminaBundlePanel, adPlusStaminaBundle == null ? null : new ProductAdPlusStaminaBundle(adPlusStaminaBundle));

            // The starter pack tile adds its listeners on every Setup, so it is set up only once.
            var newPlayerBundle = FindProduct("newplayerbundle");
            // The tile stays visible whenever the store lists the pack, including after its first
            // Setup.
            _starterRobotCardPackPanel.gameObject.SetActive(newPlayerBundle != null);
            // Product is null only until the first Setup, so the lock state is decided once. For
            // example, Area1 level 7, or any level of another race, gives an unlocked tile.
            if (newPlayerBundle != null && _starterRobotCardPackPanel.Product == null)
            {
                var campaign = ClientUserDataManager.Instance.UserData.Campaign;
                // Unlocked after finishing campaign level 1-6.
                var locked = campaign.Race == GlobalCommon.CampaignRace.Area1 && campaign.LevelOrder <= 6;
                _starterRobotCardPackPanel.Setup(new ProductStarterRobotCardPack(newPlayerBundle, locked));
            }

            ShowSpecialOffers();
        }

        private void ShowSpecialOffers()
        {
            var offers = ClientUserDataManager.Instance.UserData.UserSpecialOffers;
            // Where keeps the user data's order, so the first hero card offer always goes to the
            // first hero card panel.
            var heroCardOffers = offers.Where(o => o.RewardType == ClientRewardBase.RewardType.HeroCard).ToList();
            var rareResourceOffers = offers.Where(o => o.RewardType != ClientRewardBase.RewardType.HeroCard).ToList();

            for (int i = 0; i < HeroCardSpecialOfferPanels.Count; i++)
            {
                // For example, with three panels and one offer, panel 0 shows the offer and panels
                // 1 and 2 get null.
                HeroCardSpecialOfferPanels[i].Setup(i < heroCardOffers.Count ? heroCardOffers[i] : null);
                // This is assigned rather than added, so repeated rebuilds leave exactly one
                // callback on each panel.
                HeroCardSpecialOfferPanels[i].UserSpecialOffersRefreshed = OnUserSpecialOffersRefreshed;
            }

            for (int i = 0; i < _rareResourceSpecialOfferPanels.Count; i++)
            {
                _rareResourceSpecialOfferPanels[i].Setup(i < rareResourceOffers.Count ? rareResourceOffers[i] : null,
                    OnUserSpecialOffersRefreshed);
            }
        }

        private void OnUserSpecialOffersRefreshed(List<UserSpecialOfferData> specialOffers)
        {
            // The list passed in is ignored. The offers are read again from the user data.
            ShowSpecialOffers();
        }

        private void OnPurchaserInitialized(UnityPurchaser purchaser)
        {
            ShowHeroPacks();
        }

        private static Product FindProduct(string name)
        {
            // Takes the first product whose id contains the name as an ordinal, case-sensitive
            // substring. For example, "shop.adremovalbundle" matches "adremovalbundle".
            return Products.FirstOrDefault(p => p.definition.id.Contains(name));
        }

        private static void SetupBundlePanel(MarketPlaceProductPanel panel, IMarketPlaceProduct product)
        {
            // A bundle tile destroys itself on iPhone once its bundle is owned.
            if (panel == null)
            {
                return;
            }

            // A bundle the store does not list hides its tile. A listed bundle shows the tile and
            // sets it up again.
            panel.gameObject.SetActive(product != null);
            if (product != null)
            {
                panel.Setup(product);
            }
        }

        /// <summary>
        /// A tile's click: opens the bundle's purchase screen of type T (at its prefab path) and sets
        /// it up for the product with the screen's own typed calls.
        /// </summary>
        private static Action<IMarketPlaceProduct> OpenBundleScreen<T>(string prefabPath, Action<T, IMarketPlaceProduct> setup) where T : ScreenLogic
        {
            // The closure captures prefabPath and setup, so each click pushes a new screen. That
            // screen uses the popup fade from the top, is added to the stack, and leaves the
            // screen below visible.
            return product => ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<T>(
                prefabPath, screen => setup(screen, product), ScreenFade.FadeinTypes.ClassicPopup, true, true, false, null));
        }

        private static void BuyFromPurchaseScreen(IMarketPlaceProduct product)
        {
            // The purchase screen's product must be a ProductRealMoney, or the cast throws
            // InvalidCastException. Its store Product is the one that is bought.
            var pendingAction = BuyRealMoneyProduct(((ProductRealMoney) product).Product);
            // The loading circle is bound to the pending action, which ends when the purchase
            // succeeds or fails.
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }
    }
}
