/*
 * Bobs and rocks an object on water with a hand-rolled spring. FixedUpdate pushes a velocity
 * toward the rest height and toward zero roll, and Update integrates that velocity into the y
 * gimbal's position and the z gimbal's roll. The punch methods kick the velocity so the object
 * dips or swings, and the springs then pull it back.
 */
using UnityEngine;

[System.Serializable]
public class FloatOnWater : MonoBehaviour{
	
	public Transform xGimbal;
	public Transform yGimbal;
	public Transform zGimbal;
	
	public float sinkLevel = 0;
	
	public float outOfWaterGravity = 0.2f;
	public float waterGravity = 0.03f;
	
	public float maxVertVelocity = 0.6f;
	public float vertFriction = 0.95f;

	public float xSpinGravity = 1;
	public float zSpinGravity = 2;
	public float maxZSpinVelocity = 45;
	
	private float targetXRotation = 20;
	private float targetZRotation = 20;
	
	private float gravity = 0;
	
	private Vector3 velocity = Vector3.zero;
	
	private float xG;

	public AudioClip[] onTouchBlubs;
	public float waterLevel = -0.5f; 
	
	private float prevTargetXRotation;
	
	
	private float humanXAngle;
	private float humanZAngle;
	
	public virtual void Start() {
		// Random.Range(0,2) is 0 or 1, which maps to -1 or +1, so the object starts rolled 10 to
		// 30 degrees to either side.
		targetZRotation = Random.Range(10f, 30f) * (Random.Range(0,2)*2-1);
	}
	
	public virtual void FixedUpdate(){
		// Within 0.3 units of the rest height (waterLevel + sinkLevel), the weaker waterGravity
		// applies; farther out, outOfWaterGravity is used.
		if(Mathf.Abs(waterLevel+sinkLevel - yGimbal.transform.position.y) <= 0.3f)
			gravity = waterGravity;
		else
			gravity = outOfWaterGravity;
		
		// Acceleration always points toward the rest height. At the defaults the rest height is
		// -0.5, so at y -0.3 velocity drops by 0.03 each step.
		if(yGimbal.transform.position.y <= waterLevel+sinkLevel) velocity.y += gravity;
		else velocity.y -= gravity;
				
		if(Mathf.Abs(velocity.y) > maxVertVelocity)
			if( (velocity.y*(yGimbal.transform.position.y - (waterLevel+sinkLevel))) > 0) velocity.y *= vertFriction;
		
		humanZAngle = Geometry.EulerAngleToHumanAngle(targetZRotation);
		// Roll velocity is pushed against the sign of the current roll, which acts as a spring
		// toward upright.
		if(humanZAngle < 0) velocity.z += zSpinGravity;
		else velocity.z -= zSpinGravity;
		
		if(Mathf.Abs(velocity.z) > maxZSpinVelocity)
			if(humanZAngle * velocity.z > 0) velocity.z *= vertFriction;
	}

	public virtual void Update () {
		var position = yGimbal.transform.position;
		// Velocity changes each fixed step but is applied here each frame, scaled by
		// Time.deltaTime.
		position.y += velocity.y * Time.deltaTime;
		yGimbal.transform.position = position;
		
		targetZRotation += velocity.z * Time.deltaTime;
		// Keeps the angle between -360 and 360 after large spins.
		targetZRotation %= 360;

		zGimbal.transform.localEulerAngles = new Vector3(0, 0, targetZRotation);
	}
	
	public virtual void punchDown()
	{
		// The downward kick is five times the cap; damping then slows it only while it keeps
		// moving away from the rest height.
		velocity.y = -maxVertVelocity*5;
		if(onTouchBlubs.Length > 0) GetComponent<AudioSource>().PlayOneShot(onTouchBlubs[Random.Range(0, onTouchBlubs.Length)]);
	}
	
	public virtual void punchSide()
	{
		// Spins at 2.5 times the cap against the sign of the current roll; punchSideAllowFlip
		// always spins the positive way.
		velocity.z = Mathf.Sign(Geometry.EulerAngleToHumanAngle(zGimbal.transform.localEulerAngles.z))*(maxZSpinVelocity) * -2.5f;
	}
	
	public virtual void punchSideAllowFlip()
	{
		velocity.z = maxZSpinVelocity * 2.5f;
	}
	
}
