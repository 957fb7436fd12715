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
	

	public virtual IEnumerator fadeOutAudio(float d)
	{
		
		musicFadeID ++;
		int internalID = musicFadeID;
		float startValue = aSource.volume;
		
		float t = Time.deltaTime;
		yield return new WaitForSeconds(d*0.5f); //delay 
		d *= 0.5f;
		
		while(t<d && musicFadeID == internalID)
		{
			
			aSource.volume = Tween.Linear (t, startValue, -startValue, d);
			t+= Time.deltaTime;
			yield return null;
		}
		
		if(musicFadeID == internalID)
		{
			aSource.volume = 0;
			aSource.Stop();
		}
	}
	
	
}
