/*
 * Lets the player drag a watering can that snaps to nearby watering targets, pours while tilted
 * toward them and flies back home when released. Finger down collects the tagged snap points and
 * their WateringCanPosition children, starts the particle coroutine and disables the collider.
 * Each drag either follows the touch or blends toward the closest snap point, messages targets as
 * watering starts and ends, and drives the loop sound from wateringTime. Finger up or disabled
 * input runs drop, whose dropID bump stops the particle loop and any older drop, and
 * wateringTargetTapped replays the same sequence with a synthetic touch.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class WateringCan : MonoBehaviour{

	public GameObject[] snapPoints;
	/// <summary>
	/// Parallel to snapPoints: entry i is the world position of that point's WateringCanPosition
	/// child, rebuilt by fillSnapPositions on every grab.
	/// </summary>
	public Vector3[] snapPositions;
	/// <summary>
	/// Snap points in this list accept a touch however far below them it is; others need the touch
	/// above their screen y minus half the snap distance.
	/// </summary>
	public GameObject[] snapPointsWithBottomForgiveness;
	public Vector3 liftEulerAngles = new Vector3(0,-128,0);
	/// <summary>
	/// Starts as a fraction of screen height and Start turns it into pixels, e.g. 0.125 on an
	/// 800-pixel screen gives 100 pixels and snapSqrDistance 10000.
	/// </summary>
	public float snapDistance = 0.125f;
	private int closestSnapPointIndex;
	private float snapSqrDistance;
	
	private Vector3 targetEulerAngles;
	private Vector3 currentEulerAngles;
	private Vector3 targetPosition;
	private float smoothTime = 0.3f;
	private float velocityX = 0.0f;
	private float velocityY = 0.0f;
	private Vector3 velocity = Vector3.zero;
	
	public ParticleSystem waterParticleSystem;
	public Transform waterParticleSystemTransform;
	private float targetSnapPointYPosition;
	
	private GameObject lastSnapPoint;
	
	private float dragTime;
	
	private Vector3 canInitPosition;
	private Vector3 canInitEulerAngles;
	
	private AudioSource aSource;
	public AudioClip beginSound;
	public AudioClip loopSound;
	public AudioClip endSound;
	public AudioClip pickUpSound;
	
	public float wateringTime;
	/// <summary>
	/// Incremented on every grab; a running wateringTargetTapped stops steering the can once it
	/// sees the value change.
	/// </summary>
	public int wateringTargetTappedID = 0;
	/// <summary>
	/// Incremented on every grab and every drop; the emitParticles and drop loops keep running only
	/// while the value they captured still matches.
	/// </summary>
	private int dropID = 0;
	
	/// <summary>
	/// Squared pixel distance to the nearest accepted snap point, reset and filled by
	/// getClosestSnapPointIndex and read by the drag as its blend weight.
	/// </summary>
	private float smallestDist = Mathf.Infinity;
	
	

	
	public virtual void Start ()
	{
		aSource = ((AudioSource)GetComponent(typeof(AudioSource)));
		// The square is taken from the fraction before the next line overwrites snapDistance with
		// pixels, so these two lines must stay in this order.
		snapSqrDistance = Screen.height * snapDistance * (Screen.height * snapDistance);
		snapDistance = Screen.height * snapDistance;
		canInitPosition = transform.position;
		canInitEulerAngles = transform.eulerAngles;
	}
	
	public virtual void OnFingerDown ( ArgumentTouch argumentTouch  )
	{
		wateringTargetTappedID++;
		dropID++;
		snapPoints = GameObject.FindGameObjectsWithTag("WateringCanSnapPoints");
		fillSnapPositions();
		StartCoroutine(emitParticles());
		GetComponent<Collider>().enabled = false;
		// Drop sets the tag to Untagged, not back to whatever tag the can had before.
		gameObject.tag = "DraggedObject";
		dragTime = 0;
		GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("lookAtObjectOfInterest",transform);
		aSource.volume = 1;
		aSource.PlayOneShot(pickUpSound, 1);
	}

	
	public virtual void OnFingerDrag ( ArgumentTouch argumentTouch  )
	{
		Vector3 initPos = transform.position;
		
		float dist = -Camera.main.transform.position.z + 2f;
		
		float yValNormalised = argumentTouch.touch.position.y / Screen.height;
		// Maps touch height to a world z clamped to -3..3, so z only changes between about 35% and
		// 56% of screen height; e.g. at 40% it is 0.15 × 28.6 − 6 ≈ −1.71.
		float newDestinationZ = (yValNormalised-0.25f) * 10f * 2.86f - 6f;
		newDestinationZ = Mathf.Clamp(newDestinationZ, -3f, 3f);
		// Turns that z into the depth from the camera that ScreenToWorldPoint expects.
		dist = newDestinationZ - Camera.main.transform.position.z;
		
		Vector3 turnGlobalCoords = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x,argumentTouch.touch.position.y, dist));
		
		if(turnGlobalCoords.y < 1.612f)
		turnGlobalCoords.y = 1.612f;
		
		currentEulerAngles = transform.eulerAngles;
        closestSnapPointIndex = getClosestSnapPointIndex(argumentTouch.touch.position);
		float estimatedT;
		Vector3 snapPointPosition;
		if((closestSnapPointIndex == -1))
		{
			// Off target, the yaw goal becomes ±110° with the sign of the current yaw, the tilt
			// goal becomes 0, and the last target is told watering stopped on every such frame,
			// because lastSnapPoint is not cleared.
			targetEulerAngles = new Vector3(0,Mathf.Sign((Geometry.EulerAngleToHumanAngle(currentEulerAngles.y)))*110f,0);
			targetSnapPointYPosition = 0;
			if((lastSnapPoint != null))
			lastSnapPoint.SendMessage("wateringCanFinishedWateringMe");
			transform.position = Vector3.SmoothDamp(transform.position, turnGlobalCoords, ref velocity, 0.067f);
			wateringTime -= Time.deltaTime;
		}
		else
		{
			// Weight is 1 at the snap point and 0 at the edge of the snap radius; e.g. 50 pixels
			// away with snapSqrDistance 10000 gives 1 − 2500/10000 = 0.75.
			estimatedT = (1-(smallestDist/snapSqrDistance));
			transform.position = Tween.Linear(estimatedT, turnGlobalCoords, snapPositions[closestSnapPointIndex]-turnGlobalCoords, 1f);
			snapPointPosition = snapPositions[closestSnapPointIndex];
			// z is blended a second time from the already blended value, so at weight 0.75 the
			// remaining z gap shrinks to 1/16 instead of 1/4.
			transform.position = new Vector3(transform.position.x,transform.position.y, Tween.Linear(estimatedT, transform.position.z, snapPointPosition.z-transform.position.z, 1f));
			// LookAt only supplies the aim angles, with 15° more pitch for pouring; the old
			// rotation is restored so the damping below turns the can gradually.
			transform.LookAt(snapPoints[closestSnapPointIndex].transform, Vector3.up);
			targetEulerAngles = transform.eulerAngles;
			targetEulerAngles.x = (targetEulerAngles.x)+(15f);
			
			transform.eulerAngles = (currentEulerAngles);
			// Smooths from where the can was at the start of this frame toward the blended target,
			// sharing the velocity used by the off-target branch.
			transform.position = Vector3.SmoothDamp(initPos, transform.position, ref velocity, 0.1f);
			
			targetSnapPointYPosition = snapPoints[closestSnapPointIndex].transform.position.y;
			// Only once the yaw is within 2.5° of the aim does the target hear it is being
			// watered, always with the value 1.
			if(Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, targetEulerAngles.y)) < 2.5f)
			snapPoints[closestSnapPointIndex].SendMessage("wateringCanIsWateringMe",1f);
			// Moving straight from one target to another tells the old one that watering stopped.
			if(((lastSnapPoint != null) && (lastSnapPoint != snapPoints[closestSnapPointIndex])))
			{
				lastSnapPoint.SendMessage("wateringCanFinishedWateringMe");
			}
			wateringTime += Time.deltaTime;
			lastSnapPoint = snapPoints[closestSnapPointIndex];
		}
		
		// Pitch and yaw are damped separately over 0.3 seconds, each with its own velocity, and
		// roll is then forced to 0.
		var currentRotationX= Mathf.SmoothDampAngle(transform.eulerAngles.x, targetEulerAngles.x, ref velocityX, smoothTime);
	    transform.eulerAngles = new Vector3(currentRotationX, transform.eulerAngles.y, transform.eulerAngles.z);
		
		
		var currentRotationY= Mathf.SmoothDampAngle(transform.eulerAngles.y, targetEulerAngles.y, ref velocityY, smoothTime);
	    transform.eulerAngles = new Vector3(transform.eulerAngles.x, currentRotationY, transform.eulerAngles.z);
		
		
	    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0f);
		
		// wateringTime rises by frame time over a target and falls elsewhere, clamped to 0..1;
		// e.g. after 0.5 s over a target the loop plays at 0.15 volume, and it stops only once the
		// value decays to 0.
		wateringTime = Mathf.Clamp(wateringTime, 0, 1);
		if(wateringTime > 0)
		{
			if(!aSource.isPlaying)
			aSource.Play();
			aSource.volume = (wateringTime)*(0.3f);
		}
		else
		{
			if(aSource.isPlaying)
			aSource.Stop();
		}
		
	}

	
	public virtual void OnFingerUp ( ArgumentTouch argumentTouch  )
	{
		StartCoroutine(drop());
	}
	
	public virtual void inputDisabled (  )
	{
		StartCoroutine(drop());
	}
	
	/// <summary>
	/// Steers the can for up to 2 seconds by sending a synthetic touch at the target's screen
	/// position through the normal down, drag and up handlers.
	/// </summary>
	public virtual IEnumerator wateringTargetTapped ( Transform targetTransform  )
	{
		float time = 0;
		ArgumentTouch fakeTouch = new ArgumentTouch();
		fakeTouch.touch = new ArtificialTouch();
		fakeTouch.touch.position = Camera.main.WorldToScreenPoint(targetTransform.position);
		OnFingerDown(fakeTouch);
		
		// The collider stays enabled during this automatic pour, unlike during a manual drag.
		GetComponent<Collider>().enabled = true;
		
		// A real grab or another tap increments wateringTargetTappedID, which ends the loop and
		// skips the closing OnFingerUp.
		int internalID = wateringTargetTappedID;
        while((time < 2f) && (wateringTargetTappedID == internalID))//keep dragging the can while game overrides control
		{
			OnFingerDrag(fakeTouch);
			time += Time.deltaTime;
			yield return null;
		}
		if(wateringTargetTappedID == internalID)
		OnFingerUp(fakeTouch);
		
	}
	
	/// <summary>
	/// Returns the can home in two legs at 20 units per second: first half the way while rising on
	/// a quad-out curve, then the rest while falling on a quad-in curve and turning its yaw back.
	/// </summary>
	public virtual IEnumerator drop (  )
	{
		print("Watering can dropped");
		
		gameObject.tag = "Untagged";
		// A newer grab or drop changes dropID, which halts this run wherever it is and also ends
		// emitParticles.
		dropID += 1;
		int internalID = dropID;
		
		if(aSource.isPlaying)
		{
			aSource.Stop();
			aSource.PlayOneShot(endSound);
		}
		if( ((GameData.day <= 0) && GameData.caterpillarIsReadyToSleep))
		GameObject.FindGameObjectWithTag("GameData").SendMessage("introduceSleepingArea");
		
		
		Vector3 eulerAngles = transform.eulerAngles;
		eulerAngles.x = 0;
		transform.eulerAngles = eulerAngles;
		
		
		eulerAngles = transform.eulerAngles;
		eulerAngles.z = 0;
		transform.eulerAngles = eulerAngles;
		
		GetComponent<Collider>().enabled = true;
		
		float time = Time.deltaTime;
		Vector3 startValue = transform.position;
		Vector3 targetValue = canInitPosition;
		Vector3 changeInValue = targetValue - startValue;
		float duration = changeInValue.magnitude/20f;
		
		
		float startYAngle;
		
		float changeInYAngle;
		
		// Duration already came from the true offset; the y change is now replaced by a rise of 5
		// minus the start height, limited to 0..2, e.g. from y 3.5 the can rises 1.5 and from 5 or
		// above not at all.
		changeInValue.y = Mathf.Clamp(5f-startValue.y, 0, 2f);
		
		while((time < (duration * 0.5f)) && (dropID == internalID))
		{
			transform.position = Tween.Linear(time, startValue, (changeInValue * 0.5f), duration * 0.5f);
			float transformPosY = Tween.QuadOut(time, startValue.y, changeInValue.y, duration * 0.5f);
			Vector3 position = transform.position;
			position.y = transformPosY;
			transform.position = position;
			time += Time.deltaTime;
			yield return null;
		}
		
		// The second leg starts from the end of the first leg's tweens rather than from where the
		// last frame left the can.
		Vector3 midPoint = Tween.Linear(0.5f, startValue, changeInValue, 1f);
		startValue.y = Tween.QuadOut(1f, startValue.y, changeInValue.y, 1f);
		startValue.x = midPoint.x;
		startValue.z = midPoint.z;
		
		changeInValue = targetValue - startValue;
		time = 0;
		duration =  changeInValue.magnitude / 20f;
		startYAngle = Geometry.EulerAngleToHumanAngle(transform.eulerAngles.y);
		changeInYAngle = Geometry.EulerAngleToHumanAngle(canInitEulerAngles.y) - startYAngle;
		
		// Takes the short way around: a yaw change of 270 becomes −90, and −250 becomes 110.
		if(Mathf.Abs(changeInYAngle) > 180f)
		changeInYAngle = Mathf.Sign(changeInYAngle) * (Mathf.Abs(changeInYAngle) - 360f);
		
		while((time < duration) && (dropID == internalID))
		{
			transform.position = Tween.Linear(time, startValue, changeInValue, duration);
			float transformPosY = Tween.QuadIn(time, startValue.y, (canInitPosition.y-startValue.y), duration);
			Vector3 position = transform.position;
			position.y = transformPosY;
			transform.position = position;
			
			float transformEulerAnglesY = Tween.QuadInOut(time, startYAngle, changeInYAngle ,duration);
			Vector3 currentAngles = transform.eulerAngles;
			currentAngles.y = transformEulerAnglesY;
			transform.eulerAngles = currentAngles;
			time += Time.deltaTime;
			yield return null;
		}
		
		// Only an uninterrupted drop snaps the can exactly home and tells the caterpillar to stop
		// looking at it.
		if(dropID == internalID)
		{
			transform.position = targetValue;
			transform.eulerAngles = canInitEulerAngles;
			GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("makeObjOfInterestNull");
		}
	}
	
	
	/// <summary>
	/// Each frame until dropID changes, lifetime is sqrt(2h/15) for the height h above the target
	/// (7.5 gives 1 second) and emission follows tilt, e.g. 32.5° gives 100 per second and 65° or
	/// more gives 200.
	/// </summary>
	public virtual IEnumerator emitParticles ()
	{
		print("Starting to emit new particles");
		int internalID = dropID;
		float waterPillarHeight;
		while((internalID == dropID))
		{
			waterParticleSystem.enableEmission = true;
			waterPillarHeight = waterParticleSystemTransform.position.y - targetSnapPointYPosition;
			waterParticleSystem.startLifetime = Mathf.Sqrt(Mathf.Abs(waterPillarHeight) * 2f/15f);
			waterParticleSystem.emissionRate = (Mathf.Clamp(transform.eulerAngles.x,0,65f)/65f)*200f;
			
			yield return null;
		}
		waterParticleSystem.emissionRate = 0;
		waterParticleSystem.enableEmission = false;
		print("Emmision end");
		
	}
	
	/// <summary>
	/// Returns the index of the accepted snap point nearest the touch on screen within
	/// snapSqrDistance, or −1, and leaves its squared distance in smallestDist.
	/// </summary>
	public virtual int getClosestSnapPointIndex ( Vector2 touchPos  )
	{
		Vector2 screenPos;
		smallestDist = Mathf.Infinity;
		float  dist;
		var  index = -1;
		int i=0;
		while(i<snapPoints.Length)
		{
			screenPos = Camera.main.WorldToScreenPoint(snapPoints[i].transform.position);
			dist = (touchPos - screenPos).sqrMagnitude;
			
			if(dist < smallestDist && dist < snapSqrDistance){
				if(indexOf(snapPoints[i], snapPointsWithBottomForgiveness) != -1)
				{
					index = i;
					smallestDist = dist;
				}
				else{
					// With a 100-pixel snap distance, a point at screen y 400 accepts only touches
					// above y 350.
					if(touchPos.y > screenPos.y - (snapDistance * 0.5f))
					{
						index = i;
						smallestDist = dist;
					}
				}
			}
			i+=1;
		}
		return index;
	}
	
	/// <summary>
	/// Each snap point needs a child named WateringCanPosition, because Find returns null when none
	/// exists and reading its position then fails.
	/// </summary>
	public virtual void fillSnapPositions (  )
	{
		snapPositions = new Vector3[snapPoints.Length];
		int i = 0;
		while(i<snapPoints.Length)
		{
			snapPositions[i] = snapPoints[i].transform.Find("WateringCanPosition").position;
			i+=1;
		}
	}
	
	/// <summary>
	/// Returns the first index holding the same object, or −1 when there is none.
	/// </summary>
	public virtual int indexOf ( GameObject go, GameObject[] array  )
	{
		int i = 0;
		while(i<array.Length)
		{
			if(array[i] == go)
			return i;
			i+=1;
		}
		return -1;
	}
	
	public virtual void OnFingerUpAsButton (  )
	{}
	
	public virtual void OnFingerOver (  )
	{}
	
	public virtual void OnFingerOverPassed (  )
	{}
}
