/*
 * Runs one day of the caterpillar game and keeps its progress. Awake reads the saved day and mute
 * setting from PlayerPrefs and seeds the static fruit-tree states. Start restores which areas were
 * introduced, sets the caterpillar's weight, spawns props for the day and fades the scene in.
 * During play, other objects send messages such as foodEaten, caterpillarHadFun, caterpillarSat
 * and leafPutOnSleepingCaterpillar; these update the food and fun counters, the progress bars and
 * sleep readiness, and start at most one area introduction at a time. nextDay saves the
 * incremented day and reloads through the loading scene, and static fields keep their values
 * across that reload.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class GameData : MonoBehaviour 
{
	[NonSerialized]
	public static int day = 0;
	/// <summary>
	/// Awake loads the Metamorphosis scene once the saved day is greater than this, and nextDay
	/// hides the IAP button once the day reaches it.
	/// </summary>
	public int daysToMetamorph = 5;
	public string PlayerName = "";
	[NonSerialized]
	public static bool hatched = false;
	/// <summary>
	/// Each area flag is reloaded from its own PlayerPrefs key in Start and written back to that
	/// key when the area is shown.
	/// </summary>
	public bool gardenAreaIntroduced = false;
	public bool playAreaIntroduced = false;
	public bool sleepAreaIntroduced = false;
	public bool waterAreaIntroduced = false;
	public bool paintAreaIntroduced = false;
	public bool musicAreaIntroduced = false;
	[NonSerialized]
	public static int butterflyiesBred = 0;
	/// <summary>
	/// Camera targets. The play, water, paint and music points are activated only once their area
	/// is introduced or already active, and the camera then rebuilds its list through
	/// updateCameraSnapPoints.
	/// </summary>
	public GameObject feedingCameraSnapPoint;
	public GameObject gardenCameraSnapPoint;
	public GameObject sleepingCameraSnapPoint;
	public GameObject playCameraSnapPoint;
	public GameObject waterCameraSnapPointA;
	public GameObject waterCameraSnapPointB;
	public GameObject paintCameraSnapPoint;
	public GameObject musicCameraSnapPoint;
	/// <summary>
	/// Found by tag in Awake and used as the target of weight, pose and activity messages
	/// throughout.
	/// </summary>
	GameObject caterpillar;
	public GameObject hatchScene;
	// Interactivity stuff
	public int foodsEatenToday = 0;
	public float funHadToday = 0;
	public float foodSatisfaction = 0;
	/// <summary>
	/// Indexed by day. The caterpillar is ready to sleep only when both that day's food count and
	/// fun count are met.
	/// </summary>
	public int[] amountOfFoodToEatDaily;
	public int[] amountOfFunNeededDaily;
	/// <summary>
	/// Together with dailyMaxWeight, this sets the range that gainWeight clamps currentWeight into
	/// for the current day.
	/// </summary>
	public float[] dailyStartingWeight;
	public float[] dailyMaxWeight;
	// Hint stuff
	[NonSerialized]
	public static bool wateringFiguredOut = false;
	[NonSerialized]
	public static bool toyBoxOpenFiguredOut = false;
	Transform wateringCanTransform;
	public GameObject[] seedTargets;
	[NonSerialized]
	public static float dayZeroWatering; 
	public GameObject foodProgressBar;
	public GameObject funProgressBar;
	public GameObject foodParticles;
	public GameObject funParticles;
	/// <summary>
	/// Running weight for today. It starts at dailyStartingWeight[day] in Start and grows through
	/// gainWeight.
	/// </summary>
	float currentWeight;
	public GameObject plumFruitBoxPrefab;
	public GameObject orangeFruitBoxPrefab;
	public GameObject mixedFruitBoxPrefab;
	public GameObject vineGO;
	public GameObject bubbleMaker;
	public GameObject ladyBug;
	[NonSerialized]
	public static bool caterpillarIsReadyToSleep = false;
	/// <summary>
	/// Paired by index with lastFruitOnTreeStates, which has ten slots, so the loops over this
	/// array need it to hold no more than ten fruits.
	/// </summary>
	public GameObject[] fruitsOnTree;
	[NonSerialized]
	public static LastFruitOnTreeState[] lastFruitOnTreeStates = new [] 
	{
		LastFruitOnTreeState.Undefined,
		LastFruitOnTreeState.Undefined,
		LastFruitOnTreeState.Undefined,	
		LastFruitOnTreeState.Undefined,	
		LastFruitOnTreeState.Undefined,	
		LastFruitOnTreeState.Undefined,	
		LastFruitOnTreeState.Undefined,	
		LastFruitOnTreeState.Undefined,	
		LastFruitOnTreeState.Undefined,	
		LastFruitOnTreeState.Undefined	
	};
	/// <summary>
	/// nextDay always fades to black. newDayFadeIn fades in from white instead when the caterpillar
	/// has not hatched but butterflies were bred.
	/// </summary>
	public Texture2D blackFadeTexture;
	public Texture2D whiteFadeTexture;
	public GameObject butterflyPrefab;
	[NonSerialized]
	public static bool muteMusic = false;
	public CornerUIButton menuButton;
	public CornerUIButton iapUIButton;
	[NonSerialized]
	public static int daysProgressedThisSession = 0;
	/// <summary>
	/// Shared lock that lets only one area introduction run at a time. Every checkFor method and
	/// introduceSleepingArea returns early while it is set, and each introduction sequence clears
	/// it when it finishes. The per-area flags below tell caterpillarSat which introduction is
	/// waiting.
	/// </summary>
	bool checkingForAreaIntroduce;
	bool checkingForPlayAreaIntroduce;
	bool checkingForWaterAreaIntroduce;
	bool checkingForPaintAreaIntroduce;
	bool checkingForMusicAreaIntroduce;
	/// <summary>
	/// While any object tagged DraggedObject exists, caterpillarSat postpones the pending
	/// introduction.
	/// </summary>
	GameObject draggedObject;
	/// <summary>
	/// Ends the toyBoxHint loop once the lid has been opened this scene.
	/// </summary>
	bool toyBoxOpened = false;

	public void  Awake (){
		hatched = false;
		// Returns 0 on a fresh install, which is the first, hatching day.
		day = PlayerPrefs.GetInt ("LastDayCompleted", 0);
		// With daysToMetamorph at 5, for example, a saved day of 6 sends the player straight to
		// the Metamorphosis scene.
		if (day > daysToMetamorph)
			Application.LoadLevel ("Metamorphosis");
		// On a new run the static array may still hold states from earlier in the session, so it
		// is reset to Undefined here, which lets fillFruitOnTreeStates lay out the first-day fruit
		// again.
		if (day == 0)
			lastFruitOnTreeStates = new [] 
			{
				LastFruitOnTreeState.Undefined,
				LastFruitOnTreeState.Undefined,
				LastFruitOnTreeState.Undefined,	
				LastFruitOnTreeState.Undefined,	
				LastFruitOnTreeState.Undefined,	
				LastFruitOnTreeState.Undefined,	
				LastFruitOnTreeState.Undefined,	
				LastFruitOnTreeState.Undefined,	
				LastFruitOnTreeState.Undefined,	
				LastFruitOnTreeState.Undefined	
			};
		// Set hatched = true if it's after day 1.
		if (day > 0 && day < daysToMetamorph)
			hatched = true;
		// caterpillar is important everywhere.
		caterpillar = GameObject.FindGameObjectWithTag ("Caterpillar");
		// Fruit on tree stuff.
		fillFruitOnTreeStates ();
		// Any stored value other than 1 counts as unmuted.
		if (PlayerPrefs.GetInt ("MuteMusic", 0) == 1)
			muteMusic = true;
		else
			muteMusic = false;
	}
	
	public void Start (){
		print ("Day: " + day);
		butterflyiesBred = PlayerPrefs.GetInt ("ButterflyiesBred", 0);
		// Only on day 0, spawns one butterfly per bred butterfly, capped at 20; for example, 25
		// bred gives 20 butterflies.
		if (day == 0)
		   for (int i = 0; i < Mathf.Clamp(butterflyiesBred, 0, 20); i++)
				addButterfly ();
		// This fails if dailyStartingWeight has no entry for the current day.
		currentWeight = dailyStartingWeight [day];
		caterpillar.SendMessage ("setWeight", dailyStartingWeight [day]);
		caterpillarIsReadyToSleep = false;
		// Must run after fillFruitOnTreeStates in Awake, because it turns fruit marked Plucked
		// back into unripe fruit.
		loadFruitOnTrees ();
		if (PlayerPrefs.GetInt ("Hatched", 0) == 1)
			hatched = true;
		// Figure out which new areas have been opened already
		if (PlayerPrefs.GetInt ("GardenAreaIntroduced", 0) == 1)
			gardenAreaIntroduced = true;
		if (PlayerPrefs.GetInt ("PlayAreaIntroduced", 0) == 1)
			playAreaIntroduced = true;
		if (PlayerPrefs.GetInt ("SleepAreaIntroduced", 0) == 1)
			sleepAreaIntroduced = true;
		if (PlayerPrefs.GetInt ("WaterAreaIntroduced", 0) == 1)
			waterAreaIntroduced = true;
		if (PlayerPrefs.GetInt ("PaintAreaIntroduced", 0) == 1)
			paintAreaIntroduced = true;
		if (PlayerPrefs.GetInt ("MusicAreaIntroduced", 0) == 1)
			musicAreaIntroduced = true;
		// Introduced areas come on; bought ones IAPContentManager turns on as it loads them.
		playCameraSnapPoint.SetActive (playAreaIntroduced || playCameraSnapPoint.activeSelf);
		waterCameraSnapPointA.SetActive (waterAreaIntroduced || waterCameraSnapPointA.activeSelf);
		waterCameraSnapPointB.SetActive (waterAreaIntroduced || waterCameraSnapPointB.activeSelf);
		paintCameraSnapPoint.SetActive (paintAreaIntroduced || paintCameraSnapPoint.activeSelf);
		musicCameraSnapPoint.SetActive (musicAreaIntroduced || musicCameraSnapPoint.activeSelf);
		// Sent after the SetActive calls so the camera picks up the newly enabled snap points.
		Camera.main.SendMessage ("updateCameraSnapPoints");
		if(PlayerPrefs.GetInt("WateringFiguredOut", 0) == 1)
			wateringFiguredOut = true;
		if(PlayerPrefs.GetInt("ToyBoxOpenFiguredOut", 0) == 1)
			toyBoxOpenFiguredOut = true;
		// On day 0 there are two paths. An unhatched caterpillar gets the hatch scene and the
		// activity "DND". A hatched one sits, and feeding is introduced with the progress bars
		// sliding in.
		if (day <= 0) {
            if (!hatched) {
				GameObject hatchSceneGO = Instantiate(hatchScene);
				hatchSceneGO.name = "HatchScene";
				CaterpillarAI.currentActivity = "DND";
			} else {
				caterpillar.SendMessage ("sit");
				StartCoroutine (introduceFeeding ());
				foodProgressBar.SendMessage ("slideIn", 2f);
				funProgressBar.SendMessage ("slideIn", 1.5f);
				Camera.main.SendMessage ("playGenericMusic", 1f);
			}
			if (hatched)
				funProgressBar.SendMessage ("slideIn", 2f);
		}
		// The menu and IAP buttons appear once the player is past day 0, has bred a butterfly, or
		// has hatched. The IAP button is skipped while IAPs are unlocked.
		if (day >= 1 || butterflyiesBred > 0 || hatched) {
			if(menuButton != null)
				StartCoroutine (menuButton.appear ());
			if(iapUIButton != null && !IAPContentManager.IAPsUnlocked())
				StartCoroutine (iapUIButton.appear ());
		}
		// Later days start from the sleeping view. The else-if chain arms only the first area not
		// yet introduced, so areas open one a day in the order play, water, paint, music.
		if (day >= 1) {
			Camera.main.SendMessage ("startFrom", sleepingCameraSnapPoint);
			caterpillar.SendMessage ("startFromSleeping");
			// Introduce the next new area, one a day.
			if (!playAreaIntroduced)
				checkForPlayAreaIntroduce ();
			else if (!waterAreaIntroduced)
				checkForWaterAreaIntroduce ();
			else if (!paintAreaIntroduced)
				checkForPaintAreaIntroduce ();
			else if (!musicAreaIntroduced)
				checkForMusicAreaIntroduce ();
		}
        // The fruit box depends on the day: plum for days 2 and 3, orange for day 4, and from day
        // 5 a mixed box plus a picnic basket loaded from Resources. All boxes go at the same spot.
        if (day >= 2 && day < 4)
        {  
			GameObject fruitBox = Instantiate (plumFruitBoxPrefab);
			fruitBox.transform.position = new Vector3 (4.67f, 0, 9.36f);		
        }
		if (day >= 4 && day < 5) {
			GameObject fruitBox = Instantiate(orangeFruitBoxPrefab);
			fruitBox.transform.position = new Vector3 (4.67f, 0, 9.36f);			
		}
		if (day >= 5) {
			GameObject fruitBox = Instantiate (mixedFruitBoxPrefab);
			fruitBox.transform.position = new Vector3 (4.67f, 0, 9.36f);				
			Instantiate ((GameObject)Resources.Load ("IAPObjects/PicnicBasket", typeof(GameObject)));
		}
		// Looked up by name here; seedPlantingHints later reads this transform.
		wateringCanTransform = GameObject.Find ("WateringCan").transform;
		StartCoroutine (newDayFadeIn ());
	}
	// Introduce feeding mechanic.
	public IEnumerator introduceFeeding ()
	{
		// Both bars slide in with no delay, and the corner buttons appear unless IAPs are
		// unlocked.
		foodProgressBar.SendMessage ("slideIn", (object)0.0f);
		if (menuButton != null)
			StartCoroutine (menuButton.appear ());
		if (iapUIButton != null && !IAPContentManager.IAPsUnlocked())
			StartCoroutine (iapUIButton.appear ());
		funProgressBar.SendMessage ("slideIn", (object)0.0f);
		// A caterpillar that had already hatched on an earlier run waits 2 seconds. On a first
		// hatch it goes straight on, and the flag is then saved.
		if(PlayerPrefs.GetInt("Hatched", 0) == 1)
			yield return new WaitForSeconds(2);
		PlayerPrefs.SetInt ("Hatched", 1);
		// The garden introduction runs as its own coroutine so this one can finish at once.
		if (!gardenAreaIntroduced)
			StartCoroutine (checkForGardenIntroduce ());
	}

	public IEnumerator checkForGardenIntroduce ()
	{
		// Returns if another introduction holds the lock; otherwise takes the lock for the whole
		// sequence.
		if (checkingForAreaIntroduce)
			yield break;
		checkingForAreaIntroduce = true;
		// Polls every 0.2 seconds against day 0's food quota, whatever the current day is.
		while (foodsEatenToday < amountOfFoodToEatDaily [0])
			yield return new WaitForSeconds(.2f);
		gardenAreaIntroduced = true;
		PlayerPrefs.SetInt ("GardenAreaIntroduced", 1);
		// Input is off for the 2 seconds before the camera moves and the 4 seconds after it shows
		// the garden.
		Camera.main.SendMessage ("enableInput", false);
		yield return new WaitForSeconds (2);
		Camera.main.SendMessage ("showNewArea", gardenCameraSnapPoint);
		yield return new WaitForSeconds(4);
		Camera.main.SendMessage ("enableInput", true);
		funProgressBar.SendMessage ("slideIn", (object)0.0f);
		checkingForAreaIntroduce = false;
	}
	
	// Show the sleeping area once the caterpillar is ready to sleep on the first day (sent by the watering can).
	public IEnumerator introduceSleepingArea ()
	{
		// The flag is set before any waiting, so later calls return straight away even while the
		// first call is still showing the area.
		if (sleepAreaIntroduced || checkingForAreaIntroduce)
			yield break;
		checkingForAreaIntroduce = true;
		sleepAreaIntroduced = true;
		PlayerPrefs.SetInt ("SleepAreaIntroduced", 1);
		Camera.main.SendMessage ("enableInput", false);
		yield return new WaitForSeconds (2);
		Camera.main.SendMessage ("showNewArea", sleepingCameraSnapPoint);
		yield return new WaitForSeconds (4);
		Camera.main.SendMessage ("enableInput", true);
		checkingForAreaIntroduce = false;
	}

	public void checkForPlayAreaIntroduce ()
	{
		// Only arms the introduction; caterpillarSat carries it out the next time the caterpillar
		// sits after eating enough.
		if(checkingForAreaIntroduce)
			return;
		checkingForAreaIntroduce = true;
		checkingForPlayAreaIntroduce = true;
	}

	public void checkForWaterAreaIntroduce ()
	{
		if (checkingForAreaIntroduce)
			return;
		checkingForAreaIntroduce = true;
		checkingForWaterAreaIntroduce = true;
	}

	public void checkForPaintAreaIntroduce ()
	{
		if (checkingForAreaIntroduce)
			return;
		checkingForAreaIntroduce = true;
		checkingForPaintAreaIntroduce = true;
		// Unlike the other checks, the paint check also asks the canvas, if one is tagged, for its
		// first splat when it is armed.
		GameObject canvas = GameObject.FindGameObjectWithTag ("Canvas");
		if (canvas != null)
			canvas.SendMessage ("makeInitSplat");
	}

	public void checkForMusicAreaIntroduce ()
	{
		if (checkingForAreaIntroduce)
			return;
		checkingForAreaIntroduce = true;
		checkingForMusicAreaIntroduce = true;
	}
	// Send camera to a newly introduced area.
	public IEnumerator caterpillarSat ()
	{
		// Handle playmat introduction.
		if (checkingForPlayAreaIntroduce && foodsEatenToday >= amountOfFoodToEatDaily[day] / 2f) {
			// Runs once half of today's food quota is eaten; for example, a quota of 6 needs 3
			// foods. If something is being dragged, the flag stays armed and the next sit tries
			// again.
			draggedObject = GameObject.FindGameObjectWithTag("DraggedObject");
			if(draggedObject == null) {
				checkingForPlayAreaIntroduce = false;
				playAreaIntroduced = true;
				PlayerPrefs.SetInt ("PlayAreaIntroduced", 1);
				// The snap point is activated before updateCameraSnapPoints so that showNewArea
				// can move to it.
				playCameraSnapPoint.SetActive (playAreaIntroduced);
				Camera.main.SendMessage ("updateCameraSnapPoints");
				Camera.main.SendMessage ("enableInput", false);
				yield return new WaitForSeconds (2);
				Camera.main.SendMessage ("showNewArea", playCameraSnapPoint);
				yield return new WaitForSeconds (4);
				Camera.main.SendMessage ("enableInput", true);
				StartCoroutine (toyBoxHint ());
				// The lock is cleared only after the 6-second camera sequence, so any introduction
				// requested meanwhile is refused.
				checkingForAreaIntroduce = false;
			}
		}
		// Handle water area introduction.
		if (checkingForWaterAreaIntroduce && foodsEatenToday >= amountOfFoodToEatDaily[day] / 2f) {
			// Same pattern as the play area, but it enables both water snap points, holds the view
			// 6 seconds, then starts boatHint.
			draggedObject = GameObject.FindGameObjectWithTag("DraggedObject");
			if(draggedObject == null){
				checkingForWaterAreaIntroduce = false;
				waterAreaIntroduced = true;
				PlayerPrefs.SetInt ("WaterAreaIntroduced", 1);
				waterCameraSnapPointA.SetActive (waterAreaIntroduced);
				waterCameraSnapPointB.SetActive (waterAreaIntroduced);
				Camera.main.SendMessage ("updateCameraSnapPoints");
				Camera.main.SendMessage ("enableInput", false);
				yield return new WaitForSeconds (2);
				Camera.main.SendMessage ("showNewArea", waterCameraSnapPointA);
				yield return new WaitForSeconds (6);
				Camera.main.SendMessage ("enableInput", true);
				StartCoroutine (boatHint());
				checkingForAreaIntroduce = false;
			}
		}
		// Handle paint area introduction.
		if (checkingForPaintAreaIntroduce && foodsEatenToday >= amountOfFoodToEatDaily[day] / 2f) {
			// The paint area walks the caterpillar to x = -86.5 after the camera shows the area,
			// then waits for it to sit before input returns.
			draggedObject = GameObject.FindGameObjectWithTag("DraggedObject");
			if(draggedObject == null){
				checkingForPaintAreaIntroduce = false;
				paintAreaIntroduced = true;
				PlayerPrefs.SetInt ("PaintAreaIntroduced", 1);
				paintCameraSnapPoint.SetActive (paintAreaIntroduced);
				Camera.main.SendMessage ("updateCameraSnapPoints");
				Camera.main.SendMessage ("enableInput", false);			
				yield return new WaitForSeconds (2);
				Camera.main.SendMessage ("showNewArea", paintCameraSnapPoint);
				yield return new WaitForSeconds (4);
				print ("Sending cat to middle now!!!!!!!!!!");
				// The lock is released before the walk, while input is still off.
				checkingForAreaIntroduce = false;
				CaterpillarAI caterpillarScript = (CaterpillarAI)caterpillar.GetComponent (typeof(CaterpillarAI));
				if (caterpillarScript != null)
					StartCoroutine (caterpillarScript.tappedOnFloor (new Vector3 (-86.5f, 0, 0), false, false));
				// Polls every 0.1 seconds until the caterpillar reports "Sitting", and only then
				// enables input and starts the canvas paint hints.
				while (CaterpillarAI.currentActivity != "Sitting")
					yield return new WaitForSeconds (.1f);
				Camera.main.SendMessage ("enableInput", true);
				GameObject.FindGameObjectWithTag ("Canvas").SendMessage ("doPaintHints");
			}
		}
		// Handle music area introduction.
		if (checkingForMusicAreaIntroduce && foodsEatenToday >= amountOfFoodToEatDaily[day] / 2f) {
			// The music area has no follow-up hint; input returns after a 6-second hold.
			draggedObject = GameObject.FindGameObjectWithTag("DraggedObject");
			if(draggedObject == null){
				checkingForMusicAreaIntroduce = false;
				musicAreaIntroduced = true;
				PlayerPrefs.SetInt ("MusicAreaIntroduced", 1);
				musicCameraSnapPoint.SetActive (musicAreaIntroduced);
				Camera.main.SendMessage ("updateCameraSnapPoints");
				Camera.main.SendMessage ("enableInput", false);
				yield return new WaitForSeconds (2);
				Camera.main.SendMessage ("showNewArea", musicCameraSnapPoint);
				yield return new WaitForSeconds (6);
				Camera.main.SendMessage ("enableInput", true);
				checkingForAreaIntroduce = false;
			}
		}
	}
	
	public void slideInBothProgressBars ()
	{
		// Both bars slide in with a delay argument of 1.5.
		foodProgressBar.SendMessage ("slideIn", 1.5f);
		funProgressBar.SendMessage ("slideIn", 1.5f);
		if(menuButton != null)
			StartCoroutine (menuButton.appear ());
		if (iapUIButton != null && !IAPContentManager.IAPsUnlocked())
			StartCoroutine (iapUIButton.appear ());
	}
	// Let the game know that the toy box lid was opened.
	public void toyBoxLidOpened ()
	{
		toyBoxOpened = true;
		toyBoxOpenFiguredOut = true;
		// The preference is written only the first time the lid is opened.
		if(PlayerPrefs.GetInt("ToyBoxOpenFiguredOut", 0) == 0)
			PlayerPrefs.SetInt ("ToyBoxOpenFiguredOut", 1);
	}
	// Draw hints showing the caterpillar the way to the leaf boat.
	public IEnumerator boatHint ()
	{
		// Players who have bred a butterfly get no hint.
		if(butterflyiesBred > 0)
			yield break;
		print ("Boat Hint Instace: " + Time.time);
		// The HintsEngine is found through the UICamera tag here, while the other hint methods
		// find it by object name.
		HintsEngine hintEngineScript = (HintsEngine)GameObject.FindGameObjectWithTag ("UICamera").GetComponent(typeof(HintsEngine));
		Transform leafBoatTransform = GameObject.FindWithTag ("LeafBoat").transform;
		// Repeats until the caterpillar floats on the leaf. A sqrMagnitude under 25 means the
		// camera is within 5 units of water snap point A. After a hint it waits 8 seconds plus 1;
		// otherwise it checks again each second.
		while (CaterpillarAI.currentActivity != "FloatingOnLeaf") {
			if (CaterpillarAI.isOnScreen)
			if ((Camera.main.transform.position - waterCameraSnapPointA.transform.position).sqrMagnitude < 25) {
				// If you're touching the boat, caterpillar current activity is floating so it won't draw!
				if(CaterpillarAI.currentActivity != "FloatingOnLeaf" && CaterpillarAI.currentActivity != "NavigatingToBoat")
					StartCoroutine (hintEngineScript.drawDragHint (caterpillar.transform.position + Vector3.up, leafBoatTransform.position + Vector3.up, caterpillar));
				yield return new WaitForSeconds (8);
			}
			yield return new WaitForSeconds (1);
		}
	}
	// Draw hints showing to put the leaf over the caterpillar lying in bed on the first day.
	public IEnumerator checkForLeafHint ()
	{
		// Runs only on day 0, for players with no bred butterflies, and only once the caterpillar
		// is ready to sleep.
		if (day > 0 || butterflyiesBred > 0 || !caterpillarIsReadyToSleep)
			yield break;
		HintsEngine hintEngineScript = (HintsEngine)GameObject.Find ("UICamera").GetComponent(typeof(HintsEngine));
		GameObject leaf = GameObject.Find ("TreeTrunkBed-Leaf");
		// Draws a leaf-to-caterpillar drag hint every 8 seconds, when the caterpillar is on
		// screen, for as long as it lies in bed.
		while (CaterpillarAI.currentActivity == "LayingInBed") {
			if (CaterpillarAI.isOnScreen)
				StartCoroutine (hintEngineScript.drawDragHint (leaf.transform.position + Vector3.up * 0.5f, caterpillar.transform.position, leaf));
			yield return new WaitForSeconds (8);
		}
	}
	// Draw hints showing the caterpillar to open the toy box.
	public IEnumerator toyBoxHint ()
	{
		if(butterflyiesBred > 0)
			yield break;
		GameObject toyBoxGO = GameObject.Find ("ToyBox");
		// The two child markers set the start and end of the drag path, and the lid, found by tag,
		// is the object the hint shows being dragged.
		Transform fromTransform = ObjectFinding.FindTransformInChildren (toyBoxGO, "ToyboxHintA");
		Transform toTransform = ObjectFinding.FindTransformInChildren (toyBoxGO, "ToyboxHintB");
		GameObject lidGO = GameObject.FindGameObjectWithTag ("ToyBox");
		HintsEngine hintEngineScript = (HintsEngine)GameObject.Find ("UICamera").GetComponent(typeof(HintsEngine));
		// Repeats every 8 seconds until toyBoxLidOpened sets toyBoxOpened.
		while (!toyBoxOpened) {
			StartCoroutine(hintEngineScript.drawDragHint (fromTransform.position, toTransform.position, lidGO));
			yield return new WaitForSeconds(8);
		}


	}
	// Draw hints showing the caterpillar to drag the seed to the flower.
	public IEnumerator seedPlantingHints ()
	{
		if(butterflyiesBred > 0)
			yield break;
		GameObject[] topSeeds = null;
		GameObject[] flowers = null;
		// Waits 3 seconds before the first search for seeds and flowers.
		yield return new WaitForSeconds(3);
		topSeeds = GameObject.FindGameObjectsWithTag("Seed");
		flowers = GameObject.FindGameObjectsWithTag("Flower");
		// Keeps hinting the leftmost seed every 8 seconds, searching again each time, until there
		// are at least two Flower objects.
		while (flowers.Length < 2) {
			doSeedHint (topSeeds);
			yield return new WaitForSeconds (8);
			topSeeds = GameObject.FindGameObjectsWithTag("Seed");
			flowers = GameObject.FindGameObjectsWithTag("Flower");
		}
		yield return new WaitForSeconds(2);
		HintsEngine hintEngineScript = (HintsEngine)GameObject.Find ("UICamera").GetComponent(typeof(HintsEngine));
		// Then hints dragging the watering can to the leftmost of those flowers every 8 seconds
		// until wateringFiguredOut is set.
		while(!wateringFiguredOut) {
			GameObject closestFlowerToAppleSeed = getGOOnLeft(flowers);
			StartCoroutine(hintEngineScript.drawDragHint(wateringCanTransform.position, closestFlowerToAppleSeed.transform.position, wateringCanTransform.gameObject));
			yield return new WaitForSeconds(8);
		}
	}
	// Draw hints showing the caterpillar to drag seeds to their targets.
	public void doSeedHint (GameObject[] seeds)
	{
		// Get the first seed.
		GameObject seed = getGOOnLeft (seeds);
		// Get the seed targets.
		GameObject[] seedTargets = GameObject.FindGameObjectsWithTag ("SeedTarget");
		// Draws nothing when no SeedTarget exists. Otherwise it hints from the leftmost seed to
		// the leftmost target.
		if (seedTargets.Length < 1)
			return;
		GameObject seedTarget = getGOOnLeft (seedTargets);
		HintsEngine hintEngineScript = (HintsEngine)GameObject.Find ("UICamera").GetComponent(typeof(HintsEngine));
		StartCoroutine(hintEngineScript.drawDragHint (seed.transform.position, seedTarget.transform.position, seed));
	}
	// Continuously draw hints showing caterpillar to eat fruit.
	public IEnumerator fruitPickingHint ()
	{
		if(butterflyiesBred > 0)
			yield break;
		// The 1-second delay comes after the HintsEngine lookup and before the first hint.
		HintsEngine hintEngineScript = (HintsEngine)GameObject.Find ("UICamera").GetComponent(typeof(HintsEngine));
		yield return new WaitForSeconds(1);
		// Loops until today's food quota is met.
		while(foodsEatenToday < amountOfFoodToEatDaily[day]) {
			// Get the closest fruit on the trees
			GameObject closestFruitOnTreeToCaterpillar = findClosestGameObjectWithTag ("FruitOnTree");
			// Find the left-ward food slot of caterpillar's head
			Vector3 hintTargetPosition = new Vector3 (Mathf.Sign (caterpillar.transform.position.x) * -3.3f + caterpillar.transform.position.x, 0, 0);
			// The target sits 3.3 units from the caterpillar toward x = 0. For a caterpillar at x
			// = 2 it is at -1.3, and at x = -2 it is at 1.3. The hint is drawn only when the
			// caterpillar is on screen and the camera is within 5 units of the feeding snap point.
			if (CaterpillarAI.isOnScreen)
				if((Camera.main.transform.position - feedingCameraSnapPoint.transform.position).sqrMagnitude < 25)
					StartCoroutine (hintEngineScript.drawDragHint (closestFruitOnTreeToCaterpillar.transform.position + Vector3.up * .5f, hintTargetPosition, closestFruitOnTreeToCaterpillar));
			yield return new WaitForSeconds(8);
			// Holds off while the caterpillar is walking to, turning to or eating food, so hints
			// do not overlap a meal.
			while (CaterpillarAI.currentActivity == "WalkingToFood" || CaterpillarAI.currentActivity == "RotatingToFood" || CaterpillarAI.currentActivity == "Eating")
				yield return new WaitForSeconds(.5f);
			// The pause grows by one second for each food eaten today; after 3 foods it waits 3
			// seconds.
			yield return new WaitForSeconds(foodsEatenToday);
			while (CaterpillarAI.currentActivity == "WalkingToFood" || CaterpillarAI.currentActivity == "RotatingToFood" || CaterpillarAI.currentActivity == "Eating")
				yield return new WaitForSeconds(.5f);
		}

	}
	// Do stuff once a food has been eaten.
	public void foodEaten (Vector3 foodPosition)
	{
		// Called once per food, and it feeds the sleep check at the end.
		foodsEatenToday ++;
		// foodSatisfaction corresponds to how full the caterpillar is.
		float tmpFoodSatisfaction;
		// The fraction of today's quota eaten; 3 of 6 gives 0.5, which the bar animates to.
		tmpFoodSatisfaction = foodsEatenToday * 1.0f / (amountOfFoodToEatDaily[day] * 1.0f);
		// Make caterpillar gain a little bit of weight.
		gainWeight (0.1f);
		// Lifts the particle burst one unit above the food.
		foodPosition += Vector3.up;
		// Do those food related stuff.
		foodParticles.SendMessage ("burstAtPosition", foodPosition);
		foodProgressBar.SendMessage ("pop");
		foodProgressBar.SendMessage ("animateToProgress", tmpFoodSatisfaction);
		checkIfReadyToSleep ();
	}

	public void gainWeight (float w)
	{
		// Each food adds 0.1. With a start of 1.0 and a max of 1.5, the sixth food would reach 1.6
		// and is clamped to 1.5. The clamp also keeps the weight from dropping below the day's
		// start.
		currentWeight += w;
		currentWeight = Mathf.Clamp(currentWeight, dailyStartingWeight[day], dailyMaxWeight[day]);
		caterpillar.SendMessage ("setWeight", currentWeight);
	}

	public void caterpillarHadFun ()
	{
		// Counts one whole unit of fun; caterpillarHadpartialFun adds fractions.
		funHadToday ++;
		// funSatisfaction corresponds to how stimulated the caterpillar is.
		float funSatisfaction = funHadToday / (amountOfFunNeededDaily [day] * 1.0f);
		funProgressBar.SendMessage ("pop");
		funProgressBar.SendMessage ("animateToProgress", funSatisfaction);
		// Check if the caterpillar can sleep now.
		checkIfReadyToSleep ();
	}
	// Some events give a partial amount of fun, like the prickle ball.
	public void caterpillarHadpartialFun (float p)
	{
		// Partial amounts add up; for example, four calls with 0.25 make one full unit.
		funHadToday += p;
		float funSatisfaction = funHadToday * 1.0f / (amountOfFunNeededDaily [day] * 1.0f);
		funProgressBar.SendMessage ("animateToProgress", funSatisfaction);
		funProgressBar.SendMessage ("pop");
		checkIfReadyToSleep ();
	}

	public void checkIfReadyToSleep ()
	{
		// Both quotas must be met. For example, with 6 foods and 4 fun needed, 6 foods but 3.5 fun
		// still gives false.
		if (foodsEatenToday < amountOfFoodToEatDaily [day] || funHadToday < amountOfFunNeededDaily [day])
			caterpillarIsReadyToSleep = false;
		else
			caterpillarIsReadyToSleep = true;
	}
	// Called when the leaf is put on the sleeping caterpillar.
	public void leafPutOnSleepingCaterpillar ()
	{
		// Runs as a coroutine because nextDay waits and fades across frames.
		StartCoroutine (nextDay ());
	}
	// Fade out, then move onto the next day.
	public IEnumerator nextDay ()
	{
		// The day is incremented and saved before the fade begins, so the save is already in place
		// when the loading scene starts.
		daysProgressedThisSession++;
		Camera.main.SendMessage ("enableInput", false);
		foodProgressBar.SendMessage ("slideOut", (object)0.0f);
		funProgressBar.SendMessage ("slideOut", 0.2f);
		day++;
		PlayerPrefs.SetInt ("LastDayCompleted", day);
		yield return new WaitForSeconds (3);
		// FadeGUITexture must exist in the scene; it is looked up by name each time.
		GUITexture fadeGuiTexture = GameObject.Find ("FadeGUITexture").GetComponent <GUITexture> ();
		// Fade out to black.
		fadeGuiTexture.texture = blackFadeTexture;
		fadeGuiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
		Color fadeColor = fadeGuiTexture.color;
		fadeColor.a = 0;
		fadeGuiTexture.color = fadeColor;
		fadeGuiTexture.enabled = true;
		// Alpha rises from 0 toward 0.5 over four seconds, the same length as the music fade. It
		// is then set to exactly 0.5, so a short last frame cannot leave it below that.
		float time = Time.deltaTime;
		float duration = 4.0f;
		Camera.main.SendMessage ("fadeOutMusic", 4.0f);
		while(time < duration) {
			fadeColor = fadeGuiTexture.color;
			fadeColor.a = Tween.Linear(time, 0, 0.5f, duration);
			fadeGuiTexture.color = fadeColor;
			time += Time.deltaTime;
			yield return null;
		}
		// Fade with a photo if there's a photo prob.
		fadeColor = fadeGuiTexture.color;
		fadeColor.a = 0.5f;
		fadeGuiTexture.color = fadeColor;
		// If a picture is on the easel, it is sent the same message as a finger tap before the
		// scene changes.
		GameObject pictureOnEasel = GameObject.Find ("EaselPicture");
		if (pictureOnEasel != null)
			pictureOnEasel.SendMessage ("OnFingerUpAsButton");
		// On reaching the metamorphosis day, the IAP button is hidden before loading.
		if (day >= daysToMetamorph) {
			if(iapUIButton != null)
				iapUIButton.hide ();
		}
		// The loading scene takes over from here; static fields such as day keep their values.
		Application.LoadLevel("_LoadingScene"); 
	}

	// This is useful for testing. ;)
	public void nextDayImmediately ()
	{
		// The same day bookkeeping as nextDay, without input locking, bar slides, music fade or
		// waits.
		daysProgressedThisSession++;
		day++;
		PlayerPrefs.SetInt ("LastDayCompleted", day);
		GameObject pictureOnEasel = GameObject.Find ("EaselPicture");
		if (pictureOnEasel != null)
			pictureOnEasel.SendMessage ("OnFingerUpAsButton");
		if (day >= daysToMetamorph) {
			if(iapUIButton != null)
				iapUIButton.hide ();
		}
		Application.LoadLevel ("_LoadingScene");
	}

	public IEnumerator newDayFadeIn ()
	{
		// Input stays off until the fade finishes.
		Camera.main.SendMessage ("enableInput", false);
		GUITexture fadeGuiTexture = GameObject.Find ("FadeGUITexture").GetComponent <GUITexture> ();
		// The texture is black after a day has passed this session. The white texture overrides it
		// when the caterpillar has not hatched but butterflies were bred; otherwise the texture
		// keeps whatever it already had.
		if(daysProgressedThisSession > 0)
			fadeGuiTexture.texture = blackFadeTexture;
		if(!hatched && butterflyiesBred > 0)
			fadeGuiTexture.texture = whiteFadeTexture;
		fadeGuiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
		Color fadeColor = fadeGuiTexture.color;
		// The overlay starts at half alpha, holds 1 second, and then fades to 0 over 1 second.
		fadeColor.a = 0.5f;
		fadeGuiTexture.color = fadeColor;
		yield return new WaitForSeconds(1);
		float time = Time.deltaTime;
		float duration = 1.0f;
		while(time < duration) {
			fadeColor = fadeGuiTexture.color;
			fadeColor.a = Tween.Linear(time, 0.5f, -0.5f, duration);
			fadeGuiTexture.color = fadeColor;
			time += Time.deltaTime;
			yield return null;
		}
		// Alpha is forced to 0 and the overlay disabled after the loop, which may stop just short
		// of 0.
		fadeColor = fadeGuiTexture.color;
		fadeColor.a = 0;
		fadeGuiTexture.color = fadeColor;
		fadeGuiTexture.enabled = false;
		Camera.main.SendMessage ("enableInput", true);
	}

	// Find closest Gameobject with a certain tag name.
	public GameObject findClosestGameObjectWithTag (string tagName)
	{
		// Compares squared distances to the caterpillar, which picks the same nearest object
		// without square roots. It returns null when nothing has the tag.
		GameObject[] tagged = GameObject.FindGameObjectsWithTag (tagName);
		GameObject closest = null;
		float minDist = Mathf.Infinity;
		Vector3 caterpillarPosition = caterpillar.transform.position;
		for (int i = 0; i < tagged.Length; i++) {
			Vector3 diff = tagged [i].transform.position - caterpillarPosition;
			float dist = diff.sqrMagnitude;
			if (dist < minDist) {
				closest = tagged[i];
				minDist = dist;
			}
		}
		return closest;
	}
	// Find the object most on the left side of the screen.
	public GameObject getGOOnLeft (GameObject[] seeds)
	{
		// Picks the smallest world x; on equal x the earlier element wins. It returns null for an
		// empty array.
		float minSeedX = Mathf.Infinity;
		GameObject leftMostSeed = null;
		for (int i = 0; i < seeds.Length; i++)
			if (seeds [i].transform.position.x < minSeedX) {
				minSeedX = seeds [i].transform.position.x;
				leftMostSeed = seeds[i];
			}
		return leftMostSeed;
	}
	// Make all fruits that were plucked grow back unripe at the start of a day.
	public void loadFruitOnTrees ()
	{
		// Fruit marked Plucked receives "notRipe" and is recorded as NotRipe, so it regrows unripe
		// on the next load.
		for (int i = 0; i < fruitsOnTree.Length; i ++) {
			if (lastFruitOnTreeStates[i] == LastFruitOnTreeState.Plucked) {
				fruitsOnTree[i].SendMessage("notRipe");
				lastFruitOnTreeStates[i] = LastFruitOnTreeState.NotRipe;
			}
		}
	}

	public void markFruitOnTreeState (GameObject go)
	{
		// Marks every slot whose fruit is the given object as Plucked; loadFruitOnTrees acts on
		// this at the start of the next day.
		for (int i = 0; i < fruitsOnTree.Length; i ++)
			if (fruitsOnTree [i] == go)
				lastFruitOnTreeStates[i] = LastFruitOnTreeState.Plucked;
	}
	// Fill the fruits on trees to start with at the start of a day.
	public void fillFruitOnTreeStates ()
	{
        // Only fills the array while its first slot is still Undefined, which after Awake's reset
        // means day 0 or the first load of the session.
        if (lastFruitOnTreeStates[0] == LastFruitOnTreeState.Undefined)
            if (day <= 0)
            {
                // On day 0, slots 0, 4, 5 and 6 start as Plucked, so loadFruitOnTrees then sends
                // those four fruits "notRipe".
                lastFruitOnTreeStates[0] = LastFruitOnTreeState.Plucked;
                lastFruitOnTreeStates[1] = LastFruitOnTreeState.NotRipe;
                lastFruitOnTreeStates[2] = LastFruitOnTreeState.NotRipe;
                lastFruitOnTreeStates[3] = LastFruitOnTreeState.NotRipe;
                lastFruitOnTreeStates[4] = LastFruitOnTreeState.Plucked;
                lastFruitOnTreeStates[5] = LastFruitOnTreeState.Plucked;
                lastFruitOnTreeStates[6] = LastFruitOnTreeState.Plucked;
                lastFruitOnTreeStates[7] = LastFruitOnTreeState.NotRipe;
                lastFruitOnTreeStates[8] = LastFruitOnTreeState.NotRipe;
                lastFruitOnTreeStates[9] = LastFruitOnTreeState.NotRipe;
            }
            else {
                // On a later day loaded fresh, every slot starts as NotRipe.
                for (int i = 0; i < lastFruitOnTreeStates.Length; i ++)
                    lastFruitOnTreeStates[i] = LastFruitOnTreeState.NotRipe;
        }
	}
	// Called on caterpillar's head when the leaf is dragged off.
	public void leafPutOffSleepingCaterpillar ()
	{
		// Sent when the leaf is dragged off the caterpillar's head, restarting the generic music
		// with an argument of 1.0.
		Camera.main.SendMessage ("playGenericMusic", 1.0f);
	}
	// Instantiate a butterfly.
	public void addButterfly ()
	{
		// Each call spawns one butterfly at the prefab's own position.
		Instantiate (butterflyPrefab);
	}

	public void wobbleProgressBar ()
	{
		// Only a bar whose quota is still unmet wobbles; a full bar stays still.
		if (foodsEatenToday < amountOfFoodToEatDaily [day])
			foodProgressBar.SendMessage ("wobble");
		if (funHadToday < amountOfFunNeededDaily [day])
			funProgressBar.SendMessage ("wobble");
	}


}
