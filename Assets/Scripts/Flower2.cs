/*
 * Grows a segmented plant in stages by tweening segment scales and angles, and sways it with a
 * damped spring. setPlantStateFromDay lays out the plant instantly from its age and leaves it
 * withered. Watering calls wateringInProgress repeatedly, and once enough time has accumulated it
 * starts a grow coroutine toward the next stage. grow uses a shared counter so a newer call ends
 * older runs, then notifies the GameData object. A fully grown plant finishes with a three-phase
 * punch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 

 [System.Serializable]
public class Flower2 : MonoBehaviour
{
	public Transform[] segments;
	public int initGrowthStopAtSegment = 1;
	/// <summary>
	/// Segment index where growth stops for each plant age; a stopping segment is shown at half
	/// scale, earlier ones at full scale.
	/// </summary>
	public int[] dailyGrowthStopAtSegment = new int[] {2, 4};

	private int growthStoppedAtSegment = -1;

	public AudioClip growSound;

	private float wateringTime = 0;

	/// <summary>
	/// Days since planting as set by setPlantStateFromDay; watering uses it to pick the next stop.
	/// With the defaults, age 0 grows to segment 2, age 1 to 4, and older plants grow to full.
	/// </summary>
	private int plantAge = 0;
	private bool wateredToday = false;
	
	/// <summary>
	/// Incremented by every grow call; a running grow keeps animating only while this still equals
	/// the value it captured.
	/// </summary>
	private int growID = 0;
	
	private float tailVelocity = 0;
	private float bendAngle = 0;
	private float friction = 0.97f;
	private float g;

	public float bendStrength = 0.5f;

	public virtual void Start ()
	{
		friction = Random.Range (0.94f, 0.97f);
	}

	public virtual void wateringInProgress ()
	{
		if (wateredToday)
			return;

		wateringTime += Time.deltaTime;
		
		// Example: at 60 fps, about 25 calls pass before growth starts. After that, wateredToday
		// makes later calls return at once.
		if (wateringTime > 0.4f) {
			wateredToday = true;
			
			if (!GameData.wateringFiguredOut) {
				GameData.wateringFiguredOut = true;
				PlayerPrefs.SetInt ("WateringFiguredOut", 1);
			}

			if (plantAge >= dailyGrowthStopAtSegment.Length) 
				StartCoroutine (grow (segments.Length));
			else 
				StartCoroutine (grow (dailyGrowthStopAtSegment [plantAge]));
			GetComponent<AudioSource>().PlayOneShot (growSound);
		}
	}

	public virtual void wateringFinished ()
	{
	}

	public virtual IEnumerator grow (int stopAtSegment)
	{
		growID++;
		int localGrowID = growID;

		// A stop of segments.Length or more makes every segment full size and triggers the punch
		// at the end.
		growthStoppedAtSegment = stopAtSegment;

		int i = 0;
		Vector3[] initLocalScale = new Vector3[segments.Length];
		Vector3[] sizeChangeOnDuration = new Vector3[segments.Length];
		float[] initAngles = new float[segments.Length];
		float[] initChangesOnDuration = new float[segments.Length];
		
		float tweenTime = Time.deltaTime;
		float tweenDuration = 1.0f;
		
		for (i = 0; i < segments.Length; i++) {
			initLocalScale [i] = segments [i].localScale;

			if (i < stopAtSegment)
				sizeChangeOnDuration [i] = Vector3.one - initLocalScale [i];
			else if (i == stopAtSegment)
				sizeChangeOnDuration [i] = new Vector3 (0.5f, 0.5f, 0.5f) - initLocalScale [i];
			else 
				sizeChangeOnDuration [i] = Vector3.zero - initLocalScale [i];

			initAngles [i] = Geometry.EulerAngleToHumanAngle (segments [i].localEulerAngles.x);
			// Stores the change rather than the target, so every segment tweens back to an x angle
			// of 0.
			initChangesOnDuration [i] = -initAngles [i];
		}

		while (tweenTime < tweenDuration && growID == localGrowID) {
			for (i = 0; i < segments.Length; i++) {
				segments [i].localScale = Tween.Linear (tweenTime, initLocalScale [i], sizeChangeOnDuration [i], tweenDuration);
				segments [i].localEulerAngles = new Vector3 (Tween.QuadIn (tweenTime, initAngles [i], initChangesOnDuration [i], tweenDuration), 0, 0);
			}
			tweenTime += Time.deltaTime;
			yield return null;
		} 
		
		// A superseded run skips the final snap and the punch, but the GameData notification below
		// is still sent.
		if (growID == localGrowID) { //Finish this function if it was the last time it was called
			for (i = 0; i < segments.Length; i++) {
				segments [i].localScale = Tween.Linear (tweenDuration, initLocalScale [i], sizeChangeOnDuration [i], tweenDuration);
				segments [i].localEulerAngles = new Vector3 (0, 0, 0);
			}
			
			if (stopAtSegment >= segments.Length)
				StartCoroutine (punch ());
		}
		if (PlayerPrefs.GetInt ("GardenSectionPurchased", 0) == 1) {
			GameObject.FindGameObjectWithTag ("GameData").SendMessage ("caterpillarHadpartialFun", 0.5f);
		} else {
			GameObject.FindGameObjectWithTag ("GameData").SendMessage ("caterpillarHadFun");
		}
	}

	public virtual void initGrow ()
	{
		// Passing -1 puts every segment above the stop, so the plant starts from zero scale and
		// tweens up to its initial size.
		setPlantState (-1);
		StartCoroutine (grow (initGrowthStopAtSegment));
	}

	public virtual void setPlantStateFromDay (int dayWhenPlanted)
	{
		plantAge = (GameData.day - dayWhenPlanted);

		// Example with defaults {2, 4}: age 0 shows segment 1 at half size, age 1 stops at 2, age
		// 2 stops at 4, and age 3 or more is fully grown.
		plantAge = Mathf.Clamp (plantAge, 0, dailyGrowthStopAtSegment.Length + 2);
		
		if (plantAge == 0) //Just planted
			setPlantState (initGrowthStopAtSegment);
		else if (plantAge < dailyGrowthStopAtSegment.Length + 1) //Old enough to grow
			setPlantState (dailyGrowthStopAtSegment [plantAge - 1]);
		else
			setPlantState (segments.Length); //Fully grown
		
		// Every plant laid out from its age is left drooping until it is watered.
		wither ();
	}

	public virtual void setPlantState (int stopAtSegment)
	{
		//Call this to init plant state instantly
		growthStoppedAtSegment = stopAtSegment;
		
		for (int i = 0; i < segments.Length; i++) {
			if (i < stopAtSegment)
				segments [i].localScale = Vector3.one;
			else if (i == stopAtSegment)
				segments [i].localScale = new Vector3 (0.5f, 0.5f, 0.5f);
			else 
				segments [i].localScale = Vector3.zero;
		}
	}

	public virtual void wither ()
	{
		int incAngle = 1;
		
		// Expects at least four segments; the last four are tilted 10, 20, 30 and 40 degrees, with
		// more droop toward the tip.
		for (int i = segments.Length - 4; i < segments.Length; i++) {
			Vector3 angles = segments [i].localEulerAngles;
			angles.x = incAngle * 10f;
			segments [i].localEulerAngles = angles;
			incAngle++;
		}
	}

	public virtual IEnumerator punch ()
	{
		float timer = Time.deltaTime;
		float duration = 0.5f;
		float[] initAngles = new float[segments.Length];
		float[] finalAngles = new float[segments.Length];
		int i = 0;
		
		for (i = 0; i < segments.Length; i++) {
			initAngles [i] = Geometry.EulerAngleToHumanAngle (segments [i].localEulerAngles.x);
			// finalAngles holds the change from the current angle. Targets double outward:
			// segments 1, 2 and 3 reach -2.25, -4.5 and -9 degrees.
			if (i > 0)
				finalAngles [i] = -2.25f * Mathf.Pow (2, i - 1) - initAngles [i];
			else 
				finalAngles [i] = 0 - initAngles [i];
		}
		
		while (timer < duration) {
			for (i = 0; i < segments.Length; i++) {
				segments [i].localEulerAngles = new Vector3 (Tween.QuadOut (timer, initAngles [i], finalAngles [i], duration), 0, 0);
			}
			timer += Time.deltaTime;
			yield return null;
		}
		
		timer = 0;
		duration = 0.75f;
		
		for (i = 0; i < segments.Length; i++) {
			initAngles [i] = Geometry.EulerAngleToHumanAngle (segments [i].localEulerAngles.x);
			// Second phase swings the other way: segments 1, 2 and 3 reach 1.1, 2.2 and 4.4
			// degrees over 0.75 s.
			if (i > 0)
				finalAngles [i] = 1.1f * Mathf.Pow (2, i - 1) - initAngles [i];
			else 
				finalAngles [i] = 0 - initAngles [i];
		}
		
		while (timer < duration) {
			for (i = 0; i < segments.Length; i++) {
				segments [i].localEulerAngles = new Vector3 (Tween.QuadInOut (timer, initAngles [i], finalAngles [i], duration), 0, 0);
			}
			timer += Time.deltaTime;
			yield return null;
		}
		
		timer = 0;
		duration = 0.5f;
		
		for (i = 0; i < segments.Length; i++) {
			initAngles [i] = Geometry.EulerAngleToHumanAngle (segments [i].localEulerAngles.x);
			if (i > 0)
				finalAngles [i] = 0 - initAngles [i];
		}
		
		while (timer < duration) {
			for (i = 0; i < segments.Length; i++) {
				segments [i].localEulerAngles = new Vector3 (Tween.QuadInOut (timer, initAngles [i], finalAngles [i], duration), 0, 0);
			}
			timer += Time.deltaTime;
			yield return null;
		}
		
		// Snaps to exactly 0, because the tween loop exits before reaching the full duration.
		for (i = 0; i < segments.Length; i++) {
			segments [i].localEulerAngles = new Vector3 (0, 0, 0);
		}
	}

	public virtual void FixedUpdate ()
	{
		// Same spring as Flower, but it acts on the stored bendAngle instead of reading back the
		// transform.
		g = -CameraScript.diffs [0] - Geometry.EulerAngleToHumanAngle (bendAngle) * 0.5f;
		
		tailVelocity += g;
		
		tailVelocity *= friction;
	}
	
	public virtual void Update ()
	{
		bendAngle += tailVelocity * Time.deltaTime * 0.67f;
		
		Vector3 angles = transform.localEulerAngles;
		// bendStrength only scales the displayed angle, and this overwrites any other z rotation
		// on the transform each frame.
		angles.z = bendAngle * bendStrength;
		transform.localEulerAngles = angles;
	}
}
