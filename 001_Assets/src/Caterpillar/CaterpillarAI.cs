using System.Collections;
using UnityEngine;

public partial class CaterpillarAI : MonoBehaviour
{
	IEnumerator lookAround()
	{
		if (objectOfInterest != null || currentActivity == "DND" || currentActivity == "Sleeping" || currentActivity == "LayingInBed" || currentActivity == "HangingOnVine" || currentActivity == "FloatingOnBaloons")
			yield break;
		lookID = lookID + 1;
		int lookingID = lookID;
		float count = 0;
		float waitTimeLook = Random.Range(2.5f, 4.5f);
		while (count < waitTimeLook && lookID == lookingID) { //Looking at the camera first
			smoothLookAt(Camera.main.transform.position);
			count += Time.deltaTime;
			yield return null;
		}
		while (lookID == lookingID && objectOfInterest == null) { //Then looking around the camera at random points
			waitTimeLook = Random.Range(0.5f, 4.5f);
			count = 0;
			Vector3 lookPoint = new Vector3(Camera.main.transform.position.x + Random.Range(-10f, 10f), Camera.main.transform.position.y + Random.Range(-10f, 5f), Camera.main.transform.position.z);
			while (count < waitTimeLook && lookID == lookingID) {
				smoothLookAt(lookPoint);
				count += Time.deltaTime;
				yield return null;
			}
			yield return null;
		}
	}

	IEnumerator crawlTo() {
		if((currentActivity == "Nothing" || currentActivity == "Sitting" || currentActivity == "NavigatingOnFloor" || currentActivity == "Dancing" || currentActivity == "FloatingOnBaloons") && !isOnScreen) {
			Vector3 edgePoint;
			Vector3 workPoint;
			Vector3 walkPoint;
			if(transform.position.x > Camera.main.transform.position.x) {
				edgePoint = Camera.main.ScreenToWorldPoint(new Vector3( Screen.width, Screen.height*0.5f, Mathf.Abs(Camera.main.transform.position.z) ));
				workPoint = new Vector3(edgePoint.x+1.1f,0, 0);
				walkPoint = new Vector3(edgePoint.x-3.5f,0,0);
				float rotation = -90;
				Vector3 angles = transform.eulerAngles;
				angles.y = rotation;
				transform.eulerAngles = angles; //Turning the asset away from the center
			} else {
				edgePoint = Camera.main.ScreenToWorldPoint(new Vector3( 0, Screen.height*0.5f, Mathf.Abs(Camera.main.transform.position.z) ));
				workPoint = new Vector3(edgePoint.x-1.1f, 0,0);
				walkPoint = new Vector3(edgePoint.x+3.5f,0,0);
				float rotation = 90;
				Vector3 angles = transform.eulerAngles;
				angles.y = rotation;
				transform.eulerAngles = angles; //Turning the asset away from the center
			}
			if (isPosOverObjectWithTag(workPoint,"Water")){
				yield break;
			}
			print("crawlToPoint: " + walkPoint);
			navMeshAgent.enabled = false;
			Vector3 position = transform.position;
			position.x = workPoint.x;
			transform.position = position;
			position = transform.position;
			position.z = workPoint.z;
			transform.position = position;
			if (currentActivity != "FloatingOnBaloons") {
				navMeshAgent.enabled = true;
				activityChange("NavigatingOnFloor");
				tappedOnFloorID = tappedOnFloorID + 1;
				int floorID = tappedOnFloorID;
				walkToPoint(walkPoint);
				while (!walkToDestinationReached && floorID == tappedOnFloorID) {
					yield return null;
				}
				if(walkToDestinationReached)
					checkForNextActivity();
			} else {
				StartCoroutine(floatOnBaloonsTo(walkPoint));
			}
		}
	}
	
