/*
 * Runs the caterpillar's scripted activities: sitting on music shapes, walking to the balloon
 * stall, boarding and leaving the leaf boat, dancing, floating on and descending from balloons,
 * starting in bed, blinking and turning. Most entry points first check the shared currentActivity
 * string and stop for states that conflict, then call activityChange and run a coroutine. Those
 * coroutines check currentActivity or an ID counter (sitID, floatOnBaloonsID, floatOnBaloonsToID,
 * turnToID) each step, so a newer activity or call can cancel an animation partway through. Motion
 * comes from per-frame tweens over Time.deltaTime. Other objects are told what happened through
 * SendMessage to the main camera, the GameData-tagged object, the boat and the balloon stall.
 */
using UnityEngine;
using System.Collections;

public partial class CaterpillarAI : MonoBehaviour
{	
	/// <summary>
	/// Parenting comes first so that zeroing the local rotation and position puts the caterpillar
	/// exactly on the snap point; it is then pushed 0.25 units along its own forward axis.
	/// </summary>
	public virtual void caterpillarDraggedOnMusicShape (Transform snapPointTransform)
	{
		transform.parent = snapPointTransform;
		transform.localEulerAngles = Vector3.zero;
		transform.localPosition = Vector3.zero;
		transform.Translate(Vector3.forward * 0.25f, Space.Self);
		activityChange("SittingOnChair");
		// A shape starts a dance and counts toward fun only while full music is playing.
		if (MusicArea.fullMusicPlaying) {
			StartCoroutine(dance());
			funWhenPutOnMusicShape++;
			// The counter grows on every placement, but fun is reported only while it stays below
			// 5 after the increment and the shape differs from the last one, so dropping it again
			// on the same shape earns nothing.
			if (funWhenPutOnMusicShape<5 && lastShapeOn != snapPointTransform) {
				GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
				lastShapeOn = snapPointTransform;
			}
		}
	}
	
	public virtual IEnumerator baloonStallTapped (Vector3 floorPos)
	{
		// A tap is ignored while the caterpillar is already heading to the stall or is in any
		// listed state that holds or occupies it.
		if (currentActivity == "NavigatingToBaloonStall") yield break;
		if (currentActivity == "Sleeping") yield break;
		if (currentActivity == "Eating") yield break;
		if (currentActivity == "DND") yield break;
		if (currentActivity == "HangingOnVine") yield break;
		if (currentActivity == "SittingOnChair") yield break;
		if (currentActivity == "FloatingOnLeaf") yield break;
		if (currentActivity == "IceSkating") yield break;
		if (currentActivity == "FloatingOnBaloons") yield break;
				
		// It walks only when it is farther than 0.5 units from the tapped point; comparing
		// sqrMagnitude with 0.5*0.5 avoids a square root. Any closer, and the menu opens at once.
		if ((transform.position - floorPos).sqrMagnitude > 0.5f*0.5f) {
			activityChange("NavigatingToBaloonStall");
			
			Camera.main.SendMessage("setCameraFollowUltimateTarget", floorPos);
			walkToPoint(floorPos);
			Camera.main.SendMessage("followCaterpillar");
			// Checks every 0.1 s and leaves on arrival or when another activity has replaced the
			// navigation; in the latter case the method ends and the menu is not shown.
			while (!walkToDestinationReached && currentActivity == "NavigatingToBaloonStall") {
				yield return new WaitForSeconds(0.1f);
			}
			if (currentActivity != "NavigatingToBaloonStall") yield break;
			
			Camera.main.SendMessage("stopFollowingCaterpillar");
			StartCoroutine(sit());
			// Camera input is turned off only while IAPs are still locked, just before the menu
			// appears.
			if (!IAPContentManager.IAPsUnlocked()) Camera.main.SendMessage("enableInput", false);
			yield return new WaitForSeconds(0.2f);
		}
		
		GameObject.Find("BaloonStall").SendMessage("displayIAPMenu");
	}
	
