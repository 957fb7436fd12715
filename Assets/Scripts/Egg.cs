/*
 * Runs the hatching egg. Awake hides the caterpillar and shell halves, and Start turns off the
 * floor collider, zooms in automatically if no butterflies have been bred, and starts the wiggle
 * loop. Each tap squashes the egg, advances the crack texture and plays the next tap clip. The tap
 * that reaches the clip count cracks the egg open: the halves replace the egg, the caterpillar
 * hatches, and the camera, light and white background return to normal. Finally the halves shrink
 * away and the egg destroys itself.
 */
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

	/// <summary>
	/// Set to 8 in the constructor, but Start replaces it with the number of tap clips.
	/// </summary>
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

	/// <summary>
	/// Each fadeWhiteBGTo call increments this; a running fade stops once a newer call has changed
	/// it, so only the latest fade writes the alpha.
	/// </summary>
	private int whiteFadeID;

	public float lastTapTime;

	/// <summary>
	/// Set by the first tap when butterflies have already been bred; that tap only zooms in and
	/// does not count toward cracking.
	/// </summary>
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
		// Example: with 8 clips, taps 1 to 7 play clips 0 to 6 and the eighth tap cracks the egg.
		tapsToPop = tapEggAudioClipSequence.Length;
		GameObject.Find("Floor").GetComponent<Collider>().enabled = false;
		CaterpillarAI.currentActivity = "DND";
		cameraScript = (CameraScript)Camera.main.GetComponent(typeof(CameraScript));
		yield return new WaitForSeconds(2f);
		// With no butterflies bred yet, the zoom happens on its own after two seconds; otherwise
		// the first tap in OnFingerDown triggers it.
		if (GameData.butterflyiesBred <= 0)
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
			Color color = fadeGuiTexture.color;
			color.a = Tween.Linear(time, 0.5f, -0.5f, duration);
			fadeGuiTexture.color = color;
			time += Time.deltaTime;
			yield return null;
		}
		Color finalColor = fadeGuiTexture.color;
		finalColor.a = 0f;
		fadeGuiTexture.color = finalColor;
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
		// A fade-in spends half the duration waiting and the other half easing in. For example, a
		// duration of 1 gives a 0.5 s delay and then 0.5 s of QuadIn. A fade-out uses the full
		// duration with QuadOut.
		if (changeInAlpha > 0f)
		{
			duration *= 0.5f;
			yield return new WaitForSeconds(duration);
		}
		// With a duration of 0, as Start passes, the loop is skipped and the final alpha is set at
		// once.
		while (time < duration && internalID == whiteFadeID)
		{
			if (changeInAlpha > 0f)
			{
				Color color = whiteRendererMaterial.color;
				color.a = Tween.QuadIn(time, startAlpha, changeInAlpha, duration);
				whiteRendererMaterial.color = color;
			}
			else
			{
				Color color = whiteRendererMaterial.color;
				color.a = Tween.QuadOut(time, startAlpha, changeInAlpha, duration);
				whiteRendererMaterial.color = color;
			}
			time += Time.deltaTime;
			yield return null;
		}
		// A superseded fade skips both the final write and the destroy, so it cannot override the
		// newer fade.
		if (internalID == whiteFadeID)
		{
			Color finalColor = whiteRendererMaterial.color;
			finalColor.a = targetAlpha;
			whiteRendererMaterial.color = finalColor;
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
		// Flattens the egg by 10% and widens it by 10% while the finger is down; OnFingerUp
		// restores initScale.
		transform.localScale = new Vector3(initScale.x * 1.1f, initScale.y * 0.9f, initScale.z * 1.1f);
		tapCount++;
		lastTapTime = Time.time;
		if (tapCount < tapsToPop)
		{
			crackProgress();
			// tapCount has already been incremented, so tapCount - 1 starts indexing the clips at
			// 0.
			aSource.PlayOneShot(tapEggAudioClipSequence[tapCount - 1]);
		}
		else
		{
			// crackEggOpen disables this object's collider straight away.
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
		// The later checks overwrite the earlier ones, so the highest threshold passed wins.
		// Example with 8 taps: tap 1 gives 0.125 (offset 0), tap 3 gives 0.375 (offset 0.3333),
		// and tap 6 gives 0.75 (offset 0.6667).
		float crackRatio = (float)tapCount / tapsToPop;
		if (crackRatio > 0f)
		{
			Vector2 mainTextureOffset = crack.material.mainTextureOffset;
			mainTextureOffset.x = 0f;
			crack.material.mainTextureOffset = mainTextureOffset;
		}
		if (crackRatio > 0.33f)
		{
			Vector2 mainTextureOffset = crack.material.mainTextureOffset;
			mainTextureOffset.x = 0.3333f;
			crack.material.mainTextureOffset = mainTextureOffset;
		}
		if (crackRatio > 0.66f)
		{
			Vector2 mainTextureOffset = crack.material.mainTextureOffset;
			mainTextureOffset.x = 0.6667f;
			crack.material.mainTextureOffset = mainTextureOffset;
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
		// getReadyToHatch reaches the caterpillar 0.1 s before hatch, and camera input stays off
		// until the sequence ends.
		caterpillar.SendMessage("getReadyToHatch");
		Camera.main.SendMessage("enableInput", false);
		yield return new WaitForSeconds(0.1f);
		caterpillar.SendMessage("hatch");
		PlayerPrefs.SetInt("Hatched", 1);
		GameData.hatched = true;
		yield return new WaitForSeconds(2f);
		cameraScript.resetToDefault(4f);
		iTween.RotateTo(dirLightTransform.gameObject, initLightAngle, 4f);
		// Fades the white background out over 2 s; it is destroyed at the end unless a newer fade
		// has started.
		StartCoroutine(fadeWhiteBGTo(0f, 2f));
		// The 4 s wait lets the 4 s camera and light moves finish before the caterpillar collider,
		// floor and dragging are turned back on.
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
		// Wiggling continues while the egg renderer is on; crackEggOpen turns it off, which ends
		// the loop after the current burst or pause.
		while (rend.enabled)
		{
			float amount = UnityEngine.Random.Range(7f, 15f);
			Vector3 targetRot = UnityEngine.Random.onUnitSphere * amount;
			GetComponent<AudioSource>().PlayOneShot(wiggleAudioClip);
			i = 0;
			while (i < 7)
			{
				targetRot *= -1f;
				// Each of the 7 swings flips direction and shrinks linearly: ratio runs 1, 5/6,
				// ... down to 0, so the last swing returns to rest.
				float ratio = 1f - i / 6f;
				float time = Time.deltaTime;
				Vector3 startValue = Geometry.EulerAnglesToHumanAngles(transform.localEulerAngles);
				Vector3 targetValue = targetRot * ratio;
				Vector3 changeInValue = targetValue - startValue;
				// Stronger wiggles take longer: an amount of 7 to 15 gives 0.14 to 0.3 s per
				// swing.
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
		// The shadow objects are optional; if either one is missing, only the halves are scaled
		// down.
		if (shadow1 != null && shadow2 != null)
		{
			ShadowGeneric shadowGeneric = (ShadowGeneric)shadow1.GetComponent(typeof(ShadowGeneric));
			shadowGeneric.enabled = false;
			shadowGeneric = (ShadowGeneric)shadow2.GetComponent(typeof(ShadowGeneric));
			shadowGeneric.enabled = false;
		}
		while (time < duration)
		{
			tweenedValue = Tween.Linear(time, startValue, changeInValue, duration);
			// The halves' scale and the shadows' alpha follow the same linear ramp from 1 to 0
			// over 0.66 s.
			half1.transform.localScale = tweenedValue * Vector3.one;
			half2.transform.localScale = tweenedValue * Vector3.one;
			if (shadow1 != null && shadow2 != null)
			{
				Color shadow1Color = shadow1.GetComponent<Renderer>().material.color;
				shadow1Color.a = tweenedValue;
				shadow1.GetComponent<Renderer>().material.color = shadow1Color;
				Color shadow2Color = shadow2.GetComponent<Renderer>().material.color;
				shadow2Color.a = tweenedValue;
				shadow2.GetComponent<Renderer>().material.color = shadow2Color;
			}
			time += Time.deltaTime;
			yield return null;
		}
		UnityEngine.Object.Destroy(shadow1);
		UnityEngine.Object.Destroy(shadow2);
		// Destroys half1's parent and then the egg itself, which also stops this coroutine.
		UnityEngine.Object.Destroy(half1.transform.parent.gameObject);
		UnityEngine.Object.Destroy(gameObject);
	}

	public virtual void Main()
	{
	}
}
