/*
 * Plays area-based ambient music by crossfading two audio sources as the caterpillar moves across
 * the camera's snap points. updateMusicClipNames must run before dj, since it fills the per-point
 * clip names and the outer edges that getCatFieldPos reads. The dj coroutine checks every 0.95
 * seconds. When the caterpillar and camera round to the same point and that point's clip name
 * differs from the current one, dj starts the clip on the idle source and fades the other out.
 * sleepyMusic shares playingASNumber and currentAudioClipName, so dj replaces the sleep clip once
 * the caterpillar is awake.
 */
using UnityEngine;
using System.Collections;

public class AmbientMusicController : MonoBehaviour {

	CameraScript cameraScript;
	
	public string [] musicClipNames;

	public AudioSource audioSource1;
	public AudioSource audioSource2;

	Transform caterpillarTransform;
	float leftSnapPointEdge;
	float rightSnapPointEdge;


	int playingASNumber = 1; // which audiosource is currently playing
	/// <summary>
	/// Each fade takes the next number for its source, and a running fade quits when it sees a
	/// newer one, so only the latest fade per source sets the final volume.
	/// </summary>
	int[] fadeIDs = new int[2]; // the latest fade of each audiosource
	string currentAudioClipName;

	string newAudioClipName;

	public AudioClip paintMusic;
	public AudioClip waterMusic;
	public AudioClip sleepMusic;


	// Use this for initialization
	public virtual void Awake () {
		
		cameraScript = (CameraScript) gameObject.GetComponent(typeof(CameraScript));
		caterpillarTransform = GameObject.FindGameObjectWithTag("Caterpillar").transform;

	}

	public virtual void Start () {
		playingASNumber = 1; // start with 1
	}

	public virtual IEnumerator dj(){

		currentAudioClipName =  musicClipNames[Mathf.RoundToInt (getCatFieldPos ())];

		AudioClip currentAudioClip = loadClip (currentAudioClipName);


			AudioSource currentAudioSource = null;
			AudioSource nextAudioSource = null;

			if(playingASNumber == 1){
				audioSource1.clip = currentAudioClip;
				StartCoroutine(fadeAudioSourceTo(audioSource1, 0.3f));
				currentAudioSource = audioSource1;
				nextAudioSource = audioSource2;
			} else {

				audioSource2.clip = currentAudioClip;
				StartCoroutine(fadeAudioSourceTo(audioSource2, 0.3f));
				currentAudioSource = audioSource2;
				nextAudioSource = audioSource1;
			}


		while(true){

			if((CaterpillarAI.currentActivity != "Sleeping") && (CaterpillarAI.currentActivity != "LayingInBed")) {

				int catFieldPosRoundedToInt = Mathf.RoundToInt (getCatFieldPos ());
				int cameraFieldPosRoundedToInt = Mathf.RoundToInt(cameraScript.cameraFieldPos);

				// Music changes only when the camera's rounded point matches the caterpillar's;
				// while the two differ, the current clip keeps playing.
				if (catFieldPosRoundedToInt == cameraFieldPosRoundedToInt) {
					
					newAudioClipName = musicClipNames [catFieldPosRoundedToInt];
					
					if (newAudioClipName != currentAudioClipName) {
						
						if (playingASNumber == 1) {//then play on 2

							audioSource2.clip = loadClip (newAudioClipName);
							StartCoroutine (fadeAudioSourceTo (audioSource2, 0.3f));
							StartCoroutine (fadeAudioSourceTo (audioSource1, 0));

							// The position copy comes after StartCoroutine because the fade calls
							// Play before its first yield, which runs inside StartCoroutine. The
							// new clip therefore resumes at the old clip's playback time.
							audioSource2.time = audioSource1.time;
							playingASNumber = 2;

						} else { // then play on 1
							audioSource1.clip = loadClip (newAudioClipName);
							StartCoroutine (fadeAudioSourceTo (audioSource1, 0.3f));
							StartCoroutine (fadeAudioSourceTo (audioSource2, 0));

							audioSource1.time = audioSource2.time;
							playingASNumber = 1;
						}

						currentAudioClipName = newAudioClipName;
					}
				}
			}
			
			yield return new WaitForSeconds(0.95f);
		}
	}


