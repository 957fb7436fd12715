/*
 * Coroutines that bring the caterpillar in from off screen, keep it facing a target, send it
 * running from a lady bug after a bump, and walk it over to poke the lady bug. Each waiting loop
 * either takes a fresh value of a shared counter (tappedOnFloorID, lookAtObjectOfInterestID,
 * ladyBugBumpID) and stops once that counter moves on, or stops once currentActivity changes. This
 * lets a newer command end an older loop. Movement is requested through walkToPoint and arrival is
 * read from walkToDestinationReached. The final turn toward the lady bug eases the yaw with
 * Tween.QuadOut over 0.35 seconds.
 */
using System.Collections;
using UnityEngine;

public partial class CaterpillarAI : MonoBehaviour
{

	/// <summary>
	/// Runs only while the caterpillar is off screen and in one of the listed idle-like activities.
	/// It uses the screen edge on the caterpillar's side of the camera.
	/// </summary>
	IEnumerator crawlTo() {
		if((currentActivity == "Nothing" || currentActivity == "Sitting" || currentActivity == "NavigatingOnFloor" || currentActivity == "Dancing" || currentActivity == "FloatingOnBaloons") && !isOnScreen) {
			Vector3 edgePoint;
			Vector3 teleportPoint;
			Vector3 walkPoint;
			// The edge is found at the camera's distance from z = 0. If the right edge maps to x =
			// 7, the caterpillar is placed at x = 8.1 and walks to x = 3.5.
			if(transform.position.x > Camera.main.transform.position.x) {
				edgePoint = Camera.main.ScreenToWorldPoint(new Vector3( Screen.width, Screen.height*0.5f, Mathf.Abs(Camera.main.transform.position.z) ));
				teleportPoint = new Vector3(edgePoint.x+1.1f,0, 0);
				walkPoint = new Vector3(edgePoint.x-3.5f,0,0);
				Vector3 angles = transform.eulerAngles;
				angles.y = -90;
				transform.eulerAngles = angles; //Turning the asset away from the center
			} else {
				edgePoint = Camera.main.ScreenToWorldPoint(new Vector3( 0, Screen.height*0.5f, Mathf.Abs(Camera.main.transform.position.z) ));
				teleportPoint = new Vector3(edgePoint.x-1.1f, 0,0);
				walkPoint = new Vector3(edgePoint.x+3.5f,0,0);
				Vector3 angles = transform.eulerAngles;
				angles.y = 90;
				transform.eulerAngles = angles; //Turning the asset away from the center
			}
			// If the entry point is over an object tagged Water, the whole entrance is abandoned.
			if (isPosOverObjectWithTag(teleportPoint,"Water")){
				yield break;
			}
			print("crawlToPoint: " + walkPoint);
			// The agent is off while the transform is moved by hand. Only x is taken from the
			// entry point, z becomes 0 and y is kept.
			navMeshAgent.enabled = false;
			Vector3 position = transform.position;
			position.x = teleportPoint.x;
			transform.position = position;
			position = transform.position;
			position.z = teleportPoint.z;
			transform.position = position;
			if (currentActivity != "FloatingOnBaloons") {
				navMeshAgent.enabled = true;
				activityChange("NavigatingOnFloor");
				// A later floor tap raises tappedOnFloorID, which ends this wait without calling
				// checkForNextActivity.
				tappedOnFloorID = tappedOnFloorID + 1;
				int floorID = tappedOnFloorID;
				walkToPoint(walkPoint);
				while (!walkToDestinationReached && floorID == tappedOnFloorID) {
					yield return null;
				}
				if(walkToDestinationReached)
					checkForNextActivity();
			} else {
				// While floating, the agent stays disabled and the destination goes to
				// floatOnBaloonsTo.
				StartCoroutine(floatOnBaloonsTo(walkPoint));
			}
		}
	}

	/// <summary>
	/// Raising the counter ends any earlier look loop on its next frame. This loop also ends when
	/// objectOfInterest becomes null.
	/// </summary>
	IEnumerator lookForObjectOfInterest(Transform targetTransform) { //finding target every frame
		if(currentActivity != "DND" && currentActivity != "Sleeping" && currentActivity != "LayingInBed" && currentActivity != "HangingOnVine" && currentActivity != "WalkingToFood" && currentActivity != "RotatingToFood" && currentActivity != "Eating" && currentActivity != "FloatingOnBaloons") {
			lookAtObjectOfInterestID = lookAtObjectOfInterestID + 1;
			int lookAtID = lookAtObjectOfInterestID;
			objectOfInterest = targetTransform;
			while(objectOfInterest != null && lookAtObjectOfInterestID == lookAtID) {
				smoothLookAt(objectOfInterest);
				yield return null;
			}
		}
	}

