using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// Store listener: on Start it builds the store configuration from AddProducts and initialises
    /// Unity IAP. Subclasses decide which products are added and how a purchase is processed.
    /// </summary>
    public abstract class UnityPurchaserBase : MonoBehaviour, IStoreListener
    {
        protected IStoreController StoreController;

        /// <summary>
        /// Checks receipts locally; ProcessPurchase uses it only on the Google Play store.
        /// </summary>
        protected CrossPlatformValidator Validator;

        protected bool _isGooglePlayStoreSelected;

        public bool Initialized
        {
            get { return StoreController != null; }
        }

        /// <summary>
        /// Set when a purchase starts. Subclasses clear it when their purchase flow ends.
        /// </summary>
        public bool PurchaseInProgress { get; protected set; }

        protected void Start()
        {
            var module = StandardPurchasingModule.Instance();
            var builder = ConfigurationBuilder.Instance(module);
            AddProducts(builder);

            _isGooglePlayStoreSelected = Application.platform == RuntimePlatform.Android;
            Validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

            UnityPurchasing.Initialize(this, builder);
        }

        public void PurchaseProduct(string productId)
        {
            PurchaseInProgress = true;
            StoreController.InitiatePurchase(productId);
        }

        public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            StoreController = controller;
        }

        public virtual void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Purchaser initialize failed: " + error);
        }

        public abstract PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        public virtual void OnPurchaseFailed(Product item, PurchaseFailureReason reason)
        {
            Debug.Log("Purchase failed: " + reason);
        }

        protected abstract void AddProducts(ConfigurationBuilder builder);
    }
}
