/*
 * Sells gold packs through in-app billing and credits them through the game server. OnPressBuyGold
 * maps a gold count to a store product and starts the store purchase. InAppBilling later raises
 * OnTransactionComplite, which sends the order id and signature to the server and consumes the
 * store transaction only when the server reports success. The handler is subscribed in OnEnable
 * and removed in OnDisable, so transactions are handled only while the dialog is shown.
 */
using UnityEngine;
using Utils;
using UnityEngine.UI;
using MMO.Client.Unity.Operations;

namespace UI
{
    public class BuyCoinsDlg : MonoBehaviour
    {
        public Text m_smallPrice;
        public Text m_mediumPrice;
        public Text m_bigPrice;

        private int m_iCount;
        private InAppBilling m_inapp;

        public void OnPressExit()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// The count picks the product: 25000 gives the big pack, 5000 the medium one, and any
        /// other value, such as 1000, falls back to the small pack.
        /// </summary>
        public void OnPressBuyGold(int iCount)
        {
            string productId = "gold.packsmall";
            if (iCount == 25000)
                productId = "gold.packbig";
            if (iCount == 5000)
                productId = "gold.packmedium";

            m_iCount = iCount;

          m_inapp.TryBuy(productId);
        }

        void OnTransactionComplite(InAppTransaction transaction)
        {
            if (transaction.success)
            {
                // The amount sent to the server comes from the completed product id rather than
                // the last button press, so a transaction that arrives without a matching press
                // still sends its pack's count; a product id outside the three packs keeps the
                // previous m_iCount.
                if (transaction.productId == "gold.packsmall")
                    m_iCount = 1000;
                if (transaction.productId == "gold.packmedium")
                    m_iCount = 5000;
                if (transaction.productId == "gold.packbig")
                    m_iCount = 25000;


                MMO.Client.Unity.Reseption.RcClient.Instance.Rc.TryBuyGold(m_iCount, transaction.orderId, transaction.signature, 
                                                                           delegate(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet retCode)
                                                                           {
                                                                            Cl2Sv_BuyGolds.Handler h = handler as Cl2Sv_BuyGolds.Handler;
                                                                            if (h.Response.m_bSuccess == true)
                                                                            {
                                                                                // Consuming only after server success leaves a
                                                                                // rejected transaction unconsumed in the store.
                                                                                m_inapp.Consume(transaction);

                                                                                this.gameObject.SetActive(false);
                                                                            }
                                                                           });
            }
        }


        void OnEnable()
        {
            m_inapp = InAppBilling.Instance;
            // Subscribing before the ComplitePurchase calls means any transaction event those
            // calls raise reaches OnTransactionComplite.
            m_inapp.OnTransactionComplite += OnTransactionComplite;


            m_inapp.ComplitePurchase("gold.packsmall");
            m_inapp.ComplitePurchase("gold.packmedium");
            m_inapp.ComplitePurchase("gold.packbig");

            m_smallPrice.text = m_inapp.GetPriceStr("gold.packsmall");
            m_mediumPrice.text = m_inapp.GetPriceStr("gold.packmedium");
            m_bigPrice.text = m_inapp.GetPriceStr("gold.packbig");
        }

        void OnDisable()
        {
            if (m_inapp != null)
                m_inapp.OnTransactionComplite -= OnTransactionComplite;
        }


        void Start()
        {

        }
    }
}
