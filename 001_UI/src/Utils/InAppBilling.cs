using UnityEngine;
using System;

namespace Utils
{
    public class InAppTransaction
    {
        public bool success;
        public string productId;
        public string orderId;
        public string signature;
    }

    public class InAppBilling
    {
        public Action<InAppTransaction> OnTransactionComplite;
        public Action<bool> OnInitComplite;

        static InAppBilling s_instance;
        public static InAppBilling Instance
        {
            get
            {
                return s_instance ?? (s_instance = new InAppBilling());
            }
        }

        public bool Inited { get {
#if UNITY_ANDROID
            return SA_Singleton<UM_InAppPurchaseManager>.Instance.IsInited;
#else
               return true;
#endif
        } }

        public void Init()
        {
#if UNITY_ANDROID
            if (SA_Singleton<UM_InAppPurchaseManager>.Instance.IsInited == false)
            {
                UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnBillingConnectFinishedAction;
                SA_Singleton<UM_InAppPurchaseManager>.Instance.Init();
            }
#endif
        }

        public void TryBuy(string id)
        {
            PlayerPrefs.SetInt("BeginTransaction", 1);
            PlayerPrefs.Save();
            SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase(id);
        }

        public static bool IsVipUser()
        {
#if UNITY_ANDROID
            if (SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.Purchases.Count > 0)
            {
                return true;
            }
            else
                return false;
#else
               return false;
#endif
        }

        public void ComplitePurchase(string id)
        {
#if UNITY_ANDROID
            foreach (GooglePurchaseTemplate p in SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.Purchases)
            {
                if (p.SKU == id)
                {
                    InAppTransaction transaction = new InAppTransaction();
                    transaction.success = true;
                    transaction.productId = id;
                    transaction.signature = p.signature;
                    transaction.orderId = p.orderId;
                    if (OnTransactionComplite != null)
                        OnTransactionComplite(transaction);
                    break;
                }
            }
#endif
        }

        

        public void RestoreIfNeed()
        {
            if (PlayerPrefs.GetInt("BeginTransaction", 0) == 1)
            {
                RestorePushes();
                PlayerPrefs.SetInt("BeginTransaction", 0);
                PlayerPrefs.Save();
            }
        }

        public bool IsProductPurchased(string id)
        {
#if UNITY_ANDROID
            return SA_Singleton<UM_InAppPurchaseManager>.Instance.IsProductPurchased(id);
#else
               return false;
#endif
        }

        public void RestorePushes()
        {
#if UNITY_ANDROID
            SA_Singleton<UM_InAppPurchaseManager>.Instance.RestorePurchases();
#endif
        }

        public void Consume(InAppTransaction transaction)
        {
#if UNITY_ANDROID
            foreach(var v in SA_Singleton<UM_InAppPurchaseManager>.Instance.InAppProducts)
            {
                if (v.id == transaction.productId)
                {
                    SA_Singleton<AndroidInAppPurchaseManager>.Instance.Consume(v.AndroidTemplate.SKU);
                    break;
                }
            }
#endif
        }

        public string GetPriceStr(string id)
        {
#if UNITY_ANDROID
            UM_InAppProduct p = SA_Singleton<UM_InAppPurchaseManager>.Instance.GetProductById(id);
            if (p != null)
            {
                return p.LocalizedPrice;
            }
#endif
            return "Buy";
        }

#if UNITY_ANDROID
        private void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
        {
            InAppTransaction transaction = new InAppTransaction();
            transaction.success = result.isSuccess;
            transaction.productId = result.product.id;
            transaction.signature = result.Google_PurchaseInfo.signature;
            transaction.orderId = result.Google_PurchaseInfo.orderId;
            if (OnTransactionComplite != null)
                OnTransactionComplite(transaction);

            if (result.isSuccess)
            {
                Debug.Log("Product " + result.product.id + " purchase Success");
            }
            else
            {
                string msg = "ERROR: Product " + result.product.id + " purchase Failed" + " (" + result.ResponceCode.ToString() + " )";
                Debug.Log(msg);
            } 
        }
        
        private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result) {  
            UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinishedAction; 

            if(result.isSuccess) {
                UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinishedAction;
                Debug.Log("InAppBiling - Connected");
            } else {
                Debug.Log("InAppBiling - Failed to connect");
            }

            if (OnInitComplite != null)
                OnInitComplite(result.isSuccess);
        }
#endif
    }
}
