/*
 * Swaps a UI image between two assigned sprites, active or normal, as the caller toggles its
 * state.
 */
using UnityEngine;

[System.Serializable]
public class BreadCrumb : MonoBehaviour{
	
	public Sprite normalSprite;
	public Sprite activeSprite;
	public UnityEngine.UI.Image image;
	
	public virtual void Start ()
	{}
	
	public virtual void makeBreadCrumbActive ( bool b  )
	{
		if(b)
		image.sprite = activeSprite;
		else
		image.sprite = normalSprite;
	}
}
