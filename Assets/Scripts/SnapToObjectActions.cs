/*
 * When the caterpillar snaps on, sends messageToSend, with this transform as its argument, to the
 * Caterpillar-tagged object; a null or empty name sends nothing.
 */
using UnityEngine;

[System.Serializable]
public class SnapToObjectActions : MonoBehaviour
{
	public string messageToSend;

	public SnapToObjectActions()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void caterpillarSnappedOn()
	{
		if (!string.IsNullOrEmpty(messageToSend))
		{
			GameObject.FindGameObjectWithTag("Caterpillar").SendMessage(messageToSend, transform);
		}
	}

	public virtual void caterpillarIsInSnapArea(Vector3 caterpillarPosition)
	{
	}
}
