// Test hooks of the mobile-services plug-in stand-in (not the plug-in's API): nothing in the program calls them.
using System.Collections.Generic;

public static class BillingTestHooks
{
    private static Dictionary<string, GooglePurchaseTemplate> s_payNext = new Dictionary<string, GooglePurchaseTemplate>();

    // The next Purchase(productId) answers paid with this order id and signature.
    public static void PayNext(string productId, string orderId, string signature)
    {
        GooglePurchaseTemplate p = new GooglePurchaseTemplate();
        p.SKU = productId;
        p.orderId = orderId;
        p.signature = signature;
        s_payNext[productId] = p;
    }

    // The store holds this purchase (IsProductPurchased, Inventory.Purchases, RestorePurchases see it).
    public static void AddToInventory(GooglePurchaseTemplate p)
    {
        AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Add(p);
    }

    // Back to the unpaid, empty store.
    public static void Reset()
    {
        s_payNext.Clear();
        AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Clear();
    }

    internal static GooglePurchaseTemplate TakePayment(string productId)
    {
        GooglePurchaseTemplate p;
        if (!s_payNext.TryGetValue(productId, out p))
            return null;
        s_payNext.Remove(productId);
        return p;
    }
}