	public virtual void caterpillarDraggedOnBoat ()
	{
		// Finds the LeafBoat-tagged object on first use and keeps it in leafBoat for later calls.
		if (leafBoat == null) leafBoat = GameObject.FindGameObjectWithTag("LeafBoat");
		LeafBoat leafBoatScript = (LeafBoat)leafBoat.GetComponent(typeof(LeafBoat));
		
		// Parents to the boat's snap position with a zeroed local transform and sets
		// FloatingOnLeaf before notifying the boat, shadows, game data and camera.
		transform.parent = leafBoatScript.snapPosition;
		transform.localPosition = new Vector3(0,0,0);
		transform.localEulerAngles = new Vector3(0,0,0);
		activityChange("FloatingOnLeaf");
		leafBoat.SendMessage("caterpillarJumpedOnLeaf");
		gameObject.SendMessage("switchShadows", false);
		GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
		Camera.main.SendMessage("playWaterMusic", 3.0f);
	}
	
	public virtual IEnumerator leafBoatTapped ()
	{
		if (currentActivity == "Sleeping") yield break;
		if (currentActivity == "Eating") yield break;
		if (currentActivity == "DND") yield break;
		if (currentActivity == "WalkingToFood") yield break;
		if (currentActivity == "RotatingToFood") yield break;
		if (currentActivity == "Eating") yield break;
		if (currentActivity == "HangingOnVine") yield break;
		if (currentActivity == "SittingOnChair") yield break;
		if (currentActivity == "FloatingOnBaloons") yield break;
		
		// Sets the navigation state before the run so the wait loop below can spot any later
		// change of activity.
		activityChange("NavigatingToBoat");

		if (leafBoat == null) leafBoat = GameObject.FindGameObjectWithTag("LeafBoat");
		Vector3 targetPosition = leafBoat.transform.position;
		LeafBoat leafBoatScript = (LeafBoat)leafBoat.GetComponent(typeof(LeafBoat));
		
		Camera.main.SendMessage("setCameraFollowUltimateTarget", targetPosition);
		runToPoint(targetPosition);
		Camera.main.SendMessage("followCaterpillar");
		// Yields every frame until the run reports arrival; any change of activity stops the whole
		// boarding sequence.
		while (!walkToDestinationReached && currentActivity == "NavigatingToBoat") {
			yield return null;
		}
		if (currentActivity != "NavigatingToBoat") yield break;
		Camera.main.SendMessage("stopFollowingCaterpillar");		
		
		
		Vector3 startValue = transform.position;
		// The offset from where the run stopped to the boat's snap point serves both as the
		// jump-distance test and as the tween's change value.
		Vector3 changeInValue = (leafBoatScript.snapPosition.position-startValue);
		
		// At 3.5 units or more the jump is dropped and the caterpillar sits where it stopped; for
		// example, a snap point 4 units away means no boarding.
		if (changeInValue.magnitude >= 3.5f) {
			objectOfInterest = null;
			StartCoroutine(sit());
		} else {
			// Turning off the NavMeshAgent lets the manual tween move the transform freely; the
			// DND state blocks the tap handlers during the jump.
			navMeshAgent.enabled = false;
			float time = Time.deltaTime;
			float duration = 1.0f;
			float startYAngle = transform.eulerAngles.y;
			activityChange("DND");
			gameObject.SendMessage("switchShadows", false);
			// LookAt followed by zeroing x and z gives the yaw toward the boat; only that y value
			// is kept as the turn target.
			transform.LookAt(leafBoat.transform);	
			transform.eulerAngles = new Vector3(0, transform.eulerAngles.y,0);
			float targetYAngle = transform.eulerAngles.y;
			
			
			
			// A one-second jump: position tweens linearly and yaw uses QuadOut over the signed
			// shortest difference from DeltaAngle, so 350° to 10° turns +20° and not -340°. The
			// Sit crossfade begins in the last 0.05 s.
			while (time < duration && currentActivity == "DND") {
				transform.position = Tween.Linear(time, startValue, changeInValue, duration);
				transform.eulerAngles = transform.eulerAngles.Change(y:Tween.QuadOut(time, startYAngle, Mathf.DeltaAngle(startYAngle, targetYAngle), duration));
				if (duration - time < 0.05f) {
					caterpillarAnimation.CrossFade("Sit", 0.2f);
				}
				time += Time.deltaTime;
				yield return null;
			}
			// If something replaced DND during the jump, the caterpillar is left where the tween
			// stopped.
			if (currentActivity != "DND") yield break;
			
			transform.eulerAngles = transform.eulerAngles.Change(y:leafBoatScript.snapPosition.eulerAngles.y);
			caterpillarAnimation.CrossFade("Sit", 0.2f);
			
			transform.parent = leafBoatScript.snapPosition;
			transform.localPosition = new Vector3(0,0,0);
			transform.localEulerAngles = new Vector3(0,0,0);
			activityChange("FloatingOnLeaf");
			leafBoat.SendMessage("caterpillarJumpedOnLeaf");
			GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
			Camera.main.SendMessage("playWaterMusic", 3.0f);
		}
	}
	
