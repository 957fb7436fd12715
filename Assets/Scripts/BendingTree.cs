/*
 * Makes a tree sway like a damped spring. `FixedUpdate` drives the velocity from
 * `CameraScript.diffs[0]` and a restoring term based on the current bend. `Update` integrates that
 * velocity into `bendAngle` and writes the bend to the local z angle of each segment. It also
 * plays the pick and shake sounds on request.
 */
using System;
using UnityEngine;

[Serializable]
public class BendingTree : MonoBehaviour
{
	public float tailVelocity = 0;
	
	public float bendAngle = 0;
	
	public float bendStrength = 0.2f;
	
	private float friction = 0.97f;
	
	public Transform[] segments;
	
	public AudioClip fruitPickSound;
	
	public AudioClip bendSound;
	
	
	public virtual void Start()
	{
		// Each tree gets its own damping between 0.94 and 0.97, so neighbouring trees settle at
		// different rates.
		friction = UnityEngine.Random.Range(0.94f, 0.97f);
		aSource = GetComponent<AudioSource>();
	}
	
	private float g;
	
	public virtual void FixedUpdate()
	{
		// The second term pulls the bend back toward zero at half its converted angle.
		g = -CameraScript.diffs[0] - Geometry.EulerAngleToHumanAngle(bendAngle) * 0.5f;
		tailVelocity += g;
		tailVelocity *= friction;
	}
	
	public virtual void Update()
	{
		bendAngle += tailVelocity * Time.deltaTime * 0.67f;
		for (var i = 0; i < segments.Length; i++)
		{
			var newLocalEulerAngles = segments[i].localEulerAngles;
			// Every segment gets the same scaled angle. A bend of 10 with a strength of 0.2 sets
			// each segment to 2.
			newLocalEulerAngles.z = bendAngle * bendStrength;
			segments[i].localEulerAngles = newLocalEulerAngles;
		}
	}
	private AudioSource aSource;
	
	/// <summary>
	/// Both sound methods do nothing if the object has no `AudioSource` or the clip is unassigned.
	/// </summary>
	public virtual void playPickSound()
	{
		if (aSource != null && fruitPickSound != null) aSource.PlayOneShot(fruitPickSound);
	}
	
	public virtual void playShakeSound()
	{
		if (aSource != null && bendSound != null) aSource.PlayOneShot(bendSound);
	}
}
