/*
 * Unity IAP purchase handling that checks each completed store purchase against the game's server
 * before the game grants anything. The store calls ProcessPurchase, which queues the product and
 * returns Pending, so the store keeps the transaction open. Each frame, Update takes the oldest
 * queued product and runs FinishPurchase as a coroutine. That coroutine sends the receipt to the
 * server and confirms the store purchase only if the server accepts it. The shared flag
 * _waitingForServerRewards allows one purchase at a time, and the static events pass subscribers a
 * callback that must be invoked to clear it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using static SellaRo.Assets.Scripts.Common.PurchaseCommon;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class UnityPurchaser : UnityPurchaserBase
    {
        // Instance for Singleton pattern
        public static UnityPurchaser Instance;

        /// <summary>
        /// Static, and read when each validation request is built, so it must hold the current user
        /// before a queued purchase reaches FinishPurchase.
        /// </summary>
        public static int UserId;

        public static event Action<UnityPurchaser> InitializedHandler;
        public static event Action<InitializationFailureReason> InitializeFailedHandler;
        /// <summary>
        /// The Action argument is OnClientRewardsCollected; until a subscriber invokes it, the
        /// waiting flag stays set and no further queued purchase is started.
        /// </summary>
        public static event Action<Product, List<ClientRewardBase>, Action> PurchaseSuccessHandler;
        /// <summary>
        /// The Action argument is OnPurchaseFailureFlowFinished; like the success callback, the
        /// subscriber must invoke it to let the next queued purchase proceed.
        /// </summary>
        public static event Action<Product, string, Action> PurchaseFailedHandler;
        public static event Action<string, string> NetworkErrorHandler;
        public static event Action<string> LogHandler;

        /// <summary>
        /// Set by Update when a purchase starts and cleared by the completion callbacks or the
        /// fallback branches; both ProcessPurchase and Update consult it, so while it is true at
        /// most one server validation runs.
        /// </summary>
        private bool _waitingForServerRewards;
        /// <summary>
        /// First-in, first-out store of purchases that the store has handed over but that have not
        /// yet gone to the server.
        /// </summary>
        private Queue<Product> _pendingPurchases = new Queue<Product>();

        #region Public methods

        public static void Initialize()
        {
            // Repeated calls reuse the existing instance, so only one purchaser GameObject is
            // created.
            if (Instance == null)
            {
                GameObject go = new GameObject("Unity Purchaser");
                // Keeping the object across scene loads preserves the pending queue and the
                // running coroutine when scenes change.
                DontDestroyOnLoad(go);
                Instance = go.AddComponent<UnityPurchaser>();
            }
        }

        /// <summary>
        /// Called when Unity IAP is ready to make purchases.
        /// </summary>
        public override void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            base.OnInitialized(controller, extensions);
            if (InitializedHandler != null)
            {
                InitializedHandler(this);
            }
        }

        public override void OnInitializeFailed(InitializationFailureReason error)
        {
            base.OnInitializeFailed(error);
            if (InitializeFailedHandler != null)
            {
                InitializeFailedHandler(error);
            }
        }

        public Product[] GetAllProducts()
        {
            // Before initialization this returns an empty array rather than touching
            // StoreController, so callers can always iterate the result.
            return Initialized ? StoreController.products.all : new Product[0];
        }

        public void PurchaseProduct(PurchaseCommon.RealMoneyProductType realMoneyProductType)
        {
            // Maps the enum value to its store product id, then hands off to the base class string
            // overload.
            String productIdentifier = PurchaseCommon.GetProductIdentifier(realMoneyProductType);
            PurchaseProduct(productIdentifier);
        }

        #endregion

        #region Implementations of virtual methods

        public override PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Log(String.Format("Process Purchase: {0}", GetPurchaseDescription(e.purchasedProduct)));

            // If anything is already queued or in flight, the new product goes behind it so
            // purchases are finished in arrival order.
            if (_pendingPurchases.Count > 0 || _waitingForServerRewards)
            {
                Log(String.Format("Purchase {0} goes to pending status for later process.",
                    GetPurchaseDescription(e.purchasedProduct)));
                _pendingPurchases.Enqueue(e.purchasedProduct);
                return PurchaseProcessingResult.Pending;
            }

            // The queue was empty at this point, so after this call it holds exactly this product;
            // the Dequeue in the catch block below therefore removes this same product.
            _pendingPurchases.Enqueue(e.purchasedProduct);

            // The local receipt check runs only for Google Play; purchases from other stores go
            // straight to server validation via Update.
            if (_isGooglePlayStoreSelected)
            {
                try
                {
                    // On Google Play, result has a single product ID.
                    // On Apple stores, receipts contain multiple products.
                    IPurchaseReceipt[] result = Validator.Validate(e.purchasedProduct.receipt);
                    // For unscrambled receipts, use a switch-case over the object type,
                    // either GooglePlayReceipt or AppleInAppPurchaseReceipt:
                    Debug.Log("Receipt is valid. Contents:");
                    // The loop only writes receipt fields to the log; the validation result itself
                    // comes from whether Validate threw.
                    foreach (IPurchaseReceipt receipt in result)
                    {
                        // Product-level fields are common across all known stores' receipts;
                        // The demo just logs them (if needed).
                        // More detailed information is available in the store-specific classes.
                        Debug.Log(receipt.productID);
                        Debug.Log(receipt.purchaseDate);
                        Debug.Log(receipt.transactionID);

                        GooglePlayReceipt google = receipt as GooglePlayReceipt;
                        if (null != google)
                        {
                            Debug.Log(google.purchaseState);
                            Debug.Log(google.purchaseToken);
                        }

                        AppleInAppPurchaseReceipt apple = receipt as AppleInAppPurchaseReceipt;
                        if (null != apple)
                        {
                            Debug.Log(apple.originalTransactionIdentifier);
                            Debug.Log(apple.subscriptionExpirationDate);
                            Debug.Log(apple.cancellationDate);
                            Debug.Log(apple.quantity);
                        }
                    }
                }
                catch (IAPSecurityException)
                {
                    Debug.Log("Invalid receipt, not unlocking content");
                    // An invalid receipt is dropped from the queue and reported Complete, so the
                    // store closes the transaction and no server request is made.
                    _pendingPurchases.Dequeue();
                    return PurchaseProcessingResult.Complete;
                }
            }

            // A valid or unchecked purchase stays Pending with the store until FinishPurchase
            // receives a server result and calls ConfirmPendingPurchase.
            return PurchaseProcessingResult.Pending;
        }

        public override void OnPurchaseFailed(Product item, PurchaseFailureReason reason)
        {
            base.OnPurchaseFailed(item, reason);
            if (PurchaseFailedHandler != null)
            {
                // The failure reason reaches subscribers as its enum name string.
                PurchaseFailedHandler(item, reason.ToString(), OnPurchaseFailureFlowFinished);
            }
        }

        protected override void AddProducts(ConfigurationBuilder builder)
        {
            // On Android and in the Windows editor, every identifier is registered as Consumable
            // and the attribute is ignored.
            if (Application.platform == RuntimePlatform.Android
                || Application.platform == RuntimePlatform.WindowsEditor)
            {
                // Android and editor builds register every product as consumable.
                String[] productIdentifiers = PurchaseCommon.GetProductIdentifiers();
                foreach (var pid in productIdentifiers)
                {
                    builder.AddProduct(pid, ProductType.Consumable);
                }
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Walks every RealMoneyProductType value, so each enum member becomes a store
                // product on iPhone; platforms not listed here register nothing.
                Array types = Enum.GetValues(typeof(PurchaseCommon.RealMoneyProductType));
                foreach (var type in types)
                {
                    var consumableAttribute =
                        ((PurchaseCommon.RealMoneyProductType) type).GetAttributeOfType<PurchaseCommon.IsConsumableProductAttribute>
                            ();
                    string productIdentifier =
                        PurchaseCommon.GetProductIdentifier((PurchaseCommon.RealMoneyProductType) type);
                    // A missing attribute counts as consumable; for example, a value marked with
                    // the attribute set to false is registered as NonConsumable, and any other
                    // value as Consumable.
                    bool isConsumableProduct = consumableAttribute == null || consumableAttribute.Value;
                    builder.AddProduct(
                        productIdentifier,
                        isConsumableProduct ? ProductType.Consumable : ProductType.NonConsumable);
                }
            }
        }

        #endregion

        private IEnumerator FinishPurchase(Product purchasedProduct)
        {
            Log(String.Format("Start to communicate with server to finish the purchase {0}...",
                GetPurchaseDescription(purchasedProduct)));
            var receipt = purchasedProduct.receipt;
            // The receipt is parsed as JSON, and only its "Payload" entry is sent to the server as
            // ReceiptPayload.
            var dict = MiniJSON_VIDE.DiagJson.Deserialize(receipt) as Dictionary<string, object>;

            // The response and error lambdas capture this local and clear it, which lets the wait
            // loop at the end of the coroutine exit.
            bool validatingReceiptOnServer = true;

            // Send http message to server for checking the receipt
            var message =
                new ValidateInGamePurchaseReceiptMessage(
                    new ValidateInGamePurchaseReceiptMessage.RequestData()
                    {
                        UserId = UserId,
                        ProductIdentifier = purchasedProduct.definition.id,
                        Quantity = 1,
                        TransactionIdentifier = purchasedProduct.transactionID,
                        ReceiptPayload = dict["Payload"] as string,
                        Platform = Application.platform
                    });

            Log("Sending validate receipt request...");
            global::Assets.Scripts.Client.Common.HttpMessageManager
                .SendHttpMessage<ValidateInGamePurchaseReceiptMessage.RequestData,
                    ValidateInGamePurchaseReceiptMessage.ResponseData>(message,
                    response =>
                    {
                        if (response.Result)
                        {
                            Log("Server returns rewards. Purchase is finished.");
                            // Only the accepted-response branch confirms with the store, closing
                            // the transaction that ProcessPurchase left Pending.
                            StoreController.ConfirmPendingPurchase(purchasedProduct);
                            validatingReceiptOnServer = false;
                            if (PurchaseSuccessHandler != null)
                            {
                                PurchaseSuccessHandler(purchasedProduct, response.PurchasedItems,
                                    OnClientRewardsCollected);
                                // Keep calling PurchaseInProgress property to true until all purchase rewards received.
                            }
                            else
                            {
                                // With no subscriber there is no one to invoke the callback, so
                                // the waiting state is cleared here so that later purchases are
                                // not blocked.
                                _waitingForServerRewards = false;
                                PurchaseInProgress = false;
                            }
                        }
                        else
                        {
                            Log("Validate receipt fail response");
                            validatingReceiptOnServer = false;
                            if (PurchaseFailedHandler != null)
                            {
                                PurchaseFailedHandler(purchasedProduct, response.ErrorMessage,
                                    OnPurchaseFailureFlowFinished);
                                // Keep calling PurchaseInProgress property to true until all purchase rewards received.
                            }
                            else
                            {
                                // Same fallback as the success branch: without a failure
                                // subscriber, the flags are cleared directly.
                                _waitingForServerRewards = false;
                                PurchaseInProgress = false;
                            }
                        }
                    }, (error, errorDetails) =>
                    {
                        if (NetworkErrorHandler != null)
                        {
                            NetworkErrorHandler("Failed to send validate receipt request. " + error,
                                errorDetails);
                        }
                        // A network error clears the waiting state at once, without any subscriber
                        // callback, so Update may start the next queued purchase on the following
                        // frame.
                        _waitingForServerRewards = false;
                        PurchaseInProgress = false;
                        validatingReceiptOnServer = false;
                    }, 15f, null);

            // Yields one frame at a time so the coroutine ends only after one of the response or
            // error callbacks has run.
            while (validatingReceiptOnServer)
            {
                yield return null;
            }
        }

        private void OnPurchaseFailureFlowFinished()
        {
            _waitingForServerRewards = false;
            PurchaseInProgress = false;
        }

        private void OnClientRewardsCollected()
        {
            _waitingForServerRewards = false;
            PurchaseInProgress = false;
        }

        /// <summary>
        /// Registers four fixed base ids, each with alternative ids keyed by store name, and uses
        /// the consumable, non-consumable and subscription product types.
        /// </summary>
        private void TestAddProducts(ConfigurationBuilder builder)
        {
            builder.AddProduct("100.gold.coins", ProductType.Consumable, new IDs
            {
                {"100.gold.coins.mac", "MacAppStore"},
                {"000000596586", "TizenStore"},
                {"com.ff", "MoolahAppStore"}
            });

            builder.AddProduct("500.gold.coins", ProductType.Consumable, new IDs
            {
                {"500.gold.coins.mac", "MacAppStore"},
                {"000000596581", "TizenStore"},
                {"com.ee", "MoolahAppStore"}
            });

            builder.AddProduct("sword", ProductType.NonConsumable, new IDs
            {
                {"sword.mac", "MacAppStore"},
                {"000000596583", "TizenStore"}
            });

            builder.AddProduct("subscription", ProductType.Subscription, new IDs
            {
                {"subscription.mac", "MacAppStore"}
            });
        }

        private void Update()
        {
            // Starts at most one purchase per frame, and only when nothing is waiting, so server
            // validations never overlap.
            if (_pendingPurchases.Count > 0 && !_waitingForServerRewards)
            {
                // The flag is set before the coroutine starts, so a ProcessPurchase call that
                // arrives during validation queues its product instead of starting a second one.
                _waitingForServerRewards = true;
                StartCoroutine(FinishPurchase(_pendingPurchases.Dequeue()));
            }
        }

        private void Log(string message)
        {
            if (LogHandler != null)
            {
                LogHandler(message);
            }
        }

        private static string GetPurchaseDescription(Product prochasedProduct)
        {
            // Builds a log label from the product's definition id and transaction id, for example
            // "Product:sword Transaction Id:" followed by the id.
            return String.Format("Product:{0} Transaction Id:{1}", prochasedProduct.definition.id,
                prochasedProduct.transactionID);
        }
    }
}
