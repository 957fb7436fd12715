/*
 * Flies a spawned butterfly to the right across a bounded band of the scene. Start places it and
 * desyncs its animation, then starts two endless coroutines that swing the xGimbal and yGimbal
 * fields back and forth. Update applies those fields as pitch and yaw each frame, moves forward,
 * clamps height and depth, damps x steps, and destroys the object once it is past rightWorldEdge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class ButterflyFlyAround : MonoBehaviour
{

	private float xGimbal;
	private float yGimbal;

	public float leftWorldEdge;
	public float rightWorldEdge;
	
	/// <summary>
	/// Base yaw added to yGimbal; with the gimbal's ±75 swing the heading stays between 15 and 165
	/// degrees.
	/// </summary>
	private float dir = 90;
	
	private float prevXPos;
	
	// Use this for initialization
	public virtual IEnumerator Start () {
		
		GetComponent<Animation>()["Fly"].speed = 1.35f;
		GetComponent<Animation>()["Fly"].time = UnityEngine.Random.Range (0, 1f); //randomize on Fly
		
		// insideUnitCircle is two-dimensional, so the offset lies in x and y, at radius 3 once
		// normalized.
		transform.position = new Vector3(-20, 3.5f, 37)+(Vector3)(UnityEngine.Random.insideUnitCircle.normalized*3);
		// The spread grows with GameData.butterflyiesBred; with 3 bred, x shifts by up to ±6.
		float xPosOffset = transform.position.x+UnityEngine.Random.Range(GameData.butterflyiesBred*-2f, GameData.butterflyiesBred*2f);
		Vector3 offsetPosition = transform.position;
		offsetPosition.x = xPosOffset;
		transform.position = offsetPosition;
		
		prevXPos = transform.position.x;
		// The random delay keeps butterflies spawned together from swinging in step.
		yield return new WaitForSeconds(UnityEngine.Random.Range (0, 0.5f)); //start time offset
		
		StartCoroutine(animateXGimbal());
		StartCoroutine(animateYGimbal());
		
	}
	
	public virtual void Update () 
	{
		// x is checked before moving, so the frame that crosses the edge still moves once.
		if(transform.position.x > rightWorldEdge) Destroy (gameObject); //too far from camera view
		
		//forward flight
		#pragma warning disable CS0219 //https://stackoverflow.com/questions/15781355/c-sharp-disable-warning-on-a-specific-line
		Vector3 newXVector = transform.eulerAngles;
		#pragma warning restore
		newXVector.x = xGimbal;
		transform.eulerAngles = newXVector;
		
		#pragma warning disable CS0219 //https://stackoverflow.com/questions/15781355/c-sharp-disable-warning-on-a-specific-line
		Vector3 newYVector = transform.eulerAngles;
		#pragma warning restore
		newYVector.y = yGimbal+dir;
		transform.eulerAngles = newYVector;
	
		// Translate is local, so it moves 4 units per second along the tilted heading, and the y
		// and z clamps below undo any drift out of the band.
		transform.Translate(Vector3.forward*Time.deltaTime*4);
		
		//bind to area
		#pragma warning disable CS0219 //https://stackoverflow.com/questions/15781355/c-sharp-disable-warning-on-a-specific-line
		Vector3 newYPosVector = transform.position;
		#pragma warning restore
		newYPosVector.y = Mathf.Clamp(transform.position.y, 3.5f, 7.5f);
		transform.position = newYPosVector;
		
		#pragma warning disable CS0219 //https://stackoverflow.com/questions/15781355/c-sharp-disable-warning-on-a-specific-line
		Vector3 newZPosVector = transform.position;
		#pragma warning restore
		newZPosVector.z = Mathf.Clamp(transform.position.z, 32, 42);
		transform.position = newZPosVector;
	
		//smooth out stepping
		#pragma warning disable CS0219 //https://stackoverflow.com/questions/15781355/c-sharp-disable-warning-on-a-specific-line
		Vector3 tinyXVector = transform.position;
		#pragma warning restore
		// The new x is averaged with the previous frame's x, so a move from 10 to 10.2 lands at
		// 10.1, halving each x step.
		tinyXVector.x = (transform.position.x+prevXPos)*0.5f;
		transform.position = tinyXVector;
		prevXPos = transform.position.x;
	
		
	}
	
	public virtual IEnumerator animateXGimbal()
	{
		
		float time = Time.deltaTime;
		float targetFrequency = 1.4f;
		
		while(true)
		{
			
			// Each cycle draws a half-period between 1.1 and 1.7 seconds, so the swing rate
			// drifts.
			float frequency = UnityEngine.Random.Range(targetFrequency-0.3f, targetFrequency+0.3f);
			
			time = 0;
			while ( time < frequency )
			{
			// Swings pitch from 45 down to -45, then the second loop swings it back.
			xGimbal = Tween.QuadInOut(time, 45f, -90f, frequency);
			time += Time.deltaTime;
			yield return null;
			}
			
			time = 0;
			while ( time < frequency )
			{
			xGimbal = Tween.QuadInOut(time, -45f, 90f, frequency);
			time += Time.deltaTime;
			yield return null;
			}
			
		}
		
	}
	
	public virtual IEnumerator animateYGimbal()
	{
		
		float time = Time.deltaTime;
		float targetFrequency = 1.4f; 
		
		while(true)
		{
			
			float frequency = UnityEngine.Random.Range(targetFrequency-0.3f, targetFrequency+0.3f);
			
			time = 0;
			while ( time < frequency )
			{
			yGimbal = Tween.QuadInOut(time, 75f, -150f, frequency);
			time += Time.deltaTime;
			yield return null;
			}
			
			time = 0;
			while ( time < frequency )
			{
			yGimbal = Tween.QuadInOut(time, -75f, 150f, frequency);
			time += Time.deltaTime;
			yield return null;
			}
			
		}
		
	}
	
}
