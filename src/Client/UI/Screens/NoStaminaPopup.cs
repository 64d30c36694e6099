/*
 * Shows the out-of-stamina popup, with its text chosen once in Start and its buttons wired in
 * Awake. Start looks for a double-stamina bundle among the shop products and checks whether the
 * user already has DoubleStamina, then phrases the description either as an alternative to that
 * offer or as the only option. The diamond balance decides whether the main button offers a
 * diamond exchange or a trip to the shop. Each button raises a public Action that the opener
 * assigns, then the popup removes itself from ScreenStack.
 */
using System;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class NoStaminaPopup : ScreenLogic
    {
        [SerializeField] private Button buttonBack;
        [SerializeField] private Button buttonGoToShop;
        [SerializeField] private Button buttonPurchaseDoubleStamina;
        [SerializeField] private TMP_Text description;
        [SerializeField] private TMP_Text buttonText;
        [SerializeField] private GameObject doubleStaminaPanel;

        /// <summary>
        /// Filled in Start and stays null when no product id matches; that null is then what
        /// PurchaseDoubleStaminaClicked receives.
        /// </summary>
        private Product _doubleStaminaBundleProduct;

        /// <summary>
        /// If a callback is left unassigned, its button does nothing and the popup stays open.
        /// </summary>
        public Action ExchangeSmallStaminaRefillClicked;
        public Action GoToShopClicked;
        public Action<Product> PurchaseDoubleStaminaClicked;

        private void Awake()
        {
            buttonBack.onClick.AddListener(OnButtonBackClicked);
            buttonGoToShop.onClick.AddListener(OnButtonGoToShopClicked);
            buttonPurchaseDoubleStamina.onClick.AddListener(OnButtonPurchaseDoubleStaminaClicked);
        }

        private void OnButtonBackClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }

        private void OnButtonGoToShopClicked()
        {
            // The balance is read again at click time rather than taken from Start.
            if (ClientUserDataManager.Instance.UserData.InventoryData.Diamond > 0)
            {
                // With diamonds above zero but no exchange callback, there is no fallback to the
                // shop, and the click is ignored.
                if (ExchangeSmallStaminaRefillClicked != null)
                {
                    ExchangeSmallStaminaRefillClicked();
                    ScreenStack.Instance.RemoveScreen(this);
                }
            }
            else if (GoToShopClicked != null)
            {
                GoToShopClicked();
                ScreenStack.Instance.RemoveScreen(this);
            }
        }

        private void OnButtonPurchaseDoubleStaminaClicked()
        {
            if (PurchaseDoubleStaminaClicked != null)
            {
                PurchaseDoubleStaminaClicked(_doubleStaminaBundleProduct);
                ScreenStack.Instance.RemoveScreen(this);
            }
        }

        private void Start()
        {
            // Contains matches any product id that includes the text, and the first match wins.
            _doubleStaminaBundleProduct = Controls.OnlineShopPanel.Products
                .FirstOrDefault(p => p.definition.id.Contains("doublestaminabundle"));

            // The double-stamina panel stays visible only when the bundle exists and the user
            // lacks DoubleStamina, so the texts below start with "Or".
            if (_doubleStaminaBundleProduct != null && !ClientUserDataManager.Instance.UserData.DoubleStamina)
            {

                if (ClientUserDataManager.Instance.UserData.InventoryData.Diamond > 0)
                {
                    description.text = $"Or you can exchange 1 diamond for 2 stamina and continue the fight.";
                    buttonText.text =
                        $"Yes {Common.InlineSpritesHelper.SetSizeAndVerticalOffset(Common.InlineSpritesHelper.GetSpriteTag(Common.InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f)}-1";
                }
                else
                {
                    description.text = "Or you can purchase instant stamina refill from the shop.";
                    buttonText.text = "Go To Shop";
                }
            }
            else
            {
                // With no offer to show, the panel is hidden and the text presents the exchange or
                // the shop as the only choice.
                doubleStaminaPanel.SetActive(false);

                if (ClientUserDataManager.Instance.UserData.InventoryData.Diamond > 0)
                {
                    description.text =
                        "Do you want to exchange 1 diamond for 2 stamina and continue the fight?";
                    buttonText.text =
                        $"Yes {Common.InlineSpritesHelper.SetSizeAndVerticalOffset(Common.InlineSpritesHelper.GetSpriteTag(Common.InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f)}-1";
                }
                else
                {
                    description.text = "Take a break while they recover their stamina, or purchase instant stamina refill from the shop.";
                    buttonText.text = "Go To Shop";
                }
            }
        }

    }
}
