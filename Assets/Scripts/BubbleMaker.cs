using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[System.Serializable]
public class BubbleMaker : MonoBehaviour
{
private float smoothTime = 0.15F;
private float angleVelocity = 0.0F;
private Vector3 velocity = Vector3.zero;

public float dragDistanceFromCamera = 19;
public GameObject bubblePrefab;
public int maxBubbles = 100;

private Vector3 positionInToyBox;
private GameObject toyBoxlid; //ToyBox script
private Vector3 rotationInBox;
private GameObject caterpillar; //Caterpillar, holder for bubbles
private float tapTime = 0;

private bool isOutOfBox = false;
private GameObject[] bubbles;
private int poolPointer = 0;
private float draggedDistance = 0; //for spawning bubbles
private Vector3 lastBubbleSpawnPosition;
public Transform bubbleSpawnerTransform; //append localposition to spawned bubble worldposition

private UnityEngine.AI.NavMeshObstacle navMeshObstacle;

public Transform lidClosedRefTransform; //for calculating offset in case I move objects later
private Vector3 pressedInPosition;
private Vector3 pressedInRotation;

//Fall
private Rigidbody rigidb;

	// Use this for initialization
	public virtual void Start () {
	
		transform.parent = null;	
		// The resting box pose is read once, after detaching, and is used later to drag the toy
		// back in.
		positionInToyBox = transform.position; //for dragging back
		rotationInBox = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
		toyBoxlid = GameObject.FindGameObjectWithTag("ToyBox");
		caterpillar = GameObject.FindGameObjectWithTag("Caterpillar");
		navMeshObstacle = (UnityEngine.AI.NavMeshObstacle) gameObject.GetComponent(typeof(UnityEngine.AI.NavMeshObstacle));
		
		//get pressed from box refernce
		lidClosedRefTransform.parent = null;
		pressedInPosition = lidClosedRefTransform.position;
		pressedInRotation = Geometry.EulerAnglesToHumanAngles(lidClosedRefTransform.eulerAngles);
		
		//parent bubble burst
		GameObject.FindGameObjectWithTag("BubbleBurst").transform.parent = null;
		
		// This sends to caterpillar, so caterpillar must already be found above.
		poolBubbles();
		
		StartCoroutine(fallCheck());
		
		rigidb = GetComponent<Rigidbody>();
		// Progress 0 starts the toy at the pressed-in pose.
		readLidOpenProgress(0);
		
	}
	
