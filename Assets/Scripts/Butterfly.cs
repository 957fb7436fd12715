/*
 * Plays a butterfly's hatch: the default animation and the audio start together, and after 9.3
 * seconds it cross-fades to FlyLoop. fadeOutAudio silences the audio source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


[Serializable]
public class Butterfly : MonoBehaviour
{
	AudioSource aSource;
	int musicFadeID = 0;

	// Use this for initialization
	public virtual void Start () {
		
		aSource = GetComponent<AudioSource>();
		
	}
	
	public virtual IEnumerator hatch()
	{
		
		GetComponent<Animation>().Play();
		aSource.Play();
		yield return new WaitForSeconds(9.3f);
		GetComponent<Animation>().CrossFade("FlyLoop");
		
		
	}
	

	public virtual IEnumerator fadeOutAudio(float duration)
	{
		
		// Each call takes a new ID, so an older fade that sees a newer ID quits without stopping
		// the audio. For duration 4 it waits 2 s, then fades over 2 s.
		musicFadeID ++;
		int internalID = musicFadeID;
		float startValue = aSource.volume;
		
		float time = Time.deltaTime;
		yield return new WaitForSeconds(duration*0.5f); //delay 
		duration *= 0.5f;
		
		while(time<duration && musicFadeID == internalID)
		{
			
			aSource.volume = Tween.Linear (time, startValue, -startValue, duration);
			time+= Time.deltaTime;
			yield return null;
		}
		
		if(musicFadeID == internalID)
		{
			aSource.volume = 0;
			aSource.Stop();
		}
	}
	
	
}
