/*
 * Exercises the in-app purchase flow through UnityPurchaser. Start subscribes to its static
 * events, sets the user id, and calls Initialize; the purchase button stays disabled until the
 * initialized event enables it. A click disables the button again and requests one diamond pack.
 * The success or failure callback re-enables the button, logs the outcome, and then invokes the
 * supplied continuation if there is one. OnDestroy removes the same handlers, so the static events
 * hold no reference to a destroyed component.
 */
using System;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using static SellaRo.Assets.Scripts.Common.PurchaseCommon;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Tests
{
    public class TestUnityPurchaser : MonoBehaviour
    {
        public int TestUserId;

        public Button ButtonPurchase;

        void Start()
        {
            ButtonPurchase.interactable = false;

            // Handlers are attached before Initialize, so any event raised during initialization
            // reaches them.
            UnityPurchaser.PurchaseFailedHandler += OnPurchaseFailed;
            UnityPurchaser.PurchaseSuccessHandler += OnPurchaseSuccess;
            UnityPurchaser.InitializeFailedHandler += PurchaserInitializeFailed;
            UnityPurchaser.InitializedHandler += PurchaserInitialized;
            UnityPurchaser.NetworkErrorHandler += OnNetworkError;
            UnityPurchaser.LogHandler += Log;

            UnityPurchaser.UserId = TestUserId;
            UnityPurchaser.Initialize();
            
            ButtonPurchase.onClick.AddListener(OnButtonPurchaseClicked);
        }

        private void OnNetworkError(string error, string errorDetails)
        {
            Debug.Log("Network error! " + error + "; " + errorDetails);
        }

        private void OnButtonPurchaseClicked()
        {
            // Disabling here blocks a second request while one is pending; either purchase
            // callback turns it back on.
            ButtonPurchase.interactable = false;
            UnityPurchaser.Instance.PurchaseProduct(RealMoneyProductType.DiamondPack1);
        }

        private void OnPurchaseFailed(Product product, string error, Action errorFlowFinished)
        {
            ButtonPurchase.interactable = true;

            Debug.Log("Failed to buy product because " + error);

            // The continuation may be null. It runs only after the button and log are updated.
            if (errorFlowFinished != null)
                errorFlowFinished();
        }

        private void OnPurchaseSuccess(Product product, List<ClientRewardBase> items, Action itemsCollected)
        {
            ButtonPurchase.interactable = true;

            Debug.Log("Purchase success for " + product);
            Debug.Log("You got:");
            // Each reward is logged through its own ToString.
            foreach (ClientRewardBase crb in items)
                Debug.Log(crb.ToString());

            if (itemsCollected != null)
                itemsCollected();
        }

        private void PurchaserInitializeFailed(InitializationFailureReason reason)
        {
            Debug.Log("Purchaser initialize failed because " + reason);
        }

        private void PurchaserInitialized(UnityPurchaser purchaser)
        {
            ButtonPurchase.interactable = true;

            Debug.Log("Purchaser initialized.");
        }

        private void Log(string message)
        {
            Debug.Log("**************************");
            Debug.Log(message);
            Debug.Log("**************************");
        }

        void OnDestroy()
        {
            // Each removal matches one subscription in Start.
            UnityPurchaser.PurchaseFailedHandler -= OnPurchaseFailed;
            UnityPurchaser.PurchaseSuccessHandler -= OnPurchaseSuccess;
            UnityPurchaser.InitializeFailedHandler -= PurchaserInitializeFailed;
            UnityPurchaser.InitializedHandler -= PurchaserInitialized;
            UnityPurchaser.NetworkErrorHandler -= OnNetworkError;
            UnityPurchaser.LogHandler -= Log;
        }
    }
}