	public virtual void sleepyMusic(){

		print("Sleepy music");

		if(playingASNumber == 1){ // then play sleepy music on 2
			audioSource2.clip = loadClip("Sleep_musicLoop");
			StartCoroutine(fadeAudioSourceTo(audioSource2, 0.3f));
			StartCoroutine(fadeAudioSourceTo(audioSource1, 0));

			audioSource2.time = audioSource1.time;
			playingASNumber = 2;
			
		} else { // then play on 1
			audioSource1.clip = loadClip("Sleep_musicLoop");
			StartCoroutine(fadeAudioSourceTo(audioSource1, 0.3f));
			StartCoroutine(fadeAudioSourceTo(audioSource2, 0));
			
			audioSource1.time = audioSource2.time;
			playingASNumber = 1;
		}

		currentAudioClipName = "Sleep_musicLoop";
	}


	/// <summary>
	/// Any name not listed falls back to paintMusic, the same as Paint.
	/// </summary>
	public virtual AudioClip loadClip(string clipName){
		
		AudioClip clip = null;

		switch(clipName){
		case "Water":
			clip = waterMusic;
			break;
		case "Sleep_musicLoop":
			clip = sleepMusic;
			break;
		case "Paint":
			clip = paintMusic;
			break;
		default:
			clip = paintMusic;
			break;
		}


		return clip;
	}

	#region COROUTINES
	public virtual IEnumerator fadeOutMusic(float delay){ // Only called during sleep, after the music dj has stopped the music

		yield return new WaitForSeconds(delay);
		
		StartCoroutine (fadeAudioSourceTo (audioSource2, 0));
		StartCoroutine (fadeAudioSourceTo (audioSource1, 0));
	}

	/// <summary>
	/// Moves volume linearly from its current level to targetValue over 2 seconds. For example, a
	/// fade from 0 to 0.3 gives Tween.Linear(1, 0, 0.3, 2) = 0.15 one second in.
	/// </summary>
	public virtual IEnumerator fadeAudioSourceTo(AudioSource audioSource, float targetValue) {
		int sourceIndex = audioSource == audioSource1 ? 0 : 1;
		int internalID = ++fadeIDs[sourceIndex];
		float time = Time.deltaTime;
		float startValue = audioSource.volume;
		float changeInValue = targetValue - audioSource.volume;
		float duration = 2f;

		if(targetValue != 0) audioSource.Play ();
		while (time < duration && internalID == fadeIDs[sourceIndex]) {

			audioSource.volume = Tween.Linear(time, startValue, changeInValue, duration);// 'volume' is a value between 0 and 1.
			
			time += Time.deltaTime;
			
			yield return null;
		}

		// A superseded fade leaves volume and play state to the newer fade. A finished fade-in
		// snaps to the exact target, and a finished fade to zero stops the source.
		if(internalID != fadeIDs[sourceIndex]) yield break;
		if(targetValue > 0) audioSource.volume = targetValue;
		else {
			audioSource.Stop ();
		}
	}
	#endregion

	
	/// <summary>
	/// Returns the caterpillar's x as a fractional snap-point index, clamped to 0 and the last
	/// index beyond the edges. The loop keeps the last point left of the caterpillar, so snapPoints
	/// must run in increasing x. Example: points at 0, 10 and 20 with the caterpillar at 14 give j
	/// = 1 and 1 + 4/10 = 1.4.
	/// </summary>
	public virtual float getCatFieldPos (){// Check to see which two points Cat are located between, then interpolate between those two points
		if(caterpillarTransform.position.x <= leftSnapPointEdge){
			return 0;
		}
		
		if(caterpillarTransform.position.x >= rightSnapPointEdge){
			return cameraScript.snapPoints.Length-1;
		}
		
		int i = 0;
		int j = 0;
		
		for(i = 0; i < cameraScript.snapPoints.Length ; i++){
			if(cameraScript.snapPoints[i].transform.position.x < caterpillarTransform.position.x){
				j = i;
			}
		}
		
		float snap1 = cameraScript.snapPoints[j].transform.position.x;
		float snap2 = cameraScript.snapPoints[j+1].transform.position.x;
		
		float total = snap2 - snap1;
		
		float iJPos = (caterpillarTransform.position.x - snap1) / total;
		
		iJPos += j;
		
		return iJPos;
	}

	/// <summary>
	/// Rerun this after snapPoints change. Every snap point needs a MusicClipNameHolder.
	/// </summary>
	public virtual void updateMusicClipNames(){
		musicClipNames = new string[cameraScript.snapPoints.Length];

		for (int i = 0; i < musicClipNames.Length ; i++) {
			musicClipNames[i] = ((MusicClipNameHolder) cameraScript.snapPoints[i].GetComponent (typeof(MusicClipNameHolder))).musicClipName;
		}

		leftSnapPointEdge = cameraScript.snapPoints [0].transform.position.x;
		rightSnapPointEdge = cameraScript.snapPoints [cameraScript.snapPoints.Length-1].transform.position.x;

	}

}
