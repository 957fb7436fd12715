/*
 * Forwards this renderer's visibility callbacks to the parent object with SendMessage.
 */
using UnityEngine;

[System.Serializable]
public class CaterpillarVisibilityChecker : MonoBehaviour
{
	public void OnBecameInvisible()
	{
		this.transform.parent.SendMessage("OnBecameInvisible");
	}
	
	public void OnBecameVisible()
	{
		this.transform.parent.SendMessage("OnBecameVisible");
	}
	
}
