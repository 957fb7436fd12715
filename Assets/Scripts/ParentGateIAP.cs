/*
 * Shows a modal purchase gate. Start disables input on the main camera, loads an icon named after
 * the static iapName and fades in the backdrop, while rollInstruction writes a random two-finger
 * swipe direction into the text. Update starts trackSwipeGesture when a touch of a two-finger pair
 * begins. A correct swipe either shows a no-internet dialog or asks IAPContentManager to start the
 * purchase, and a wrong one wobbles the dialog and rerolls. Both paths that destroy the parent
 * first re-enable camera input.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class ParentGateIAP : MonoBehaviour {
	private GateInstructionType instructionType;
	[NonSerialized]
	public static int lastRoll;
	public GameObject iconGO;
	public TextMesh instructionsTextGO;
	[NonSerialized]
	public static string iapName;
	public GameObject noInternetPrefab;
	/// <summary>
	/// Refreshed every frame while fingers are down in trackSwipeGesture; the tap handlers compare
	/// against it to ignore taps within 0.5 s of a swipe.
	/// </summary>
	private float lastTrackingTime;
	public Renderer fadeRenderer;
	[NonSerialized]
	public static bool purchaseInProgress;
	/// <summary>
	/// Wobble token, and also the count of wobbles so far, which fadeTapped reports as attempts.
	/// </summary>
	private int wobbleID;

	public virtual void Start() {
		Camera.main.SendMessage("enableInput", false);
		rollInstruction();

		Texture2D iconTexture = Resources.Load("IAPIcons/New/" + iapName, typeof(Texture2D)) as Texture2D;
		if (iconTexture != null) {
			iconGO.GetComponent<Renderer>().material.SetTexture("_MainTex", iconTexture);
		}

		// Without a matching texture the icon object is removed rather than showing its default
		// material.
		if (iconTexture == null) {
			Destroy(iconGO);
		}

		StartCoroutine(animateFade());
	}

	public virtual void rollInstruction() {
		int roll = lastRoll;
		while (roll == lastRoll) {
			roll = Random.Range(0, 4);
		}

		if (iapName == "BuyAll") {
			instructionsTextGO.text = "To buy all \n ";
		} else {
			instructionsTextGO.text = "To buy this feature \n ";
		}

		// Mapping here is 0 Left, 1 Up, 2 Right and anything else Down; the direction text is
		// appended to the heading set above.
		switch (roll) {
			case 0:
				instructionsTextGO.text += "please swipe to the left\n with two fingers\n anywhere on the screen.";
				lastRoll = roll;
				instructionType = GateInstructionType.Left;
				break;

			case 1:
				instructionsTextGO.text += "please swipe up with\n two fingers anywhere\n on the screen.";
				lastRoll = roll;
				instructionType = GateInstructionType.Up;
				break;

			case 2:
				instructionsTextGO.text += "please swipe to the right\n with two fingers\n anywhere on the screen.";
				lastRoll = roll;
				instructionType = GateInstructionType.Right;
				break;

			default:
				instructionsTextGO.text += "please swipe down with\n two fingers anywhere\n on the screen.";
				lastRoll = roll;
				instructionType = GateInstructionType.Down;
				break;
		}
	}

	public virtual void Update() {
		if (Input.touchCount == 2) {
			// Only the frame a touch begins spawns a tracker, so each gesture gets one coroutine.
			if (Input.GetTouch(0).phase != TouchPhase.Began && Input.GetTouch(1).phase != TouchPhase.Began) {
				return;
			}

			StartCoroutine(trackSwipeGesture());
		}
	}

	public virtual IEnumerator trackSwipeGesture() {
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

		GateInstructionType performedSwipeGesture1 = evaluateGesture(delta1);
		GateInstructionType performedSwipeGesture2 = evaluateGesture(delta2);

		while (Input.touchCount > 0) {
			lastTrackingTime = Time.time;
			yield return null;
		}

		// On failure the dialog shakes and a new direction is rolled, so a retry cannot reuse the
		// previous answer.
		if (performedSwipeGesture1 == performedSwipeGesture2 && performedSwipeGesture1 == instructionType) {
			gatePassedSuccessfuly();
		} else {
			StartCoroutine(wobbleDialogue());
			rollInstruction();
		}
	}

	public virtual void gatePassedSuccessfuly() {
		// Only a local-area-network connection counts as online; any other reachability, including
		// carrier data, shows the no-internet dialog instead of purchasing.
		if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork) {
			GameObject dialog = Instantiate(noInternetPrefab);
			dialog.transform.localPosition = new Vector3(0, 0, 5);
		} else
		{
			// The manager is found by GameObject name on each success, and the IAPElement carries
			// only the name.
			GameObject.Find("IAPContentManager").SendMessage("initiatePurchaseProcess", new IAPElement { iapName = iapName });
		}

		Camera.main.SendMessage("enableInput", true);
		// Destroying the parent takes this gate with it.
		Destroy(transform.parent.gameObject);
	}

	public virtual IEnumerator wobbleDialogue() {
		wobbleID++;
		int internalID = wobbleID;

		float time = 0;
		float amount = 0.4f;
		float startValue = amount;
		float duration = 0.75f;

		// Uses scaled Time.deltaTime and moves this transform, with the amplitude from Linear
		// falling from 0.4 to 0 over 0.75 s.
		while (time < duration && wobbleID == internalID) {
			amount = Linear(time, startValue, -startValue, duration);
			Vector3 position = transform.localPosition;
			position.x = Mathf.Sin(time * 40) * amount;
			transform.localPosition = position;
			time += Time.deltaTime;
			yield return null;
		}

		if (wobbleID == internalID) {
			Vector3 position = transform.localPosition;
			position.x = 0;
			transform.localPosition = position;
		}
	}

	public virtual void fadeTapped() {
		// A tap within half a second of the last tracked frame is taken as the end of a swipe and
		// ignored.
		if (Time.time - lastTrackingTime <= 0.5f) {
			return;
		}
		
		Camera.main.SendMessage("enableInput", true);
		Destroy(transform.parent.gameObject);
		// wobbleID counts both failed swipes and background taps, so the reported attempts include
		// both.
		if (wobbleID > 0) {
			AnalyticsEvent analyticsEvent = new AnalyticsEvent("IAP.ParentGateFail!");
			analyticsEvent.Add("Attempts: ", wobbleID + string.Empty);
			AnalyticsSender.Instance.SendEvent(analyticsEvent);
		}
	}

	public virtual void blueBGTapped() {
		if (Time.time - lastTrackingTime <= 0.5f) {
			return;
		}

		StartCoroutine(wobbleDialogue());
		rollInstruction();
	}

	public virtual GateInstructionType evaluateGesture(Vector2 delta) {
		GateInstructionType indecisive;
		indecisive = GateInstructionType.GateFailure;

		// Same rule as the generic gate: e.g. height 800 and delta (-200, 40) skip this branch
		// since 200 > 120, and give Left because 200 ≥ 160.
		if (Mathf.Abs(delta.x) <= Mathf.Abs(delta.y * 3)) {
			//decisive
			if (Mathf.Abs(delta.y) <= Mathf.Abs(delta.x * 3)) {
				//indecisive
				return indecisive;
			}

			if (Mathf.Abs(delta.y) >= Screen.height * 0.2f) {
				if (delta.y >= 0) {
					return GateInstructionType.Up;
				}

				return GateInstructionType.Down;
			}

			//indecisive
			return indecisive;
		}

		//decisive
		if (Mathf.Abs(delta.x) >= Screen.height * 0.2f) {
			if (delta.x >= 0) {
				return GateInstructionType.Right;
			}

			return GateInstructionType.Left;
		}

		//indecisive
		return indecisive;
	}

	public virtual IEnumerator animateFade() {
		float time = 0;
		float duration = 0.2f;
		float targetValue = 0.75f;

		// Backdrop alpha ramps from 0 to 0.75 over 0.2 s of scaled time; the last in-loop value is
		// below target, so it is set exactly afterwards.
		while (time < duration) {
			float newValue = Linear(time, 0, targetValue, duration);
			Color color = fadeRenderer.material.color;
			color.a = newValue;
			fadeRenderer.material.color = color;
			time += Time.deltaTime;
			yield return null;
		}

		Color finalColor = fadeRenderer.material.color;
		finalColor.a = targetValue;
		fadeRenderer.material.color = finalColor;
	}

	/// <summary>
	/// Start b plus change c times t/d: t = 0.1, b = 0, c = 0.75, d = 0.2 gives 0.375; t past d is
	/// not clamped.
	/// </summary>
	public virtual float Linear(float t, float b, float c, float d) {
		return c * t / d + b;
	}
}
