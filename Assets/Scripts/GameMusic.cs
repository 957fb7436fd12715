/*
 * Plays looping background music by giving each track its own child GameObject with an AudioSource
 * and cross-fading from the previous one. playMusic, started by the play*Music helpers, replaces
 * activeAudioSourceGO and hands the old object to fadeOut, which lowers its volume, saves the
 * sleep clip's position and destroys it. playMusicID and fadeMusicToID act as generation counters,
 * so a newer call makes older fades stop adjusting volume. cameraAndMusicArea silences or restores
 * the current track through fadeMusicTo, and musicSettingsChanged follows GameData.muteMusic.
 */
using System;

[Serializable]
public class GameMusic : UnityEngine.MonoBehaviour
{
    public float bgMusicVolume = 0.3f;
    public UnityEngine.AudioClip sleepAudioClip;
    public UnityEngine.AudioClip genericAudioClip;
    public UnityEngine.AudioClip waterAudioClip;

    public UnityEngine.GameObject activeAudioSourceGO;
	[NonSerialized]
	public static float lastSleepMusicTime;
	private float levelStartedAtTime;

	/// <summary>
	/// True while cameraAndMusicArea has faded the music out; musicSettingsChanged then leaves the
	/// track silent when unmuting.
	/// </summary>
	private bool isInMusicArea;

	/// <summary>
	/// Incremented by every playMusic call.
	/// </summary>
	public int playMusicID;
	private int fadeMusicToID;

    public virtual void Start()
	{
		levelStartedAtTime = UnityEngine.Time.time;
	}

	public virtual void swapGenericMusic (UnityEngine.AudioClip newClip)
	{
		genericAudioClip = newClip;
	}

	public virtual void playGenericMusic (float fadeTime)
	{
		StartCoroutine (playMusic (AmbientMusic.Generic, fadeTime));
	}

	public virtual void playSleepMusic (float fadeTime)
	{
		StartCoroutine (playMusic (AmbientMusic.Sleep, fadeTime));
	}

	public virtual void playWaterMusic (float fadeTime)
	{
		StartCoroutine (playMusic (AmbientMusic.Water, fadeTime));
	}

	public virtual System.Collections.IEnumerator playMusic (AmbientMusic ambientMusic, float fadeTime)
	{
		// The captured copy lets this coroutine notice a later call: a second call during the fade
		// makes this loop exit without setting the final volume.
		playMusicID ++;
		var internalID = playMusicID;

		var clipName = string.Empty;

		if (ambientMusic == AmbientMusic.Generic) {
			clipName = genericAudioClip.name;
		}
		if (ambientMusic == AmbientMusic.Sleep) {
			clipName = "Sleep_musicLoop";
		}
		if (ambientMusic == AmbientMusic.Water) {
			clipName = "Water";
		}	

		//Return if track is already playing
		if (activeAudioSourceGO != null && activeAudioSourceGO.GetComponent<UnityEngine.AudioSource>().clip.name == clipName)
			yield break;

		//Fadeouts
		var fadingOutAudioSourceGO = activeAudioSourceGO;
		// The old object is captured before being replaced, so fadeOut works on the previous track
		// while the new one starts; fadeOut returns at once if there was none.
		activeAudioSourceGO = new UnityEngine.GameObject();
		StartCoroutine (fadeOut (fadingOutAudioSourceGO, fadeTime));
		
		//Apply GO to self
		activeAudioSourceGO.transform.parent = transform;
		activeAudioSourceGO.transform.position = UnityEngine.Vector3.zero;
		activeAudioSourceGO.name = "AudioSourceGO";
		
		var newAudio = (UnityEngine.AudioSource)activeAudioSourceGO.AddComponent(typeof(UnityEngine.AudioSource));
		
		//Start track
		newAudio.volume = 0;
		newAudio.loop = true;

        switch (ambientMusic)
		{
            case AmbientMusic.Generic:
                newAudio.clip = genericAudioClip;
                break;
            case AmbientMusic.Sleep:
                newAudio.clip = sleepAudioClip;
                break;
            case AmbientMusic.Water:
                newAudio.clip = waterAudioClip;
                break;
            default:
                newAudio.clip = genericAudioClip;
                break;                     
		}

		// When muted, the new source keeps its clip but is not played, so musicSettingsChanged can
		// start it later.
		if (GameData.muteMusic)
			yield break;

		newAudio.Play();

		// Sleep music resumes from the position saved by fadeOut only right after a level start,
		// e.g. 3 seconds after Start; later calls start the clip from the beginning.
		if (ambientMusic == AmbientMusic.Sleep && (UnityEngine.Time.time - levelStartedAtTime) < 5f) {
			print ("Starting sleep audio from: " + lastSleepMusicTime);
			newAudio.time = lastSleepMusicTime;
		}

		//Fade in
		var time = UnityEngine.Time.deltaTime;
		while (time < fadeTime && internalID == playMusicID) {
			newAudio.volume = Tween.Linear(time, 0, bgMusicVolume, fadeTime);
			time += UnityEngine.Time.deltaTime;
			yield return null;
		}

		if (internalID == playMusicID)
			newAudio.volume = bgMusicVolume;
	}

