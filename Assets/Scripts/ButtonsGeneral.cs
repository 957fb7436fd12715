/*
 * Gives an object a pressed look: finger down sets the material's texture offset x to 0.5 and dips
 * the object 0.015 units in local y, and finger up sets x back to 0 and raises it again.
 */
using UnityEngine;

[System.Serializable]
public class ButtonsGeneral : MonoBehaviour{
	
	public virtual void OnFingerDown ()
	{
		Vector2 uv = ((Renderer)GetComponent(typeof(Renderer))).material.mainTextureOffset;
		uv.x = 0.5f;
		((Renderer)GetComponent(typeof(Renderer))).material.mainTextureOffset = uv;
		
		Vector3 localPosition = transform.localPosition;
		// Down and up shift by the same amount, so the object only returns to its place when every
		// down is paired with an up.
		localPosition.y -= 0.015f;
		transform.localPosition = localPosition;
		
	}
	
	public virtual void OnFingerUp ()
	{
		Vector2 uv = ((Renderer)GetComponent(typeof(Renderer))).material.mainTextureOffset;
		uv.x = 0;
		((Renderer)GetComponent(typeof(Renderer))).material.mainTextureOffset = uv;
		
		Vector3 localPosition = transform.localPosition;
		localPosition.y += 0.015f;
		transform.localPosition = localPosition;
	}
}
