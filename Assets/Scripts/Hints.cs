/*
 * Runs a set of tutorial coroutines that keep drawing tap or drag hints through the hint engine
 * until the player shows they have learned each action. Start finds the caterpillar, waits two
 * seconds, then launches every hint coroutine in parallel. Each coroutine returns early if a flag
 * in GameData or another static class says its lesson is already done. Most loops first wait until
 * the camera's current snap point matches the hint's area and the caterpillar is on screen, then
 * draw one hint and pause about eight seconds. The coroutines never call each other; they share
 * only the caterpillar reference set in Start and the static game state they read.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

[System.Serializable]
public class Hints : MonoBehaviour
{
	/// <summary>
	/// Provides the drawTapHint and drawDragHint coroutines that render every hint started here.
	/// </summary>
	public HintsEngine hintEngineScript;
	public GameData gameDataScript;
	/// <summary>
	/// Set in Start and read by foodHint, paintHint, sleepHint, leafHint and
	/// findClosestGameObjectWithTag, so those depend on Start having run first.
	/// </summary>
	GameObject caterpillar;


	//FIRST HINTS YOU SEE IN THE GAME

	public virtual IEnumerator Start () 
	{
		// Looked up before the delay, so it is already set when any hint coroutine below begins.
		caterpillar = GameObject.FindGameObjectWithTag("Caterpillar");

		// Unity runs an IEnumerator Start as a coroutine, so this delays every hint by two seconds
		// after the scene starts.
		yield return new WaitForSeconds(2f);

		// Each coroutine runs on its own, so hints for different areas can be pending at the same
		// time.
		StartCoroutine(eggTapHint());
		StartCoroutine(foodHint());
		StartCoroutine(sleepHint());
		StartCoroutine(leafHint());
		StartCoroutine(seedHint());
		StartCoroutine(wateringHint());
		StartCoroutine(paintHint());
		StartCoroutine(toyBoxHint());
	}


	//1 Egg hint
	public virtual IEnumerator eggTapHint()
	{
		// No egg hint once hatched or after a butterfly has been bred.
		if (GameData.hatched)
		{
			yield break;
		}

		if (GameData.butterflyiesBred > 0)
		{
			yield break;
		}

		GameObject hatchScene = GameObject.Find("HatchScene");

		if (hatchScene == null)
		{
			yield break;
		}

		GameObject egg = ObjectFinding.FindInChildren(hatchScene, "Egg");
		Egg eggScript = (Egg) egg.GetComponent(typeof(Egg));
		
		// Checked every frame until the hatched flag flips.
		while (!GameData.hatched)
		{
			// A hint appears after 7.5 s without a tap. Moving lastTapTime 4 s into the future
			// delays the next check: a hint drawn at t=20 sets it to 24, so the next one can come
			// no earlier than t=31.5 unless the egg is tapped.
			if (Time.time - eggScript.lastTapTime > 7.5f)
			{
				StartCoroutine(hintEngineScript.drawTapHint(egg.transform.position + Vector3.up * 0.8f, 3, egg));
				eggScript.lastTapTime = Time.time + 4f;

			}
			
			yield return null;
		}

		yield break;
	}


	//2 Food hint
	public virtual IEnumerator foodHint()
	{
		// Food hints only run on day 0 of a first caterpillar.
		if (GameData.day > 0)
		{
			yield break;
		}

		if (GameData.butterflyiesBred > 0)
		{
			yield break;
		}

		// Waits for hatching, then for input to be enabled, then one more second before the first
		// hint.
		while (GameData.hatched == false)
		{
			yield return new WaitForSeconds(1f);
		}
		
		while (TapAndSwipeController.inputEnabled == false)
		{
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(1f);
		

		// Repeats until today's eaten count reaches the daily quota for the current day, which is
		// 0 here because of the early exit above.
		while (gameDataScript.foodsEatenToday < gameDataScript.amountOfFoodToEatDaily[GameData.day])
		{
			GameObject closestFruitOnTreeToCaterpillar = findClosestGameObjectWithTag ("FruitOnTree");
			// Target lies 3.3 units from the caterpillar toward x = 0, because Mathf.Sign gives 1
			// for x >= 0: x = 2 gives -1.3 and x = -2 gives 1.3; y and z are 0.
			Vector3 hintTargetPosition = new Vector3(Mathf.Sign(caterpillar.transform.position.x) * -3.3f + caterpillar.transform.position.x, 0, 0);
			// The hint is drawn only while the feeding area is shown with the caterpillar visible,
			// but the 8 s wait runs either way, so the loop polls every 8 s.
			if(CaterpillarAI.isOnScreen == true && CameraScript.currentSnapPointName == "CameraSnapPoint-Feeding")
			{
				StartCoroutine(hintEngineScript.drawDragHint(closestFruitOnTreeToCaterpillar.transform.position + Vector3.up * 0.5f, hintTargetPosition, closestFruitOnTreeToCaterpillar));
			}
			yield return new WaitForSeconds(8f);

			//Check if food has been eaten. If it has then additionall wait time for all times food has been eaten start counting again
			//Lets add a bit time for the caterpillar to walk towards the food
			while(CaterpillarAI.currentActivity == "WalkingToFood" || CaterpillarAI.currentActivity == "RotatingToFood" || CaterpillarAI.currentActivity == "Eating")
			{
				yield return new WaitForSeconds(0.5f);

			}

			// The extra pause is one second per food eaten today, e.g. 2 s after the second fruit.
			// The activity wait then repeats in case the caterpillar set off for food during the
			// pause.
			yield return new WaitForSeconds(gameDataScript.foodsEatenToday);

			while(CaterpillarAI.currentActivity == "WalkingToFood" || CaterpillarAI.currentActivity == "RotatingToFood" || CaterpillarAI.currentActivity == "Eating")
			{
				yield return new WaitForSeconds(0.5f);
				
			}
		}
	}


	public virtual IEnumerator seedHint()
	{
		// If seed planting is already figured out the loop body never runs and the coroutine ends.
		while(FlowersAndSeeds.seedPlantingFiguredOut == false)
		{
			while (!(CaterpillarAI.isOnScreen == true && CameraScript.currentSnapPointName == "CameraSnapPoint-Garden"))
			{
				yield return new WaitForSeconds(1.1f);
			}
			
			GameObject[] seeds = GameObject.FindGameObjectsWithTag("Seed");
			GameObject[] seedTargets = GameObject.FindGameObjectsWithTag("SeedTarget");
			
			// With no seed targets left, no more seed hints appear.
			if(seedTargets.Length < 1)
			{
				break;
			}

			// Random.Range with integers excludes the upper bound, so both picks are valid
			// indices; a new seed and target are chosen each round.
			GameObject startPoint = seeds[Random.Range(0, seeds.Length)];
			GameObject endPoint = seedTargets[Random.Range(0, seedTargets.Length)];
			
			StartCoroutine(hintEngineScript.drawDragHint(startPoint.transform.position, endPoint.transform.position, startPoint));
			
			yield return new WaitForSeconds(8f);

		}

		yield break;
	}
	
	public virtual IEnumerator wateringHint()
	{
		if (GameData.wateringFiguredOut == true)
		{
			yield break;
		}

		// Watering hints start only after seed planting is learned and at least one flower exists,
		// both polled every 1.1 s.
		while (FlowersAndSeeds.seedPlantingFiguredOut == false)
		{
			yield return new WaitForSeconds(1.1f);
		}
		
		GameObject[] flowers;
		
		flowers = GameObject.FindGameObjectsWithTag("Flower");
		
		while (flowers.Length < 1)
		{
			yield return new WaitForSeconds(1.1f);
			flowers = GameObject.FindGameObjectsWithTag("Flower");
		}

		// The can is found once, while flowers are queried again each round because their set
		// changes as seeds grow.
		Transform start = GameObject.Find("WateringCan").transform;


		while (GameData.wateringFiguredOut == false)
		{
			while(!(CaterpillarAI.isOnScreen == true && CameraScript.currentSnapPointName == "CameraSnapPoint-Garden"))
			{
				yield return new WaitForSeconds(1.1f);
			}


			flowers = GameObject.FindGameObjectsWithTag("Flower");
			
			GameObject end = flowers[Random.Range(0, flowers.Length)];

			StartCoroutine(hintEngineScript.drawDragHint(start.position, end.transform.position, start.gameObject));
			
			yield return new WaitForSeconds(8f);
		}

		yield break;
	}


	public virtual IEnumerator paintHint()
	{

		if (PaintingCanvas.newSplatMade)
		{
		
			yield break;
		}
	
		
		// Polls every 3 s until the paint section unlock is stored in PlayerPrefs as a nonzero
		// value.
		while (PlayerPrefs.GetInt("PaintSectionUnlocked", 0) == 0)
		{
			yield return new WaitForSeconds(3f);
		}

		Transform colorPickTransform = GameObject.Find("PaintSection-PaintBucket1-Red(Clone)").transform;
		
		Vector3 canvasHintPos1 = new Vector3(-129f, 0f, -4.19f);
		Vector3 canvasHintPos2 = new Vector3(-127f, 0, 0);
		
		CaterpillarAI caterpillarScript = (CaterpillarAI) caterpillar.GetComponent(typeof(CaterpillarAI));
		GameObject easelPicture = GameObject.Find("EaselPicture");
		
		while (PaintingCanvas.colorPicked == false || PaintingCanvas.newSplatMade == false)
		{
			while(!(CameraScript.currentSnapPointName == "CameraSnapPoint-Paint" && CaterpillarAI.isOnScreen == true))
			{
				yield return new WaitForSeconds(1.1f);
			}
			
			
			// The squared distance is compared with 6, so the target switches to the second point
			// when the caterpillar is within about 2.45 units of the first.
			if((canvasHintPos1 - caterpillar.transform.position).sqrMagnitude > 6f)
			{
				StartCoroutine(hintEngineScript.drawDragHint(colorPickTransform.position, canvasHintPos1, colorPickTransform.gameObject));
			}
			else{
				StartCoroutine(hintEngineScript.drawDragHint(colorPickTransform.position, canvasHintPos2, colorPickTransform.gameObject));
			}
			
			yield return new WaitForSeconds(1f);
			
			//If no color has been picked yet
			
			
			//Do paintbucket animation
			if(PaintingCanvas.colorPicked == false)
			{
				// The bucket animation is added only while no colour has been picked.
				colorPickTransform.gameObject.SendMessage("animate");
			}
			
			// Skips the 6 s pause once both a colour is picked and a splat is made, so the loop
			// exits at once.
			if(PaintingCanvas.colorPicked == false || PaintingCanvas.newSplatMade == false)
			{
				yield return new WaitForSeconds(6f);
			}
		}
		
		// Waits through Sitting, then not Sitting, then Sitting again before the save hint starts.
		while (CaterpillarAI.currentActivity != "Sitting")
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		while (CaterpillarAI.currentActivity == "Sitting")
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		while (CaterpillarAI.currentActivity != "Sitting")
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		while (PaintingCanvas.pictureSaved == false)
		{
			while(!(CameraScript.currentSnapPointName == "CameraSnapPoint-Paint" && CaterpillarAI.isOnScreen == true))
			{
				yield return new WaitForSeconds(1.1f);
			}
			// Tap hint above and in front of the easel picture, repeated every 4 s until the
			// picture is saved.
			StartCoroutine(hintEngineScript.drawTapHint(easelPicture.transform.position + new Vector3(0, 4f, -2f), 1, easelPicture));
			yield return new WaitForSeconds(4f);
		}

		yield break;
	}

	public virtual IEnumerator sleepHint()
	{
		if (GameData.day > 0)
		{
			yield break;
		}

		if (GameData.butterflyiesBred > 0)
		{
			yield break;
		}
	
		while(GameData.caterpillarIsReadyToSleep == false)
		{
			yield return new WaitForSeconds(1.05f);
		}

		// Waits until isReadyForAreaUnlock reports an activity in which the camera may be moved.
		while (isReadyForAreaUnlock() == false)
		{
			yield return new WaitForSeconds(1.05f);
		}
		
		//Pause Player Input
		Camera.main.SendMessage("enableInput", false);
		
		yield return new WaitForSeconds(1f);


		//Show sleeping area
		GameObject sleepingCameraSnapPoint = GameObject.Find("CameraSnapPoint-Sleeping");

		// Input is re-enabled before leaving, so a missing snap point cannot leave the player
		// without input.
		if (sleepingCameraSnapPoint == null)
		{
			Camera.main.SendMessage("enableInput", true);
			yield break;
		}

		Camera.main.SendMessage("showNewArea", sleepingCameraSnapPoint);
		float startTime = Time.time;
		// Waits for the camera to reach the sleeping snap point, checking every 0.5 s for at most
		// about 5 s, then 3 s more before input returns.
		while( CameraScript.currentSnapPointName != "CameraSnapPoint-Sleeping" && Time.time - startTime < 5f)
		{
			yield return new WaitForSeconds(0.5f);

		}

		yield return new WaitForSeconds(3f);
		
		Camera.main.SendMessage("enableInput", true);


		//GET SLEEPING POINT
		GameObject sleepingPoint = GameObject.Find("CaterpillarSleepPoint");

		// Never ends; while the sleeping area is shown, it suggests dragging the caterpillar to
		// bed whenever it is neither sleeping nor in bed.
		while(true) {

			while(!(CameraScript.currentSnapPointName == "CameraSnapPoint-Sleeping" && CaterpillarAI.isOnScreen == true))
			{
				yield return new WaitForSeconds(1f);
			}
			
			if (CaterpillarAI.currentActivity != "Sleeping" && CaterpillarAI.currentActivity != "LayingInBed") {
				StartCoroutine(hintEngineScript.drawDragHint(caterpillar.transform.position + Vector3.up, sleepingPoint.transform.position, caterpillar));
			}

			yield return new WaitForSeconds(8f);

		}
	}
	
	public virtual IEnumerator leafHint()
	{
		if (GameData.day > 0)
		{
			yield break;
		}

		if (GameData.butterflyiesBred > 0)
		{
			yield break;
		}

		while(GameData.caterpillarIsReadyToSleep == false)
		{
			yield return new WaitForSeconds(3.05f);
		}
		
		// Leaf hints begin only once the caterpillar is in bed, then repeat every 8 s until the
		// day advances past 0.
		while (CaterpillarAI.currentActivity != "LayingInBed")
		{
			yield return new WaitForSeconds(1f);
		}
		
		GameObject leaf = GameObject.Find("TreeTrunkBed-Leaf");
		while(GameData.day <= 0) {
			
			while(!(CameraScript.currentSnapPointName == "CameraSnapPoint-Sleeping" && CaterpillarAI.isOnScreen == true))
			{
				yield return new WaitForSeconds(1f);
			}

			StartCoroutine(hintEngineScript.drawDragHint(leaf.transform.position + Vector3.up * 0.5f, caterpillar.transform.position, leaf));
			
			yield return new WaitForSeconds(8f);
		}

		yield break;
	}

	public virtual IEnumerator toyBoxHint()
	{
		if (GameData.toyBoxOpenFiguredOut == true)
		{
			yield break;
		}

		GameObject pointA = GameObject.Find ("ToyboxHintA");
		GameObject pointB = GameObject.Find ("ToyboxHintB");
		
		while (GameData.toyBoxOpenFiguredOut == false)
		{
			
			while(!(CameraScript.currentSnapPointName == "CameraSnapPoint-Play" && CaterpillarAI.isOnScreen == true))
			{
				yield return new WaitForSeconds(1.1f);
			}

			// Drags from ToyboxHintA to ToyboxHintB, with the toy box looked up by tag each round
			// as the hinted object.
			StartCoroutine(hintEngineScript.drawDragHint(pointA.transform.position, pointB.transform.position, GameObject.FindGameObjectWithTag("ToyBox")));
			
			yield return new WaitForSeconds(8f);
		}

		yield break;
	}





	//OTHER FUNCTIONS

	
	public virtual bool isReadyForAreaUnlock()
	{
		// Sitting, NavigatingOnFloor and ChasingBall count as ready; sleepHint waits for one of
		// them before taking over the camera.
		if (CaterpillarAI.currentActivity == "Sitting" || CaterpillarAI.currentActivity == "NavigatingOnFloor" || CaterpillarAI.currentActivity == "ChasingBall")
		{
			return true;
		}

		return false;
	}

	
	/// <summary>
	/// Returns the object with the smallest x, or null for an empty array; the strict comparison
	/// keeps the first of tied objects.
	/// </summary>
	public virtual GameObject getGOOnLeft(GameObject[] seeds)
	{
		float minX = Mathf.Infinity;
		GameObject result = null;
		
		foreach(GameObject seed in seeds)
		{
			if (seed.transform.position.x < minX)
			{
				result = seed;
				minX = seed.transform.position.x;
			}
		}
		return result;

	}

	/// <summary>
	/// Compares squared distances to the caterpillar, which keeps the same order without a square
	/// root; returns null when nothing has the tag.
	/// </summary>
	public virtual GameObject findClosestGameObjectWithTag(string tagName)
	{
		GameObject[] gameObjectsWithTag = GameObject.FindGameObjectsWithTag(tagName);
		
		
		
		GameObject closestGO = null;
		float distance = Mathf.Infinity;
		Vector3 pos = caterpillar.transform.position;
		
		foreach(GameObject go in gameObjectsWithTag)
		{
			Vector3 diff = go.transform.position - pos;
			float curDistance = diff.sqrMagnitude;
			if (curDistance < distance)
			{
				closestGO = go;
				distance = curDistance;
			}
		}

		return closestGO;
	}
}
