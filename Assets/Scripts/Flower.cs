/*
 * Grows a jointed flower by scaling its joints in sequence, bends the joints upright as it grows,
 * and sways it with a damped spring driven by CameraScript.diffs. Start hides every joint and
 * hands the growth table and planting day to a sibling progress bar by SendMessage. Watering calls
 * grow, which either restores a withered flower or runs one day's growth tween. Both paths play a
 * sound, straighten the joints, can start an iTween punch, and notify the GameData object.
 * setDayOfPlanting must run before Start for the progress bar to get the right day.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[System.Serializable]
public class Flower : MonoBehaviour
{
	/// <summary>
	/// Ordered from the base outward; growth fills these joints in index order.
	/// </summary>
	public Transform[] jointSequence;
	/// <summary>
	/// Growth fraction reached at the end of each day, indexed by GameData.day; values outside 0..1
	/// are clamped while tweening.
	/// </summary>
	public float[] dailyGrow;
	/// <summary>
	/// Each joint's authored scale, captured in Start before the joint is zeroed, and used as its
	/// fully grown size.
	/// </summary>
	private Vector3[] initLocalSizes;

	private bool growingInProcess = false;
	/// <summary>
	/// Multiplied into tailVelocity every physics step, so the sway loses 3 to 6 percent of its
	/// speed per step.
	/// </summary>
	private float friction;
	private int growthLevel = 0;

	public bool debug = false;
	private bool fullyGrown = false;
	
	private int dayOfPlanting;

	
	private GameObject progressBar;
	public float p = 0;

	public AudioClip growSound;
	public AudioClip punchSound;
	private bool initGrowSoundPlayed;
	private float refillTime;
	private float tailVelocity;
	private float g;
	
	public virtual void setDayOfPlanting (int i)
	{
		dayOfPlanting = i;
	}

	public virtual void Start ()
	{
		initLocalSizes = new Vector3[jointSequence.Length];
		
		for (int i = 0; i < jointSequence.Length; i++) {
			initLocalSizes [i] = jointSequence [i].localScale;
			jointSequence [i].localScale = Vector3.zero;
		}


		// Random per flower, so neighbouring flowers settle at slightly different rates.
		friction = Random.Range (0.94f, 0.97f);
		
		// Assumes a "ProgressBarPointer" child under this flower's parent; the SendMessage calls
		// below fail if it is absent.
		progressBar = ObjectFinding.FindInChildren (transform.parent.gameObject, "ProgressBarPointer");
		
		progressBar.SendMessage ("fillDailyGrowVar", dailyGrow);
		progressBar.SendMessage ("fillDayOfPlantingVar", dayOfPlanting);
		
		progressBar.SendMessage ("initGrow");
	}
	
	
	private bool fullyWateredToday = false;

	/// <summary>
	/// The progress argument is not read; only the withered and watered-today flags choose what
	/// happens.
	/// </summary>
	public virtual void grow (float progress)
	{ if(withered)
			StartCoroutine(refill());
	    else if (!fullyWateredToday)
			StartCoroutine (growFurther ());
	}

	/// <summary>
	/// Each call before about 0.1 s of accumulated frame time only adds one deltaTime to refillTime
	/// and exits, so growth begins only after several calls. refillTime is shared with refill.
	/// </summary>
	public virtual IEnumerator growFurther ()
	{
		if (fullyWateredToday)
			yield break;

		if (refillTime < 0.1f) {
			refillTime += Time.deltaTime;
			yield break;
		}

		if (growSound != null)
			GetComponent<AudioSource>().PlayOneShot (growSound, 0.67f);

		fullyWateredToday = true;

		// Day 0 starts from 75 percent of the first entry. Example with dailyGrow {0.2, 0.5, 1}:
		// day 1 tweens from 0.2 to 0.5, and day 0 tweens from 0.15 to 0.2.
		float current_day = (GameData.day > 0) ? dailyGrow [Mathf.Clamp (GameData.day - 1, 0, dailyGrow.Length - 2)] : dailyGrow [0] * 0.75f;
		float tweenTime = 0;
		float tweenDuration = 1;
		float start = current_day;
		float final = dailyGrow [Mathf.Clamp (GameData.day, 0, dailyGrow.Length - 1)];
		float changeOnDuration = final - start;
		while (tweenTime < tweenDuration) {
			tweenTime += Time.deltaTime;
			current_day = Tween.Linear (tweenTime, start, changeOnDuration, tweenDuration);
			current_day = Mathf.Clamp (current_day, 0f, 1f);
			
			float partLength = 1.0f / (jointSequence.Length * 1f);
			// Example with 4 joints at 0.6: partLength is 0.25, joints 0 and 1 are full, and
			// missingUp is 0.4, so joint 2 is at 40 percent of its size.
			int croppedSequenceLength = Mathf.FloorToInt (current_day / partLength);
			
			// The clamp keeps a value of 1 on the last joint: cropped becomes Length-1 and
			// missingUp becomes 1.
			croppedSequenceLength = Mathf.Clamp (croppedSequenceLength, 0, jointSequence.Length - 1);
			int n = 0;
			for (n = 0; n < croppedSequenceLength; n++)
				jointSequence [n].localScale = initLocalSizes [n];
			
			float missingUp = (current_day - croppedSequenceLength * partLength) / partLength;
			jointSequence [croppedSequenceLength].localScale = Tween.Linear (missingUp, Vector3.zero, initLocalSizes [croppedSequenceLength], 1f);
			erect (current_day, 1);
			yield return null;
		}
		
		if (current_day >= 1)
			StartCoroutine (punch ());
		
		GameObject.FindGameObjectWithTag ("GameData").SendMessage ("caterpillarHadFun");
	}

	/// <summary>
	/// Applies the same joint layout as growFurther instantly, for a given fraction, with joints
	/// fully straightened.
	/// </summary>
	public virtual void initGrow (float progress)
	{
		float seqPart = 1.0f / (jointSequence.Length * 1f);
		int floor = Mathf.FloorToInt (progress / seqPart);
		floor = Mathf.Clamp (floor, 0, jointSequence.Length - 1);
		int i = 0;

		for (i = 0; i < floor; i++)
			jointSequence [i].localScale = initLocalSizes [i];

		float partProgress = (progress - floor * seqPart) / seqPart;

		jointSequence [floor].localScale = Tween.Linear (partProgress, Vector3.zero, initLocalSizes [floor], 1f);

		erect (progress, 1);
	}

	private bool withered = false;

	public virtual void wither ()
	{
		withered = true;
		// Tilts each joint to about 10 percent of its erect start angle (i*20 degrees); refill
		// tweens from here to upright.
		erect (0.9f, 1);
	}

	public virtual IEnumerator refill ()
	{
		if (fullyWateredToday)
			yield break;

		if (refillTime < 0.1f) {
			refillTime += Time.deltaTime;
			yield break;
		}

		if (growSound != null)
			GetComponent<AudioSource>().PlayOneShot (growSound, 0.67f);

		fullyWateredToday = true;

		// Runs from 0.9 to 1.0 over 0.35 s, then snaps to 1 so the final frame is exactly upright.
		float tweenTime = Time.deltaTime;
		float tweenDuration = 0.35f;

		while (tweenTime < tweenDuration) {
			erect (Tween.Linear (tweenTime, 0.9f, 0.1f, tweenDuration), 1);
			tweenTime += Time.deltaTime;
			yield return null;
		}

		erect (1, 1);

		StartCoroutine (punch ());
		GameObject.FindGameObjectWithTag ("GameData").SendMessage ("caterpillarHadFun");
	}

	public virtual void erect (float time, float duration)
	{	for(int i = 0; i < jointSequence.Length; i++)
		{  float p = Tween.QuadIn(time, i * 20f, i * -20f, duration);
		  Vector3 angles = jointSequence[i].localEulerAngles;
		  angles.x = p;
		  jointSequence[i].localEulerAngles = angles;
		}
	}

	public virtual IEnumerator punch ()
	{
		//Waiting for 1 Frame
		iTween.Stop (jointSequence [0].gameObject);
		yield return null;
		
		Vector3 angles = jointSequence [0].localEulerAngles;
		angles.x = 0;
		jointSequence [0].localEulerAngles = angles;


		Hashtable args = new Hashtable ();
		args.Add ("x", -8f);
		args.Add ("time", 3f);
		// Each iTween update copies the root's punched x angle to all other joints through
		// applyXRotationForAll.
		args.Add ("onupdate", "applyXRotationForAll");
		args.Add ("onupdatetarget", this.gameObject);
		iTween.PunchRotation (jointSequence [0].gameObject, args);
	}

	public virtual void applyXRotationForAll ()
	{
		for (int i = 1; i < jointSequence.Length; i++) {
			float xRotate = jointSequence [0].localEulerAngles.x;
			Vector3 angles = jointSequence [i].localEulerAngles;
			angles.x = xRotate;
			jointSequence [i].localEulerAngles = angles;
		}
	}

	public virtual void FixedUpdate ()
	{
		// Spring force: the negated camera diff pushes the flower, and half of its current z angle
		// pulls it back.
		g = -CameraScript.diffs [0] - Geometry.EulerAngleToHumanAngle (transform.localEulerAngles.z) * 0.5f;
		
		tailVelocity += g;
		
		tailVelocity *= friction;
	}
	
	public virtual void Update ()
	{
		Vector3 angles = transform.localEulerAngles;
		// Integrates the velocity from FixedUpdate into the z rotation each rendered frame.
		angles.z += tailVelocity * Time.deltaTime * 0.67f;
		transform.localEulerAngles = angles;
	}
	
	public virtual void OnFingerDown ()
	{
		StartCoroutine (punch ());
	}
	
	public virtual void OnFingerOver ()
	{
	}
	
	public virtual void OnFingerOverPassed ()
	{
	}
	
	public virtual void OnFingerUp ()
	{
	}
	
	public virtual void OnFingerUpAsButton ()
	{
	}
	
	public virtual void OnFingerDrag ()
	{
	}
}
