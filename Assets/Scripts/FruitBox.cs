using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class FruitBox : MonoBehaviour
{
	public GameObject[] fruits;
	private int i;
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
		i = 0;
		for ( ; i < fruits.Length; i++ )
		{
			if ( fruits[i] != null )
			{
				fruits[i].SendMessage( "pickUp", argumentTouch );
				draggedFruit = fruits[i];
				draggedFruitRot = fruits[i].transform.eulerAngles;
				draggedFruitPos = fruits[i].transform.position;
				fruits[i] = null;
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
		if ( i >= fruits.Length || fruits[i] != null )
		{
			return;
		}
		fruits[i] = draggedFruit;
		fruits[i].transform.parent = transform;
		fruits[i].transform.eulerAngles = draggedFruitRot;
		fruits[i].transform.position = draggedFruitPos;
		fruits[i].tag = "Untagged";
	}
	
	public virtual void Main()
	{
	}
	
}
