/*
 * Drives a fruit's life: swapping in a bitten mesh, wiggling in place, fading out and being
 * destroyed, and being dropped or thrown onto the floor. Each drop or throw disables the collider
 * and untags the fruit, picks a landing spot, and animates the fall. It then enables the
 * NavMeshObstacle, waits 0.1 s, retags the fruit "Food", re-enables the collider and messages the
 * Caterpillar with checkForNextActivity. Spots come from getNewPosForFoodBetweenRestrictions,
 * which treats Food and FruitFloorPlaceHolder objects as occupied and returns Vector3.zero when no
 * gap exists; the callers then send snapFruitBack. The shared wiggleID counter lets any newer call
 * stop a running wiggle.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityScript.Lang;
using System.Collections;

public class Food : MonoBehaviour {
	public Mesh meshWithHole;

	/// <summary>
	/// Floor line along which food is placed: chosen spots get a z within ±0.75 of it, and the
	/// screen-edge probes test points at this z.
	/// </summary>
	public float targetZPos = -1.8f;
	/// <summary>
	/// Minimum x spacing between floor items; currentPosColliding uses foodSpread - 0.05, and the
	/// edge probes step by half of it.
	/// </summary>
	public float foodSpread = 2;
	
	Collider coll;
	/// <summary>
	/// Generation counter: each startWiggle captures its value, and any later increment ends older
	/// wiggle loops at their next check.
	/// </summary>
	int wiggleID = 0;

	/// <summary>
	/// dropFruitBetweenRestrictions reads elements 0 and 1 as the x bounds and the ends of the z
	/// line, so at least two are required.
	/// </summary>
	public Transform[] restrictions;

	void Awake() {
		coll = GetComponent<Collider>();
	}

	/// <summary>
	/// Replaces the MeshFilter mesh only when meshWithHole is assigned; otherwise it logs an error
	/// and leaves the mesh alone.
	/// </summary>
	public virtual void createHole() {
		if (meshWithHole != null) {
			((MeshFilter)GetComponent(typeof(MeshFilter))).mesh = meshWithHole;
		} else {
			Debug.LogError(gameObject.name + " doesn't have a mesh with hole assigned");
		}
	}


	/// <summary>
	/// Each pass tweens from the current angles to a random offset within 3 degrees of the starting
	/// x/z angles over 0.05–0.1 s. It disables the collider but never re-enables it.
	/// </summary>
	public virtual IEnumerator startWiggle() {
		wiggleID++;
		int internalID = wiggleID;

		coll.enabled = false;

		float wiggleAmount = 3;

		//Find the init value
		Vector3 initValue = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);

		Vector3 startValue;
		Vector2 randomCircleValue;
		Vector3 targetValue;
		Vector3 changeInValue;
		float time;
		float duration;

		int loopCount = 0;
		// Runs until wiggleID changes: a new startWiggle, stopWiggle, or the 100-pass cap below.
		while (wiggleID == internalID) {
			loopCount++;
			time = 0.0167f;
			startValue = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
			randomCircleValue = Random.insideUnitCircle*wiggleAmount;
			targetValue = new Vector3(randomCircleValue.x, 0, randomCircleValue.y)+initValue;
			changeInValue = targetValue - startValue;
			duration = Random.Range(0.05f, 0.1f);

			while (time < duration && wiggleID == internalID) {

				transform.eulerAngles = Tween.QuadInOut(time, startValue, changeInValue, duration);
				time += Time.deltaTime;
				yield return null;
			}
			// Ends the wiggle after more than 100 passes, roughly 5–10 seconds, by bumping the
			// counter as stopWiggle does.
			if (loopCount  > 100) {
				wiggleID++;
			}
		}
	}
	
	/// <summary>
	/// Only ends the loop; it does not restore the rotation or the collider.
	/// </summary>
	public virtual void stopWiggle() {
		wiggleID++;
	}

	/// <summary>
	/// Fades alpha from 1 to 0 over one second, then reports this object to the GameData-tagged
	/// object before destroying itself.
	/// </summary>
	public virtual IEnumerator fadeOut() {
		float time = Time.deltaTime;
		float duration = 1;

		Renderer rend = GetComponent<Renderer>();

		while (time < duration) {

			float newAlpha = Tween.QuadIn(time, 1, -1, duration);
			Color newColor = rend.material.color;
			newColor.a = newAlpha;
			rend.material.color = newColor;

			time += Time.deltaTime;
			yield return null;
		}

		GameObject.FindGameObjectWithTag("GameData").SendMessage("markFruitOnTreeState", gameObject);
		Destroy(gameObject);
	}

	/// <summary>
	/// Drops the fruit to the target's x/z at y 0, first nudging the target away from Food items
	/// and the Caterpillar.
	/// </summary>
	public virtual IEnumerator dropFruit(Vector3 targetPos) {
		coll.enabled = false;
		// Untagging first keeps this fruit out of the Food search below and out of other fruits'
		// placement checks while it moves.
		gameObject.tag = "Untagged";
		float time = Time.deltaTime;
		float duration;

		Vector3 startValue = transform.position;
		Vector3 targetValue = new Vector3(targetPos.x, 0, targetPos.z);

		GameObject[] objectsOnFloor;
		objectsOnFloor = GameObject.FindGameObjectsWithTag("Food");
		GameObject caterpillar = GameObject.FindWithTag("Caterpillar");
		// The UnityScript Array is used only to append the Caterpillar to the Food list.
		Array dummyArray = new Array();
		{
			dummyArray = (Array)objectsOnFloor;
			dummyArray.Push(caterpillar);
		};

		objectsOnFloor = dummyArray.ToBuiltin(typeof(GameObject)) as GameObject[];
		
		bool colliding = true;
		float minDistance = 2f;
		Vector3 pushPoint = Vector3.zero;
		int pushPointCount = 0;
		int emergencyHB = 100;
		// Each pass averages everything within 2 units and moves the target 0.3 units away from
		// that average, for up to 100 passes. Example: target x 0 with one Food at x 1 moves to
		// -0.3, -0.6, -0.9 and -1.2 (distance 2.2), then stops. A target still colliding after 100
		// passes destroys the fruit.
		while (colliding && emergencyHB > 0) {
			colliding = false;
			emergencyHB--;
			pushPointCount = 0;
			pushPoint = Vector3.zero;
			foreach (GameObject g in objectsOnFloor) {
				if ((targetValue-g.transform.position).sqrMagnitude < minDistance*minDistance) {
					pushPoint += g.transform.position;
					pushPointCount++;
					colliding = true;
				}
			}
			if (colliding) {
				pushPoint /= pushPointCount;
				Vector3 normPushDirVector = (targetValue-pushPoint).normalized;
				targetValue += normPushDirVector*0.3f;
				targetValue.y = 0;
			}
		}
		if (emergencyHB <= 0) {
			print("Cannot place fruit!!!!!!!!!!!!");
			Destroy(gameObject);
			yield break;
		} 
		Vector3 changeInValue = targetValue - startValue;
		// Free-fall time for gravity 15: a drop of 7.5 units gives sqrt(7.5*2/15) = 1 s, and a
		// start at y 0 gives 0, so the loop is skipped.
		duration = Mathf.Sqrt(Mathf.Abs(changeInValue.y)*2f/15f);

		while (time < duration) {

			// Horizontal motion is linear, then y is overwritten by a QuadIn ease so the fall
			// speeds up.
			transform.position = Tween.Linear(time, startValue, changeInValue, duration);

			float heightValue = Tween.QuadIn(time, startValue.y, changeInValue.y, duration);
			Vector3 newPosition = transform.position;
			newPosition.y = heightValue;
			transform.position = newPosition;
			
			time += Time.deltaTime;
			yield return null;
		}

		// The loop can end short of the full duration, so y is snapped to the floor.
		Vector3 pos = transform.position;
		pos.y = 0;
		transform.position = pos;
		NavMeshObstacle foodNavMeshObstacle = (NavMeshObstacle)GetComponent(typeof(NavMeshObstacle));
		foodNavMeshObstacle.enabled = true;

		// The obstacle is enabled 0.1 s before the fruit becomes "Food" again and the Caterpillar
		// is asked to act.
		yield return new WaitForSeconds(0.1f);
		gameObject.tag = "Food";
		coll.enabled = true;
		GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("checkForNextActivity");
	}

	/// <summary>
	/// Proceeds only when a spot is found and GameData.hatched is set; otherwise the fruit is told
	/// to snap back.
	/// </summary>
	public virtual IEnumerator dropFruitInLine(Vector3 targetPos) {
		coll.enabled = false;
		gameObject.tag = "Untagged";

		//random angle
		float rotation = Random.Range(-35f, 35f) + Random.Range(0, 2)*180f;
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, rotation, transform.eulerAngles.z);
	
		targetPos = getNewPosForFood(targetPos);

		print(targetPos);

		if (targetPos != Vector3.zero && GameData.hatched) {
			// getNewPosForFoodBetweenRestrictions counts FruitFloorPlaceHolder objects as
			// occupied, so this reserves the spot for fruits placed while this one is falling. It
			// is destroyed after landing.
			GameObject tempPlaceHolder = new GameObject();
			tempPlaceHolder.transform.position = targetPos;
			tempPlaceHolder.tag = "FruitFloorPlaceHolder";

			//animate
			float time = Time.deltaTime;
			Vector3 startValue = transform.position;
			Vector3 changeInValue = targetPos - startValue;
			float duration = Mathf.Sqrt(Mathf.Abs(changeInValue.y)*2f/15f);

			print("animating drop, change in value is: " + changeInValue);
			while (time < duration) {

				transform.position = Tween.Linear(time, startValue, changeInValue, duration);

				float heightValue = Tween.QuadIn(time, startValue.y, changeInValue.y, duration);
				Vector3 newPosition = transform.position;
				newPosition.y = heightValue;
				transform.position = newPosition;
			
				time += Time.deltaTime;
				yield return null;
			}

			//set position
			transform.position = new Vector3(targetPos.x, 0, targetPos.z);
			NavMeshObstacle foodNavMeshObstacle = (NavMeshObstacle)GetComponent(typeof(NavMeshObstacle));
			foodNavMeshObstacle.enabled = true;

			yield return new WaitForSeconds(0.1f);
			//mark as "food", reenable collider
			gameObject.tag = "Food";
			coll.enabled = true;

			//destroy place holder object
			Destroy(tempPlaceHolder);

			//check for next actions
			GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("checkForNextActivity");
		} else {
			gameObject.SendMessage("snapFruitBack");
		}
	}

	/// <summary>
	/// Like dropFruitInLine, but x is limited to the two restrictions and z follows the line
	/// between them, replacing the jittered z from placement.
	/// </summary>
	public virtual IEnumerator dropFruitBetweenRestrictions(Vector3 targetPos) {
		coll.enabled = false;
		gameObject.tag = "Untagged";

		//random angle
		float rotation = Random.Range(-35f, 35f) + Random.Range(0, 2)*180f;
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, rotation, transform.eulerAngles.z);
	
		targetPos = getNewPosForFoodBetweenRestrictions(targetPos, restrictions[0].position, restrictions[1].position);

		if (targetPos != Vector3.zero && GameData.hatched) {

			//Set z position based upone restrictions
			float maxX = restrictions[1].position.x-restrictions[0].position.x;
			float currentX = targetPos.x - restrictions[0].position.x;
			targetPos.z = Tween.Linear(currentX, restrictions[0].position.z, restrictions[1].position.z-restrictions[0].position.z, maxX);
			// When restriction 0 lies to the right, the mapping is redone from restriction 1 so
			// the offset and span are positive.
			if (restrictions[0].position.x > restrictions[1].position.x) {
				maxX = restrictions[0].position.x-restrictions[1].position.x;
				currentX = targetPos.x - restrictions[1].position.x;
				targetPos.z = Tween.Linear(currentX, restrictions[1].position.z, restrictions[0].position.z - restrictions[1].position.z, maxX);
			}
			print("Coconut target position is: "+targetPos);
			
			
			GameObject tempPlaceHolder = new GameObject();
			tempPlaceHolder.transform.position = targetPos;
			tempPlaceHolder.tag = "FruitFloorPlaceHolder";

			//animate
			float time = Time.deltaTime;
			Vector3 startValue = transform.position;
			Vector3 changeInValue = targetPos - startValue;
			float duration = Mathf.Sqrt(Mathf.Abs(changeInValue.y)*2f/15f);

			print("animating drop, change in value is: " + changeInValue);
			while (time < duration) {

				transform.position = Tween.Linear(time, startValue, changeInValue, duration);

				float heightValue = Tween.QuadIn(time, startValue.y, changeInValue.y, duration);
				Vector3 newPosition = transform.position;
				newPosition.y = heightValue;
				transform.position = newPosition;
			
				time += Time.deltaTime;
				yield return null;
			}

			//set position
			transform.position = new Vector3(targetPos.x, 0, targetPos.z);
			NavMeshObstacle foodNavMeshObstacle = (NavMeshObstacle)GetComponent(typeof(NavMeshObstacle));
			foodNavMeshObstacle.enabled = true;

			yield return new WaitForSeconds(0.1f);
			//mark as "food", reenable collider
			gameObject.tag = "Food";
			coll.enabled = true;

			//destroy place holder object
			Destroy(tempPlaceHolder);

			//check for next actions
			GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("checkForNextActivity");
		} else {
			gameObject.SendMessage("snapFruitBack");
		}
	}



	/// <summary>
	/// Compares x only. With foodSpread 2 the threshold is 1.95: a gap of 1.9 collides, but a gap
	/// of exactly 2 does not, so spots one spread from a neighbour pass. An empty array never
	/// collides.
	/// </summary>
	public virtual bool currentPosColliding(Vector3 pos, GameObject[] foods) {
		foreach (GameObject x in foods) {
			if (Mathf.Abs(x.transform.position.x-pos.x) < foodSpread - 0.05f) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the index of the nearest object with smaller x, or -1 when there is none.
	/// </summary>
	public virtual int getIndexOfFoodOnLeft(Vector3 pos, GameObject[] gos) {
		float closestLeftValue = Mathf.Infinity;
		int chosenIndexLeft = -1;

		for (int i = 0; i < gos.Length; i++) {
			float testValueLeft = pos.x - gos[i].transform.position.x;
			if (Mathf.Abs(testValueLeft) < closestLeftValue && pos.x > gos[i].transform.position.x) {
				closestLeftValue = testValueLeft;
				chosenIndexLeft = i;
			}
		}
		return chosenIndexLeft;
	}

	/// <summary>
	/// Mirror of getIndexOfFoodOnLeft for larger x; -1 when there is none.
	/// </summary>
	public virtual int getIndexOfFoodOnRight(Vector3 pos, GameObject[] gos) {
		float closestRightValue = Mathf.Infinity;
		int chosenIndexRight = -1;

		for (int i = 0; i < gos.Length; i++) {
			float testValueRight = pos.x - gos[i].transform.position.x;
			if (Mathf.Abs(testValueRight) < closestRightValue && pos.x < gos[i].transform.position.x) {
				closestRightValue = testValueRight;
				chosenIndexRight = i;
			}
		}
		return chosenIndexRight;
	}

	/// <summary>
	/// Walks left from the camera's x in half-spread steps, up to 50, and keeps the last point
	/// whose screen x is above 0. Example: spread 2, camera at x 10, and x 4 as the last visible
	/// point gives 4. It returns 0 if the first step is already off screen.
	/// </summary>
	public virtual float getMinXPos() {
		bool testingPositionOnScreen = true;
		int testingSteps = 0;
		float minXPosFound = 0;
		while (testingPositionOnScreen && testingSteps > -50) {
			testingSteps--;
			Vector3 worldSpot = new Vector3(Camera.main.transform.position.x + testingSteps*foodSpread*0.5f, 0, targetZPos);
			Vector2 screenSpot = Camera.main.WorldToScreenPoint(worldSpot);

			testingPositionOnScreen = screenSpot.x>0;
			if (testingPositionOnScreen) minXPosFound = worldSpot.x;
		}
		return minXPosFound;
	}

	/// <summary>
	/// Same walk to the right, keeping the last point left of Screen.width.
	/// </summary>
	public virtual float getMaxXPos() {
		bool testingPositionOnScreen = true;
		int testingSteps = 0;
		float maxXPosFound = 0;
		while (testingPositionOnScreen && testingSteps < 50) {
			testingSteps++;
			Vector3 worldSpot = new Vector3(Camera.main.transform.position.x + testingSteps*foodSpread*0.5f, 0, targetZPos);
			Vector2 screenSpot = Camera.main.WorldToScreenPoint(worldSpot);

			testingPositionOnScreen = screenSpot.x<Screen.width;
			if (testingPositionOnScreen) maxXPosFound = worldSpot.x;
		}
		return maxXPosFound;
	}


	/// <summary>
	/// In-place bubble sort, nearest x to pos first, using n-1 full passes of adjacent swaps.
	/// </summary>
	public virtual void sortArray(Vector3 pos, GameObject[] array) {
		GameObject tempGO = null;
		for (int i = 0; i < array.Length-1; i++) {
			for (int j = 0; j < array.Length-1; j++) {
				if (Mathf.Abs(array[j].transform.position.x-pos.x) > Mathf.Abs(array[j+1].transform.position.x-pos.x)) {
					tempGO = array[j];
					array[j] = array[j+1];
					array[j+1] = tempGO;
				} 
			}
		}
	}

	/// <summary>
	/// Equal restrictions make the range the visible screen width.
	/// </summary>
	public virtual Vector3 getNewPosForFood(Vector3 targetPos) {
		return getNewPosForFoodBetweenRestrictions(targetPos, Vector3.zero, Vector3.zero);
	}
	public virtual Vector3 getNewPosForFoodBetweenRestrictions(Vector3 targetPos, Vector3 leftRestriction, Vector3 rightRestriction) {
		float posZ = Random.Range(-0.75f, 0.75f) + targetZPos;
		targetPos.y = 0;
		float minXPos;
		float maxXPos;

		// Distinct restrictions are ordered so minXPos ≤ maxXPos, whichever side each is on.
		if (leftRestriction == rightRestriction) {
			minXPos = getMinXPos();
			maxXPos = getMaxXPos();
		} else {
			minXPos = leftRestriction.x;
			maxXPos = rightRestriction.x;
			if (minXPos > maxXPos) {
				minXPos = rightRestriction.x;
				maxXPos = leftRestriction.x;
			}
		}

		targetPos.x = Mathf.Clamp(targetPos.x, minXPos, maxXPos);

		print("Min x pos: "+minXPos);
		print("Max x pos: "+maxXPos);
		//get objects on screen
		GameObject[] foodOnFloor = GameObject.FindGameObjectsWithTag("Food");

		GameObject[] tempFoodLocations = GameObject.FindGameObjectsWithTag("FruitFloorPlaceHolder"); 

		GameObject[] foodOnScreen = null;
		Array dummyArray = new Array();

		// Collects floor food and pending placeholders whose x lies inside the range, bounds
		// included.
		foreach (GameObject go in foodOnFloor) {
			if (go.transform.position.x >= minXPos) {
				if (go.transform.position.x <= maxXPos) {
					dummyArray.Push(go);
				}
			}
		}
		foreach (GameObject go in tempFoodLocations) {
			if (go.transform.position.x >= minXPos) {
				if (go.transform.position.x <= maxXPos) {
					dummyArray.Push(go);
				}
			}
		}
		foodOnScreen = dummyArray.ToBuiltin(typeof(GameObject)) as GameObject[];

		sortArray(targetPos, foodOnScreen);


		print("foodOnFloor.length: "+foodOnFloor.Length);
		print("foodOnScreen.length: "+foodOnScreen.Length);
	
		int indexOfFoodOnLeft = getIndexOfFoodOnLeft(targetPos, foodOnScreen);
		int indexOfFoodOnRight = getIndexOfFoodOnRight(targetPos, foodOnScreen);

		Vector3 newFoodPos = targetPos;
		Vector3 testingFoodPosLeft = Vector3.zero;
		Vector3 testingFoodPosRight = Vector3.zero;

		bool testingValuesOnScreen = true;
		bool posFound = true;

		// For each neighbour, nearest first, a colliding candidate tries the slots one spread to
		// the left and right of that neighbour. It keeps the free in-range slot, or the one closer
		// to targetPos if both are free. Example: spread 2, target x 0.5, food at 0: both -2 and 2
		// are free, so 2 wins. If neither is free, the next neighbour's position becomes the
		// candidate. A non-colliding candidate returns at once.
		for (int i = 0; i < foodOnScreen.Length; i++) {
			if (currentPosColliding(newFoodPos, foodOnScreen)) {
				posFound = false;
				testingValuesOnScreen = true;

				if (i < foodOnScreen.Length-1) {
					newFoodPos = foodOnScreen[i+1].transform.position;
				}

				testingFoodPosLeft.x = foodOnScreen[i].transform.position.x - foodSpread;
				if (currentPosColliding(testingFoodPosLeft, foodOnScreen) || testingFoodPosLeft.x < minXPos) {
					testingValuesOnScreen = false;
				} else {
					newFoodPos = testingFoodPosLeft;
					posFound = true;
				}
			
				testingFoodPosRight.x = foodOnScreen[i].transform.position.x + foodSpread;
				if (currentPosColliding(testingFoodPosRight, foodOnScreen) || testingFoodPosRight.x > maxXPos) {
					testingValuesOnScreen = false;
				} else {
					newFoodPos = testingFoodPosRight;
					posFound = true;
				}

				if (testingValuesOnScreen) {
					posFound = true;
					if (Mathf.Abs(testingFoodPosLeft.x-targetPos.x) < Mathf.Abs(testingFoodPosRight.x-targetPos.x)) {
						newFoodPos = testingFoodPosLeft;
					} else {
						newFoodPos = testingFoodPosRight;
					}

				}
			} 
			if (posFound) {
				newFoodPos.z = posZ;
				return newFoodPos;
			}
		}

		// With nothing in range, the clamped target is used directly. Otherwise every neighbour
		// was tried without finding a gap, and zero signals failure.
		if (foodOnScreen.Length <= 0) {
			newFoodPos.z = posZ;
			return newFoodPos;
		} else {
			return Vector3.zero;
		}
	}
	
	/// <summary>
	/// Two-phase arc with gravity 25. The fruit rises with QuadOut to an apex halfway there at y 5,
	/// or 2 above the start if higher, then falls with QuadIn to the target. Example: start y 1
	/// gives a rise of 4 over sqrt(8/25) ≈ 0.57 s.
	/// </summary>
	public virtual IEnumerator throwFoodOnFloor(Vector3 startPos) {
		coll.enabled = false;
		gameObject.tag = "Untagged";

		//random angle
		float rotation = Random.Range(-35f, 35f) + Random.Range(0, 2)*180f;
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, rotation, transform.eulerAngles.z);
	
		Vector3 targetPos = getNewPosForFood(startPos);

		print("TargetPos is: "+targetPos);

		if (targetPos != Vector3.zero && GameData.hatched) {
			GameObject tempPlaceHolder = new GameObject("FruitFloorPlaceHolder");
			tempPlaceHolder.transform.position = targetPos;
			tempPlaceHolder.tag = "FruitFloorPlaceHolder";

			Vector3 changeInPos = targetPos-startPos;
			changeInPos *= 0.5f;
			changeInPos.y = 5f-startPos.y;
			if (changeInPos.y < 2) changeInPos.y = 2;

			float time = Time.deltaTime;
			float duration = Mathf.Sqrt(Mathf.Abs(changeInPos.y)*2f/25f);

			while (time < duration) {


				transform.position = Tween.Linear(time, startPos, changeInPos, duration);

				float heightValue = Tween.QuadOut(time, startPos.y, changeInPos.y, duration);
				Vector3 newPosition = transform.position;
				newPosition.y = heightValue;
				transform.position = newPosition;
			
				time += Time.deltaTime;
				yield return null;
			}


			//animate
			startPos += changeInPos;
			// The fall starts from the apex with time reset to zero.
			time = 0;
			changeInPos = targetPos-startPos;
			duration = Mathf.Sqrt(Mathf.Abs(changeInPos.y)*2f/25f);

			while (time < duration) {

				transform.position = Tween.Linear(time, startPos, changeInPos, duration);

				float heightValue = Tween.QuadIn(time, startPos.y, changeInPos.y, duration);
				Vector3 newPosition = transform.position;
				newPosition.y = heightValue;
				transform.position = newPosition;

				time += Time.deltaTime;
				yield return null;
			}

			//set position
			transform.position = targetPos;
			NavMeshObstacle foodNavMeshObstacle = (NavMeshObstacle)GetComponent(typeof(NavMeshObstacle));
			// Falls back to a child named "NavMeshObstacle" when the root has no obstacle
			// component.
			if (foodNavMeshObstacle == null) {
				foodNavMeshObstacle = (NavMeshObstacle)transform.Find("NavMeshObstacle").gameObject.GetComponent(typeof(NavMeshObstacle));
			}
			foodNavMeshObstacle.enabled = true;

			yield return new WaitForSeconds(0.1f);
			//mark as "food", reenable collider
			gameObject.tag = "Food";
			coll.enabled = true;

			//destroy place holder object
			Destroy(tempPlaceHolder);

			//check for next actions
			GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("checkForNextActivity");
		} else {
			print("Snapping fruit back");
			gameObject.SendMessage("snapFruitBack");
		}
	}

}
