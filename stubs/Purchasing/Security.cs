// Stand-in for Unity IAP's UnityEngine.Purchasing.Security: validates a paid purchase's receipt. The stand-in's store
// pays nothing, so only a receipt a test makes ever passes.
//
// A receipt is Unity's unified JSON {"Store", "TransactionID", "Payload"}; here Store is "StandInStore" and Payload
// is JSON {"productId", "purchaseDate" (round-trip date), "bundleId" (Application.identifier)}.
// Anything else (null, malformed, another store, another app) throws IAPSecurityException.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        const string StoreName = "StandInStore";

        readonly bool keysMatch;
        readonly string appBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            keysMatch = googlePublicKey != null && googlePublicKey.SequenceEqual(GooglePlayTangle.Data())
                && appleRootCert != null && appleRootCert.SequenceEqual(AppleTangle.Data());
            this.appBundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (!keysMatch)
                throw new IAPSecurityException("The validator's keys are not the store's.");
            if (string.IsNullOrEmpty(unityIAPReceipt))
                throw new IAPSecurityException("No receipt.");
            try
            {
                var receipt = Parse(unityIAPReceipt);
                var payload = Parse((string)receipt["Payload"]);
                var transactionId = (string)receipt["TransactionID"];
                var productId = (string)payload["productId"];
                if ((string)receipt["Store"] != StoreName || string.IsNullOrEmpty(transactionId)
                    || string.IsNullOrEmpty(productId) || (string)payload["bundleId"] != appBundleId)
                    throw new IAPSecurityException("The receipt is not from this store and app.");
                var date = DateTime.Parse((string)payload["purchaseDate"], CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind);
                return new IPurchaseReceipt[] { new StandInReceipt(productId, transactionId, date) };
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException
                || e is ArgumentException)
            {
                throw new IAPSecurityException("Malformed receipt.");
            }
        }

        static JObject Parse(string json)
        {
            var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            return JsonConvert.DeserializeObject<JObject>(json, settings)
                ?? throw new IAPSecurityException("Empty receipt.");
        }
    }

    // The stand-in's Google Play public key (normally generated into the project by the IAP obfuscator).
    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return Encoding.ASCII.GetBytes("StandInStore Google Play key");
        }
    }

    // The stand-in's Apple root certificate (normally generated into the project by the IAP obfuscator).
    public class AppleTangle
    {
        public static byte[] Data()
        {
            return Encoding.ASCII.GetBytes("StandInStore Apple root certificate");
        }
    }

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

    internal class StandInReceipt : IPurchaseReceipt
    {
        public StandInReceipt(string productID, string transactionID, DateTime purchaseDate)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.purchaseDate = purchaseDate;
        }

        public string productID { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public string transactionID { get; private set; }
    }
}