	public virtual IEnumerator boardOff (Vector3 shoreDropOffPosition)
	{
		activityChange("DND");
		// The top parent of the caterpillar is used as the boat, so this expects to be called
		// while the caterpillar is parented under it.
		Transform boatTransform = ObjectFinding.FindTopParent(transform);
		float time = Time.deltaTime;
		float duration = 0.75f;
		
		
		float boatStartYAngle = boatTransform.eulerAngles.y;
		// LookAt measures the heading to shore and 180° is added, so the boat ends facing away
		// from the shore. The boat's original yaw is then restored with zero pitch and roll before
		// the animation starts.
		boatTransform.LookAt(shoreDropOffPosition);
		float boatTargetYAngle = boatTransform.eulerAngles.y + 180.0f;
		boatTransform.eulerAngles = Vector3.zero;
		boatTransform.eulerAngles = boatTransform.eulerAngles.Change(y:boatStartYAngle);
		float changeInRotation = Mathf.DeltaAngle(boatStartYAngle, boatTargetYAngle);
		
		// The first phase stops at 80% of 0.75 s (0.6 s) of a QuadInOut timed for the full 0.75 s,
		// so the boat is still mid-turn when the caterpillar steps off. As the top parent, its
		// local and world angles are the same.
		while (time < duration*0.8f) {
			boatTransform.localEulerAngles = Vector3.zero;
			boatTransform.localEulerAngles = boatTransform.localEulerAngles.Change(y:Tween.QuadInOut(time, boatStartYAngle, changeInRotation, duration)); 
			time += Time.deltaTime;
			yield return null;
		}
		
		// After y is zeroed the direction is normalized again, so the step is exactly 3 units
		// horizontally; the target sits at ground height y=0.
		Vector3 dirVector = (shoreDropOffPosition-transform.position).normalized;
		dirVector.y = 0;
		Vector3 targetPosition = transform.position+dirVector.normalized*3;
		targetPosition.y = 0;
		
		// LookAt reads the target yaw, then the rotation is restored so smoothTurn starts from the
		// current facing.
		Vector3 initAngle = transform.eulerAngles;
		transform.LookAt(targetPosition);
		float targetAngle = transform.eulerAngles.y;
		transform.eulerAngles = initAngle;
		StartCoroutine(smoothTurn(targetAngle, walkSpeed));
		
		caterpillarAnimation["Walk"].speed = walkSpeed;
		caterpillarAnimation.CrossFade("Walk");
		
		// Unparenting keeps the world position; clearing x and z rotation removes any tilt taken
		// from the boat.
		transform.parent = null;
		transform.eulerAngles = transform.eulerAngles.Change(x:0, z:0);
		
		time = Time.deltaTime;
		Vector3 startPosition = transform.position;
		Vector3 changeInPosition = targetPosition-startPosition;
		// The boat carries on from the yaw where phase one stopped toward the same away-from-shore
		// yaw, over the same 1.5 s as the walk.
		boatStartYAngle = boatTransform.localEulerAngles.y;
		changeInRotation = Mathf.DeltaAngle(boatStartYAngle, boatTargetYAngle);
		duration = 1.5f;
		while (time < duration) {
			transform.position = Tween.Linear(time, startPosition, changeInPosition, duration);
			boatTransform.localEulerAngles = Vector3.zero;
			boatTransform.localEulerAngles = boatTransform.localEulerAngles.Change(y:Tween.QuadInOut(time, boatStartYAngle, changeInRotation, duration)); 
			time += Time.deltaTime;
			yield return null;
		}
		// Navigation control comes back only after the walk tween ends.
		navMeshAgent.enabled = true;
		StartCoroutine(sit());
		gameObject.SendMessage("switchShadows", true);
		Camera.main.SendMessage("playGenericMusic", 2.0f);
	}
	
