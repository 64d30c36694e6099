/*
 * Sets up a marketplace card for the limited starter robot hero pack, reusing the base hero pack
 * panel's labels, bonus area and lock button. Setup fills those from the product and shows the
 * lock when the pack is locked. The info button opens a preview of a level-1 robot hero, and the
 * lock button explains how to unlock the pack.
 */
using Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.Social;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DebugProject = UnityEngine.Debug;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    class StarterRobotCardPackPanel : MarketPlaceHeroCardPackPanel
    {
        public Button ButtonCardInfo;

        public override void Setup(IMarketPlaceProduct product)
        {
            // The click listeners are added on each Setup call, so calling Setup twice on one
            // panel attaches each handler twice.
            ButtonCardInfo.onClick.AddListener(OnButtonCardInfoClicked);

            // The product must be a ProductStarterRobotCardPack. Otherwise the cast below yields
            // null and reading Locked throws.
            DebugProject.Assert(product is ProductStarterRobotCardPack);
            Product = product;
            ProductName.text = "Limited Hero Pack";
            DiamondPrice.text = product.ProductPrice;
            ContentsText.text = product.ProductContents;

            // The bonus area is hidden when there is no bonus text.
            if (string.IsNullOrEmpty(product.BonusContents))
            {
                BonusContentsParent.gameObject.SetActive(false);
            }
            else
            {
                BonusContentsParent.gameObject.SetActive(true);
                BonusContentsText.text = product.BonusContents;
            }

            Lock.onClick.AddListener(OnLockClicked);
            Lock.gameObject.SetActive((product as ProductStarterRobotCardPack).Locked);
        }

        private void OnButtonCardInfoClicked()
        {
            StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroDetailsPopup>("HeroDetailsPopup/Screen",
                popup =>
                {
                    // A preview HeroData built here: level 1, Common tier and four abilities at
                    // level 1, not a hero the player owns.
                    popup.HeroData = new HeroData
                    {
                        OccupationName = "Player Hero HW2GO Robot",
                        HeroLevel = 1,
                        Tier = HeroTier.Common,
                        AbilityLevels = new List<int>{ 1, 1, 1, 1 },
                    };
                    // The hero is marked undiscovered, but the overlay that would normally cover
                    // it is hidden.
                    popup.Undiscovered = true;
                    popup.HideUndiscoveredOverlay = true;
                },
                ScreenFade.FadeinTypes.ClassicPopup, true, true, false, null));
        }

        private void OnLockClicked()
        {
            string description = "Unlocked after finishing campaign level 1-6.";
            ScreenStack.Instance.PopupNoCloseButton(description, "OK");
        }
    }
}
