/*
 * Shows one time-limited rare-resource offer and lets the player buy it with diamonds. Setup
 * stores the offer and a callback and fills the texts, icon and price, or shows a disabled
 * placeholder when the offer is null. Update then re-checks the offer window every frame, toggling
 * the buy button and switching the price label to a countdown before the offer starts. A click
 * sends a UseSpecialOfferMessage to the server. On success the panel writes the returned balances
 * and refreshed offer list into ClientUserDataManager and passes the new list back through the
 * Setup callback.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    [RequireComponent(typeof(CanvasGroup))]
    class RareResourceSpecialOfferPanel : MonoBehaviour
    {
        public Button ButtonBuy;
        public TMP_Text OfferContentsText;
        public TMP_Text OfferQuantityText;
        public Image ItemImage;
        public TMP_Text DiamondPrice;

        /// <summary>
        /// Supplied by Setup and called with the server's refreshed offer list after a purchase
        /// succeeds; it may be null.
        /// </summary>
        private Action<System.Collections.Generic.List<UserSpecialOfferData>> _userSpecialOffersRefreshed;

        private UserSpecialOfferData _userSpecialOfferData;

        public bool OfferExpired
        {
            // Reads the stored offer directly, so this throws if Setup was never called or was
            // called with null. It turns true only once ExpireOn is strictly before the current
            // UTC time.
            get { return _userSpecialOfferData.ExpireOn < DateTime.UtcNow; }
        }

        private void Awake()
        {
            // Registered once per component, so calling Setup again never stacks extra click
            // handlers.
            ButtonBuy.onClick.AddListener(OnButtonBuyClicked);
        }

        public void Setup(UserSpecialOfferData specialOffer, Action<System.Collections.Generic.List<UserSpecialOfferData>> userSpecialOffersRefreshed)
        {
            _userSpecialOfferData = specialOffer;
            _userSpecialOffersRefreshed = userSpecialOffersRefreshed;

            // A null offer leaves an empty slot: blank texts, a transparent icon, the diamond tag
            // with a fixed number, and a disabled button.
            if (specialOffer == null)
            {
                OfferContentsText.text = string.Empty;
                OfferQuantityText.text = string.Empty;
                ItemImage.color = Color.clear;
                DiamondPrice.text = string.Format("{0} {1}", InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f), 3);
                ButtonBuy.interactable = false;
            }
            else
            {
                var allResourceIcons = ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/Resource");

                // Reward types not listed here leave OfferContentsText with whatever it held
                // before.
                switch (specialOffer.RewardType)
                {
                    case ClientRewardBase.RewardType.ElementShardGold:
                        OfferContentsText.text = LanguageManager.Instance.GetTextValue("UI.Common.MetalShard");
                        break;

                    case ClientRewardBase.RewardType.ElementShardWood:
                        OfferContentsText.text = LanguageManager.Instance.GetTextValue("UI.Common.WoodShard");
                        break;

                    case ClientRewardBase.RewardType.ElementShardWater:
                        OfferContentsText.text = LanguageManager.Instance.GetTextValue("UI.Common.WaterShard");
                        break;

                    case ClientRewardBase.RewardType.ElementShardFire:
                        OfferContentsText.text = LanguageManager.Instance.GetTextValue("UI.Common.FireShard");
                        break;

                    case ClientRewardBase.RewardType.ElementShardEarth:
                        OfferContentsText.text = LanguageManager.Instance.GetTextValue("UI.Common.EarthShard");
                        break;

                    case ClientRewardBase.RewardType.Mythril:
                        OfferContentsText.text = LanguageManager.Instance.GetTextValue("UI.Common.Mythril");
                        break;
                }

                // A RewardQuantity of 20, for example, shows as "x20".
                OfferQuantityText.text = string.Format("x{0}", specialOffer.RewardQuantity);
                // Sprite names must equal the enum names exactly. First throws
                // InvalidOperationException when no sprite matches.
                ItemImage.sprite = allResourceIcons.First(s => s.name == specialOffer.RewardType.ToString());
                // Price types other than Diamond are shown with the gold tag.
                InlineSpritesHelper.SpriteTag moneySprite = specialOffer.RequiredPriceType == UserSpecialOfferData.PriceType.Diamond
                    ? InlineSpritesHelper.SpriteTag.Diamond
                    : InlineSpritesHelper.SpriteTag.Gold;
                DiamondPrice.text = string.Format("{0} {1}", InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(moneySprite), 150, -0.15f), specialOffer.Price);
                ButtonBuy.interactable = true;
            }
        }

        private void OnButtonBuyClicked()
        {
            if (_userSpecialOfferData == null)
            {
                return;
            }

            // The check is always against the diamond balance, whatever RequiredPriceType says.
            if (_userSpecialOfferData.Price > ClientUserDataManager.Instance.UserData.InventoryData.Diamond)
            {
                ScreenStack.Instance.PopupNoCloseButton("You don't have enough diamond.", "OK");
                return;
            }

            var message = new UseSpecialOfferMessage(new UseSpecialOfferMessage.RequestData
            {
                UserId = ClientUserDataManager.Instance.UserData.UserId,
                OfferId = _userSpecialOfferData.Id
            });

            PendingAction useSpecialOfferAction = HttpMessageManager.SendHttpMessage(message, OnSpecialOfferUsed, OnNetworkError);
            // The loading circle is tied to the pending request.
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", useSpecialOfferAction);
        }

        private void OnSpecialOfferUsed(UseSpecialOfferMessage.ResponseData response)
        {
            AnalyticsEventHelper.CurrencyEvent(GlobalCommon.SourceAndSinks.Sink_Shop_RandomRareResource, GlobalCommon.CurrencyType.Diamond, -5);

            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PurchaseSuccessScreen>("Screens/PurchaseSuccessScreen/Screen",
                screen =>
                {
                    screen.Rewards = response.Rewards;
                    screen.ShowTutorialBackToInventoryScreen = false;
                    screen.RewardSource = GlobalCommon.SourceAndSinks.Source_PurchaseWithDiamonds;
                    // These writes run inside the first screen callback, followed by the inventory
                    // refresh event so listeners read the new balances.
                    ClientUserDataManager.Instance.UserData.InventoryData.Gold = response.UserGold;
                    ClientUserDataManager.Instance.UserData.InventoryData.Diamond = response.UserDiamond;
                    ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
                },
                ScreenFade.FadeinTypes.None, false, true, false,
                screen =>
                {
                    // The refreshed list replaces the stored offers before the Setup callback
                    // receives it.
                    ClientUserDataManager.Instance.UserData.UserSpecialOffers = response.RefreshedSpecialOfferData;

                    if (_userSpecialOffersRefreshed != null)
                    {
                        _userSpecialOffersRefreshed(response.RefreshedSpecialOfferData);
                    }
                }));

        }

        private void OnNetworkError(string error, string errorDetails)
        {
            // The error text and details are ignored; the player only sees a generic popup.
            ScreenStack.Instance.PopupNoCloseButton("Network error, please check you connection condition.", "OK");
        }

        void Update()
        {
            // A null offer keeps the disabled state Setup set, because Update changes nothing for
            // it.
            if (_userSpecialOfferData == null)
            {
                return;
            }

            var now = DateTime.UtcNow;
            bool started = _userSpecialOfferData.AvailableFrom <= now;
            bool expired = _userSpecialOfferData.ExpireOn <= now;
            // This runs every frame and overrides the interactable value chosen in Setup. It is
            // true only inside [AvailableFrom, ExpireOn).
            ButtonBuy.interactable = started && !expired;

            if (started)
            {
                // Once started, the label shows the diamond tag and the price again each frame.
                DiamondPrice.text = string.Format("{0} {1}", InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f), _userSpecialOfferData.Price);
            }
            else
            {
                var offset = _userSpecialOfferData.AvailableFrom - now;
                // Before the start, the label shows the time left. If AvailableFrom is 90 seconds
                // away, the offset gives "00:01:30" and the button stays disabled.
                DiamondPrice.text = string.Format("{0:D2}:{1:D2}:{2:D2}", offset.Hours, offset.Minutes, offset.Seconds);
            }
        }

    }
}
