/*
 * Handles a fruit hanging in a FruitTree. While unpicked, dragging moves the fruit and has the
 * tree follow two thirds of its offset from the start position. A ripe fruit is plucked once that
 * offset exceeds one unit, while an unripe one is held at one unit. After plucking, the fruit
 * follows the finger. On release the coroutine OnFingerUp either restores the fruit and settles
 * the tree, counts a poke and swings it, drops it after enough pokes, or sends a picked fruit to
 * "dropFruitInLine". fruitLastPickTime is shared by all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class FruitOnTree : MonoBehaviour
{
	public Transform originTransform;
	private float initDistFromCamera;
	private Vector3 posDifference;
	private Vector3 initLocalPos;
	private Vector3 initLocalScale;
	private Vector3 initLocalEulerAngles;
	private Vector3 initWorldPos;
	private Transform treeTransform;
	private FruitTree treeScript;
	private bool fruitPicked;
	private Vector3 dragOffset;
	private float dragDistFromCamera;
	private int pokeCount;
	[NonSerialized]
	public static float fruitLastPickTime;
	private bool ripe;
	public Texture2D notRipeTexture;
	public Mesh notRipeMesh;
	private float tapTime;
	
	public FruitOnTree()
	{
		ripe = true;
	}
	
	public virtual void Start()
	{
		fillInitValues();
	}
	
	public virtual void notRipe()
	{
		ripe = false;
		( (MeshFilter)GetComponent( typeof( MeshFilter ) ) ).mesh = notRipeMesh;
		GetComponent<Renderer>().material.mainTexture = notRipeTexture;
		gameObject.tag = "Untagged";
	}
	
	/// <summary>
	/// The origin is the current parent and the tree is the topmost ancestor, whose FruitTree
	/// component is used for all branch calls.
	/// </summary>
	public virtual void fillInitValues()
	{
		originTransform = transform.parent;
		initLocalPos = transform.localPosition;
		initWorldPos = transform.position;
		initLocalEulerAngles = transform.localEulerAngles;
		initLocalScale = transform.localScale;
		treeTransform = ObjectFinding.FindTopParent( transform );
		treeScript = (FruitTree)treeTransform.gameObject.GetComponent( typeof( FruitTree ) );
	}
	
	public virtual void setInitWorldPosition( Vector3 p )
	{
		// Replaces the reference point that drag offsets are measured from.
		initWorldPos = p;
	}
	
	public virtual void OnFingerDown( ArgumentTouch argumentTouch )
	{
		tapTime = Time.time;
		if ( fruitPicked )
		{
			return;
		}
		if ( gameObject.tag != "FruitOnTree" )
		{
			return;
		}
		posDifference = Vector3.zero;
		// Branch weights are set from the origin's position before the branches are reset.
		treeScript.setBranchWeights( originTransform.position );
		treeScript.resetBranches();
		initDistFromCamera = ( Camera.main.transform.position - transform.position ).magnitude;
		Ray ray = Camera.main.ScreenPointToRay( new Vector3( argumentTouch.touch.position.x, argumentTouch.touch.position.y, 0f ) );
		// Offset between the fruit and the finger ray at the fruit's own distance, so the grab
		// point stays under the finger.
		dragOffset = ray.GetPoint( initDistFromCamera ) - transform.position;
		gameObject.tag = "DraggedObject";
		GameObject.FindGameObjectWithTag( "Caterpillar" ).SendMessage( "lookAtObjectOfInterest", transform );
	}
	
	public virtual void OnFingerDrag( ArgumentTouch argumentTouch )
	{
		if ( gameObject.tag != "DraggedObject" )
		{
			return;
		}
		if ( Time.time - tapTime < 0.1f )
		{
			return;
		}
		// Unparented on every drag event; OnFingerUp reparents if the fruit was not picked.
		transform.parent = null;
		if ( !fruitPicked )
		{
			treeScript.fruitPulled = true;
			Ray ray = Camera.main.ScreenPointToRay( new Vector3( argumentTouch.touch.position.x, argumentTouch.touch.position.y, 0f ) );
			transform.position = ray.GetPoint( initDistFromCamera ) - dragOffset;
			posDifference = transform.position - initWorldPos;
			if ( !ripe && posDifference.sqrMagnitude > 1f )
			{
				// Unripe fruit is held to one unit from its start: a 2-unit pull becomes 1 unit in
				// the same direction.
				posDifference.Normalize();
				transform.position = initWorldPos + posDifference;
			}
			treeScript.followFruit( posDifference * 0.67f );
			transform.LookAt( originTransform );
			// After aiming at the origin, the fruit is turned 90 degrees about its local x axis.
			transform.Rotate( 90f, 0f, 0f );
			// Compared in squared units, so this means a pull of more than one unit.
			if ( posDifference.sqrMagnitude > 1f && ripe )
			{
				fruitLastPickTime = Time.time;
				treeScript.fruitPulled = false;
				fruitPicked = true;
				StartCoroutine( treeScript.settle( posDifference ) );
				treeScript.playPickSound();
				transform.eulerAngles = new Vector3( 0f, UnityEngine.Random.Range( 0f, 360f ), 0f );
				// Same depth rule as the crate: with the camera at z -10 and a random value of 0
				// it gives 8.2.
				dragDistFromCamera = -1.8f + UnityEngine.Random.Range( -1.15f, 1.15f ) - Camera.main.transform.position.z;
			}
		}
		else
		{
			transform.position = Camera.main.ScreenToWorldPoint( new Vector3( argumentTouch.touch.position.x, argumentTouch.touch.position.y, dragDistFromCamera ) );
			Vector3 position = transform.position;
			position.y = transform.position.y - 1f;
			transform.position = position;
			if ( transform.position.y < 0f )
			{
				position = transform.position;
				position.y = 0f;
				transform.position = position;
			}
		}
	}
	
	public virtual IEnumerator OnFingerUp()
	{
		if ( !fruitPicked )
		{
			gameObject.tag = "FruitOnTree";
			iTween.Stop( gameObject );
			// Waits one frame after stopping the tween before restoring the pose.
			yield return null;
			transform.parent = originTransform;
			transform.localPosition = initLocalPos;
			transform.localEulerAngles = initLocalEulerAngles;
			MonoBehaviour.print( posDifference.magnitude );
			// Only near-still releases count as pokes; larger pulls let the tree settle instead.
			if ( posDifference.magnitude < 0.1f )
			{
				// Checked before incrementing, so the fourth tap drops a ripe fruit.
				if ( pokeCount >= 3 && ripe )
				{
					// Roughly one third of the way from the fruit toward the caterpillar, with z
					// replaced by a random depth around -1.8.
					Vector3 dropPos = ( GameObject.FindWithTag( "Caterpillar" ).transform.position + transform.position * 2f ) * 0.333f;
					dropPos.z = -1.8f + UnityEngine.Random.Range( -1.15f, 1.15f );
					transform.parent = null;
					transform.eulerAngles = new Vector3( 0f, UnityEngine.Random.Range( 0f, 360f ), 0f );
					gameObject.SendMessage( "dropFruitInLine", dropPos );
					treeTransform.SendMessage( "flickFruit" );
				}
				else
				{
					pokeCount++;
					treeTransform.SendMessage( "flickFruit" );
					swing();
				}
			}
			else
			{
				treeTransform.SendMessage( "settle", posDifference );
			}
		}
		// Fruit dropped by poking keeps fruitPicked false, so it skips this block.
		if ( fruitPicked )
		{
			if ( gameObject.tag == "Food" )
			{
				// Ends without clearing the caterpillar's object of interest.
				yield break;
			}
			gameObject.SendMessage( "dropFruitInLine", transform.position );
		}
		GameObject.FindGameObjectWithTag( "Caterpillar" ).SendMessage( "makeObjOfInterestNull" );
	}
	
	public virtual void snapFruitBack()
	{
		transform.parent = originTransform;
		transform.localPosition = initLocalPos;
		transform.localEulerAngles = initLocalEulerAngles;
		gameObject.tag = "FruitOnTree";
		fruitPicked = false;
		GetComponent<Collider>().enabled = true;
	}
	
	public virtual void inputDisabled()
	{
		snapFruitBack();
	}
	
	public virtual void swing()
	{
		// Punches the parent, which is the origin, not the fruit itself.
		iTween.PunchRotation( gameObject.transform.parent.gameObject, new Hash { { "x", 35 }, { "time", 2f } } );
	}
	
	public virtual void OnFingerUpAsButton()
	{
	}
	
	public virtual void Main()
	{
	}
	
}