	public virtual void OnFingerDown()
	{
		caterpillar.SendMessage("bubbleMakerPickedUp");
		tapTime = Time.time;
		
		// The body is kinematic while held so physics does not fight the drag.
		rigidb.isKinematic = true;
		navMeshObstacle.enabled = false;
	}
	
	
	public virtual void OnFingerDrag(ArgumentTouch argumentTouch)
	{
		Vector2 boxPosInScreenCoords = Camera.main.WorldToScreenPoint(positionInToyBox);
		
		//add a tolerance because toybox starts some pixels lower than toys
		float lerpRange = Screen.height*0.2f; //default
		if(argumentTouch.touch.position.y < boxPosInScreenCoords.y) lerpRange = Screen.height*0.05f;
		
		Vector3 mousePos = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, dragDistanceFromCamera));
		// 1 marks the edge of the box zone. The zone reaches 20% of screen height away from the
		// box, or 5% when the touch is below it. On a 1000 px screen, a touch 100 px above the box
		// gives 0.5.
		float tapDistanceFromToybox = (argumentTouch.touch.position-boxPosInScreenCoords).magnitude/lerpRange;
		#pragma warning disable CS0219 //https://stackoverflow.com/questions/15781355/c-sharp-disable-warning-on-a-specific-line
		Vector3 bubbleMakerDefaultEulerAngle = Vector3.zero;
		#pragma warning restore

		// Fast horizontal strokes (more than 3 px per event) tilt the toy. Otherwise it eases
		// toward zero rotation.
		if(argumentTouch.delta.x > 3) bubbleMakerDefaultEulerAngle = new Vector3(-20, 110, 0); //if is fast, drag in non-resting direction
		if(argumentTouch.delta.x < -3) bubbleMakerDefaultEulerAngle = new Vector3(-20, -110, 0);
		
		if(tapDistanceFromToybox < 1){ //in Box
			
			// Touches below the box point keep the toy exactly at the box position.
			if (argumentTouch.touch.position.y < boxPosInScreenCoords.y) tapDistanceFromToybox = 0;
			transform.position = Tween.QuadIn (tapDistanceFromToybox, positionInToyBox, mousePos-positionInToyBox, 1);
			
			// Horizontal movement eases in with QuadIn, but height follows the finger linearly.
			float interpolatedHeight = Tween.Linear (tapDistanceFromToybox, positionInToyBox.y, mousePos.y-positionInToyBox.y, 1);
			#pragma warning disable CS0219 //https://stackoverflow.com/questions/15781355/c-sharp-disable-warning-on-a-specific-line
			Vector3 interpolatedPosition = this.transform.position;
			interpolatedPosition.y = interpolatedHeight;
			#pragma warning restore
			
			transform.position = interpolatedPosition;
			transform.eulerAngles = Vector3.SmoothDamp(Geometry.EulerAnglesToHumanAngles(this.transform.eulerAngles), rotationInBox, ref velocity, smoothTime);
			
			toyBoxlid.SendMessage("toyPointingAtToyBox");
			isOutOfBox = false;
			
		}else{ //out of box
			
			
			transform.position = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, dragDistanceFromCamera));
			if(transform.position.y < 1.5f){ //is on floor
				Vector3 floorPosition = transform.position;
				floorPosition.y = 1.5f;
				transform.position = floorPosition;
			}
			
			transform.eulerAngles = Vector3.SmoothDamp(Geometry.EulerAnglesToHumanAngles(this.transform.eulerAngles), bubbleMakerDefaultEulerAngle, ref velocity, smoothTime);
			
			isOutOfBox = true;
			
			//Spawn bubbles if dragged far enough
			if((transform.position-lastBubbleSpawnPosition).sqrMagnitude > 2)
			{
				lastBubbleSpawnPosition = transform.position;
				
				//spawn a bubble
				poolPointer ++;
				if(poolPointer >= maxBubbles) poolPointer = 0;
				bubbles[poolPointer].SendMessage("spawnAtPosition", bubbleSpawnerTransform.position);
			}
			
		}
		
	}
	
	
	public virtual void OnFingerUp(ArgumentTouch argumentTouch)
	{
		Vector2 boxPosInScreenCoords = Camera.main.WorldToScreenPoint(positionInToyBox);
		
		//add a tolerance because toybox starts some pixels lower than toys
		float lerpRange = Screen.height*0.2f; //default
		if(argumentTouch.touch.position.y < boxPosInScreenCoords.y) lerpRange = Screen.height*0.05f;
		
		float tapDistanceFromToybox = (argumentTouch.touch.position-boxPosInScreenCoords).magnitude/lerpRange;
		
		// Same zone test as the drag. Releasing inside it snaps the toy back into the box.
		if(tapDistanceFromToybox < 1){ //tap on lerp range on container
			transform.position = positionInToyBox;
			caterpillar.SendMessage("bubbleMakerPutToBox");
			
			isOutOfBox = false;
			
		}else{
			
			caterpillar.SendMessage("bubbleMakerOnTheFloor");
			
			isOutOfBox = true;
			
			rigidb.isKinematic = false;
			navMeshObstacle.enabled = true;
			// The released toy is placed at depth 15 and falls under physics from there.
			transform.position = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, 15));
			
		}
	}
	
	//this object is fat and hogs memory, for safety, it's pooled and loaded only once
	public virtual void poolBubbles()
	{
		bubbles = new GameObject[maxBubbles];
		UnityScript.Lang.Array bubbleList = new UnityScript.Lang.Array(); //for temporatily holding a sub pool
		
		for(int i = 0; i < maxBubbles; i ++)
		{
			bubbles[i] = Instantiate(bubblePrefab);
			bubbles[i].transform.position = new Vector3(0, 0, -30);
			bubbles[i].name = "Bubble "+i;
			bubbles[i].hideFlags = HideFlags.HideInHierarchy;
			
			
			// Every fourth bubble goes to the caterpillar. With 100 bubbles that is 25: indices 0,
			// 4, up to 96.
			if(i % 4 == 0) bubbleList.Push(bubbles[i]);
			
		}
		
		GameObject[] bubbleListArray = bubbleList.ToBuiltin(typeof(GameObject)) as GameObject[];
		caterpillar.SendMessage("poolBubbles", bubbleListArray);
		
	}

	//playfield enforcing, fall to ground if too low (user error, usually a rolled over siganl)
	public virtual IEnumerator fallCheck()
	{
		
		while(true)
		{
			
			// Checked once per second. Below -2 the toy is made kinematic for two frames around
			// the move to y = 1, then physics resumes.
			if(transform.position.y < -2)
			{
				rigidb.isKinematic = true;				
				
				yield return null;
				
				float groundHeight = 1;
				Vector3 newPosition = transform.position;
				newPosition.y = groundHeight;//match the height of dragging function that handles tapping on the floor
				transform.position = newPosition;
				
				yield return null;
				
				rigidb.isKinematic = false;				
			}
			
			yield return new WaitForSeconds(1);
			
		}
		
	}
	
	//read from used to control lid animation in ToyBox.cs
	public virtual void readLidOpenProgress(float lidAngleProgress)
	{
		// Progress 0 puts the toy at the pressed-in pose and 1 at the box pose. It is ignored
		// while the toy is out of the box.
		if(isOutOfBox) return; //don't interfere when user is controling this object with touch
		
		transform.position = Tween.Linear (lidAngleProgress, pressedInPosition, positionInToyBox-pressedInPosition, 1);
		transform.eulerAngles = Tween.Linear (lidAngleProgress, pressedInRotation, Geometry.EulerAnglesToHumanAngles(rotationInBox)-pressedInRotation, 1);
	}

}
