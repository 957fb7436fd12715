/*
 * Handles how the caterpillar reacts to the player's toys and to being moved: handlers for a ball,
 * bubble maker, ladybug, robot and vine being picked up, put back or dropped, plus coroutines that
 * chase, kick, burst, dodge and swing. The string currentActivity gates every reaction, and each
 * handler refuses to act during its own list of busy activities. Long-running behaviours use
 * integer counters such as chaseBallID as cancellation tokens. Each run increments its counter,
 * keeps a local copy, and loops only while the two still match, so any later increment from
 * elsewhere stops it. objectOfInterest drives head tracking, and walkToDestinationReached is
 * polled to wait for navigation.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public partial class CaterpillarAI : MonoBehaviour
{
	/// <summary>
	/// Only acts in idle-type activities and when isOnScreen is false. It moves the caterpillar to
	/// just outside the screen edge on its own side, faces it inward, and has it crawl back into
	/// view. Example: with the right edge at world x = 10, it jumps to x = 11.1, turns to yaw -90,
	/// and heads for x = 6.5.
	/// </summary>
	public virtual IEnumerator cameraDragged()
	{
		if ((((((currentActivity == "Nothing" || currentActivity == "Sitting") || currentActivity == "NavigatingOnFloor") || currentActivity == "Dancing") || currentActivity == "FloatingOnBaloons")))
		{
			if (!isOnScreen)
			{
				Vector3 screenEdgeInWorldPoint = default(Vector3);
				Vector3 teleportPoint = default(Vector3);
				Vector3 crawlToPoint = default(Vector3);
				if (transform.position.x > Camera.main.transform.position.x)
				{
					// The depth passed is the camera's distance from z = 0, so when the camera
					// faces along the z axis the returned x is the screen edge on that plane.
					screenEdgeInWorldPoint = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height * 0.5f, Mathf.Abs(Camera.main.transform.position.z)));
					teleportPoint = new Vector3(screenEdgeInWorldPoint.x + 1.1f, 0f, 0f);
					crawlToPoint = new Vector3(screenEdgeInWorldPoint.x - 3.5f, 0f, 0f);
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, -90f, transform.eulerAngles.z);
				}
				else
				{
					screenEdgeInWorldPoint = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height * 0.5f, Mathf.Abs(Camera.main.transform.position.z)));
					teleportPoint = new Vector3(screenEdgeInWorldPoint.x - 1.1f, 0f, 0f);
					crawlToPoint = new Vector3(screenEdgeInWorldPoint.x + 3.5f, 0f, 0f);
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, 90f, transform.eulerAngles.z);
				}
				// If the spot just off screen is over water, the routine gives up and the
				// caterpillar stays where it was.
				if (isPosOverObjectWithTag(teleportPoint, "Water"))
				{
					yield break;
				}
				print("crawlToPoint: " + crawlToPoint);
				// The agent is switched off so that the direct position writes below are not
				// fought by navigation.
				navMeshAgent.enabled = false;
				// Only x and z are replaced and height is kept; teleportPoint.z is 0, so z ends at
				// 0.
				transform.position = new Vector3(teleportPoint.x, transform.position.y, transform.position.z);
				transform.position = new Vector3(transform.position.x, transform.position.y, teleportPoint.z);
				if (currentActivity != "FloatingOnBaloons")
				{
					navMeshAgent.enabled = true;
					activityChange("NavigatingOnFloor");
					// Bumping tappedOnFloorID cancels any earlier floor walk waiting on the old
					// value, and a later tap ends this wait the same way.
					tappedOnFloorID++;
					int internalID = tappedOnFloorID;
					walkToPoint(crawlToPoint);
					while ((!walkToDestinationReached && internalID == tappedOnFloorID))
					{
						yield return null;
					}
					// Picks a next activity only on arrival, not when another tap cancelled this
					// walk.
					if (walkToDestinationReached)
					{
						checkForNextActivity();
					}
				}
				else
				{
					// While floating, the agent stays disabled and the balloon routine carries the
					// caterpillar inward instead.
					StartCoroutine(floatOnBaloonsTo(crawlToPoint));
				}
			}
		}
	}

	/// <summary>
	/// Unless a busy activity blocks it, this steers the agent toward the ball's ground point every
	/// 0.2 s and kicks when close. It runs until chaseBallID changes, which ballOffScreen,
	/// ballPickedUp, ballPutToBox or a new chaseBall call can cause.
	/// </summary>
	public virtual IEnumerator chaseBall()
	{
		if (currentActivity == "DND")
		{
			yield break;
		}
		if (currentActivity == "Sleeping")
		{
			yield break;
		}
		if (currentActivity == "LayingInBed")
		{
			yield break;
		}
		if (currentActivity == "HangingOnVine")
		{
			yield break;
		}
		if (currentActivity == "SittingOnChair")
		{
			yield break;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			yield break;
		}
		if (currentActivity == "IceSkating")
		{
			yield break;
		}
		if (currentActivity == "WalkingToFood")
		{
			yield break;
		}
		if (currentActivity == "RotatingToFood")
		{
			yield break;
		}
		if (currentActivity == "Eating")
		{
			yield break;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			yield break;
		}
		activityChange("ChasingBall");
		chaseBallID++;
		int internalID = chaseBallID;
		GameObject ball = GameObject.FindWithTag("Ball");
		float time = 0;
		GameObject gameData = GameObject.FindGameObjectWithTag("GameData");
		float lastKickTime = Time.time;
		// The ball found by tag must carry a Rigidbody, since kicks are applied as forces.
		Rigidbody ballRigidbody = ball.GetComponent<Rigidbody>();
		while (chaseBallID == internalID)
		{
			Vector3 ballCoordinates = ball.transform.position;
			ballCoordinates.y = 0;
			navMeshAgent.enabled = true;
			navMeshAgent.speed = runSpeed;
			navMeshAgent.destination = ballCoordinates;
			// A squared distance under 4 means the head is within 2 units of the ball.
			if ((headTransform.position - ball.transform.position).sqrMagnitude < 4f)
			{
				caterpillarAnimation.CrossFade("HitTheBall", 0.1f);
				// The short wait lets the hit animation start before the force lands, and the ID
				// is rechecked because the chase may have been cancelled meanwhile.
				yield return new WaitForSeconds(0.1f);
				if (chaseBallID != internalID)
				{
					yield break;
				}
				// Example: a ball one unit straight ahead gives (0,0,1), which becomes (0,0.9,2)
				// with magnitude about 2.19.
				Vector3 hitVector = (ball.transform.position - transform.position).normalized;
				hitVector.y = 1f;
				hitVector.y = 0.9f;
				hitVector.x = hitVector.x * 2f;
				hitVector.z = hitVector.z * 2f;
				Vector3 catDir = transform.TransformDirection(Vector3.forward);
				// When the ball lies in the front half, the kick follows the caterpillar's facing
				// at the same strength plus 1.25 extra lift. The example becomes (0,1.25,2.19), so
				// a force of about (0,375,658).
				if (Vector3.Angle(catDir, hitVector) < 90f)
				{
					hitVector = catDir * hitVector.magnitude;
					hitVector += Vector3.up * 1.25f;
				}
				ballRigidbody.AddForce(hitVector * 300f);
				// The sound and fun report need more than 1 s since the previous kick.
				// lastKickTime is also reset on every kick, so rapid repeated kicks stay silent,
				// as does a kick within 1 s of the chase starting.
				if (Time.time - lastKickTime > 1f)
				{
					ball.SendMessage("doKickSound");
					gameData.SendMessage("caterpillarHadFun");
				}
				lastKickTime = Time.time;
				caterpillarAnimation.CrossFade("Walk");
			}
			// time counts loop steps at their nominal 0.2 s each, ignoring the extra 0.1 s kick
			// wait. Roughly every 2 s of chasing, weight goes down by 0.05.
			time += 0.2f;
			if (time > 2f)
			{
				time = 0;
				gameData.SendMessage("gainWeight", -0.05f);
			}
			yield return new WaitForSeconds(0.2f);
		}
		// Reached only after cancellation; the agent is left off for whatever takes over.
		navMeshAgent.enabled = false;
	}

	public virtual void ballOffScreen()
	{
		// Cancels the chase, sits, and then tries to bring the caterpillar back into view.
		// cameraDragged moves it only if its own activity and on-screen checks pass at that
		// moment.
		if (currentActivity == "ChasingBall")
		{
			chaseBallID++;
			StartCoroutine(sit());
			StartCoroutine(cameraDragged());
		}
	}

	/// <summary>
	/// Turns the head toward the bubble maker. HangingOnVine is not blocked here, but
	/// lookAtObjectOfInterest itself exits for it.
	/// </summary>
	public virtual void bubbleMakerPickedUp()
	{
		if (currentActivity == "DND")
		{
			return;
		}
		if (currentActivity == "Sleeping")
		{
			return;
		}
		if (currentActivity == "LayingInBed")
		{
			return;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			return;
		}
		if (currentActivity == "IceSkating")
		{
			return;
		}
		if (currentActivity == "WalkingToFood")
		{
			return;
		}
		if (currentActivity == "RotatingToFood")
		{
			return;
		}
		if (currentActivity == "Eating")
		{
			return;
		}
		if (currentActivity == "SittingOnChair")
		{
			return;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			return;
		}
		StartCoroutine(lookAtObjectOfInterest(GameObject.FindGameObjectWithTag("BubbleMaker").transform));
	}

	public virtual void bubbleMakerPutToBox()
	{
		if (currentActivity == "DND")
		{
			return;
		}
		if (currentActivity == "Sleeping")
		{
			return;
		}
		if (currentActivity == "LayingInBed")
		{
			return;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			return;
		}
		if (currentActivity == "IceSkating")
		{
			return;
		}
		if (currentActivity == "WalkingToFood")
		{
			return;
		}
		if (currentActivity == "RotatingToFood")
		{
			return;
		}
		if (currentActivity == "Eating")
		{
			return;
		}
		if (currentActivity == "SittingOnChair")
		{
			return;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			return;
		}
		// Clearing objectOfInterest ends any running lookAtObjectOfInterest loop. This happens
		// even on the vine, where no chase follows.
		objectOfInterest = null;
		if (currentActivity == "HangingOnVine")
		{
			return;
		}
		StartCoroutine(chaseBubbles());
	}

	public virtual void poolBubbles(GameObject[] reducedBubbles)
	{
		// The field ends up referencing the caller's array, which pickSomeBubble scans.
		bubbles = new GameObject[reducedBubbles.Length];
		bubbles = reducedBubbles;
	}

	public virtual void bubbleMakerOnTheFloor()
	{
		if (currentActivity == "DND")
		{
			return;
		}
		if (currentActivity == "Sleeping")
		{
			return;
		}
		if (currentActivity == "LayingInBed")
		{
			return;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			return;
		}
		if (currentActivity == "IceSkating")
		{
			return;
		}
		if (currentActivity == "WalkingToFood")
		{
			return;
		}
		if (currentActivity == "RotatingToFood")
		{
			return;
		}
		if (currentActivity == "Eating")
		{
			return;
		}
		if (currentActivity == "SittingOnChair")
		{
			return;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			return;
		}
		// Same flow as bubbleMakerPutToBox: stop tracking, then chase bubbles unless hanging on
		// the vine.
		objectOfInterest = null;
		if (currentActivity == "HangingOnVine")
		{
			return;
		}
		StartCoroutine(chaseBubbles());
	}

	/// <summary>
	/// Repeatedly picks a bubble and runs under it when it is below height 6. On arrival it jumps,
	/// bursts the bubble if it is still below height 3, and moves on to the next pick. A bubble at
	/// height 6 or more is only watched while sitting for 1 s, then rechecked without re-picking.
	/// The chase ends when no bubble qualifies or chaseBubblesID changes.
	/// </summary>
	public virtual IEnumerator chaseBubbles()
	{
		if (currentActivity == "DND")
		{
			yield break;
		}
		if (currentActivity == "Sleeping")
		{
			yield break;
		}
		if (currentActivity == "LayingInBed")
		{
			yield break;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			yield break;
		}
		if (currentActivity == "IceSkating")
		{
			yield break;
		}
		if (currentActivity == "SittingOnChair")
		{
			yield break;
		}
		// The head target is cleared before the vine and balloon checks, so those activities lose
		// tracking even though no chase starts.
		objectOfInterest = null;
		if (currentActivity == "HangingOnVine")
		{
			yield break;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			yield break;
		}
		activityChange("ChasingBubbles");
		chaseBubblesID++;
		int internalID = chaseBubblesID;
		GameObject bubbleOfInterest = pickSomeBubble();
		while ((chaseBubblesID == internalID && bubbleOfInterest != null))
		{
			// Every loop starts a new look routine. Each one bumps lookAtObjectOfInterestID, which
			// stops the previous one, so only one tracks at a time.
			StartCoroutine(lookAtObjectOfInterest(bubbleOfInterest.transform));
			if (bubbleOfInterest.transform.position.y < 6f)
			{
				// Example: bubble over (3,0,4) with the caterpillar at the origin is 5 units away,
				// so the target shifts 1 unit back toward the caterpillar to (2.4,0,3.2). A target
				// within 1 unit is used as is.
				Vector3 runToPos = new Vector3(bubbleOfInterest.transform.position.x, 0, bubbleOfInterest.transform.position.z);
				if ((runToPos - transform.position).sqrMagnitude > 1f)
				{
					Vector3 subVector = (transform.position - runToPos).normalized * 1f;
					runToPos += subVector;
				}
				runToPoint(runToPos);
				// Waiting also stops if the bubble drifts to z ≤ -7, the same depth limit
				// pickSomeBubble uses.
				while ((!walkToDestinationReached && chaseBubblesID == internalID && bubbleOfInterest.transform.position.z > -7f))
				{
					yield return null;
				}
				if (walkToDestinationReached && internalID == chaseBubblesID)
				{
					if (bubbleOfInterest.transform.position.z > -7f)
					{
						// Rewinding the clip makes the jump play from its start even if it ran
						// recently.
						caterpillarAnimation["JumpToSit"].time = 0f;
						caterpillarAnimation.CrossFade("JumpToSit", 0f);
						yield return new WaitForSeconds(0.67f);
						if (chaseBubblesID != internalID)
						{
							yield break;
						}
						// Height is checked after the jump, so a bubble that rose to 3 or more in
						// the meantime survives.
						if (bubbleOfInterest.transform.position.y < 3f)
						{
							bubbleOfInterest.SendMessage("burst");
							GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
						}
						else
						{
							yield return new WaitForSeconds(0.5f);
							if (chaseBubblesID != internalID)
							{
								yield break;
							}
						}
					}
				}
				// A new bubble is picked whatever the outcome, and continue skips the sit-and-wait
				// below.
				bubbleOfInterest = pickSomeBubble();
				continue;
			}
			caterpillarAnimation.CrossFade("Sit");
			yield return new WaitForSeconds(1f);
		}
		// Only running out of bubbles leads to sitting; a cancelled chase leaves the activity to
		// whatever cancelled it.
		if (bubbleOfInterest == null)
		{
			objectOfInterest = null;
			StartCoroutine(sit());
		}
	}

	/// <summary>
	/// Candidates must lie between z -7 and 7 and between 10% and 90% of the screen width. The
	/// first one with height between 2 and 4 is returned at once; otherwise the lowest candidate is
	/// returned, or null if none qualifies. Example: heights 5, 1.5 and 3 in that order return the
	/// bubble at 3.
	/// </summary>
	public virtual GameObject pickSomeBubble()
	{
		GameObject potentialBubble = null;
		float minDesirableY = float.PositiveInfinity;
		foreach (GameObject bubble in bubbles)
		{
			if (bubble.transform.position.z > -7f)
			{
				if (bubble.transform.position.z < 7f)
				{
					Vector3 bubbScreenPos = Camera.main.WorldToScreenPoint(bubble.transform.position);
					if (bubble.transform.position.y < minDesirableY && bubbScreenPos.x > Screen.width * 0.1f && bubbScreenPos.x < Screen.width * 0.9f)
					{
						potentialBubble = bubble;
						minDesirableY = bubble.transform.position.y;
					}
					if (bubble.transform.position.y > 2f && bubble.transform.position.y < 4f && bubbScreenPos.x > Screen.width * 0.1f && bubbScreenPos.x < Screen.width * 0.9f)
					{
						return bubble;
					}
				}
			}
		}
		if (potentialBubble == null)
		{
			print("Cant pick any bubble");
		}
		return potentialBubble;
	}

	public virtual void ballPickedUp()
	{
		// The chase is cancelled before the activity checks, so the ball stops being chased even
		// during busy activities.
		chaseBallID++;
		if (currentActivity == "DND")
		{
			return;
		}
		if (currentActivity == "Sleeping")
		{
			return;
		}
		if (currentActivity == "LayingInBed")
		{
			return;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			return;
		}
		if (currentActivity == "IceSkating")
		{
			return;
		}
		if (currentActivity == "WalkingToFood")
		{
			return;
		}
		if (currentActivity == "RotatingToFood")
		{
			return;
		}
		if (currentActivity == "Eating")
		{
			return;
		}
		if (currentActivity == "SittingOnChair")
		{
			return;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			return;
		}
		// The look starts before the vine check, but lookAtObjectOfInterest exits by itself while
		// hanging on the vine.
		StartCoroutine(lookAtObjectOfInterest(GameObject.FindGameObjectWithTag("Ball").transform));
		if (currentActivity == "HangingOnVine")
		{
			return;
		}
		StartCoroutine(sit());
	}

	public virtual void ballPutToBox()
	{
		// Cancels any ball chase, then stops tracking and sits unless a busy activity or the vine
		// prevents it.
		chaseBallID++;
		if (currentActivity == "DND")
		{
			return;
		}
		if (currentActivity == "Sleeping")
		{
			return;
		}
		if (currentActivity == "LayingInBed")
		{
			return;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			return;
		}
		if (currentActivity == "IceSkating")
		{
			return;
		}
		if (currentActivity == "WalkingToFood")
		{
			return;
		}
		if (currentActivity == "RotatingToFood")
		{
			return;
		}
		if (currentActivity == "Eating")
		{
			return;
		}
		if (currentActivity == "SittingOnChair")
		{
			return;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			return;
		}
		objectOfInterest = null;
		if (currentActivity == "HangingOnVine")
		{
			return;
		}
		StartCoroutine(sit());
	}

	public virtual void ladyBugPickedUp()
	{
		if (currentActivity == "DND")
		{
			return;
		}
		if (currentActivity == "Sleeping")
		{
			return;
		}
		if (currentActivity == "LayingInBed")
		{
			return;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			return;
		}
		if (currentActivity == "IceSkating")
		{
			return;
		}
		if (currentActivity == "WalkingToFood")
		{
			return;
		}
		if (currentActivity == "RotatingToFood")
		{
			return;
		}
		if (currentActivity == "Eating")
		{
			return;
		}
		if (currentActivity == "HangingOnVine")
		{
			return;
		}
		if (currentActivity == "SittingOnChair")
		{
			return;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			return;
		}
		// Only turns the head toward the ladybug; nothing moves.
		StartCoroutine(lookAtObjectOfInterest(GameObject.FindGameObjectWithTag("LadyBug").transform));
	}

	public virtual void ladyBugPutToBox()
	{
		if (currentActivity == "DND")
		{
			return;
		}
		if (currentActivity == "Sleeping")
		{
			return;
		}
		if (currentActivity == "LayingInBed")
		{
			return;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			return;
		}
		if (currentActivity == "IceSkating")
		{
			return;
		}
		if (currentActivity == "WalkingToFood")
		{
			return;
		}
		if (currentActivity == "RotatingToFood")
		{
			return;
		}
		if (currentActivity == "Eating")
		{
			return;
		}
		if (currentActivity == "SittingOnChair")
		{
			return;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			return;
		}
		// Stops tracking; sitting follows unless hanging on the vine.
		objectOfInterest = null;
		if (currentActivity == "HangingOnVine")
		{
			return;
		}
		StartCoroutine(sit());
	}

	public virtual void robotPickedUp()
	{
		if (currentActivity == "DND")
		{
			return;
		}
		if (currentActivity == "Sleeping")
		{
			return;
		}
		if (currentActivity == "LayingInBed")
		{
			return;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			return;
		}
		if (currentActivity == "IceSkating")
		{
			return;
		}
		if (currentActivity == "WalkingToFood")
		{
			return;
		}
		if (currentActivity == "RotatingToFood")
		{
			return;
		}
		if (currentActivity == "Eating")
		{
			return;
		}
		if (currentActivity == "HangingOnVine")
		{
			return;
		}
		if (currentActivity == "SittingOnChair")
		{
			return;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			return;
		}
		// Bumping chaseRobotID after the look ends any running robotOnTheFloor loop.
		StartCoroutine(lookAtObjectOfInterest(GameObject.FindGameObjectWithTag("Robot").transform));
		chaseRobotID++;
	}

	public virtual void robotPutToBox()
	{
		if (currentActivity == "DND")
		{
			return;
		}
		if (currentActivity == "Sleeping")
		{
			return;
		}
		if (currentActivity == "LayingInBed")
		{
			return;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			return;
		}
		if (currentActivity == "IceSkating")
		{
			return;
		}
		if (currentActivity == "WalkingToFood")
		{
			return;
		}
		if (currentActivity == "RotatingToFood")
		{
			return;
		}
		if (currentActivity == "Eating")
		{
			return;
		}
		if (currentActivity == "SittingOnChair")
		{
			return;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			return;
		}
		// The robot chase also ends once sit moves currentActivity away from ChasingRobot, since
		// that loop checks the activity too.
		objectOfInterest = null;
		if (currentActivity == "HangingOnVine")
		{
			return;
		}
		StartCoroutine(sit());
	}

	/// <summary>
	/// Uses the same blocked list as the other handlers, in one condition. It then follows the
	/// robot's ground point every 0.2 s until chaseRobotID or the activity changes. There is no
	/// kicking here.
	/// </summary>
	public virtual IEnumerator robotOnTheFloor()
	{
		if (currentActivity == "DND" || currentActivity == "Sleeping" || currentActivity == "LayingInBed" || currentActivity == "HangingOnVine" || currentActivity == "SittingOnChair" || currentActivity == "FloatingOnLeaf" || currentActivity == "IceSkating" || currentActivity == "WalkingToFood" || currentActivity == "RotatingToFood" || currentActivity == "Eating" || currentActivity == "FloatingOnBaloons")
		{
			yield break;
		}
		activityChange("ChasingRobot");
		chaseRobotID++;
		int internalID = chaseRobotID;
		GameObject robot = GameObject.FindGameObjectWithTag("Robot");
		while (chaseRobotID == internalID && currentActivity == "ChasingRobot")
		{
			Vector3 robotCoordinates = robot.transform.position;
			robotCoordinates.y = 0;
			navMeshAgent.enabled = true;
			navMeshAgent.speed = runSpeed;
			navMeshAgent.destination = robotCoordinates;
			yield return new WaitForSeconds(0.2f);
		}
		navMeshAgent.enabled = false;
	}

	public virtual void vinePickedUp(GameObject lastChainOfVine)
	{
		if (currentActivity == "DND")
		{
			return;
		}
		if (currentActivity == "Sleeping")
		{
			return;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			return;
		}
		if (currentActivity == "IceSkating")
		{
			return;
		}
		if (currentActivity == "LayingInBed")
		{
			return;
		}
		if (currentActivity == "WalkingToFood")
		{
			return;
		}
		if (currentActivity == "RotatingToFood")
		{
			return;
		}
		if (currentActivity == "Eating")
		{
			return;
		}
		if (currentActivity == "SittingOnChair")
		{
			return;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			return;
		}
		// HangingOnVine is not blocked here; lookAtObjectOfInterest exits on its own in that case.
		StartCoroutine(lookAtObjectOfInterest(lastChainOfVine.transform));
	}

	public virtual void vinePutToBox()
	{
		if (currentActivity == "DND")
		{
			return;
		}
		if (currentActivity == "Sleeping")
		{
			return;
		}
		if (currentActivity == "FloatingOnLeaf")
		{
			return;
		}
		if (currentActivity == "IceSkating")
		{
			return;
		}
		if (currentActivity == "LayingInBed")
		{
			return;
		}
		if (currentActivity == "WalkingToFood")
		{
			return;
		}
		if (currentActivity == "RotatingToFood")
		{
			return;
		}
		if (currentActivity == "Eating")
		{
			return;
		}
		if (currentActivity == "SittingOnChair")
		{
			return;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			return;
		}
		// Unlike the other put-away handlers, the vine check is skipped, and lookAround runs
		// instead of sit.
		objectOfInterest = null;
		StartCoroutine(lookAround());
	}

	/// <summary>
	/// Its blocked list differs from the callers' lists: SittingOnChair, FloatingOnLeaf and
	/// IceSkating are allowed here. Each call bumps the ID, so only the newest call tracks. A call
	/// ends when objectOfInterest becomes null or a newer call starts.
	/// </summary>
	public virtual IEnumerator lookAtObjectOfInterest(Transform targetTransform)
	{
		if (currentActivity == "DND")
		{
			yield break;
		}
		if (currentActivity == "Sleeping")
		{
			yield break;
		}
		if (currentActivity == "LayingInBed")
		{
			yield break;
		}
		if (currentActivity == "HangingOnVine")
		{
			yield break;
		}
		if (currentActivity == "WalkingToFood")
		{
			yield break;
		}
		if (currentActivity == "RotatingToFood")
		{
			yield break;
		}
		if (currentActivity == "Eating")
		{
			yield break;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			yield break;
		}
		lookAtObjectOfInterestID++;
		int internalID = lookAtObjectOfInterestID;
		objectOfInterest = targetTransform;
		while ((objectOfInterest != null && lookAtObjectOfInterestID == internalID))
		{
			smoothLookAt(objectOfInterest);
			yield return null;
		}
	}

	/// <summary>
	/// Stops head tracking and lets the head wander again.
	/// </summary>
	public virtual void makeObjOfInterestNull()
	{
		objectOfInterest = null;
		StartCoroutine(lookAround());
	}

	/// <summary>
	/// On a ladybug hit, the caterpillar jumps, runs to a random spot away from the bug, sits, and
	/// turns to face it. A new bump cancels an older one through ladyBugBumpID.
	/// </summary>
	public virtual IEnumerator ladyBugBump()
	{
		ladyBugBumpID++;
		int internalID = ladyBugBumpID;
		activityChange("BeingHitByLadyBug");
		Vector3 areaCenter = new Vector3(Camera.main.transform.position.x, 0f, 2.7f);
		Vector3 areaSize = new Vector3(13.8f, 0f, 10.8f);
		Vector3 newPosition = transform.position;
		// 0.4 × 10.8 = 4.32, so a destination must be at least 4.32 units away, a squared distance
		// of about 18.66.
		float minSqrDistance = areaSize.z * 0.4f * (areaSize.z * 0.4f);
		GameObject ladyBug = GameObject.FindGameObjectWithTag("LadyBug");
		float angle = 0;
		int attemptsLeft = 50;
		Vector3 acceptableNewPosition = newPosition;
		// Samples fall in an ellipse with half-axes 6.9 in x and 5.4 in z around the camera's x
		// and z 2.7. Sampling goes on while a sample is too close or within 70° of the direction
		// to the bug, for up to 50 tries.
		while ((((newPosition - transform.position).sqrMagnitude < minSqrDistance || angle < 70f) && attemptsLeft > 0))
		{
			newPosition = UnityEngine.Random.insideUnitSphere;
			newPosition.x = newPosition.x * (areaSize.x * 0.5f);
			newPosition.y = 0;
			newPosition.z = newPosition.z * (areaSize.z * 0.5f);
			newPosition += areaCenter;
			Vector3 dirVector = newPosition - transform.position;
			Vector3 catToBugVector = ladyBug.transform.position - transform.position;
			angle = Vector3.Angle(dirVector, catToBugVector);
			if (angle > 70)
			{
				// Remembers the last sample pointing away from the bug, even if it was too close.
				acceptableNewPosition = newPosition;
			}
			attemptsLeft--;
		}
		print("Angle: " + angle);
		if (attemptsLeft <= 0)
		{
			// When tries run out, the last away-pointing sample is used. If no sample ever pointed
			// away, acceptableNewPosition still equals the start position and the final random
			// sample is kept.
			if (transform.position != acceptableNewPosition)
			{
				newPosition = acceptableNewPosition;
			}
			Debug.LogWarning("!!!!!!!!!Emergency HB Used!!!!!!!!!");
		}
		caterpillarAnimation.CrossFade("Jump", 0f);
		yield return new WaitForSeconds(0.5f);
		if (internalID != ladyBugBumpID)
		{
			yield break;
		}
		// The walk routine sets walkToDestinationReached, which the loop below polls.
		StartCoroutine(walkToPoint(newPosition, "Run"));
		while ((!walkToDestinationReached && internalID == ladyBugBumpID))
		{
			yield return null;
		}
		if (walkToDestinationReached && internalID == ladyBugBumpID)
		{
			StartCoroutine(sit());
			StartCoroutine(lookAtObjectOfInterest(ladyBug.transform));
			// LookAt is used only to find the target yaw, after zeroing pitch and roll.
			// Mathf.DeltaAngle gives the shorter signed turn, for example +20 from 350 to 10
			// rather than -340.
			float startAngle = transform.eulerAngles.y;
			transform.LookAt(ladyBug.transform);
			transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
			float targetAngle = transform.eulerAngles.y;
			float changeInAngle = Mathf.DeltaAngle(startAngle, targetAngle);
			float time = Time.deltaTime;
			float duration = 0.35f;
			// Yaw is eased with Tween.QuadOut over 0.35 s. time starts at one frame's delta, so
			// the first frame already turns.
			while ((time < duration && internalID == ladyBugBumpID))
			{
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, Tween.QuadOut(time, startAngle, changeInAngle, duration), transform.eulerAngles.z);
				time += Time.deltaTime;
				yield return null;
			}
			GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
		}
	}

	/// <summary>
	/// Runs only from Sitting. It walks to a point 2 units from the ladybug on the caterpillar's
	/// side, pokes the bug, and turns to face it. Cancellation here is by activity change, not an
	/// ID counter.
	/// </summary>
	public virtual IEnumerator checkUpOnladyBug()
	{
		if (currentActivity != "Sitting")
		{
			yield break;
		}
		activityChange("CheckingOnLadyBug");
		GameObject ladyBug = GameObject.FindGameObjectWithTag("LadyBug");
		// Example: bug at the origin and caterpillar at (6,0,8) gives a direction of (0.6,0,0.8),
		// so the target is (1.2,0,1.6).
		Vector3 targetPos = ladyBug.transform.position + (transform.position - ladyBug.transform.position).normalized * 2f;
		walkToPoint(targetPos);
		while ((!walkToDestinationReached && currentActivity == "CheckingOnLadyBug"))
		{
			yield return null;
		}
		if (currentActivity != "CheckingOnLadyBug")
		{
			yield break;
		}
		if (walkToDestinationReached)
		{
			StartCoroutine(sit());
			ladyBug.SendMessage("caterpillarPoke");
			float startAngle = transform.eulerAngles.y;
			transform.LookAt(ladyBug.transform);
			transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
			float targetAngle = transform.eulerAngles.y;
			float changeInAngle = Mathf.DeltaAngle(startAngle, targetAngle);
			float time = Time.deltaTime;
			float duration = 0.35f;
			while ((time < duration && currentActivity == "CheckingOnLadyBug"))
			{
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, Tween.QuadOut(time, startAngle, changeInAngle, duration), transform.eulerAngles.z);
				time += Time.deltaTime;
				yield return null;
			}
		}
	}

	public virtual void caterpillarDraggedOnChair()
	{
		activityChange("SittingOnChair");
	}

	public virtual void caterpillarDraggedOnVine()
	{
		// VineSnapToObject is found by object name, and the caterpillar becomes its child so it
		// swings with the vine.
		Transform vineSnapOnTransform = GameObject.Find("VineSnapToObject").transform;
		transform.parent = vineSnapOnTransform;
		vineSnapOnTransform.SendMessage("caterpillarReleased");
		objectOfInterest = null;
		// lookID is bumped like the other counters here, so anything holding its old value sees a
		// change. The head then gets a fixed hanging pose.
		lookID++;
		headTransform.localEulerAngles = new Vector3(15.68f, 58.66f, 16f);
		activityChange("HangingOnVine");
		StartCoroutine(checkIfCaterpillarHasFunOnVine());
		SphereCollider sphereCol = (SphereCollider)GetComponent(typeof(SphereCollider));
		// The sphere collider grows to 1.75 times initColliderRadius while hanging, for example
		// 0.4 to 0.7.
		sphereCol.radius = initColliderRadius * 1.75f;
	}

	/// <summary>
	/// Runs every frame while hanging and reports fun when the caterpillar passes downward through
	/// height 5. It skips reports while the swing is dragged by hand and allows at most one per
	/// second. prevCatHeight starts at 0, so the first frame cannot trigger.
	/// </summary>
	public virtual IEnumerator checkIfCaterpillarHasFunOnVine()
	{
		float prevCatHeight = 0;
		float lastTime = Time.time;
		while (currentActivity == "HangingOnVine")
		{
			if (transform.position.y <= 5f && prevCatHeight > 5f && !swingDraggedManually && Time.time - lastTime > 1f)
			{
				GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
				lastTime = Time.time;
			}
			prevCatHeight = transform.position.y;
			yield return null;
		}
	}

	/// <summary>
	/// The swing is dragged with a finger by projecting the touch onto a plane at the caterpillar's
	/// depth. A hard downward or level pull hands control to a LiftGenerator.
	/// </summary>
	public virtual IEnumerator dragSwing(ArgumentTouch argumentTouch)
	{
		Vector2 initTouchPos = argumentTouch.touch.position;
		GameObject liftProjectionPlane = GameObject.FindGameObjectWithTag("LiftProjectionPlane");
		Collider liftProjectionPlaneCollider = liftProjectionPlane.GetComponent<Collider>();
		liftProjectionPlaneCollider.enabled = true;
		liftProjectionPlane.transform.position = new Vector3(liftProjectionPlane.transform.position.x, liftProjectionPlane.transform.position.y, transform.position.z);
		Transform vineSnapOnTransform = GameObject.Find("VineSnapToObject").transform;
		Ray ray = default(Ray);
		RaycastHit hit = default(RaycastHit);
		// The raycasts hit only the LiftProjectionPlane layer, whose collider is enabled just for
		// the duration of the drag.
		int liftProjectionPlaneLayerMask = 1 << LayerMask.NameToLayer("LiftProjectionPlane");
		Vector3 offset = default(Vector3);
		ray = Camera.main.ScreenPointToRay(argumentTouch.touch.position);
		Physics.Raycast(ray, out hit, 100f, liftProjectionPlaneLayerMask);
		// The offset keeps the grab point where the finger first touched, so the vine does not
		// jump to the finger.
		offset = vineSnapOnTransform.position - hit.point;
		float pullDistance = default(float);
		swingDraggedManually = true;
		while ((argumentTouch.touch.phase != TouchPhase.Ended && pullDistance < 6f))
		{
			ray = Camera.main.ScreenPointToRay(argumentTouch.touch.position);
			if (Physics.Raycast(ray, out hit, 100f, liftProjectionPlaneLayerMask))
			{
				Vector3 refPos = hit.point + offset;
				vineSnapOnTransform.SendMessage("draggingCaterpillar", hit.point + offset);
				// pullDistance is the squared gap between the requested position and the snap
				// object's actual position, so 6 is about 2.45 units.
				pullDistance = (refPos - vineSnapOnTransform.position).sqrMagnitude;
				// Pulling hard while the finger is higher on screen than where it started is
				// clamped below the threshold, so the drag continues and no lift starts.
				if (pullDistance >= 6f && initTouchPos.y < argumentTouch.touch.position.y)
				{
					pullDistance = 5.9f;
				}
			}
			yield return null;
		}
		swingDraggedManually = false;
		vineSnapOnTransform.SendMessage("caterpillarReleased");
		liftProjectionPlaneCollider.enabled = false;
		// Only a pull that reached the threshold starts the lift, with pitch zeroed first. A plain
		// touch release ends the drag without one.
		if (pullDistance >= 6f)
		{
			transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
			StartCoroutine(new LiftGenerator(argumentTouch, this).GetEnumerator());
		}
	}
}