	public virtual IEnumerator dance ()
	{
		if (currentActivity == "DND") yield break;
		if (currentActivity == "Sleeping") yield break;
		if (currentActivity == "FloatingOnLeaf") yield break;
		if (currentActivity == "IceSkating") yield break;
		if (currentActivity == "LayingInBed") yield break;
		if (currentActivity == "WalkingToFood") yield break;
		if (currentActivity == "RotatingToFood") yield break;
		if (currentActivity == "Eating") yield break;
		if (currentActivity == "Lift") yield break;
		if (currentActivity == "FloatingOnBaloons") yield break;
		
		// Dances only within 13 units of the music area along x.
		if (Mathf.Abs(transform.position.x - MusicArea.position.x) > 13) yield break;
		
		bool wasSittingOnChair = currentActivity == "SittingOnChair";
		activityChange("Dancing");
		// Stores sitID; stopDance increments it, which ends the turn loop below.
		int internalID = sitID;
		caterpillarAnimation.CrossFade("Dance");
		
		// A free-standing caterpillar turns toward the camera but stops 30° short, so a 100°
		// difference becomes 70° and -50° becomes -20°. On a chair the SittingOnChair state is set
		// again right away.
		if (!wasSittingOnChair) {
			print("Turning Caterpillar here!!!!!!!!!!!!!");
			
			float startValue = transform.localEulerAngles.y;
			transform.LookAt(Camera.main.transform);
			float targetValue = transform.localEulerAngles.y;
			transform.localEulerAngles = new Vector3(0,startValue,0);
			
			float changeInValue = Mathf.DeltaAngle(startValue, targetValue);
			changeInValue -= Mathf.Sign(changeInValue) * 30.0f;
			
			float time = Time.deltaTime;
			float duration = 0.2f;
			
			while (time < duration && internalID == sitID) {
				transform.localEulerAngles = transform.localEulerAngles.Change(y:Tween.Linear(time, startValue, changeInValue, duration));
				time += Time.deltaTime;
				yield return null;
			}
		} else activityChange("SittingOnChair");
		
		StartCoroutine(lookAtObjectOfInterest(Camera.main.transform));
	}
	
	public virtual void stopDance ()
	{
		// Chooses Sitting when the caterpillar has no parent and SittingOnChair when it is
		// attached to something; incrementing sitID cancels a dance turn that is still running.
		if (currentActivity != "Dancing") return;
		if (transform.parent == null)
			activityChange("Sitting");
		else
			activityChange("SittingOnChair");
		sitID++;
		caterpillarAnimation.CrossFade("Sit", 0.2f);
		StartCoroutine(lookAround());
	}
	
