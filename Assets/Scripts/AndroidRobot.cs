/*
 * A toy robot that sits in a toy box, can be dragged out with a finger, is dropped to the floor on
 * release, and then walks forward with random turns until it hits something. Near the box, the
 * finger drag blends the robot between its box pose and the finger point; farther out, it follows
 * the finger. Each coroutine copies a shared counter at its start and keeps looping only while the
 * counter is unchanged, so incrementing a counter cancels the running instance. Start must run
 * before any finger event, since it caches the components, the box pose and the lid reference
 * position.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AndroidRobot : MonoBehaviour {	
	public float dragDistanceFromCamera = 17.5f;
	
	public bool isWalking;
	
	public Transform lidClosedRefTransform;
	
	private float smoothTime = 0.15f;
	private Vector3 velocity = Vector3.zero;
	
	private Vector3 positionInToyBox;
	
	private GameObject toyBoxlid;
	
	private float z;
	
	private Vector3 rotationInBox;
	private GameObject caterpillar;
	
	private float tapTime;
	private bool isOutOfBox;
	private AudioSource aSource;
	private Vector3 pressedInPosition;
	private Rigidbody rigidb;
	
	private Animation anim;
	
	private bool dragged;	
	
	public AudioClip[] voices;
	public AudioSource voicesAS;
	public float walkVolume = 1;
	
	/// <summary>
	/// Generation counter for drpOnFloor; walkID, windUpRobotID, occasionalTurnID and
	/// stopMovementID work the same way for their coroutines.
	/// </summary>
	private int drpOnFloorID;
	
	private int walkID;
	
	public float maxEnergy = 20;
	/// <summary>
	/// Refilled to maxEnergy by windUpRobot and drained by 0.1 every 0.1 s, so the default 20 lasts
	/// about 20 s.
	/// </summary>
	private float energy;
	
	private int windUpRobotID;
	
	private bool isOnScreen;
	
	private int occasionalTurnID;
	
	private int stopMovementID;
	
	
	public virtual void Start () {
		anim = GetComponent<Animation>(); 
		anim["AndroidRobotWalk-Pendulum"].speed = 1.5f;
		anim["AndroidRobotWalk-Legs"].speed = 1.5f;
		// Legs play on a layer above the pendulum, and wave and talk play above both, so the
		// higher layers blend over the walk cycle.
		anim["AndroidRobotWalk-Pendulum"].layer = 0;
		anim["AndroidRobotWalk-Legs"].layer = 1;
		anim["AndroidRobot-Wave"].layer = 2;
		anim["AndroidRobot-Talk"].layer = 3;
		
		// Detaching first makes the stored position and rotation world values that stay fixed as
		// the home pose.
		transform.parent = null;
		positionInToyBox = transform.position;		
		rotationInBox = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
		
		toyBoxlid = GameObject.FindGameObjectWithTag("ToyBox");

		caterpillar = GameObject.FindGameObjectWithTag("Caterpillar");
		
		// Detached so its position stays fixed as the pressed-in pose that readLidOpenProgress
		// tweens from.
		lidClosedRefTransform.parent = null;
		pressedInPosition = lidClosedRefTransform.position;
		
		
		StartCoroutine(fallCheck());
		
		rigidb = GetComponent<Rigidbody>();
		
		aSource = GetComponent<AudioSource>();
	}
	
	public virtual void OnFingerDown () {		

		z = positionInToyBox.z-Camera.main.transform.position.z;		

		caterpillar.SendMessage("robotPickedUp");

		// Bumping these counters ends any running walk, wind-up or drop, so no coroutine moves the
		// robot while the finger holds it.
		walkID ++;
		windUpRobotID ++;
		drpOnFloorID ++;

		tapTime = Time.time;
		
		dragged = true;				
		
		rigidb.angularVelocity = Vector3.zero;
		rigidb.velocity = Vector3.zero;
		rigidb.isKinematic = true;			

	}	
	
	public virtual void OnFingerDrag (ArgumentTouch argumentTouch) {
		// While the robot is out of the box, drags in the first 0.15 s after touch-down are
		// ignored; a release inside that window drops the robot instead.
		if(isOutOfBox && Time.time-tapTime < 0.15f) return;
		
		Vector2 boxScreenPos = Camera.main.WorldToScreenPoint(positionInToyBox);
		
		
		// The snap radius is 20% of screen height above the box and 5% below it. At height 1000, a
		// touch 100 px above the box gives normDistance 100/200 = 0.5.
		float screenDist = Screen.height*0.2f;
		
		
		if(argumentTouch.touch.position.y<boxScreenPos.y)
			screenDist = Screen.height*0.05f;

		Vector3 dragPosition = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, dragDistanceFromCamera));

		float normDistance = (argumentTouch.touch.position - boxScreenPos).magnitude/screenDist;
		
		if(normDistance < 1) {
			// Below the box, the robot stays at the box pose, so it cannot be pulled down through
			// the box.
			if(argumentTouch.touch.position.y<boxScreenPos.y)
				normDistance = 0;
			
			// normDistance acts as tween time over a duration of 1: at 0 the robot is at the box,
			// and near 1 it reaches the drag point. Height is tweened linearly.
			transform.position = Tween.QuadIn(normDistance, positionInToyBox, dragPosition - positionInToyBox, 1);

			Vector3 pos = transform.position;
			pos.y = Tween.Linear(normDistance, positionInToyBox.y, dragPosition.y - positionInToyBox.y, 1);
			transform.position = pos;

			transform.eulerAngles = Vector3.SmoothDamp(Geometry.EulerAnglesToHumanAngles(transform.eulerAngles), rotationInBox, ref velocity, smoothTime);
			
			anim.Stop();
			toyBoxlid.SendMessage("toyPointingAtToyBox");
			
			isOutOfBox = false;
			
			aSource.Stop();
		} else {		
			
			transform.position = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, dragDistanceFromCamera));	
			
			// Clamped so the robot never goes below floor level while held.
			if(transform.position.y < 0) {
				
				Vector3 pos = transform.position;
				pos.y = 0;
				transform.position = pos;
			}
			
			
			// Eases toward a yaw of -140 while held out of the box.
			transform.eulerAngles = Vector3.SmoothDamp(Geometry.EulerAnglesToHumanAngles(transform.eulerAngles), new Vector3(0, -140, 0), ref velocity, smoothTime);
			
			anim.CrossFade("AndroidRobotWalk-Legs", 0.2f);
			anim.Play();
			
			isOutOfBox = true;
			
			if(!aSource.isPlaying)
				aSource.Play();
			aSource.pitch = 1;
			aSource.volume = walkVolume*0.5f;
		}		
	}
	
	public virtual void OnFingerUp (ArgumentTouch argumentTouch) {
		print("----Robot Finger Up-------");
		dragged = false;		

		if(isOutOfBox && Time.time-tapTime < 0.15f) {
			StartCoroutine(drpOnFloor());
		} else {
		
			Vector2 boxScreenPos = Camera.main.WorldToScreenPoint(positionInToyBox);
			
			float screenDist = Screen.height*0.2f;
			
			if(argumentTouch.touch.position.y<boxScreenPos.y)
				screenDist = Screen.height*0.05f;
			
			float normDistance = (argumentTouch.touch.position - boxScreenPos).magnitude/screenDist;
			
			// Released inside the radius: the robot snaps home, all running coroutines are
			// cancelled, and the caterpillar is told.
			if(normDistance < 1) {
				transform.position = positionInToyBox;			
				transform.eulerAngles = rotationInBox;
				
				isWalking = false;
				walkID ++;
				drpOnFloorID ++;
				windUpRobotID ++;
				caterpillar.SendMessage("robotPutToBox");
				isOutOfBox = false;			
				anim.Stop();
				
				aSource.Stop();

			} else {
				caterpillar.SendMessage("robotOnTheFloor");
				StartCoroutine(drpOnFloor());
				isOutOfBox = true;			
			}
		}
	}
	
	public virtual IEnumerator drpOnFloor () {
		
		drpOnFloorID ++;
		
		int internalID = drpOnFloorID;
		
		GameObject caterpillar = GameObject.FindWithTag("Caterpillar");
		Vector3 targetFloorPosition = new Vector3(transform.position.x, 0, transform.position.z);

		// A landing within 1.5 units of the caterpillar moves to 2.25 units behind it in z. For
		// example, a caterpillar at z 4 sends the robot to z 1.75.
		if ((targetFloorPosition - caterpillar.transform.position).sqrMagnitude < 1.5F*1.5F) targetFloorPosition.z = caterpillar.transform.position.z - 2.25F;
		
		Vector3 startValue = transform.position;
		Vector3 changeInValue = targetFloorPosition-startValue;
		
		// Starting at deltaTime means the first frame already moves the robot.
		var time = Time.deltaTime;
		// This is fall time sqrt(2h/g) with g = 15. From height 3 the fall takes sqrt(0.4) ≈ 0.63
		// s; from the floor the duration is 0 and the loop is skipped.
		var duration = Mathf.Sqrt(Mathf.Abs(changeInValue.y)*2/15);		
		while(time < duration && internalID == drpOnFloorID) {
			
			transform.position = Tween.Linear(time, startValue, changeInValue, duration);
			Vector3 pos = transform.position;
			pos.y = Tween.QuadIn(time, startValue.y, changeInValue.y, duration);
			transform.position = pos;
			
			time += Time.deltaTime;
			
			yield return null;
		}
		
		// A cancelled drop leaves the robot where it was and does not start walking.
		if(internalID != drpOnFloorID) yield break;
		
		transform.position = targetFloorPosition;
		
		// Pitch and roll are zeroed but yaw is kept, so the robot stands upright facing where it
		// was carried.
		Vector3 euler = transform.eulerAngles;
		euler.x = 0;
		transform.eulerAngles = euler;
		
		euler = transform.eulerAngles;
		euler.z = 0;
		transform.eulerAngles = euler;
		
		StartCoroutine(walk());		
	}	
	
	public virtual void sendEventTick (string activityName) {
		AnalyticsEvent tick = new AnalyticsEvent("TimeTracking");
		tick.Add ("ActivityName", activityName);

		AnalyticsSender.Instance.SendEvent(tick);
	}	
	
	public virtual IEnumerator windUpRobot () {
		windUpRobotID ++;
		
		int internalID = windUpRobotID;
		
		energy = maxEnergy;
		
		while(windUpRobotID == internalID && energy>0) {
			energy -= 0.1f;
			
			yield return new WaitForSeconds(0.1f);
		}		
	}
	
	public virtual void readLidOpenProgress (float lidAngleProgress) {
		// Only while the robot is in the box: lid progress 0 puts it at the pressed-in pose, and 1
		// puts it at the home pose.
		if(isOutOfBox) return;
		
		transform.position = Tween.Linear(lidAngleProgress, pressedInPosition, positionInToyBox-pressedInPosition, 1);
	}	
	
	public virtual void OnBecameInvisible () {
		isOnScreen = false;	
	}
	
	public virtual void OnBecameVisible () {
		isOnScreen = true;	
	}
	
	public virtual IEnumerator walk () {
		walkID ++;
		
		int internalID = walkID;
		
		// Non-kinematic but fully frozen, so collisions still reach OnCollisionEnter while
		// Translate does the moving.
		rigidb.isKinematic = false;
		rigidb.constraints = RigidbodyConstraints.FreezeAll;
		
		isWalking = true;
		
		anim.CrossFade("AndroidRobotWalk-Pendulum", 0.2f);	
		anim["AndroidRobotWalk-Legs"].speed = 1.5f;
		anim.CrossFade("AndroidRobotWalk-Legs", 0.2f);	
		
		StartCoroutine(doOccasionalTurn());
		
		
		aSource.pitch = 1;
		aSource.volume = walkVolume;
		
		while(isWalking && walkID == internalID)	{
			// Moves one unit per second along the robot's local forward axis.
			transform.Translate(Vector3.forward * Time.deltaTime);
			
			yield return null;
		}
		
		anim.Stop("AndroidRobotWalk-Pendulum");
		isWalking = false;		
	}
	
	public virtual IEnumerator doOccasionalTurn () {
		occasionalTurnID ++;
		
		int internalID = occasionalTurnID;
		
		int walkIDInternal = walkID;
		
		
		float turninAmount = 100;
		
		float waitTime = Random.Range(1.0f, 2.0f);
		yield return new WaitForSeconds(waitTime);
		
		float t = 0; 
		float turningTime = 0;
		int dir = 0;
		
		// The loop also ends when walkID changes, so a newer walk does not inherit this turning
		// loop.
		while(isWalking && internalID == occasionalTurnID && walkIDInternal == walkID) {
			
			if(Random.Range(0, 2) == 0)
				anim.CrossFade("AndroidRobot-Wave", 0.2f);

			if(Random.Range(0, 4) == 0) {
				anim.CrossFade("AndroidRobot-Talk", 0.2f);
				voicesAS.PlayOneShot(voices[1]);
			}
			
			t = 0;
			turningTime = Random.Range(0.5f, 1.5f);
			
			// dir is -1 or 1. Turning at 100 degrees per second for 0.5–1.5 s gives a turn of
			// 50–150 degrees.
			dir = Random.Range(0, 2)*2-1;
			while(t < turningTime && isWalking && occasionalTurnID == internalID) {
				
				transform.Rotate(Vector3.up * turninAmount * Time.deltaTime * dir);
				
				t += Time.deltaTime;
				
				yield return null;
			}
			
			waitTime = Random.Range(0, 2f);
			yield return new WaitForSeconds(waitTime);		
			
			
		}		
	}	
	
	public virtual void OnCollisionEnter (Collision collision) {
		// Only a walking robot reacts. Clearing isWalking ends the walk loop on its next frame.
		if(!isWalking) return;
		
		isWalking = false;
		
		rigidb.isKinematic = false;
		// Releasing the constraints lets the push along the first contact normal knock the robot
		// over.
		rigidb.constraints = RigidbodyConstraints.None;

		Vector3 collisionPoint = collision.contacts[0].point;
		Vector3 collisionDirection = collision.contacts[0].normal;
		rigidb.AddForceAtPosition(100*collisionDirection, collisionPoint);
		
		rigidb.AddRelativeTorque(2*Vector3.up);
		
		anim.CrossFade("AndroidRobot-Talk", 0.2f);
		
		voicesAS.PlayOneShot(voices[0]);
		
		StartCoroutine(stopMovement());
	}
	
	public virtual IEnumerator stopMovement () {
		stopMovementID ++;
		
		int internalID = stopMovementID;
		
		// After 2 s, the leg speed ramps from 1.5 to 0 over 1 s. Pitch is speed/1.5, so at time
		// 0.5 the speed is 0.75, the pitch is 0.5 and the volume is half of walkVolume.
		yield return new WaitForSeconds(2);
		
		float time = 0;
		while(internalID == stopMovementID && !isWalking && time < 1) {
			anim["AndroidRobotWalk-Legs"].speed = Tween.Linear(time, 1.5f, -1.5f, 1);
			
			aSource.pitch = anim["AndroidRobotWalk-Legs"].speed/1.5f;
			aSource.volume = aSource.pitch*walkVolume;
			
			time += Time.deltaTime;
			yield return null;
		}		

		
		// Resetting the speed to 1 before stopping leaves the clip ready for the next walk, which
		// sets 1.5 anyway.
		if(internalID == stopMovementID && !isWalking) {
			anim["AndroidRobotWalk-Legs"].speed = 1;
			anim.Stop("AndroidRobotWalk-Legs");
		}
		
	}
	
	public virtual IEnumerator fallCheck () {
		
		while(true) {	
		
			// Checked once per second: a robot below -0.3 is made kinematic, lifted to y 1, then
			// returned to physics one frame later.
			if(transform.position.y<-0.3f) {
				
				rigidb.isKinematic = true;				
				
				yield return null;
				
				Vector3 pos = transform.position;
				pos.y = 1;
				transform.position = pos;
				
				yield return null;
				
				rigidb.isKinematic = false;				
			}		
			
			yield return new WaitForSeconds(1);
		}		
	}
}
