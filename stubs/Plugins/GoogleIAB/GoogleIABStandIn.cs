// Test hooks of the Google billing stand-in (GoogleIAB): no real plug-in has these. Only a test's own call makes a
// purchase go through.
using System;
using System.Collections.Generic;

public static class GoogleIABStandIn
{
    public static List<string> Consumed = new List<string>();              // SKUs consumed, in order
    public static List<GooglePurchase> Owned = new List<GooglePurchase>(); // purchases not yet consumed
    public static Dictionary<string, string> Prices = new Dictionary<string, string>(); // SKU -> price text ("-" if absent)

    static string armedOrderId, armedToken;

    // The next purchaseProduct succeeds with these ids.
    public static void AllowNextPurchase(string orderId, string purchaseToken)
    {
        armedOrderId = orderId;
        armedToken = purchaseToken;
    }

    internal static GooglePurchase TakeArmedPurchase(string sku)
    {
        if (armedOrderId == null) return null;
        int dot = sku.LastIndexOf('.');
        GooglePurchase purchase = new GooglePurchase
        {
            orderId = armedOrderId,
            purchaseToken = armedToken,
            productId = sku,
            packageName = dot > 0 ? sku.Substring(0, dot) : sku,
            purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            purchaseState = GooglePurchase.GooglePurchaseState.Purchased
        };
        armedOrderId = armedToken = null;
        return purchase;
    }

    // Back to the start: nothing armed, owned, consumed or priced, no plug-in callback pending.
    public static void Reset()
    {
        armedOrderId = armedToken = null;
        Consumed.Clear();
        Owned.Clear();
        Prices.Clear();
        PluginCallbacks.Clear();
    }
}
