using UnityEngine;

[System.Serializable]
public class ButtonsGeneral : MonoBehaviour{
	
	public virtual void OnFingerDown ()
	{
		Vector2 uv = ((Renderer)GetComponent(typeof(Renderer))).material.mainTextureOffset;
		float a = 0.5f;
		uv.x = a;
		((Renderer)GetComponent(typeof(Renderer))).material.mainTextureOffset = uv;
		
		float b = transform.localPosition.y - 0.015f;
		Vector3 localPosition = transform.localPosition;
		localPosition.y = b;
		transform.localPosition = localPosition;
		
	}
	
	public virtual void OnFingerUp ()
	{
		Vector2 uv = ((Renderer)GetComponent(typeof(Renderer))).material.mainTextureOffset;
		float a = 0;
		uv.x = a;
		((Renderer)GetComponent(typeof(Renderer))).material.mainTextureOffset = uv;
		
		float b = transform.localPosition.y + 0.015f;
		Vector3 localPosition = transform.localPosition;
		localPosition.y = b;
		transform.localPosition = localPosition;
	}
}
