/*
 * Plays the gift-opening sequence and moves the pending gift into the player's gold. Open hides
 * its button and triggers the open animation. After 1.1 s the effect and amount appear, 0.2 s
 * later the gold is updated, and 0.8 s after that the close button shows. OnEnable resets the
 * visuals for the next gift.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MMO.Client.Unity.Operations;

namespace UI
{
	public class RewardDlg : MonoBehaviour
	{
		public Animator m_giftAnimation;
		public Button m_openBtn;
		public Transform m_openEffect;
		public Text m_goldsCount;
		public Button m_closeDlgBtn;
		
		public void OnPressOpen()
		{
			m_openBtn.gameObject.SetActive(false);
			m_giftAnimation.SetTrigger("open");
			
			StartCoroutine(AnimateGiftOpen());
			
		}

		private IEnumerator AnimateGiftOpen()
		{
			yield return new WaitForSeconds(1.1f);

			m_giftAnimation.gameObject.SetActive(false);
			m_openEffect.gameObject.SetActive(true);
            // Gift is read as the new gold total: with Gift 1500 and Golds 1000 the dialog shows
            // 500 and then sets Golds to 1500. Clearing Gift hides the gift button on the select
            // screen.
            m_goldsCount.text = (Core.Game.Instance.Gift - MMO.Client.Unity.Reseption.RcClient.Instance.Rc.Golds).ToString();

			yield return new WaitForSeconds(0.2f);
            MMO.Client.Unity.Reseption.RcClient.Instance.Rc.Golds = Core.Game.Instance.Gift;
			Core.Game.Instance.Gift = 0;
			
			yield return new WaitForSeconds(0.8f);
			
			m_closeDlgBtn.gameObject.SetActive(true);
		}

		void OnEnable()
		{
			m_giftAnimation.gameObject.SetActive(true);
			m_openEffect.gameObject.SetActive(false);
			m_closeDlgBtn.gameObject.SetActive(false);
			m_openBtn.gameObject.SetActive(true);
			m_giftAnimation.ResetTrigger("open");

		}

        void Update()
        {

        }
    }
}
