/*
 * Controls a dragonfly that sits in a treasure box, rises out of it to hover at the centre of the
 * camera view, and then wanders between random points above the pond's water mesh, now and then
 * landing on a free snap point handed out by PondAreaContentManager. Awake caches the mesh, spawn
 * transform, animation and manager, so it must run before initialize or flyAround. The looping
 * coroutines (flyAround, rotateTo and the sound fades) each bump a shared counter when started; an
 * older run sees the mismatch and stops, so only the newest of each kind drives the fly.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class DragonFly : MonoBehaviour
{
	/// <summary>
	/// Holds local-space vertices: sampled points are turned into world space through fishSpawn.
	/// </summary>
	private Mesh waterMesh;
	private Transform fishSpawn;
	public float minFlightHeight = 3;
	public float maxFlightHeight = 8;
	public Vector3 localPosInTreasureChest;
	public float scaleInTreasureChest = 1;
	public float yRotInTreasureChest = -137;
	
	private Animation anim;
	
	private PondAreaContentManager pondAreaContentManagerScript;
	
	/// <summary>
	/// Run counters: starting a coroutine increments its counter, and older runs compare against
	/// their saved copy to know they were superseded.
	/// </summary>
	private int flyAroundID = 0;
	private int rotateToID = 0;
	private int fadeID = 0;
	
	public virtual void Awake ()
	{
		GameObject waterBaseAndIsland = GameObject.Find("WaterbaseAndIsland");
		anim = GetComponent<Animation>();
		// Puts the sine clip on layer 1, above the default layer 0 where the fly and idle clips
		// are crossfaded.
		anim["DragonflySine"].layer = 1;
		
		if(waterBaseAndIsland != null)
		{
			GameObject fishSpawnMesh = ObjectFinding.FindInChildren(waterBaseAndIsland, "FishSpawnMesh");
			
			if(fishSpawnMesh != null)
			{
				waterMesh = (fishSpawnMesh.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
				fishSpawn = fishSpawnMesh.transform;
			}
		}
		
		pondAreaContentManagerScript = 
			GameObject.Find("WaterbaseAndIsland").GetComponent(typeof(PondAreaContentManager)) as PondAreaContentManager;
	}
	
	// Initializes a fly - e. g. if it was just dizmantled from a treasure box
	public virtual void initialize ()
	{
		// A local point on the water mesh is moved into world space, then lifted by a random
		// height, e.g. 3 to 8 units with the default range.
		transform.position = fishSpawn.TransformPoint(Geometry.RandomPointOnMesh(waterMesh)) +
								Vector3.up * Random.Range(minFlightHeight, maxFlightHeight);
		
		StartCoroutine(flyAround());
		// DontRequireReceiver means no error is raised if no component on this object handles
		// autoLightOn.
		gameObject.SendMessage("autoLightOn", PondAreaContentManager.firefliesAmount, SendMessageOptions.DontRequireReceiver);	
	}
	
	// Positions fly in treasure box - e. g. when the treasure box is is being intitialized
	// A fly does only need to know what treasure box he is in, when (the lid is being opened)
	// and when he is being taken out by the player - other than that, this class communicates
	// with the treasure box.
	public virtual void positionInBox(Transform treasureBoxTransfrom)
	{
		transform.position = treasureBoxTransfrom.TransformPoint(localPosInTreasureChest);
		transform.localEulerAngles = new Vector3(0, yRotInTreasureChest, 0);
		transform.localScale = Vector3.one * scaleInTreasureChest;
	}
	
	public virtual IEnumerator animateOutOfTreasureBox()
	{
		// Starting at one frame's delta means the first frame already shows motion.
		float time = Time.deltaTime;
		Vector3 startPosition = transform.position;
		Vector3 targetPosition = startPosition + Vector3.up * 0.6f;
		float duration = 1.0f;
		
		while(time < 1.0f)
		{
			transform.position = Tween.QuadOut(time, startPosition, 
					targetPosition-startPosition, duration);
			
			// Scale grows from the box scale to 1, e.g. 0.5 plus a change of 0.5.
			transform.localScale = Tween.QuadIn(time, Vector3.one * scaleInTreasureChest, 
					Vector3.one * (1 - scaleInTreasureChest), duration);
			
			time += Time.deltaTime;
			yield return null;
		}
		
		transform.localScale = Vector3.one; // make sure it's exactly 1
		anim.Play("DragonflySine");
		
		time = Time.deltaTime;
		startPosition = transform.position;	// update for changement in y
		duration = 1.5f;
		
		while(time < duration)
		{
			// Recomputed every frame so the target follows any camera movement during the flight.
			targetPosition = getCameraPresentationPos();
					
			transform.position = 
				Tween.QuadInOut(time, startPosition, targetPosition-startPosition, duration);
			
			transform.position = new Vector3(transform.position.x, Tween.QuadInOut( time, startPosition.y, (targetPosition-startPosition).y, duration),transform.position.z);
			transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
			// Yaw goes from the box rotation to an absolute -167 degrees; with the default -137
			// that is a change of -30 over 1.5 seconds.
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, Tween.QuadInOut(time, yRotInTreasureChest,
														-167 - yRotInTreasureChest, duration), transform.eulerAngles.z);
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
			
			time += Time.deltaTime;
			yield return null;
		}
		
		time = 0;
		
		gameObject.SendMessage("autoLightOn", PondAreaContentManager.firefliesAmount, SendMessageOptions.DontRequireReceiver);
		
		while(time < (1.5f))
		{
			transform.position = getCameraPresentationPos();	// keep updating position in case the player moves around
			time += Time.deltaTime;
			yield return null;
		}
		
		StartCoroutine(flyAround());
	}
	
	public virtual Vector3 getCameraPresentationPos()
	{
		// The z of 17 is the distance in front of the camera at which the screen centre is placed.
		return Camera.main.ScreenToWorldPoint(new Vector3(Screen.width*0.5f, Screen.height*0.5f, 17));
	}
	
	// Animates random choosing of locations above the water mesh
	public virtual IEnumerator flyAround()
	{
		GetComponent<Collider>().enabled = true;
		
		// Incrementing here stops any earlier flyAround loop, e.g. one still running when
		// OnFingerDown starts another.
		flyAroundID++;
		int internalID = flyAroundID;
		
		Vector3 startPosition;
		Vector3 targetPosition = default(Vector3);
		Vector3 changeInPosition;
		float distance;
		float time;
		
		GameObject dragonflySnap = null;
		
		anim.Play("DragonflySine");
		
		while(flyAroundID == internalID)
		{
			time = 0;
			transform.parent = null;
			transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
			startPosition = transform.position;
			
			// 1 of 5 odds, to land on a field flower instead of in the air
			bool isTargetReed = (Random.Range(0, 5) == 1);
			
			if(!isTargetReed)
				targetPosition = fishSpawn.TransformPoint(Geometry.RandomPointOnMesh(waterMesh)) + 
									Vector3.up * Random.Range(minFlightHeight, maxFlightHeight);
			else
			{
				dragonflySnap = pondAreaContentManagerScript.getEmptyFlySnapPoint();
				
				if(dragonflySnap != null)
				{
					// Claiming the point before flying there keeps another fly from picking it.
					pondAreaContentManagerScript.claimSnapPoint(dragonflySnap);
					targetPosition = dragonflySnap.transform.position;
				}
				else
					isTargetReed = false;
			}
			
			changeInPosition = targetPosition - startPosition;
			
			// Flight time grows with distance at 0.2 seconds per unit, so a 10-unit hop takes 2
			// seconds.
			distance = changeInPosition.magnitude * 0.2f;
			
			StartCoroutine(rotateTo(targetPosition));
			
			anim["DragonflySine"].enabled = true;
			anim.Play("DragonflySine");
			anim.CrossFade("DragonflyFly");
			transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, transform.localEulerAngles.z);
			
			StartCoroutine(fadeInSoundLoop());
			
			// Also checks the counter each frame so a newer flyAround can cut this flight short.
			while(time < distance && flyAroundID == internalID)
			{
				transform.position = Tween.QuadInOut(time, startPosition, changeInPosition, distance);
				
				time += Time.deltaTime;
				yield return null;
			}
			
			if(flyAroundID != internalID)
			{
				// A claimed point is handed back when this run is superseded, so it does not stay
				// reserved.
				if(isTargetReed)
					pondAreaContentManagerScript.freeUpSnapPoint(dragonflySnap);
				yield break;
			}
			
			if(isTargetReed)
			{
				// Rewinds and samples the sine clip so the fly rests in its base pose before the
				// clip is disabled.
				anim["DragonflySine"].time = 0;
				anim.Sample();
				anim["DragonflySine"].enabled = false;
				anim.CrossFade("DragonflyIdle");
				
				// Parenting keeps the fly attached to the snap point while it sits there for 5
				// seconds.
				transform.parent = dragonflySnap.transform;
				transform.localPosition = Vector3.zero;
				
				StartCoroutine(fadeOutSoundLoop());
				yield return new WaitForSeconds(5);
				
				pondAreaContentManagerScript.freeUpSnapPoint(dragonflySnap);
			}
			
			// Waits one frame before choosing the next target.
			yield return null;
		}
	}
	
	public virtual IEnumerator rotateTo(Vector3 targetPos)
	{
		rotateToID++;
		int internalID = rotateToID;
		
		// Start and end yaw go through the same conversion, so their difference is measured in one
		// range.
		float startYRotation = Geometry.EulerAngleToHumanAngle(transform.eulerAngles.y);
		// set rotation to instant
		transform.LookAt(targetPos);
		transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
		float changeInYRotation = 
			Geometry.EulerAngleToHumanAngle(transform.eulerAngles.y) - startYRotation;
		
		
		// Takes the shorter way round: a change of 300 degrees becomes -60.
		if(Mathf.Abs(changeInYRotation) > (180))
			changeInYRotation += Mathf.Sign(changeInYRotation) * (-360);
		
		// Turns over 0.6 seconds with QuadIn, starting one frame in.
		float time = Time.deltaTime;
		float duration = 0.6f;
		
		while(time < duration && rotateToID == internalID)
		{
			transform.eulerAngles = new Vector3(transform.eulerAngles.x,
				Tween.QuadIn(time, startYRotation, changeInYRotation, duration),
				transform.eulerAngles.z);
			
			time += Time.deltaTime;
			yield return null;
		}
		
		// Sets the exact final yaw only if no newer rotateTo took over.
		if(rotateToID == internalID)
		transform.eulerAngles = new Vector3(transform.eulerAngles.x,
			startYRotation + changeInYRotation,
			transform.eulerAngles.z);
	}
	
	public virtual void OnFingerDown()
	{
		// A touch restarts the wander, so a new target is picked at once.
		StartCoroutine(flyAround());
	}
	
	public virtual IEnumerator fadeInSoundLoop()
	{
		// Fade in and fade out share one counter, so starting either one cancels a fade still
		// running.
		fadeID++;
		int internalID = fadeID;
		
		AudioSource aSource = GetComponent<AudioSource>();
		float startVolume = aSource.volume;
		float changeInVolume = 1 - startVolume;
		
		float time = 0;
		float duration = 0.4f;
		
		// Playback starts before the ramp, so the loop is heard from the current volume upwards.
		aSource.Play();
		
		while(internalID == fadeID && time < duration)
		{
			// Ramps linearly from the current volume to 1 over 0.4 seconds.
			aSource.volume = Tween.Linear(time, startVolume, changeInVolume, duration);
			time += Time.deltaTime;
			yield return null;
		}
		
		if(internalID == fadeID)
			aSource.volume = 1;
	}
	
	public virtual IEnumerator fadeOutSoundLoop()
	{
		fadeID++;
		int internalID = fadeID;
		
		AudioSource aSource = GetComponent<AudioSource>();
		float startVolume = aSource.volume;
		float changeInVolume = -startVolume;
		
		float time = 0;
		float duration = 0.1f;
		
		while(internalID == fadeID && time < duration)
		{
			// Ramps linearly from the current volume down to 0 over 0.1 seconds.
			aSource.volume = Tween.Linear(time, startVolume, changeInVolume, duration);
			time += Time.deltaTime;
			yield return null;
		}
		
		if(internalID == fadeID)
		{
			// The source is stopped only after the fade finishes, and only if no newer fade has
			// started.
			aSource.volume = 0;
			aSource.Stop();
		}
	}
}
