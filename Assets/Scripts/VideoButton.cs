using System;
using UnityEngine;
[Serializable]
public class VideoButton : MonoBehaviour {

	public Texture2D normalTexture;
	public Texture2D downTexture;

	// Use this for initialization
	public virtual void  Start () {
	
	}
	
	public virtual void  OnFingerDown (){
		GetComponent<Renderer>().material.mainTexture = downTexture;
	}

	public virtual void  OnFingerUp (){
		GetComponent<Renderer>().material.mainTexture = normalTexture;
	}

	public virtual void  OnFingerUpAsButton (){
		print ("Playing video");
		
		
		string videoURL =  "VHCTutorialVideoAndroid.mp4";

		#if UNITY_EDITOR
		Debug.Log("Android");
		videoURL =  "VHCTutorialVideoAndroid.mp4";
		#endif
		
		#if UNITY_ANDROID
		videoURL =  "VHCTutorialVideoAndroid.mp4";
		#endif
		
		#if UNITY_IPHONE
		videoURL =  "VHCTutorialVideoiOS.mov";

		#endif
		
		Handheld.PlayFullScreenMovie(videoURL, Color.white, FullScreenMovieControlMode.Full);
		AnalyticsEvent videoWatched = new AnalyticsEvent("Mainmenu.VideoWatched");

		AnalyticsSender.Instance.SendEvent(videoWatched);
		
		
	}
}
