/*
 * Shows a per-second countdown and hides itself when it ends: a count of 3 shows 3, 2 and 1 for
 * one second each, while 0 or below shows once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace UI
{
    public class RespTimeDlg : MonoBehaviour
    {
		public Text m_text;
		
		public void ShowTimer(int iCount)
		{
            StartCoroutine(AnimateTimer(iCount));
		}

		private IEnumerator AnimateTimer(int iCount)
		{
			while (true)
			{
				m_text.text = iCount.ToString();

				yield return new WaitForSeconds(1);
				
				--iCount;
				if (iCount <= 0)
					break;
			}
			
			
			this.gameObject.SetActive(false);
		}

        void Update()
        {

        }
    }
}
