/*
 * Protects an action behind a random two-finger swipe direction that the user must match. Enabling
 * the component picks a new direction and shows it. Update turns single taps into a panel tap
 * (wobble, and a reroll if set) or a tap outside the panel (the onFadeTap event), and starts
 * tracking when a second finger lands. Tracking compares the swipe of both fingers with the chosen
 * direction and invokes onPass on a match, or wobbles the panel on a miss.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// A serializable event class, so listeners for the rolled direction can be assigned in the
/// inspector.
/// </summary>
[System.Serializable]
public class MyGateInstructionTypeEvent : UnityEvent<SwipeGate.GateInstructionType> {}

public class SwipeGate : MonoBehaviour {

	public enum GateInstructionType {
		Left,
		Up,
		Right,
		Down,
		None
	}

	public RectTransform panelRectTransform;

	/// <summary>
	/// When set, each failed attempt or panel tap picks a new direction.
	/// </summary>
	public bool rerollOnFail;

	public Text headerText;
	public Text instructionText;
	public Graphic image;

	public MyGateInstructionTypeEvent onInstructionRolled;
	public UnityEvent onPass;
	public UnityEvent onFadeTap;

	private Camera cam;
	private GateInstructionType instructionType;
	private float lastTrackingTime;
	/// <summary>
	/// Bumped whenever gesture tracking starts; a single touch that began before that counts as
	/// neither kind of tap.
	/// </summary>
	private int trackingSwipeGestureID;
	private int touchID;

	void OnEnable() {
		RollInstruction();
	}

	void Start() {
		cam = gameObject.GetComponentInParent<Camera>();
	}


	private bool fingerStartedOverPanel;
	void Update () {
		if (Input.touchCount == 1) {
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
				// Records the tracking counter when the touch starts, so a two-finger gesture that
				// happens before the touch ends cancels the tap.
				touchID = trackingSwipeGestureID;
				fingerStartedOverPanel = RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam);
			}
			if (Input.GetTouch(0).phase == TouchPhase.Ended && touchID == trackingSwipeGestureID) {
				// A tap counts only if it starts and ends on the same side of the panel edge; a
				// touch that crosses the edge does nothing.
				if (RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam) && fingerStartedOverPanel) {
					PanelTapped();
				}
				if (!RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam) && !fingerStartedOverPanel) {
					FadeTapped();
				}
			}
		}


		if (Input.touchCount == 2) {
			if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began) {
				StartCoroutine(TrackSwipeGesture());
			}
		}
	}


	private static int lastRoll = 0;

	private void RollInstruction() {
		headerText.text = Localization.GetLocalizedString("ParentsOnly");

		int roll;
		// Draws from 0 to 3 until the result differs from the previous roll, which is shared by
		// all gates. Because lastRoll starts at 0, the first roll in a run is never Left.
		for (roll = lastRoll; roll == lastRoll; roll = Random.Range(0, 4));
		lastRoll = roll;

		switch (roll) {
		case 0:
			{
				instructionType = GateInstructionType.Left;
				instructionText.text = Localization.GetLocalizedString("BookshelfGateSwipeLeft");
			}
			break;
		case 1:
			{
				instructionType = GateInstructionType.Down;
				instructionText.text = Localization.GetLocalizedString("BookshelfGateSwipeDown");
			}
			break;
		case 2:
			{
				instructionType = GateInstructionType.Right;
				instructionText.text = Localization.GetLocalizedString("BookshelfGateSwipeRight");
			}
			break;
		case 3:
			{
				instructionType = GateInstructionType.Up;
				instructionText.text = Localization.GetLocalizedString("BookshelfGateSwipeUp");
			}
			break;
		}

		onInstructionRolled.Invoke(instructionType);
	}


	private void PanelTapped() {
		Debug.Log("Panel tapped");
		StartCoroutine(WobbleDialogue());
		if (rerollOnFail) {
			RollInstruction();
		}
	}

	public void FadeTapped() {
		Debug.Log("FadeTapped");
		onFadeTap.Invoke();
	}



	/// <summary>
	/// Keeps updating both fingers' total movement while exactly two touches remain, then waits
	/// until every finger has lifted. It passes only when both fingers give the same direction and
	/// that direction is the required one.
	/// </summary>
	private IEnumerator TrackSwipeGesture() {
		trackingSwipeGestureID++;

		Vector2 delta1 = Vector2.zero;
		Vector2 delta2 = Vector2.zero;
		Vector2 touch1InitPosition = Input.GetTouch(0).position;
		Vector2 touch2InitPosition = Input.GetTouch(1).position;
		while (Input.touchCount == 2) {
			lastTrackingTime = Time.time;
			delta1 = Input.GetTouch(0).position - touch1InitPosition;
			delta2 = Input.GetTouch(1).position - touch2InitPosition;
			yield return null;
		}
		GateInstructionType performedSwipeGesture1 = EvaluateGesture(delta1);
		GateInstructionType performedSwipeGesture2 = EvaluateGesture(delta2);

		while (Input.touchCount > 0) {
			lastTrackingTime = Time.time;
			yield return null;
		}

		if (performedSwipeGesture1 == performedSwipeGesture2 && performedSwipeGesture1 == instructionType) {
			GatePassedSuccessfully();
		}
		else {
			StartCoroutine(WobbleDialogue());
			if (rerollOnFail) {
				RollInstruction();
			}
		}
	}

	/// <summary>
	/// Mouse version of the two-finger swipe: holding both buttons stands in for two fingers.
	/// </summary>
	private IEnumerator TrackMouseGesture() {
		trackingSwipeGestureID++;

		Vector2 delta = Vector2.zero;
		Vector2 mouseInitPosition = Input.mousePosition;
		while (Input.GetMouseButton(0) && Input.GetMouseButton(1)) {
			lastTrackingTime = Time.time;
			delta = (Vector2)Input.mousePosition - mouseInitPosition;
			yield return null;
		}
		GateInstructionType performedMouseGesture = EvaluateGesture(delta);

		while (Input.GetMouseButton(0) || Input.GetMouseButton(1)) {
			lastTrackingTime = Time.time;
			yield return null;
		}
		Debug.Log("Required: " + instructionType + ", Performed: " + performedMouseGesture + " (delta: " + delta + ")");

		if (performedMouseGesture == instructionType) {
			GatePassedSuccessfully();
		}
		else {
			StartCoroutine(WobbleDialogue());
			if (rerollOnFail) {
				RollInstruction();
			}
		}
	}

	/// <summary>
	/// One axis must be more than three times the other, and at least a fifth of the screen height.
	/// With a height of 1000: (-250, 50) gives Left, (150, 10) is too short, and (200, 100) is too
	/// diagonal, so both give None.
	/// </summary>
	private GateInstructionType EvaluateGesture(Vector2 delta) {
		if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y * 3)) {
			if (Mathf.Abs(delta.x) < Screen.height * 0.2f) {
				return GateInstructionType.None;
			}
			if (delta.x < 0) {
				return GateInstructionType.Left;
			}
			return GateInstructionType.Right;
		}
		else if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x * 3)) {
			if (Mathf.Abs(delta.y) < Screen.height * 0.2f) {
				return GateInstructionType.None;
			}
			if (delta.y < 0) {
				return GateInstructionType.Down;
			}
			return GateInstructionType.Up;
		}
		return GateInstructionType.None;
	}

	private void GatePassedSuccessfully() {
		Debug.Log("Successfull!!!!!");
		onPass.Invoke();
	}




	private int wobbleID;

	/// <summary>
	/// Shakes the panel sideways along a sine curve whose size falls from 6 to 0 over 0.75 s. A
	/// newer wobble takes over, and x is set absolutely and ends at 0.
	/// </summary>
	private IEnumerator WobbleDialogue() {
		wobbleID++;
		int internalID = wobbleID;
		float time = 0;
		float amount = 6;
		float startValue = amount;
		float duration = 0.75f;
		float initTime = Time.realtimeSinceStartup;
		Vector2 pos = panelRectTransform.anchoredPosition;
		while (time < duration && wobbleID == internalID) {
			amount = Mathf.Lerp(startValue, 0, (time / duration));
			pos = panelRectTransform.anchoredPosition;
			pos.x = Mathf.Sin(time * 40) * amount;
			panelRectTransform.anchoredPosition = pos;

			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}

		if (wobbleID == internalID) {
			pos.x = 0;
			panelRectTransform.anchoredPosition = pos;
		}
	}
}
