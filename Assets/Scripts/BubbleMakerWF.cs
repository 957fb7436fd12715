using UnityEngine;
using System;

[Serializable]
public class BubbleMakerWF : MonoBehaviour
{
	private Vector3 positionInToyBox;
	private GameObject toyBoxlid; //ToyBox script
	private Vector3 rotationInBox;
	public Transform lidClosedRefTransform; //for calculating offset in case I move objects later
	private Vector3 pressedInPosition;
	private Vector3 pressedInRotation;

	// Use this for initialization
	public virtual void Start () {
	
		// Detached first so the stored box pose is independent of the parent and later parent
		// movement can't shift it.
		transform.parent = null;	
		positionInToyBox = transform.position; //for dragging back
		rotationInBox = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
		toyBoxlid = GameObject.FindGameObjectWithTag("ToyBox");
		
		//get pressed from box refernce
		lidClosedRefTransform.parent = null;
		// The reference is also detached, so this pose stays fixed if its old parent moves.
		pressedInPosition = lidClosedRefTransform.position;
		pressedInRotation = Geometry.EulerAnglesToHumanAngles(lidClosedRefTransform.eulerAngles);
		
		// Progress 0 starts from the pressed-in, lid-closed pose.
		readLidOpenProgress(0);
		
	}
	
	//read from used to control lid animation in ToyBox.cs
	public virtual void readLidOpenProgress(float lidAngleProgress)
	{
		transform.position = Tween.Linear (lidAngleProgress, pressedInPosition, positionInToyBox-pressedInPosition, 1);
		transform.eulerAngles = Tween.Linear (lidAngleProgress, pressedInRotation, Geometry.EulerAnglesToHumanAngles(rotationInBox)-pressedInRotation, 1);
	}
	
}
