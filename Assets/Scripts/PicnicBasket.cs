/*
 * Each tap plays the basket's punch animation. If Food finds room, it plays the next spawn sound
 * in turn, waits 0.16 s, then loads the next IAPObjects prefab, places it at the spawner and sends
 * it throwFoodOnFloor.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class PicnicBasket : MonoBehaviour
{
	public Animation basketAnimation;

	public Transform junkFoodSpawner;

	public string[] junkFoodNames;

	/// <summary>
	/// Static, so every basket shares the same place in the food sequence.
	/// </summary>
	[NonSerialized]
	public static int namesPointer;

	public AudioClip noRoomForSpawnSound;

	private GameObject junkFoodGO;

	private float lastTapTime;

	public AudioClip[] picnicBasketSpawnSounds;

	[NonSerialized]
	public static int spawnSoundspointer;

	private Food foodScript;

	public virtual void Start()
	{
		basketAnimation["Punch"].speed = 1.5f;
		foodScript = (Food)GetComponent(typeof(Food));
	}

	public virtual IEnumerator OnFingerDown()
	{
		// Taps less than 0.16 s after the last accepted tap are ignored.
		if (Time.time - lastTapTime >= 0.16f)
		{
			lastTapTime = Time.time;
			basketAnimation["Punch"].time = 0f;
			basketAnimation.Play();
			// A zero vector from getNewPosForFood means there is no room, so only the failure
			// sound plays.
			if (foodScript.getNewPosForFood(Camera.main.transform.position) == Vector3.zero)
			{
				GetComponent<AudioSource>().PlayOneShot(noRoomForSpawnSound);
				yield break;
			}
			GetComponent<AudioSource>().PlayOneShot(picnicBasketSpawnSounds[spawnSoundspointer]);
			spawnSoundspointer++;
			if (spawnSoundspointer >= picnicBasketSpawnSounds.Length)
			{
				spawnSoundspointer = 0;
			}
			yield return new WaitForSeconds(0.16f);
			junkFoodGO = UnityEngine.Object.Instantiate((GameObject)Resources.Load("IAPObjects/" + junkFoodNames[namesPointer], typeof(GameObject)));
			junkFoodGO.transform.position = junkFoodSpawner.position;
			junkFoodGO.SendMessage("throwFoodOnFloor", junkFoodSpawner.position);
			// Wraps back to the first name after the last one, as the sound pointer does.
			namesPointer++;
			if (namesPointer >= junkFoodNames.Length)
			{
				namesPointer = 0;
			}
		}
	}
}
