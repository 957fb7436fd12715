using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Egg : MonoBehaviour
{
	private GameObject caterpillar;

	public GameObject half1;

	public GameObject half2;

	public Renderer half1ShadowRefRenderer;

	public Renderer half2ShadowRefRenderer;

	public Renderer crack;

	public Animation eggPopAnimation;

	private int tapsToPop;

	private Vector3 initScale;

	private Renderer rend;

	private int tapCount;

	private CameraScript cameraScript;

	public Transform dirLightTransform;

	private Vector3 initLightAngle;

	private GameObject fadeGO;

	public AudioClip wiggleAudioClip;

	public AudioClip[] tapEggAudioClipSequence;

	public AudioClip eggCrackAudioClip;

	public AudioClip eggPopAudioClip;

	public AudioClip transitionAudioClip;

	public GameObject whiteBG;

	private int whiteFadeID;

	public float lastTapTime;

	private bool zoomed;

	public Egg()
	{
		tapsToPop = 8;
	}

	public virtual void Awake()
	{
		caterpillar = GameObject.FindWithTag("Caterpillar");
		caterpillar.GetComponent<Collider>().enabled = false;
		caterpillar.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		initScale = transform.localScale;
		half1.GetComponent<Renderer>().enabled = false;
		half2.GetComponent<Renderer>().enabled = false;
		half1ShadowRefRenderer.enabled = false;
		half2ShadowRefRenderer.enabled = false;
		dirLightTransform = GameObject.Find("Directional light").transform;
		initLightAngle = dirLightTransform.eulerAngles;
		rend = GetComponent<Renderer>();
	}

	public virtual System.Collections.IEnumerator Start()
	{
		lastTapTime = Time.time;
		tapsToPop = Extensions.get_length((System.Array)tapEggAudioClipSequence);
		GameObject.Find("Floor").GetComponent<Collider>().enabled = false;
		CaterpillarAI.currentActivity = "DND";
		cameraScript = (CameraScript)Camera.main.GetComponent(typeof(CameraScript));
		yield return new WaitForSeconds(2f);
		if (!(GameData.butterflyiesBred > 0))
		{
			cameraScript.zoomToEgg(0f);
			StartCoroutine(fadeWhiteBGTo(1f, 0f));
			iTween.RotateTo(dirLightTransform.gameObject, new Vector3(30f, 0f, 0f), 1f);
			cameraScript.enableDragging(false);
		}
		StartCoroutine(wiggle());
	}

	public virtual System.Collections.IEnumerator fadeIn()
	{
		float time = Time.deltaTime;
		float duration = 1f;
		GUITexture fadeGuiTexture = fadeGO.GetComponent<GUITexture>();
		while (time < duration)
		{
			float num = Tween.Linear(time, 0.5f, -0.5f, duration);
			Color color = fadeGuiTexture.color;
			color.a = num;
			fadeGuiTexture.color = color;
			time += Time.deltaTime;
			yield return null;
		}
		float num2 = 0f;
		Color color2 = fadeGuiTexture.color;
		color2.a = num2;
		fadeGuiTexture.color = color2;
		fadeGuiTexture.pixelInset = new Rect(0f, 0f, 0f, 0f);
	}

	public virtual System.Collections.IEnumerator fadeWhiteBGTo(float targetAlpha, float duration)
	{
		whiteFadeID++;
		int internalID = whiteFadeID;
		whiteBG.GetComponent<Renderer>().enabled = true;
		Material whiteRendererMaterial = whiteBG.GetComponent<Renderer>().material;
		float time = 0f;
		float startAlpha = whiteRendererMaterial.color.a;
		float changeInAlpha = targetAlpha - startAlpha;
		if (!(changeInAlpha <= 0f))
		{
			duration *= 0.5f;
			yield return new WaitForSeconds(duration);
		}
		while (!(time >= duration) && internalID == whiteFadeID)
		{
			if (!(changeInAlpha <= 0f))
			{
				float num = Tween.QuadIn(time, startAlpha, changeInAlpha, duration);
				Color color = whiteRendererMaterial.color;
				color.a = num;
				whiteRendererMaterial.color = color;
			}
			else
			{
				float num2 = Tween.QuadOut(time, startAlpha, changeInAlpha, duration);
				Color color2 = whiteRendererMaterial.color;
				color2.a = num2;
				whiteRendererMaterial.color = color2;
			}
			time += Time.deltaTime;
			yield return null;
		}
		if (internalID == whiteFadeID)
		{
			float num3 = targetAlpha;
			Color color3 = whiteRendererMaterial.color;
			color3.a = num3;
			whiteRendererMaterial.color = color3;
			if (targetAlpha == 0f)
			{
				UnityEngine.Object.Destroy(whiteBG);
			}
		}
	}

	public virtual System.Collections.IEnumerator OnFingerDown()
	{
		if (GameData.butterflyiesBred > 0 && !zoomed)
		{
			cameraScript.zoomToEgg(1f);
			StartCoroutine(fadeWhiteBGTo(1f, 1f));
			iTween.RotateTo(dirLightTransform.gameObject, new Vector3(30f, 0f, 0f), 1f);
			cameraScript.enableDragging(false);
			zoomed = true;
			yield break;
		}
		AudioSource aSource = GetComponent<AudioSource>();
		transform.localScale = new Vector3(initScale.x * 1.1f, initScale.y * 0.9f, initScale.z * 1.1f);
		tapCount++;
		lastTapTime = Time.time;
		if (tapCount < tapsToPop)
		{
			crackProgress();
			aSource.PlayOneShot(tapEggAudioClipSequence[tapCount - 1]);
		}
		else
		{
			StartCoroutine(crackEggOpen());
			aSource.PlayOneShot(eggCrackAudioClip);
			yield return new WaitForSeconds(0.35f);
			aSource.PlayOneShot(eggPopAudioClip);
			aSource.PlayOneShot(transitionAudioClip);
			yield return new WaitForSeconds(1.5f);
			Camera.main.SendMessage("playGenericMusic", 3f);
		}
	}

	public virtual void OnFingerUp()
	{
		transform.localScale = initScale;
	}

	public virtual void crackProgress()
	{
		crack.GetComponent<Renderer>().enabled = true;
		float num = (float)tapCount * 1f / ((float)tapsToPop * 1f);
		if (!(num <= 0f))
		{
			float num2 = 0f;
			Vector2 mainTextureOffset = crack.material.mainTextureOffset;
			mainTextureOffset.x = num2;
			crack.material.mainTextureOffset = mainTextureOffset;
		}
		if (!(num <= 0.33f))
		{
			float num3 = 0.3333f;
			Vector2 mainTextureOffset2 = crack.material.mainTextureOffset;
			mainTextureOffset2.x = num3;
			crack.material.mainTextureOffset = mainTextureOffset2;
		}
		if (!(num <= 0.66f))
		{
			float num4 = 0.6667f;
			Vector2 mainTextureOffset3 = crack.material.mainTextureOffset;
			mainTextureOffset3.x = num4;
			crack.material.mainTextureOffset = mainTextureOffset3;
		}
	}

	public virtual System.Collections.IEnumerator crackEggOpen()
	{
		GetComponent<Collider>().enabled = false;
		rend.enabled = false;
		crack.GetComponent<Renderer>().enabled = false;
		half1.GetComponent<Renderer>().enabled = true;
		half2.GetComponent<Renderer>().enabled = true;
		half1ShadowRefRenderer.enabled = true;
		half2ShadowRefRenderer.enabled = true;
		eggPopAnimation.Play();
		caterpillar.SendMessage("getReadyToHatch");
		Camera.main.SendMessage("enableInput", false);
		yield return new WaitForSeconds(0.1f);
		caterpillar.SendMessage("hatch");
		PlayerPrefs.SetInt("Hatched", 1);
		GameData.hatched = true;
		yield return new WaitForSeconds(2f);
		cameraScript.resetToDefault(4f);
		iTween.RotateTo(dirLightTransform.gameObject, initLightAngle, 4f);
		StartCoroutine(fadeWhiteBGTo(0f, 2f));
		yield return new WaitForSeconds(4f);
		caterpillar.GetComponent<Collider>().enabled = true;
		StartCoroutine(fadeOutHalfs());
		GameObject.Find("Floor").GetComponent<Collider>().enabled = true;
		cameraScript.enableDragging(true);
		Camera.main.SendMessage("enableInput", true);
		GameObject.FindGameObjectWithTag("GameData").SendMessage("introduceFeeding");
	}

	public virtual System.Collections.IEnumerator wiggle()
	{
		int i = 0;
		yield return new WaitForSeconds(2f);
		while (rend.enabled)
		{
			float amount = UnityEngine.Random.Range(7f, 15f);
			Vector3 targetRot = UnityEngine.Random.onUnitSphere * amount;
			GetComponent<AudioSource>().PlayOneShot(wiggleAudioClip);
			i = 0;
			while (i < 7)
			{
				targetRot *= -1f;
				float num = 1f - (float)i * 1f / 6f;
				float time = Time.deltaTime;
				Vector3 eulerAngles = transform.localEulerAngles;
				Vector3 startValue = Geometry.EulerAnglesToHumanAngles(eulerAngles);
				Vector3 targetValue = targetRot * num;
				Vector3 changeInValue = targetValue - startValue;
				float duration = amount * 0.02f;
				i++;
				while (time < duration)
				{
					transform.localEulerAngles = Tween.QuadInOut(time, startValue, changeInValue, duration);
					time += Time.deltaTime;
					yield return null;
				}
			}
			yield return new WaitForSeconds(2f);
		}
	}

	public virtual System.Collections.IEnumerator fadeOutHalfs()
	{
		float tweenedValue = default(float);
		float time = Time.deltaTime;
		float duration = 0.66f;
		float startValue = 1f;
		float changeInValue = -1f;
		GameObject shadow1 = GameObject.Find("ShadowHalfEgg1");
		GameObject shadow2 = GameObject.Find("ShadowHalfEgg2");
		if (shadow1 != null && shadow2 != null)
		{
			ShadowGeneric shadowGeneric = null;
			shadowGeneric = (ShadowGeneric)shadow1.GetComponent(typeof(ShadowGeneric));
			shadowGeneric.enabled = false;
			shadowGeneric = (ShadowGeneric)shadow2.GetComponent(typeof(ShadowGeneric));
			shadowGeneric.enabled = false;
		}
		while (time < duration)
		{
			tweenedValue = Tween.Linear(time, startValue, changeInValue, duration);
			half1.transform.localScale = tweenedValue * Vector3.one;
			half2.transform.localScale = tweenedValue * Vector3.one;
			if (shadow1 != null && shadow2 != null)
			{
				float num = tweenedValue;
				Color color = shadow1.GetComponent<Renderer>().material.color;
				color.a = num;
				shadow1.GetComponent<Renderer>().material.color = color;
				float num2 = tweenedValue;
				Color color2 = shadow2.GetComponent<Renderer>().material.color;
				color2.a = num2;
				shadow2.GetComponent<Renderer>().material.color = color2;
			}
			time += Time.deltaTime;
			yield return null;
		}
		UnityEngine.Object.Destroy(shadow1);
		UnityEngine.Object.Destroy(shadow2);
		UnityEngine.Object.Destroy(half1.transform.parent.gameObject);
		UnityEngine.Object.Destroy(gameObject);
	}

	public virtual void Main()
	{
	}
}
