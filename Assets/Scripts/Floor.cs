/*
 * Turns short taps on the floor into movement commands. Finger-down records the time and screen
 * position; finger-up, if the touch counts as a tap, sends the caterpillar and the camera to the
 * touched world point.
 */
using UnityEngine;

[System.Serializable]
public class Floor : MonoBehaviour{

	private float tapTime;
	private Vector2 initScreenPos;
	private CaterpillarAI caterpillarScript;
	
	public virtual void Start () {
		caterpillarScript = GameObject.FindGameObjectWithTag("Caterpillar").GetComponent<CaterpillarAI>();
	}
	
	public virtual void OnFingerDown(ArgumentTouch argumentTouch){
		tapTime = Time.time;
		initScreenPos = argumentTouch.touch.position;
	}
	
	public virtual void OnFingerUp(ArgumentTouch argumentTouch){
		// A tap is released within 0.3 s and moved less than 5% of screen height, compared squared
		// to avoid a square root. At a height of 1000, that means under 50 pixels.
		if((((initScreenPos - argumentTouch.touch.position).sqrMagnitude < Screen.height*0.05f * Screen.height*0.05f)) && (Time.time - tapTime < 0.3f)){
			StartCoroutine(caterpillarScript.tappedOnFloor(argumentTouch.touch.worldPosition, true, true));
			
			// SendMessage reaches any component on the main camera that has a method with this
			// name.
			Camera.main.SendMessage("setCameraFollowUltimateTarget", argumentTouch.touch.worldPosition);
			
			print("tappedOnFloor pos: "+argumentTouch.touch.worldPosition);			
		}
	}

	/// <summary>
	/// The remaining finger callbacks have empty bodies, so those events do nothing on the floor.
	/// </summary>
	public virtual void OnFingerOver(){
	}
	
	public virtual void OnFingerOverPassed(){
	}
	
	public virtual void OnFingerDrag(){
	}

	public virtual void OnFingerUpAsButton(){
	}
}