	/// <summary>
	/// Picks a random run target on the side away from the lady bug, plays a jump, runs there, then
	/// sits and turns to face the lady bug.
	/// </summary>
	IEnumerator testCaterpillarHitLadyBug() 
	{      
		ladyBugBumpID = ladyBugBumpID + 1;
		int ladyBugID = ladyBugBumpID;
		activityChange("BeingHitByLadyBug");
		Vector3 screenCenter = new Vector3(Camera.main.transform.position.x, 0, 2.7f);
		Vector3 areaCovered = new Vector3(13.8f,0,10.8f);
		Vector3 pickedPosition = transform.position;
		
		
		// The minimum distance is 10.8 * 0.4 = 4.32 units, compared squared (about 18.66) against
		// sqrMagnitude.
		float minDistToLadyBugSQR = areaCovered.z*0.4f*(areaCovered.z*0.4f);
		
		GameObject ladyBug = GameObject.FindGameObjectWithTag("LadyBug");
		float angleLadyBug = 0;
		
		int savedIterateVal = 50;
		Vector3 savedPosition = pickedPosition;
		// Samples within a 13.8 by 10.8 area centred on (camera x, 0, 2.7), for at most 50 tries.
		// Sampling stops at a point at least 4.32 away whose direction is at least 70 degrees from
		// the lady bug's direction.
		while((((pickedPosition - transform.position).sqrMagnitude < minDistToLadyBugSQR)||(angleLadyBug < 70)) && savedIterateVal>0) {
			pickedPosition = Random.insideUnitSphere; //Pick random position inside unit sphere
			pickedPosition.x = pickedPosition.x*(areaCovered.x*0.5f); //assign the x value to scaled random based on given area
			pickedPosition.y = 0;
			pickedPosition.z = pickedPosition.z*(areaCovered.z*0.5f); //assign the z vlaue to scaled random based on given area
			pickedPosition += screenCenter;
			Vector3 testedPositionDirection = pickedPosition - transform.position;
			Vector3 positionToLadyBugDirection = ladyBug.transform.position - transform.position;
			angleLadyBug = Vector3.Angle(testedPositionDirection, positionToLadyBugDirection); //calculating the angle for the bumped caterpillar to run.
			// Keeps the latest sample with an angle over 70 degrees, even if it is too close.
			if(angleLadyBug > 70)
				savedPosition = pickedPosition;
			savedIterateVal = savedIterateVal - 1; //decrease iteration count per loop
		}
		
		Debug.Log("Angle: " + angleLadyBug);
		// When every try is used, the run falls back to that saved sample. This happens only if
		// one was found.
		if (savedIterateVal <= 0) { //if no position is available
			if(transform.position != savedPosition)
				pickedPosition = savedPosition;
			Debug.LogWarning("!!!!!!!!!Emergency HB Used!!!!!!!!!");
		}
		
		caterpillarAnimation.CrossFade("Jump",0);
		yield return new WaitForSeconds(0.5f);
		// If another bump came during the half-second jump, this run is skipped.
		if (ladyBugID == ladyBugBumpID) {
			StartCoroutine(walkToPoint(pickedPosition, "Run"));
		}
		while (!walkToDestinationReached && ladyBugID == ladyBugBumpID) {
			yield return null;
		}
		
		if(walkToDestinationReached && ladyBugID == ladyBugBumpID) {
			StartCoroutine(sit());
			StartCoroutine(lookAtObjectOfInterest(ladyBug.transform));
			// The target yaw comes from LookAt with pitch and roll cleared. DeltaAngle picks the
			// shorter turn, so going from 350 to 10 degrees gives +20 rather than -340.
			float savedAngleY = transform.eulerAngles.y; //Saving starting value for lerping based of
			transform.LookAt(ladyBug.transform);
			Vector3 angles = transform.eulerAngles;
			angles.x = 0;
			transform.eulerAngles = angles;
			angles = transform.eulerAngles;
			angles.z = 0;
			transform.eulerAngles = angles;
			float targAngleY = transform.eulerAngles.y;
			float difAngleY = Mathf.DeltaAngle(savedAngleY, targAngleY);
			// Time starts one frame in, so the first eased step is already off the starting angle.
			float time = Time.deltaTime;
			float duration = .35f;
			
			while(time < duration && ladyBugID == ladyBugBumpID) {
				angles = transform.eulerAngles;
				angles.y = Tween.QuadOut(time,savedAngleY,difAngleY ,duration);
				transform.eulerAngles = angles;
				time += Time.deltaTime;
				yield return null;
			}
			GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
		}
	}

	/// <summary>
	/// Starts only from Sitting. The walk target is 2 units from the lady bug on the caterpillar's
	/// side, so a caterpillar 6 units away walks 4.
	/// </summary>
	IEnumerator checkOnLadyBug()
	{
		if (currentActivity == "Sitting" ) {
			activityChange("CheckingOnLadyBug");
			GameObject ladyBug = GameObject.FindGameObjectWithTag("LadyBug");
			Vector3 walkTo = ladyBug.transform.position+(transform.position-ladyBug.transform.position).normalized*2;
			walkToPoint(walkTo);
			// Any change of activity elsewhere ends the walk, the poke and the turn.
			while(!walkToDestinationReached && currentActivity == "CheckingOnLadyBug") {
				yield return null;
			}
			if(currentActivity == "CheckingOnLadyBug") {
				if(walkToDestinationReached) {
					StartCoroutine(sit());
					ladyBug.SendMessage("caterpillarPoke");
					float savedAngleY = transform.eulerAngles.y; //Saving starting value for lerping based of
					transform.LookAt(ladyBug.transform);
					Vector3 angles = transform.eulerAngles;
					angles.x = 0;
					transform.eulerAngles = angles;
					angles = transform.eulerAngles;
					angles.z = 0;
					transform.eulerAngles = angles;
					float targAngleY = transform.eulerAngles.y;
					float difAngleY = Mathf.DeltaAngle(savedAngleY, targAngleY);
					float time = Time.deltaTime;
					float duration = .35f;
					
					while(time < duration && currentActivity == "CheckingOnLadyBug") {
						angles = transform.eulerAngles;
						angles.y = Tween.QuadOut(time,savedAngleY,difAngleY ,duration);
						transform.eulerAngles = angles;
						time += Time.deltaTime;
						yield return null;
					}
				}
			}
		}
	}
}