	public virtual IEnumerator floatOnBaloons (int numberOfBaloons)
	{
		// Incrementing the ID stops the loops of any earlier float; calculateBaloonFloatDelta
		// reads the same ID and supplies floatDelta.
		floatOnBaloonsID++;
		int internalID = floatOnBaloonsID;
		numberOfFloatingBaloons = numberOfBaloons;
		activityChange("FloatingOnBaloons");
		navMeshAgent.enabled = false;
		StartCoroutine(calculateBaloonFloatDelta());
	
		float zVelocity = 0.00f;
		caterpillarAnimation["HangOnBaloon"].time = 1.0f;
		while (currentActivity == "FloatingOnBaloons" && internalID == floatOnBaloonsID) {
			caterpillarAnimation.CrossFade("HangOnBaloon", 0.5f);
			// Each frame, z is smoothed toward 0 over about 2 s while y rises by floatDelta units
			// per second.
			transform.position = transform.position.Change(z:Mathf.SmoothDamp(transform.position.z, 0.0f, ref zVelocity, 2.0f));
			transform.position = transform.position.Change(y:transform.position.y+floatDelta*Time.deltaTime);
			yield return null;
		}
		
	}
	
	/// <summary>
	/// Sets the vertical speed at each physics step. floatDelta starts at 0.5 and gains 1% of the
	/// gap to a height of 3, and while the gap is over 0.5 it is also scaled by 0.99. For example,
	/// at y=1 the gap is 2, so 0.5 becomes 0.52, then 0.5148.
	/// </summary>
	public virtual IEnumerator calculateBaloonFloatDelta ()
	{
		int internalID = floatOnBaloonsID;
		float floatHeight = 3.0f;
		float floatFactor = 0.01f;
		float friction = 0.99f;
		floatDelta = 0.5f;
		float distFromFloatHeight = 0.0f;
		while (currentActivity == "FloatingOnBaloons" && internalID == floatOnBaloonsID) {
			distFromFloatHeight = floatHeight - transform.position.y;
			floatDelta += distFromFloatHeight * floatFactor;
			if (Mathf.Abs (distFromFloatHeight) > 0.5f) floatDelta *= friction;
			yield return new WaitForFixedUpdate();
		}
	}
	
	public virtual void baloonPopped (int numberOfBaloons)
	{
		if (currentActivity != "FloatingOnBaloons") return;
		// Incrementing floatOnBaloonsID ends the float and delta loops before descend takes over
		// with the new balloon count.
		floatOnBaloonsID++;
		numberOfFloatingBaloons = numberOfBaloons;
		StartCoroutine(descend(false));
	}
	
	public virtual IEnumerator descend (bool shouldCorrectAnimation)
	{
		// Sets the floating state again so the sink loop's condition holds when it is entered from
		// other states.
		activityChange("FloatingOnBaloons");
		float sitAnimWeight = 0.0f;
		float blendToSitHeight = 0.5f;
		if (shouldCorrectAnimation) caterpillarAnimation["HangOnBaloon"].time = 1.0f;
		caterpillarAnimation.CrossFade("HangOnBaloon", 1.0f);
		float targetXpos = transform.position.x;
		// If the current x is off the floor or over water, the caterpillar drifts toward the
		// nearest shore drop-off x as it sinks.
		if (!isPosOnFloor(transform.position) || isPosOverObjectWithTag(transform.position, "Water")) targetXpos = findClosestShoreDropOffPos(transform.position).x;
		Vector3 startPos = transform.position;
		while (transform.position.y > 0.0f && currentActivity == "FloatingOnBaloons") {
			// Sinks at (4 - balloons) * 0.5 units per second: 0 balloons gives 2, 3 balloons give
			// 0.5.
			transform.position = transform.position.Change(y:transform.position.y-(4.0f-numberOfFloatingBaloons)*0.5f*Time.deltaTime);
			// x follows the fraction of the starting height already dropped, so x reaches
			// targetXpos as y reaches 0; starting at y=2, a drop of 1 puts x halfway.
			transform.position = transform.position.Change(x:Tween.Linear(startPos.y-transform.position.y, startPos.x, targetXpos-startPos.x, startPos.y));
			// Below 0.5 units Sit blends in linearly while the hang clip is held at time 1.0 and
			// sampled: y=0.25 gives a weight of 0.5, y=0 gives 1.
			if (transform.position.y < blendToSitHeight) {
				caterpillarAnimation["HangOnBaloon"].time = 1.0f;
				caterpillarAnimation.Sample();
				sitAnimWeight = blendToSitHeight-transform.position.y;
				sitAnimWeight = Mathf.Clamp(sitAnimWeight, 0.0f, blendToSitHeight)/blendToSitHeight;
				caterpillarAnimation.Blend("Sit", sitAnimWeight, 0.0f);
			}
			yield return null;
		}
		// Only when it was not interrupted: clears the Sit blend, hands control back to the
		// NavMeshAgent, sets Nothing directly instead of through activityChange, then asks for the
		// next activity.
		if (currentActivity == "FloatingOnBaloons") {
			caterpillarAnimation.Blend("Sit", 0.0f, 0.0f);
			navMeshAgent.enabled = true;
			currentActivity = "Nothing";
			checkForNextActivity();
		}
	}
	
