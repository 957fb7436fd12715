/*
 * Registers this object's snap point, together with snapAnimationName, with the CaterpillarAI on
 * the object tagged "Caterpillar", by default from Start, and removes it when asked. Both methods
 * resolve the point the same way: use snapTransform if set, otherwise look up a child named
 * "SnapToPoint" and cache it; with neither, they log an error and do nothing more.
 */
using UnityEngine;

[System.Serializable]
public class SnapToObject : MonoBehaviour
{
	public Transform snapTransform;

	public string snapAnimationName;

	public bool addSnapTransformOnAwake;

	public SnapToObject()
	{
		addSnapTransformOnAwake = true;
	}

	public virtual void Start()
	{
		if (addSnapTransformOnAwake)
		{
			addSnapTransform();
		}
	}

	public virtual void addSnapTransform()
	{
		GameObject snapPointObj = null;
		// The lookup runs only once, because a found transform is kept in snapTransform.
		if (snapTransform == null)
		{
			snapPointObj = ObjectFinding.FindInChildren(gameObject, "SnapToPoint");
			if (snapPointObj != null)
			{
				snapTransform = snapPointObj.transform;
			}
		}
		if (snapTransform != null)
		{
			// This needs a tagged Caterpillar object that has a CaterpillarAI component.
			CaterpillarAI caterpillarScript = (CaterpillarAI)GameObject.FindWithTag("Caterpillar").GetComponent(typeof(CaterpillarAI));
			caterpillarScript.addSnapTransform(snapTransform, snapAnimationName);
		}
		else
		{
			Debug.LogError("This 'Snap-To' Object is not set up corectly!");
		}
	}

	public virtual void removeSnapTransform()
	{
		GameObject snapPointObj = null;
		if (snapTransform == null)
		{
			snapPointObj = ObjectFinding.FindInChildren(gameObject, "SnapToPoint");
			if (snapPointObj != null)
			{
				snapTransform = snapPointObj.transform;
			}
		}
		if (snapTransform != null)
		{
			CaterpillarAI caterpillarScript = (CaterpillarAI)GameObject.FindWithTag("Caterpillar").GetComponent(typeof(CaterpillarAI));
			caterpillarScript.removeSnapTransform(snapTransform);
		}
		else
		{
			Debug.LogError("This 'Snap-To' Object is not set up corectly!");
		}
	}
}
