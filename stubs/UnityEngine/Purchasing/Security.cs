// Stands in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security) and its generated key holders
// GooglePlayTangle and AppleTangle: they hold no key, and the validator accepts no receipt.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt { public int purchaseState; }

    public class AppleInAppPurchaseReceipt
    {
        public string originalTransactionIdentifier;
        public DateTime subscriptionExpirationDate, cancellationDate;
        public int quantity;
    }

    public static class GooglePlayTangle { public static byte[] Data() => new byte[0]; }
    public static class AppleTangle { public static byte[] Data() => new byte[0]; }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
        public IPurchaseReceipt[] Validate(string unityIAPReceipt) => throw new IAPSecurityException("no key: no receipt is valid");
    }
}
