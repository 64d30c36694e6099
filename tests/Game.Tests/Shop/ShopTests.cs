using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Game.Tests.Ui;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.Tests;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Shop
{
    /// <summary>
    /// J8, J11, J12 and TestUnityPurchaser (J24): the store purchaser, the bundle tiles and screens,
    /// and the purchase success screen. The billing stand-in answers unpaid.
    /// </summary>
    public class ShopTests : EngineTestBase
    {
        [Fact]
        public void TestUnityPurchaserEnablesButtonThenPurchaseEndsUnpaid()
        {
            var test = PrefabDescriptions.Create<TestUnityPurchaser>();
            EngineLoop.RunFrame();
            Assert.False(test.ButtonPurchase.interactable);

            EngineLoop.RunUntilIdle();
            Assert.True(test.ButtonPurchase.interactable);
            Assert.True(UnityPurchaser.Instance.Initialized);

            test.ButtonPurchase.onClick.Invoke();
            Assert.False(test.ButtonPurchase.interactable);
            Assert.True(UnityPurchaser.Instance.PurchaseInProgress);

            EngineLoop.RunUntilIdle();
            Assert.True(test.ButtonPurchase.interactable);
            Assert.False(UnityPurchaser.Instance.PurchaseInProgress);
            Assert.Contains("Failed to buy product because PaymentDeclined", Output);
        }

        [Fact]
        public void BundleTilesShowStorePriceAndWasPriceAndBuyEndsUnpaid()
        {
            UnityPurchaser.Initialize();
            var stack = ScreenStack.Instance;
            var shop = PrefabDescriptions.Create<OnlineShopPanel>();
            EngineLoop.RunUntilIdle();

            Assert.Equal("$2.99", shop.AdRemovalBundlePanel.PriceText.text);
            Assert.Equal("Was $5.99", shop.AdRemovalBundlePanel.OriginalPriceText.text);
            Assert.Equal("$4.99", shop.DoubleStaminaBundlePanel.PriceText.text);
            Assert.Equal("Was $9.99", shop.DoubleStaminaBundlePanel.OriginalPriceText.text);

            shop.AdRemovalBundlePanel.WholeAreaButton.onClick.Invoke();
            EngineLoop.RunUntilIdle();
            Assert.NotNull(stack.GetScreen<AdRemovalBundlePurchaseScreen>());
            Assert.Equal("Now Only $2.99", TextOf("_newPriceText"));

            Assert.True(EngineLoop.Click("_buttonBuy"));
            EngineLoop.RunUntilIdle();
            Assert.Contains("Purchase failed: PaymentDeclined", Output);
            Assert.True(UnityPurchaser.Instance.PurchaseInProgress);

            // Closing the failure popup ends the failure flow.
            Assert.True(EngineLoop.Click("ButtonClose"));
            EngineLoop.RunUntilIdle();
            Assert.False(UnityPurchaser.Instance.PurchaseInProgress);
        }

        [Fact]
        public void GetPriceReadsTheNumberAfterTheCurrencyPrefix()
        {
            Assert.Equal(-1, MarketPlaceCommon.GetFirstDigitIndex("Free"));
            Assert.Equal(3, MarketPlaceCommon.GetFirstDigitIndex("US$5.99"));
            Assert.Equal(5.99f, MarketPlaceCommon.GetPrice(new PricedProduct("US$5.99")));
        }

        [Fact]
        public void PurchaseSuccessGrantsRewardsThenShowsHomeButton()
        {
            var collected = false;
            var reward = new ClientRewardGold { Quantity = 500 };
            var gold = ClientUserDataManager.Instance.UserData.InventoryData.Gold;
            var stack = ScreenStack.Instance;
            stack.StartCoroutine(stack.PushScreenNew<PurchaseSuccessScreen>("Screens/PurchaseSuccessScreen/Screen", screen =>
            {
                screen.Rewards = new List<ClientRewardBase> { reward };
                screen.RewardsCollected = () => collected = true;
            }));
            EngineLoop.RunFor(5);

            var successScreen = stack.GetScreen<PurchaseSuccessScreen>();
            Assert.Equal(gold + 500, ClientUserDataManager.Instance.UserData.InventoryData.Gold);
            Assert.True(successScreen.HomeButton.gameObject.activeSelf);

            successScreen.HomeButton.onClick.Invoke();
            Assert.True(collected);
        }

        private class PricedProduct : IMarketPlaceProduct
        {
            public PricedProduct(string price)
            {
                ProductPrice = price;
            }

            public string ProductPrice { get; private set; }

            public string ProductContents
            {
                get { return string.Empty; }
            }

            public string BonusContents
            {
                get { return string.Empty; }
            }
        }
    }
}
