/*
 * A draggable vine moves between a toy box and a ceiling snap point in response to touch. A
 * finger-down event starts one of two coroutines, chosen by where the vine currently is: it can be
 * pulled out of the box or pulled back down from the ceiling. The ceiling snap ends by re-enabling
 * 2D physics on the chain links so they hang freely. The drag-back collapses the links into a
 * kinematic zig-zag. Two ID counters let a newer snap or collapse cancel an older one still
 * running. Every frame, device tilt sets the global 2D gravity.
 */
using System;
using Boo.Lang;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityScript.Lang;

[Serializable]
public class Vine : MonoBehaviour
{
	/// <summary>
	/// Chooses which coroutine a new touch starts; releaseToHang sets it to Ceiling, and a drop
	/// back into the box resets it to Box.
	/// </summary>
	private DraggingFrom draggingFrom = DraggingFrom.Box;

	private Vector3 acceleration;

	private Vector2 gravityVector;

	public GameObject[] chain;

	public Transform snapToTransform;

	/// <summary>
	/// Local offset and rotation given to snapToTransform once it is reattached to chain link 4
	/// while hanging.
	/// </summary>
	private Vector3 snapToTransformLocalPosition = new Vector3(-0.2f, -1.39f, 0f);

	private Vector3 snapToTransformLocalEulerAngles = new Vector3(0f, 90f, 0f);

	private Vector3 positionInToyBox;

	private Vector3 rotationInBox;

	private GameObject toyBoxlid;

	private GameObject caterpillar;

	private float z;

	public float dragDistanceFromCamera = 20f;

	private bool isPastSnapDistance;

	private float tapTime;

	private float smoothTime = 0.15f;

	/// <summary>
	/// Shared SmoothDamp velocity for the rotation easing in dragBackToBox, carried from frame to
	/// frame.
	/// </summary>
	private Vector3 velocity = Vector3.zero;

	private bool dragBackToBoxCalled;

	private CaterpillarAI caterpillarScript;

	/// <summary>
	/// Gates readLidOpenProgress, so lid movement only bends the links while the vine rests in the
	/// box.
	/// </summary>
	private bool isInBox = true;

	public Transform snapToCeilingRefTransform;

	/// <summary>
	/// Bumped at the start of each run, so an older coroutine that sees a different value stops
	/// without applying its final pose.
	/// </summary>
	private int snapToCeilingID;

	private int collapseToAngleID;

	public virtual void Start()
	{
		// Unparenting keeps the recorded box pose in world space, and keeps the reference point
		// fixed however the vine later moves.
		transform.parent = null;
		positionInToyBox = transform.position;
		rotationInBox = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
		toyBoxlid = GameObject.FindGameObjectWithTag("ToyBox");
		caterpillar = GameObject.FindGameObjectWithTag("Caterpillar");
		caterpillarScript = (CaterpillarAI)caterpillar.GetComponent(typeof(CaterpillarAI));
		snapToCeilingRefTransform.parent = null;
		isInBox = true;
	}

	public virtual void OnFingerDown(ArgumentTouch argumentTouch)
	{
		// Touches are ignored while the caterpillar hangs on the vine.
		if (CaterpillarAI.currentActivity == "HangingOnVine")
		{
			return;
		}
		z = positionInToyBox.z - Camera.main.transform.position.z;
		caterpillar.SendMessage("vinePickedUp", chain[6]);
		tapTime = Time.time;
		isPastSnapDistance = false;
		dragBackToBoxCalled = false;
		isInBox = false;
		if (draggingFrom == DraggingFrom.Box)
		{
			StartCoroutine(dragFromBox(argumentTouch));
		}
		if (draggingFrom == DraggingFrom.Ceiling)
		{
			StartCoroutine(dragBackToBox(argumentTouch));
		}
		caterpillarScript.vinePickedUp(chain[6]);
	}

