/*
 * Logs the object's name when a finger-down message reaches it and otherwise does nothing.
 */
using UnityEngine;

[System.Serializable]
public class DummyButton : MonoBehaviour{
	
	public virtual void Start ()
	{}

	
	public virtual void OnFingerDown (  )
	{
		print(gameObject.name + " - Finger Down");
	}
	
	public virtual void Update (  )
	{
	}
}
