/*
 * Handles one cocoon segment that the player drags upward and flicks away. On finger down it
 * leaves its parent, records where the finger grabbed it and starts sampling its vertical speed.
 * Dragging moves it only along y, never below its start, and spins it 200 degrees per unit raised.
 * On release it notifies the cocoon and flies up from the sampled speed until it passes y = 10,
 * then destroys itself. jumpID is a generation counter that cancels an older jump when a new jump
 * or a grab starts.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class CocoonSegment : MonoBehaviour {
	private Vector3 dragOffset;
	private Vector3 initPos;
	private Transform cocoonTransform;
	private float initAngle;
	private int jumpID;
	/// <summary>
	/// Vertical speed in units per second, taken from 0.1 s samples.
	/// </summary>
	private float flickDelta; //m/second -> should be calculated once every 1/10 of a second at most

	public void Start(){
		cocoonTransform = transform.parent;
	}

	public void fillInitValues(){
		initPos = transform.position;
		initAngle = transform.eulerAngles.y;
	}

	public void OnFingerDown(ArgumentTouch argumentTouch){
		jumpID++;
		
		GetComponent<Collider>().enabled = false;
		initPos = transform.position;
		transform.parent = null;
		// The touch is projected 5.5 units in front of the camera, as in OnFingerDrag, so the grab
		// offset and drag positions share one depth.
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, 5.5f));
		dragOffset = worldPos - transform.position;
		StartCoroutine(calculateFlickDelta());

		cocoonTransform.SendMessage("segmentTapped");
	}

	public void OnFingerDrag(ArgumentTouch argumentTouch){
		Vector3 touchWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, 5.5f));
		float differenceInY = (touchWorldPosition - dragOffset).y;

		Vector3 position = transform.position;
		// Only y follows the finger, and it is raised 0.15 above the grabbed point.
		position.y = differenceInY + 0.15f;
		transform.position = position;

		//Clamp
		if(transform.position.y < initPos.y){
			position = transform.position;
			position.y = initPos.y;
			transform.position = position;
		}

		//Set y rotation
		Vector3 angles = transform.eulerAngles;
		// Yaw grows 200 degrees per unit raised, so a lift of 0.1 turns the segment 20 degrees.
		angles.y = initAngle + (transform.position.y - initPos.y) * 200;
		transform.eulerAngles = angles;
	}

	public IEnumerator OnFingerUp(ArgumentTouch argumentTouch){
		//Disable InteractionCollider
		GetComponent<Collider>().enabled = false;

		cocoonTransform.SendMessage("segmentRemoved");

		var deltaS = flickDelta;
		
		//Get the speed from the data and send the cocoon flying

		while(transform.position.y < 10){
			// The speed starts from the flick and gains 10 units/s every second. A slow or
			// downward flick therefore still ends up rising.
			deltaS += 10 * Time.deltaTime;
			Vector3 position = transform.position;
			position.y = transform.position.y + deltaS * Time.deltaTime;
			transform.position = position;
			Vector3 angles = transform.eulerAngles;
			angles.y = initAngle + (transform.position.y - initPos.y) * 200;
			transform.eulerAngles = angles;
			yield return null;
		}

		Destroy(gameObject);
	}

	public IEnumerator jump(){
		jumpID++;
		int internalID = jumpID;

		float time = Time.deltaTime;
		Vector3 startValue = initPos;
		Vector3 changeInValue = Vector3.up * 0.35f;
		float duration = 0.2f;

		// The first hop lifts 0.35 units, and a second hop of half the height and half the
		// duration follows. A new jump or a grab bumps jumpID, which stops this one without
		// resetting the position.
		while(time < (duration * 2) && internalID == jumpID){
			transform.position = Tween.QuadOut(time, startValue, changeInValue, duration);
			time += Time.deltaTime;
			yield return null;
		}

		time = Time.deltaTime;

		while(time < duration && internalID == jumpID){
			transform.position = Tween.QuadOut(time, startValue, changeInValue * 0.5f, duration * 0.5f);
			time += Time.deltaTime;
			yield return null;
		}

		if(internalID == jumpID){
			transform.position = startValue;
		}
	}

	public IEnumerator calculateFlickDelta(){
		float prevPos = transform.position.y;
		
		while(true){
			// Example: rising 0.05 in one 0.1 s sample gives flickDelta = 0.5 units/s.
			flickDelta = transform.position.y - prevPos;
			flickDelta *= 10;
			prevPos = transform.position.y;
			yield return new WaitForSeconds(0.1f);
		}
	}
}
