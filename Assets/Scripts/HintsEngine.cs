/*
 * Draws on-screen hints: a hand icon tapping over a target, or a curved trail of pooled dots with
 * the hand sliding along it for a drag. Points seen by the main camera are turned into screen
 * points and then placed 10 units in front of this component's own camera. Both hint coroutines
 * move the same hand icon and stop early once goTapped reports their draggedGO. Start must run
 * before either hint, since it fills the dot pool and finds the camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using Boo.Lang;

[Serializable] public class HintsEngine : MonoBehaviour {

	/// <summary>
	/// Dots per world unit of arc length, capped at the pool size.
	/// </summary>
	public float dotDensity = 1f;
	public GameObject dotPrefab;
	/// <summary>
	/// Only the array length set in the inspector matters; Start replaces every entry with a new
	/// instance.
	/// </summary>
	public GameObject[] dotPool;
	public Transform fromTransform;
	public Transform toTransform;
	public float dotBaseSize = 0.2f;

	public Transform handIconTransform;
	public Renderer handIconRenderer;

	private Camera cam;
	private Renderer[] dotRenderers;

	public void Start () {
		dotRenderers = new Renderer[dotPool.Length];
		for(int i = 0; i < dotPool.Length; i++) {
			dotPool[i] = GameObject.Instantiate(dotPrefab);
			dotRenderers[i] = dotPool[i].GetComponent<Renderer>();
			// Cycles through eight texture columns, so dot 9 gets offset 0.125 * 1 = 0.125.
			float offset = 0.125f * (i % 8);
			Vector2 textureOffset = dotRenderers[i].material.mainTextureOffset;
			textureOffset.x = offset;
			dotRenderers[i].material.mainTextureOffset = textureOffset;
			dotPool[i].transform.localScale = dotBaseSize * Vector3.one;
			dotPool[i].gameObject.hideFlags = HideFlags.HideInHierarchy;
		}
		cam = GetComponent<Camera>();
	}

	public Animation hintTapCircleAnimation;

	/// <summary>
	/// Raised by each tap hint; a running tap hint stops once this no longer matches its own copy.
	/// </summary>
	public int drawTapHintID = 0;

	public void drawTapHint (Transform target, int tapCount, GameObject draggedGO) {
		StartCoroutine(drawTapHint(target.position, tapCount, draggedGO));
	}

	/// <summary>
	/// Set by goTapped; loops in both hints end when it equals their draggedGO, so if it already
	/// equals draggedGO the tap hint's waits and loops are skipped and the drag hint does not
	/// start.
	/// </summary>
	private GameObject tappedGO;

	/// <summary>
	/// Slides the hand up 3 units while fading it in over 0.5 s, holds 0.5 s, taps tapCount times,
	/// waits 0.4 s, fades out over 0.5 s, then moves it to z = -30.
	/// </summary>
	public IEnumerator drawTapHint (Vector3 pos, int tapCount, GameObject draggedGO) {
		drawTapHintID++;
		int internalID = drawTapHintID;
		Vector2 screenPos = Camera.main.WorldToScreenPoint(pos);
		Vector3 UIWorldPosition = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 10));
		Vector3 changeInPos = new Vector3(0, 3, 0);
		Vector3 startPos = UIWorldPosition - changeInPos;
		float time = Time.deltaTime;
		float duration = 0.5f;
		Color handColor;
		Vector2 handOffset;
		while(time < duration && draggedGO != tappedGO && drawTapHintID == internalID) {
			handIconTransform.position = Tween.QuadOut(time, startPos, changeInPos, duration);
			handColor = handIconRenderer.material.color;
			handColor.a = Tween.Linear(time, 0, 1, duration);
			handIconRenderer.material.color = handColor;
			time += Time.deltaTime;
			yield return null;
		}
		// Snaps to the end values, since the loop may end short of duration.
		handIconTransform.position = UIWorldPosition;
		handColor = handIconRenderer.material.color;
		handColor.a = 1;
		handIconRenderer.material.color = handColor;
		time = 0;
		while(time < duration && draggedGO != tappedGO && drawTapHintID == internalID) {
			time += Time.deltaTime;
			yield return null;
		}
		if(drawTapHintID != internalID)
			yield break;
		int i;
		// Each tap sets texture offset 0.5 and replays the circle animation for 0.15 s, then
		// offset 0 for 0.3 s; once the target is tapped the waits are skipped and the remaining
		// taps finish in one frame.
		for(i = 0; i < tapCount; i++) {
			handOffset = handIconRenderer.material.mainTextureOffset;
			handOffset.x = 0.5f;
			handIconRenderer.material.mainTextureOffset = handOffset;
			hintTapCircleAnimation.Stop();
			hintTapCircleAnimation.Play();
			if(draggedGO != tappedGO)
				yield return new WaitForSeconds(0.15f);
			if(drawTapHintID != internalID)
				yield break;
			handOffset = handIconRenderer.material.mainTextureOffset;
			handOffset.x = 0;
			handIconRenderer.material.mainTextureOffset = handOffset;
			if(draggedGO != tappedGO)
				yield return new WaitForSeconds(0.3f);
			if(drawTapHintID != internalID)
				yield break;
		}
		time = 0;
		while(time < duration*0.8f && draggedGO != tappedGO && drawTapHintID == internalID) {
			time += Time.deltaTime;
			yield return null;
		}
		time = 0;
		while(time < duration && draggedGO != tappedGO && drawTapHintID == internalID) {
			handColor = handIconRenderer.material.color;
			handColor.a = Tween.Linear(time, 1, -1, duration);
			handIconRenderer.material.color = handColor;
			time += Time.deltaTime;
			yield return null;
		}
		// A newer tap hint now owns the hand, so only the current one hides it.
		if(drawTapHintID == internalID) {
			Vector3 handPos = handIconTransform.position;
			handPos.z = -30;
			handIconTransform.position = handPos;
		}
	}

	public void goTapped (GameObject go) {
		tappedGO = go;
	}

	/// <summary>
	/// Does not touch drawTapHintID, so it can run alongside a tap hint, both moving the hand.
	/// </summary>
	public IEnumerator drawDragHint (Vector3 from, Vector3 to, GameObject draggedGO) {
		if(draggedGO == tappedGO)
			yield break;

		Vector3 fromPos;
		Vector3 toPos;
		Vector3 fromWorld;
		Vector3 toWorld;
		Vector2 halfDelta;
		float negLengthSq;
		Vector2 pivot = Vector2.zero;
		float radius;
		float arcLength;
		float dotCount;
		float arcAngle;
		float angle;
		float startTime = Time.time;
		float elapsed = 0;
		Color dotColor;
		Vector3 dotPos;

		// Runs for 5 s of Time.time, converting the endpoints again each frame so the trail
		// follows camera movement.
		while(elapsed < 5f && draggedGO != tappedGO) {

			// convert world position to screen
			fromPos = Camera.main.WorldToScreenPoint(from);
			toPos = Camera.main.WorldToScreenPoint(to);

			// converts screen to UI
			fromWorld = cam.ScreenToWorldPoint(new Vector3(fromPos.x, fromPos.y, 10));
			toWorld = cam.ScreenToWorldPoint(new Vector3(toPos.x, toPos.y, 10));

			// The centre lies on the horizontal line through one endpoint (the base), at base +
			// (|h|²/h.x, 0) for half-delta h, so the circle passes through both ends. Example:
			// from (0,0) to (2,2) gives h = (1,1), pivot (2,0), radius 2.
			if((fromWorld.x >= toWorld.x && fromWorld.y <= toWorld.y) || (fromWorld.x < toWorld.x && fromWorld.y < toWorld.y)) {
				halfDelta = (Vector2)((toWorld - fromWorld)*0.5f);
				negLengthSq = -halfDelta.x * halfDelta.x - halfDelta.y * halfDelta.y;
				pivot.x = -negLengthSq/halfDelta.x;
				pivot.y = 0;

				radius = Mathf.Abs(pivot.x);

				pivot += (Vector2)fromWorld;
			} else {
				halfDelta = (Vector2)((fromWorld - toWorld)*0.5f);
				negLengthSq = -halfDelta.x * halfDelta.x - halfDelta.y * halfDelta.y;
				pivot.x = -negLengthSq/halfDelta.x;
				pivot.y = 0;

				radius = Mathf.Abs(pivot.x);

				pivot += (Vector2)toWorld;
			}

			// In the example (-2,0) and (0,2) give 90°, an arc of about 3.14 units, so density 1
			// yields 3.14 dots and a step of about 28.6°.
			arcAngle = Vector2.Angle((Vector2)fromWorld - pivot, (Vector2)toWorld - pivot);

			arcLength = arcAngle * Mathf.Deg2Rad * radius;

			dotCount = arcLength * dotDensity;
			if(dotCount > dotPool.Length)
				dotCount = dotPool.Length;
			angle = arcAngle/dotCount;
			// In the example the step becomes -28.6° and radius stays 2, so dot 0 sits on (0,0)
			// and the dots climb toward (2,2).
			if((fromWorld.x < toWorld.x) == (fromWorld.y > toWorld.y)) {
				angle *= 1;
				radius *= -1;
			} else {
				angle *= -1;
				radius *= 1;
			}

			float division;
			float alpha;
			float fade;
			Vector3 pos;
			if(fromWorld.y < toWorld.y) {
				for(int i = 0; i < dotCount; i++) {
					pos = Quaternion.AngleAxis(i*angle, Vector3.forward) * Vector3.left;
					pos.Normalize();
					pos *= radius;
					dotPool[i].transform.position = (Vector3)(pivot + (Vector2)pos);
					// division eases from 0 to 1 between elapsed 1.5 s and 3.5 s; fade rises over
					// 1.75 s from 1.5 s.
					division = Tween.QuadInOut(Mathf.Clamp(elapsed,0,3.5f) - 1.5f, 0, 1, 2);
					fade = Tween.Linear(elapsed - 1.5f, 0, 1, 1.75f);
					// Dots at or past the division fraction stay hidden, so the trail grows from
					// the from end; visible dots dim as fade rises, later ones staying more
					// opaque.
					alpha = i * 1f/dotCount;
					dotColor = dotRenderers[i].material.color;
					if(alpha >= division || elapsed <= 1.5f) {
						dotColor.a = 0;
					} else {
						dotColor.a = 1 - fade + alpha;
					}
					dotRenderers[i].material.color = dotColor;
				}

				// Passing 5 - elapsed plays drawHand's timeline backwards, so the hand starts at
				// angle 0 (from) and ends at the far end.
				if(fromWorld.x < toWorld.x)
					drawHand(5 - elapsed, pivot, -arcAngle, radius);
				else
					drawHand(5 - elapsed, pivot, arcAngle, radius);
			} else {
				// Here dot 0 sits on to, so alpha counts from the far end to keep the trail
				// growing from the from side.
				for(int i = (int)(dotCount - 1); i > -1; i--) {
					pos = Quaternion.AngleAxis(i*angle, Vector3.forward) * Vector3.left;
					pos.Normalize();
					pos *= radius;
					dotPool[i].transform.position = (Vector3)(pivot + (Vector2)pos);
					division = Tween.QuadInOut(Mathf.Clamp(elapsed,0,3.5f) - 1.5f, 0, 1, 2);
					fade = Tween.Linear(elapsed - 1.5f, 0, 1, 1.75f);
					alpha = (dotCount - i) * 1f/dotCount;
					dotColor = dotRenderers[i].material.color;
					if(alpha >= division || elapsed <= 1.5f) {
						dotColor.a = 0;
					} else {
						dotColor.a = 1 - fade + alpha;
					}
					dotRenderers[i].material.color = dotColor;
				}
				if(fromWorld.x < toWorld.x)
					drawHand(elapsed, pivot, arcAngle, radius);
				else
					drawHand(elapsed, pivot, -arcAngle, radius);
			}


			// moving empty dots out of the scene
			for(int i = (int)dotCount; i < dotPool.Length; i++) {
				dotPos = dotPool[i].transform.position;
				dotPos.z = -30;
				dotPool[i].transform.position = dotPos;
			}
			elapsed = Time.time - startTime;
			yield return null;
		}

		// Hides all dots and the hand, whether the loop timed out or the object was tapped.
		for(int i = 0; i < dotPool.Length; i++) {
			dotPos = dotPool[i].transform.position;
			dotPos.z = -30;
			dotPool[i].transform.position = dotPos;
		}
		Vector3 handPos = handIconTransform.position;
		handPos.z = -30;
		handIconTransform.position = handPos;
	}

	public void setFadeOut(Renderer objectRenderer, float time, float offset) {
	}

	/// <summary>
	/// Ramps 0 to 1 over the first second, holds until 4, then falls to 0 at 5; time 4.5 gives 0.5.
	/// </summary>
	public void setAlpha(Renderer objectRenderer, float time) {
		Color color = objectRenderer.material.color;
		if(time < 1) {
			color.a = time;
		} else if(time < 4) {
			color.a = 1;
		} else {
			color.a = 5-time;
		}
		objectRenderer.material.color = color;
	}

	/// <summary>
	/// Puts the hand on the arc at handAngle from Vector3.left around pivot: fading in with offset
	/// 0, offset 0.5 from 1 s, easing from angle to 0 between 1.5 s and 3.5 s, then offset 0 at
	/// angle 0.
	/// </summary>
	public void drawHand(float time, Vector3 pivot, float angle, float radius) {
		Vector3 localHandPos;
		float handAngle;
		Vector2 handOffset = handIconRenderer.material.mainTextureOffset;
		if(time < 1) {
			float alpha = Tween.Linear(time, 0, 1, 1);
			Color handColor = handIconRenderer.material.color;
			handColor.a = alpha;
			handIconRenderer.material.color = handColor;
			handOffset = handIconRenderer.material.mainTextureOffset;
			handOffset.x = 0;
			handIconRenderer.material.mainTextureOffset = handOffset;
			handAngle = angle;
		} else if(time < 1.5f) {
			handOffset.x = 0.5f;
			handIconRenderer.material.mainTextureOffset = handOffset;
			handAngle = angle;
		} else if(time < 3.5f) {
			handOffset.x = 0.5f;
			handIconRenderer.material.mainTextureOffset = handOffset;
			handAngle = Tween.QuadInOut(time - 1.5f, angle, -angle, 2);
		} else {
			handOffset.x = 0;
			handIconRenderer.material.mainTextureOffset = handOffset;
			handAngle = 0;
		}
		setAlpha(handIconRenderer, time);
		localHandPos = Quaternion.AngleAxis(handAngle, Vector3.forward) * Vector3.left;
		localHandPos.Normalize();
		localHandPos *= radius;
		handIconTransform.position = pivot + localHandPos;
	}

}
