// Stand-in for the mobile-services plug-in (billing): connects, answers every purchase unpaid, holds no purchase; not the plug-in's code.
using System;
using System.Collections.Generic;

public class GooglePurchaseTemplate
{
    public string SKU = string.Empty;
    public string orderId = string.Empty;
    public string signature = string.Empty;
}

public class GoogleProductTemplate
{
    public string SKU;
}

public class UM_InAppProduct
{
    public string id;
    public string LocalizedPrice;
    public GoogleProductTemplate AndroidTemplate;
}

public class UM_BillingConnectionResult
{
    public bool isSuccess;
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public int ResponceCode;
    public UM_InAppProduct product;
    public GooglePurchaseTemplate Google_PurchaseInfo;
}

public class AndroidInventory
{
    public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    public AndroidInventory Inventory = new AndroidInventory();

    /// <summary>
    /// Removes the matching purchases at once, with no request to the store, whereas the plug-in
    /// sends the consume request to Google Play and only then reports the result.
    /// </summary>
    public void Consume(string sku)
    {
        Inventory.Purchases.RemoveAll(p => p.SKU == sku);
        Console.WriteLine("[UM] consumed " + sku);
    }
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
    public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction;
    public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;

    private bool m_inited;
    private List<UM_InAppProduct> m_products = new List<UM_InAppProduct>();

    public bool IsInited
    {
        get { return m_inited; }
    }

    public List<UM_InAppProduct> InAppProducts
    {
        get { return m_products; }
    }

    /// <summary>
    /// Reports a successful connection right away, inside this call, without contacting any store;
    /// the plug-in connects to the platform billing service and reports the outcome later through
    /// this event.
    /// </summary>
    public void Init()
    {
        m_inited = true;
        UM_BillingConnectionResult result = new UM_BillingConnectionResult();
        result.isSuccess = true;
        if (OnBillingConnectFinishedAction != null)
            OnBillingConnectFinishedAction(result);
    }

    public UM_InAppProduct GetProductById(string id)
    {
        UM_InAppProduct p = m_products.Find(x => x.id == id);
        if (p == null)
        {
            p = new UM_InAppProduct();
            p.id = id;
            p.LocalizedPrice = "$0.99";
            p.AndroidTemplate = new GoogleProductTemplate();
            p.AndroidTemplate.SKU = id;
            m_products.Add(p);
        }
        return p;
    }

    // Unpaid unless a test called BillingTestHooks.PayNext for this product.
    public void Purchase(string productId)
    {
        GooglePurchaseTemplate paid = BillingTestHooks.TakePayment(productId);
        Console.WriteLine("[UM] purchase " + productId + (paid != null ? ": paid" : ": unpaid"));
        if (paid != null)
            FirePurchase(GetProductById(productId), paid, true);
        else
        {
            GooglePurchaseTemplate none = new GooglePurchaseTemplate();
            none.SKU = productId;
            FirePurchase(GetProductById(productId), none, false);
        }
    }

    public bool IsProductPurchased(string id)
    {
        return AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Exists(p => p.SKU == id);
    }

    // Reports each purchase the inventory holds (only a test puts one there).
    public void RestorePurchases()
    {
        Console.WriteLine("[UM] restore purchases");
        foreach (GooglePurchaseTemplate p in AndroidInAppPurchaseManager.Instance.Inventory.Purchases.ToArray())
            FirePurchase(GetProductById(p.SKU), p, true);
    }

    private void FirePurchase(UM_InAppProduct product, GooglePurchaseTemplate info, bool success)
    {
        UM_PurchaseResult result = new UM_PurchaseResult();
        result.isSuccess = success;
        result.ResponceCode = success ? 0 : 1;
        result.product = product;
        result.Google_PurchaseInfo = info;
        if (OnPurchaseFlowFinishedAction != null)
            OnPurchaseFlowFinishedAction(result);
    }
}
