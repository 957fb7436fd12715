/*
 * Lets the player drag a bed leaf with a finger and either lay it over the caterpillar or drop it
 * on the floor. `Start` and `OnFingerDown` place the covered-pose target according to the
 * caterpillar's weight. `OnFingerDrag` moves the leaf in the floor's z plane and pulls it toward
 * that target when the finger is near it. `OnFingerUp` starts a falling animation and sends the
 * "put on" or "put off" messages. `dropLeafID` is a counter shared by these methods; any new touch
 * or drop cancels the drop that is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BedLeaf : MonoBehaviour
{
	public Transform leafCoveredTransform;
	
	public Transform leafCoveredTransformWhenSkinny;
	
	public Transform leafCoveredTransformWhenFat;
	
	public UnityEngine.AI.NavMeshObstacle navMeshObstacle;
	
	public Transform leafOnFloorTransform;
	
	private float dragDistanceFromCamera;
	
	private Vector3 dragOffset;
	
	private Vector2 leafCoveredScreenPosition;
	
	private float screenSnapSqrDistance;
	
	private float screenSnapDistance;
	
	private Vector3 velocity = Vector3.zero;
	
	private Vector3 rotVelocity = Vector3.zero;
	
	private bool leafPutOnCaterpillar;
	
	private bool isCaterpillarInBed;
	
	private CaterpillarAI caterpillarScript;
	
	private CaterpillarBody caterpillarBodyScript;
	
	private bool leafPutOffSleepingCaterpillar;
	
	private Vector2 initTouchPos;
	
	private float fingerTravelledSqrDist;
	
	public virtual void Start()
	{
		// The snap radius scales with screen height. At 1080 px tall it is 243 px, and its square
		// (59049) is stored so that drag checks can skip a square root.
		screenSnapDistance = Screen.height * 0.225f;
		screenSnapSqrDistance = screenSnapDistance * screenSnapDistance;
		caterpillarScript =
			(CaterpillarAI)
				GameObject.FindGameObjectWithTag("Caterpillar")
					.GetComponent(typeof(CaterpillarAI));
		caterpillarBodyScript =
			(CaterpillarBody)
				GameObject.FindGameObjectWithTag("Caterpillar")
					.GetComponent(typeof(CaterpillarBody));
		// Weight is divided by 1.2 to give a blend factor, so a weight of 0.6 places the target
		// halfway between the skinny and fat poses. Position and the converted angles are both
		// passed as start, change and a duration of 1.
		var fatness = caterpillarBodyScript.weight / 1.2f;
		leafCoveredTransform.position =
			Tween.Linear(
				fatness,
				leafCoveredTransformWhenSkinny.position,
				leafCoveredTransformWhenFat.position - leafCoveredTransformWhenSkinny.position,
				1f);
		leafCoveredTransform.eulerAngles =
			Tween.Linear(
				fatness,
				Geometry.EulerAnglesToHumanAngles(leafCoveredTransformWhenSkinny.eulerAngles),
				Geometry.EulerAnglesToHumanAngles(leafCoveredTransformWhenFat.eulerAngles)
				- Geometry.EulerAnglesToHumanAngles(leafCoveredTransformWhenSkinny.eulerAngles),
				1f
			);
	}
	
	
	/// <summary>
	/// Incremented on every touch and every drop. A running drop coroutine captures the value it
	/// started with and stops once the counter has moved on.
	/// </summary>
	private int dropLeafID;
	
	public virtual void OnFingerDown(ArgumentTouch argumentTouch)
	{
		dropLeafID++;
		// The covered target is recomputed on each touch because the caterpillar's weight can
		// change after `Start`.
		var fatness = caterpillarBodyScript.weight / 1.2f;
		leafCoveredTransform.position =
			Tween.Linear(
				fatness,
				leafCoveredTransformWhenSkinny.position,
				leafCoveredTransformWhenFat.position - leafCoveredTransformWhenSkinny.position,
				1f);
		leafCoveredTransform.eulerAngles =
			Tween.Linear(
				fatness,
				Geometry.EulerAnglesToHumanAngles(leafCoveredTransformWhenSkinny.eulerAngles),
				Geometry.EulerAnglesToHumanAngles(leafCoveredTransformWhenFat.eulerAngles)
				- Geometry.EulerAnglesToHumanAngles(leafCoveredTransformWhenSkinny.eulerAngles),
				1f
			);
		// The drag depth is the z distance from the camera to the floor pose. All screen-to-world
		// conversions use it, so the finger maps onto that plane.
		dragDistanceFromCamera =
			Mathf.Abs(
				(leafOnFloorTransform.position.z
				 - Camera.main.transform.position.z));
		initTouchPos = argumentTouch.touch.position;
		// The leaf is moved to the projected finger point for a moment and then restored. The
		// difference is kept as an offset so the leaf does not jump under the finger, and 0.25
		// lifts it a little.
		var originalPos = transform.position;
		transform.position =
			Camera.main.ScreenToWorldPoint(
				new Vector3(
					argumentTouch.touch.position.x,
					argumentTouch.touch.position.y,
					dragDistanceFromCamera));
		dragOffset = originalPos - transform.position;
		dragOffset.y += 0.25f;
		transform.position = originalPos;
		// Touching the leaf while the caterpillar sleeps moves it to "LayingInBed". That is the
		// only activity in which the drag can snap and the drop can cover it.
		if (CaterpillarAI.currentActivity == "Sleeping")
		{
			print("caterpillarScript.currentActivity: " + CaterpillarAI.currentActivity);
			CaterpillarAI.currentActivity = "LayingInBed";
		}
		// Remembers whether the leaf was covering the caterpillar when it was picked up, so that
		// `OnFingerUp` can report a removal.
		leafPutOffSleepingCaterpillar = leafPutOnCaterpillar;
		navMeshObstacle.enabled = false;
	}
	
	public virtual void OnFingerDrag(ArgumentTouch argumentTouch)
	{
		var height = default(float);
		// The snap test below uses the covered point's screen position from the previous drag
		// call, not the one computed on the next line.
		var oldLeafCoveredScreenPosition = leafCoveredScreenPosition;
		leafCoveredScreenPosition =
			Camera.main.WorldToScreenPoint(leafCoveredTransform.position);
		transform.position =
			Camera.main.ScreenToWorldPoint(
				new Vector3(
					argumentTouch.touch.position.x,
					argumentTouch.touch.position.y,
					dragDistanceFromCamera)) + dragOffset;
		var draggedPosition = transform.position;
		draggedPosition.z = leafOnFloorTransform.position.z;
		transform.position = draggedPosition;
		transform.eulerAngles = leafOnFloorTransform.eulerAngles;
		leafPutOnCaterpillar = false;
		height = leafOnFloorTransform.position.y;
		// The distance is measured from the finger to the covered point on screen, not from the
		// leaf.
		var sqrDist = (oldLeafCoveredScreenPosition - argumentTouch.touch.position).sqrMagnitude;
		if (!startingFromCovered && sqrDist < screenSnapSqrDistance
		    && CaterpillarAI.currentActivity == "LayingInBed")
		{
			// The pull grows as the finger gets closer. At half the snap radius the squared
			// distance is a quarter of the limit, so lerpValue is 0.75 and the leaf moves three
			// quarters of the way to the covered pose.
			var lerpValue =
				Mathf.Clamp(1 - (sqrDist / screenSnapSqrDistance), 0, 1);
			transform.position = Tween.Linear(
				lerpValue,
				transform.position,
				leafCoveredTransform.position - transform.position,
				1f);
			transform.eulerAngles =
				Tween.QuadOut(lerpValue,
					Geometry.EulerAnglesToHumanAngles(leafOnFloorTransform.eulerAngles),
					Geometry.EulerAnglesToHumanAngles(leafCoveredTransform.eulerAngles)
					- Geometry.EulerAnglesToHumanAngles(leafOnFloorTransform.eulerAngles),
					1f);
			leafPutOnCaterpillar = true;
			height = leafCoveredTransform.position.y;
		}
		// Keeps the leaf from going below the floor height, or below the covered height while
		// snapping.
		if (transform.position.y < height)
		{
			var raisedPosition = transform.position;
			raisedPosition.y = height;
			transform.position = raisedPosition;
		}
	}
	
	
	private bool startingFromCovered;
	
	/// <summary>
	/// The first `else` belongs to the inner `if (leafPutOnCaterpillar)` and the second to the
	/// activity check. A leaf released in any activity other than "LayingInBed" just falls to the
	/// floor.
	/// </summary>
	public virtual void OnFingerUp()
	{
		var placeVector = transform.position;
		placeVector.y = leafOnFloorTransform.position.y;
		if (CaterpillarAI.currentActivity == "LayingInBed")
			if (leafPutOnCaterpillar)
			{
				StartCoroutine(
					dropLeafToPosAndRot(
						leafCoveredTransform.position,
						leafCoveredTransform.eulerAngles));
				GameObject.FindGameObjectWithTag("GameData")
					.SendMessage("leafPutOnSleepingCaterpillar");
				GameObject.FindGameObjectWithTag("Caterpillar")
					.SendMessage("leafPutOnSleepingCaterpillar");
			}
			else
			{
				navMeshObstacle.enabled = true;
				StartCoroutine(
					dropLeafToPosAndRot(
						placeVector,
						leafOnFloorTransform.eulerAngles));
				if (leafPutOffSleepingCaterpillar)
				{
					GameObject.FindGameObjectWithTag("GameData")
						.SendMessage("leafPutOffSleepingCaterpillar");
					GameObject.FindGameObjectWithTag("Caterpillar")
						.SendMessage("leafPutOffSleepingCaterpillar");
				}
				// Clearing this lets later drags snap again after `startFromSleeping` turned
				// snapping off.
				startingFromCovered = false;
			}
		else
		{
			navMeshObstacle.enabled = true;
			StartCoroutine(
				dropLeafToPosAndRot(
					placeVector,
					leafOnFloorTransform.eulerAngles));
		}
	}
	
	/// <summary>
	/// Animates a fall to the target. The x value is clamped to within 7 units of the covered
	/// point, so a target at x 12 with the covered point at x 2 becomes 9. Horizontal motion is
	/// linear, height eases in like a fall and rotation eases out.
	/// </summary>
	public virtual IEnumerator dropLeafToPosAndRot(Vector3 targetPos, Vector3 targetRot)
	{
		dropLeafID++;
		var internalID = dropLeafID;
		targetPos.x =
			Mathf.Clamp(
				targetPos.x,
				(leafCoveredTransform.position.x - 7),
				(leafCoveredTransform.position.x + 7));
		var startPosition = transform.position;
		var changeInPosition = targetPos - startPosition;
		var startAngle = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
		var changeInAngle =
			Geometry.EulerAnglesToHumanAngles(targetRot) - startAngle;
		var time = Time.deltaTime;
		// This is the time to fall the vertical gap under an acceleration of 15, from d = ½at². A
		// 7.5-unit drop takes 1 s. With no height change the duration is 0, the loop is skipped
		// and the leaf snaps to the target.
		var duration = Mathf.Sqrt((Mathf.Abs(changeInPosition.y) * 2) / 15f);
		while (time < duration && dropLeafID == internalID)
		{
			transform.position =
				Tween.Linear(
					time,
					startPosition,
					changeInPosition,
					duration);
			var yValue =
				Tween.QuadIn(time, startPosition.y, changeInPosition.y, duration);
			var fallingPosition = transform.position;
			fallingPosition.y = yValue;
			transform.position = fallingPosition;
			transform.eulerAngles =
				Tween.QuadOut(
					time,
					startAngle,
					changeInAngle,
					duration);
			time += Time.deltaTime;
			yield return null;
		}
		// The final snap is skipped if a newer touch or drop has taken over.
		if (dropLeafID == internalID)
		{
			transform.position = targetPos;
			transform.eulerAngles = targetRot;
		}
	}
	
	
	/// <summary>
	/// Puts the leaf straight into the covered pose with the obstacle off. It also blocks drag
	/// snapping until the leaf has been dropped on the floor while the caterpillar lies in bed.
	/// </summary>
	public virtual void startFromSleeping()
	{
		navMeshObstacle.enabled = false;
		leafPutOnCaterpillar = true;
		startingFromCovered = true;
		transform.position = leafCoveredTransform.position;
		transform.eulerAngles = leafCoveredTransform.eulerAngles;
	}
	
	public BedLeaf()
	{
		velocity = Vector3.zero;
		rotVelocity = Vector3.zero;
	}
}
