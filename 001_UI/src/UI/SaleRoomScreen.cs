/*
 * Shows a single vehicle offered for sale and buys it through in-app billing. Start takes the
 * pending SalesInfo from RcClient, spawns the vehicle view, shows the store price and subscribes
 * to transaction events. A successful store transaction is sent to the server with the sale token,
 * and the scene returns to SelectCharacter whatever the server replies.
 */
using UnityEngine;
using UI;
using MMO.Client.Unity.Operations;
using UnityEngine.UI;
using Utils;


namespace UI
{
    public class SaleRoomScreen : MonoBehaviour
    {
		public Transform m_tankPivot;
		public Text m_price;
		
		private MMO.Client.Unity.Reseption.SalesInfo m_saleInfo;
		private LevelObjects.TankView m_view;
		
		private InAppBilling m_inapp;
		
		public void OnPressExit()
		{
            Application.LoadLevel("SelectCharacter");
		}


		public void OnPressBuy()
		{
			m_inapp.TryBuy(StaticDb.Instance.vehicle[m_saleInfo.vehicleId].store_id.Value);
		}
		
		private void OnTransactionComplite(InAppTransaction transaction)
		{
			if (transaction.success)
			{
				MMO.Client.Unity.Reseption.RcClient.Instance.Rc.TryBuyVehicle(m_saleInfo.vehicleId, transaction.orderId, transaction.signature, m_saleInfo.token, delegate( MMO.Common.IOperationHandler handler, MMO.Common.EOpRet retCode )
				                                                              {
					TryBuyVehicle.Handler h = handler as TryBuyVehicle.Handler;
					if (h.Response.m_bSuccess)
					{}

					Application.LoadLevel("SelectCharacter");
				});
			}
			
		}
		
		void OnDestroy()
		{
			// Removes this screen from the billing instance's event so a later transaction does
			// not call it after destruction.
			m_inapp.OnTransactionComplite -= OnTransactionComplite;
		}
		
        void Start()
        {
			m_inapp = InAppBilling.Instance;
			
			
			m_saleInfo = MMO.Client.Unity.Reseption.RcClient.Instance.SalesInfo;
			// Clearing SalesInfo stops SelectCharacterScreen.Start from loading this scene again
			// when the player returns.
			MMO.Client.Unity.Reseption.RcClient.Instance.SalesInfo = null;

			m_view = LevelObjects.Factory.Instance.InstanceTankView(m_saleInfo.vehicleId, m_tankPivot);
			m_view.EnableParticles(false);
			
			
			m_price.text = m_inapp.GetPriceStr(StaticDb.Instance.vehicle[m_saleInfo.vehicleId].store_id.Value);
			
			m_inapp.OnTransactionComplite += OnTransactionComplite;
        }
    }
}
