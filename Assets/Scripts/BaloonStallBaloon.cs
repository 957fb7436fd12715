/*
 * Swings a stall balloon on its own pivot like a damped spring, driven by the first value of
 * CameraScript.diffs.
 */
using UnityEngine;

[System.Serializable]
public class BaloonStallBaloon : MonoBehaviour
{
    Transform baloonPivotTransform;

    float friction;
    float bendAngle;

    Transform baloonStallTransform;

    float tailVelocity;

    float acceleration;

    float targetAngle;

    float smoothTime = 0.6f;
    float yVelocity = 0f;

    public virtual void Start(){
        baloonStallTransform = transform.parent;
        // A new pivot is placed between the stall and the balloon at the balloon's position, so
        // the balloon rotates about that point.
        GameObject pivot = new GameObject();
        pivot.name = "BaloonPivot";
        baloonPivotTransform = pivot.transform;
        baloonPivotTransform.position = transform.position;

        transform.parent = baloonPivotTransform;
        baloonPivotTransform.parent = baloonStallTransform;

        friction = Random.Range(0.8f, 0.9f);
    }
    public virtual void FixedUpdate(){
        // Half the bend angle pulls the bend back toward zero, and a random friction per balloon
        // damps it, so neighbouring balloons sway differently.
        acceleration = -CameraScript.diffs[0] - Geometry.EulerAngleToHumanAngle(bendAngle) * 0.5f;
        tailVelocity += acceleration;
        tailVelocity *= friction;
    }
    public virtual void Update(){
        bendAngle += tailVelocity * Time.deltaTime;
        float z = Mathf.SmoothDamp(Geometry.EulerAngleToHumanAngle(baloonPivotTransform.localEulerAngles.z), bendAngle, ref yVelocity, smoothTime); 
        baloonPivotTransform.localEulerAngles = new Vector3(baloonPivotTransform.localEulerAngles.x, baloonPivotTransform.localEulerAngles.y, z);
    }
}
