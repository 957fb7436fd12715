/*
 * Sends a tap on this bed to the object tagged Caterpillar as bedTapped with this component;
 * enableCollider toggles its collider.
 */
using UnityEngine;
using System;

[Serializable]
public class TreeTrunkBed : MonoBehaviour {
	
	public Transform caterpillarSleepingTransform;
	public Transform[] caterpillarBoardingTransforms;
	
    public virtual void OnFingerUpAsButton()  {
		GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("bedTapped", gameObject.GetComponent(typeof(TreeTrunkBed)));
	}
	
	public virtual void enableCollider(bool b)  {
		
		GetComponent<Collider>().enabled = b;
		
	}
	
}
