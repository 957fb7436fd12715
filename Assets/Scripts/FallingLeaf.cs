/*
 * Animates one leaf falling to the ground. fallFrom moves the object down at a randomized speed
 * while two child transforms spin, then eases it onto y 0 and levels the leaf. The spin strength
 * is tweenedValue, which tweenValue eases in a separate coroutine, so each phase starts a new
 * tween to set how fast the leaf turns. The counters fallID and tweenID let a newer fall or tween
 * stop an older one that is still running.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FallingLeaf : MonoBehaviour{
	
	public float fallingSpeed = 2;
	
	public float pivotRotationSpeed = 250;
	public float leafRotationSpeed = 250;
	
	public Transform pivotTransform;
	public Transform leafTransform;
	
	private float tweenedValue;
	
	private Renderer leafRenderer;
	
	public virtual void Start(){
		// The leaf is the pivot's first child, so the pivot spins around y while the leaf tumbles
		// around its own x axis.
		leafTransform = this.pivotTransform.GetChild(0);
		leafRenderer = leafTransform.gameObject.GetComponent<Renderer>();

		var initPos = transform.position;
		// Depth is fixed at 70 units less than the camera's z, whatever depth the object was
		// spawned at.
		initPos.z = Camera.main.transform.position.z - 70;
		transform.position = initPos;
		
		var textureOffset = leafRenderer.material.mainTextureOffset;
		// Random.Range with ints excludes the max, so this picks a row offset of 0, 0.25, 0.5 or
		// 0.75.
		textureOffset.y = Random.Range(0, 4) * 0.25f;
		leafRenderer.material.mainTextureOffset = textureOffset;

		this.gameObject.hideFlags = HideFlags.HideInHierarchy;
	}
	
	public virtual void RandomTextureOffset(){
		// Scales the texture to a quarter of its height, so each 0.25 offset step shows one of
		// four stacked images. The renderer is fetched again, so this works even before Start has
		// run.
		leafRenderer = leafTransform.gameObject.GetComponent<Renderer>();
		var textureScale = leafRenderer.material.mainTextureScale;
		textureScale.y = 0.25f;
		leafRenderer.material.mainTextureScale = textureScale;
		var textureOffset = leafRenderer.material.mainTextureOffset;
		textureOffset.y = Random.Range(0, 4) * 0.25f;
		leafRenderer.material.mainTextureOffset = textureOffset;
	}
	
	private int fallID = 0;
	public virtual IEnumerator fallFrom(Vector3 startPosition)
	{	
		// Each call bumps fallID, and an earlier fall still running sees the mismatch at its next
		// check and stops, so only the latest fall moves the leaf.
		fallID++;
		var internalID = fallID;
		
		RandomTextureOffset();
		
		transform.position = startPosition;
				
		var startColor = leafRenderer.material.color;
		// Alpha is forced to 1 on every fall, so the leaf starts fully opaque.
		startColor.a = 1.0f;
		leafRenderer.material.color = startColor;
		
		// With the default fallingSpeed of 2, this gives between 1.4 and 2.6 units per second.
		var speed = Random.Range(fallingSpeed-0.6f, fallingSpeed+0.6f);
		
		// The spin multiplier starts at 3.5 and eases to 1 over 2 seconds, so the leaf tumbles
		// fast at first.
		StartCoroutine(tweenValue(3.5f, 1, 2));
		
		pivotTransform.Rotate(new Vector3(0,Random.Range(0f,360f),0));
		leafTransform.Rotate(new Vector3(Random.Range(0f,360f),0,0));
		// Free fall ends at y 0.5, and the landing phase below covers the last half unit.
		while((transform.position.y > 0.5f) && (fallID == internalID)){
			var position = transform.position;
			position.y -= Time.deltaTime * speed;
			transform.position = position;
			
			pivotTransform.Rotate(new Vector3(0,pivotRotationSpeed*tweenedValue,0) * Time.deltaTime);
			leafTransform.Rotate(new Vector3(leafRotationSpeed*tweenedValue,0,0) * Time.deltaTime);
			yield return null;
		}
		
		// A cancelled fall skips landing, so it cannot move a leaf that a newer fall now controls.
		if(fallID != internalID) yield break;
		
		var time = Time.deltaTime;
			
		var startAngle = leafTransform.localEulerAngles.x;
		var deltaAngle = Mathf.DeltaAngle(startAngle, 0);
		// 0.5 / speed is the time needed to cover the last 0.5 units at the fall speed; a speed of
		// 2 gives 0.25 seconds.
		var duration = 0.5f / speed;
		
		StartCoroutine(tweenValue(1, 0, duration));
		while((time < duration) && (fallID == internalID)){
			var landingPosition = transform.position;
			// Starts at 0.5 with a change of -0.5 over duration, so y reaches 0 as time reaches
			// duration.
			landingPosition.y = Tween.Linear(time, 0.5f, -0.5f, duration);
			transform.position = landingPosition;
			pivotTransform.Rotate(new Vector3(0,pivotRotationSpeed*tweenedValue,0) * Time.deltaTime);
			var angles = leafTransform.localEulerAngles;
			// DeltaAngle gives the shortest signed turn to 0, so a leaf at 350 degrees turns +10
			// rather than -350.
			angles.x = Tween.QuadOut(time, startAngle, deltaAngle, duration);
			leafTransform.localEulerAngles = angles;
			time += Time.deltaTime;
			yield return null;
		}
		
		if(fallID != internalID) yield break;

		// The loop stops before time reaches duration, so the final pose is set exactly here.
		var finalPosition = transform.position;
		finalPosition.y = 0;
		transform.position = finalPosition;
		var finalAngles = leafTransform.localEulerAngles;
		finalAngles.x = 0;
		leafTransform.localEulerAngles = finalAngles;
	}
	
	private int tweenID = 0;
	public virtual IEnumerator tweenValue(float startValue, float targetValue, float duration){
		// A newer tween bumps tweenID and older ones stop, so only one writes tweenedValue. The
		// value stays at its last computed step and is never set exactly to targetValue.
		tweenID++;
		var internalID = tweenID;
		var changeInValue = targetValue - startValue;
		var time = Time.deltaTime;
		while ((time < duration) && (tweenID == internalID)) {
			tweenedValue = Tween.QuadOut(time, startValue, changeInValue, duration);
			time += Time.deltaTime;
			yield return null;
		}
	}
}
