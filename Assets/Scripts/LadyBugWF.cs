/*
 * A ladybug that stays in the toy box, moved between its lid-closed pressed-in position and its
 * box position as the lid's open progress is reported.
 */
using UnityEngine;

[System.Serializable]
public class LadyBugWF : MonoBehaviour{
	private Vector3 positionInToyBox;
	private GameObject toyBoxlid;
	private Vector3 rotationInBox;
	public Transform lidClosedRefTransform;
	private Vector3 pressedInPosition;

	public void  Start (){
		transform.parent = null;
		positionInToyBox = transform.position;
		rotationInBox = Geometry.EulerAnglesToHumanAngles (transform.eulerAngles);
		toyBoxlid = GameObject.FindGameObjectWithTag ("ToyBox");

		lidClosedRefTransform.parent = null;
		pressedInPosition = lidClosedRefTransform.position;
	}

	/// <summary>
	/// Progress is passed as the tween time with a duration of 1, so it scales the offset from the
	/// pressed-in position.
	/// </summary>
	public void readLidOpenProgress(float lidAngleProgress){

		transform.position = Tween.Linear(lidAngleProgress,pressedInPosition,positionInToyBox- pressedInPosition,1);

	}

	public void Main (){}
}
