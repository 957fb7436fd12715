/*
 * Makes the fish surface at random points on a spawn mesh and leap out of the water when pressed.
 * Start finds the mesh under the water object and launches peekOut, which loops: it rises from
 * below, fades in, holds, then sinks and fades out. OnFingerDown runs jump, which stops the peek
 * loop, flips the fish upward, sends a splash once it falls below -1, dives and fades, then starts
 * peekOut again. The counters peekOutID and jumpID act as cancel tokens: each coroutine keeps its
 * own copy and stops once a newer call has bumped the counter.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Fish : MonoBehaviour
{
	public Renderer fishRenderer;
	public GameObject splash;
	public AudioClip splashOutSound;
	public AudioClip[] juggleSounds;
	
	private Animation anim;
	private Mesh waterMesh;
	private Transform fishSpawn;
	private Transform caterpillarTransform;
	
	/// <summary>
	/// Bumped by each peekOut and each jump, so only the most recent peek loop keeps running.
	/// </summary>
	private int peekOutID = 0;
	/// <summary>
	/// Bumped by each jump, so a new tap cancels a jump that is still in progress.
	/// </summary>
	private int jumpID = 0;
	
	public void  Start ()
	{
		anim = GetComponent<Animation>();
		
		GameObject go_waterSurface = GameObject.Find("WaterbaseAndIsland");
		
		if(go_waterSurface != null)
		{
			GameObject go_fishSpawnMesh = ObjectFinding.FindInChildren(go_waterSurface, "FishSpawnMesh");
			
			if(go_fishSpawnMesh != null)
			{
				// The spawn mesh is local to its object, so the points picked from it are later
				// converted with fishSpawn.TransformPoint.
				waterMesh = ((MeshFilter)go_fishSpawnMesh.GetComponent(typeof(MeshFilter))).mesh;
				fishSpawn = go_fishSpawnMesh.transform;
				caterpillarTransform = GameObject.FindGameObjectWithTag("Caterpillar").transform;
				
				StartCoroutine(peekOut());
			}
		}
	}
	
	public IEnumerator  peekOut ()
	{
		peekOutID++;
		int internalID = peekOutID;
		
		while(true)
		{	
			//pick random location onmesh, and rotate it towards the island
			Vector3 peekPosition = fishSpawn.TransformPoint(Geometry.RandomPointOnMesh(waterMesh));
			
			// Pitch -30, and the yaw faces the caterpillar's side: a peek point at x 2 with the
			// caterpillar at x 5 gives yaw 90, and one at x 7 gives -90.
			Vector3 peekAngles = new Vector3(-30, (peekPosition.x <= caterpillarTransform.position.x)? 90 : -90, 0);
			transform.eulerAngles = peekAngles;
			
			//set the position to 3 away from peek point
			transform.position = peekPosition;
			// Translate works in local space, so this moves the fish 3 units behind the peek point
			// along the way it now faces.
			transform.Translate(Vector3.back * 3);
			
			//lower fish = start animation from further below
			Vector3 loweredPos = transform.position;
			loweredPos.y -= 3;
			transform.position = loweredPos;
			
			Vector3 loweredAngles = transform.eulerAngles;
			// Tilts the fish steeply to -80 for the rise while keeping the yaw and roll set from
			// peekAngles.
			loweredAngles.x = -80;
			transform.eulerAngles = loweredAngles;
			
			loweredAngles = transform.eulerAngles;
			loweredAngles.y = peekAngles.y;
			transform.eulerAngles = loweredAngles;
			
			loweredAngles = transform.eulerAngles;
			loweredAngles.z = peekAngles.z;
			transform.eulerAngles = loweredAngles;
			
			//animate fish from below to peek position
			float time = Time.deltaTime;
			float duration = 2;
			
			Vector3 startPos = transform.position;
			Vector3 changeInPos = peekPosition - startPos;
			
			Vector3 startAngles = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
			// Both ends go through the same conversion so the tween runs between comparable
			// values.
			Vector3 changeInAngles = Geometry.EulerAnglesToHumanAngles(peekAngles) - startAngles;
			
			anim["FishSwim"].speed = 2;
			
			// Leaves early if a jump or a newer peekOut has bumped peekOutID.
			while(time < duration && peekOutID == internalID)
			{
				transform.position = Tween.QuadOut(time, startPos, changeInPos, duration);
				transform.eulerAngles = Tween.Linear(time, startAngles, changeInAngles, duration);
				
				Color fadeInColor = fishRenderer.material.color;
				// Fades in with start 0 and change 1.1 over the 2 second rise.
				fadeInColor.a = Tween.Linear(time, 0, 1.1f, duration);
				fishRenderer.material.color = fadeInColor;
				
				time += Time.deltaTime;
				
				yield return null;
			}
			
			//slow back down
			anim["FishSwim"].speed = 0.5f;
			
			//duration here
			yield return new WaitForSeconds(1.5f);
			
			//double check original
			if(peekOutID != internalID)
			{
				//break out of loop
				yield break;
			}
			
			//after that animate back
			time = 0;
			
			startPos = transform.position;
			startAngles = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
			// The sink rotates twice as far as the rise, starting from the held pose.
			changeInAngles = changeInAngles * 2;
			
			// Only y is flipped, so the fish keeps its horizontal direction while sinking back
			// down.
			changeInPos.y = changeInPos.y * -1;
			
			anim["FishSwim"].speed = 2;
			
			while(time < duration && peekOutID == internalID)
			{
				transform.position = Tween.QuadIn(time, startPos, changeInPos, duration);
				transform.eulerAngles = Tween.QuadOut(time, startAngles, changeInAngles, duration);
				
				Color fadeOutColor = fishRenderer.material.color;
				fadeOutColor.a = Tween.Linear(time, 1.1f, -1.1f, duration);
				fishRenderer.material.color = fadeOutColor;
				
				time += Time.deltaTime;
				
				yield return null;
			}
			
			//random pause
			float waitTime = Random.Range(0.5f, 1.5f);
			
			// Waits a random 0.5 to 1.5 seconds before choosing the next peek point.
			yield return new WaitForSeconds(waitTime);

			//double check original
			if(peekOutID != internalID)
			{
				//break out of loop
				yield break;
			}
		}
	}
	
	public void  OnFingerDown ()
	{
		StartCoroutine(jump());
	}
	
	public IEnumerator  jump ()
	{
		// The peek loop sees the mismatch at its next check and exits. Below, a fish lower than y
		// 0.5 plays the splash-out clip; otherwise a random juggle clip plays, since the int
		// Random.Range excludes its upper bound.
		peekOutID++;
		
		jumpID++;
		int internalID = jumpID;
		
		//play jump SFX
		if(transform.position.y < 0.5f)	GetComponent<AudioSource>().PlayOneShot(splashOutSound);	//going out
		else								GetComponent<AudioSource>().PlayOneShot(juggleSounds[Random.Range(0,juggleSounds.Length)]);			//juggled in the air
		
		//first initialize jump variables
		Vector3 startAngles = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
		
		// Pitch always starts at -85; with a change of 170 (360-190) it turns to 85 over the 1
		// second flip.
		startAngles.x = -85;
		Vector3 changeInAngles = new Vector3(360-190, 0, 0);
		
		Vector3 startPos = transform.position;
		Vector3 changeInPos = Vector3.up * 3;
		
		float time = Time.deltaTime;
		float duration = 1;
		
		float peakHeight = startPos.y + changeInPos.y;
		
		Color opaqueColor = fishRenderer.material.color;
		opaqueColor.a = 1;
		// Forces full opacity, because the fish may have been mid-fade when it was pressed.
		fishRenderer.material.color = opaqueColor;
		
		anim["FishSwim"].speed = 0.5f;
		
		// This phase has no time limit; it ends only when y drops below -1 or a newer jump starts.
		while(transform.position.y > -1 && jumpID == internalID)
		{
			transform.position = Tween.QuadOut(time * 2, startPos, changeInPos, duration);
			// Rotation time is clamped, so the flip stops at its end pose while the position keeps
			// updating.
			transform.eulerAngles = Tween.Linear(Mathf.Clamp(time, 0, duration), startAngles, changeInAngles, duration);
			
			time += Time.deltaTime;

			yield return null;
		}
		
		//double check original
		if(jumpID != internalID)
		{
			//break out of loop
			yield break;
		}
		
		//send splash
		splash.SendMessage("splash", transform.position);
		
		//reassign variables
		startPos = transform.position;
		startAngles = transform.eulerAngles;
		
		// Levels the pitch and moves 3 forward and down to y -3 only to find the dive target; the
		// next loop frame starts from startPos again.
		Vector3 flatAngles = transform.eulerAngles;
		flatAngles.x = 0;
		transform.eulerAngles = flatAngles;
		transform.Translate(Vector3.forward * 3);
		
		Vector3 divePos = transform.position;
		divePos.y = -3;
		transform.position = divePos;
		
		changeInPos = transform.position - startPos;
		changeInAngles = transform.eulerAngles - startAngles;
		
		time = Time.deltaTime;
		// A higher jump gives a shorter dive: a peak of 3 gives sqrt(1/4.5), about 0.47 seconds.
		duration = Mathf.Sqrt(Mathf.Abs(1 / (peakHeight * 1.5f)));
		
		anim["FishSwim"].speed = 2;	
		
		//jump animation
		while(time < duration && jumpID == internalID)
		{
			transform.position = Tween.QuadIn(time, startPos, changeInPos, duration);
			Vector3 tweenedPos = transform.position;
			// x and z ease in, while y is overwritten with a linear drop.
			tweenedPos.y = Tween.Linear(time, startPos.y, changeInPos.y, duration);
			transform.position = tweenedPos;
			
			transform.eulerAngles = Tween.Linear(time, startAngles, changeInAngles, duration);
			Color fadeColor = fishRenderer.material.color;
			fadeColor.a = Tween.Linear(time, 1.1f, -1.1f, duration);
			fishRenderer.material.color = fadeColor;
		
			 time += Time.deltaTime;
			
			yield return null;
		}
		
		//double check original
		if(jumpID != internalID)
		{
			//break out of loop
			yield break;
		}
		
		//intitiate idle animations again
		StartCoroutine(peekOut());
	}
}
