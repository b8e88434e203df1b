/*
 * Renders its camera for one frame roughly every 0.2 seconds by enabling it for a frame and then
 * disabling it again.
 */
using UnityEngine;
using System.Collections;

namespace UI
{
	public class RadarCamera : MonoBehaviour
	{
		void Start()
		{
			StartCoroutine(RenderDelay());
		}

		private IEnumerator RenderDelay()
		{
			Camera c = GetComponent<Camera>();
			
			while (true)
			{
				yield return new WaitForSeconds(0.2f);
				
				c.enabled = true;
				yield return null;
	
				c.enabled = false;
				
			}
		}
	}
}
