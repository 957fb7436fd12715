/*
 * Keeps the garden's planted flowers in PlayerPrefs as numbered records (Flower-N-DayWhenPlanted,
 * -Type, -PotIndex) and rebuilds them onto the pots in seedTargets. flowerPlanted adds a record in
 * the first free slot and spawns the flower at once, while loadGarden later replays the records,
 * skipping slots already spawned this session. Records run from 0 with no gaps, because every scan
 * stops at the first missing DayWhenPlanted key.
 */
using UnityEngine;
using System.Collections;
using System; 

[Serializable]
public class FlowersAndSeeds : MonoBehaviour {
	public GameObject[] seedTargets;	//Arranged by SeedTargets, then Pots_01 , then corresponding wireframes
	public GameObject initSeedPerfab;
	/// <summary>
	/// Indexed by record number, not pot index; marks records whose flower already exists in the
	/// scene.
	/// </summary>
	private bool[] flowerLoaded;

	/// <summary>
	/// Static and mirrored in the SeedPlantingFiguredOut PlayerPrefs key, so it is shared by all
	/// instances.
	/// </summary>
	[NonSerialized]
	public static bool seedPlantingFiguredOut = false;

	private GameObject initSeed;
	private GameObject potsWireframes;
	
	public void Awake(){
		flowerLoaded = new bool[10]; //<- must be changed if we add more pots
	}

	public void Start () {
		if(GameData.day == 0)		//new day 
			resetGarden();
		if(PlayerPrefs.GetInt("SeedPlantingFiguredOut", 0) == 1)
			seedPlantingFiguredOut = true;
	}

	/// <summary>
	/// Keeps slot 0 and appends targets after it; saved PotIndex values are positions in this
	/// array, so the order of targets decides which pot a saved flower returns to.
	/// </summary>
	public void addSeedTargets(GameObject[] targets){
		GameObject initGarden = seedTargets[0]; 
		seedTargets = new GameObject[targets.Length + 1]; //Bump off the +1 if you ever want to take the init garden out
		seedTargets[0] = initGarden;
		for (var i = 1; i < seedTargets.Length; i++){
			seedTargets[i] = targets[i-1];
		}
	}

	public void flowerPlanted(GameObject seedTarget, string flowerType){
		if(!seedPlantingFiguredOut){
			PlayerPrefs.SetInt("SeedPlantingFiguredOut", 1);
			seedPlantingFiguredOut = true;
		}
		var targetIndex = ObjectFinding.IndexOf(seedTarget, seedTargets);	
		var newIndex = true;
		var residualFlowerIndex = 0;
	
		// Finds the first record without a DayWhenPlanted key; with records 0 and 1 saved, the new
		// flower becomes record 2.
		while(newIndex){
			if(PlayerPrefs.GetInt("Flower-" + residualFlowerIndex + "-DayWhenPlanted", -1) > -1){
				residualFlowerIndex++;
			}else{
				newIndex = false;
			}
		}

		PlayerPrefs.SetInt("Flower-" + residualFlowerIndex + "-DayWhenPlanted", GameData.day);
		PlayerPrefs.SetString("Flower-" + residualFlowerIndex + "-Type", flowerType);
		PlayerPrefs.SetInt("Flower-" + residualFlowerIndex + "-PotIndex", targetIndex);

		// Removing the SeedTarget tag also makes loadGarden skip this pot.
		seedTarget.tag = "Untagged";	//So it can never be tapped again		
		GameObject nFlower = Instantiate(Resources.Load("IAPObjects/" + flowerType, typeof(GameObject)) as GameObject);
		nFlower.transform.parent = seedTarget.transform;
		nFlower.transform.localPosition = Vector3.zero;
		nFlower.transform.localEulerAngles = Vector3.zero;
		flowerLoaded[residualFlowerIndex] = true;
		nFlower.SendMessage("initGrow");
		fillScriptVariable(seedTarget, nFlower);
	}

	public void fillScriptVariable(GameObject seedTarget, GameObject flower){
		// Looks for the WateringCanTarget among the children of the seed target's parent, so the
		// pot and its watering target must share a parent.
		GameObject wateringCan = ObjectFinding.FindInChildren(seedTarget.transform.parent.gameObject, "WateringCanTarget");
		WateringCanTarget wateringCanTarget = wateringCan.GetComponent<WateringCanTarget>();
		wateringCanTarget.progressBarPointer = flower;
	}

