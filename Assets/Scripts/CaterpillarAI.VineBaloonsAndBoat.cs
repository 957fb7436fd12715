/*
 * Coroutines that move the caterpillar onto and off play objects: a vine it can be dragged from, a
 * balloon stall, a leaf boat and a balloon ride back to the ground. Each one drives the transform
 * and animation frame by frame and checks the shared currentActivity string after each wait,
 * stopping as soon as another activity takes over. Other state they share includes
 * walkToDestinationReached, navMeshAgent and swingDraggedManually. The camera, vine, stall, boat
 * and game data objects are told what happens through SendMessage.
 */
using System.Collections;
using UnityEngine;

public partial class CaterpillarAI : MonoBehaviour
{
	/// <summary>
	/// Drags the vine snap point with the finger until the touch ends or the pull breaks away; a
	/// break starts regularLift.
	/// </summary>
	public IEnumerator dragFromVine(ArgumentTouch argumentTouch)
	{
		Vector2 touchStartPos = argumentTouch.touch.position;
		// The plane is moved to the caterpillar's depth so the drag raycasts hit at that z, and
		// its collider is enabled only while the drag runs.
		GameObject LiftProjectionPlane = GameObject.FindGameObjectWithTag("LiftProjectionPlane");
		Collider LiftProjectionPlaneCollider = LiftProjectionPlane.GetComponent<Collider>();
		LiftProjectionPlaneCollider.enabled = true;
		Vector3 plPosition = LiftProjectionPlane.transform.position;
		plPosition.z = transform.position.z;
		LiftProjectionPlane.transform.position = plPosition;
		Transform CurrentVineSnapToPoint = GameObject.Find("VineSnapToObject").transform;
		Ray ray;
		RaycastHit hit;
		int layer_mask = 1 << LayerMask.NameToLayer("LiftProjectionPlane");
		ray = Camera.main.ScreenPointToRay(argumentTouch.touch.position);
		Physics.Raycast(ray, out hit, 100f, layer_mask);
		// Keeps the gap between the grab point and the snap point, so the point does not jump
		// under the finger.
		Vector3 clickOffset = CurrentVineSnapToPoint.position - hit.point;
		float sqrPullDistance = 0f;
		swingDraggedManually = true;
		while (argumentTouch.touch.phase != TouchPhase.Ended && sqrPullDistance < 6f)
		{
			ray = Camera.main.ScreenPointToRay(argumentTouch.touch.position);
			if (Physics.Raycast(ray, out hit, 100f, layer_mask))
			{
				Vector3 dragDestination = hit.point + clickOffset;
				CurrentVineSnapToPoint.SendMessage("draggingCaterpillar", hit.point + clickOffset);
				// Measured after the snap point has handled draggingCaterpillar, so this is how
				// far the point is from where the finger wants it.
				sqrPullDistance = (dragDestination - CurrentVineSnapToPoint.position).sqrMagnitude;
				// A strong pull only breaks away when the touch has not moved above its start. For
				// example, a squared pull of 7 with the finger higher than the start is capped to
				// 5.9, so the loop keeps running.
				if (sqrPullDistance >= 6f && touchStartPos.y < argumentTouch.touch.position.y)
				{
					sqrPullDistance = 5.9f;
				}
			}
			yield return null;
		}
		swingDraggedManually = false;
		CurrentVineSnapToPoint.SendMessage("caterpillarReleased");
		LiftProjectionPlaneCollider.enabled = false;
		// If the touch simply ended below the threshold, the vine is only told it was released and
		// no lift starts.
		if (sqrPullDistance >= 6f)
		{
			Vector3 uprightRotation = transform.eulerAngles;
			uprightRotation.x = 0f;
			transform.eulerAngles = uprightRotation;
			StartCoroutine(regularLift(argumentTouch));
		}
	}

