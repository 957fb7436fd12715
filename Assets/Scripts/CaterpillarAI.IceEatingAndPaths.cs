using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

#pragma warning disable 109


public partial class CaterpillarAI : MonoBehaviour {
	
	/// <summary>
	/// Handles a tap on the ice. The caterpillar runs to the skate object, hops onto it with a
	/// tween, and then enters IceSkating. A tap during any of the listed busy activities is
	/// ignored. A tap while already skating is passed to tappedOnFloor. The currentActivity string
	/// acts as a cancel signal: each wait loop exits and the method stops once something else
	/// changes it.
	/// </summary>
	public virtual IEnumerator tappedOnIce ( Vector3 tapWorldPos   ){
		if ( currentActivity == "Sleeping"  )
		{
			yield break;
		}
		if ( currentActivity == "Eating"  )
		{
			yield break;
		}
		if ( currentActivity == "DND"  )
		{
			yield break;
		}
		if ( currentActivity == "WalkingToFood"  )
		{
			yield break;
		}
		if ( currentActivity == "RotatingToFood"  )
		{
			yield break;
		}
		if ( currentActivity == "Eating"  )
		{
			yield break;
		}
		if ( currentActivity == "HangingOnVine"  )
		{
			yield break;
		}
		if ( currentActivity == "SittingOnChair"  )
		{
			yield break;
		}
		if ( currentActivity == "FloatingOnBaloons"  )
		{
			yield break;
		}
		if ( currentActivity == "IceSkating"  )
		{
			StartCoroutine(tappedOnFloor(tapWorldPos,true,false));
			yield break;
		}
		// Finds the skate object by the "LeafBoat" tag on first use and keeps it in the skateAgent
		// field for later taps.
		if ( skateAgent == null )
		{
			skateAgent = GameObject.FindGameObjectWithTag("LeafBoat");
		}
		SkateAgent skateAgentScript = ( SkateAgent )skateAgent.GetComponent(typeof( SkateAgent ));
		// This is set before walking so the wait loop below can tell whether another handler has
		// taken over in the meantime.
		activityChange("NavigatingToSkate");
		skateAgentScript.resetPosition();
		// The position is read after resetPosition, so the target is wherever that call leaves the
		// skate object.
		Vector3 targetPosition = skateAgent.transform.position;
		Camera.main.SendMessage("setCameraFollowUltimateTarget",targetPosition);
		runToPoint(targetPosition);
		Camera.main.SendMessage("followCaterpillar");
		// Waits frame by frame for walkToDestinationReached, which moveToPoint sets only when the
		// newest walk finishes its path.
		while ((!walkToDestinationReached && currentActivity == "NavigatingToSkate"))
		{
			yield return null;
		}
		if ( currentActivity != "NavigatingToSkate"  )
		{
			yield break;
		}
		Camera.main.SendMessage("stopFollowingCaterpillar");
		Vector3 startValue = transform.position;
		Vector3 changeInValue = targetPosition - startValue;
		// With the agent disabled, the tween below can move the transform freely. moveToPoint also
		// refuses to path while the agent is disabled.
		navMeshAgent.enabled = false;
		float time = Time.deltaTime;
		// The hop takes 0.25 seconds per unit of distance; for example, 4 units gives 1 second.
		float duration = changeInValue.magnitude * 0.25f;
		float startYAngle = transform.eulerAngles.y;
		// While in DND, further ice taps return at once. The hop loop stops if any other code
		// replaces DND.
		activityChange("DND");
		gameObject.SendMessage("changeShadowPos",-0.3f);
		// LookAt is used only for its yaw toward the skate. The next two lines zero the pitch and
		// roll it may add.
		transform.LookAt(skateAgent.transform);
		transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,transform.eulerAngles.z);
		transform.eulerAngles = new Vector3(transform.eulerAngles.x,transform.eulerAngles.y,0);
		float targetYAngle = transform.eulerAngles.y;
		while ((time < duration && currentActivity == "DND")){
			transform.position = Tween.Linear(time, startValue, changeInValue, duration);
			// Yaw eases out across Mathf.DeltaAngle, so it turns the short way: a start of 350 and
			// a target of 10 gives a change of +20, not -340.
			transform.eulerAngles = new Vector3(transform.eulerAngles.x,Tween.QuadOut(time, startYAngle, Mathf.DeltaAngle(startYAngle, targetYAngle), duration),transform.eulerAngles.z);
			time += Time.deltaTime;
			yield return null;
		}
		if ( currentActivity != "DND"  )
		{
			yield break;
		}
		// Reached only if the hop completed while the activity was still DND.
		activityChange("IceSkating");
		skateAgentScript.caterpillarStartedSkating(true);
		GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
		Camera.main.SendMessage("playWaterMusic",3f);
	}
	 
	/// <summary>
	/// Runs once per frame for as long as the given activity stays current. Each frame adds to a
	/// per-activity counter, and an analytics tick is sent whenever the counter passes 15 seconds,
	/// after which it resets. The three food phases share eatingTime and report "Eating".
	/// FloatingOnLeaf reports "FloatingOnBoat". Any other name ends the coroutine at once.
	/// </summary>
	public virtual IEnumerator measureActivityTime ( string activityName   ){
		while ((activityName == currentActivity)){
			switch (activityName)
			{
				case "WalkingToFood":
					eatingTime += Time.deltaTime;
					// The counters are fields, so time carries over between separate runs of the
					// same activity; 10 seconds now and 6 seconds later together trigger one tick.
					if ( eatingTime > 15 )
					{
						sendEventTick("Eating");
						eatingTime = 0;
					}
					break;
				case "RotatingToFood":
					eatingTime += Time.deltaTime;
					if ( eatingTime > 15 )
					{
						sendEventTick("Eating");
						eatingTime = 0;
					}
					break;
				case "Eating":
					eatingTime += Time.deltaTime;
					if ( eatingTime > 15 )
					{
						sendEventTick("Eating");
						eatingTime = 0;
					}
					break;
				case "ChasingBall":
					chasingBallTime += Time.deltaTime;
					if ( chasingBallTime > 15 )
					{
						sendEventTick(activityName);
						chasingBallTime = 0;
					}
					break;
				case "ChasingBubbles":
					chasingBubblesTime += Time.deltaTime;
					if ( chasingBubblesTime > 15 )
					{
						sendEventTick(activityName);
						chasingBubblesTime = 0;
					}
					break;
				case "HangingOnVine":
					hangingOnVineTime += Time.deltaTime;
					if ( hangingOnVineTime > 15 )
					{
						sendEventTick(activityName);
						hangingOnVineTime = 0;
					}
					break;
				case "FloatingOnLeaf":
					floatingOnBoatTime += Time.deltaTime;
					if ( floatingOnBoatTime > 15 )
					{
						sendEventTick("FloatingOnBoat");
						floatingOnBoatTime = 0;
					}
					break;
				default:
					yield break;
			}
			yield return null;
		}
	}
	 
	public virtual void sendEventTick ( string activityName   ){
		AnalyticsEvent @event = new AnalyticsEvent("TimeTracking");
		@event.Add("ActivityName",activityName);
		AnalyticsSender.Instance.SendEvent(@event);
	}
	
	/// <summary>
	/// Walks to whichever end of the leaf is nearer, turns to face along it, and then slides
	/// forward over 3 seconds while eating. eatID works as a cancel token: each phase saves it in
	/// internalID and stops as soon as they differ. With null food, only the activity change to
	/// WalkingToFood happens.
	/// </summary>
	public virtual IEnumerator<WaitForSeconds> eatFood ( GameObject nearestFood   ){
		activityChange("WalkingToFood");
		int internalID = eatID;
		if ( nearestFood != null )
		{
			// These are distances along the leaf's local z axis. One end is at z = -2.305 and the
			// other at -2.305 + 4.455 = 2.15.
			float offset = 2.305f;
			float forwardMove = 4.455f;
			Vector3 target = new Vector3();
			Vector3 targetFront = new Vector3();
			Vector3 groundForward = nearestFood.transform.forward;
			Vector3 relativePosFromCaterpillar = nearestFood.transform.position - transform.position;
			float groundLeafTargetAngle = Vector3.Angle(relativePosFromCaterpillar,groundForward);
			// An angle under 90 means the leaf lies ahead along its own forward, so the
			// caterpillar is on its -z side. It starts at the -offset end and eats toward +z;
			// otherwise the two ends swap.
			if ( groundLeafTargetAngle < 90 )
			{
				target = nearestFood.transform.TransformPoint(0,0,-offset);
				targetFront = nearestFood.transform.TransformPoint(0,0,-offset + forwardMove);
			}
			else
			{
				target = nearestFood.transform.TransformPoint(0,0,-offset + forwardMove);
				targetFront = nearestFood.transform.TransformPoint(0,0,-offset);
			}
			Vector3 groundLeafTargetVector = targetFront - target;
			// The camera check is flattened onto the ground. It is true when the direction from
			// camera to leaf lies within 90 degrees of the eating direction, and it picks when the
			// hole appears.
			Vector3 relPos = nearestFood.transform.position - Camera.main.transform.position;
			relPos.y = 0;
			float angle = Vector3.Angle(relPos,groundLeafTargetVector);
			bool cameraIsInFrontOfLeaf = angle < 90;
			walkToPoint(target);
			// Polls the walk every 0.1 seconds rather than every frame.
			while ((!walkToDestinationReached && eatID == internalID))
			{
				yield return new WaitForSeconds(0.1f);
			}
			if ( eatID != internalID )
			{
				yield break;
			}
			float angleFrom = transform.eulerAngles.y;
			// LookAt here only measures the target yaw. The tween below writes yaw starting from
			// angleFrom and turns from there.
			transform.LookAt(targetFront);
			float angleTo = transform.eulerAngles.y;
			float changeInAngle = Mathf.DeltaAngle(angleFrom,angleTo);
			float time = Time.deltaTime;
			// The turn takes 0.005 seconds per degree, so 90 degrees takes 0.45 seconds. With no
			// change, the duration is zero and the loop is skipped.
			float duration = Mathf.Abs(changeInAngle) * 0.005f;
			caterpillarAnimation["Walk"].speed = ( runSpeed + walkSpeed ) * 0.5f;
			activityChange("RotatingToFood");
			// internalID is captured again after each activityChange, so each phase's guard
			// compares against eatID as it stands in that phase.
			internalID = eatID;
			while ((time < duration && eatID == internalID))
			{
				float currentYAngle = Tween.Linear(time, angleFrom, changeInAngle, duration);
				transform.eulerAngles = new Vector3(transform.eulerAngles.x,currentYAngle,transform.eulerAngles.z);
				time += Time.deltaTime;
				yield return null;
			}
			if ( eatID != internalID )
			{
				yield break;
			}
			if ( eatID == internalID )
			{
				// Snaps to the exact final yaw, because the tween loop ends before reaching its
				// end value.
				transform.eulerAngles = new Vector3(transform.eulerAngles.x,angleTo,transform.eulerAngles.z);
				caterpillarAnimation.CrossFade("Eat");
				transform.gameObject.SendMessage("swallowPeriodically");
				transform.gameObject.SendMessage("squeeze",nearestFood.transform.position);
				transform.gameObject.SendMessage("curlEarsBack");
			}
			time = Time.deltaTime;
			duration = 3f;
			Vector3 distanceToMove = targetFront - target;
			activityChange("Eating");
			internalID = eatID;
			// The obstacle may sit on the food itself or on a child named "NavMeshObstacle". It is
			// disabled so it stops blocking the caterpillar as it moves into the leaf.
			NavMeshObstacle navMeshObs = ( NavMeshObstacle )nearestFood.GetComponent(typeof( NavMeshObstacle ));
			if ( navMeshObs == null )
			{
				navMeshObs = ( NavMeshObstacle )nearestFood.transform.Find("NavMeshObstacle").gameObject.GetComponent(typeof( NavMeshObstacle ));
			}
			navMeshObs.enabled = false;
			nearestFood.SendMessage("startWiggle");
			// Integer Random.Range excludes its maximum, so the index covers every clip.
			GetComponent<AudioSource>().PlayOneShot(munchingSounds[UnityEngine.Random.Range(0, munchingSounds.Length)]);
			headTransform.localEulerAngles = Vector3.zero;
			// The hole appears at 0.3 seconds when cameraIsInFrontOfLeaf is true, otherwise at 1.5
			// seconds.
			float startDigging = !cameraIsInFrontOfLeaf ? 1.5f : 0.3f;
			bool createdHole = false;
			bool stoppedWiggling = false;
			bool squeezedHeadBack = false;
			// Over the 3-second slide, the hole appears at startDigging, the ears reset at 1.9
			// seconds, and at 2.5 seconds the wiggle and swallowing stop and foodEaten is
			// reported. Each flag makes its step fire at most once.
			while ((time < duration && eatID == internalID))
			{
				transform.position = Tween.Linear(time, target, distanceToMove, duration);
				if ( !createdHole && (time > startDigging) )
				{
					nearestFood.SendMessage("createHole");
					createdHole = true;
				}
				if ( !squeezedHeadBack && (time > 1.9f) )
				{
					gameObject.SendMessage("resetEars");
					squeezedHeadBack = true;
				}
				if ( !stoppedWiggling && (time > duration - 0.5f) )
				{
					nearestFood.SendMessage("stopWiggle");
					gameObject.SendMessage("stopSwallowingPeriodically");
					gameObject.SendMessage("stopSqueeze");
					stoppedWiggling = true;
					GameObject.FindGameObjectWithTag("GameData").SendMessage("foodEaten",nearestFood.transform.position);
				}
				time += Time.deltaTime;
				yield return null;
			}
			// Runs whether the eating finished or was interrupted.
			gameObject.SendMessage("resetEars");
			if ( eatID == internalID )
			{
				// Only an uninterrupted meal removes the food's tag and fades it out, then sets
				// the activity directly to Nothing before choosing the next one.
				nearestFood.tag = "Untagged";
				nearestFood.SendMessage("fadeOut");
				currentActivity = "Nothing";
				checkForNextActivity();
			}
			nearestFood.SendMessage("stopWiggle");
			gameObject.SendMessage("stopSwallowingPeriodically");
		}
	}
	
	/// <summary>
	/// Moves along a navmesh path corner by corner. It is sent elsewhere instead when the
	/// caterpillar is in bed, skating, or on the leaf. Each call increments walkToPointID, so any
	/// older running call sees the mismatch and stops moving.
	/// </summary>
	public virtual IEnumerator<object> moveToPoint ( Vector3 target, string walkOrRun   ){
		if ( isInBed )
		{
			StartCoroutine(climbOffBedThentapOnFloor(target));
			yield break;
		}
		if ( currentActivity == "IceSkating"  )
		{
			SkateAgent skateAgentScript = ( SkateAgent )FindObjectOfType(typeof( SkateAgent ));
			StartCoroutine(skateAgentScript.skateToPoint(target));
			yield break;
		}
		if ( currentActivity == "FloatingOnLeaf"  )
		{
			leafBoat.SendMessage("floatToPoint",target);
			yield break;
		}
		caterpillarAnimation.CrossFade("Walk");
		walkToDestinationReached = false;
		// The destination height is raised to at least 0.5 before pathing.
		if ( target.y < 0.5f )
		{
			target.y = 0.5f;
		}
		walkToPointID++;
		int internalID = walkToPointID;
		int i = 0;
		NavMeshPath path = new NavMeshPath();
		// If the agent is disabled, no path is made and walkToDestinationReached stays false.
		if ( navMeshAgent.enabled )
		{
			navMeshAgent.CalculatePath(target,path);
		}
		else
		{
			yield break;
		}
		print("Path Status: " + path.status + ", Corners: " + path.corners.Length);
		Vector3 initialPos = new Vector3();
		Vector3 moveVector = new Vector3();
		float time = Time.deltaTime;
		float duration = 0;
		float currentPathLength = 0;
		Vector3[] corners = null;
		List<Vector3> tempCorners = new List<Vector3>(path.corners);
		corners = tempCorners.ToArray();
		// Adds up the segment lengths between corners to get the whole path length.
		if ( corners.Length > 1 )
		{
			i = 1;
			while ((i < corners.Length))
			{
				currentPathLength += (corners[i] - corners[i - 1]).magnitude;
				i++;
			}
		}
		// On a long path, a point is inserted endWalkZone short of the goal so the last stretch is
		// walked. For example, with endWalkZone 2 and a final segment from (0,0,0) to (10,0,0),
		// (8,0,0) is inserted before the last corner.
		if ( currentPathLength > minRunDistance )
		{
			if ( (corners[corners.Length - 1] - corners[corners.Length - 2]).sqrMagnitude > endWalkZone * endWalkZone )
			{
				Vector3 endNormal = (corners[corners.Length - 1] - corners[corners.Length - 2]).normalized;
				Vector3 endVector = endNormal * endWalkZone;
				Vector3 newPoint = corners[corners.Length - 1] - endVector;
				tempCorners.Insert(corners.Length - 1,newPoint);
				corners = tempCorners.ToArray();
			}
		}
		i = 0;
		while ((i < corners.Length && internalID == walkToPointID))
		{
			// "Run" runs every segment. Otherwise, a long path runs every segment except the last,
			// which is walked, and a short path is walked throughout.
			float speed = 0;
			if ( walkOrRun == "Run" )
			{
				speed = runSpeed;
			}
			else if ( currentPathLength > minRunDistance && i < corners.Length - 1 )
			{
				speed = runSpeed;
			}
			else
			{
				speed = walkSpeed;
			}
			caterpillarAnimation["Walk"].speed = speed;
			initialPos = transform.position;
			moveVector = corners[i] - initialPos;
			time = Time.deltaTime;
			// Each segment's duration is its length divided by its speed; a 6-unit segment at
			// speed 3 takes 2 seconds.
			duration = moveVector.magnitude / speed;
			// LookAt only measures the target local yaw. The angles are restored so that
			// smoothTurn can rotate toward it over time.
			Vector3 fromValue = transform.localEulerAngles;
			float toValue = 0;
			transform.LookAt(corners[i]);
			toValue = transform.localEulerAngles.y;
			transform.localEulerAngles = fromValue;
			StartCoroutine(smoothTurn(toValue,speed));
			while ((time < duration && internalID == walkToPointID))
			{
				transform.position = Tween.Linear(time, initialPos, moveVector, duration);
				smoothLookAt(target + moveVector.normalized);
				time += Time.deltaTime;
				yield return null;
			}
			i++;
		}
		// Only the newest call sets the flag that tappedOnIce and eatFood wait on.
		if ( internalID == walkToPointID )
		{
			walkToDestinationReached = true;
		}
		yield break;
	}
}
