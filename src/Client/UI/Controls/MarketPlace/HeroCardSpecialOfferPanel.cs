/*
 * Shows one hero-card special offer and buys it with a server request. Setup fills in the title,
 * card count, portrait and price, or a disabled "not available" state when there is no offer. Each
 * frame, Update enables buying only between AvailableFrom and ExpireOn. A purchase checks the
 * local diamond balance, then sends UseSpecialOfferMessage behind a loading circle. On success,
 * the purchase screen is pushed and the new balances are stored. The screen's command callback
 * then replaces the stored offers and raises UserSpecialOffersRefreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public class HeroCardSpecialOfferPanel : MonoBehaviour
    {
        public Button ButtonBuy;
        public TMP_Text OfferTitle;
        public TMP_Text OfferContentsText;
        public Image HeroCardPortrait;
        public TMP_Text DiamondPrice;

        /// <summary>
        /// Null means there is no offer; Update and the buy handler return early in that case.
        /// </summary>
        private UserSpecialOfferData _userSpecialOfferData;

        /// <summary>
        /// This reads the offer without a null check, and it uses a strict comparison. At exactly
        /// ExpireOn it is still false, while Update already disables the button.
        /// </summary>
        public bool OfferExpired
        {
            get
            {
                return _userSpecialOfferData.ExpireOn < DateTime.UtcNow;
            }
        }

        private void Awake()
        {
            ButtonBuy.onClick.AddListener(OnButtonBuyClicked);
        }

        public void Setup(UserSpecialOfferData specialOffer)
        {
            _userSpecialOfferData = specialOffer;

            if (specialOffer == null)
            {
                OfferTitle.text = LanguageManager.Instance.GetTextValue("UI.Common.NotAvailable");
                OfferContentsText.text = string.Empty;
                HeroCardPortrait.color = Color.clear;
                // In the empty state the label shows a diamond tag with the number 3, and the
                // button cannot be clicked.
                DiamondPrice.text = string.Format("{0} {1}", InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -.15f), 3);
                ButtonBuy.interactable = false;
            }
            else
            {
                
                // set offer card.
                var heroOccupation = HeroFactory.Instance.GetHeroOccupation(specialOffer.RewardTypeExtra);
                // Keeps only the last path segment as the asset name, so a path such as
                // "Heroes/Portraits/Knight" loads "Knight".
                var portraitName = heroOccupation.PortriatSpritePath.Split('/').Last();
                var characterSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", portraitName);
                // When the portrait cannot be loaded, the random-hero texture from the UICommon
                // bundle is used.
                HeroCardPortrait.sprite = characterSprite ?? ResourceManager.LoadAsset<Sprite>("UICommon", "Textures/RandomHero");

                OfferTitle.text = LanguageManager.Instance.GetTextValue(heroOccupation.ClientDisplayName);
                OfferContentsText.text = string.Format("x{0}", specialOffer.RewardQuantity);

                // Update rewrites this label every frame: with a countdown before AvailableFrom,
                // and afterwards always with the diamond tag.
                var priceType = specialOffer.RequiredPriceType == UserSpecialOfferData.PriceType.Diamond ? InlineSpritesHelper.SpriteTag.Diamond : InlineSpritesHelper.SpriteTag.Gold;
                DiamondPrice.text = string.Format("{0} {1}", InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(priceType), 150, -.15f), specialOffer.Price);
                ButtonBuy.interactable = true;
            }
        }

        private void OnButtonBuyClicked()
        {
            if (_userSpecialOfferData == null)
            {
                return;
            }

            // check user diamond is enough or not
            if (_userSpecialOfferData.Price > ClientUserDataManager.Instance.UserData.InventoryData.Diamond)
            {
                ScreenStack.Instance.PopupNoCloseButton("You don't have enough diamond.", "OK");
                return;
            }

            // The request carries only the user id and the offer id.
            var useOfferMessage = new UseSpecialOfferMessage(new UseSpecialOfferMessage.RequestData
            {
                UserId = ClientUserDataManager.Instance.UserData.UserId,
                OfferId = _userSpecialOfferData.Id
            });
            // OnSpecialOfferUsed handles a successful response and OnNetworkError handles a
            // failure. The returned pending action is handed to the loading circle.
            var pendingAction = HttpMessageManager.SendHttpMessage<UseSpecialOfferMessage.RequestData, UseSpecialOfferMessage.ResponseData>
                    (useOfferMessage, OnSpecialOfferUsed, OnNetworkError);
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }

        private void OnSpecialOfferUsed(UseSpecialOfferMessage.ResponseData response)
        {
            // Records a fixed diamond sink of 3, whatever the offer's actual price.
            AnalyticsEventHelper.CurrencyEvent(GlobalCommon.SourceAndSinks.Sink_Shop_RandomHeroCard, GlobalCommon.CurrencyType.Diamond, -3);

            // The coroutine runs on ScreenStack, so the screen push goes on even if this panel is
            // destroyed meanwhile.
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PurchaseSuccessScreen>(
                "Screens/PurchaseSuccessScreen/Screen",
                screen =>
                {
                    screen.Rewards = response.Rewards;
                    screen.ShowTutorialBackToInventoryScreen = false;
                    screen.RewardSource = GlobalCommon.SourceAndSinks.Source_PurchaseWithDiamonds;

                    // Balances come from the server response rather than from local arithmetic.
                    // The refresh event then tells listeners that inventory changed.
                    ClientUserDataManager.Instance.UserData.InventoryData.Gold = response.UserGold;
                    ClientUserDataManager.Instance.UserData.InventoryData.Diamond = response.UserDiamond;
                    ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
                },
                fadeInType: ScreenFade.FadeinTypes.None, fromTop: false, addToStack: true,
                handleCommandCallback: screen =>
                {
                    // Runs when the success screen issues its command. The stored offers are
                    // replaced first, so listeners rebuilding from user data see the new list.
                    ClientUserDataManager.Instance.UserData.UserSpecialOffers = response.RefreshedSpecialOfferData;
                    if (UserSpecialOffersRefreshed != null)
                    {
                        UserSpecialOffersRefreshed(response.RefreshedSpecialOfferData);
                    }
                }));
        }

        private void OnNetworkError(string error, string errorDetails)
        {
            // Any failure shows the same popup, and the offer and balances are left unchanged.
            ScreenStack.Instance.PopupNoCloseButton("Network error, please check you connection condition.", "OK");
        }

        /// <summary>
        /// Runs every frame. Before AvailableFrom the price label shows a countdown; from then on
        /// it shows a diamond sprite and the offer's price.
        /// </summary>
        private void Update()
        {
            if (_userSpecialOfferData == null)
            {
                return;
            }

            var currentSystemTime = DateTime.UtcNow;
            // Both bounds use DateTime.UtcNow, the same clock OfferExpired reads.
            var offerAvailable = _userSpecialOfferData.AvailableFrom <= currentSystemTime;
            var offerExpired = _userSpecialOfferData.ExpireOn <= currentSystemTime;
            ButtonBuy.interactable = offerAvailable && !offerExpired;

            if (offerAvailable)
            {
                DiamondPrice.text = string.Format("{0} {1}", InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -.15f), _userSpecialOfferData.Price);
            }
            else
            {
                var offerAvailableCountDown = _userSpecialOfferData.AvailableFrom - currentSystemTime;
                // The Hours component excludes whole days, so an offer 1 day and 3 hours away
                // shows "03:00:00".
                DiamondPrice.text = string.Format("{0:D2}:{1:D2}:{2:D2}", offerAvailableCountDown.Hours, offerAvailableCountDown.Minutes, offerAvailableCountDown.Seconds);
            }
        }

        /// <summary>
        /// Invoked only from the success screen's command callback, and only when a handler has
        /// been assigned.
        /// </summary>
        public Action<List<UserSpecialOfferData>> UserSpecialOffersRefreshed;
    }
}
