/*
 * Runs the caterpillar's longer timed behaviours as coroutines: putting it to bed, reacting to a
 * tap by walking to the leaf boat and gliding onto it, and timing how long an activity lasts. All
 * three read the static CaterpillarAI.currentActivity string. The tap and tracking loops check it
 * again after every wait, so an activity change made elsewhere ends them early. The tap handler
 * sets the activity itself ("NavigatingToSkate", "DND", "IceSkating") to mark each stage of the
 * approach. The tracker adds frame time to static per-activity counters and sends one event for
 * every 15 seconds of the same activity.
 */
using UnityEngine;
using System.Collections;

public partial class CaterpillarAI : MonoBehaviour
{
	IEnumerator GoToSleep ()
	{
		// Nothing changes for the first two seconds after the coroutine starts.
		yield return new WaitForSeconds(2.0f);

		// The agent is switched off before the transform is written directly, so the position and
		// rotation set below are not driven by navigation.
		this.navMeshAgent.enabled = false;
		this.caterpillarAnimation.Play("Sleep");
		this.isSnappedToPoint = true;
		// The sleep point is found by object name; if it is missing, reading .transform throws.
		var sleepPoint = GameObject.Find("CaterpillarSleepPoint").transform;
		GameObject bedLeaf = GameObject.Find("TreeTrunkBed-Leaf");
		this.transform.position = sleepPoint.position;
		this.transform.eulerAngles = sleepPoint.eulerAngles;
		this.caterpillarCollider.enabled = true;
		isSnappedToPoint = true;
		this.isInBed = true;
		this.headTransform.localEulerAngles = Vector3.zero;
		Camera.main.SendMessage("playSleepMusic", 3.0f);
		TreeTrunkBed bed = (TreeTrunkBed)GameObject.FindGameObjectWithTag("Bed").GetComponent(typeof(TreeTrunkBed));
		
		bed.enableCollider(false);
		
		bedLeaf.SendMessage("startFromSleeping");
		this.leafPutOnSleepingCaterpillar();
		
		// After one more second, particles are spawned only if the caterpillar is still laying in
		// bed or sleeping, so waking during this wait leaves no particles; they appear 0.85 units
		// above the head.
		yield return new WaitForSeconds(1.0f);
		if (CaterpillarAI.currentActivity == "LayingInBed" || CaterpillarAI.currentActivity == "Sleeping")
			this.sleepParticles = Object.Instantiate(this.sleepParticlesPrefab, this.headTransform.position + new Vector3(0, 0.85f, 0), Quaternion.identity);
	}

	IEnumerator tapOnCaterpillar (Vector3 tapWorldPos)
	{
		// In each of these activities a tap is ignored and the coroutine ends at once.
		if (CaterpillarAI.currentActivity == "Sleeping")
					yield break;
			
			if (CaterpillarAI.currentActivity == "Eating")
					yield break;
			
			if (CaterpillarAI.currentActivity == "DND")
					yield break;
					
			if (CaterpillarAI.currentActivity == "WalkingToFood")
					yield break;
			
			if (CaterpillarAI.currentActivity == "RotatingToFood")
					yield break;
			
			if (CaterpillarAI.currentActivity == "Eating")
					yield break;
			
			if (CaterpillarAI.currentActivity == "HangingOnVine")
					yield break;
			
			if (CaterpillarAI.currentActivity == "SittingOnChair")
					yield break;
			
			if (CaterpillarAI.currentActivity == "FloatingOnBaloons")
					yield break;
			
			// While skating, a tap is handed to tappedOnFloor and nothing else happens.
			if (CaterpillarAI.currentActivity == "IceSkating")
			{
				
					StartCoroutine(this.tappedOnFloor(tapWorldPos,true, false));
				
				yield break;
			}

			// The boat object is looked up by the "LeafBoat" tag on first use and kept afterwards.
			if (this.skateAgent == null)
					this.skateAgent = GameObject.FindGameObjectWithTag("LeafBoat");
						
			SkateAgent agent = (SkateAgent)this.skateAgent.GetComponent(typeof(SkateAgent));
			// The activity is set before navigation starts, because the wait loop below keeps
			// going only while it is unchanged.
			this.activityChange("NavigatingToSkate");
			
			agent.resetPosition();
			Vector3 targetPosition = this.skateAgent.transform.position;
			
			// camera follows target
			Camera.main.SendMessage("setCameraFollowUltimateTarget", targetPosition);
			
			// start navigation
			this.runToPoint (targetPosition);
			
			// setup camera
			Camera.main.SendMessage("followCaterpillar");
				
			// Polls every 0.2 s until the walk reports arrival; any activity change made elsewhere
			// ends the wait and abandons the approach.
			while(this.walkToDestinationReached == false && CaterpillarAI.currentActivity == "NavigatingToSkate") {

				yield return new WaitForSeconds(0.2f);
			}

			if (CaterpillarAI.currentActivity == "NavigatingToSkate")
			{
				// camera normal setup
				Camera.main.SendMessage("stopFollowingCaterpillar");

				var startPos = this.transform.position;
				var direction = targetPosition-startPos;
				this.navMeshAgent.enabled = false;
				// The glide clock starts at one frame's delta rather than zero, so the first frame
				// already moves.
				var time = Time.deltaTime;
				// The glide takes 0.25 s per unit of distance, for example 2 units give 0.5 s.
				var duration = direction.magnitude*0.25f;
				
				float startYAngle = this.transform.eulerAngles.y;
				
				
				// "DND" makes further taps return early, and the glide runs only while this value
				// holds.
				this.activityChange("DND");
				gameObject.SendMessage("changeShadowPos", -0.3f);

				// LookAt gives the facing, then x and z are zeroed so the caterpillar turns only
				// around the vertical axis.
				this.transform.LookAt(this.skateAgent.transform);
				
				Vector3 angles = this.transform.eulerAngles;
				angles.x = 0;
				this.transform.eulerAngles = angles;
				angles = this.transform.eulerAngles;
				angles.z = 0;
				this.transform.eulerAngles = angles;

				
				float targetYAngle = this.transform.eulerAngles.y;
				
				while (time < duration && CaterpillarAI.currentActivity == "DND")
				{
						// The position moves linearly toward the boat while the yaw eases out.
						// DeltaAngle picks the short way round, so 350° to 10° turns +20° rather
						// than -340°.
						this.transform.position = Tween.Linear(time, startPos, direction, duration);
						float yAngle = Tween.QuadOut(time,startYAngle,Mathf.DeltaAngle(startYAngle, targetYAngle), duration);
						
						angles = this.transform.eulerAngles;
						angles.y = yAngle;
						this.transform.eulerAngles = angles;
						time += Time.deltaTime;
						yield return null;
				}
					
				// If something changed the activity mid-glide, skating is not started.
				if (CaterpillarAI.currentActivity != "DND")
					yield break;

				this.activityChange("IceSkating");
				
				// start Boat magic
				agent.caterpillarStartedSkating(true);
				
				// notify game data that caterpillar had fun - for tracking
				GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
				
				Camera.main.SendMessage("playWaterMusic", 3.0f);
			}	
			
			yield break;
	}

