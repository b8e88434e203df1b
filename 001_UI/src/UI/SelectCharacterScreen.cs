/*
 * Drives the vehicle selection screen: player name, XP bar, vehicle list and the dialogs opened
 * over it. Start sets up ads, then either redirects to the SaleRoom scene when a sale is pending
 * or asks the server for a rewarded-ad token, then frees unused assets and fills the XP view. The
 * open and close methods keep only one of the vehicle list, buy-tank and reward dialogs showing.
 * Update polls gold, gift and options-dialog state every frame to toggle the matching buttons.
 */
using UI;
using UnityEngine;
using System.Collections;
using LevelObjects;
using UnityEngine.UI;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Net;
using UnityEngine.Advertisements;

using Utils;


namespace UI
{
	public class SelectCharacterScreen : MonoBehaviour
	{		
		public Text m_playerName;
		
		public Text m_levelName;
		public Text m_xpValue;
		public Image m_xpFill;
		
		public VehicleList m_vehicleList;
		public BuyVehicleDlg m_buyTankDlg;
		public RewardDlg m_rewardDlg;
		public Button m_giftBtn;
		public Button m_tryBuyBtn;

		
		public Transform m_optionsDlgPref;
        public Transform m_changeNameDlg;

        public ShowAdsBtn m_showAds;



        public Transform m_cantRandomBuy;

        public Transform m_buyGoldsDlg;

		private bool m_bShowOptions;
		private Transform m_optionsDlg;
		
		private int m_iSelectedVehicleId;
        /// <summary>
        /// Setting a vehicle shows the can't-random-buy marker when static data gives it
        /// can_random_buy 0, unless the player already owns an item with that vehicle id.
        /// </summary>
        public int SelectedVehicle
        { 
            get { return m_iSelectedVehicleId; }
            set
            {
                m_iSelectedVehicleId = value;

                StaticData.Data dataFile = StaticDb.Instance;
                if (dataFile.vehicle[m_iSelectedVehicleId].can_random_buy.Value == 0)
                {
                    m_cantRandomBuy.gameObject.SetActive(true);
                }
                else
                {
                    m_cantRandomBuy.gameObject.SetActive(false);
                }

                foreach (var item in MMO.Client.Unity.Reseption.RcClient.Instance.Rc.Items)
                {
                    if (item.vehicle_id.Value == m_iSelectedVehicleId)
                    {
                        m_cantRandomBuy.gameObject.SetActive(false);
                        break;
                    }
                }
            }
        }

		
		public void OnOpenChangeNameDlg()
		{
            m_changeNameDlg.gameObject.SetActive(true);
			m_vehicleList.gameObject.SetActive(false);
			m_buyTankDlg.gameObject.SetActive(false);
			m_rewardDlg.gameObject.SetActive(false);
		}

		public void OnCloseChangeNameDlg()
		{
            m_changeNameDlg.gameObject.SetActive(false);
			m_vehicleList.gameObject.SetActive(true);
			m_buyTankDlg.gameObject.SetActive(false);
			m_rewardDlg.gameObject.SetActive(false);
		}

		public void OnCloseBuyTankDlg()
		{
			m_vehicleList.gameObject.SetActive(true);
			m_buyTankDlg.gameObject.SetActive(false);
			m_rewardDlg.gameObject.SetActive(false);
		}

		public void OnShowOptionsDlg()
		{
			// The options dialog destroys itself on Apply or Cancel; Update sees the reference
			// turn null and shows the vehicle list again.
			m_optionsDlg = Instantiate(m_optionsDlgPref) as Transform;
			m_optionsDlg.SetParent(transform, false);
			m_vehicleList.gameObject.SetActive(false);
			

			m_bShowOptions = true;
		}

		public void OnOpenRewardDlg()
		{
			m_vehicleList.gameObject.SetActive(false);
			m_buyTankDlg.gameObject.SetActive(false);
			m_rewardDlg.gameObject.SetActive(true);
		}

		public void OnCloseRewardDlg()
		{
			m_vehicleList.gameObject.SetActive(true);
			m_buyTankDlg.gameObject.SetActive(false);
			m_rewardDlg.gameObject.SetActive(false);
		}

		public void OnOpenBuyTankDlg()
		{
			m_vehicleList.gameObject.SetActive(false);
			m_buyTankDlg.gameObject.SetActive(true);
			m_rewardDlg.gameObject.SetActive(false);
		}
		
		public void OnPressStartBtn()
		{
			// The choice is both handed to Lobby and saved under the selected key before the Lobby
			// scene loads.
			Lobby.SelectedVehicle = SelectedVehicle;
			
			PlayerPrefs.SetInt("selected", SelectedVehicle);
			PlayerPrefs.Save();
			
			Application.LoadLevel("Lobby");
		}
		
		public void OnPressShowAchievements()
		{
			if (!UM_GameServiceManager.Instance.IsConnected)
			{
				UM_GameServiceManager.Instance.Connect();
			}
			
			UM_GameServiceManager.Instance.ShowAchievementsUI();
		}

        public void OnChangePlayerName()
        {
            m_playerName.text = Core.Game.Instance.LocalizeString(MMO.Client.Unity.Reseption.RcClient.Instance.Rc.UserName);
        }

