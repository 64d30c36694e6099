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
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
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
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    /// <summary>Store-specific product ids; this store uses the plain id, so it keeps none.</summary>
    public class IDs : IEnumerable
    {
        public void Add(string id, params string[] stores)
        {
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            yield break;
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
        internal readonly List<string> Products = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(id);
            return this;
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            return AddProduct(id, type);
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedDescription { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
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

        public ProductCollection products { get; private set; }

        public StandInStoreController(IStoreListener listener, IEnumerable<string> ids)
        {
            _listener = listener;
            products = new ProductCollection
            {
                all = ids.Distinct().Select(CreateProduct).ToArray()
            };
        }

        private static Product CreateProduct(string id)
        {
            Tuple<decimal, string> entry;
            if (!Catalogue.TryGetValue(id, out entry))
            {
                entry = Tuple.Create(0.99m, id);
            }

            return new Product
            {
                definition = new ProductDefinition { id = id },
                metadata = new ProductMetadata
                {
                    localizedPriceString = "$" + entry.Item1.ToString("F2", CultureInfo.InvariantCulture),
                    localizedDescription = entry.Item2
                }
            };
        }

        public void InitiatePurchase(string productId)
        {
            var product = products.all.First(p => p.definition.id == productId);
            bool pays = StandardPurchasingModule.TestPaysNextPurchase;
            StandardPurchasingModule.TestPaysNextPurchase = false;
            Answer(_listener, () =>
            {
                if (!pays)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                else
                {
                    product.transactionID = "standin." + (++_lastTransaction);
                    product.receipt = CrossPlatformValidator.MakeReceipt(product.definition.id, product.transactionID);
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            });
        }

        /// <summary>This store keeps no pending purchases to close.</summary>
        public void ConfirmPendingPurchase(Product product)
        {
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
