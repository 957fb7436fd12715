/*
 * Forwards every collision to the parent LadyBug's bump coroutine, passing the collider it hit.
 */
using UnityEngine;

[System.Serializable]
public class LadyBugRigidBodyScript : MonoBehaviour{	
	
	public LadyBug parentScript;
	
	public void Start (){}
	
	public void OnCollisionEnter(Collision collision){
		StartCoroutine(parentScript.bump(collision.collider));
	}	

	public void Main (){}
}
