// Stand-in for Prime31's Google In-App Billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo;
// global): a billing that answers unpaid. Billing is supported, the inventory holds the asked SKUs and no purchases,
// and a purchase fails, unless a test armed one through GoogleIABStandIn. init answers on the next frame (the caller
// subscribes after calling it); the other calls answer at once.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class GooglePurchase
{
    public enum GooglePurchaseState { Purchased, Canceled, Refunded }

    public string packageName;
    public string orderId;
    public string productId;
    public long purchaseTime;
    public GooglePurchaseState purchaseState;
    public string purchaseToken;
    public string signature;
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

    internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
    internal static void RaiseInventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }
    internal static void RaisePurchaseAwaitingVerification(string receipt, string signature) { if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(receipt, signature); }
    internal static void RaisePurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
    internal static void RaiseConsumed(GooglePurchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
}

public static class GoogleIAB
{
    const int BillingUnavailable = 3, ItemAlreadyOwned = 7; // Google Play billing response codes

    // Raises billingSupportedEvent on the next frame.
    public static void init(string publicKey)
    {
        PluginCallbacks.Later(GoogleIABManager.RaiseBillingSupported);
    }

    public static void setAutoVerifySignatures(bool shouldVerify) { }

    // Raises queryInventorySucceededEvent with the owned purchases and one GoogleSkuInfo per asked SKU.
    public static void queryInventory(string[] skus)
    {
        List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            string price;
            if (!GoogleIABStandIn.Prices.TryGetValue(sku, out price)) price = "-";
            infos.Add(new GoogleSkuInfo { productId = sku, price = price });
        }
        GoogleIABManager.RaiseInventory(new List<GooglePurchase>(GoogleIABStandIn.Owned), infos);
    }

    // Fails (purchaseFailedEvent) unless a test armed the purchase; an armed one becomes owned and raises
    // purchaseCompleteAwaitingVerificationEvent with its receipt JSON and a signature.
    public static void purchaseProduct(string sku)
    {
        if (GoogleIABStandIn.Owned.Exists(p => p.productId == sku)) { GoogleIABManager.RaisePurchaseFailed("Item already owned", ItemAlreadyOwned); return; }
        GooglePurchase purchase = GoogleIABStandIn.TakeArmedPurchase(sku);
        if (purchase == null) { GoogleIABManager.RaisePurchaseFailed("purchase not possible on this machine", BillingUnavailable); return; }
        string receipt = "{\"orderId\":\"" + purchase.orderId + "\",\"packageName\":\"" + purchase.packageName + "\",\"productId\":\"" + sku
            + "\",\"purchaseTime\":" + purchase.purchaseTime + ",\"purchaseState\":0,\"purchaseToken\":\"" + purchase.purchaseToken + "\"}";
        purchase.signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(receipt)));
        GoogleIABStandIn.Owned.Add(purchase);
        GoogleIABManager.RaisePurchaseAwaitingVerification(receipt, purchase.signature);
    }

    // Consumes an owned purchase (it leaves the inventory) and raises consumePurchaseSucceededEvent; unknown SKUs do nothing.
    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase = GoogleIABStandIn.Owned.Find(p => p.productId == sku);
        if (purchase == null) return;
        GoogleIABStandIn.Owned.Remove(purchase);
        GoogleIABStandIn.Consumed.Add(sku);
        GoogleIABManager.RaiseConsumed(purchase);
    }
}
