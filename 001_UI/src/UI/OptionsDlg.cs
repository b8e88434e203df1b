/*
 * Edits region, render quality, sound and FPS-display settings and keeps them in PlayerPrefs.
 * Start loads the stored indices into the dropdowns and applies them at once, so the saved
 * settings are in effect even if the dialog is cancelled. Apply re-applies the current dropdown
 * values and destroys the dialog, and Cancel only destroys it. The controls and options panels are
 * swapped in place.
 */
using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity.Reseption;
using Core;

namespace UI
{
	public class OptionsDlg : MonoBehaviour
	{
		public Dropdown m_renderQualityList;
		public Dropdown m_regionList;
		public Dropdown m_soundList;
		public Transform m_controlsDlg;
		public Transform m_optionsDlg;
		public Toggle m_showFps;


		public void OnPressApply()
		{
			// show_fps is written only on Apply; Start does not read it back into the toggle.
			PlayerPrefs.SetInt("show_fps", m_showFps.isOn ? 1 : 0);

            this.OnSelectRegion(m_regionList.value);
            this.OnSelectRenderQuality(m_renderQualityList.value);
            this.OnSelectSound(m_soundList.value);

            Destroy(this.gameObject);
		}


        public void OnPressCancel()
        {
            Destroy(this.gameObject);
        }


		public void OnOpenControlsDlg()
		{
			m_controlsDlg.gameObject.SetActive(true);
			m_optionsDlg.gameObject.SetActive(false);
		}
		
		public void OnCloseControlsDlg()
		{
			m_controlsDlg.gameObject.SetActive(false);
			m_optionsDlg.gameObject.SetActive(true);
		}

		public void OnEnableDevMove()
		{
			m_regionList.interactable = true;
		}

		/// <summary>
		/// Indices 0 to 2 each set a server address; any other index leaves the address unchanged
		/// but is still saved. The address goes under the region key and the index under a key
		/// prefixed with OptionsDlg, which Start reads back for the dropdown.
		/// </summary>
		public void OnSelectRegion(int iItem)
		{
			switch (iItem)
			{
			case 0:
				RcClient.Instance.Settings.ServerAddress = "203.0.113.10:5040";
				break;
			
			case 1:
				RcClient.Instance.Settings.ServerAddress = "10.10.11.101:5040";
				break;
			case 2:
				RcClient.Instance.Settings.ServerAddress = "203.0.113.20:5040";
				break;
			}
			
			PlayerPrefs.SetString(GameSettings.PlayerPrefs_Region, RcClient.Instance.Settings.ServerAddress);
            PlayerPrefs.SetInt("OptionsDlg" + GameSettings.PlayerPrefs_Region, iItem);
      		PlayerPrefs.Save();
		}
		
		public void OnSelectRenderQuality(int iItem)
		{
			PlayerPrefs.SetInt(GameSettings.PlayerPrefs_RenderQuality, iItem);
			PlayerPrefs.Save();
			
			GameSettings.ApplyRenderQuality();
		}

		public void OnSelectSound(int iItem)
		{
			PlayerPrefs.SetInt(GameSettings.PlayerPrefs_Sound, iItem);
            // Sound stores the same index under both its own key and the OptionsDlg-prefixed key.
            PlayerPrefs.SetInt("OptionsDlg" + GameSettings.PlayerPrefs_Sound, iItem);
			PlayerPrefs.Save();
			
			GameSettings.ApplySound();
		}

		void Start()
		{
			m_controlsDlg.gameObject.SetActive(false);
			m_optionsDlg.gameObject.SetActive(true);

			// The region list stays locked until OnEnableDevMove is called.
			m_regionList.interactable = false;


            // Defaults when nothing is stored: region index 2, render quality 1, sound 0.
            int index = PlayerPrefs.GetInt("OptionsDlg" + GameSettings.PlayerPrefs_Region, 2);
			m_regionList.value = index;
			OnSelectRegion(index);

			index = PlayerPrefs.GetInt(GameSettings.PlayerPrefs_RenderQuality, 1);
			m_renderQualityList.value = index;
			OnSelectRenderQuality(index);


            index = PlayerPrefs.GetInt("OptionsDlg" + GameSettings.PlayerPrefs_Sound, 0);
			m_soundList.value = index;
			OnSelectSound(index);

        }


        void Update()
        {

        }
    }
}
