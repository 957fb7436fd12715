/*
 * On start, fades the material alpha from startingFade to fadeOpacity over fadeTime seconds of
 * real time with a quadratic ease-out. A finger-up on it is forwarded to the parent as fadeTapped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class UIFade : MonoBehaviour
{
	public float startingFade;
	public float fadeOpacity = 0.75f;
	public float fadeTime = 0.5f;

	public virtual void Start() { StartCoroutine(fadeIn()); }

	public virtual IEnumerator fadeIn() {
		float time = 0f;
		float initTime = Time.realtimeSinceStartup;
		Renderer rend = GetComponent<Renderer>();
		while (time <  fadeTime)  {
			float alpha = QuadOut(time, startingFade, fadeOpacity - startingFade, fadeTime);
			Color color = rend.material.color;
			color.a = alpha;
			rend.material.color = color;
			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}
		// The loop can end before reaching fadeTime, so the alpha is set exactly here.
		Color finalColor = rend.material.color;
		finalColor.a = fadeOpacity;
		rend.material.color = finalColor;
	}

	public virtual void OnFingerUp() {
		print("Fade tapped");
		transform.parent.gameObject.SendMessage("fadeTapped");
	}

	public virtual float QuadOut(float time, float startValue, float changeInValue, float duration) {
		// The result starts at startValue and reaches startValue+changeInValue at duration; with a
		// start of 0 and a change of 0.75, halfway gives 0.5625.
		time /= duration;
		return -changeInValue * time * (time - 2) + startValue;
	}
}
