/*
 * Treats a near-stationary touch on the ice as a tap: finger-down stores where the touch began,
 * and finger-up, if it ended close by, sends the caterpillar and the main camera to the touched
 * world point.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Ice : MonoBehaviour
{
	private float tapTime;

	private Vector2 initScreenPos;

	private CaterpillarAI caterpillarScript;

	public virtual void Start()
	{
		caterpillarScript = (CaterpillarAI)GameObject.FindGameObjectWithTag("Caterpillar").GetComponent(typeof(CaterpillarAI));
	}

	public virtual void OnFingerDown(ArgumentTouch argumentTouch)
	{
		tapTime = Time.time;
		initScreenPos = argumentTouch.touch.position;
	}

	public virtual void OnFingerUp(ArgumentTouch argumentTouch)
	{
		float deltaX = initScreenPos.x - argumentTouch.touch.position.x;
		float deltaY = initScreenPos.y - argumentTouch.touch.position.y;
		// Squared lengths avoid a square root; on a 1000-pixel-high screen the release must land
		// within 50 pixels of the start.
		if (deltaX * deltaX + deltaY * deltaY < Screen.height * 0.05f * (Screen.height * 0.05f))
		{
			StartCoroutine(caterpillarScript.tappedOnIce(argumentTouch.touch.worldPosition));
			Camera.main.SendMessage("setCameraFollowUltimateTarget", argumentTouch.touch.worldPosition);
		}
	}

	public virtual void OnFingerDrag(ArgumentTouch argumentTouch)
	{
	}

	public virtual void OnFingerOverPassed()
	{
	}

	public virtual void OnFingerUpAsButton()
	{
	}

	public virtual void Main()
	{
	}
}
