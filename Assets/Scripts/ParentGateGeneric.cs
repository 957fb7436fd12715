/*
 * Runs a two-finger swipe gate over a UI panel. Start finds the camera, picks a random direction
 * and scales the panel in, and Update then watches touches. A single tap inside the panel wobbles
 * it, and a tap that starts and ends outside destroys the gate. A second finger starts
 * trackSwipeGesture, which bumps trackingSwipeGestureID so the pending tap is dropped. Once all
 * fingers lift, both deltas are classified by evaluateGesture; a match with the rolled direction
 * sends gatePassed to this GameObject, and anything else wobbles the panel.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[Serializable]
public class ParentGateGeneric : MonoBehaviour {
	/// <summary>
	/// Taken from the top-most parent in Start and passed to every panel hit test in Update.
	/// </summary>
	private Camera cam;
	public RectTransform panelRectTransform;

	private GateInstructionType instructionType;
	[NonSerialized]
	public static int lastRoll;
	private float lastTrackingTime;
	/// <summary>
	/// Incremented by each gesture tracker; a single-finger tap counts only if this is unchanged
	/// between its Began and Ended phases.
	/// </summary>
	private int trackingSwipeGestureID;
	private int touchID;
	private bool fingerStartedOverPanel;
	/// <summary>
	/// Token for wobbleDialogue: each new wobble increments it, so an older wobble loop sees a
	/// mismatch and stops without resetting the panel.
	/// </summary>
	private int wobbleID;

	public virtual void Start() {
		cam = ObjectFinding.FindTopParent(transform).gameObject.GetComponent<Camera>();
		rollInstruction();
		StartCoroutine(animateIn());
	}

	public virtual void rollInstruction() {
		// Starting from lastRoll forces at least one draw, and the loop redraws until the value
		// differs; since the static starts at 0, the first gate in a run is never Left.
		int roll = lastRoll;
		while (roll == lastRoll) {
			roll = Random.Range(0, 4);
		}
		lastRoll = roll;

		switch (roll) {
			case 0:
				instructionType = GateInstructionType.Left;
				break;

			case 1:
				instructionType = GateInstructionType.Down;
				break;

			case 2:
				instructionType = GateInstructionType.Right;
				break;

			default:
				instructionType = GateInstructionType.Up;
				break;
		}

		// SendMessage reaches every component on this GameObject with an instructionRolled method,
		// so sibling scripts can show the direction; with no receiver Unity logs an error.
		gameObject.SendMessage("instructionRolled", instructionType);
	}

	public virtual void Update() {
		if (Input.touchCount == 1) {
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
				// Remember which gesture generation this tap belongs to and whether it began over
				// the panel.
				touchID = trackingSwipeGestureID;
				fingerStartedOverPanel = RectTransformUtility.RectangleContainsScreenPoint(
					panelRectTransform,
					Input.GetTouch(0).position,
					cam);
			}

			// A tap is handled only if no two-finger gesture began since touch-down; a tap that
			// crosses the panel edge in either direction does nothing.
			if (Input.GetTouch(0).phase == TouchPhase.Ended && touchID == trackingSwipeGestureID) {
				if (RectTransformUtility.RectangleContainsScreenPoint(
					panelRectTransform,
					Input.GetTouch(0).position,
					cam) && fingerStartedOverPanel) {
					panelTapped();
				}

				if (!RectTransformUtility.RectangleContainsScreenPoint(
					panelRectTransform,
					Input.GetTouch(0).position,
					cam) && !fingerStartedOverPanel) {
					fadeTapped();
				}
			}
		}

		if (Input.touchCount == 2) {
			// Tracking starts only on the frame one of the two touches begins, so one coroutine
			// runs per gesture rather than one per frame.
			if (Input.GetTouch(0).phase != TouchPhase.Began && Input.GetTouch(1).phase != TouchPhase.Began) {
				return;
			}

			StartCoroutine(trackSwipeGesture());
		}
	}

	public virtual void panelTapped() {
		print("Panel tapped");
		StartCoroutine(wobbleDialogue());
	}

	public virtual void fadeTapped() {
		print("FadeTapped");
		Destroy(gameObject);
	}

	public virtual IEnumerator trackSwipeGesture() {
		// Invalidates any single tap recorded in Update, so lifting the fingers is not taken as a
		// panel or outside tap.
		trackingSwipeGestureID++;
		Vector2 delta1 = Vector2.zero;
		Vector2 delta2 = Vector2.zero;

		Vector2 touch1InitPosition = Input.GetTouch(0).position;
		Vector2 touch2InitPosition = Input.GetTouch(1).position;

		// The deltas keep the last values seen while exactly two fingers were down; lifting one
		// finger ends measurement.
		while (Input.touchCount == 2) {
			lastTrackingTime = Time.time;
			delta1 = Input.GetTouch(0).position - touch1InitPosition;
			delta2 = Input.GetTouch(1).position - touch2InitPosition;
			yield return null;
		}

		GateInstructionType performedSwipeGesture1 = evaluateGesture(delta1);
		GateInstructionType performedSwipeGesture2 = evaluateGesture(delta2);

		// Waits for every finger to lift before judging; lastTrackingTime is refreshed each frame
		// meanwhile.
		while (Input.touchCount > 0) {
			lastTrackingTime = Time.time;
			yield return null;
		}

		// Both fingers must agree and match the roll; two GateFailure results never pass, because
		// the rolled type is always one of the four directions.
		if (performedSwipeGesture1 == performedSwipeGesture2 && performedSwipeGesture1 == instructionType) {
			gatePassedSuccessfully();
		} else {
			StartCoroutine(wobbleDialogue());
		}
	}

	public virtual IEnumerator trackMouseGesture() {
		trackingSwipeGestureID++;
		Vector2 delta = Vector2.zero;

		Vector2 mouseInitPosition = Input.mousePosition;

		// Mouse variant: both buttons must be held, and the single pointer delta is judged alone.
		while (Input.GetMouseButton(0) && Input.GetMouseButton(1)) {
			lastTrackingTime = Time.time;
			delta = Input.mousePosition - (Vector3) mouseInitPosition;
			yield return null;
		}

		GateInstructionType performedMouseGesture = evaluateGesture(delta);

		while (Input.GetMouseButton(0) || Input.GetMouseButton(1)) {
			lastTrackingTime = Time.time;
			yield return null;
		}

		print("Required: " + instructionType + ", Performed: " + performedMouseGesture + " (delta: " + delta + ")");

		if (performedMouseGesture == instructionType) {
			gatePassedSuccessfully();
		} else {
			StartCoroutine(wobbleDialogue());
		}
	}

	public virtual GateInstructionType evaluateGesture(Vector2 delta) {
		// A direction needs its axis to exceed three times the other and to reach 20% of screen
		// height, with height used for horizontal swipes too. With height 1000, delta (10, 300)
		// passes this test, fails the next and gives Up since 300 ≥ 200; (100, 150) fails both
		// ratio tests and is GateFailure, as is a zero delta.
		if (Mathf.Abs(delta.x) <= Mathf.Abs(delta.y * 3)) {
			if (Mathf.Abs(delta.y) <= Mathf.Abs(delta.x * 3)) {
				//indecisive
				return GateInstructionType.GateFailure;
			}

			if (Mathf.Abs(delta.y) >= Screen.height * 0.2f) {
				if (delta.y >= 0) {
					return GateInstructionType.Up;
				}

				return GateInstructionType.Down;
			}

			//indecisive
			return GateInstructionType.GateFailure;
		}

		if (Mathf.Abs(delta.x) >= Screen.height * 0.2f) {
			if (delta.x >= 0) {
				return GateInstructionType.Right;
			}

			return GateInstructionType.Left;
		}

		//indecisive
		return GateInstructionType.GateFailure;
	}

	public virtual void gatePassedSuccessfully() {
		print("Successfull!!!!!");

		// Reports success to components on this GameObject; the gate itself is not removed here.
		gameObject.SendMessage("gatePassed");
	}

	public virtual IEnumerator wobbleDialogue() {
		wobbleID++;
		int internalID = wobbleID;

		float time = 0;
		float amount = 6f;
		float startValue = amount;
		float duration = 0.75f;

		// Real time, so the shake runs even when Time.timeScale is zero; the x offset is sin(40·t)
		// times an amplitude from Tween.Linear with start 6 and change -6 over 0.75 s.
		float initTime = Time.realtimeSinceStartup;
		while (time < duration && wobbleID == internalID) {
			amount = Tween.Linear(time, startValue, -startValue, duration);
			Vector2 position = panelRectTransform.anchoredPosition;
			position.x = Mathf.Sin(time * 40) * amount;
			panelRectTransform.anchoredPosition = position;
			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}

		// Only the newest wobble snaps the panel back to x = 0, so an interrupted one does not
		// fight its replacement.
		if (wobbleID == internalID) {
			Vector2 position = panelRectTransform.anchoredPosition;
			position.x = 0;
			panelRectTransform.anchoredPosition = position;
		}
	}

	public virtual IEnumerator animateIn() {
		float time = 0;

		float initTime = Time.realtimeSinceStartup;
		// Grows the panel from 75% to full size over 0.3 s of real time with Tween.BackOut, then
		// sets exactly one after the loop.
		Vector3 startScale = Vector3.one * 0.75f;
		Vector3 changeInScale = Vector3.one - startScale;

		float duration = 0.3f;
		while (time < duration) {
			panelRectTransform.localScale = Tween.BackOut(time, startScale, changeInScale, duration);

			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}

		panelRectTransform.localScale = Vector3.one;
	}
}