	public IEnumerator loadGarden(){
		yield return new WaitForSeconds (.2f); //So flowerLoaded can init
		print("Loading Garden");
		var loadNewFlowerIndex = true;
		var index = 0;
		var totalSeedTargets = seedTargets.Length;

		// Each pass first moves index past a run of records already spawned; if records 0 and 1
		// were planted this session, index goes from 0 to 2 before reading.
		while(loadNewFlowerIndex){
			var scanIndex = index;
			while(scanIndex < flowerLoaded.Length){
				if(flowerLoaded[scanIndex]){
					index++;
				}else{
					scanIndex = flowerLoaded.Length;
				}
				scanIndex++;
			}
			print("FlowerIndex: " + index);	
			
			var dayWhenPlanted = PlayerPrefs.GetInt("Flower-" + index + "-DayWhenPlanted", -1);
			print("DayWhenPlanted: " + dayWhenPlanted);
			
			if(dayWhenPlanted > -1){	
				if(!seedPlantingFiguredOut){
					PlayerPrefs.SetInt("SeedPlantingFiguredOut", 1);
					seedPlantingFiguredOut = true;
				}

				var potIndex = PlayerPrefs.GetInt("Flower-" + index + "-PotIndex", 0);
				string flowerType = PlayerPrefs.GetString("Flower-" + index + "-Type", "Flower-Sunflower");

				//Sometimes, the tag isn't updated in the array. This will catch that (sometimes)
				if(potIndex < seedTargets.Length && seedTargets[potIndex].tag == "SeedTarget"){
					var nFlower = Instantiate(Resources.Load("IAPObjects/" + flowerType, typeof(GameObject)) as GameObject);
					nFlower.transform.parent = seedTargets[potIndex].transform; 
					nFlower.transform.localPosition = Vector3.zero;
					nFlower.transform.localEulerAngles = Vector3.zero;
					seedTargets[potIndex].tag = "Untagged";	//This will get reset to SeedTarget when fillGarden sets it
					totalSeedTargets--;
					nFlower.SendMessage("setPlantStateFromDay", dayWhenPlanted);
					fillScriptVariable(seedTargets[potIndex], nFlower);	
				}	
				// Marked even when the pot was skipped, so the next pass moves beyond this record.
				flowerLoaded[index] = true;
			}else{
				loadNewFlowerIndex = false;
			}
		}
		
		// Any pot that got no flower brings back the starting seed, created once and reused; the
		// seeds object is added only when pots exist beyond the init garden.
		if(totalSeedTargets > 0){	//Means there are empty pots
			if(initSeed == null){
				initSeed = Instantiate(initSeedPerfab);
			}
			if(seedTargets.Length > 1){
				GameObject flowerSeedsIAP = Instantiate(Resources.Load("IAPObjects/FlowerSeedsIAP", typeof(GameObject)) as GameObject);
			}
		}
	
		yield return null;
	}

	public void loadPotsWireframes(){
		// The coroutine waits 0.2 seconds first, so the wireframes are created before any flower
		// is restored.
		StartCoroutine(loadGarden());

		potsWireframes = Instantiate(Resources.Load("IAPObjects/PotsWireframes", typeof(GameObject)) as GameObject);
	}

	public void destroyPotsWireframes(){
		if(potsWireframes != null){
			Destroy(potsWireframes);
		}
	}

	public void resetGarden(){
		print("RESETING GARDEN");
		var newIndex = true;
		var residualFlowerIndex = 0;
	
		// Deleting only DayWhenPlanted is enough, since every scan starts at record 0 and stops
		// there; the stale Type and PotIndex keys are overwritten by the next planting.
		while(newIndex){
			if(PlayerPrefs.GetInt("Flower-" + residualFlowerIndex + "-DayWhenPlanted", -1) > -1){
				PlayerPrefs.DeleteKey("Flower-" + residualFlowerIndex + "-DayWhenPlanted");
				residualFlowerIndex++;
			}else{
				newIndex = false;
			}
		}
	}

}
