/*
 * Passes watering-can progress on to an optional progress bar pointer, and on finger down asks the
 * object named WateringCan to pour toward this target automatically.
 */
using UnityEngine;

[System.Serializable]
public class WateringCanTarget : MonoBehaviour{
	public GameObject progressBarPointer;
	
	private Transform wateringCan;
                                      
	
	public virtual void Start ()
	{
		wateringCan = GameObject.Find("WateringCan").transform;
	}
	
	public virtual void wateringCanIsWateringMe ( float dist  )
	{
		if(progressBarPointer != null)
		progressBarPointer.SendMessage("wateringInProgress",dist);
	}
	
	public virtual void wateringCanFinishedWateringMe (  )
	{
		if(progressBarPointer != null)
		progressBarPointer.SendMessage("wateringFinished");
	}
	
	public virtual void OnFingerDown (  )
	{
		wateringCan.SendMessage("wateringTargetTapped",transform);
	}
}