	IEnumerator chaseBall() {
		if(currentActivity != "DND" && currentActivity != "Sleeping" && currentActivity != "LayingInBed" && currentActivity != "HangingOnVine" && currentActivity != "SittingOnChair" && currentActivity != "FloatingOnLeaf" && currentActivity != "IceSkating" && currentActivity != "WalkingToFood" && currentActivity != "RotatingToFood" && currentActivity != "Eating" && currentActivity != "FloatingOnBaloons") {
			activityChange("ChasingBall");
			chaseBallID = chaseBallID + 1;
			int ballID = chaseBallID;
			GameObject ball = GameObject.FindWithTag("Ball");
			float waitTimeForball = 0;
			GameObject data = GameObject.FindGameObjectWithTag("GameData");
			float lastTimeKickedBall = Time.time;
			Rigidbody ballBody = ball.GetComponent<Rigidbody>();
			while(chaseBallID == ballID) {
				Vector3 ballPos = ball.transform.position;
				ballPos.y=0;
				runToPoint(ballPos);
				if((headTransform.position-ball.transform.position).sqrMagnitude < 4) {
					caterpillarAnimation.CrossFade("HitTheBall",0.1f);
					yield return new WaitForSeconds(0.1f);
					if (chaseBallID != ballID)
						yield break;
					Vector3 posI = (ball.transform.position - transform.position).normalized;
					posI.y = 0.9f;
					posI.x *= 2f;
					posI.z *= 2f;
					Vector3 objectDir = transform.TransformDirection(Vector3.forward);
					if(Vector3.Angle(objectDir, posI) < 90) {
						posI = objectDir * posI.magnitude;
						posI += Vector3.up*1.25f;
					}
					ballBody.AddForce(posI*300);
					if (Time.time - lastTimeKickedBall > 1) {
						ball.SendMessage("doKickSound");
						data.SendMessage("caterpillarHadFun");
					}
					lastTimeKickedBall = Time.time;
					caterpillarAnimation.CrossFade("Walk");
				}
				waitTimeForball = waitTimeForball + 0.2f;
				if(waitTimeForball > 2) {
					waitTimeForball = 0;
					data.SendMessage("gainWeight",-0.05f);
				}
				yield return new WaitForSeconds(0.2f);
			}
		}
	}

	IEnumerator chaseBubbles() {
		if(currentActivity != "DND" && currentActivity != "Sleeping" && currentActivity != "LayingInBed" && currentActivity != "FloatingOnLeaf" && currentActivity != "IceSkating" && currentActivity != "SittingOnChair") {
			objectOfInterest = null;
			if (currentActivity != "HangingOnVine" && currentActivity != "FloatingOnBaloons") {
				activityChange("ChasingBubbles");
				chaseBubblesID = chaseBubblesID + 1;
				int bubbleID = chaseBubblesID;
				GameObject bubble = pickSomeBubble();
				
				while(chaseBubblesID == bubbleID && bubble != null) {
					StartCoroutine(lookAtObjectOfInterest(bubble.transform));
					if (bubble.transform.position.y < 6) {
						Vector3 workPos = new Vector3(bubble.transform.position.x,0,bubble.transform.position.z);
						if((workPos-transform.position).sqrMagnitude > 1) {
							Vector3 workDiff = (transform.position - workPos).normalized*1; // Ensure minimum sqrMagnitude distance to bubble.
							workPos += workDiff;
						}
						runToPoint(workPos);
						while(!walkToDestinationReached && chaseBubblesID == bubbleID && bubble.transform.position.z > -7) {
							yield return null;
						}
						if (walkToDestinationReached && bubbleID == chaseBubblesID && bubble.transform.position.z > -7) {
							caterpillarAnimation["JumpToSit"].time = 0;
							caterpillarAnimation.CrossFade("JumpToSit",0);
							yield return new WaitForSeconds(0.67f);
							if (chaseBubblesID != bubbleID)
								yield break;
							if (bubble.transform.position.y < 3) {
								bubble.SendMessage("burst");
								GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
							} else {
								yield return new WaitForSeconds(0.5f);
								if (chaseBubblesID != bubbleID)
									yield break;
							}
						}
						bubble = pickSomeBubble();
					} else {
						caterpillarAnimation.CrossFade("Sit");
						yield return new WaitForSeconds(1f);
					}
				}
				if(bubble == null) {
					objectOfInterest = null;
					StartCoroutine(sit());
				}
			}
		}
	}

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