	public virtual System.Collections.IEnumerator fadeOut (UnityEngine.GameObject audioSourceGO, float fadeTime)
	{
		if (audioSourceGO == null)
			yield break;

		var fadingSource = audioSourceGO.GetComponent<UnityEngine.AudioSource>();
		if (fadingSource == null)
			yield break;
		audioSourceGO.name = "AudioSourceGO(FadingOut)";
        
		//Fade out
		var time = UnityEngine.Time.deltaTime;
		var startValue = fadingSource.volume;
		while (time < fadeTime) {
			fadingSource.volume = Tween.Linear(time, startValue, -startValue, fadeTime);
			time += UnityEngine.Time.deltaTime;
			yield return null;
		}
        
		// Only the sleep clip's position is kept, read after the fade ends, for playMusic to
		// resume from.
		if (fadingSource.clip == sleepAudioClip) {
			lastSleepMusicTime = fadingSource.time;
			print ("Setting last sleep audio time: " + lastSleepMusicTime);
		}

		fadingSource.Stop();
		UnityEngine.Object.Destroy(audioSourceGO);
	}

	public virtual void fadeOutMusic (float fadeTime) {
		StartCoroutine (fadeOut (activeAudioSourceGO, fadeTime));
		}
	
	public virtual void musicSettingsChanged() {
		if (activeAudioSourceGO == null)
			return;
		if (GameData.muteMusic) {
			activeAudioSourceGO.GetComponent<UnityEngine.AudioSource>().Stop();
		} else {
			if (!isInMusicArea) {
				activeAudioSourceGO.GetComponent<UnityEngine.AudioSource>().Play();
				activeAudioSourceGO.GetComponent<UnityEngine.AudioSource>().volume = bgMusicVolume;
			}
		}
	}

	public virtual void cameraAndMusicArea (bool b)
	{
		isInMusicArea = b;
		// Leaving the area restores bgMusicVolume; entering fades to 0, where fadeMusicTo pauses
		// the source.
		if (b == false) {
			StartCoroutine (fadeMusicTo(bgMusicVolume));
		} else {
			StartCoroutine (fadeMusicTo(0));
		}
	}

	public virtual System.Collections.IEnumerator fadeMusicTo(float targetVolume) {
		if (activeAudioSourceGO == null)
			yield break;

		fadeMusicToID ++;
		var internalID = fadeMusicToID;
		
		UnityEngine.AudioSource activeAudioSource = activeAudioSourceGO.GetComponent<UnityEngine.AudioSource>();
		var startValue = activeAudioSource.volume;
		var changeInValue = targetVolume - startValue;
		var time = UnityEngine.Time.deltaTime;
		
		// Fade length scales with the change: 0.3 to 0 takes 0.3 * 8 = 2.4 seconds, and no change
		// gives zero duration, skipping the loop.
		var duration = UnityEngine.Mathf.Abs(changeInValue) * 8;
		
		// A paused source is restarted before fading up, unless music is muted.
		if (targetVolume > 0 && !activeAudioSource.isPlaying && !GameData.muteMusic)
			activeAudioSource.Play();
		
		while (time < duration && fadeMusicToID == internalID) {
			activeAudioSource.volume = Tween.Linear(time, startValue, changeInValue, duration);
			time += UnityEngine.Time.deltaTime;
			yield return null;
		}
		
		// Only the latest call applies the final volume and pause, leaving an interrupted fade to
		// its successor.
		if (fadeMusicToID == internalID) {
			if (targetVolume == 0)
				activeAudioSource.Pause();
			activeAudioSource.volume = targetVolume;
		}
	}

}
