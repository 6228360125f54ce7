/*
 * Wraps Google Play billing. Initialise subscribes the handlers to GoogleIABManager events and
 * calls GoogleIAB.init; a billing-supported event then triggers an inventory query. A successful
 * query fills Products in SKU order and consumes one outstanding purchase. A purchase runs
 * StartTransaction, then the awaiting-verification event, then ConsumePurchase, which stores
 * "productID;purchaseData;signature" in PlayerPrefs as LastConsumedSKU, so it outlives a restart.
 * FinishTransaction or a consume result clears that value. All state is static, and
 * AndroidClientShop polls it every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GooglePlayInterface
{
    /// <summary>
    /// Passed to GoogleIAB.init in Initialise.
    /// </summary>
    private const string PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    /// <summary>
    /// SKUs sent with each inventory query. A local copy of the same list sets the order of
    /// Products, which AndroidClientShop indexes by ShopItemType value.
    /// </summary>
    private static readonly string[] Skus = { "com.dorbetor.twbk.starterpack", "com.dorbetor.twbk.450g", "com.dorbetor.twbk.950g",
                                              "com.dorbetor.twbk.2000g", "com.dorbetor.twbk.5500g", "com.dorbetor.twbk.12000g" };

    /// <summary>
    /// Purchases from the latest successful query that are in the purchased state; the list is
    /// rebuilt on each query.
    /// </summary>
    private static readonly List<GooglePurchase> PurchasedItems = new List<GooglePurchase>();

    /// <summary>
    /// Stays null until the first successful inventory query, and AndroidClientShop.Update keeps
    /// requesting inventory while it is null.
    /// </summary>
    public static List<StoreProduct> Products { get; private set; }

    /// <summary>
    /// Set by StartTransaction. It is cleared when the purchase fails or when ConsumePurchase takes
    /// over.
    /// </summary>
    private static string ms_lastTransactionSKU;
    public static bool HasInventoryRequest { get; private set; }
    public static bool BillingSupported { get; private set; }
    /// <summary>
    /// Stays true from the start of a purchase until the consume step ends, including a consume
    /// stored in an earlier session.
    /// </summary>
    public static bool HasPendingTransaction
    {
        get { return ms_lastTransactionSKU != null || HasPendingConsume; }
    }

    public static bool HasPendingConsume
    {
        get { return LastConsumedSKU != null; }
    }

    public static void RequestInventory()
    {
        // Prevents overlapping queries; the query success and failure handlers reset the flag.
        if (BillingSupported && !HasInventoryRequest)
        {
            HasInventoryRequest = true;
            GoogleIAB.queryInventory(Skus);
        }
    }

    public static bool CanBuyProductsNow()
    {
        // Buying needs billing support, no open purchase or consume, and at least one product
        // loaded.
        bool result = NetworkAvailable() && BillingSupported && !HasPendingTransaction && Products != null && Products.Count > 0;

        return result;
    }

    public static bool NetworkAvailable()
    {
        return true;
    }

    public static void Initialise()
    {
        ms_lastTransactionSKU = null;

        // Removing each handler before adding it keeps it subscribed once if Initialise runs
        // again; otherwise every event would run the handler twice.
        GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
        GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;

        GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
        GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailedEvent;
        GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;

        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= PurchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseFailedEvent -= PurchaseFailedEvent;
        GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
        GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceeded;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;

        GoogleIABManager.consumePurchaseSucceededEvent  -= ConsumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseSucceededEvent  += ConsumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent     -= ConsumePurchaseFailedEvent;
        GoogleIABManager.consumePurchaseFailedEvent     += ConsumePurchaseFailedEvent;

        // The handlers are attached first, so the billing events that follow init reach them.
        GoogleIAB.init(PublicKey);
    }

    public static void FinishTransaction()
    {
        LastConsumedSKU = null;
    }

    public static bool StartTransaction(string productID, string payload)
    {
        // The SKU is recorded before the purchase call so the awaiting-verification handler can
        // pair the returned data with it. The method always returns true; the outcome arrives
        // later through events.
        ms_lastTransactionSKU = productID;
        GoogleIAB.purchaseProduct(productID, payload);

        return true;
    }

    //-----------------------------------------------------------------//
    private static void PurchaseFailedEvent(string error, int responseCode)
    {
        // Only the open purchase is cleared; any stored LastConsumedSKU stays.
        ms_lastTransactionSKU = null;
    }

    //-----------------------------------------------------------------//
    private static void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        // Consumes at once under the SKU saved by StartTransaction, keeping the data and signature
        // for the server check in AndroidClientShop.Update.
        ConsumePurchase(ms_lastTransactionSKU, purchaseData, signature);
    }

    //-----------------------------------------------------------------//
    private static void BillingSupportedEvent()
    {
        // Inventory is requested as soon as billing support is confirmed.
        BillingSupported = true;
        RequestInventory();
    }

    //-----------------------------------------------------------------//
    private static void BillingNotSupportedEvent(string error)
    {
        BillingSupported = false;
    }

    //-----------------------------------------------------------------//
    private static void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos)
    {
        PurchasedItems.Clear();
        foreach (GooglePurchase item in purchases)
        {
            if ((int)item.purchaseState == (int)GooglePurchase.GooglePurchaseState.purchased)
            {
                PurchasedItems.Add(item);
            }
        }

        // A new list replaces Products, built in the order the plugin returned the SKU details.
        Products = new List<StoreProduct>();

        foreach (GoogleSkuInfo sku in skuInfos)
        {
            StoreProduct product = new StoreProduct(sku.title, sku.description, sku.price, sku.productId);

            Products.Add(product);
        }

        string[] skus = { "com.dorbetor.twbk.starterpack", "com.dorbetor.twbk.450g", "com.dorbetor.twbk.950g",
                                "com.dorbetor.twbk.2000g", "com.dorbetor.twbk.5500g", "com.dorbetor.twbk.12000g" };

        //reorder list
        List<StoreProduct> reordered = new List<StoreProduct>(Products);

        // Moves each product into the slot of its SKU in the fixed list. Example: with all six
        // products returned, the 450g product lands at index 1. Slots at or beyond the returned
        // count are skipped, and a product whose ID is not listed keeps its original slot.
        foreach (StoreProduct p in Products)
        {
            for (int i = 0; i < skus.Length; i++)
            {
                if (skus[i] == p.ID)
                {
                    if (i < reordered.Count)
                    {
                        reordered[i] = p;
                    }
                    break;
                }
            }
        }

        Products = reordered;

        // the last item wont get consumed without this so force consume any outstanding items each time we query. 
        GooglePurchase purchase = PurchasedItems.Count > 0 ? PurchasedItems[0] : null;

        // Each query consumes only the first purchased item; any others wait for later queries.
        if (purchase != null)
        {
            string productID = purchase.productId;
            string purchaseData = purchase.originalJson;
            string signature = purchase.signature;

            ConsumePurchase(productID,purchaseData,signature);
        }

        // Cleared only after Products and the consume state are set, which lets the next query
        // run.
        HasInventoryRequest = false;
    }

    //-----------------------------------------------------------------//
    private static void QueryInventoryFailedEvent(string error)
    {
        // Products is left as it was, so after a failed first query it stays null and Update asks
        // again.
        HasInventoryRequest = false;
    }

    //-----------------------------------------------------------------//
    private static void PurchaseSucceeded(GooglePurchase purchase)
    {
    }

    //-----------------------------------------------------------------//
    private static void ConsumePurchase(string productID, string purchaseData, string signature)
    {
        // Joins the values with ';', and AndroidClientShop.Update later reads parts 1 and 2.
        // Example: SKU "a", data "d" and signature "s" are stored as "a;d;s".
        LastConsumedSKU = productID + ";" + purchaseData + ";" + signature;
        // HasPendingTransaction stays true through this handover because LastConsumedSKU is now
        // set.
        ms_lastTransactionSKU = null;

        GoogleIAB.consumeProduct(productID);
    }

    //-----------------------------------------------------------------//
    private static void ConsumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        // A successful or failed consume both clear the stored value, which ends
        // HasPendingConsume.
        LastConsumedSKU = null;
    }

    //-----------------------------------------------------------------//
    private static void ConsumePurchaseFailedEvent(string error)
    {
        LastConsumedSKU = null;
    }

    //-----------------------------------------------------------------//
    public static string LastConsumedSKU
    {
        get
        {
            // Backed by PlayerPrefs instead of a field, so a pending consume survives an app
            // restart. A missing key reads as null.
            return PlayerPrefs.HasKey("LastConsumedSKU") ? PlayerPrefs.GetString("LastConsumedSKU") : null;
        }
        private set
        {
            // A null value deletes the key. A null value with no key changes nothing, though the
            // prefs are still saved.
            if (value == null && PlayerPrefs.HasKey("LastConsumedSKU"))
            {
                PlayerPrefs.DeleteKey("LastConsumedSKU");
            }
            else if (value != null)
            {
                PlayerPrefs.SetString("LastConsumedSKU", value);
            }

            // Saves on every set so the change is written to disk immediately.
            PlayerPrefs.Save();
        }
    }
}
