/*
 * A toy ladybug that the player can drag out of a toy box, drop onto the floor and watch crawl
 * until its energy runs out. Touch callbacks move it between the box and the finger. Releasing it
 * away from the box starts drpOnFloor, which ends by starting crawlAround, which in turn starts
 * windUpLadyBug to drain energy. Each coroutine stamps itself with its own ID counter and stops
 * once that counter moves on, so incrementing a counter cancels older runs. Messages to the
 * caterpillar and the toy box lid report pickups, returns, bumps and the end of a crawl.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LadyBug : MonoBehaviour{
	public float dragDistanceFromCamera = 17.5f;
	public float crawlSpeed = 5;
	private float smoothTime = 0.15f;
	private Vector3 velocity = Vector3.zero;
	private Vector3 positionInToyBox;
	private GameObject toyBoxlid;
	private float depthFromCamera;
	private Vector3 rotationInBox;
	private bool isCrawling;
	private GameObject caterpillar;
	private float tapTime;
	private bool isOutOfBox;
	public Transform lidClosedRefTransform;
	private Vector3 pressedInPosition;
	private UnityEngine.AI.NavMeshObstacle navMeshObstacle;
	private bool dragged;
	private Animation ladybugAnimation;
	private AudioSource aSource;
	/// <summary>
	/// 1 crawls forward and -1 backs away after a bump; it multiplies movement, audio pitch and
	/// walk animation speed.
	/// </summary>
	private float crawlDirection = 1;
	
	/// <summary>
	/// Speed factor the crawl eases toward: 1 for full speed, 0.33 during a bump, and 0 when energy
	/// is nearly gone.
	/// </summary>
	private float targetSmoothedSpeed = 1;
	private float accSmoothTime = 0.3f;
	/// <summary>
	/// Counts floor targets picked; once it reaches 5, the next target becomes the caterpillar's
	/// position.
	/// </summary>
	private int chaseCaterpillarCounter;
	[System.NonSerialized]
	static public float playingWithLadyBugTime;
	private Vector3 newTargetPosition;
	public float maxEnergy = 20;
	private float energy;
	private bool isOnScreen = false;
	
	public void  Start (){
		// Detaching from the parent keeps later world-space moves from being carried along by the
		// parent's transform.
		transform.parent = null;
		positionInToyBox = transform.position;
		rotationInBox = Geometry.EulerAnglesToHumanAngles (transform.eulerAngles);
		toyBoxlid = GameObject.FindGameObjectWithTag ("ToyBox");
		caterpillar = GameObject.FindGameObjectWithTag ("Caterpillar");

		// Detached, then its position is kept as the point the bug is pressed down to when the lid
		// is closed.
		lidClosedRefTransform.parent = null;
		pressedInPosition = lidClosedRefTransform.position;

		navMeshObstacle = GetComponent(typeof(UnityEngine.AI.NavMeshObstacle)) as UnityEngine.AI.NavMeshObstacle;
		ladybugAnimation = GetComponent<Animation> ();
		aSource = GetComponent<AudioSource> ();
	}
	
	public void OnFingerDown(){
		depthFromCamera = positionInToyBox.z - Camera.main.transform.position.z;
		caterpillar.SendMessage ("ladyBugPickedUp");
		// Incrementing all three IDs makes any running drop, crawl or energy coroutine exit at its
		// next check, so picking the bug up stops it mid-crawl.
		crawlAroundID++;
		windUpLadyBugID++;
		drpOnFloorID++;
		// Stored so that a release or drag within 0.15 s can be treated as a tap.
		tapTime = Time.time;
		dragged = true;
	}
	
	public void OnFingerDrag(ArgumentTouch argumentTouch){
		// A drag this soon after touching a bug already on the floor is ignored, so a quick tap
		// does not yank it around.
		if (isOutOfBox == true && (Time.time - tapTime < 0.15f)) {
			return;
		}
		Vector2 boxInScreenCoords = Camera.main.WorldToScreenPoint (positionInToyBox);
		// The snap-back zone around the box is 20% of screen height above it and 5% below. On a
		// 1000 px screen, a touch 100 px above gives a normalizedRange of 0.5, while a touch 100
		// px below gives 2 and leaves the zone.
		float touchRangeTotal = Screen.height * 0.2f;
		if(argumentTouch.touch.position.y < boxInScreenCoords.y) touchRangeTotal = Screen.height * 0.05f;
		Vector3 rawDraggedPosition = Camera.main.ScreenToWorldPoint (new Vector3 (argumentTouch.touch.position.x, argumentTouch.touch.position.y, dragDistanceFromCamera));
		float touchRangeCurrent = (argumentTouch.touch.position - boxInScreenCoords).magnitude;
		float normalizedRange = touchRangeCurrent / touchRangeTotal;
		if (normalizedRange < 1) {
			// Below the box, the bug stays at the box position instead of following the finger
			// down.
			if(argumentTouch.touch.position.y < boxInScreenCoords.y) normalizedRange = 0;
			transform.position = Tween.QuadIn(normalizedRange, positionInToyBox, (rawDraggedPosition- positionInToyBox), 1);
			float draggedY = Tween.Linear (normalizedRange, positionInToyBox.y, (rawDraggedPosition.y - positionInToyBox.y), 1);
			transform.position = new Vector3 (transform.position.x, draggedY, transform.position.z);
			//rotate charcter from its current position to its original rotation
			transform.eulerAngles = Vector3.SmoothDamp(Geometry.EulerAnglesToHumanAngles(transform.eulerAngles), rotationInBox, ref velocity, smoothTime);
			
			ladybugAnimation.Stop();
			toyBoxlid.SendMessage("toyPointingAtToyBox");
			
			isOutOfBox = false;
			aSource.Stop ();
		} else if (normalizedRange >= 1) {
			// Outside the zone, the bug follows the finger at dragDistanceFromCamera and is kept
			// at or above the floor y = 0. It eases toward a yaw of -140 while the walk animation
			// plays and the sound runs at pitch 0.5.
			transform.position = Camera.main.ScreenToWorldPoint (new Vector3 (argumentTouch.touch.position.x, argumentTouch.touch.position.y, dragDistanceFromCamera));
			if(transform.position.y <0) transform.position = new Vector3 (transform.position.x, 0, transform.position.z);
			transform.eulerAngles = Vector3.SmoothDamp (Geometry.EulerAnglesToHumanAngles(transform.eulerAngles), new Vector3 (0, -140, 0), ref velocity, smoothTime);
			ladybugAnimation["LadyBugWalk"].speed = 1;
			aSource.pitch = 0.5f;
			ladybugAnimation.Play();
			
			isOutOfBox = true;
			if(!aSource.isPlaying)aSource.Play();
			aSource.pitch = 0.5f;
			aSource.volume = 0.25f;
		}
	}
	public void OnFingerUp(ArgumentTouch argumentTouch){
		print ("----LadyBug Finger Up-------");
		dragged = false;
		// A quick release of a bug already out of the box counts as a tap and just drops it again.
		if (isOutOfBox == true && (Time.time - tapTime < 0.15f)) {
			StartCoroutine (drpOnFloor ());
		} else {
			Vector2 boxInScreenCoords = Camera.main.WorldToScreenPoint (positionInToyBox);
			float touchRangeTotal = Screen.height * 0.2f;
			if(argumentTouch.touch.position.y < boxInScreenCoords.y) touchRangeTotal = Screen.height * 0.05f;
			float touchRangeCurrent = (argumentTouch.touch.position - boxInScreenCoords).magnitude;
			float normalizedRange = touchRangeCurrent / touchRangeTotal;
			// Released within the zone, the bug snaps back into its box pose, all coroutines are
			// cancelled and the caterpillar is told.
			if (normalizedRange < 1) {
				transform.position = positionInToyBox;
				transform.eulerAngles = rotationInBox;
				
				isCrawling = false;
				crawlAroundID++;
				drpOnFloorID++;
				windUpLadyBugID++;
				caterpillar.SendMessage ("ladyBugPutToBox");
				isOutOfBox = false;
				ladybugAnimation.Stop();
				aSource.Stop ();
			} else {
				StartCoroutine (drpOnFloor ());
				isOutOfBox =  true;
				
			}
		}
	}
	
	private int drpOnFloorID;
	/// <summary>
	/// Animates a fall to the floor, then starts crawling; a newer drop or a pickup, both of which
	/// increment drpOnFloorID, aborts it.
	/// </summary>
	public IEnumerator  drpOnFloor (){
		drpOnFloorID++;
		int internalID = drpOnFloorID;
		// fall under Gravity
		GameObject caterpillar = GameObject.FindWithTag ("Caterpillar");
		Vector3 targetFloorPosition = new Vector3 (transform.position.x, 0, transform.position.z);
		// If the landing spot is within 1.5 units of the caterpillar (squared distance 2.25), the
		// target moves to 2.25 units behind it on z so the two do not overlap.
		if ((targetFloorPosition - caterpillar.transform.position).sqrMagnitude < 2.25f) {
			targetFloorPosition.z = caterpillar.transform.position.z - 2.25f;
		}
		Vector3 startValue = transform.position;
		Vector3 changeInValue = targetFloorPosition -  startValue;
		float time = Time.deltaTime;
		// Fall time under a uniform acceleration of 15 units/s² is sqrt(2h/15); a drop from height
		// 3.75 takes sqrt(0.5), about 0.71 s.
		float duration = Mathf.Sqrt (Mathf.Abs (changeInValue.y) * 2 / 15f);
		while (time < duration && internalID == drpOnFloorID) {
			transform.position = Tween.Linear(time, startValue, changeInValue, duration);
			// Horizontal movement is linear while height uses QuadIn, so the drop speeds up like a
			// fall.
			transform.position = new Vector3 (transform.position.x, Tween.QuadIn (time, startValue.y, changeInValue.y, duration), transform.position.z);
			time += Time.deltaTime;
			yield return null;
		}
		if (internalID != drpOnFloorID) {
			yield break;
		}
		transform.position = targetFloorPosition;
		// Pitch and roll are zeroed so the bug sits flat, keeping only its yaw.
		transform.eulerAngles = new Vector3 (0, transform.eulerAngles.y, transform.eulerAngles.z);
		transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, 0);
		StartCoroutine (crawlAround ());
	}
	
	/// <summary>
	/// Called when the caterpillar pokes the bug; it drops the bug again only if it is out of the
	/// box, idle and not being held.
	/// </summary>
	public void caterpillarPoke(){
		print ("Caterpillar Poke!!!!!!");
		if (isCrawling == true) {
			return;
		}
		if (isOutOfBox == false) {
			return;
		}
		if (dragged == true) {
			return;
		}
		
		StartCoroutine (drpOnFloor ());
	}
	
	
	private int bumpID;
	private int windUpLadyBugID;
	private int crawlAroundID;
	/// <summary>
	/// Main crawl loop, run each frame while energy lasts and no newer crawl or pickup has changed
	/// crawlAroundID.
	/// </summary>
	public IEnumerator  crawlAround (){
		crawlAroundID++;
		int internalID = crawlAroundID;
		aSource.Play ();
		isCrawling = true;
		crawlDirection = 1;
		float smoothedSpeed = 0;
		targetSmoothedSpeed = 1;
		accSmoothTime = 0.3f;
		float yVelocity = 0;
		GameObject caterpillar = GameObject.FindWithTag ("Caterpillar");
		StartCoroutine (windUpLadyBug ());
		selectNewTargetOnFloor (-4);
		ladybugAnimation.Play ();
		chaseCaterpillarCounter = 0;
		// The obstacle is disabled while crawling and re-enabled once the bug stops.
		navMeshObstacle.enabled = false;
		while (energy > 0 && crawlAroundID == internalID) {
			//direction to walk in, its an angle
			float targetPosAngle = Vector3.Angle(Vector3.forward, newTargetPosition - transform.position);
			if(newTargetPosition.x < transform.position.x) targetPosAngle = 360 - targetPosAngle;
			float deltaAngleSign = Mathf.DeltaAngle(transform.eulerAngles.y, targetPosAngle);
			// A 2-degree dead zone keeps the bug from jittering left and right around its heading.
			if(Mathf.Abs(deltaAngleSign) < 2) deltaAngleSign = 0;
			else deltaAngleSign = Mathf.Sign(deltaAngleSign);
		
			//if speed > 0, rotate charcter towards desired direction with turning speed
			smoothedSpeed = Mathf.SmoothDamp(smoothedSpeed, targetSmoothedSpeed, ref yVelocity, accSmoothTime);
			// Turns at crawlSpeed * 45 degrees per second at full speed, for example 225°/s with
			// crawlSpeed 5.
			transform.Rotate(0f, Time.deltaTime * deltaAngleSign * crawlSpeed * 45f * smoothedSpeed, 0f);
			//move the character forward
			float movementSpeed = crawlSpeed * crawlDirection * smoothedSpeed;
			transform.Translate(0, 0, Time.deltaTime * movementSpeed );
			// Pitch goes negative while backing up, so volume uses its absolute value.
			aSource.pitch = movementSpeed / crawlSpeed;
			aSource.volume = Mathf.Abs(aSource.pitch) * 0.5f;
			if (chaseCaterpillarCounter < 5){
				// Within 1 unit of the target (squared distance 1), a new wander target is picked.
				if ((transform.position - newTargetPosition).sqrMagnitude < 1){
					selectNewTargetOnFloor(-4);
				}
			}else{
				newTargetPosition = caterpillar.transform.position;
				newTargetPosition.y = 0;
				chaseCaterpillarCounter = 0;
				print ("Chasing caterpillar");
			}
			// At 2 or less energy, the bug slows to a halt over about a second, and the walk
			// animation speed equals the remaining energy, for example 1 at energy 1.
			if (energy <= 2){
				targetSmoothedSpeed = 0;
				accSmoothTime = 1;
				ladybugAnimation["LadyBugWalk"].speed = (energy / 2) * crawlDirection * 2;
			}else{
				ladybugAnimation["LadyBugWalk"].speed = Mathf.Clamp(smoothedSpeed,0.5f,1) * crawlDirection * 2;
			}
			playingWithLadyBugTime += Time.deltaTime;
			// Every 15 s of accumulated crawling sends one analytics tick.
			if (playingWithLadyBugTime > 15){
				playingWithLadyBugTime = 0;
				sendEventTick("PlayingWithLadyBug");
			}
			yield return null;
		}
		ladybugAnimation.Stop ();
		aSource.Stop ();
		isCrawling = false;
		print ("OutOfEnergy");
		navMeshObstacle.enabled = true;
		var caterpillarScript = caterpillar.GetComponent(typeof(CaterpillarAI)) as CaterpillarAI;
		// This runs only when the caterpillar is focused on this bug and not in one of the four
		// listed activities. After 1.5 s, and only if the bug is still lying idle on the floor,
		// the caterpillar is asked to check up on it.
		if (caterpillarScript.objectOfInterest == transform){
			if (CaterpillarAI.currentActivity == "DND") yield break;
			if (CaterpillarAI.currentActivity == "Sleeping") yield break;
			if (CaterpillarAI.currentActivity == "LayingInBed") yield break;
			if (CaterpillarAI.currentActivity == "HangingOnVine") yield break;
			yield return new WaitForSeconds (1.5f);
			if (isCrawling == true) {
				yield break;
			}
			if (isOutOfBox == false) {
				yield break;
			}
			if (dragged== true) {
				yield break;
			}
			caterpillar.SendMessage("checkUpOnladyBug");
		}
	}
	
	public void sendEventTick(string activityName){
		AnalyticsEvent tickEvent = new AnalyticsEvent ("TimeTracking"); 
		tickEvent.Add ("ActivityName", activityName);
		AnalyticsSender.Instance.SendEvent (tickEvent);
	}
	
	/// <summary>
	/// Started by LadyBugRigidBodyScript on collision; it does nothing unless the bug is crawling.
	/// </summary>
	public IEnumerator  bump (Collider colliderItBumpedInto){
		if (isCrawling == false) {
			yield break;
		}
		bumpID++;
		int internalID = bumpID;
		print ("Bump!!!");
		if (colliderItBumpedInto == caterpillar.GetComponent <Collider>()) {
			caterpillar.SendMessage ("ladyBugBump");
		}
		accSmoothTime = 0.4f;
		targetSmoothedSpeed = 0.33f;
		// A bump while moving forward makes the bug back away toward a target behind it; a bump
		// while backing turns it forward toward a point ahead.
		if (crawlDirection == 1) {
			selectNewTargetOnFloor (-5);
			crawlDirection = -1;
		} else {
			selectNewTargetOnFloor (3);
			crawlDirection = 1;
		}
		yield return new WaitForSeconds (0.4f);
		// Only the latest bump restores full speed after 0.4 s, and only if energy is above the
		// slowdown level of 2.
		if (bumpID == internalID) {
			if (energy > 2){
				accSmoothTime = 0.3f;
				targetSmoothedSpeed = 1;
			}
			crawlDirection = 1;
		}
	}
	
	public void selectNewTargetOnFloor(float howFar){
		chaseCaterpillarCounter++;
		// A random point within 2.5 units of a spot howFar units along the bug's forward axis,
		// flattened to the floor; negative values lie behind it.
		newTargetPosition = (Random.insideUnitSphere * 2.5f) + transform.position + transform.forward * howFar;
		newTargetPosition.y = 0;
		print ("New Target On Floor Selected");
	}
	
	//periodically loose energy
	public IEnumerator  windUpLadyBug (){
		// Refills energy to maxEnergy and drains 0.1 every 0.1 s, so the default of 20 lasts about
		// 20 s; a new wind-up or a pickup stops the drain.
		windUpLadyBugID++;
		int internalID = windUpLadyBugID;
		energy = maxEnergy;
		while (windUpLadyBugID == internalID && energy > 0) {
			energy -= 0.1f;
			yield return new WaitForSeconds (0.1f);
		}
	}
	
	/// <summary>
	/// Receives the lid's open progress from the toy box and moves the bug between the pressed-in
	/// position and the box position, but only while it is in the box.
	/// </summary>
	public void readLidOpenProgress(float lidAngleProgress){
		if (isOutOfBox == true) {
			return;
		}
		transform.position = Tween.Linear(lidAngleProgress,pressedInPosition,positionInToyBox- pressedInPosition,1);
	}

	public void OnBecameInvisible() {
		isOnScreen = false;
	}
	
	public void OnBecameVisible() {
		isOnScreen = true;
	}

	public void Main (){}
}
