/*
 * Rebuilds and extends the pond's unlocked content from a saved position in surpriseSequence.
 * Start replays every entry up to the stored SurpriseSequenceProgress. loadNextSurprise spawns the
 * following entry without saving anything, and loadedSurpriseClaimed then advances the stored
 * value, so the two must be called in that order for each new item. Firefly and duck counts are
 * static and are reset on Start. Snap points tagged DragonflySnap are tracked in a parallel
 * occupied array.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PondAreaContentManager : MonoBehaviour {
	
	public string[] surpriseSequence;
	public string[] foodNames;
	[System.NonSerialized]
	public static int firefliesAmount;
	[System.NonSerialized]
	public static int ducksAmount;
	public AudioClip itemAppearSound;
	
	private GameObject[] snapPoints;
	private bool[] occupiedSnapPoints;
	
	public void  Awake (){
		snapPoints = GameObject.FindGameObjectsWithTag("DragonflySnap");
		occupiedSnapPoints = new bool[snapPoints.Length];
	}
		
	public void  Start (){
		firefliesAmount = 0;
		ducksAmount = 0;
		
		loadPondArea();
	}
	
	public void  loadPondArea (){
		print("Loading pond area");
		
		int progress = PlayerPrefs.GetInt("SurpriseSequenceProgress", -1);
		// -1 means nothing is unlocked; for example, a stored 2 replays entries 0, 1 and 2.
		progress = Mathf.Clamp(progress, -1, surpriseSequence.Length-1);
		for(int i=0; i <= progress; i++)
			loadPondAsset(surpriseSequence[i]);
	}
	
	public void  loadPondAsset (string assetName){
		// Food entries are not rebuilt on reload.
		if(assetName == "RandomFood") return;
		
		if(assetName == "Firefly") firefliesAmount++;
		if(assetName == "Duck") ducksAmount++;
		
		GameObject loadedObject = (GameObject)Instantiate(Resources.Load("IAPObjects/"+assetName));
		loadedObject.SendMessage("initialize");
	}
	
	public GameObject loadNextSurprise (){
		int progress = PlayerPrefs.GetInt("SurpriseSequenceProgress", -1);
		progress++;
		string loadedSurprise;
		// Past the end of the sequence, every surprise is random food.
		if(progress < surpriseSequence.Length)
			loadedSurprise = surpriseSequence[progress];
		else 
			loadedSurprise = "RandomFood";
		
		if(loadedSurprise == "RandomFood")
			loadedSurprise = foodNames[Random.Range(0, foodNames.Length)];
			
		print("Loading next pond asset: "+loadedSurprise);
			
		if(loadedSurprise == "Firefly") firefliesAmount++;
		if(loadedSurprise == "Duck") ducksAmount++;
		
		GameObject newPondAsset = (GameObject)Instantiate(Resources.Load("IAPObjects/"+loadedSurprise));
		return newPondAsset;
	}
	
	public IEnumerator loadedSurpriseClaimed (){
		int surpriseSequenceProgress = PlayerPrefs.GetInt("SurpriseSequenceProgress", -1);
		surpriseSequenceProgress++;
		PlayerPrefs.SetInt("SurpriseSequenceProgress", surpriseSequenceProgress);
		
		yield return new WaitForSeconds(0.75f);
		GetComponent<AudioSource>().PlayOneShot(itemAppearSound);
	}
	
	public GameObject getEmptyFlySnapPoint (){
		// With no snap points, Range(0, 0) yields 0 and null is returned. After 50 rerolls, the
		// last index is returned whether or not it is occupied.
		int snapPointIndex = Random.Range(0, occupiedSnapPoints.Length);
		if(snapPointIndex >= snapPoints.Length) return null;
		for(int i = 50; occupiedSnapPoints[snapPointIndex] && i > 0; i--) {
			snapPointIndex = Random.Range(0, occupiedSnapPoints.Length);
		}
		
		return snapPoints[snapPointIndex];
	}
	
	public void  claimSnapPoint (GameObject snapPoint){
		// Matches by reference, so an unknown object changes nothing.
		for(int i = 0; i < snapPoints.Length; i++)
			if(snapPoint == snapPoints[i] && i < occupiedSnapPoints.Length)
			{
				occupiedSnapPoints[i] = true;
				break;
			}
	}
	
	public void  freeUpSnapPoint (GameObject snapPoint){
		for(int i = 0; i < snapPoints.Length; i++)
			if(snapPoint == snapPoints[i] && i < occupiedSnapPoints.Length)
			{
				occupiedSnapPoints[i] = false;
				break;
			}
	}
}
