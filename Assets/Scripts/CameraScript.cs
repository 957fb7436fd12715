using System.Collections.Generic;
using System.Collections;
using System;
using Boo.Lang;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class CameraScript : MonoBehaviour 
{
	public Transform lookAtTarget;

	public Vector2 tiltAmount = new Vector2(-3.0f, 1.5f);
	
	public float smoothTime = 0.3f;

	private Vector3 targetPosition;

	private Vector3 pivotalPosition;

	Vector3 acceleration;

	//This is a private variable called velocity which will be used internally by Vector3.SmoothDamp
	private Vector3 velocity = Vector3.zero;

	private Vector3 defaultPos;

	private float defaultFOV;

	private Vector3 lookAtTargetDefaultPosition;

	private Vector2 initFingerScreenPos;

	private Vector2 screenMiddlePos;

	private float pivotalStartDragXPos;

	private float initSmoothTime;

	private bool cameraDraggingEnabled = true;

	public GameObject[] snapPoints;

	public GameObject[] lookAtTargetSnapPoints;

	private float leftSnapPointEdge; //The most left snapPoint position on the field

	private float rightSnapPointEdge; //The most right snapPoint

	public bool animatedByOtherScript = false; //If true, camera WON'T FOLLOW mouse / touch input.

	public float cameraFieldPos;

	bool isResetToDefault = false;

	Camera cam;

	Camera paintDragFXCamera; //The Camera that renders the paint gets dragged around effect behind the ball. It never gets enabled, only used as a reference to which layers to hide while dragging the camera around

	GameObject paintDragFXGO;

	private int gestureTouchID = -1; //touch ID of the finger that initiated the gesture. If -1 - no finger initiated a gesture, register new gesture

	[System.NonSerialized]
	public static string currentSnapPointName;

	void Awake() 
	{
		defaultPos = transform.position;

		cam = GetComponent<Camera>();
		defaultFOV = cam.fieldOfView;
		
		// Detached so the look-at target no longer moves with its parent; its default position is
		// recorded after detaching.
		lookAtTarget.parent = null;
		lookAtTargetDefaultPosition = lookAtTarget.position;
		Application.targetFrameRate = 60;
	}

	void Start () 
	{
		pivotalPosition = transform.position;
		targetPosition = pivotalPosition;

		transform.LookAt (lookAtTarget);


		screenMiddlePos = new Vector2(Screen.height * 0.5f, Screen.width * 0.5f);

		initSmoothTime = smoothTime;

		updateCameraSnapPoints();

		initGForces();

		paintDragFXGO = GameObject.Find("MetaBallCamera");
		paintDragFXCamera = GameObject.Find("TexturePlaneCamera").GetComponent<Camera>();

		// Requires at least one snap point tagged CameraSnapPoint.
		currentSnapPointName = snapPoints[indexOfClosestSnapPointToPoint(transform.position)].name;
	}

	/// <summary>
	/// snapPoint needs a child named CameralookAtTargetSnapPoint. Start is re-run to rebuild the
	/// pivot, snap points and tail from the new position.
	/// </summary>
	public void startFrom(GameObject snapPoint)
	{
		GameObject lookAtTargetSnapPoint = ObjectFinding.FindInChildren(snapPoint, "CameralookAtTargetSnapPoint");

		transform.position = snapPoint.transform.position;
		lookAtTarget.position = lookAtTargetSnapPoint.transform.position;

		Start();
	}

	/// <summary>
	/// An empty tag search leaves the edges at plus and minus infinity. Both arrays are sorted by x
	/// so that index order runs left to right.
	/// </summary>
	public void updateCameraSnapPoints()
	{
		snapPoints = GameObject.FindGameObjectsWithTag("CameraSnapPoint");

		leftSnapPointEdge = Mathf.Infinity;
		rightSnapPointEdge = Mathf.NegativeInfinity;

		foreach(GameObject snapPoint in snapPoints)
		{
			if(snapPoint.transform.position.x < leftSnapPointEdge)
			{
				leftSnapPointEdge = snapPoint.transform.position.x;
			}

			if(snapPoint.transform.position.x > rightSnapPointEdge)
			{
				rightSnapPointEdge = snapPoint.transform.position.x;
			}
		}

		sortBuiltInArray(snapPoints);


		lookAtTargetSnapPoints = GameObject.FindGameObjectsWithTag("CameraLookAtTargetSnapPoint");

		sortBuiltInArray(lookAtTargetSnapPoints);
	}

	/// <summary>
	/// In-place bubble sort by ascending x; points with equal x keep their relative order.
	/// </summary>
	void sortBuiltInArray(GameObject[] array)
	{
		if(array.Length <= 1) return;

		for (int i = 0 ; i < array.Length ; i++)
		{
			for (int j = 0 ; j < array.Length - 1; j++)
			{
				if (array[j].transform.position.x > array[j + 1].transform.position.x)
				{
					GameObject o = array[j];
					array[j] = array[j + 1];
					array[j + 1] = o;
				}
			}
		}
	}

	const int tailLength = 20;

	Vector3[] tailPositions;
	[System.NonSerialized]
	public static float[] tailVelocities;
	[System.NonSerialized]
	public static float[] diffs;
	float[] frictions;

   	/// <summary>
   	/// tailVelocities and diffs are static, so another instance or a repeated Start replaces the
   	/// arrays for every reader.
   	/// </summary>
   	void initGForces()
	{
		tailPositions = new Vector3[tailLength];
		tailVelocities = new float[tailLength];
		diffs = new float[tailLength];
		frictions = new float[tailLength];

		for(int i = 0; i < tailLength; i++)
		{
			// Random friction makes the elements lag by different amounts; element 0 is then fixed
			// at 0.95.
			frictions[i] = Random.Range(0.92f, 0.96f);
			tailPositions[i] = pivotalPosition;
		}
		frictions[0] = 0.95f;
	}

	/// <summary>
	/// Each tail element is a damped spring pulled toward pivotal x. Velocities update at the fixed
	/// step and positions integrate per frame in Update.
	/// </summary>
	void FixedUpdate()
	{ 
		for(int i = 0; i < tailLength; i++)
		{
			diffs[i] = pivotalPosition.x - tailPositions[i].x;
			tailVelocities[i] += diffs[i];
			tailVelocities[i] *= frictions[i];
		}
	}

	float currTilt;

	float standStillTime;

	void Update () 
	{
		for(int i = 0; i < tailLength; i++)
		{
			tailPositions[i].x += tailVelocities[i] * Time.deltaTime; //Speed
		}



		//Animates Camera based on device accelerometer

		acceleration.x = Input.acceleration.x;
		acceleration.y = -Input.acceleration.y;

		currTilt = Mathf.Abs(acceleration.x) + Mathf.Abs(acceleration.y);
		// A summed absolute tilt below 0.067 held for over 0.3 s counts as standing still and
		// drops the raw reading.
		if(currTilt < 0.067f)
		{
			standStillTime += Time.deltaTime;
		}
		else
		{
			standStillTime = 0; 
		}
		if(standStillTime > 0.3f)
		{
			acceleration = Vector3.zero;
		}

		// Even when still, y ends at -0.33*3 = -0.99, so at rest the target sits about 1.5 below
		// pivotal y with the default tiltAmount. After clamping, both axes stay within -1 to 1.
		acceleration.y -= 0.33f;
		acceleration *= 3.0f;
		acceleration.x = Mathf.Clamp(acceleration.x, -1.0f, 1.0f);
		acceleration.y = Mathf.Clamp(acceleration.y, -1.0f, 1.0f);

		if(!animatedByOtherScript)
		{
			cameraFieldPos = getSnapPointFieldPos();

			int floor = Mathf.FloorToInt(cameraFieldPos);
			// Clamped so that at the last snap point (field position Length-1, fraction 0) the
			// upper neighbour stays in range.
			int floorPlus1 = Mathf.Clamp(floor + 1, 0, snapPoints.Length - 1);

			float fromFloorToFloorPlus1 = cameraFieldPos - floor;

			// lookAtTargetSnapPoints is indexed with the same numbers, so both tag sets must have
			// equal counts and the same left-to-right order.
			pivotalPosition = Tween.Linear(fromFloorToFloorPlus1, snapPoints[floor].transform.position, snapPoints[floorPlus1].transform.position - snapPoints[floor].transform.position, 1);

			lookAtTarget.position = Tween.Linear(fromFloorToFloorPlus1, lookAtTargetSnapPoints[floor].transform.position, lookAtTargetSnapPoints[floorPlus1].transform.position - lookAtTargetSnapPoints[floor].transform.position, 1);
		}

		//Change camera position and rotation based on accelerometer values:
		targetPosition.y = pivotalPosition.y + acceleration.y * tiltAmount.y;
		// Subtracting with a negative tiltAmount.x means a full tilt of 1 shifts target x by +3.
		targetPosition.x = pivotalPosition.x - acceleration.x * tiltAmount.x;
		targetPosition.z = pivotalPosition.z;

		//Moves the camera smoothly into position
		transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref velocity, smoothTime);




		transform.LookAt(lookAtTarget);

		// Once no finger and no left mouse button is down, no touch owns the gesture any more.
		if(Input.touchCount == 0 && !Input.GetMouseButton(0) && gestureTouchID != -1)
			gestureTouchID = -1;
	}

	/// <summary>
	/// Maps pivotalPosition.x to a fractional snap index: an integer on a snap point, a fraction
	/// between two. With snap points at x 0, 10 and 30 and pivot x 20 this gives 1 +
	/// (20-10)/(30-10) = 1.5. It relies on snapPoints being sorted by x.
	/// </summary>
	public float getSnapPointFieldPos()
	{
		float ret;

		if(pivotalPosition.x <= leftSnapPointEdge)
		{
			ret = 0;
		}
		else if(pivotalPosition.x >= rightSnapPointEdge)
		{
			ret = snapPoints.Length - 1;
		}
		else
		{
			//Determines the position of the camera in between snapPoints, so it the camera is at the exact snapPoint position, the value is integer, but if it's between two snapPoints, it will be decimal and show the camera position in between these two points
			int floor = 0;
			int floorInt = 0;
			// The strict < means a pivot exactly on point i picks i-1 with fraction 1, which still
			// gives i. floorInt+1 stays in range because both edge cases were handled above.
			for (int i = 0 ; i < snapPoints.Length; i++)
			{
				if(snapPoints[i].transform.position.x < pivotalPosition.x)
				{
					floorInt = i;
				}
			}
			
			float start = snapPoints[floorInt].transform.position.x;
			float end = snapPoints[floorInt + 1].transform.position.x;

			floor = floorInt;

			float fromFloorToFloorPlus1Value  = (pivotalPosition.x - start) / (end - start);

			fromFloorToFloorPlus1Value += floor;

			ret = fromFloorToFloorPlus1Value;
		}

		return ret;
	}

	/// <summary>
	/// Eases along every axis. The ID counters do not cancel it, but it cancels settling and
	/// flicking. animatedByOtherScript keeps Update from overriding pivotalPosition in the
	/// meantime.
	/// </summary>
	public IEnumerator showNewArea(GameObject targetSnapPoint) 
	{
		settleToSnapPointID++;
		flickingID++;
		animatedByOtherScript = true;
		isInPaintArea = false;

		GameObject targetLookAtTargetSnapPoint = ObjectFinding.FindInChildren(targetSnapPoint, "CameralookAtTargetSnapPoint");


		Vector3 startPos = pivotalPosition;
		Vector3 changeInPos = targetSnapPoint.transform.position - startPos;

		Vector3 startLookAtTargetStartPos = lookAtTarget.position;
		Vector3 changeInLookAtTargetPosition 
			= targetLookAtTargetSnapPoint.transform.position - startLookAtTargetStartPos;
		print("changeInLookAtTargetPosition: " + changeInLookAtTargetPosition);


		float time = Time.deltaTime;
		// Duration follows the horizontal look-at travel: 20 units gives 0.8 s, clamped to 0.1 to
		// 2 s.
		float duration = Mathf.Clamp(Mathf.Abs(changeInLookAtTargetPosition.x) / 25f, 0.1f, 2.0f); //This determines how fast the camera goes thru intermediate snapPoints, when you use the show new area buttons


		while(time < duration)
		{
			pivotalPosition = Tween.QuadInOut(time, startPos, changeInPos, duration);
			lookAtTarget.position = Tween.QuadInOut(time, startLookAtTargetStartPos, changeInLookAtTargetPosition, duration);


			time += Time.deltaTime;

			yield return null;
		}

		pivotalPosition = targetSnapPoint.transform.position;
		lookAtTarget.position = targetLookAtTargetSnapPoint.transform.position;



		if(targetSnapPoint.name == "CameraSnapPoint-Music"){
			gameObject.SendMessage("cameraAndMusicArea",true);
		}
		else{
			gameObject.SendMessage("cameraAndMusicArea",false);
		}
		
		GameObject.FindWithTag("Caterpillar").SendMessage("cameraDragged");

		animatedByOtherScript = false;

		currentSnapPointName = targetSnapPoint.name;
	}

	public void zoomToEgg(float duration)
	{
		StartCoroutine(animateToState(new Vector3(0f, 14.1f, -51.7f), 5f, duration, new Vector3(0f, 0.79f, 0f)));
	}
	
	int animateToStateID = 0;
	/// <summary>
	/// A later call increments animateToStateID, so the earlier one stops without writing its end
	/// state.
	/// </summary>
	public IEnumerator animateToState(Vector3 targetPos, float targetFOV, float duration, Vector3 lookAtTargetTargetPosition)
	{
		animateToStateID++;
		int internalID = animateToStateID;

		animatedByOtherScript = true;

		Vector3 startPos = pivotalPosition;
		Vector3 changeInPos = targetPos - startPos;

		float startFOV = cam.fieldOfView;
		float changeInFOV = targetFOV - startFOV;

		Vector3 startLookAtTargetStartPos = lookAtTarget.position;
		Vector3 changeInLookAtTargetPosition 
			= lookAtTargetTargetPosition - startLookAtTargetStartPos;

		
		float time = Time.deltaTime;
		while(time < duration && animateToStateID == internalID)
		{
			// Only y and z are eased; x is written only by the final assignment.
			pivotalPosition.y = Tween.QuadInOut(time, startPos.y, changeInPos.y, duration);
			pivotalPosition.z = Tween.QuadInOut(time, startPos.z, changeInPos.z, duration);
			
			cam.fieldOfView = Tween.QuadInOut(time, startFOV, changeInFOV, duration);

			lookAtTarget.position = Tween.QuadInOut(time, startLookAtTargetStartPos, changeInLookAtTargetPosition, duration);


			time += Time.deltaTime;

			yield return null;
		}

		if(animateToStateID == internalID)
		{
			pivotalPosition = targetPos;
			cam.fieldOfView = targetFOV;			
			
			lookAtTarget.position = lookAtTargetTargetPosition;
			
			// Only a reset hands control back to Update; zoomToEgg leaves animatedByOtherScript
			// true.
			if(isResetToDefault)
				animatedByOtherScript = false;

			isResetToDefault = false;
		}

		// With zero duration the transform is placed directly instead of waiting for SmoothDamp to
		// catch up.
		if(duration == 0)
		{
			transform.position = pivotalPosition;
			transform.LookAt(lookAtTarget);
		}
	}

	public void resetToDefault(float d)
	{
		isResetToDefault = true;
		StartCoroutine(animateToState(defaultPos, defaultFOV, d, lookAtTargetDefaultPosition));
	}



	public void TouchGestureStart(ArgumentTouch argumentTouch)
	{
		gestureTouchID = argumentTouch.touch.fingerId;

		// The ID counters are bumped before the dragging check, so settling, flicking and
		// following stop even when dragging is disabled.
		followCaterpillarID++;
		print("Swipe gesture start");

		settleToSnapPointID++; 
		flickingID++; //Stop settling and flicking, because we are dragging now! If the previous drag/swipe was still in progress while another one starts, startingpositions should recalculate, hence interruption of the settleToSnapPoint and flicking methods!

		if(!cameraDraggingEnabled) return;
		
		initFingerScreenPos = argumentTouch.touch.position;
		pivotalStartDragXPos = pivotalPosition.x;
		smoothTime = initSmoothTime * 0.2f;

		fingerTravelledInX = 0;
		startGestureTime = Time.time;

		isInPaintArea = false;
		paintDragFXCamera.enabled = false;
		paintDragFXGO.SendMessage("hideAll");
	}

	float fingerTravelledInX;

	float startGestureTime;

	public void TouchGestureDragging(ArgumentTouch argumentTouch)
	{
		Debug.Log("gestureTouchID: " + gestureTouchID + ", argumentTouch.touch.fingerId: " + argumentTouch.touch.fingerId);
		// Only the finger that started the gesture can drag.
		if(gestureTouchID != argumentTouch.touch.fingerId) return;
		Debug.Log("TouchGestureDragging");

		if(!cameraDraggingEnabled) return;

		fingerTravelledInX = argumentTouch.touch.position.x - initFingerScreenPos.x; //Camera Swipe that FPS game uses to calculate how far camera has to travel
		
		//this is the most important info about what the updated camera position should be. The horizontal position (pivotalPosition.x in world space) of the screen center point gets updated in relation to the new touch/screen percentage
		Vector3 screenCenterPointInWorldPreUpdate = cam.ScreenToWorldPoint(new Vector3(screenMiddlePos.x, screenMiddlePos.y, Mathf.Abs(pivotalPosition.z) + 11));
		Vector3 screenCenterPointInWorldPostUpdate = cam.ScreenToWorldPoint(new Vector3(screenMiddlePos.x + fingerTravelledInX, screenMiddlePos.y, Mathf.Abs(pivotalPosition.z)+ 11));
		// Pivot x moves by the world distance the screen centre shifts when offset by the finger
		// travel. It is measured from the drag's start, not accumulated per frame.
		pivotalPosition.x = pivotalStartDragXPos + (screenCenterPointInWorldPreUpdate.x - screenCenterPointInWorldPostUpdate.x);

		//Scroll over the edge of last snapPoint and the other side of the edge
		if(pivotalPosition.x < leftSnapPointEdge)
		{
			// Past the outer snap points only 30% of the overshoot is applied, so 10 units past
			// the edge shows as 3.
			pivotalPosition.x = leftSnapPointEdge + ((pivotalPosition.x - leftSnapPointEdge) * 0.3f);
		}
		if(pivotalPosition.x > rightSnapPointEdge)
		{
			pivotalPosition.x = rightSnapPointEdge + ((pivotalPosition.x - rightSnapPointEdge) * 0.3f);
		}

		lookAtTarget.position = new Vector3(pivotalPosition.x, lookAtTarget.position.y, lookAtTarget.position.z); //Camera needs to be adjusted in paralel with the pivotalPoint. Otherwise sky is moving at about half the speed or so
	}

	public void TouchGestureEnd(ArgumentTouch argumentTouch)
	{
		if(argumentTouch != null && gestureTouchID != argumentTouch.touch.fingerId) return;
		print("SwipeGesture End");

		// Restored before the dragging check, so a disabled drag still leaves smoothTime at its
		// initial value.
		smoothTime = initSmoothTime;
		
		if(!cameraDraggingEnabled) return;

		float swipeSpeed;
		if(argumentTouch != null) swipeSpeed = Mathf.Abs(fingerTravelledInX) / (Time.time - startGestureTime);
		else swipeSpeed = 0;

		int indexOfSnapPoint;

		// The flick thresholds scale with screen height: at 1000 px the finger must travel over 30
		// px at over 100 px/s. A null argument gives speed 0, so argumentTouch.delta is only read
		// when the argument is non-null.
		if(swipeSpeed > (Screen.height * 0.03f / 0.3f) && Mathf.Abs(fingerTravelledInX) > (Screen.height * 0.03f) ) //A swipe fast and far enough constitutes a flick - fling instantly without settling mechanic
		{
			// A finger moving right (positive) picks the nearest snap point on the left, matching
			// the drag, which moves the pivot opposite to the finger.
			indexOfSnapPoint = this.indexOfSnapPoint(Mathf.Sign(fingerTravelledInX));

			StartCoroutine(flickToSnapPoint(indexOfSnapPoint, argumentTouch.delta));
		}
		else //If slower - settle to a snapPoint with settle delay and easing
		{
			float cameraFieldPos = getSnapPointFieldPos();
			
			indexOfSnapPoint = this.indexOfSnapPoint(0);
			
			StartCoroutine(settleToSnapPoint(indexOfSnapPoint));
		}

		gestureTouchID = -1;
	}

	public void setCameraFollowUltimateTarget(Vector3 p)
	{
		ultimateTargetPos = p;
	}

    private Vector3 ultimateTargetPos;

	int followCaterpillarID;

	/// <summary>
	/// Follows only while the caterpillar is inside the band within 30% of screen height of an edge
	/// and still moving outward. It ends when stopFollowingCaterpillar, a new gesture, a settle
	/// trigger or the WalkingToFood activity increments followCaterpillarID.
	/// </summary>
	public IEnumerator followCaterpillar()
	{
		print("Following Caterpillar");

		followCaterpillarID++;
        int internalID = followCaterpillarID;

		if(!cameraDraggingEnabled) yield break;

		if(CaterpillarAI.currentActivity == "ChasingBall") yield break;

		Transform caterpillarTransform = GameObject.FindGameObjectWithTag("Caterpillar").transform;
		Vector2 caterpillarOnScreenPosition = cam.WorldToScreenPoint(caterpillarTransform.position);

		float prevCatXPos = caterpillarTransform.position.x;
		float deltaCatXPos = 0; //Caterpillar position x - last frame caterpiller position x : how far did the caterpillar move this frame
		Vector2 prevCatOnScreenPosition = caterpillarOnScreenPosition;
		Vector3 prevCatPosition = caterpillarTransform.position;

		float leftScreenEdge = Screen.height * 0.3f;
		float rightScreenEdge = Screen.width - Screen.height * 0.3f;


		float time = 0;

		if(CaterpillarAI.currentActivity == "WalkingToFood") followCaterpillarID++;

		while(followCaterpillarID == internalID)
		{
			if(CaterpillarAI.currentActivity == "WalkingToFood") followCaterpillarID++;

			//Moves the camera's pivotalPosition along with the caterpillar if the caterpillar is getting near the edge of the screen
			deltaCatXPos = caterpillarTransform.position.x - prevCatXPos;

			caterpillarOnScreenPosition = cam.WorldToScreenPoint(caterpillarTransform.position);
			if((caterpillarOnScreenPosition.x < leftScreenEdge && caterpillarTransform.position.x < prevCatXPos)
				|| (caterpillarOnScreenPosition.x > rightScreenEdge && caterpillarTransform.position.x > prevCatXPos))
			{
				pivotalPosition.x += deltaCatXPos; 
				lookAtTarget.position = new Vector3(pivotalPosition.x, lookAtTarget.position.y, lookAtTarget.position.z); //skybox needs to be adjusted in paralel with the pivotal point.

				float angle = 0; //Angle between the caterpiller and the next snapPoint
				Vector3 catRelToNextSnapPos = default(Vector3); //Caterpillar position relative to the next snap point position
				
				time += Time.deltaTime;
				// Every 0.25 s of following, it asks the caterpillar to walk 1 unit further,
				// unless that would pass ultimateTargetPos or the caterpillar is already beyond
				// the outer snap point.
				if(time > 0.25f) //This is to prevent endless snapping. When waiting enough time, it means that the adult caterpillar has to wait for caterpillar to pass by.
				{
					Vector3 autoWalkPos = caterpillarTransform.position + Vector3.right * Mathf.Sign(deltaCatXPos) * 1.0f;

					if(deltaCatXPos > 0) //If the ultimate target is on the left side
					 if(caterpillarTransform.position.x < rightSnapPointEdge && autoWalkPos.x > ultimateTargetPos.x)
						caterpillarTransform.SendMessage("walkToPoint", autoWalkPos);
					if(deltaCatXPos < 0) //If the ultimate target is on the right side
					 if(caterpillarTransform.position.x > leftSnapPointEdge && autoWalkPos.x < ultimateTargetPos.x)
						caterpillarTransform.SendMessage("walkToPoint", autoWalkPos);

					time = 0;
				}

				if(deltaCatXPos > 0)
				{
					// -1 selects the nearest snap point to the right of the caterpillar.
					int indexOfSnapPointOnRight = indexOfSnapPointRelativeTo(-1 , caterpillarTransform.position);
					
					// Following stops once the ground-plane direction from 5 units past the next
					// snap point along z to the caterpillar lies within 18 degrees of +z.
					Vector3 snapPointOnTheRightPos = snapPoints[indexOfSnapPointOnRight].transform.position + new Vector3(0,0,5);
					catRelToNextSnapPos = caterpillarTransform.position - snapPointOnTheRightPos;
					catRelToNextSnapPos.y = 0;
					
					angle = Vector3.Angle(Vector3.forward, catRelToNextSnapPos);
					if(angle < 18f)
					{
						print("Angle < 18 >> Camera finishes following and settles");

						followCaterpillarID++;
						StartCoroutine(settleToSnapPoint (indexOfSnapPointOnRight));
					}
				}

				if(deltaCatXPos < 0)
				{
					// 1 selects the nearest snap point to the left of the caterpillar.
					int indexOfSnapPointOnLeft = indexOfSnapPointRelativeTo(1 , caterpillarTransform.position);
					
					Vector3 snapPointOnTheLeftPos = snapPoints[indexOfSnapPointOnLeft].transform.position + new Vector3(0,0,5);
					catRelToNextSnapPos = caterpillarTransform.position - snapPointOnTheLeftPos;
					catRelToNextSnapPos.y = 0;

					angle = Vector3.Angle(Vector3.forward, catRelToNextSnapPos);
					if(angle < 18f)
					{
						print("Angle < 18 >> Camera finishes following and settles");

						followCaterpillarID++;
						StartCoroutine(settleToSnapPoint (indexOfSnapPointOnLeft));
					}
				}
			}

			prevCatXPos = caterpillarTransform.position.x;
			prevCatOnScreenPosition = caterpillarOnScreenPosition;

			yield return null;
		}
	}

	public void stopFollowingCaterpillar()
	{
		followCaterpillarID++;
	}

	/// <summary>
	/// Squared x distance picks the same point as absolute distance; ties keep the lower index, and
	/// it returns -1 with no snap points.
	/// </summary>
	public int indexOfClosestSnapPointToPoint(Vector3 point)
	{
		float closestDistance = Mathf.Infinity;
		float diff;
		int indexOfSnapPoint = -1; //This is what we are looking for!
		
		//Finds the closest snapPoint
		for(int i = 0; i < snapPoints.Length; i ++)
		{
			diff = point.x - snapPoints[i].transform.position.x;
			diff *= diff;
			
			if(diff < closestDistance)
			{
				indexOfSnapPoint = i;
				closestDistance = diff;
			}
		}

		return indexOfSnapPoint;
	}

	public void settleOnCaterpillar()
	{
		print ("Settling on caterpillar!!!!!!!!!!!!!!");

		if(!cameraDraggingEnabled) return;

		if(CaterpillarAI.currentActivity == "ChasingBall") return;
		
		Transform caterpillarTransform = GameObject.FindGameObjectWithTag("Caterpillar").transform;
		StartCoroutine(settleToSnapPoint(indexOfSnapPointRelativeTo(0, caterpillarTransform.position)));


	}

	public void settleOnTarget(Vector3 targetPos)
	{
		print ("Settling on target!!!!!!!!!!!");

		StartCoroutine(settleToSnapPoint(indexOfSnapPointRelativeTo(0, targetPos)));
	}

	int settleToSnapPointID;

	/// <summary>
	/// Incrementing flickingID and settleToSnapPointID cancels any running flick or settle. Each
	/// loop exits when its captured ID is no longer current and then skips its final snap.
	/// </summary>
	public IEnumerator settleToSnapPoint(int indexOfSnapPoint)
	{
		flickingID++;

		settleToSnapPointID++;
		int internalID = settleToSnapPointID;
		isInPaintArea = false;

		float startXPos = pivotalPosition.x;
		float changeInXPos = (snapPoints[indexOfSnapPoint].transform.position.x) - startXPos; 

		float time = Time.deltaTime;
		// This is 0.2 seconds per world unit, so a 10 unit move takes 2 s. Zero distance skips the
		// loop and snaps at once.
		float duration = Mathf.Abs(changeInXPos) * 0.2f;

		isInSettlingProcess = true;

		while(time < duration && settleToSnapPointID == internalID)
		{
			pivotalPosition.x = Tween.QuadInOut(time, startXPos, changeInXPos, duration);

			lookAtTarget.position = new Vector3(pivotalPosition.x, lookAtTarget.position.y, lookAtTarget.position.z); //Camera needs to be adjusted in paralel with the pivotalPoint. Otherwise sky is moving at about half the speed or so

			time += Time.deltaTime;			
			yield return null;
		}
		
		if(settleToSnapPointID == internalID)
		{
			smoothTime = initSmoothTime;
			pivotalPosition.x = snapPoints[indexOfSnapPoint].transform.position.x;
			
			lookAtTarget.position = new Vector3(pivotalPosition.x, lookAtTarget.position.y, lookAtTarget.position.z); //Camera needs to be adjusted in paralel with the pivotalPoint. Otherwise sky is moving at about half the speed or so

			isInSettlingProcess = false;

			GameObject.FindWithTag("Caterpillar").SendMessage("cameraDragged");
			
			if(snapPoints[indexOfSnapPoint].name == "CameraSnapPoint-Paint")
				StartCoroutine(trackTimeSpentInPaintArea());

			if(snapPoints[indexOfSnapPoint].name == "CameraSnapPoint-Music"){
				gameObject.SendMessage("cameraAndMusicArea",true);
			}
			else{
				gameObject.SendMessage("cameraAndMusicArea",false);
			}

			currentSnapPointName = snapPoints[indexOfSnapPoint].name;
		}
	}

	bool isInSettlingProcess = false;

	int flickingID;

	/// <summary>
	/// Each frame moves 10% of the remaining distance, clamped between 5% and 100% of the last
	/// frame's drag in world units. With a drag of 2 and 30 left the step is 2; with 5 left it is
	/// 0.5. Steps are per frame and not scaled by deltaTime.
	/// </summary>
	public IEnumerator flickToSnapPoint(int indexOfSnapPoint, Vector2 delta)
	{
		settleToSnapPointID++;

		flickingID++;
		int internalID = flickingID;

		isInSettlingProcess = true;

		float moveSpeed = default(float);

		//Used to determine how much (in pixels) the finger moved over the screen in this frame
		Vector3 middleScreenPointInWorld = cam.ScreenToWorldPoint(new Vector3(screenMiddlePos.x, screenMiddlePos.y, Mathf.Abs(pivotalPosition.z)));
		Vector3 middleScreenPointInWorldShiftedByDrag = cam.ScreenToWorldPoint(new Vector3(screenMiddlePos.x + delta.x, screenMiddlePos.y, Mathf.Abs(transform.position.z)));
		float moveDelta = middleScreenPointInWorld.x - middleScreenPointInWorldShiftedByDrag.x;

		// A drag that is too small, or a target on the opposite side of the drag direction, falls
		// back to settling on the nearest point.
		if(Mathf.Abs(moveDelta) < 0.15f)
		{
			StartCoroutine(settleToSnapPoint(this.indexOfSnapPoint(0)));
			yield break;
		}
		if(moveDelta > 0 && snapPoints[indexOfSnapPoint].transform.position.x < pivotalPosition.x)
		{
			StartCoroutine(settleToSnapPoint(this.indexOfSnapPoint(0)));
			yield break;
		}
		if(moveDelta < 0 && snapPoints[indexOfSnapPoint].transform.position.x > pivotalPosition.x)
		{
			StartCoroutine(settleToSnapPoint(this.indexOfSnapPoint(0)));
			yield break;
		}

		if(snapPoints[indexOfSnapPoint].transform.position.x >= pivotalPosition.x)
		{
			while(snapPoints[indexOfSnapPoint].transform.position.x > pivotalPosition.x && flickingID == internalID)
			{
				if(Time.timeScale > 0)
					moveSpeed = Mathf.Sign(moveDelta) * Mathf.Clamp
						(Mathf.Abs(snapPoints[indexOfSnapPoint].transform.position.x - pivotalPosition.x) * 0.1f, 
							Mathf.Abs(moveDelta) * 0.05f, Mathf.Abs(moveDelta));
				else
					moveSpeed = 0;

				pivotalPosition.x += moveSpeed;
				
				lookAtTarget.position = new Vector3(pivotalPosition.x, lookAtTarget.position.y, lookAtTarget.position.z); //Camera needs to be adjusted in paralel with the pivotalPoint. Otherwise sky is moving at about half the speed or so
				
				yield return null;
			}
		}
		else
		{
			while(snapPoints[indexOfSnapPoint].transform.position.x < pivotalPosition.x && flickingID == internalID)
			{
				if(Time.timeScale > 0)
					moveSpeed = Mathf.Sign(moveDelta) * Mathf.Clamp(Mathf.Abs(snapPoints[indexOfSnapPoint].transform.position.x - pivotalPosition.x) * 0.1f, 
					                                                Mathf.Abs(moveDelta) * 0.05f, Mathf.Abs(moveDelta));
				else
					moveSpeed = 0;

				pivotalPosition.x += moveSpeed;

				lookAtTarget.position = new Vector3(pivotalPosition.x, lookAtTarget.position.y, lookAtTarget.position.z); //Camera needs to be adjusted in paralel with the pivotalPoint. Otherwise sky is moving at about half the speed or so

				
				yield return null;
			}
		}

		// The loop may overshoot, so this puts x exactly on the target. It is skipped if a newer
		// flick or a settle cancelled this one.
		if(flickingID == internalID)
		{
			pivotalPosition.x = snapPoints[indexOfSnapPoint].transform.position.x;

			lookAtTarget.position = new Vector3(pivotalPosition.x, lookAtTarget.position.y, lookAtTarget.position.z);
			
			GameObject.FindWithTag("Caterpillar").SendMessage("cameraDragged");
			
			if(snapPoints[indexOfSnapPoint].name == "CameraSnapPoint-Paint")
				StartCoroutine(trackTimeSpentInPaintArea());
			
			if(snapPoints[indexOfSnapPoint].name == "CameraSnapPoint-Music"){
				gameObject.SendMessage("cameraAndMusicArea",true);
			}
			else{
				gameObject.SendMessage("cameraAndMusicArea",false);
			}
			
			currentSnapPointName = snapPoints[indexOfSnapPoint].name;
		}

		isInSettlingProcess = false;

		print ("FlickEnd");
	}

	public void InterruptTouchGesture()
	{
		Debug.Log("InterruptTouchGesture");

		// Clears ownership first. TouchGestureEnd with null skips the finger check and always
		// settles.
		fingerTravelledInX = 0;
		gestureTouchID = -1;
		TouchGestureEnd(null);
	}


	/// <summary>
	/// Holding at the right edge builds positive time and shifts to the right neighbour; the left
	/// edge builds negative time and shifts left. A touch that begins inside an edge band is
	/// ignored until the finger first leaves the band.
	/// </summary>
	public IEnumerator draggingCaterpillar(ArgumentTouch argumentTouch) //Best called inside TouchGestureBegin
	{
		settleToSnapPointID++; 
		flickingID++; //This prevents the camera starting to drag around, while doing something else

		if(!cameraDraggingEnabled) yield break;

		smoothTime = initSmoothTime * 0.2f;

		float heldOnTheEdgeTime = 0;
		float fingerPosOnScreenToTimeValue = 0;
		
		float leftScreenEdgePoint = Screen.height * 0.15f;
		float rightScreenEdgePoint = Screen.width - leftScreenEdgePoint;

		bool readXPosStarted = true;
		if(argumentTouch.touch.position.x < leftScreenEdgePoint || argumentTouch.touch.position.x > rightScreenEdgePoint)
			readXPosStarted = false;

		while(argumentTouch.touch.phase != TouchPhase.Ended) 
		{
			fingerPosOnScreenToTimeValue = 0;
			if(argumentTouch.touch.position.x < leftScreenEdgePoint) fingerPosOnScreenToTimeValue = -1.0f;
			if(argumentTouch.touch.position.x > rightScreenEdgePoint) fingerPosOnScreenToTimeValue = 1.0f;
			
			if(fingerPosOnScreenToTimeValue == 0) heldOnTheEdgeTime = 0;
			heldOnTheEdgeTime += fingerPosOnScreenToTimeValue * Time.deltaTime;
			
			// Reset while CaterpillarAI.snapping is set, so no shift starts during snapping.
			if(CaterpillarAI.snapping) heldOnTheEdgeTime = 0;

			if(readXPosStarted)
			{
				if(heldOnTheEdgeTime > (screenDragWaitingTime))
				{
					StartCoroutine(shiftCamera(-1));
					heldOnTheEdgeTime = 0;
					// Waits for the shift to finish before another can start.
					yield return new WaitForSeconds(screenDragDuration);
				}
				if(heldOnTheEdgeTime < -screenDragWaitingTime)
				{
					StartCoroutine(shiftCamera(1));
					heldOnTheEdgeTime = 0;
					yield return new WaitForSeconds(screenDragDuration);
				}
			}
			else
			{
				if(fingerPosOnScreenToTimeValue == 0)
					readXPosStarted = true;
			}

			yield return null;
		}
		smoothTime = initSmoothTime;
	}

	public float screenDragWaitingTime = 0.25f;
	public float screenDragDuration = 0.5f;
	/// <summary>
	/// Has no cancel ID; the final assignments place the pivot and the look-at target exactly on
	/// the snap point.
	/// </summary>
	public IEnumerator shiftCamera(int dir)
	{
		Debug.LogWarning("ShiftCamera");
		isInPaintArea = false;

		int snapPointIndex = indexOfSnapPoint(dir);

		Vector3 pivotInitPos = pivotalPosition;
		Vector3 pivotTargetPos = snapPoints[snapPointIndex].transform.position;
		Vector3 pivotChangeInPosition = pivotTargetPos - pivotInitPos;


		Vector3 lookAtTargetInitPos = lookAtTarget.position;
		Vector3 lookAtTargetTargetPos = lookAtTargetSnapPoints[snapPointIndex].transform.position;
		Vector3 lookAtTargetChangeInPos = lookAtTargetTargetPos - lookAtTargetInitPos;


		float time = 0;
		while(time < screenDragDuration)
		{
			pivotalPosition = Tween.QuadInOut(time, pivotInitPos, pivotChangeInPosition, screenDragDuration);
			lookAtTarget.position = Tween.QuadInOut(time, lookAtTargetInitPos, lookAtTargetChangeInPos, screenDragDuration);

			time += Time.deltaTime;

			yield return null;	
		}

		if(snapPoints[snapPointIndex].name == "CameraSnapPoint-Music"){
			gameObject.SendMessage("cameraAndMusicArea",true);
		}
		else{
			gameObject.SendMessage("cameraAndMusicArea",false);
		}
		
		currentSnapPointName = snapPoints[snapPointIndex].name;

		pivotalPosition = pivotTargetPos;
		lookAtTarget.position = lookAtTargetTargetPos;
	}

	public void focusOn(Vector3 targetPos)
	{
		if(!cameraDraggingEnabled) return;

		if(CaterpillarAI.currentActivity == "ChasingBall") return;

		StartCoroutine(settleToSnapPoint(indexOfSnapPointClosestTo(targetPos)));
	}

	public void enableDragging(bool b)
	{
		cameraDraggingEnabled = b;
	}

	public int indexOfSnapPointClosestTo(Vector3 targetPos)
	{
		float closestDistance = Mathf.Infinity;
		int indexOfSnapPoint = -1; //This is what we are looking for!
		float diff = default(float);

		//Finds snapPoint closest to the targetPos
		for(int i = 0; i < snapPoints.Length; i++)
		{
			diff = Mathf.Abs(targetPos.x - snapPoints[i].transform.position.x);
			if(diff < closestDistance)
			{
				closestDistance = diff;
				indexOfSnapPoint = i;
			}
		}

		return indexOfSnapPoint;
	}

	/// <summary>
	/// Points exactly at pivotalPosition.x are excluded from the sided searches. If no point lies
	/// on the requested side it falls back to the nearest point overall, and it returns -1 only
	/// when there are no snap points.
	/// </summary>
	public int indexOfSnapPoint(float sign) //If positive - closest snapPoint on the left, negative - closest snapPoint on the right
	{
		float closestDistance = Mathf.Infinity;
		float diff = default(float);
		int indexOfSnapPoint = -1; //This is what we are looking for!
	
		if(sign > 0)
		{
			for(var i = 0; i < snapPoints.Length; i++)
			{
				diff = Mathf.Abs(pivotalPosition.x - snapPoints[i].transform.position.x);
				
				if(diff < closestDistance)
				if(snapPoints[i].transform.position.x < pivotalPosition.x)
				{
					indexOfSnapPoint = i;
					closestDistance = diff;
				}
			}

			if(indexOfSnapPoint >= 0) return indexOfSnapPoint;
			sign = 0;
		}
		closestDistance = Mathf.Infinity;
		if(sign < 0)
		{
			for(var i = 0; i < snapPoints.Length; i++)
			{
				diff = Mathf.Abs(pivotalPosition.x - snapPoints[i].transform.position.x);
				
				if(diff < closestDistance)
				if(snapPoints[i].transform.position.x > pivotalPosition.x)
				{
					indexOfSnapPoint = i;
					closestDistance = diff;
				}
			}

			if(indexOfSnapPoint >= 0) return indexOfSnapPoint;
			sign = 0;
		}

		closestDistance = Mathf.Infinity;

		if(sign == 0)
		{
			for(var i = 0; i < snapPoints.Length; i++)
			{
				diff = Mathf.Abs(pivotalPosition.x - snapPoints[i].transform.position.x);
				
				if(diff < closestDistance)
				{
					indexOfSnapPoint = i;
					closestDistance = diff;
				}
			}
		}

		return indexOfSnapPoint;
	}

	/// <summary>
	/// Same search as indexOfSnapPoint, but around pos instead of the pivot.
	/// </summary>
	public int indexOfSnapPointRelativeTo(float sign, Vector3 pos) //If positive - closest snapPoint on the left, negative - closest snapPoint on the right
	{
		float closestDistance = Mathf.Infinity;
		float diff = default(float);
		int indexOfSnapPoint = -1; //This is what we are looking for!
		
		if(sign > 0)
		{
			for(var i = 0; i < snapPoints.Length; i++)
			{
				diff = Mathf.Abs(pos.x - snapPoints[i].transform.position.x);
				
				if(diff < closestDistance)
					if(snapPoints[i].transform.position.x < pos.x)
					{
						indexOfSnapPoint = i;
						closestDistance = diff;
					}
			}
			
			if(indexOfSnapPoint >= 0) return indexOfSnapPoint;
			sign = 0;
		}
		closestDistance = Mathf.Infinity;
		if(sign < 0)
		{
			for(var i = 0; i < snapPoints.Length; i++)
			{
				diff = Mathf.Abs(pos.x - snapPoints[i].transform.position.x);
				
				if(diff < closestDistance)
					if(snapPoints[i].transform.position.x > pos.x)
					{
						indexOfSnapPoint = i;
						closestDistance = diff;
					}
			}
			if(indexOfSnapPoint >= 0) return indexOfSnapPoint;
			sign = 0;
		}
		
		closestDistance = Mathf.Infinity;
		
		if(sign == 0)
		{
			for(var i = 0; i < snapPoints.Length; i++)
			{
				diff = Mathf.Abs(pos.x - snapPoints[i].transform.position.x);
				
				if(diff < closestDistance)
				{
					indexOfSnapPoint = i;
					closestDistance = diff;
				}
			}
		}
		
		return indexOfSnapPoint;
	}




	bool isInPaintArea;

	[System.NonSerialized]
	public static float timeSpentInPaintArea = 0;

	int trackTimeSpentInPaintAreaID = 0;
	/// <summary>
	/// Accumulates the static timeSpentInPaintArea and reports every 15 s, resetting to 0; any
	/// remainder carries over after leaving the area. It stops when isInPaintArea is cleared
	/// elsewhere or a newer tracker starts.
	/// </summary>
	public IEnumerator trackTimeSpentInPaintArea()
	{
		isInPaintArea = true;
		trackTimeSpentInPaintAreaID++;
		int internalID = trackTimeSpentInPaintAreaID;

		while(isInPaintArea && trackTimeSpentInPaintAreaID == internalID)
		{
			timeSpentInPaintArea += Time.deltaTime;
			
			if(timeSpentInPaintArea > 15)
			{
				timeSpentInPaintArea = 0;
				var namedEvent = new AnalyticsEvent("TimeTracking");	
				namedEvent.Add("ActivityName", "Painting");
				
				AnalyticsSender.Instance.SendEvent(namedEvent);
			}

			yield return null;
		}
	}
}
