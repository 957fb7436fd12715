/*
 * Handles a fruit hanging from a BendingTree segment. Start inserts an "Origin" pivot between the
 * segment and the fruit, so bending and punch effects move the pivot while the fruit keeps its
 * local pose. Dragging an unpicked fruit sets the tree's bendAngle from the finger's sideways
 * offset. A ripe fruit is plucked by bending past 25 degrees, by a large vertical pull or by a
 * third poke, then follows the finger and on release is passed to "dropFruitBetweenRestrictions".
 * The caterpillar is pointed at the fruit on touch and released from it on finger up.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class FoodOnBendingTree : MonoBehaviour
{
	public Transform parentTreeSegment;
	public BendingTree bendingTreeScript;
	private Transform originTransform;
	private Vector3 originLocalPos;
	private Vector3 originLocalAngles;
	private Vector3 initLocalPos;
	private Vector3 initLocalEulerAngles;
	public float pluckDist;
	private bool fruitPicked;
	private float tapTime;
	private int pokeCount;
	private bool ripe;
	public Mesh notRipeMesh;
	private float draggingDistance;
	private Vector3 draggingOffset;
	
	public FoodOnBendingTree()
	{
		pluckDist = 1f;
		ripe = true;
	}
	
	public virtual void Start()
	{
		// The pivot is first placed 1.8 units up in the fruit's local space, then moved under the
		// segment and turned to face the fruit, and only then made the fruit's parent.
		GameObject originObject = new GameObject();
		originObject.name = "Origin";
		originTransform = originObject.transform;
		originTransform.parent = transform;
		originTransform.localPosition = new Vector3( 0f, 1.8f, 0f );
		originTransform.parent = parentTreeSegment;
		originTransform.LookAt( transform );
		transform.parent = originTransform;
		// Captured after reparenting, so these are relative to the pivot, which is what
		// snapFruitBack restores.
		initLocalPos = transform.localPosition;
		initLocalEulerAngles = transform.localEulerAngles;
		originLocalPos = originTransform.localPosition;
		originLocalAngles = originTransform.localEulerAngles;
	}
	
	public virtual void notRipe()
	{
		// Dropping the "FruitOnTree" tag makes OnFingerDown ignore this fruit, and the collider is
		// shrunk and raised.
		ripe = false;
		( (MeshFilter)GetComponent( typeof( MeshFilter ) ) ).mesh = notRipeMesh;
		gameObject.tag = "Untagged";
		SphereCollider sphereCollider = (SphereCollider)gameObject.GetComponent( typeof( SphereCollider ) );
		sphereCollider.radius = 0.3f;
		Vector3 center = sphereCollider.center;
		center.y = 1.43f;
		sphereCollider.center = center;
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
		// Keeping the pivot's distance and offset lets the drag move it without jumping to the
		// finger.
		draggingDistance = ( Camera.main.transform.position - originTransform.position ).magnitude;
		draggingOffset = originTransform.position - Camera.main.ScreenToWorldPoint( new Vector3( argumentTouch.touch.position.x, argumentTouch.touch.position.y, draggingDistance ) );
		gameObject.tag = "DraggedObject";
		GameObject.FindGameObjectWithTag( "Caterpillar" ).SendMessage( "lookAtObjectOfInterest", transform );
		bendingTreeScript.playShakeSound();
		// Stops any punch tween on the pivot so it does not fight the drag.
		iTween.Stop( originTransform.gameObject );
	}
	
	public virtual void OnFingerDrag( ArgumentTouch argumentTouch )
	{
		if ( gameObject.tag != "DraggedObject" )
		{
			return;
		}
		// Drags within 0.1 s of the tap are ignored, so a quick tap reaches OnFingerUp as a poke.
		if ( Time.time - tapTime < 0.1f )
		{
			return;
		}
		Vector3 fingerWorldPos = Camera.main.ScreenToWorldPoint( new Vector3( argumentTouch.touch.position.x, argumentTouch.touch.position.y, draggingDistance ) );
		if ( !fruitPicked )
		{
			bendingTreeScript.tailVelocity = 0;
			bendingTreeScript.bendAngle = 0;
			// The pivot is moved to the finger only to measure the sideways offset and is put back
			// two lines later; 0.5 units right of the segment gives a bendAngle of -10.
			originTransform.position = fingerWorldPos + draggingOffset;
			float horizontalOffset = originTransform.position.x - parentTreeSegment.position.x;
			bendingTreeScript.bendAngle = -horizontalOffset * 20f;
			originTransform.localPosition = originLocalPos;
			originTransform.LookAt( fingerWorldPos + Vector3.back );
			if ( !ripe )
			{
				// Unripe fruit only bends the tree and can never be plucked.
				return;
			}
			// Plucks when the offset exceeds 1.25 units (25 degrees) or the finger is more than
			// 0.75 units above or below the fruit.
			if ( Mathf.Abs( bendingTreeScript.bendAngle ) > 25f || Mathf.Abs( fingerWorldPos.y - transform.position.y ) > 0.75f )
			{
				fruitPicked = true;
				bendingTreeScript.playPickSound();
				// From now on the drag depth comes from the fruit's z minus 5, measured against
				// the camera's z.
				draggingDistance = transform.position.z - 5f - Camera.main.transform.position.z;
				transform.parent = null;
				transform.eulerAngles = Vector3.zero;
				originTransform.localEulerAngles = originLocalAngles;
			}
		}
		else
		{
			// A picked fruit follows one unit below the finger and never goes below y = 0.
			transform.position = fingerWorldPos - Vector3.up;
			if ( transform.position.y < 0f )
			{
				Vector3 position = transform.position;
				position.y = 0f;
				transform.position = position;
			}
		}
	}
	
	public virtual void OnFingerUp()
	{
		if ( !fruitPicked )
		{
			gameObject.tag = "FruitOnTree";
			originTransform.localEulerAngles = originLocalAngles;
			transform.localPosition = initLocalPos;
			transform.localEulerAngles = initLocalEulerAngles;
			// The count is raised before the check, so the third release of a ripe fruit drops it.
			pokeCount++;
			if ( pokeCount >= 3 && ripe )
			{
				transform.parent = null;
				transform.eulerAngles = Vector3.zero;
				fruitPicked = true;
				bendingTreeScript.playPickSound();
				gameObject.SendMessage( "dropFruitBetweenRestrictions", transform.position );
			}
			else
			{
				iTween.PunchRotation( originTransform.gameObject, new Hash
				{
					{ "x", 35 },
					{ "time", 2f }
				} );
			}
		}
		else if ( gameObject.tag == "Food" )
		{
			// A fruit already tagged "Food" returns here and skips clearing the caterpillar's
			// object of interest.
			return;
		}
		else
		{
			gameObject.SendMessage( "dropFruitBetweenRestrictions", transform.position );
		}
		GameObject.FindGameObjectWithTag( "Caterpillar" ).SendMessage( "makeObjOfInterestNull" );
	}
	
	public virtual void snapFruitBack()
	{
		// Undoes a pluck by returning the fruit under its pivot with the pose captured in Start.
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
	
	public virtual void Main()
	{
	}
	
}
