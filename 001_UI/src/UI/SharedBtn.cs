/*
 * Captures the current screen when its button is clicked and shares it as an image. The capture
 * waits for the end of the frame, so ReadPixels copies a fully rendered frame into an RGB24
 * texture the size of the screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

namespace UI
{
public class SharedBtn : MonoBehaviour
{
	void Start()
	{
		GetComponent<Button>().onClick.AddListener(OnClick);
	}
	
	void OnDestroy()
	{
		GetComponent<Button>().onClick.RemoveListener(OnClick);
	}

    private void OnClick()
    {
        StartCoroutine(SaveScreenshot());
    }

    private IEnumerator SaveScreenshot()
    {
        // Wait until all rendering/UI is complete
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        UM_ShareUtility.ShareMedia("", "#WarBoxes", tex);
    }

	void Update()
	{
	}
}
}
