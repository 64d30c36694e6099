// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service with no real store behind it.
// The store initialises with the products the project adds, each with a fixed price and
// description from a small catalogue. A purchase answers unpaid (OnPurchaseFailed,
// PaymentDeclined) unless a test has set StandardPurchasingModule.TestPaysNextPurchase; a paid
// purchase carries a receipt signed by this store, which CrossPlatformValidator
// (UnityEngine.Purchasing.Security) accepts.
// Store answers come one frame later when the listener is a MonoBehaviour, as a real store answers
// asynchronously; otherwise at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    /// <summary>Store-specific extensions; this store has none.</summary>
    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    /// <summary>Store-specific product ids; this store uses the plain id.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> _ids = new List<KeyValuePair<string, string>>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                _ids.Add(new KeyValuePair<string, string>(store, id));
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule TheInstance = new StandardPurchasingModule();

        /// <summary>
        /// Test hook: when true, the next purchase is paid (a receipt is made and ProcessPurchase
        /// is called) and the flag goes back to false. Otherwise every purchase answers unpaid.
        /// </summary>
        public static bool TestPaysNextPurchase;

        public static StandardPurchasingModule Instance()
        {
            return TheInstance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id, type));
            return this;
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            return AddProduct(id, type);
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool hasReceipt { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StandInStoreController(listener, builder.Products);
            StandInStoreController.Answer(listener, () =>
            {
                if (controller.products.all.Length == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
                else
                {
                    listener.OnInitialized(controller, new StandInExtensionProvider());
                }
            });
        }
    }

    internal class StandInExtensionProvider : IExtensionProvider
    {
    }

    internal class StandInStoreController : IStoreController
    {
        /// <summary>
        /// The store's catalogue: price in US dollars and description. Products not listed cost
        /// 0.99 and are described by their id.
        /// </summary>
        private static readonly Dictionary<string, Tuple<decimal, string>> Catalogue = new Dictionary<string, Tuple<decimal, string>>()
        {
            {"org.cytetec.heroes.diamondpack1", Tuple.Create(0.99m, "Diamond pack 1")},
            {"org.cytetec.heroes.diamondpack2", Tuple.Create(4.99m, "Diamond pack 2")},
            {"org.cytetec.heroes.diamondpack3", Tuple.Create(9.99m, "Diamond pack 3")},
            {"org.cytetec.heroes.diamondpack4", Tuple.Create(19.99m, "Diamond pack 4")},
            {"org.cytetec.heroes.diamondpack5", Tuple.Create(49.99m, "Diamond pack 5")},
            {"org.cytetec.heroes.newplayerbundle", Tuple.Create(4.99m, "New player bundle")},
            {"org.cytetec.heroes.adremovalbundle", Tuple.Create(2.99m, "Ad removal bundle")},
            {"org.cytetec.heroes.doublestaminabundle", Tuple.Create(4.99m, "Double stamina bundle")},
            {"org.cytetec.heroes.adplusstaminabundle", Tuple.Create(5.99m, "Ad removal plus stamina bundle")}
        };

        private static int _lastTransaction;

        private readonly IStoreListener _listener;
        private readonly HashSet<Product> _pending = new HashSet<Product>();

        public ProductCollection products { get; private set; }

        public StandInStoreController(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            _listener = listener;
            products = new ProductCollection
            {
                all = definitions.GroupBy(d => d.id).Select(g => CreateProduct(g.First())).ToArray()
            };
        }

        private static Product CreateProduct(ProductDefinition definition)
        {
            Tuple<decimal, string> entry;
            if (!Catalogue.TryGetValue(definition.id, out entry))
            {
                entry = Tuple.Create(0.99m, definition.id);
            }

            return new Product
            {
                definition = definition,
                metadata = new ProductMetadata
                {
                    localizedPrice = entry.Item1,
                    localizedPriceString = "$" + entry.Item1.ToString("F2", CultureInfo.InvariantCulture),
                    localizedDescription = entry.Item2,
                    isoCurrencyCode = "USD"
                }
            };
        }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(products.WithID(productId));
        }

        public void InitiatePurchase(Product product)
        {
            bool pays = StandardPurchasingModule.TestPaysNextPurchase;
            StandardPurchasingModule.TestPaysNextPurchase = false;
            Answer(_listener, () =>
            {
                if (product == null || !products.all.Contains(product))
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (_pending.Contains(product))
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                }
                else if (!pays)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                else
                {
                    product.transactionID = "standin." + (++_lastTransaction);
                    product.receipt = CrossPlatformValidator.MakeReceipt(product.definition.id, product.transactionID);
                    product.hasReceipt = true;
                    if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                    {
                        _pending.Add(product);
                    }
                }
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            _pending.Remove(product);
        }

        /// <summary>Runs the store's answer on the next frame of a MonoBehaviour listener.</summary>
        internal static void Answer(IStoreListener listener, Action answer)
        {
            var behaviour = listener as MonoBehaviour;
            if (behaviour != null)
            {
                behaviour.StartCoroutine(AnswerNextFrame(answer));
            }
            else
            {
                answer();
            }
        }

        private static IEnumerator AnswerNextFrame(Action answer)
        {
            yield return null;
            answer();
        }
    }
}
