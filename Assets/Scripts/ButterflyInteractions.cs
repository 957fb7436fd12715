/*
 * Lets the player steer a butterfly by touch. activate stores the rest pose, enables this collider
 * and starts two endless coroutines that ease the butterfly toward the shared target fields. A
 * finger down starts a drag that updates those targets from raycasts, then resets them to the rest
 * pose when the touch ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class ButterflyInteractions : MonoBehaviour
{

	public Transform butterflyTransform;
	private Vector3 initEulerAngles;
	private Vector3 targetEulerAngles;
	private Vector3 initPos;
	private Vector3 targetPosition;
	
	/// <summary>
	/// This is the butterfly's depth divided by the collider's depth. For example, a butterfly 10
	/// ahead and a collider 20 ahead give 0.5, so a hit 20 units away targets the point 10 along
	/// the ray.
	/// </summary>
	private float rayExtensionRatio;
	
	// Use this for initialization
	public virtual void Start () {
		
		
		
	}
	
	public virtual void activate()
	{
		initEulerAngles = butterflyTransform.eulerAngles;
		targetEulerAngles = initEulerAngles;
		
		initPos = butterflyTransform.position;
		targetPosition = initPos;
		
		//calculate rayExtensionRatio for screen to world raycast hit projection
		float butterflyDepth = butterflyTransform.position.z - Camera.main.transform.position.z;
		float colliderDepth = transform.position.z - Camera.main.transform.position.z;
		rayExtensionRatio = butterflyDepth/colliderDepth;
		
		GetComponent<Collider>().enabled =  true;
		
		StartCoroutine (rotateTowardsInput());
		StartCoroutine(flyTowardsInput());
		
	}
	
	public virtual void OnFingerDown(ArgumentTouch argumentTouch)
	{
		StartCoroutine(dragButterflyAround(argumentTouch));
		
	}
	
	
	
	public virtual IEnumerator dragButterflyAround(ArgumentTouch argumentTouch)
	{
		Ray ray;
		RaycastHit hit;
		float hitPointDistFromCamera;
		Vector3 currentEulerAngles;
		while (argumentTouch.touch.phase != TouchPhase.Ended)
		{
			
			ray = Camera.main.ScreenPointToRay(argumentTouch.touch.position);
			// If the ray hits nothing within 100 units, that frame keeps the previous targets.
			if(Physics.Raycast(ray, out hit, 100))
			{
				currentEulerAngles = butterflyTransform.eulerAngles;
				// LookAt only measures the heading. The old angles are restored so the rotation
				// coroutine turns the butterfly smoothly.
				butterflyTransform.LookAt(hit.point);
				targetEulerAngles = butterflyTransform.eulerAngles;
				butterflyTransform.eulerAngles = currentEulerAngles;
				
				hitPointDistFromCamera = (Camera.main.transform.position - hit.point).magnitude;
				targetPosition = ray.GetPoint(hitPointDistFromCamera*rayExtensionRatio);
			}
			
			yield return null;
			
		}
		
		targetEulerAngles = initEulerAngles;
		targetPosition = initPos;
	}
	
	public virtual IEnumerator rotateTowardsInput()
	{
		float rotSmoothTime = 0.2f;
		Vector3 rotVelocity = Vector3.zero;
		
		Vector3 startAngle;
		
		while(true)
		{
			startAngle = butterflyTransform.eulerAngles;
			startAngle.x = Geometry.EulerAngleToHumanAngle(startAngle.x);
			startAngle.z = Geometry.EulerAngleToHumanAngle(startAngle.z);
			
			targetEulerAngles.x = Geometry.EulerAngleToHumanAngle(targetEulerAngles.x);
			targetEulerAngles.z = Geometry.EulerAngleToHumanAngle(targetEulerAngles.z);
			
			butterflyTransform.eulerAngles = Vector3.SmoothDamp(startAngle, targetEulerAngles, ref rotVelocity, rotSmoothTime);
		
			yield return null;
		}
		
	}
	
	public virtual IEnumerator flyTowardsInput()
	{
		
		float smoothTime = 1.5f;
		Vector3 velocity = Vector3.zero;
		
		while(true)
		{
			// Position eases over 1.5 s against 0.2 s for rotation, so the butterfly turns fast
			// but drifts slowly.
			butterflyTransform.position = Vector3.SmoothDamp(butterflyTransform.position, targetPosition, ref velocity, smoothTime);
			yield return null;
		}
		
	}
}
