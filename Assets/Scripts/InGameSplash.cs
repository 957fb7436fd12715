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
		guitexture = (GUITexture)GetComponent<GUITexture>();
		StartCoroutine(nextSceneAfterDelay());
		float num = default(float);
		if ((float)Screen.width * 1f / ((float)Screen.height * 1f) > 1.4f)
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
		num = (float)guitexture.texture.width * 1f / ((float)guitexture.texture.height * 1f) * guitexture.pixelInset.height;
		Rect pixelInset2 = guitexture.pixelInset;
		pixelInset2.width = num;
		guitexture.pixelInset = pixelInset2;
		num = ((float)Screen.width - guitexture.pixelInset.width) * 0.5f;
		Rect pixelInset3 = guitexture.pixelInset;
		pixelInset3.x = num;
		guitexture.pixelInset = pixelInset3;
		int num5 = 0;
		Rect pixelInset4 = guitexture.pixelInset;
		pixelInset4.y = (float)num5;
		guitexture.pixelInset = pixelInset4;
	}

	public virtual IEnumerator fadeGuiTextureTo(float targetAlpha, float duration)
	{
		fadeID++;
		int currentInternalID = fadeID;
		float startValue = guitexture.color.a;
		float changeInValue = targetAlpha - startValue;
		float time = 0f;
		while (time < duration && fadeID == currentInternalID)
		{
			float num = Tween.QuadOut(time, startValue, changeInValue, duration);
			Color color = guitexture.color;
			color.a = num;
			guitexture.color = color;
			time += Time.deltaTime;
			yield return null;
		}
		if (fadeID == currentInternalID)
		{
			float num2 = targetAlpha;
			Color color2 = guitexture.color;
			color2.a = num2;
			guitexture.color = color2;
		}
	}

	public virtual IEnumerator nextSceneAfterDelay()
	{
		yield return (object)new WaitForSeconds(waitTime);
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
		yield return (object)new WaitForSeconds(1f);
		Application.LoadLevel(Application.loadedLevel + 1);
	}

	public virtual void Main()
	{
	}
}
