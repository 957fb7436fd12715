/*
 * Drives a plant's growth value. initGrow eases it up to the level reached on the current day, and
 * wateringInProgress raises it further while watering, capped at that day's limit. The fill
 * methods must supply dailyGrow, plant and planting day before either coroutine runs.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ProgressBarPointer : MonoBehaviour {
	public GameObject plant;
	public float progress;
	private float tweenedValue;
	public float growSpeed = 1f;
	private float lastTargetAlpha;
	private bool growFurtherMessageSent;
	private float[] dailyGrow;
	private int dayOfPlanting;
	private int days;
	
	public void  Start (){}
	
	public void  fillDailyGrowVar (float[] dg){
		dailyGrow = dg;
	}
	public void fillPlantVar (GameObject go){
		plant = go;
	}
	public void fillDayOfPlantingVar (int d){
		dayOfPlanting = d;
	}	
	
    public IEnumerator initGrow (){
		yield return new WaitForSeconds(0.4f);
		days = GameData.day - dayOfPlanting;
		// Example: planted on day 3 with today being day 5 gives days 2 and a start of
		// dailyGrow[1]; on planting day a 75% preview of dailyGrow[0] is shown.
		days = Mathf.Clamp(days, 0, dailyGrow.Length);
		var start = 0f;
		if(days > 0) start = dailyGrow[days-1];
		else start = dailyGrow[0] * 0.75f;
		for(var t = Time.deltaTime; t < 1f; t += Time.deltaTime)
		{
   			progress = Tween.QuadOut(t, 0, start, 1);
			plant.SendMessage("initGrow", progress);
			yield return null;
		}
		// Snaps to the exact target, since the frame loop stops short of t = 1.
		progress = start;
		plant.SendMessage("initGrow", progress);
		if(progress == 1) plant.SendMessage("wither");
	}
	
	public IEnumerator strawberryInitGrow (){
		yield return new WaitForSeconds(0.4f);
		days = GameData.day - dayOfPlanting;
		days = Mathf.Clamp(days, 0, dailyGrow.Length);
		var start = 0f;
		// Unlike initGrow, nothing is shown on planting day.
		if(days > 0){
			start = dailyGrow[days-1];
		
			for(var t = Time.deltaTime; t < 1f; t += Time.deltaTime)
			{
				progress = Tween.QuadOut(t, 0, start, 1);
				plant.SendMessage("initGrow", progress);
				yield return null;
			}
			progress = start;
			plant.SendMessage("initGrow", progress);
		}
	}
		
	public void  wateringInProgress (float dist){
		if(plant == null) return;
		
		if(!GameData.wateringFiguredOut){
			GameData.wateringFiguredOut = true;
			PlayerPrefs.SetInt("WateringFiguredOut", 1);
		}
		
		// The growth rate doubles once progress passes halfway.
		if(progress < 0.5f)progress += Time.deltaTime * 0.1f * dist * growSpeed;
		else progress += Time.deltaTime * 0.2f * dist * growSpeed;
		// Once days reaches the array length, the plant is fully grown.
		if(days < dailyGrow.Length) progress = Mathf.Clamp(progress, 0f, dailyGrow[days]);
		else progress = 1f;
		plant.SendMessage("grow", progress);
	}
	
	public void  wateringFinished (){}
	
	public void  updateProgress (float p){
		progress = p;
	}

	public void  SetPlant ( GameObject newPlant) {
		plant = newPlant;
	}
}
