/*
 * Forwards finger events from this collider to sendMessagesTo. While the caterpillar hangs on the
 * vine, a finger down goes to its dragSwing instead, but drag and up events are still forwarded.
 * The remaining handlers do nothing.
 */
using UnityEngine;

[System.Serializable]
public class ColliderSendMessagesUpwards : MonoBehaviour {
	public GameObject sendMessagesTo;
	public void OnFingerDown(ArgumentTouch argumentTouch)
	{
		if(CaterpillarAI.currentActivity == "HangingOnVine"){ 
			GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("dragSwing",argumentTouch);
		}else{
			sendMessagesTo.SendMessage("OnFingerDown",argumentTouch);
		}
	}
	public void OnFingerDrag(ArgumentTouch argumentTouch)
	{
		sendMessagesTo.SendMessage("OnFingerDrag",argumentTouch);
	}
	public void OnFingerUp(ArgumentTouch argumentTouch)
	{
		sendMessagesTo.SendMessage("OnFingerUp",argumentTouch);
	}
	public void OnFingerUpAsButton(ArgumentTouch argumentTouch)
	{

	}
	public void OnFingerOver(ArgumentTouch argumentTouch)
	{

	}
	public void OnFingerOverPassed(ArgumentTouch argumentTouch)
	{
	}
}
