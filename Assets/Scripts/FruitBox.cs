/*
 * Deals fruits out of a crate, one per touch. OnFingerDown sends "pickUp" to the first non-null
 * slot, clears that slot and remembers its index, object, rotation and position. Once every slot
 * is empty the crate registers itself with the main camera through
 * "addGOToTouchGestureExceptions". snapFruitBack puts the remembered fruit back into its slot.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class FruitBox : MonoBehaviour
{
	public GameObject[] fruits;
	private int draggedFruitIndex;
	private GameObject draggedFruit;
	private Vector3 draggedFruitRot;
	private Vector3 draggedFruitPos;
	
	public FruitBox()
	{
	}
	
	public virtual void Start()
	{
		draggedFruit = null;
	}
	
	public virtual void OnFingerDown( ArgumentTouch argumentTouch )
	{
		// When no fruit is left, the index stays at fruits.Length, which snapFruitBack treats as
		// nothing to restore.
		draggedFruitIndex = 0;
		for ( ; draggedFruitIndex < fruits.Length; draggedFruitIndex++ )
		{
			if ( fruits[draggedFruitIndex] != null )
			{
				fruits[draggedFruitIndex].SendMessage( "pickUp", argumentTouch );
				draggedFruit = fruits[draggedFruitIndex];
				draggedFruitRot = fruits[draggedFruitIndex].transform.eulerAngles;
				draggedFruitPos = fruits[draggedFruitIndex].transform.position;
				fruits[draggedFruitIndex] = null;
				return;
			}
		}
		MonoBehaviour.print( "No more Fruits in Crate" );
		draggedFruit = null;
		Camera.main.SendMessage( "addGOToTouchGestureExceptions", gameObject );
	}
	
	public virtual void OnFingerUp()
	{
	}
	
	public virtual void snapFruitBack()
	{
		// Also skips when the slot is already filled, so a repeated call does not overwrite it.
		if ( draggedFruitIndex >= fruits.Length || fruits[draggedFruitIndex] != null )
		{
			return;
		}
		fruits[draggedFruitIndex] = draggedFruit;
		fruits[draggedFruitIndex].transform.parent = transform;
		fruits[draggedFruitIndex].transform.eulerAngles = draggedFruitRot;
		fruits[draggedFruitIndex].transform.position = draggedFruitPos;
		fruits[draggedFruitIndex].tag = "Untagged";
	}
	
	public virtual void Main()
	{
	}
	
}