	public virtual IEnumerator floatOnBaloonsTo (Vector3 floatToPoint)
	{
		floatOnBaloonsToID++;
		int internalID = floatOnBaloonsToID;
		float time = Time.deltaTime;
		float duration = 3.0f;
		float startValue = transform.position.x;
		float changeInValue = floatToPoint.x-startValue;
		// Moves only x, over 3 s with QuadOut, and leaves y to the float loop; a newer call or
		// leaving the floating state stops it.
		while (floatOnBaloonsToID == internalID && currentActivity == "FloatingOnBaloons" && time < duration) {
			transform.position = transform.position.Change(x:Tween.QuadOut(time, startValue, changeInValue, duration));
			time += Time.deltaTime;
			yield return null;
		}
	}
	
	public virtual IEnumerator startFromSleeping ()
	{
		// Waits one frame, then snaps to CaterpillarSleepPoint with the NavMeshAgent off.
		yield return null;
		navMeshAgent.enabled = false;
		caterpillarAnimation.Play("Sleep");
		isSnappedToPoint = true;
		Transform sleepPointTransform = GameObject.Find("CaterpillarSleepPoint").transform;
		GameObject leafGO = GameObject.Find("TreeTrunkBed-Leaf");
		transform.position = sleepPointTransform.position;
		transform.eulerAngles = sleepPointTransform.eulerAngles;
		caterpillarCollider.enabled = true;
		isSnappedToPoint = true;
		isInBed = true;
		headTransform.localEulerAngles = Vector3.zero;
		Camera.main.SendMessage("playSleepMusic", 3.0f);
		
		TreeTrunkBed bedScript = (TreeTrunkBed) GameObject.FindGameObjectWithTag("Bed").GetComponent(typeof(TreeTrunkBed));
		bedScript.enableCollider(false);
		leafGO.SendMessage("startFromSleeping");
		leafPutOnSleepingCaterpillar();
		yield return new WaitForSeconds(1.0f);
		// After one second, sleep particles appear 0.85 units above the head, but only if the
		// caterpillar is still in bed or asleep.
		if (currentActivity == "LayingInBed" || currentActivity == "Sleeping") sleepParticles = Instantiate(sleepParticlesPrefab, headTransform.position+new Vector3(0, 0.85f, 0), Quaternion.identity) as GameObject;
	}
	
	/// <summary>
	/// The finger handlers accept messages with these names and do nothing.
	/// </summary>
	public virtual void OnFingerUp ()
	{
	}
	
	public virtual void OnFingerOver ()
	{
	}
	
	public virtual void OnFingerDrag ()
	{
	}
	
	public virtual void OnFingerOverPassed ()
	{
	}
	
	public virtual void OnFingerUpAsButton ()
	{
	}
	
	public virtual void OnBecameInvisible ()
	{
		// isOnScreen follows the renderer's visibility callbacks.
		isOnScreen = false;
	}
	
	public virtual void OnBecameVisible ()
	{
		print ("Caterpillar on screen");
		isOnScreen = true;
	}
	
