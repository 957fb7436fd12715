/*
 * Fades a UI button's Image alpha in or out over time, activating the object before a fade-in and
 * deactivating it after a complete fade-out. Each fade takes a new value from a shared counter, so
 * starting a newer fade stops an older one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using HTTP;
using ElmeRo;
using TeldeRex;

public class UICornerButton : MonoBehaviour {

	#region Temp data storage
	int fadeID = 0;
	#endregion

	void Start() {

	}

	public void appear() {
		gameObject.SetActive(true);
		StartCoroutine(FadeToCoroutine(1.0f, 1.0f));
	}


	public void hide() {
		if (gameObject.activeInHierarchy) {
			StartCoroutine(FadeToCoroutine(0.0f, 0.3f));
		}
	}

	IEnumerator FadeToCoroutine(float targetAlpha, float duration) {

		// Taking a new ID makes any fade already running leave its loop and skip its final step.
		fadeID++;
		int internalID = fadeID;

		Image image = GetComponent<Image>();

		float time = 0;

		Color startColor = image.color;
		Color targetColor = startColor;
		targetColor.a = targetAlpha;

		while (time < duration && internalID == fadeID) {
			image.color = Color.Lerp(startColor, targetColor, time / duration);
			time += Time.deltaTime;
			yield return null;
		}

		if (internalID == fadeID) {
			image.color = targetColor;
			if (targetAlpha == 0f) {
				gameObject.SetActive(false);
			}
		}
	}
}
