/*
 * Shows a splash image sized to the screen, then moves to the next scene in build order after
 * waitTime seconds or on any touch or key. Both routes call nextScene, which uses menuIsLoading so
 * that only the first call fades the image out over one second and loads the level.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class InGameSplash : MonoBehaviour
{
	public string wideScreenHiResImageName;

	public string wideScreenLowResImageName;

	public string squareSreenHiResImageName;

	public string squareScreenLowResImageName;

	public float waitTime;

	private GUITexture guitexture;

	private int fadeID;

	private bool menuIsLoading;

	public InGameSplash()
	{
		waitTime = 4f;
	}

	public virtual void Start()
	{
		guitexture = GetComponent<GUITexture>();
		StartCoroutine(nextSceneAfterDelay());
		// Aspect above 1.4 counts as wide; 1920x1080 gives about 1.78 with height 1080, so the
		// wide hi-res image is chosen.
		if ((float)Screen.width / Screen.height > 1.4f)
		{
			if (Screen.height < 700)
			{
				guitexture.texture = Resources.Load("SplashScreens/" + wideScreenLowResImageName) as Texture2D;
			}
			else
			{
				guitexture.texture = Resources.Load("SplashScreens/" + wideScreenHiResImageName) as Texture2D;
			}
		}
		else if (Screen.height < 800)
		{
			guitexture.texture = Resources.Load("SplashScreens/" + squareScreenLowResImageName) as Texture2D;
		}
		else
		{
			guitexture.texture = Resources.Load("SplashScreens/" + squareSreenHiResImageName) as Texture2D;
		}
		Rect pixelInset = guitexture.pixelInset;
		pixelInset.height = Screen.height;
		guitexture.pixelInset = pixelInset;
		pixelInset = guitexture.pixelInset;
		// Width keeps the texture's aspect at full screen height; a 2048x1024 texture on a
		// 768-high screen gets width 1536.
		pixelInset.width = (float)guitexture.texture.width / guitexture.texture.height * guitexture.pixelInset.height;
		guitexture.pixelInset = pixelInset;
		pixelInset = guitexture.pixelInset;
		// Centres the image horizontally; if it is wider than the screen, x goes negative and both
		// sides are cropped equally.
		pixelInset.x = (Screen.width - guitexture.pixelInset.width) * 0.5f;
		guitexture.pixelInset = pixelInset;
		pixelInset = guitexture.pixelInset;
		pixelInset.y = 0f;
		guitexture.pixelInset = pixelInset;
	}

	public virtual IEnumerator fadeGuiTextureTo(float targetAlpha, float duration)
	{
		// Each new fade bumps fadeID, so an older running fade sees the mismatch, stops, and skips
		// its final alpha snap.
		fadeID++;
		int currentInternalID = fadeID;
		float startValue = guitexture.color.a;
		float changeInValue = targetAlpha - startValue;
		float time = 0f;
		while (time < duration && fadeID == currentInternalID)
		{
			Color color = guitexture.color;
			color.a = Tween.QuadOut(time, startValue, changeInValue, duration);
			guitexture.color = color;
			time += Time.deltaTime;
			yield return null;
		}
		// The loop ends on elapsed time before reaching the end value, so alpha is set exactly to
		// the target here.
		if (fadeID == currentInternalID)
		{
			Color color = guitexture.color;
			color.a = targetAlpha;
			guitexture.color = color;
		}
	}

	public virtual IEnumerator nextSceneAfterDelay()
	{
		yield return new WaitForSeconds(waitTime);
		StartCoroutine(nextScene());
	}

	public virtual void Update()
	{
		if (Input.touchCount <= 0)
		{
			if (!Input.anyKey)
			{
				return;
			}
		}
		StartCoroutine(nextScene());
	}

	public virtual IEnumerator nextScene()
	{
		if (menuIsLoading)
		{
			yield break;
		}
		menuIsLoading = true;
		StartCoroutine(fadeGuiTextureTo(0f, 1f));
		yield return new WaitForSeconds(1f);
		Application.LoadLevel(Application.loadedLevel + 1);
	}

	public virtual void Main()
	{
	}
}