	/// <summary>
	/// Does nothing while busy. Walks over only when farther than about 0.71 units (squared 0.5),
	/// and opens the stall menu in both cases.
	/// </summary>
	public IEnumerator goToBaloonStall(Vector3 floorPos)
	{
		if (currentActivity == "NavigatingToBaloonStall" || currentActivity == "Sleeping" || currentActivity == "Eating" || currentActivity == "DND" || currentActivity == "HangingOnVine" || currentActivity == "SittingOnChair" || currentActivity == "FloatingOnLeaf" || currentActivity == "IceSkating" || currentActivity == "FloatingOnBaloons")
		{
			yield break;
		}
		if ((transform.position - floorPos).sqrMagnitude > 0.5f)
		{
			activityChange("NavigatingToBaloonStall");
			Camera.main.SendMessage("setCameraFollowUltimateTarget", floorPos);
			walkToPoint(floorPos);
			Camera.main.SendMessage("followCaterpillar");
			// Polls every 0.1 s. Another activity can end the wait early, and in that case the
			// next check abandons the trip.
			while (!walkToDestinationReached && currentActivity == "NavigatingToBaloonStall")
			{
				yield return new WaitForSeconds(0.1f);
			}
			if (currentActivity != "NavigatingToBaloonStall")
			{
				yield break;
			}
			Camera.main.SendMessage("stopFollowingCaterpillar");
			StartCoroutine(sit());
			// Camera input is turned off before the menu opens, but only while purchases are
			// locked.
			if (!IAPContentManager.IAPsUnlocked())
			{
				Camera.main.SendMessage("enableInput", false);
			}
			yield return new WaitForSeconds(0.2f);
		}
		GameObject.Find("BaloonStall").SendMessage("displayIAPMenu");
	}