	IEnumerator testCaterpillarHitLadyBug() 
	{      
		ladyBugBumpID = ladyBugBumpID + 1;
		int ladyBugID = ladyBugBumpID;
		activityChange("BeingHitByLadyBug");
		Vector3 screenCenter = new Vector3(Camera.main.transform.position.x, 0, 2.7f);
		Vector3 areaCovered = new Vector3(13.8f,0,10.8f);
		Vector3 pickedPosition = transform.position;
		
		
		float minDistToLadyBugSQR = areaCovered.z*0.4f*(areaCovered.z*0.4f);
		
		GameObject ladyBug = GameObject.FindGameObjectWithTag("LadyBug");
		float angleLadyBug = 0;
		
		int savedIterateVal = 50;
		Vector3 savedPosition = pickedPosition;
		while((((pickedPosition - transform.position).sqrMagnitude < minDistToLadyBugSQR)||(angleLadyBug < 70)) && savedIterateVal>0) {
			pickedPosition = Random.insideUnitSphere; //Pick random position inside unit sphere
			pickedPosition.x = pickedPosition.x*(areaCovered.x*0.5f); //assign the x value to scaled random based on given area
			pickedPosition.y = 0;
			pickedPosition.z = pickedPosition.z*(areaCovered.z*0.5f); //assign the z vlaue to scaled random based on given area
			pickedPosition += screenCenter;
			Vector3 testedPositionDirection = pickedPosition - transform.position;
			Vector3 positionToLadyBugDirection = ladyBug.transform.position - transform.position;
			angleLadyBug = Vector3.Angle(testedPositionDirection, positionToLadyBugDirection); //calculating the angle for the bumped caterpillar to run.
			if(angleLadyBug > 70)
				savedPosition = pickedPosition;
			savedIterateVal = savedIterateVal - 1; //decrease iteration count per loop
		}
		
		Debug.Log("Angle: " + angleLadyBug);
		if (savedIterateVal <= 0) { //if no position is available
			if(transform.position != savedPosition)
				pickedPosition = savedPosition;
			Debug.LogWarning("!!!!!!!!!Emergency HB Used!!!!!!!!!");
		}
		
		caterpillarAnimation.CrossFade("Jump",0);
		yield return new WaitForSeconds(0.5f);
		if (ladyBugID == ladyBugBumpID) {
			StartCoroutine(walkToPoint(pickedPosition, "Run"));
		}
		while (!walkToDestinationReached && ladyBugID == ladyBugBumpID) {
			yield return null;
		}
		
		if(walkToDestinationReached && ladyBugID == ladyBugBumpID) {
			StartCoroutine(sit());
			StartCoroutine(lookAtObjectOfInterest(ladyBug.transform));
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
			float tTpX = Time.deltaTime;
			float wIfY = .35f;
			
			while(tTpX < wIfY && ladyBugID == ladyBugBumpID) {
				angles = transform.eulerAngles;
				angles.y = Tween.QuadOut(tTpX,savedAngleY,difAngleY ,wIfY);
				transform.eulerAngles = angles;
				tTpX += Time.deltaTime;
				yield return null;
			}
			GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
		}
	}

	IEnumerator checkOnLadyBug()
	{
		if (currentActivity == "Sitting" ) {
			activityChange("CheckingOnLadyBug");
			GameObject ladyBug = GameObject.FindGameObjectWithTag("LadyBug");
			Vector3 walkTo = new Vector3();
			walkTo = ladyBug.transform.position+(transform.position-ladyBug.transform.position).normalized*2;
			walkToPoint(walkTo);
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
					float tTpX = Time.deltaTime;
					float wIfY = .35f;
					
					while(tTpX < wIfY && currentActivity == "CheckingOnLadyBug") {
						angles = transform.eulerAngles;
						angles.y = Tween.QuadOut(tTpX,savedAngleY,difAngleY ,wIfY);
						transform.eulerAngles = angles;
						tTpX += Time.deltaTime;
						yield return null;
					}
				}
			}
		}
	}
}
