/*
 * Drives a fruit lifted out of a crate by a touch. pickUp runs as a coroutine that each frame
 * eases the fruit from its crate pose toward the finger, then hands the final point to another
 * component on the same object through "dropFruitInLine". The crate object, taken from the parent
 * at Start, is kept so that snapFruitBack and inputDisabled can ask it to restore the fruit after
 * pickUp has unparented it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class FoodInACrate : MonoBehaviour
{
	private GameObject fruitBox;
	
	public FoodInACrate()
	{
	}
	
	public virtual void Start()
	{
		// Must run before pickUp, because pickUp clears the parent and this reference is the only
		// path back to the crate.
		fruitBox = transform.parent.gameObject;
	}
	
	/// <summary>
	/// The loop re-reads argumentTouch.touch every frame, so it ends only once that touch reports
	/// phase Ended.
	/// </summary>
	public virtual IEnumerator pickUp( ArgumentTouch argumentTouch )
	{
		transform.parent = null;
		// Depth for ScreenToWorldPoint: with the camera at z -10 and a random value of 0 this
		// gives 8.2.
		float dragDistFromCamera = -1.8f - UnityEngine.Random.Range(-1.15f, 1.15f) - UnityEngine.Camera.main.transform.position.z;
		float time = 0f;
		float duration = 0.33f;
		Vector3 targetPosition = default(Vector3);
		Vector3 changeInValue = default(Vector3);
		Vector3 startValue = transform.position;
		Vector3 startAngle = Geometry.EulerAnglesToHumanAngles( transform.eulerAngles );
		Vector3 changeInAngles = new Vector3( 0f, startAngle.y, 0f ) - startAngle;
		float yShift = 0f;
		gameObject.tag = "DraggedObject";
		while ( argumentTouch.touch.phase != TouchPhase.Ended )
		{
			time += UnityEngine.Time.deltaTime;
			if ( time > duration )
			{
				time = duration;
			}
			targetPosition = UnityEngine.Camera.main.ScreenToWorldPoint( new Vector3( argumentTouch.touch.position.x, argumentTouch.touch.position.y, dragDistFromCamera ) );
			// Starts at 4 - startY and changes by the negative of that, so the extra lift fades to
			// zero over the tween; startY 1 gives 3 shrinking to 0.
			yShift = Tween.Linear( time, 4f - startValue.y, -4f + startValue.y, duration );
			changeInValue = targetPosition - startValue;
			changeInValue.y = changeInValue.y + yShift;
			transform.position = Tween.QuadIn( time, startValue, changeInValue, duration );
			// Height eases out while x and z ease in, so the fruit rises quickly before drifting
			// sideways.
			float quadOutY = Tween.QuadOut( time, startValue.y, changeInValue.y, duration );
			Vector3 position = transform.position;
			position.y = quadOutY;
			transform.position = position;
			transform.eulerAngles = Tween.QuadOut( time, startAngle, changeInAngles, duration );
			position = transform.position;
			// The fruit hangs one unit below the finger point, clamped so it never goes below y =
			// 0.
			position.y = transform.position.y - 1f;
			transform.position = position;
			if ( transform.position.y < 0f )
			{
				position = transform.position;
				position.y = 0f;
				transform.position = position;
			}
			yield return null;
		}
		transform.eulerAngles = new Vector3( 0f, startAngle.y, 0f );
		// If the touch had already ended before the first pass, targetPosition is still the zero
		// vector here.
		gameObject.SendMessage( "dropFruitInLine", targetPosition );
	}
	
	public virtual void snapFruitBack()
	{
		fruitBox.SendMessage( "snapFruitBack" );
	}
	
	public virtual void inputDisabled()
	{
		snapFruitBack();
	}
	
	public virtual void Main()
	{
	}
	
}
