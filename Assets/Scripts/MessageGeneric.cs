/*
 * Shows its configured message, and either tap handler destroys its parent object, which destroys
 * this one with it.
 */
using UnityEngine;

[System.Serializable]
public class MessageGeneric : MonoBehaviour
{
	public TextMesh textMesh;
	[TextArea(3,10)]
	public string message;

	public virtual void Start()
	{
		textMesh.text = message;
	}

	public virtual void fadeTapped()
	{
		Destroy(gameObject.transform.parent.gameObject);
	}
	public virtual void blueBGTapped()
	{
		Destroy(gameObject.transform.parent.gameObject);
	}
}
