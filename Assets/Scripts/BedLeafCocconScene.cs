/*
 * Drag-and-drop for the leaf in the cocoon scene. It follows the same finger-offset and
 * falling-drop scheme as the bed leaf, but it has no snapping. The first pickup sends "leafPutOff"
 * to the object named "Cocoon" once, and released leaves are pushed out of a band around x = -0.5
 * before they fall. `dropLeafID` lets a new touch or drop cancel the fall in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BedLeafCocconScene : MonoBehaviour
{
	public Transform leafCoveredTransform;
	
	public Transform leafOnFloorTransform;
	
	private float dragDistanceFromCamera;
	
	private Vector3 dragOffset;
	
	private Vector2 leafCoveredScreenPosition;
	
	private float screenSnapSqrDistance;
	
	private float screenSnapDistance;
	
	private Vector2 initTouchPos;
	
	private float fingerTravelledSqrDist;
	
	private bool startingFromCovered;
	
	public virtual void Start()
	{
		// The leaf starts out covering, so the first `OnFingerDown` reports the removal and then
		// clears this flag for good.
		startingFromCovered = true;
	}
	
	private int dropLeafID;
	
	public virtual void OnFingerDown(ArgumentTouch argumentTouch)
	{
		dropLeafID++;
		dragDistanceFromCamera =
			Mathf.Abs(
				(leafOnFloorTransform.position.z
				 - Camera.main.transform.position.z));
		initTouchPos = argumentTouch.touch.position;
		// The leaf is moved to the projected finger point for a moment to measure an offset, then
		// put back. This keeps the grab point under the finger, and 0.25 lifts the leaf slightly.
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
		if (startingFromCovered)
			GameObject.Find("Cocoon").SendMessage("leafPutOff");
		startingFromCovered = false;
	}
	
	public virtual void OnFingerDrag(ArgumentTouch argumentTouch)
	{
		var height = default(float);
		// This screen position is computed on every drag but nothing in this class reads it.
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
		height = leafOnFloorTransform.position.y;
		if (transform.position.y < height)
		{
			var raisedPosition = transform.position;
			raisedPosition.y = height;
			transform.position = raisedPosition;
		}
	}
	
	public virtual void OnFingerUp()
	{
		var placeVector = transform.position;
		placeVector.y = leafOnFloorTransform.position.y;
		// Any x within 4.5 of -0.5 is pushed to the nearest edge of that band. x = 1 becomes 4.0
		// and x = -3 becomes -5. Mathf.Sign returns 1 for 0, so x = -0.5 goes to 4.0.
		if (Mathf.Abs(placeVector.x + 0.5f) < 4.5f)
			placeVector.x = Mathf.Sign(placeVector.x + 0.5f) * 4.5f - 0.5f;
		StartCoroutine(
			dropLeafToPosAndRot(
				placeVector,
				leafOnFloorTransform.eulerAngles));
	}
	
	/// <summary>
	/// Falls to the target using the same timing as the bed leaf, a duration of √(2·|Δy|/15). There
	/// is no x clamp. A newer touch or drop stops the loop and skips the final snap.
	/// </summary>
	public virtual IEnumerator dropLeafToPosAndRot(Vector3 targetPos, Vector3 targetRot)
	{
		dropLeafID++;
		var internalID = dropLeafID;
		var startPosition = transform.position;
		var changeInPosition = targetPos - startPosition;
		var startAngle = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
		var changeInAngle =
			Geometry.EulerAnglesToHumanAngles(targetRot) - startAngle;
		var time = Time.deltaTime;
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
		if (dropLeafID == internalID)
		{
			transform.position = targetPos;
			transform.eulerAngles = targetRot;
		}
	}
}
