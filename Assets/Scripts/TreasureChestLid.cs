/*
 * Lets a finger swing a chest lid about its hinge, then animates the lid open or shut. A press
 * stores the starting angle and a hinge point on screen. Drags turn the lid by the angle the
 * finger sweeps around that point. On release, the tap length and the lid angle decide whether it
 * opens or closes. The open and close coroutines share a counter, so only the latest one runs to
 * the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class TreasureChestLid : MonoBehaviour {
	
	private Vector3 jointPoint;
	private Vector2 jointScreenPos;
	private Vector2 initScreenVector;
	private float initLidAngle;
	private float tapTime;
	
	public AudioClip openSound;
	public AudioClip closeSound;
	/// <summary>
	/// Incremented by each open or close call; a running animation stops once this no longer
	/// matches its own copy.
	/// </summary>
	private int openCloseID;
	
	private bool firstTimeOpen = true;
	
    public virtual void OnFingerDown(ArgumentTouch argumentTouch)  {
		
		tapTime = Time.time;
		GetComponent<Collider>().enabled = false;
		initLidAngle = Geometry.EulerAngleToHumanAngle(transform.localEulerAngles.x);
		// The clamp keeps each drag starting from an angle inside [-95, -5], and writing it back
		// keeps the transform in step with the drag math.
		initLidAngle = Mathf.Clamp(initLidAngle, -95, -5);
		setLocalEulerAngleX(initLidAngle);
		
        Vector3 position = argumentTouch.touch.worldPosition;
        Vector3 localTouchPos = transform.InverseTransformPoint(position);
        // The touch's local x with local y and z set to zero places the pivot on the lid's own x
        // axis, beneath the finger.
        jointPoint = transform.TransformPoint(new Vector3(localTouchPos.x, 0, 0));
        jointScreenPos = Camera.main.WorldToScreenPoint(jointPoint);
        initScreenVector = argumentTouch.touch.position - jointScreenPos;
    }
    
    public virtual void OnFingerDrag(ArgumentTouch argumentTouch)  {
		
        Vector2 dragScreenVector = argumentTouch.touch.position - jointScreenPos;
        setLocalEulerAngleY(0);
        setLocalEulerAngleZ(0);
        float dragAngle;

		// The Vector2s convert to z = 0 vectors, so the cross product has only a z part, and its
		// sign sets the swing direction. For example, start at -40 and sweep 30 with z <= 0 to get
		// -10.
		dragAngle = Vector3.Cross(dragScreenVector, initScreenVector).z <= 0 ? Vector2.Angle(initScreenVector, dragScreenVector) + initLidAngle : -Vector2.Angle(initScreenVector, dragScreenVector) + initLidAngle;
        
        dragAngle = Mathf.Clamp(dragAngle, -100, 0);
        setLocalEulerAngleX(dragAngle);
        
    }
    
    public virtual void OnFingerUp()  {
		
		GetComponent<Collider>().enabled = true;
		
		// A tap of 0.2 s or less toggles the lid: at -30 or lower it closes, otherwise it opens. A
		// longer drag instead settles on the side the lid was left nearer.
		if ((Time.time - tapTime) <= 0.2f) {
		
			if (Geometry.EulerAngleToHumanAngle(transform.localEulerAngles.x) <= -30) {
	    		print("close");
				StartCoroutine(close());
	    	} else {
		    	print("open");
		    	StartCoroutine(open());
		    }
	    
	    } else {
	    
	    	if (Geometry.EulerAngleToHumanAngle(transform.localEulerAngles.x) <= -30) {
	    		print("open");
				StartCoroutine(open());
	    	} else {
		    	print("close");
		    	StartCoroutine(close());
		    }
	    
	    }
		
	}
	
	public virtual IEnumerator open()  {
		
        openCloseID++;
        int internalID = openCloseID;
		
		GetComponent<AudioSource>().PlayOneShot(openSound);
		
		float time = Time.deltaTime;
		float startAngle = Geometry.EulerAngleToHumanAngle(transform.localEulerAngles.x);
        float changeInAngle = -100 - startAngle;
		
        // Opening targets -100 at 0.5 s per 100 degrees, so from -5 the change is -95 and the
        // motion lasts 0.475 s.
        float duration = Mathf.Abs(changeInAngle) / 100 * 0.5f;
        
        while (time < duration && internalID == openCloseID) {
            setLocalEulerAngleY(0);
            setLocalEulerAngleZ(0);
            setLocalEulerAngleX(Tween.QuadOut(time, startAngle, changeInAngle, duration));
            time += Time.deltaTime;
            yield return null;
        }
        
        // Only an animation that was not superseded sets the exact end angle and may send
        // surpriseOpen, which happens once.
        if (internalID == openCloseID) {
        	setLocalEulerAngleY(0);
            setLocalEulerAngleZ(0);
            setLocalEulerAngleX(Tween.Linear(1, startAngle, changeInAngle, 1));
            
            if (firstTimeOpen)
	            transform.parent.SendMessage("surpriseOpen");
            
            firstTimeOpen = false;
        }
		
	}
	
	public virtual IEnumerator close()  {
		
		openCloseID++;
        int internalID = openCloseID;
		
		GetComponent<AudioSource>().PlayOneShot(closeSound);
		
		float time = Time.deltaTime;
		float startAngle = Geometry.EulerAngleToHumanAngle(transform.localEulerAngles.x);
        float changeInAngle = -startAngle;
		
        // Closing returns to 0 at 1.5 s per 100 degrees, so a lid at -100 bounces shut over 1.5 s.
        float duration = Mathf.Abs(changeInAngle) / 100 * 1.5f;
        
        while (time < duration && internalID == openCloseID) {
            setLocalEulerAngleY(0);
            setLocalEulerAngleZ(0);
            setLocalEulerAngleX(Tween.BounceOut(time, startAngle, changeInAngle, duration));
            time += Time.deltaTime;
            yield return null;
        }
        
        if (internalID == openCloseID) {
        	setLocalEulerAngleY(0);
            setLocalEulerAngleZ(0);
            setLocalEulerAngleX(Tween.Linear(1, startAngle, changeInAngle, 1));
        }
		
	}
	
	private void setLocalEulerAngleX(float angle)  {
		// localEulerAngles is a struct copy, so the change must be written back; the Y and Z
		// setters work the same way.
		Vector3 angles = transform.localEulerAngles;
		angles.x = angle;
		transform.localEulerAngles = angles;
	}
	
	private void setLocalEulerAngleY(float angle)  {
		Vector3 angles = transform.localEulerAngles;
		angles.y = angle;
		transform.localEulerAngles = angles;
	}
	
	private void setLocalEulerAngleZ(float angle)  {
		Vector3 angles = transform.localEulerAngles;
		angles.z = angle;
		transform.localEulerAngles = angles;
	}
	
}