	/// <summary>
	/// Runs to the boat, then hops onto its snap point over 1 second and parents itself to it.
	/// </summary>
	public IEnumerator goToLeafBoat()
	{
		if (currentActivity == "Sleeping" || currentActivity == "Eating" || currentActivity == "DND" || currentActivity == "WalkingToFood" || currentActivity == "RotatingToFood" || currentActivity == "Eating" || currentActivity == "HangingOnVine" || currentActivity == "SittingOnChair" || currentActivity == "FloatingOnBaloons")
		{
			yield break;
		}
		activityChange("NavigatingToBoat");
		if (leafBoat == null)
		{
			leafBoat = GameObject.FindGameObjectWithTag("LeafBoat");
		}
		Vector3 leafBoatPosition = leafBoat.transform.position;
		LeafBoat boatLeaf = leafBoat.GetComponent<LeafBoat>();
		Camera.main.SendMessage("setCameraFollowUltimateTarget", leafBoatPosition);
		runToPoint(leafBoatPosition);
		Camera.main.SendMessage("followCaterpillar");
		while (!walkToDestinationReached && currentActivity == "NavigatingToBoat")
		{
			yield return null;
		}
		if (currentActivity != "NavigatingToBoat")
		{
			yield break;
		}
		Camera.main.SendMessage("stopFollowingCaterpillar");
		Vector3 initialCatPos = transform.position;
		Vector3 displacementVector = boatLeaf.snapPosition.position - initialCatPos;
		// If the snap point is 3.5 units or more away after arriving, it gives up and sits
		// instead.
		if (displacementVector.magnitude >= 3.5f)
		{
			objectOfInterest = null;
			StartCoroutine(sit());
			yield break;
		}
		// The agent is disabled so that the direct position writes below are not overridden.
		navMeshAgent.enabled = false;
		float elapsedTime = Time.deltaTime;
		float stopTime = 1f;
		float initialYRot = transform.eulerAngles.y;
		activityChange("DND");
		gameObject.SendMessage("switchShadows", false);
		// LookAt is used only to read the yaw toward the boat, so x and z are cleared and just y
		// is kept as the target.
		transform.LookAt(leafBoat.transform);
		Vector3 lookRotation = transform.eulerAngles;
		lookRotation.x = 0f;
		transform.eulerAngles = lookRotation;
		lookRotation = transform.eulerAngles;
		lookRotation.z = 0f;
		transform.eulerAngles = lookRotation;
		float finalYRot = transform.eulerAngles.y;
		// Loops while the activity is DND. Any activityChange elsewhere stops the hop.
		while (elapsedTime < stopTime && currentActivity == "DND")
		{
			transform.position = Tween.Linear(elapsedTime, initialCatPos, displacementVector, stopTime);
			Vector3 turnRotation = transform.eulerAngles;
			// DeltaAngle takes the short way round. For example, a turn from 350 to 10 changes by
			// +20, not -340.
			turnRotation.y = Tween.QuadOut(elapsedTime, initialYRot, Mathf.DeltaAngle(initialYRot, finalYRot), stopTime);
			transform.eulerAngles = turnRotation;
			if (stopTime - elapsedTime < 0.05f)
			{
				caterpillarAnimation.CrossFade("Sit", 0.2f);
			}
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		if (currentActivity != "DND")
		{
			yield break;
		}
		Vector3 boatRotation = transform.eulerAngles;
		boatRotation.y = boatLeaf.snapPosition.eulerAngles.y;
		transform.eulerAngles = boatRotation;
		caterpillarAnimation.CrossFade("Sit", 0.2f);
		// Zeroing the local pose after parenting makes the caterpillar sit exactly on the snap
		// point and ride along with the boat.
		transform.parent = boatLeaf.snapPosition;
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
		activityChange("FloatingOnLeaf");
		leafBoat.SendMessage("caterpillarJumpedOnLeaf");
		GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
		Camera.main.SendMessage("playWaterMusic", 3f);
	}

	/// <summary>
	/// The topmost ancestor, which is the boat hierarchy while riding, turns first; then the
	/// caterpillar unparents and walks 3 units toward the shore while the boat keeps turning.
	/// </summary>
	public IEnumerator jumpOffLeafBoat(Vector3 shoreDropOffPosition)
	{
		activityChange("DND");
		Transform topParent = ObjectFinding.FindTopParent(transform);
		float elapsedTime = Time.deltaTime;
		float duration = 0.75f;
		float initialYRot = topParent.eulerAngles.y;
		topParent.LookAt(shoreDropOffPosition);
		// The target is the yaw facing the shore plus 180 degrees. LookAt is used only to read it,
		// and the rotation is then restored.
		float finalYRot = topParent.eulerAngles.y + 180f;
		topParent.eulerAngles = Vector3.zero;
		Vector3 parentRotation = topParent.eulerAngles;
		parentRotation.y = initialYRot;
		topParent.eulerAngles = parentRotation;
		float rotationChange = Mathf.DeltaAngle(initialYRot, finalYRot);
		// This phase lasts 0.6 s (80% of 0.75), but the tween is timed for 0.75 s, so the turn is
		// only partly done when it ends.
		while (elapsedTime < duration * 0.8f)
		{
			// Zeroing first keeps the x and z angles at zero while y is tweened.
			topParent.localEulerAngles = Vector3.zero;
			Vector3 boatTurn = topParent.localEulerAngles;
			boatTurn.y = Tween.QuadInOut(elapsedTime, initialYRot, rotationChange, duration);
			topParent.localEulerAngles = boatTurn;
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		Vector3 direction = (shoreDropOffPosition - transform.position).normalized;
		direction.y = 0f;
		// Landing point is 3 units away horizontally toward the shore, at ground height.
		Vector3 landingPoint = transform.position + direction.normalized * 3f;
		landingPoint.y = 0f;
		Vector3 originalRotation = transform.eulerAngles;
		transform.LookAt(landingPoint);
		float targetYRot = transform.eulerAngles.y;
		transform.eulerAngles = originalRotation;
		StartCoroutine(smoothTurn(targetYRot, walkSpeed));
		caterpillarAnimation["Walk"].speed = walkSpeed;
		caterpillarAnimation.CrossFade("Walk");
		// Unparenting before the tween makes the walk run in world space, free of the boat's turn.
		transform.parent = null;
		Vector3 uprightRotation = transform.eulerAngles;
		uprightRotation.x = 0f;
		transform.eulerAngles = uprightRotation;
		uprightRotation = transform.eulerAngles;
		uprightRotation.z = 0f;
		transform.eulerAngles = uprightRotation;
		elapsedTime = Time.deltaTime;
		Vector3 startPosition = transform.position;
		Vector3 displacement = landingPoint - startPosition;
		// The boat's turn resumes from its current yaw toward the same final yaw, this time over
		// 1.5 s.
		initialYRot = topParent.localEulerAngles.y;
		rotationChange = Mathf.DeltaAngle(initialYRot, finalYRot);
		duration = 1.5f;
		while (elapsedTime < duration)
		{
			transform.position = Tween.Linear(elapsedTime, startPosition, displacement, duration);
			topParent.localEulerAngles = Vector3.zero;
			Vector3 returnTurn = topParent.localEulerAngles;
			returnTurn.y = Tween.QuadInOut(elapsedTime, initialYRot, rotationChange, duration);
			topParent.localEulerAngles = returnTurn;
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		navMeshAgent.enabled = true;
		StartCoroutine(sit());
		gameObject.SendMessage("switchShadows", true);
		Camera.main.SendMessage("playGenericMusic", 2f);
	}

	/// <summary>
	/// Sinks at (4 - numberOfFloatingBaloons) * 0.5 units per second. For example, 1 balloon gives
	/// 1.5/s and 3 balloons give 0.5/s.
	/// </summary>
	public IEnumerator descendFromBaloons(bool shouldCorrectAnimation)
	{
		activityChange("FloatingOnBaloons");
		float sitBlend = 0f;
		float sitBlendHeight = 0.5f;
		if (shouldCorrectAnimation)
		{
			caterpillarAnimation["HangOnBaloon"].time = 1f;
		}
		caterpillarAnimation.CrossFade("HangOnBaloon", 1f);
		float targetX = transform.position.x;
		// When not above floor, or when above water, it drifts sideways toward the closest shore
		// drop-off point.
		if (!isPosOnFloor(transform.position) || isPosOverObjectWithTag(transform.position, "Water"))
		{
			targetX = findClosestShoreDropOffPos(transform.position).x;
		}
		Vector3 initialPosition = transform.position;
		while (!(transform.position.y <= 0f) && currentActivity == "FloatingOnBaloons")
		{
			float newY = transform.position.y - (4f - numberOfFloatingBaloons) * 0.5f * Time.deltaTime;
			Vector3 descendPosition = transform.position;
			descendPosition.y = newY;
			transform.position = descendPosition;
			// x is eased by the share of height already lost, so it reaches targetX when y reaches
			// 0. For example, from y 4 at x 0 to target 6, x is 3 at y 2.
			float newX = Tween.Linear(initialPosition.y - transform.position.y, initialPosition.x, targetX - initialPosition.x, initialPosition.y);
			descendPosition = transform.position;
			descendPosition.x = newX;
			transform.position = descendPosition;
			// Below 0.5 units the hang pose is held at its end and Sit is blended in by depth. For
			// example, at y 0.25 the weight is 0.5.
			if (transform.position.y < sitBlendHeight)
			{
				caterpillarAnimation["HangOnBaloon"].time = 1f;
				caterpillarAnimation.Sample();
				sitBlend = sitBlendHeight - transform.position.y;
				sitBlend = Mathf.Clamp(sitBlend, 0f, sitBlendHeight) / sitBlendHeight;
				caterpillarAnimation.Blend("Sit", sitBlend, 0f);
			}
			yield return null;
		}
		if (currentActivity == "FloatingOnBaloons")
		{
			caterpillarAnimation.Blend("Sit", 0f, 0f);
			navMeshAgent.enabled = true;
			// Set directly, without activityChange, before checkForNextActivity picks what to do
			// next.
			currentActivity = "Nothing";
			checkForNextActivity();
		}
	}
}