	public virtual IEnumerator turnTo (Transform targetTransform)
	{
		// Works only while Sitting; a newer call increments turnToID and stops this one.
		if (currentActivity != "Sitting") yield break;
		
		turnToID++;
		int internalID = turnToID;
		float startValue = transform.eulerAngles.y;
		// Aiming at the target at the caterpillar's own height keeps the turn to yaw only; it is a
		// 0.2 s QuadOut.
		transform.LookAt(new Vector3(targetTransform.position.x, transform.position.y, targetTransform.position.z));
		float targetValue = transform.eulerAngles.y;
		float changeInValue = Mathf.DeltaAngle(startValue, targetValue);
		float time = Time.deltaTime;
		float duration = 0.2f;
		
		while (time < duration && internalID == turnToID) {
			transform.eulerAngles = transform.eulerAngles.Change(y:Tween.QuadOut(time, startValue, changeInValue, duration));
			time += Time.deltaTime;
			yield return null;
		}
	}
	
	public virtual IEnumerator occasionalBlink ()
	{	
		// The counter starts at 10, so the first blink pushes it to 11 and forces a second blink
		// 0.1 s later. After that, once past 3, each blink has a 1-in-3 chance (the int
		// Random.Range excludes 3) of a double blink, and passing 10 forces one.
		float waitTime = 4.5f;
		int doubleBlinkCounter = 10;
		while (true) {
			yield return new WaitForSeconds(waitTime);
			// The closed-eye mesh shows for 0.05 s, but not while sleeping or in bed.
			if (currentActivity != "Sleeping" && currentActivity != "LayingInBed") closedEyeMeshRenderer.enabled = true;
			yield return new WaitForSeconds(0.05f);
			if (currentActivity != "Sleeping" && currentActivity != "LayingInBed") closedEyeMeshRenderer.enabled = false;
			doubleBlinkCounter++;
			waitTime = Random.Range(4.0f, 8.0f);
			
			if (doubleBlinkCounter > 3) {
				if (Random.Range(0,3) == 0 || doubleBlinkCounter > 10) {
					doubleBlinkCounter = 0;
					waitTime = 0.1f;
				}
			}
			
		}
		
	}	
	
	public virtual bool isPosOverObjectWithTag (Vector3 pos, string tag)
	{
		// Casts a ray straight down from 3 units above pos, up to 100 units, against each tagged
		// object's collider alone, so other geometry is ignored; it returns true on the first hit.
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag(tag);
		Collider[] colliders = new Collider[gameObjects.Length];
		for (int i = 0; i<colliders.Length; i++) colliders[i] = gameObjects[i].GetComponent<Collider>();
		Ray ray = new Ray();
		RaycastHit raycastHit = new RaycastHit();
		foreach (Collider collider in colliders) {
			ray = new Ray(pos+Vector3.up*3, Vector3.down);
			if (collider.Raycast(ray, out raycastHit, 100)) {
				return true;
			}
		}
		return false;
	}
	
	public virtual bool isPosOnFloor (Vector3 pos)
	{
		Ray ray = new Ray();
		RaycastHit raycastHit = new RaycastHit();
		// Uses the same downward ray as isPosOverObjectWithTag, tested against floorColliders.
		foreach (Collider collider in floorColliders) {
			ray = new Ray(pos+Vector3.up*3, Vector3.down);
			if (collider.Raycast(ray, out raycastHit, 100)) {
				return true;
			}
		}
		return false;
	}
}

public static class Vector3Extensions
{
	//copy of the vector with only the named components replaced, e.g. transform.eulerAngles.Change(y:90)
	public static Vector3 Change (this Vector3 vector, float? x = null, float? y = null, float? z = null)
	{
		// Vector3 is a value type, so the result must be assigned back:
		// transform.position.Change(y:1) alone changes nothing.
		if (x.HasValue) vector.x = x.Value;
		if (y.HasValue) vector.y = y.Value;
		if (z.HasValue) vector.z = z.Value;
		return vector;
	}
}