        public void OnPressShowBuyGoldsDlg()
        {
            m_buyGoldsDlg.gameObject.SetActive(true);
        }

		
		/// <summary>
		/// Runs as a coroutine so it can wait for Resources.UnloadUnusedAssets to finish; garbage
		/// collection runs before and after the unload.
		/// </summary>
		IEnumerator Start()
		{
			System.GC.Collect();
			Application.targetFrameRate = 50;
			 
			//setup ads
            if (Advertisement.isSupported)
            {
                if (!Advertisement.isInitialized)
                {
                    Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
                }
            }

			m_playerName.text = Core.Game.Instance.LocalizeString(MMO.Client.Unity.Reseption.RcClient.Instance.Rc.UserName);

			m_showAds.gameObject.SetActive(false);
			
            if (MMO.Client.Unity.Reseption.RcClient.Instance.SalesInfo != null)
			{
                // SaleRoomScreen clears SalesInfo, so coming back from that scene takes the ads
                // branch.
                Application.LoadLevel("SaleRoom");
			}
			else
			{
				// The reply is handled in Rc_OnStartRevardedAds, which may fire after this screen
				// is gone.
				Cl2Rc_StartRevardedAds.SendRequest(MMO.Client.Unity.Reseption.RcClient.Instance.Rc, Rc_OnStartRevardedAds);
			}

			
			LevelObjects.Factory.Instance.Cleanup();

            AsyncOperation unloader = Resources.UnloadUnusedAssets();
            while (!unloader.isDone)
            {
                yield return null;
            }

			System.GC.Collect();




			UpdateXpView();
		}


		
		/// <summary>
		/// Picks the last levelup entry, in enumeration order, whose xp threshold the player's Xp
		/// reaches, defaulting to key 1. With thresholds 1:0, 2:100 and 3:300 and an Xp of 180,
		/// level 2 gives lower 100 and upper 300, so the text reads 180 / 300 and the bar fills to
		/// (180-100)/(300-100) = 0.4.
		/// </summary>
		private void UpdateXpView()
		{
			long iLevelId = 1;
			foreach (var item in StaticDb.Instance.levelup)
			{
                if (MMO.Client.Unity.Reseption.RcClient.Instance.Rc.Xp >= item.Value.xp.Value)
				{
					iLevelId = item.Key;
				}
			}
			
			int lowerXp = StaticDb.Instance.levelup[iLevelId].xp.Value;
			
			// At the top level upper equals lower, and the bar shows full.
			int upperXp = StaticDb.Instance.levelup[iLevelId].xp.Value;
			StaticData.levelup lup;
			if (StaticDb.Instance.levelup.TryGetValue(iLevelId + 1, out lup))
			{
				upperXp = lup.xp.Value; 
			}
			
			int curXp = MMO.Client.Unity.Reseption.RcClient.Instance.Rc.Xp;
			// Clamping keeps the text and fill at their maximum once Xp passes the next threshold.
			curXp = curXp >= upperXp ? upperXp : curXp;
			
			m_xpValue.text = curXp.ToString() + " / " + upperXp.ToString();
			m_xpFill.fillAmount = upperXp > lowerXp ? (float)(curXp - lowerXp) / (float)(upperXp - lowerXp) : 1f;
			m_levelName.text = StaticDb.Instance.levelup[iLevelId].name.Value;
		}

        private void Rc_OnStartRevardedAds(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet ret)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // reply that arrives after leaving the scene does nothing.
            if (this == null)
                return;

            Cl2Rc_StartRevardedAds.Handler h = handler as Cl2Rc_StartRevardedAds.Handler;
            if (h != null && h.Response.m_bSuccess == true)
            {
                StartCoroutine(WaitAds(h.Response.m_token));
            }
        }
		
		/// <summary>
		/// Checks once a second until a rewardedVideo ad is ready, then hands the server token to
		/// the ads button and shows it; polling goes on while ads are unsupported or not ready.
		/// </summary>
		private IEnumerator WaitAds(string token)
		{
			yield return new WaitForSeconds(0.1f);

			while (true)
			{
                if (UnityEngine.Advertisements.Advertisement.isSupported)
                {
                    if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
                    {
                        m_showAds.Token = token;
                        m_showAds.gameObject.SetActive(true);

                        break;
                    }
                }

				yield return new WaitForSeconds(1);
			}
		}


		void Update()
		{
			if (m_bShowOptions && m_optionsDlg == null)
			{
				m_vehicleList.gameObject.SetActive(true);
				m_bShowOptions = false;
			}

            // The try-buy button shows at 100 gold or more, and the gift button whenever a gift is
            // pending, such as one set by ShowAdsBtn.
            if (MMO.Client.Unity.Reseption.RcClient.Instance.Rc.Golds >= 100)
            {
                m_tryBuyBtn.gameObject.SetActive(true);
            }
            else
            {
                m_tryBuyBtn.gameObject.SetActive(false);
            }

			if (Core.Game.Instance.Gift > 0)
			{
				m_giftBtn.gameObject.SetActive(true);
			}
			else
			{
				m_giftBtn.gameObject.SetActive(false);
			}
		}
	}
}