	public virtual IEnumerator dragFromBox(ArgumentTouch argumentTouch)
	{
		// inputOffset records how far the first touch was from the box point, so the measured
		// distance starts near zero wherever the vine was grabbed.
		Vector2 snapPointScreenPosition = Camera.main.WorldToScreenPoint(positionInToyBox);
		Vector2 inputOffset = snapPointScreenPosition - argumentTouch.touch.position;
		while (argumentTouch.touch.phase != TouchPhase.Ended && !isPastSnapDistance)
		{
			snapPointScreenPosition = Camera.main.WorldToScreenPoint(positionInToyBox);
			// The snap threshold is 20% of screen height, or 5% when the finger is below the box
			// point. At height 1000 and a 100 px upward drag, 100/200 gives a range of 0.5.
			float snapDistance = Screen.height * 0.2f;
			if (argumentTouch.touch.position.y < snapPointScreenPosition.y)
			{
				snapDistance = Screen.height * 0.05f;
			}
			// Depth grows with touch height and equals dragDistanceFromCamera at 90% of the
			// screen. At height 1000 and touch y 400: 20 + (400-900)/1000*20 = 10.
			float draggingDist = dragDistanceFromCamera + (argumentTouch.touch.position.y - 0.9f * Screen.height) / Screen.height * dragDistanceFromCamera;
			Vector3 draggingPosition = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, draggingDist));
			float snapDistRange = (argumentTouch.touch.position - snapPointScreenPosition + inputOffset).magnitude / snapDistance;
			if (snapDistRange < 1f)
			{
				if (argumentTouch.touch.position.y < snapPointScreenPosition.y)
				{
					// Below the box the range is forced to 0, so the vine keeps its box position.
					snapDistRange = 0f;
				}
				transform.position = Tween.QuadIn(snapDistRange, positionInToyBox, snapToCeilingRefTransform.position - positionInToyBox, 1f);
				Vector3 position = transform.position;
				position.y = Tween.Linear(snapDistRange, positionInToyBox.y, draggingPosition.y - positionInToyBox.y, 1f);
				transform.position = position;
				// For the first half of the range the box rotation is kept, and the second half is
				// tweened toward (0,0,-90).
				if (snapDistRange <= 0.5f)
				{
					transform.eulerAngles = rotationInBox;
				}
				else
				{
					transform.eulerAngles = Tween.Linear(snapDistRange - 0.5f, rotationInBox, new Vector3(0f, 0f, -90f) - rotationInBox, 0.5f);
				}
				toyBoxlid.SendMessage("toyPointingAtToyBox");
				isPastSnapDistance = false;
			}
			else
			{
				// Reaching the threshold hands over to snapToCeiling and ends this loop. A release
				// before that puts the vine back in the box.
				StartCoroutine(snapToCeiling());
				isPastSnapDistance = true;
			}
			yield return null;
		}
		if (!isPastSnapDistance)
		{
			transform.position = positionInToyBox;
			transform.eulerAngles = rotationInBox;
			isInBox = true;
			gameObject.SendMessage("removeSnapTransform");
			caterpillarScript.vinePutToBox();
		}
	}

	public virtual IEnumerator dragBackToBox(ArgumentTouch argumentTouch)
	{
		// The links are folded to ±140 degrees while the vine is dragged down from the ceiling.
		StartCoroutine(collapseToAngle(140f, 0.25f));
		Vector3 dragPosition = default(Vector3);
		while (argumentTouch.touch.phase != TouchPhase.Ended)
		{
			Vector2 snapPointScreenPosition = Camera.main.WorldToScreenPoint(positionInToyBox);
			float snapDistance = Screen.height * 0.2f;
			if (argumentTouch.touch.position.y < snapPointScreenPosition.y)
			{
				snapDistance = Screen.height * 0.05f;
			}
			float snapDistRange = (argumentTouch.touch.position - snapPointScreenPosition).magnitude / snapDistance;
			dragPosition = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, dragDistanceFromCamera));
			if (snapDistRange < 1f)
			{
				if (argumentTouch.touch.position.y < snapPointScreenPosition.y)
				{
					snapDistRange = 0f;
				}
				transform.position = Tween.QuadIn(snapDistRange, positionInToyBox, dragPosition - positionInToyBox, 1f);
				Vector3 position = transform.position;
				position.y = Tween.Linear(snapDistRange, positionInToyBox.y, dragPosition.y - positionInToyBox.y, 1f);
				transform.position = position;
				transform.eulerAngles = Vector3.SmoothDamp(Geometry.EulerAnglesToHumanAngles(transform.eulerAngles), rotationInBox, ref velocity, smoothTime);
				toyBoxlid.SendMessage("toyPointingAtToyBox");
			}
			else
			{
				transform.position = dragPosition;
				transform.eulerAngles = Vector3.SmoothDamp(Geometry.EulerAnglesToHumanAngles(transform.eulerAngles), new Vector3(0f, 0f, -90f), ref velocity, smoothTime);
			}
			yield return null;
		}
		// A release in the top quarter of the screen snaps the vine back to the ceiling; anywhere
		// else returns it to the box.
		if (argumentTouch.touch.position.y > Screen.height * 0.75f)
		{
			StartCoroutine(snapToCeiling());
		}
		else
		{
			transform.position = positionInToyBox;
			transform.eulerAngles = rotationInBox;
			draggingFrom = DraggingFrom.Box;
			isInBox = true;
			gameObject.SendMessage("removeSnapTransform");
			caterpillarScript.vinePutToBox();
			Vector3 lidAngle = Geometry.EulerAnglesToHumanAngles(toyBoxlid.transform.localEulerAngles);
			// The lid counts as open (1) when its x angle exceeds 1 degree, otherwise closed (0),
			// and the links are bent to match.
			float lidAngleProgress = Mathf.Abs(lidAngle.x) > 1f ? 1f : 0f;
			readLidOpenProgress(lidAngleProgress);
		}
	}

	public virtual void readLidOpenProgress(float lidAngleProgress)
	{
		if (!isInBox)
		{
			return;
		}
		float MaxAngle = 140f;
		float MinAngle = 160f;
		int sign = 1;
		// Link 0 is the root and is skipped. The sign alternates so the links zig-zag: link 1 gets
		// +angle, link 2 gets -angle. Progress 0 passes start 160 with change -20 toward 140.
		for (int i = 1; i < chain.Length; i++)
		{
			float angle = sign * Tween.Linear(lidAngleProgress, MinAngle, MaxAngle - MinAngle, 1f);
			Vector3 eulerAngles = chain[i].transform.localEulerAngles;
			eulerAngles.z = angle;
			chain[i].transform.localEulerAngles = eulerAngles;
			sign *= -1;
		}
	}

	public virtual IEnumerator snapToCeiling()
	{
		snapToCeilingID++;
		int internalID = snapToCeilingID;
		// Time starts at one frame's delta, so the first frame already moves. The final pose is
		// applied only if no newer snap started.
		float time = Time.deltaTime;
		float duration = 0.25f;
		Vector3 startPosition = transform.position;
		Vector3 changeInPosition = snapToCeilingRefTransform.position - startPosition;
		while (time < duration && snapToCeilingID == internalID)
		{
			transform.position = Tween.QuadIn(time, startPosition, changeInPosition, duration);
			time += Time.deltaTime;
			yield return null;
		}
		if (snapToCeilingID == internalID)
		{
			transform.position = snapToCeilingRefTransform.position;
			Vector3 eulerAngles = transform.eulerAngles;
			eulerAngles.z = 0f;
			transform.eulerAngles = eulerAngles;
			releaseToHang();
			gameObject.SendMessage("addSnapTransform");
		}
	}

	public virtual void collapseHierarchy()
	{
		for (int i = 1; i < chain.Length; i++)
		{
			// Each link is parented to the one before it, so a local rotation bends everything
			// below it. Its local y is placed at its hinge's connected anchor.
			chain[i].transform.parent = chain[i - 1].transform;
			HingeJoint2D hingeJoint = (HingeJoint2D)chain[i].GetComponent(typeof(HingeJoint2D));
			Vector3 localPosition = chain[i].transform.localPosition;
			localPosition.y = hingeJoint.connectedAnchor.y;
			chain[i].transform.localPosition = localPosition;
		}
		snapToTransform.parent = null;
		// snapToTransform is detached and parked at (0,100,0) while the chain is collapsed.
		snapToTransform.position = new Vector3(0f, 100f, 0f);
	}

	public virtual IEnumerator collapseToAngle(float targetAngle, float duration)
	{
		collapseToAngleID++;
		int internalID = collapseToAngleID;
		collapseHierarchy();
		int linkCount = chain.Length;
		for (int i = 1; i < linkCount; i++)
		{
			// Physics and colliders are turned off so the tween alone drives the link angles.
			chain[i].GetComponent<Rigidbody2D>().isKinematic = true;
			chain[i].GetComponent<Rigidbody2D>().simulated = false;
			chain[i].GetComponent<Collider2D>().enabled = false;
		}
		float[] startAngles = new float[linkCount];
		float[] changeInAngles = new float[linkCount];
		float time = Time.deltaTime;
		float angle = targetAngle;
		for (int i = 1; i < linkCount; i++)
		{
			// Start angles are read as human angles, so each change is measured from a comparable
			// value. The targets alternate: +140, -140, and so on.
			startAngles[i] = Geometry.EulerAnglesToHumanAngles(chain[i].transform.localEulerAngles).z;
			changeInAngles[i] = angle - startAngles[i];
			angle *= -1;
		}
		while (time < duration && collapseToAngleID == internalID)
		{
			for (int i = 1; i < linkCount; i++)
			{
				Vector3 eulerAngles = chain[i].transform.localEulerAngles;
				eulerAngles.z = Tween.QuadInOut(time, startAngles[i], changeInAngles[i], duration);
				chain[i].transform.localEulerAngles = eulerAngles;
			}
			time += Time.deltaTime;
			yield return null;
		}
		angle = targetAngle;
		// The exact target angles are set only if releaseToHang or a newer collapse has not bumped
		// the ID.
		if (collapseToAngleID == internalID)
		{
			for (int i = 1; i < linkCount; i++)
			{
				Vector3 eulerAngles = chain[i].transform.localEulerAngles;
				eulerAngles.z = angle;
				chain[i].transform.localEulerAngles = eulerAngles;
				angle *= -1;
			}
		}
	}

	public virtual void releaseToHang()
	{
		// Bumping the ID cancels any running collapseToAngle before physics is switched back on.
		collapseToAngleID++;
		draggingFrom = DraggingFrom.Ceiling;
		for (int i = 1; i < chain.Length; i++)
		{
			// The links go back to being direct children of the root, so the joints, not the
			// hierarchy, hold them together.
			chain[i].transform.parent = transform;
			chain[i].GetComponent<Rigidbody2D>().isKinematic = false;
			chain[i].GetComponent<Rigidbody2D>().simulated = true;
			chain[i].GetComponent<Collider2D>().enabled = true;
		}
		transform.eulerAngles = Vector3.zero;
		snapToTransform.parent = chain[4].transform;
		snapToTransform.localPosition = snapToTransformLocalPosition;
		snapToTransform.localEulerAngles = snapToTransformLocalEulerAngles;
	}

	public virtual void Update()
	{
		acceleration.x = Input.acceleration.x;
		// Tilt is clamped to ±0.7, so the y component stays at or below -0.3 and gravity always
		// pulls partly down. With x = 0.3: (0.3,-0.7) normalized ×15 ≈ (5.9,-13.8).
		acceleration.x = Mathf.Clamp(acceleration.x, -0.7f, 0.7f);
		gravityVector.x = acceleration.x;
		gravityVector.y = -1f + Mathf.Abs(gravityVector.x);
		gravityVector = gravityVector.normalized * 15f;
		Physics2D.gravity = gravityVector;
	}

	public virtual void Main()
	{
	}
}
