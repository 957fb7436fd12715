/*
 * Handles touches on the water surface: finger down records the screen position and spawns a
 * ripple at the touch's world point, and a finger up that moved only a little sends the
 * caterpillar there and retargets the main camera.
 */
using UnityEngine;

[System.Serializable]
public class Water : MonoBehaviour{

	private float tapTime;
	private Vector2 initScreenPos;
	
	private CaterpillarAI caterpillarScript;
	
	public RippleGenerator rippleGeneratorScript;
	
	public virtual void Start ()
	{
		caterpillarScript = ((CaterpillarAI)(GameObject.FindGameObjectWithTag("Caterpillar").GetComponent(typeof(CaterpillarAI))));
	}
	
	public virtual void OnFingerDown ( ArgumentTouch argumentTouch  )
	{
		tapTime = Time.time;
		initScreenPos = argumentTouch.touch.position;
		rippleGeneratorScript.doFingerRipple(argumentTouch.touch.worldPosition);
	}
	
	public virtual void OnFingerUp ( ArgumentTouch argumentTouch  )
	{
		// Squared distances are compared to skip a square root; the limit is 5% of screen height,
		// e.g. 50 pixels (2500 squared) on a 1000-pixel-tall screen.
		if (((initScreenPos - argumentTouch.touch.position).sqrMagnitude < (Screen.height * 0.05f * (Screen.height * 0.05f))))
		{
			StartCoroutine(caterpillarScript.tappedOnFloor(argumentTouch.touch.worldPosition, false,false));
			Camera.main.SendMessage("setCameraFollowUltimateTarget",argumentTouch.touch.worldPosition);
		}
	}
	
	public virtual void OnFingerDrag ( ArgumentTouch argumentTouch  )
	{}
	
	public virtual void OnFingerOverPassed (  )
	{}
	
	public virtual void OnFingerUpAsButton (  )
	{}
}
