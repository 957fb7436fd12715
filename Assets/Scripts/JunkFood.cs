/*
 * Removing this item steps the shared PicnicBasket name pointer back by one, clamped at zero, then
 * destroys the object.
 */
using System;
using UnityEngine;

[Serializable]
public class JunkFood : MonoBehaviour
{
	public virtual void Start()
	{
	}

	public virtual void snapFruitBack()
	{
		PicnicBasket.namesPointer--;
		if (PicnicBasket.namesPointer < 0)
		{
			PicnicBasket.namesPointer = 0;
		}
		UnityEngine.Object.Destroy(gameObject);
	}

	public virtual void Main()
	{
	}
}
