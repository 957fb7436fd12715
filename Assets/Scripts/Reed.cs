/*
 * Swings a reed like a damped spring in response to camera movement, with a separate pivot object
 * that rotates at twice the reed's angle.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Reed : MonoBehaviour {
	private float friction;
	private Transform toothPickTransform;
	private float tailVelocity;
	private float g;
	
	public void  Start (){
		var transforms = new List<Transform>();
		foreach(Transform child in transform)
			transforms.Add(child);
		Transform[] childrenTransforms = transforms.ToArray();
		// Children are detached so that zeroing the reed's rotation leaves their world pose
		// unchanged.
		foreach (Transform t in childrenTransforms)
    		t.parent = null;
		
		transform.eulerAngles = Vector3.zero;
		
		// toothpick version
		var toothPick = new GameObject();
		toothPick.name = "ToothPick";
		toothPick.transform.parent = transform;
		toothPick.transform.localEulerAngles = Vector3.zero;
		toothPick.transform.localPosition = Vector3.zero;
		// Takes the reed's pose first, then moves under the reed's parent so it does not inherit
		// the reed's rotation.
		toothPick.transform.parent = transform.parent;
		this.toothPickTransform = toothPick.transform;
		
		// put reed parts back into reed
		foreach(Transform t in childrenTransforms){
			if(t.gameObject.name != "WaterPlant_2")
				t.parent = transform;
			else
				t.parent = this.toothPickTransform;
		}
		
		friction = Random.Range(0.94f, 0.97f);

	}
	
	public void  FixedUpdate (){
		// Acceleration combines camera motion with a pull back toward upright; friction then damps
		// the velocity each physics step.
		g = -CameraScript.diffs[0] - Geometry.EulerAngleToHumanAngle(transform.localEulerAngles.z)*0.5f;
		tailVelocity += g;
		tailVelocity *= friction;
	}
	
	public void  Update (){
		Vector3 angles = transform.localEulerAngles;
		angles.z += tailVelocity * Time.deltaTime * 0.67f;
		transform.localEulerAngles = angles;
		
		Vector3 toothPickAngles = this.toothPickTransform.localEulerAngles;
		toothPickAngles.z = transform.localEulerAngles.z * 2;
		this.toothPickTransform.localEulerAngles = toothPickAngles;
	}
}
