/*
 * Makes a tree's branch transforms sway in response to a grabbed fruit, camera movement and leaf
 * drops, and regrows fruit once none remain. Start gathers the branches and their rest positions,
 * then setBranchWeights must run before any followFruit call. Every branch pose is rest position
 * plus a weighted offset. flickFruit hands off to settle, which tweens the offset back to zero
 * while dropping pooled leaves. settleID is shared by these coroutines so that the newest one
 * cancels older ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FruitTree : MonoBehaviour {

	/// <summary>
	/// Upper limit on the length of the offset that followFruit and settle apply, in world units.
	/// </summary>
	private float maxMovement = 1;

	public Transform[] branchesTransforms;
	public Vector3[] initLocPositions;
	public Vector3 rotNormVector;
	public float[] branchWeights;
	
	public GameObject leaf;
	public int leafPoolSize = 25;
	public GameObject[] leafs;
	/// <summary>
	/// Ring index into leafs, advanced before each use, so the first leaf dropped is index 1.
	/// </summary>
	private int leafPoolPointer = 0;
	
	private Vector3 refPos;

	public AudioClip[] pickSounds;
	public AudioClip shakeSound;

	private float[] diffs;
	private float[] tailVelocities;
	private float[] frictions;
	public bool fruitPulled;
	/// <summary>
	/// Each animation bumps this and keeps running only while it still matches the value it
	/// captured, so any later call ends earlier loops.
	/// </summary>
	private int settleID = 0;
	public GameObject fruitPrefab;

	public virtual void Start () {
		List<Transform> branchTransformList = new List<Transform>();
		int i = 0;
		
		// Only grandchildren of active children whose name contains "Koruna" become branches;
		// deeper descendants are not searched.
		foreach(Transform child in transform){
			if(child.gameObject.activeInHierarchy){
				foreach(Transform child1 in child){
					if(child1.name.Contains("Koruna")){
						branchTransformList.Add(child1);
					}
				}
			}
		}
		Debug.Log(gameObject.name + "Koruny: " + branchTransformList.Count);

		branchesTransforms = branchTransformList.ToArray();

		List<Vector3> initPositions = new List<Vector3>();
		
		for(int j = 0; j < branchesTransforms.Length; ++j)
			initPositions.Add(branchesTransforms[j].localPosition);

		initLocPositions = initPositions.ToArray();

		leafs = new GameObject[leafPoolSize];

		// Builds the pool from clones of the scene leaf, then destroys that template.
		for(i= 0; i < leafPoolSize; ++i)
			leafs[i] = Instantiate(leaf);

		Destroy(leaf);

		diffs = new float[branchesTransforms.Length];
		tailVelocities = new float[branchesTransforms.Length];
		frictions = new float[branchesTransforms.Length];
		rollFrictions();
	}

	public virtual void rollFrictions(){
		for(int i = 0; i <frictions.Length; ++i)
			frictions[i] = Random.Range(0.2f, 1f);
	}

	public virtual void playPickSound(){
		GetComponent<AudioSource>().PlayOneShot(pickSounds[Random.Range(0, pickSounds.Length)]);
	}
	
	public virtual void resetBranches(){	
		settleID++;
		followFruit(Vector3.zero);
	}

	/// <summary>
	/// Weights are taken from squared distances to refP. For squared distances 1, 4 and 9, min is 1
	/// and max is 9. The nearest gets 0.9, the middle gets 0.5·(1−3/8)=0.3125, and the farthest
	/// gets 0. If all distances are equal, including when there is a single branch, every weight is
	/// 0.
	/// </summary>
	public virtual void setBranchWeights(Vector3 refP){
		float minLen = Mathf.Infinity;
		float maxLen = 0;
		float[] distFromMouse;
		UnityScript.Lang.Array tempArray = new UnityScript.Lang.Array();
		// Stored so that dropLeaves can spawn leaves near the last grab point.
		refPos = refP;

		for(int i = 0; i < branchesTransforms.Length; ++i){
			float diff = (branchesTransforms[i].position - refP).sqrMagnitude;
			tempArray.Push(diff);
			if(diff > maxLen)
				maxLen = diff;
			if(diff < minLen)
				minLen = diff;
		}

		distFromMouse = tempArray.ToBuiltin(typeof(float)) as float[];

		tempArray.length = 0;
		for(int i = 0; i < branchesTransforms.Length; ++i){
			float f;
			if(maxLen - minLen != 0){
				f = 1 - (distFromMouse[i] - minLen) / (maxLen - minLen);
				if(f != 1)
					f *= 0.5f; 
				else
					f = 0.9f;
			}
			else{
				f = 0.0f;
			}
			tempArray.Push(f);
		}
		
		branchWeights = tempArray.ToBuiltin(typeof(float)) as float[];
	}

	public virtual void followFruit(Vector3 posDifference){
		// The clamped world offset is divided by the tree's scale and rotated by its orientation,
		// so it can be added to local positions.
		posDifference = Vector3.ClampMagnitude(posDifference, maxMovement);
		posDifference.x /= transform.localScale.x;
		posDifference.y /= transform.localScale.y;
		posDifference.z /= transform.localScale.z;

		posDifference = Quaternion.Euler(transform.eulerAngles) * posDifference;
		
		for(int i = 0; i < branchesTransforms.Length; ++i){
			// A branch with weight 0 stays at its rest position. branchWeights must already match
			// branchesTransforms in length.
			branchesTransforms[i].localPosition = initLocPositions[i] + posDifference * branchWeights[i];
		}
	}

	public virtual IEnumerator flickFruit(){
		settleID++;
		int internalID = settleID;

		Vector3 startValue = Vector3.zero;
		// Offset is tweened from zero toward this dip over 0.3 s, then settle takes over from the
		// last value reached.
		Vector3 changeInValue = new Vector3(0, -0.35f, 0.25f);
		float time = Time.deltaTime;
		float duration = 0.3f;
		Vector3 tweenedValue = default(Vector3);		
		
		while(time < duration && settleID == internalID){
			tweenedValue = Tween.QuadInOut(time, startValue, changeInValue, duration);
			followFruit(tweenedValue);
			time += Time.deltaTime;
			yield return null;
		}

		if(settleID == internalID)
			StartCoroutine(settle(tweenedValue));
	}

	public virtual IEnumerator settle(Vector3 posDifference){
		settleID++;
		int internalID = settleID;

		// Random.Range with ints excludes the maximum, so 2 or 3 leaves drop.
		StartCoroutine(dropLeaves(Random.Range(2,4)));

		posDifference = Vector3.ClampMagnitude(posDifference, maxMovement);
		Vector3 startValue = posDifference;
		// Three phases follow: from p toward −0.8p, then toward the negation of that value
		// (maxMovement is 1), then toward zero. Each phase lasts 0.4 s.
		Vector3 changeInValue = posDifference * -0.8f - startValue;
		float time = Time.deltaTime;
		float duration = 0.4f;
		Vector3 tweenedValue = default(Vector3);

		while(time < duration && settleID == internalID){
			tweenedValue = Tween.QuadInOut(time, startValue, changeInValue, duration);
			followFruit(tweenedValue);
			time += Time.deltaTime;
			yield return null;
		}

		startValue = tweenedValue;
		changeInValue = tweenedValue * -maxMovement - startValue;
		time = Time.deltaTime;
		duration = 0.4f;

		while(time < duration && settleID == internalID){
			tweenedValue = Tween.QuadInOut(time, startValue, changeInValue, duration);
			followFruit(tweenedValue);
			time += Time.deltaTime;
			yield return null;
		}

		startValue = tweenedValue;
		changeInValue = Vector3.zero - startValue;
		time = Time.deltaTime;
		duration = 0.4f;

		while(time < duration && settleID == internalID){
			tweenedValue = Tween.QuadInOut(time, startValue, changeInValue, duration);
			followFruit(tweenedValue);
			time += Time.deltaTime;
			yield return null;
		}

		// rollFrictions runs even when this settle was superseded.
		if(settleID == internalID)
			followFruit(Vector3.zero);
		rollFrictions();
	}

	public virtual IEnumerator respawnFruit(RespawnFruitData respawnFruitData){
		// After an initial 3 s, it polls every 2 s until no object tagged FruitOnTree or Food
		// exists.
		yield return new WaitForSeconds(3);

		int fruitCount = 0;

		fruitCount = GameObject.FindGameObjectsWithTag("FruitOnTree").Length;
		fruitCount += GameObject.FindGameObjectsWithTag("Food").Length;
		while(fruitCount > 0){
			yield return new WaitForSeconds(2);
			fruitCount = GameObject.FindGameObjectsWithTag("FruitOnTree").Length;
			fruitCount += GameObject.FindGameObjectsWithTag("Food").Length;
		}

		GameObject newFruit = Instantiate(fruitPrefab);

		newFruit.transform.parent = respawnFruitData.originTransform;
		newFruit.transform.localPosition = respawnFruitData.initLocalPos;
		newFruit.transform.localEulerAngles = respawnFruitData.initLocalEulerAngles;
		newFruit.transform.localScale = respawnFruitData.initLocalScale;
		// The collider stays off until regrowth ends, 4.1 s later, just past the 4 s scale and
		// wiggle.
		newFruit.GetComponent<Collider>().enabled = false;

		Vector3 targetScale = respawnFruitData.originTransform.localScale;

		respawnFruitData.originTransform.localScale = Vector3.zero;

		// The origin spends one frame at zero scale before the scale-up starts.
		yield return null;

		iTween.ScaleTo(respawnFruitData.originTransform.gameObject, targetScale, 4.0f);
		StartCoroutine(wiggle(respawnFruitData.originTransform, 0.5f, 4.0f));

		yield return new WaitForSeconds(4.1f);

		newFruit.GetComponent<Collider>().enabled = true;
		newFruit.SendMessage("setInitWorldPosition", respawnFruitData.initWorldPos);
		newFruit.tag = "FruitOnTree";
	}

	public virtual IEnumerator wiggle(Transform objectTransform, float wiggleAmount, float totalDuration){
		Vector3 initEulerAngles = Geometry.EulerAnglesToHumanAngles(objectTransform.localEulerAngles);
		float time;
		Vector3 startValue;
		Vector3 targetValue;
		Vector3 changeInValue;
		float duration;
		float totalTime = 0.0f;
		while(totalTime < totalDuration){
			// With wiggleAmount 0.5, each swing reaches 2.5–5 degrees from the start pose and
			// lasts 0.05–0.1 s.
			float amount = Random.Range(5f,10f) * wiggleAmount;
			Vector3 targetRot = Random.onUnitSphere * amount;
			
			time = Time.deltaTime;
			startValue = Geometry.EulerAnglesToHumanAngles(objectTransform.localEulerAngles);
			targetValue = initEulerAngles +targetRot;
			changeInValue = targetValue - startValue;
			duration = amount * 0.02f;
			while(time < duration){
				objectTransform.localEulerAngles = Tween.QuadInOut(time, startValue, changeInValue, duration);
				time += Time.deltaTime;
				yield return null;
			}
			// Adds the elapsed tween time, which is at least that swing's duration, toward
			// totalDuration.
			totalTime += time;
			yield return null;
		}
			
		time = Time.deltaTime;
		startValue = Geometry.EulerAnglesToHumanAngles(objectTransform.localEulerAngles);
		targetValue = initEulerAngles;
		changeInValue = targetValue - startValue;
		duration = 0.5f;
		// Eases back to the starting angles over 0.5 s, then snaps exactly to them.
		while(time < duration){
			objectTransform.localEulerAngles = Tween.QuadInOut(time, startValue, changeInValue, duration);
			time += Time.deltaTime;
			yield return null;
		}
		objectTransform.localEulerAngles = initEulerAngles;
	}

	public virtual IEnumerator dropLeaves(int amount){
		GetComponent<AudioSource>().PlayOneShot(shakeSound);
		int i = 0;
		while(i < amount){
			leafPoolPointer++;
			leafPoolPointer %= leafPoolSize;
			Vector3 randomOffset = Random.insideUnitSphere * 4;
			randomOffset.y = randomOffset.y * 0.2f;
			// Puts the spawn point two-thirds of the way from the tree toward refPos horizontally,
			// at refPos height. The random offset spans radius 4, flattened vertically by 0.2.
			Vector3 spawnPos = (refPos + refPos + transform.position)*0.33f;
			spawnPos.y = refPos.y;
			spawnPos += randomOffset;
			leafs[leafPoolPointer].SendMessage("fallFrom", spawnPos);
			yield return new WaitForSeconds(0.2f);
			i++;
		}
	}

	public virtual void Update(){
		// While no fruit is pulled, each branch's local x is set to rest x −
		// 0.1·CameraScript.diffs[i]. For example, a diff of 0.5 gives −0.05. y and z keep their
		// current values.
		if(!fruitPulled && Mathf.Abs(CameraScript.diffs[0]) > 0.001f){
			for(int i = 0; i < branchesTransforms.Length; ++i){
				float newX = initLocPositions[i].x - CameraScript.diffs[i] * 0.1f;
				Vector3 pos = branchesTransforms[i].localPosition;
				pos.x = newX;
				branchesTransforms[i].localPosition = pos;
			}
		}
	}
}
