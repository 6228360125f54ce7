// Stand-in for the Google Play in-app billing plug-in (not the plug-in itself): a store with no
// products that answers unpaid. No purchase succeeds unless a test's own call (AddTestPurchase)
// sets one; every other purchase and consume fires its failure event.
using System;
using System.Collections.Generic;

/// <summary>
/// Every call in this stub raises its GoogleIABManager event before it returns, and only subscribed
/// handlers run. A purchase allowed by AddTestPurchase works once. It then stays in the owned list
/// that queryInventory reports until consumeProduct removes the first owned entry with that product
/// id.
/// </summary>
public class GooglePurchase
{
    public enum GooglePurchaseState
    {
        purchased,
        canceled,
        refunded,
    }

    public string productId;
    public string originalJson;
    public string signature;
    public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
    public string title;
    public string description;
    public string price;
    public string productId;
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
    internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }
    internal static void PurchaseCompleteAwaitingVerification(string purchaseData, string signature) { if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchaseData, signature); }
    internal static void PurchaseSucceeded(GooglePurchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
    internal static void PurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
    internal static void ConsumePurchaseSucceeded(GooglePurchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
    internal static void ConsumePurchaseFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
}

public static class GoogleIAB
{
    /// <summary>Google Play's BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE.</summary>
    public const int ItemUnavailable = 4;

    public static string PublicKey { get; private set; }

    // Purchases a test allowed (by product id), and those made and not yet consumed.
    private static readonly Dictionary<string, GooglePurchase> ms_testPurchases = new Dictionary<string, GooglePurchase>();
    private static readonly List<GooglePurchase> ms_owned = new List<GooglePurchase>();

    /// <summary>Called by tests only: the next purchase of purchase.productId succeeds with this purchase.</summary>
    public static void AddTestPurchase(GooglePurchase purchase)
    {
        ms_testPurchases[purchase.productId] = purchase;
    }

    public static void init(string publicKey)
    {
        PublicKey = publicKey;
        GoogleIABManager.BillingSupported();
    }

    /// <summary>The store has no products; the owned purchases are those made and not consumed.</summary>
    public static void queryInventory(string[] skus)
    {
        GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(ms_owned), new List<GoogleSkuInfo>());
    }

    public static void purchaseProduct(string sku, string developerPayload)
    {
        GooglePurchase purchase;
        if (!ms_testPurchases.TryGetValue(sku, out purchase))
        {
            GoogleIABManager.PurchaseFailed("Item unavailable: " + sku, ItemUnavailable);
            return;
        }
        ms_testPurchases.Remove(sku);
        ms_owned.Add(purchase);
        // Raises the verification event first, with the test purchase's originalJson and signature
        // as they were set, and then the success event.
        GoogleIABManager.PurchaseCompleteAwaitingVerification(purchase.originalJson, purchase.signature);
        GoogleIABManager.PurchaseSucceeded(purchase);
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase = ms_owned.Find(p => p.productId == sku);
        if (purchase == null)
        {
            GoogleIABManager.ConsumePurchaseFailed("Item not owned: " + sku);
            return;
        }
        ms_owned.Remove(purchase);
        GoogleIABManager.ConsumePurchaseSucceeded(purchase);
    }
}
