using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.Screens;
using Common.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.Tests;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Shop
{
    /// <summary>
    /// TestUnityPurchaser, the store purchaser, the bundle tiles and screens,
    /// the special offers and the purchase success screen. The billing stand-in answers unpaid unless a
    /// test pays through its hook; the server stand-in accepts no receipt.
    /// </summary>
    public class ShopTests : ServerTestBase
    {
        [Fact]
        public void TestUnityPurchaserEnablesButtonThenPurchaseEndsUnpaid()
        {
            var test = PrefabDescriptions.Create<TestUnityPurchaser>();
            // After a single frame the purchaser is not yet initialized, so the button is still
            // disabled; only running until idle finishes initialization and enables it.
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
            // Prices on the tiles come from the initialized purchaser; each tile shows the store
            // price and a separate "Was" price.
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
            // The purchase screen repeats its tile's store price.
            Assert.Equal("Now Only $2.99", TextOf("_newPriceText"));

            Assert.True(EngineLoop.Click("_buttonBuy"));
            EngineLoop.RunUntilIdle();
            Assert.Contains("Purchase failed: PaymentDeclined", Output);
            // A declined payment leaves PurchaseInProgress set while the failure popup is open, so
            // any later purchase would wait in the queue.
            Assert.True(UnityPurchaser.Instance.PurchaseInProgress);

            // Closing the failure popup ends the failure flow.
            Assert.True(EngineLoop.Click("ButtonClose"));
            EngineLoop.RunUntilIdle();
            Assert.False(UnityPurchaser.Instance.PurchaseInProgress);
        }

        [Fact]
        public void EachBundleTileButtonOpensItsOwnPurchaseScreen()
        {
            OpenShop();
            // Screens are matched by type name so that the internal one can be checked too; Single
            // also proves each click opens exactly one screen of that type.
            foreach (var (button, screen) in new[]
            {
                ("ButtonAdRemovalBundle", "AdRemovalBundlePurchaseScreen"),
                ("ButtonDoubleStaminaBundle", "DoubleStaminaBundlePurchaseScreen"),
                // AdPlusStaminaBundlePurchaseScreen is internal to the game.
                ("ButtonAdPlusStaminaBundle", "AdPlusStaminaBundlePurchaseScreen"),
            })
            {
                Assert.True(EngineLoop.Click(button));
                EngineLoop.RunUntilIdle();
                Assert.Single(EngineLoop.AllObjects, o => o.GetComponent<ScreenLogic>()?.GetType().Name == screen);
            }
        }

        [Fact]
        public void GetPriceReadsTheNumberAfterTheCurrencyPrefix()
        {
            // GetFirstDigitIndex returns -1 when no digit occurs. In "US$5.99" the characters U, S
            // and $ sit at 0 to 2, so the first digit is at 3, and GetPrice reads 5.99 from there.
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
            // PushScreenNew runs as a coroutine; the callback hands the new screen its rewards and
            // the hook to call once they are collected.
            stack.StartCoroutine(stack.PushScreenNew<PurchaseSuccessScreen>("Screens/PurchaseSuccessScreen/Screen", screen =>
            {
                screen.Rewards = new List<ClientRewardBase> { reward };
                screen.RewardsCollected = () => collected = true;
            }));
            // Five seconds of engine time lets the screen grant the rewards and reveal its home
            // button before either is checked.
            EngineLoop.RunFor(5);

            var successScreen = stack.GetScreen<PurchaseSuccessScreen>();
            // The client's gold rises by exactly the reward's 500.
            Assert.Equal(gold + 500, ClientUserDataManager.Instance.UserData.InventoryData.Gold);
            Assert.True(successScreen.HomeButton.gameObject.activeSelf);

            // RewardsCollected runs during the click itself, so no loop run is needed before
            // checking it.
            successScreen.HomeButton.onClick.Invoke();
            Assert.True(collected);
        }

        [Fact]
        public void PaidPurchaseRefusedByTheServerRunsTheFailureFlowWhileTheNextWaitsInTheQueue()
        {
            BuyPaidDoubleStaminaBundle(OpenShop());
            Assert.Equal("Purchase failed: Payment not received", PopupText());
            Assert.True(UnityPurchaser.Instance.PurchaseInProgress);

            // A second paid purchase waits until the failure flow of the first ends.
            StandardPurchasingModule.TestPaysNextPurchase = true;
            // This purchase is paid as well and queues behind the open failure flow, so after
            // running the loop the server has logged only the first refused receipt.
            UnityPurchaser.Instance.PurchaseProduct(PurchaseCommon.RealMoneyProductType.DiamondPack1);
            RunUntilQueueIdle();
            Assert.Single(Server.Lines, l => l.Contains("not accepted: unpaid"));

            // Closing the popup ends the first flow. The queued diamond pack then reaches the
            // server and is refused in turn, after which nothing is in progress.
            Assert.True(EngineLoop.Click("ButtonClose"));
            RunUntilQueueIdle();
            Assert.Contains(Server.Lines, l => l.Contains("diamondpack1") && l.Contains("not accepted: unpaid"));
            Assert.False(UnityPurchaser.Instance.PurchaseInProgress);
            // Neither receipt was accepted, so the server copy keeps no double stamina and 340
            // diamonds.
            Assert.False(SampleUser.DoubleStamina);
            Assert.Equal(340, SampleUser.InventoryData.Diamond);
        }

        [Fact]
        public void AcceptedReceiptHandsTheRewardsToPurchaseSuccessScreenAndHoldsTheQueueUntilCollected()
        {
            var main = OpenShop();
            using (var server = new AcceptingReceiptServer(new ClientRewardDiamond { Quantity = 100 }))
            {
                HttpMessageManager.ServerUrl = server.Url;
                BuyPaidDoubleStaminaBundle(main);
                StandardPurchasingModule.TestPaysNextPurchase = true;
                // A second paid purchase is queued while the first is still in its success flow.
                UnityPurchaser.Instance.PurchaseProduct(PurchaseCommon.RealMoneyProductType.DiamondPack1);
                EngineLoop.RunUntilIdle();
                // RunFor gives the success screen time to grant the reward and show its home
                // button.
                EngineLoop.RunFor(5);

                var success = ScreenStack.Instance.GetScreen<PurchaseSuccessScreen>();
                Assert.True(success.HomeButton.gameObject.activeSelf);
                // 340 diamonds plus the 100 granted make 440. Only one request has reached the
                // server, because the second purchase is held until the rewards are collected.
                Assert.Equal("440", main.DiamondCount.text);
                Assert.Equal(1, server.Requests);
                Assert.True(UnityPurchaser.Instance.PurchaseInProgress);

                // Collecting the rewards lets the queued purchase go to the server.
                Assert.True(success.HomeButton.Click());
                RunUntilQueueIdle();
                Assert.Equal(2, server.Requests);
                Assert.False(UnityPurchaser.Instance.PurchaseInProgress);
            }
        }

        [Fact]
        public void NewPlayerBundleEntryCountsDownOpensItsScreenAndGoesWhenTheOfferEnds()
        {
            // Backdating the server's account creation by an hour puts the new player bundle an
            // hour into its offer, so the countdown reads 70:59 and some seconds.
            SampleUser.CreatedTime = DateTime.UtcNow.AddHours(-1);
            StartGame();
            Assert.Matches(@"^70:59:\d\d$", TextOf("_countdownText"));

            // The starter hero pack tile is locked for a player at level 1-2.
            Assert.True(EngineLoop.Click("Lock"));
            // Clicking the lock shows a popup instead of the pack; the popup is closed before the
            // next click.
            EngineLoop.RunUntilIdle();
            Assert.Equal("Unlocked after finishing campaign level 1-6.", PopupText());
            Assert.True(EngineLoop.Click("ButtonClose"));
            EngineLoop.RunUntilIdle();

            Assert.True(EngineLoop.Click("_buttonEntry"));
            EngineLoop.RunUntilIdle();
            // "Was": 4.99 x 2.5 floored, plus 0.99; the countdown runs from the account's creation.
            Assert.Equal("Was $12.99", TextOf("_oldPriceText"));
            // 4.99 x 2.5 is 12.475, which floors to 12, and adding 0.99 gives the 12.99 above.
            Assert.Equal("Now Only $4.99", TextOf("_newPriceText"));
            Assert.Matches(@"^Offer ends in 70:59:\d\d$", TextOf("_countdownText"));

            // The info button opens the hero's details popup, which is closed again before buying.
            Assert.True(EngineLoop.Click("_buttonInfo"));
            EngineLoop.RunUntilIdle();
            var info = ScreenStack.Instance.GetScreen<HeroDetailsPopup>();
            Assert.Equal("Lv. 1", info.HeroLevel.text);
            Assert.True(info.ButtonClose.Click());
            EngineLoop.RunUntilIdle();

            Assert.True(EngineLoop.Click("_buttonBuy"));
            EngineLoop.RunUntilIdle();
            Assert.Equal("Purchase failed: PaymentDeclined", PopupText());
            Assert.True(EngineLoop.Click("ButtonClose"));
            EngineLoop.RunUntilIdle();

            // When the offer ends, the open screen closes itself and the entry goes.
            Assert.True(EngineLoop.Click("_buttonEntry"));
            EngineLoop.RunUntilIdle();
            // Moving the client's creation time back by the whole valid duration ends the offer
            // while its screen is open; one more idle run is enough for both the screen and the
            // entry to remove themselves.
            ClientUserDataManager.Instance.UserData.CreatedTime = DateTime.UtcNow - GlobalCommon.NewPlayerBundleValidDuration;
            EngineLoop.RunUntilIdle();
            Assert.Null(EngineLoop.Find<NewPlayerBundlePurchaseScreen>("Screen(Clone)"));
            Assert.Null(EngineLoop.Find<NewPlayerBundleEntry>("NewPlayerBundleEntry"));
        }

        [Fact]
        public void SpecialOffersCountDownSpendDiamondsThroughTheServerAndRefuseWhenTooFew()
        {
            var now = DateTime.UtcNow;
            // The added offer becomes available in one day, two hours and thirty minutes, and it
            // is the one counting down in the RareResourceOffer2 slot.
            SampleUser.UserSpecialOffers.Add(new UserSpecialOfferData
            {
                Id = 3, RewardType = ClientRewardBase.RewardType.ElementShardFire, RewardQuantity = 5, Price = 50,
                AvailableFrom = now.AddDays(1).AddHours(2).AddMinutes(30), ExpireOn = now.AddDays(3)
            });
            var main = OpenShop();
            Assert.Equal("Odin", TextUnder("HeroCardOffer1", "OfferTitle"));
            Assert.EndsWith(" 500", TextUnder("HeroCardOffer1", "DiamondPrice"));
            Assert.Equal("x30", TextUnder("RareResourceOffer1", "OfferQuantityText"));
            Assert.EndsWith(" 120", TextUnder("RareResourceOffer1", "DiamondPrice"));
            // Not yet available: the countdown shows only the hours part of the time left, and no buying.
            Assert.Matches(@"^02:29:\d\d$", TextUnder("RareResourceOffer2", "DiamondPrice"));
            // Click returns false here because the not-yet-available offer's button cannot be
            // pressed.
            Assert.False(EngineLoop.Click("ButtonBuyRareResourceOffer2"));

            // Buying the 120-diamond offer goes through the server, which takes 340 diamonds down
            // to 220 on both copies of the user.
            Assert.True(EngineLoop.Click("ButtonBuyRareResourceOffer1"));
            EngineLoop.RunUntilIdle();
            EngineLoop.RunFor(5);
            var success = ScreenStack.Instance.GetScreen<PurchaseSuccessScreen>();
            Assert.True(success.HomeButton.gameObject.activeSelf);
            var user = ClientUserDataManager.Instance.UserData;
            Assert.Equal(new[] { 220, 105 }, new[] { user.InventoryData.Diamond, user.InventoryData.Mythril });
            Assert.Equal(new[] { 220, 105 }, new[] { SampleUser.InventoryData.Diamond, SampleUser.InventoryData.Mythril });
            // The bought offer leaves the lists on both sides, so the added offer (id 3) moves up
            // into the first rare resource slot and shows its quantity of 5.
            Assert.Equal(new[] { 1, 3 }, SampleUser.UserSpecialOffers.Select(o => o.Id));
            Assert.Equal(new[] { 1, 3 }, user.UserSpecialOffers.Select(o => o.Id));
            Assert.Equal("x5", TextUnder("RareResourceOffer1", "OfferQuantityText"));
            Assert.True(success.HomeButton.Click());
            EngineLoop.RunUntilIdle();
            // Once the success screen is left, the main screen's counter shows the new 220.
            Assert.Equal("220", main.DiamondCount.text);

            // Odin costs 500 diamonds.
            Assert.True(EngineLoop.Click("ButtonBuyHeroCardOffer1"));
            EngineLoop.RunUntilIdle();
            // With 220 diamonds against a 500 price the client refuses by itself, and the server
            // has still logged only the one UseSpecialOffer call.
            Assert.Equal("You don't have enough diamond.", PopupText());
            Assert.Single(Server.Lines, l => l.StartsWith("UseSpecialOffer"));
        }

        /// <summary>
        /// Starts the game and switches the main screen to its in-app purchases panel by toggling
        /// the navigation button at that panel's index.
        /// </summary>
        private static MainScreen OpenShop()
        {
            var main = StartGame();
            Assert.True(EngineLoop.Toggle(main.NavigationButtons[(int)MainScreen.PanelTypes.InAppPurchases].name));
            EngineLoop.RunUntilIdle();
            return main;
        }

        private static void BuyPaidDoubleStaminaBundle(MainScreen main)
        {
            Assert.True(EngineLoop.Click("ButtonDoubleStaminaBundle"));
            EngineLoop.RunUntilIdle();
            StandardPurchasingModule.TestPaysNextPurchase = true;
            Assert.True(EngineLoop.Click("_buttonBuy"));
            EngineLoop.RunUntilIdle();
        }

        /// <summary>
        /// The purchaser's Update takes the next queued purchase a frame after the flow before it ends.
        /// </summary>
        private static void RunUntilQueueIdle()
        {
            EngineLoop.RunUntilIdle();
            EngineLoop.RunUntilIdle();
        }

        private static string PopupText()
        {
            return ScreenStack.Instance.GetScreen<Popup>().ContentTextBox.text;
        }

        private static string TextUnder(string parent, string child)
        {
            // Finds the parent by name and returns the text of its first TextMeshPro child with
            // the given name; First throws if there is none, which fails the test.
            return EngineLoop.Find<Transform>(parent).gameObject.GetComponentsInChildren<TMPro.TMP_Text>()
                .First(t => t.name == child).text;
        }

        /// <summary>
        /// Plays a game server that accepts every receipt with the given items, for the success
        /// hand-on (the server stand-in accepts none).
        /// </summary>
        private sealed class AcceptingReceiptServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            /// <summary>
            /// Counts the answered requests; it is written on the listener thread with Interlocked
            /// and read by the test.
            /// </summary>
            public int Requests;

            public AcceptingReceiptServer(params ClientRewardBase[] items)
            {
                // Binding a TcpListener to port 0 lets the system pick a free loopback port. The
                // probe is then stopped so HttpListener can take that port under an http prefix,
                // which needs the trailing slash.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port);
                probe.Stop();
                _listener.Prefixes.Add(Url);
                _listener.Start();
                // The response is serialized once and sent unchanged for every request, whatever
                // message the request carries.
                var answer = new ValidateInGamePurchaseReceiptMessage.ResponseData { Result = true, PurchasedItems = items.ToList() }.ToBytes();
                // The serving loop runs on a background thread so it cannot keep the test process
                // alive.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            // Each pass blocks in GetContext until a request arrives; closing the
                            // listener in Dispose makes GetContext throw, and the catch below ends
                            // the loop.
                            var context = _listener.GetContext();
                            Interlocked.Increment(ref Requests);
                            context.Response.OutputStream.Write(answer, 0, answer.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // Closed.
                    }
                }) { IsBackground = true }.Start();
            }

            public string Url { get; private set; }

            public void Dispose()
            {
                _listener.Close();
            }
        }

        /// <summary>
        /// Gives GetPrice only a price string; the content and bonus texts are empty.
        /// </summary>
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