	IEnumerator trackActivityChanges (string activityName)
	{
		// Runs once per frame for as long as the activity passed in is still the current one.
		while (activityName == CaterpillarAI.currentActivity)
		{

			// The three food activities share eatingTime and all report "Eating", so time walking,
			// rotating and eating adds up to one count.
			switch(activityName)
			{
					case "WalkingToFood":
						CaterpillarAI.eatingTime += Time.deltaTime;
							
						// Once the count passes 15 s, one event is sent and the counter is reset
						// to zero, dropping any time beyond 15 s.
						if (CaterpillarAI.eatingTime > 15.0f)
						{
							// caterpillar walks to food - event for send data
							this.sendEventTick("Eating");
							CaterpillarAI.eatingTime = 0;
						}
							
						break;

					case "RotatingToFood":
						CaterpillarAI.eatingTime += Time.deltaTime;
						
						if (CaterpillarAI.eatingTime > 15.0f)
						{
							// caterpillar rotates to food - event for send data
							this.sendEventTick("Eating");
							CaterpillarAI.eatingTime = 0;
						}
						
						break;
							
					case "Eating":
						CaterpillarAI.eatingTime += Time.deltaTime;
							
						if (CaterpillarAI.eatingTime > 15.0f)
						{
							// caterpillar eats - event for send data
							this.sendEventTick("Eating");
							CaterpillarAI.eatingTime = 0;
						}
											
						break;
					
					case "ChasingBall":
						CaterpillarAI.chasingBallTime += Time.deltaTime;
							
						if (CaterpillarAI.chasingBallTime > 15.0f)
						{
							// caterpillar chases ball - event for send data
							this.sendEventTick(activityName);
							CaterpillarAI.chasingBallTime = 0;
						}
						
						break;
							
					case "ChasingBubbles":
						CaterpillarAI.chasingBubblesTime += Time.deltaTime;
						
						if (CaterpillarAI.chasingBubblesTime > 15.0f)
						{
							// caterpillar chases bubbles - event for send data
							this.sendEventTick(activityName);
							CaterpillarAI.chasingBubblesTime = 0;
						}
						
						break;
						
					case "HangingOnVine":
						CaterpillarAI.hangingOnVineTime += Time.deltaTime;
						
						if (CaterpillarAI.hangingOnVineTime > 15.0f)
						{
							// caterpillar swings on vine - event for send data
							this.sendEventTick(activityName);
							CaterpillarAI.hangingOnVineTime = 0;
						}
						
						break;
							
					// Time on the leaf is counted in floatingOnBoatTime and reported under the
					// name "FloatingOnBoat".
					case "FloatingOnLeaf":
							CaterpillarAI.floatingOnBoatTime += Time.deltaTime;
							
						if (CaterpillarAI.floatingOnBoatTime > 15.0f)
						{
							// caterpillar floats on boat - event for send data
							this.sendEventTick("FloatingOnBoat");
							CaterpillarAI.floatingOnBoatTime = 0;
						}
						
						break;

					// Any activity not listed ends tracking at once.
					default:
						yield break;
						
			}
			
			yield return null;
		}
	}

}
