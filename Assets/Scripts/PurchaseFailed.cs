/*
 * Shows a localized purchase-failed panel that scales in on appearing; fadeTapped deactivates it,
 * so a later re-enable replays the animation through OnEnable.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class PurchaseFailed : MonoBehaviour {
	public Transform panel;

	public void Start() {
		// The text is looked up once, keyed by the class name.
		purchaseFailedText.text = Localization.GetLocalizedString(nameof(PurchaseFailed));
		StartCoroutine(animateIn());
	}

	public void OnEnable() {
		StartCoroutine(animateIn());
	}

	public virtual IEnumerator animateIn() {
		float time = 0;

		float initTime = Time.realtimeSinceStartup;
		Vector3 startScale = Vector3.one * 0.75f;
		Vector3 changeInScale = Vector3.one - startScale;

		float duration = 0.3f;
		while (time < duration) {
			// Scales from 0.75 to 1 with BackOut over 0.3 s of real time.
			panel.localScale = Tween.BackOut(time, startScale, changeInScale, duration);

			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}

		panel.localScale = Vector3.one;
	}

	public virtual void fadeTapped() {
		gameObject.SetActive(false);
	}

	public UnityEngine.UI.Text purchaseFailedText;
}
