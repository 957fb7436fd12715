/*
 * Shows a localized purchase-in-progress panel that scales in each time it is enabled and hides
 * its own GameObject on a tap. Update follows a single touch: a touch that begins and ends on the
 * panel, or begins and ends off it, deactivates the object, while one that crosses the panel edge
 * does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

[Serializable]
public class PurchaseInProgressMessage : MonoBehaviour
{
	private Camera cam;
	public RectTransform panelRectTransform;
	public Image fade;
	public Text text;
	private bool fingerStartedOverPanel;

	public virtual void Start() {
		text.text = Localization.GetLocalizedString("PurchaseInProgress");
		// The camera on the hierarchy's top parent is used for every screen-point test against the
		// panel.
		cam = ObjectFinding.FindTopParent(transform).gameObject.GetComponent<Camera>();
	}

	public virtual void OnEnable() { StartCoroutine(animateIn()); }

	public virtual void Update() {
		bool singleTouch = Input.touchCount == 1;
		if (singleTouch)  {
			bool touchBegan = Input.GetTouch(0).phase == TouchPhase.Began;
			if (touchBegan)
				fingerStartedOverPanel = RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam);
			bool touchEnded = Input.GetTouch(0).phase == TouchPhase.Ended;
			if (touchEnded)  {
				// Both tests need the start and end positions on the same side of the panel edge,
				// so at most one of them fires per touch.
				bool endedOverPanel = RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam) && fingerStartedOverPanel;
				if (endedOverPanel)
					panelTapped();
				bool endedOverFade = !RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam) && !fingerStartedOverPanel;
				if (endedOverFade)
					fadeTapped();
			}
		}
	}

	/// <summary>
	/// Goes through fadeTapped, so tapping the panel also deactivates the object.
	/// </summary>
	public virtual void panelTapped() {
		print("Panel tapped");
		fadeTapped();
	}

	public virtual void fadeTapped() {
		print("FadeTapped");
		gameObject.SetActive(false);
	}

	public virtual IEnumerator animateIn() {
		float time = 0f;
		// Real time keeps the animation running even when Time.timeScale is zero.
		float initTime = Time.realtimeSinceStartup;
		Vector3 startScale = Vector3.one * 0.75f;
		Vector3 changeInScale = Vector3.one - startScale;
		float duration = 0.3f;
		while (time <  duration)  {
			panelRectTransform.localScale = Tween.BackOut(time, startScale, changeInScale, duration);
			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}
		// The last frame can stop short of the full duration, so the scale is snapped to exactly
		// one.
		panelRectTransform.localScale = Vector3.one;
	}
}
