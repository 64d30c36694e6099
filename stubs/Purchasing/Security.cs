// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security). A receipt is valid
// only when the billing stand-in made it: {"Store":"StandInStore","TransactionID":..,"Payload":..},
// where Payload is {"json":..,"signature":..} and the signature is an HMAC-SHA256 of json with a
// key that lives only in this process. Anything else throws IAPSecurityException.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public enum GooglePlayPurchaseState
    {
        Purchased
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public string transactionID { get; internal set; }
        public GooglePlayPurchaseState purchaseState { get; internal set; }
        public string purchaseToken { get; internal set; }
    }

    /// <summary>This store never makes Apple receipts; the type exists for callers that test for it.</summary>
    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public string transactionID { get; internal set; }
        public string originalTransactionIdentifier { get; internal set; }
        public DateTime subscriptionExpirationDate { get; internal set; }
        public DateTime cancellationDate { get; internal set; }
        public int quantity { get; internal set; }
    }

    /// <summary>The store keys a project embeds; this store signs with its own key instead.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            // Unity's generated AppleTangle.Data returns the Apple root certificate data, but this
            // stub returns an empty array.
            return new byte[0];
        }
    }

    public class CrossPlatformValidator
    {
        private const string StoreName = "StandInStore";

        private static readonly byte[] SigningKey = RandomNumberGenerator.GetBytes(32);

        /// <summary>
        /// Unity's validator uses these arguments to check store signatures and the bundle id. This
        /// stub ignores all three and checks receipts only against its own in-process signing key.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>
        /// Unity's Validate returns receipts of the type that matches the store that issued them.
        /// This stub accepts only its own receipts and always answers a single GooglePlayReceipt
        /// whose purchase state is Purchased.
        /// </summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            JObject payload;
            try
            {
                var receipt = JObject.Parse(unityIAPReceipt);
                if ((string) receipt["Store"] != StoreName)
                {
                    throw new IAPSecurityException("Receipt was not made by this store");
                }

                payload = JObject.Parse((string) receipt["Payload"]);
            }
            catch (JsonException e)
            {
                throw new IAPSecurityException("Malformed receipt: " + e.Message);
            }

            var json = (string) payload["json"];
            var signature = (string) payload["signature"];
            if (json == null || signature == null || signature != Sign(json))
            {
                throw new IAPSecurityException("Invalid receipt signature");
            }

            var purchase = JObject.Parse(json);
            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt
                {
                    productID = (string) purchase["productId"],
                    transactionID = (string) purchase["orderId"],
                    purchaseDate = DateTime.Parse((string) purchase["purchaseTime"], CultureInfo.InvariantCulture,
                        DateTimeStyles.RoundtripKind),
                    purchaseState = GooglePlayPurchaseState.Purchased,
                    purchaseToken = (string) purchase["purchaseToken"]
                }
            };
        }

        /// <summary>Called by the billing stand-in for a paid purchase.</summary>
        internal static string MakeReceipt(string productId, string transactionId)
        {
            var json = new JObject
            {
                {"orderId", transactionId},
                {"productId", productId},
                {"purchaseTime", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture)},
                {"purchaseToken", "token." + transactionId}
            }.ToString(Formatting.None);
            var payload = new JObject {{"json", json}, {"signature", Sign(json)}}.ToString(Formatting.None);
            return new JObject
            {
                {"Store", StoreName},
                {"TransactionID", transactionId},
                {"Payload", payload}
            }.ToString(Formatting.None);
        }

        private static string Sign(string json)
        {
            using (var hmac = new HMACSHA256(SigningKey))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(json)));
            }
        }
    }
}
