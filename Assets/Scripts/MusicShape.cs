/*
 * Makes a shape draggable by touch so it can snap into a hole, sit on another shape's TopSnap or
 * fly back to where it started, and then move in time with the level of an AudioSource. The finger
 * handlers share state: OnFingerDrag previews a snap and sets snappingToHole or
 * snappingToOtherTop, and OnFingerUp reads those flags to choose pushToHole, putOnTop or the drop
 * coroutine. The tag "MusicShapeHole" marks a snap point as free and "Untagged" marks it as taken.
 * MusicArea and the Caterpillar object are told about each change, and FixedUpdate drives the
 * falling motion of the music animations.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MusicShape : MonoBehaviour
{
	/// <summary>
	/// Used as the z depth in ScreenToWorldPoint, so a dragged shape stays this far from the
	/// camera.
	/// </summary>
	public float dragDistance = 15f;

	/// <summary>
	/// A fraction of screen height. Start turns it into a squared pixel radius; at a height of 1080
	/// it gives 129.6 px, squared about 16796.
	/// </summary>
	public float snapDistance = 0.12f;

	public Transform hole;

	public Transform otherShapeTop;

	private Vector3 shapeInitPos;

	private Renderer shapeShadowRenderer;

	/// <summary>
	/// Half of the renderer's half-height, subtracted while dragging so the shape hangs a little
	/// below the finger.
	/// </summary>
	private float dragVertOffset;

	private float snapScreenSqrDistance;

	private bool inTheHole;

	private bool onOtherTop;

	public AnimType animType;

	public float animSpeed = 2f;

	private bool snappingToHole;

	private bool snappingToOtherTop;

	public MusicArea musicAreaControllerScript;

	private Transform topSnap;

	private Transform caterpillarTransform;

	private AudioSource audioSource;

	/// <summary>
	/// A generation counter. Each drop keeps its own copy and stops once the counter changes, so
	/// grabbing the shape again cancels a flight that is still running.
	/// </summary>
	private int dropID;

	/// <summary>
	/// fallSpeed is built up by FixedUpdate using gravity, which is negative. The music coroutines
	/// reset it to zero whenever the level jumps up.
	/// </summary>
	private float fallSpeed;

	private float gravity;

	/// <summary>
	/// Must run before any drag, because it caches the start position, the TopSnap and ShadowShaped
	/// children, the Caterpillar-tagged object and the MusicArea found on "MusicShapes".
	/// </summary>
	public virtual void Start()
	{
		shapeInitPos = transform.position;
		dragVertOffset = GetComponent<Renderer>().bounds.extents.y * 0.5f;
		snapScreenSqrDistance = Screen.height * snapDistance;
		// Squared so it can be compared with sqrMagnitude without taking a square root.
		snapScreenSqrDistance *= snapScreenSqrDistance;
		topSnap = transform.Find("TopSnap");
		caterpillarTransform = GameObject.FindGameObjectWithTag("Caterpillar").transform;
		shapeShadowRenderer = transform.Find("ShadowShaped").gameObject.GetComponent<Renderer>();
		musicAreaControllerScript = (MusicArea)GameObject.Find("MusicShapes").GetComponent(typeof(MusicArea));
	}

	public virtual void fillAudio(AudioSource a)
	{
		audioSource = a;
	}

	public virtual void fillSnapPoint(Transform someTransform)
	{
		hole = someTransform;
	}

	/// <summary>
	/// Stores the TopSnap child of the given shape, not the shape itself, and marks it free.
	/// </summary>
	public virtual void fillOtherShapeTop(Transform someTransform)
	{
		otherShapeTop = someTransform.Find("TopSnap");
		otherShapeTop.gameObject.tag = "MusicShapeHole";
	}

	/// <summary>
	/// Before the shape can move, it gives back whatever it occupied: the hole is freed and
	/// MusicArea is told, or the other shape's top is freed and that shape is asked to send
	/// addSnapTransform again.
	/// </summary>
	public virtual void OnFingerDown(ArgumentTouch argumentTouch)
	{
		// Increments the counter so a drop still in flight stops.
		dropID++;
		GetComponent<Collider>().enabled = false;
		gameObject.tag = "DraggedObject";
		if (inTheHole)
		{
			inTheHole = false;
			musicAreaControllerScript.shapeRemoved(gameObject);
			hole.gameObject.tag = "MusicShapeHole";
			removeAllCaterpillarSnapPoints();
		}
		if (onOtherTop)
		{
			onOtherTop = false;
			otherShapeTop.gameObject.tag = "MusicShapeHole";
			musicAreaControllerScript.shapeRemovedFromTop(gameObject);
			removeCaterpillarSnapPoint();
			otherShapeTop.parent.gameObject.SendMessage("addSnapTransform");
		}
		caterpillarTransform.gameObject.SendMessage("lookAtObjectOfInterest", transform);
		shapeShadowRenderer.enabled = false;
	}

	public virtual void OnFingerDrag(ArgumentTouch argumentTouch)
	{
		Vector3 dragPosition = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, dragDistance));
		dragPosition.y -= dragVertOffset;
		// Keeps the shape from going below the floor at y = 0.
		if (dragPosition.y < 0f)
		{
			dragPosition.y = 0f;
		}
		// Distance is measured in screen pixels between the touch and the hole's projected
		// position. The shape snaps only if the hole is still tagged free.
		Vector2 snapScreenPos = Camera.main.WorldToScreenPoint(hole.position);
		float sqrScreenDistance = (snapScreenPos - argumentTouch.touch.position).sqrMagnitude;
		if (sqrScreenDistance < snapScreenSqrDistance && hole.gameObject.tag == "MusicShapeHole")
		{
			transform.parent = hole;
			transform.localPosition = Vector3.down * 0.2f;
			transform.localEulerAngles = Vector3.zero;
			snappingToHole = true;
		}
		else
		{
			transform.parent = null;
			transform.position = dragPosition;
			snappingToHole = false;
		}
		// The hole takes priority. The other shape's top is tested only when the shape is not over
		// the hole and a top has been assigned.
		if (snappingToHole || otherShapeTop == null)
		{
			return;
		}
		snapScreenPos = Camera.main.WorldToScreenPoint(otherShapeTop.position);
		sqrScreenDistance = (snapScreenPos - argumentTouch.touch.position).sqrMagnitude;
		if (sqrScreenDistance < snapScreenSqrDistance && otherShapeTop.gameObject.tag == "MusicShapeHole")
		{
			transform.parent = otherShapeTop;
			transform.localPosition = Vector3.zero;
			transform.localEulerAngles = Vector3.zero;
			snappingToOtherTop = true;
			// If the caterpillar sits on the top this shape is covering, and that other shape is
			// itself parented, the caterpillar is moved onto this shape's own TopSnap.
			if (caterpillarTransform.parent && caterpillarTransform.parent == otherShapeTop && otherShapeTop.parent.parent)
			{
				caterpillarTransform.parent = topSnap;
				caterpillarTransform.localEulerAngles = Vector3.zero;
				caterpillarTransform.localPosition = Vector3.zero + Vector3.forward * 0.5f;
			}
		}
		else
		{
			transform.parent = null;
			transform.position = dragPosition;
			snappingToOtherTop = false;
		}
	}

	public virtual void OnFingerUp(ArgumentTouch argumentTouch)
	{
		// Uses the result of the last drag frame. The collider is turned back on in every branch.
		if (snappingToHole)
		{
			pushToHole();
		}
		else if (snappingToOtherTop)
		{
			putOnTop();
		}
		else
		{
			StartCoroutine(drop());
		}
		GetComponent<Collider>().enabled = true;
	}

	public virtual void pushToHole()
	{
		// Tagging both this shape and the hole "Untagged" stops other shapes from snapping into
		// the hole. Only UpAndDown picks animateToMusic; every other animType rotates.
		inTheHole = true;
		gameObject.tag = "Untagged";
		hole.gameObject.tag = "Untagged";
		musicAreaControllerScript.shapeInserted(gameObject);
		transform.parent = hole;
		transform.localPosition = Vector3.down * 0.2f;
		transform.localEulerAngles = Vector3.zero;
		if (animType == AnimType.UpAndDown)
		{
			StartCoroutine(animateToMusic());
		}
		else
		{
			StartCoroutine(rotateToMusic());
		}
		if (otherShapeTop)
		{
			GameObject snapOwner = gameObject;
			// If the other shape sits on this shape's TopSnap (its grandparent's parent is this
			// transform), addSnapTransform goes to that shape instead of to this one.
			if (otherShapeTop.parent.parent && otherShapeTop.parent.parent.parent == transform)
			{
				snapOwner = otherShapeTop.parent.gameObject;
			}
			snapOwner.SendMessage("addSnapTransform");
		}
	}

	public virtual void putOnTop()
	{
		onOtherTop = true;
		gameObject.tag = "Untagged";
		otherShapeTop.gameObject.tag = "Untagged";
		musicAreaControllerScript.shapePutOnTop(otherShapeTop.parent.gameObject, gameObject);
		transform.parent = otherShapeTop;
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
		// Runs only when the lower shape is itself parented. The caterpillar then loses the
		// covered top as a snap point and this shape offers its own.
		if (otherShapeTop.parent.parent)
		{
			CaterpillarAI caterpillarAI = (CaterpillarAI)caterpillarTransform.gameObject.GetComponent(typeof(CaterpillarAI));
			caterpillarAI.removeSnapTransform(otherShapeTop);
			gameObject.SendMessage("addSnapTransform");
		}
	}

	/// <summary>
	/// Flies back to shapeInitPos in two arcs at 20 units per second. A 10-unit trip gives a
	/// duration of 0.5 s, so the first half lasts 0.25 s.
	/// </summary>
	public virtual IEnumerator drop()
	{
		dropID++;
		int internalID = dropID;
		gameObject.tag = "Untagged";
		float time = Time.deltaTime;
		Vector3 startValue = transform.position;
		Vector3 targetValue = shapeInitPos;
		Vector3 changeInValue = targetValue - startValue;
		float duration = changeInValue.magnitude / 20f;
		// Set after the duration has been computed. The rise is 2 from y = 1, 1 from y = 4, and 0
		// from y = 5 or higher.
		changeInValue.y = Mathf.Clamp(5f - startValue.y, 0f, 2f);
		while (time < duration * 0.5f && dropID == internalID)
		{
			transform.position = Tween.Linear(time, startValue, changeInValue * 0.5f, duration * 0.5f);
			Vector3 position = transform.position;
			position.y = Tween.QuadOut(time, startValue.y, changeInValue.y, duration * 0.5f);
			transform.position = position;
			time += Time.deltaTime;
			yield return null;
		}
		// Samples the first phase's curves at their end, so the second phase starts from the exact
		// peak and not from the last frame's position.
		Vector3 midPoint = Tween.Linear(0.5f, startValue, changeInValue, 1f);
		startValue.y = Tween.QuadOut(1f, startValue.y, changeInValue.y, 1f);
		startValue.x = midPoint.x;
		startValue.z = midPoint.z;
		changeInValue = targetValue - startValue;
		time = 0f;
		duration = changeInValue.magnitude / 20f;
		while (time < duration && dropID == internalID)
		{
			transform.position = Tween.Linear(time, startValue, changeInValue, duration);
			Vector3 position = transform.position;
			position.y = Tween.QuadIn(time, startValue.y, shapeInitPos.y - startValue.y, duration);
			transform.position = position;
			time += Time.deltaTime;
			yield return null;
		}
		// Only the drop that is still current snaps the shape to its target, shows the shadow and
		// clears the caterpillar's object of interest.
		if (dropID == internalID)
		{
			transform.position = targetValue;
			shapeShadowRenderer.enabled = true;
			caterpillarTransform.gameObject.SendMessage("makeObjOfInterestNull");
		}
	}

	public virtual void removeAllCaterpillarSnapPoints()
	{
		CaterpillarAI caterpillarAI = (CaterpillarAI)caterpillarTransform.gameObject.GetComponent(typeof(CaterpillarAI));
		caterpillarAI.removeSnapTransform(otherShapeTop);
		caterpillarAI.removeSnapTransform(topSnap);
	}

	public virtual void removeCaterpillarSnapPoint()
	{
		CaterpillarAI caterpillarAI = (CaterpillarAI)caterpillarTransform.gameObject.GetComponent(typeof(CaterpillarAI));
		caterpillarAI.removeSnapTransform(topSnap);
	}

	/// <summary>
	/// Moves between 0.2 below the hole and 1.15 extents lower than that, spending animSpeed
	/// seconds on each leg, until the shape leaves the hole.
	/// </summary>
	public virtual IEnumerator animateUpAndDown()
	{
		float maxYValue = hole.position.y - 0.2f;
		float minYValue = maxYValue - GetComponent<Renderer>().bounds.extents.y * 1.15f;
		while (inTheHole)
		{
			float time;
			for (time = 0f; time < animSpeed && inTheHole; time += Time.deltaTime)
			{
				Vector3 position = transform.position;
				position.y = Tween.Linear(time, maxYValue, minYValue - maxYValue, animSpeed);
				transform.position = position;
				yield return null;
			}
			for (time = 0f; time < animSpeed && inTheHole; time += Time.deltaTime)
			{
				Vector3 position = transform.position;
				position.y = Tween.Linear(time, minYValue, maxYValue - minYValue, animSpeed);
				transform.position = position;
				yield return null;
			}
		}
	}

	public virtual IEnumerator animateRotate()
	{
		while (inTheHole)
		{
			// Turns animSpeed × 25 degrees per second, so 50 °/s at the default of 2.
			transform.Rotate(0f, animSpeed * Time.deltaTime * 25f, 0f);
			yield return null;
		}
	}

	/// <summary>
	/// Maps the level against the loudest seen so far (never below 0.001) onto 0–45°, so 0.05
	/// against a peak of 0.1 gives 22.5°. A rise jumps at once, and anything else falls by
	/// fallSpeed, which gravity grows by 1.125 each fixed step.
	/// </summary>
	public virtual IEnumerator rotateToMusic()
	{
		float vol;
		float[] samples = new float[64];
		float maxVolume = 0.001f;
		float maxYValue = 45f;
		float minYValue = 0f;
		gravity = (minYValue - maxYValue) * 0.025f;
		while (inTheHole)
		{
			vol = GetRMS(samples, 0);
			if (vol > maxVolume)
			{
				maxVolume = vol;
			}
			vol = vol / maxVolume * (maxYValue - minYValue) + minYValue;
			if (vol > transform.localEulerAngles.y)
			{
				fallSpeed = 0f;
				Vector3 angles = transform.localEulerAngles;
				angles.y = vol;
				transform.localEulerAngles = angles;
			}
			Vector3 rotated = transform.localEulerAngles;
			rotated.y += Time.deltaTime * fallSpeed;
			transform.localEulerAngles = rotated;
			Vector3 clamped = transform.localEulerAngles;
			// DeltaAngle turns 0–360 into −180…180, so a small fall below 0 clamps to 0 instead of
			// wrapping to about 359.
			clamped.y = Mathf.Clamp(Mathf.DeltaAngle(0f, clamped.y), minYValue, maxYValue);
			transform.localEulerAngles = clamped;
			yield return null;
		}
	}

	/// <summary>
	/// Works like rotateToMusic but on height. Gravity here is 5% of the height range per fixed
	/// step.
	/// </summary>
	public virtual IEnumerator animateToMusic()
	{
		float vol;
		float[] samples = new float[64];
		float maxVolume = 0.001f;
		float maxYValue = hole.position.y - 0.2f;
		float minYValue = maxYValue - GetComponent<Renderer>().bounds.extents.y * 1.15f;
		gravity = (minYValue - maxYValue) * 0.05f;
		while (inTheHole)
		{
			vol = GetRMS(samples, 0);
			if (vol > maxVolume)
			{
				maxVolume = vol;
			}
			vol = vol / maxVolume * (maxYValue - minYValue) + minYValue;
			if (vol > transform.position.y)
			{
				fallSpeed = 0f;
				Vector3 position = transform.position;
				position.y = vol;
				transform.position = position;
			}
			Vector3 moved = transform.position;
			moved.y += Time.deltaTime * fallSpeed;
			transform.position = moved;
			Vector3 clamped = transform.position;
			clamped.y = Mathf.Clamp(clamped.y, minYValue, maxYValue);
			transform.position = clamped;
			yield return null;
		}
	}

	/// <summary>
	/// Reads 64 samples from the source set by fillAudio and returns their root mean square. For
	/// example, all samples at 0.5 give 0.5.
	/// </summary>
	public virtual float GetRMS(float[] samples, int channel)
	{
		audioSource.GetOutputData(samples, channel);
		float sum = 0f;
		for (int i = 0; i < samples.Length; i++)
		{
			sum += samples[i] * samples[i];
		}
		return Mathf.Sqrt(sum / samples.Length);
	}

	public virtual void FixedUpdate()
	{
		if (inTheHole)
		{
			fallSpeed += gravity;
		}
	}
}
