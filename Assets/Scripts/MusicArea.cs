/*
 * Runs one music puzzle area: it spawns shapes, lays out one hole per shape type in a ring on the
 * platform, and gives each shape its own looping audio source. loadLockedMusicArea sets up a
 * single real shape next to wireframe placeholders with one source, and the loadUnlockedMusicArea
 * coroutine clears the previous setup and spawns three random shape pairs with their holes and
 * loops. Shapes report back through shapeInserted, shapePutOnTop, shapeRemoved and
 * shapeRemovedFromTop, which start or stop the loop at the same index, timed against
 * clockWorkAudioSource. Filling three holes fades in a harp loop and makes the caterpillar dance.
 */
using System;
using UnityEngine;

[Serializable]
public class MusicArea : MonoBehaviour
{
	public ShapeType[] shapePrefabs;

	public GameObject[] holePrefabs;

	public AudioClip[] musicLoopsInstrument;

	public AudioClip[] musicLoopsHarp;

	public Vector3[] shapeInitPositions;

	public Vector3[] holeInitPositions;

	private GameObject[] shapes;

	private GameObject[] holes;

	private int[] musicLoopsIndexes;

	private AudioSource[] audioSources;

	[NonSerialized]
	public static bool fullMusicPlaying;

	[NonSerialized]
	public static Vector3 position;

	public Transform plattform;

	public AudioSource clockWorkAudioSource;

	public string[] wireframeShapesNames;

	private GameObject[] wireframeShapes;

	private AudioSource aSource;

	public GameObject dotParticles;

	private DotParticleBurst particleScript;

	/// <summary>
	/// Count of filled holes, kept between 0 and 3 by the insert and remove handlers.
	/// </summary>
	private int activeHoles;

	/// <summary>
	/// Bit mask of inserted shape indexes, with bit i set for shape i; for example, shapes 0, 3 and
	/// 4 inserted gives 1 + 8 + 16 = 25.
	/// </summary>
	private int sumOfActiveShapes;

	private int lastSumOfActiveShapes;

	[NonSerialized]
	public static int harpIndexPointer;

	private int caterpillarHarpFun;

	/// <summary>
	/// Token for fadeInHarp: each increment cancels a fade that is already running.
	/// </summary>
	private int fadeInHarpID;

	public MusicArea()
	{
	}

	static MusicArea()
	{
	}

	public virtual void Awake()
	{
		shapes = new GameObject[0];
		audioSources = new AudioSource[0];
		holes = new GameObject[0];
		wireframeShapes = new GameObject[0];
		aSource = GetComponent<AudioSource>();
		particleScript = (DotParticleBurst)dotParticles.GetComponent(typeof(DotParticleBurst));
	}

	public virtual void loadLockedMusicArea()
	{
		fullMusicPlaying = false;
		position = transform.position;
		// Random start in the harp loop list, advanced each time a new full combination is
		// completed.
		harpIndexPointer = UnityEngine.Random.Range(0, musicLoopsHarp.Length);
		int i = 0;
		// Three distinct shape types; each type gets one hole.
		int[] randomShapes = pickNumbers(0, shapePrefabs.Length, 3);
		// Six slots: slot 0 is a real shape of the first random type, and slots 1 to 5 are loaded
		// by name from wireframeShapesNames, so that array needs at least six entries.
		wireframeShapes = new GameObject[randomShapes.Length * 2];
		wireframeShapes[0] = Instantiate(shapePrefabs[randomShapes[0]].shapePrefabs[0]);
		// Parenting, setting the local position and unparenting turns the local offset into a
		// world position that follows the area's rotation and scale.
		wireframeShapes[0].transform.parent = transform;
		wireframeShapes[0].transform.localPosition = shapeInitPositions[0];
		wireframeShapes[0].transform.parent = null;
		i = 1;
		while (i < wireframeShapes.Length)
		{
			wireframeShapes[i] = (GameObject)Instantiate(Resources.Load("IAPObjects/" + wireframeShapesNames[i], typeof(GameObject)));
			wireframeShapes[i].transform.parent = transform;
			wireframeShapes[i].transform.localPosition = shapeInitPositions[i];
			wireframeShapes[i].transform.parent = null;
			i++;
		}
		// Slots 0 and 2 trade places, using a plain world offset from the area position rather
		// than the transform.
		wireframeShapes[2].transform.position = shapeInitPositions[0] + transform.position;
		wireframeShapes[0].transform.position = shapeInitPositions[2] + transform.position;
		holes = new GameObject[randomShapes.Length];
		i = 0;
		while (i < holes.Length)
		{
			holes[i] = Instantiate(holePrefabs[randomShapes[i]]);
			holes[i].transform.parent = plattform;
			// Holes are spread evenly around a circle of radius 2.4; with three holes the angles
			// are 0, 120 and 240 degrees, and adding 180 turns each hole toward the centre.
			float angle = i * (360f / holes.Length);
			Vector3 direction = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward;
			holes[i].transform.localPosition = direction * 2.4f;
			Vector3 eulerAngles = holes[i].transform.localEulerAngles;
			eulerAngles.y = angle + 180f;
			holes[i].transform.localEulerAngles = eulerAngles;
			holes[i].tag = "MusicShapeHole";
			i++;
		}
		// Only the single real shape is linked to a hole and a source, so index 0 is the only
		// insertable one here.
		wireframeShapes[0].SendMessage("fillSnapPoint", holes[0].transform);
		audioSources = new AudioSource[1];
		GameObject sourceObject = new GameObject();
		sourceObject.name = "AudioSourceGO(0)";
		sourceObject.transform.parent = transform;
		sourceObject.transform.localPosition = Vector3.zero + Vector3.back * 20f;
		AudioSource source = (AudioSource)sourceObject.AddComponent(typeof(AudioSource));
		source.playOnAwake = false;
		source.loop = true;
		source.volume = 0.7f;
		source.dopplerLevel = 0;
		source.rolloffMode = AudioRolloffMode.Linear;
		// minDistance is 0 here but 22 in the unlocked setup.
		source.minDistance = 0;
		source.maxDistance = 35f;
		source.spatialBlend = 1f;
		audioSources[0] = source;
		source.clip = musicLoopsInstrument[7];
		wireframeShapes[0].SendMessage("fillAudio", source);
	}

	public virtual System.Collections.IEnumerator loadUnlockedMusicArea()
	{
		activeHoles = 0;
		// On the first call these arrays are the empty ones created in Awake.
		foreach (GameObject shape in shapes)
		{
			UnityEngine.Object.Destroy(shape);
		}
		foreach (AudioSource oldSource in audioSources)
		{
			UnityEngine.Object.Destroy(oldSource.gameObject);
		}
		foreach (GameObject hole in holes)
		{
			UnityEngine.Object.Destroy(hole);
		}
		fullMusicPlaying = false;
		position = transform.position;
		harpIndexPointer = UnityEngine.Random.Range(0, musicLoopsHarp.Length);
		int i = 0;
		int[] randomShapes = pickNumbers(0, shapePrefabs.Length, 3);
		// A random ordering of every start position, so shapeInitPositions needs at least six
		// entries.
		int[] randomPositions = pickNumbers(0, shapeInitPositions.Length, shapeInitPositions.Length);
		shapes = new GameObject[randomShapes.Length * 2];
		float delay = 0f;
		i = 0;
		while (i < shapes.Length)
		{
			// i / 2 picks the type and i % 2 picks its variant; for example, i = 3 gives variant 1
			// of randomShapes[1].
			shapes[i] = Instantiate(shapePrefabs[randomShapes[i / 2]].shapePrefabs[i % 2]);
			shapes[i].transform.parent = transform;
			shapes[i].transform.localPosition = shapeInitPositions[randomPositions[i]];
			shapes[i].transform.parent = null;
			// wireframeShapes is filled by loadLockedMusicArea and never reset here, so after a
			// locked load this branch runs on every call.
			if (wireframeShapes.Length > 0 && i < wireframeShapes.Length)
			{
				StartCoroutine(animateIn(shapes[i].transform, 0.5f, 0.4f));
				// Wireframes already destroyed by animateOut compare equal to null under Unity's
				// equality.
				if (wireframeShapes[i] != null)
				{
					StartCoroutine(animateOut(wireframeShapes[i].transform));
				}
			}
			// Once both members of a pair exist, each is told about the other.
			if (i % 2 == 1)
			{
				shapes[i - 1].SendMessage("fillOtherShapeTop", shapes[i].transform);
				shapes[i].SendMessage("fillOtherShapeTop", shapes[i - 1].transform);
			}
			if (wireframeShapes.Length > 0)
			{
				delay = Tween.QuadIn(i, 0.1f, -0.1f, shapes.Length);
				yield return new WaitForSeconds(delay);
			}
			i++;
		}
		holes = new GameObject[randomShapes.Length];
		i = 0;
		while (i < holes.Length)
		{
			holes[i] = Instantiate(holePrefabs[randomShapes[i]]);
			holes[i].transform.parent = plattform;
			float angle = i * (360f / holes.Length);
			Vector3 direction = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward;
			holes[i].transform.localPosition = direction * 2.4f;
			Vector3 eulerAngles = holes[i].transform.localEulerAngles;
			eulerAngles.y = angle + 180f;
			holes[i].transform.localEulerAngles = eulerAngles;
			holes[i].tag = "MusicShapeHole";
			// Both variants of a type share the hole made for that type.
			shapes[i * 2].SendMessage("fillSnapPoint", holes[i].transform);
			shapes[i * 2 + 1].SendMessage("fillSnapPoint", holes[i].transform);
			i++;
		}
		musicLoopsIndexes = new int[6];
		int[] loopPair = null;
		i = 0;
		// For group i the first loop is always i*4 and the second is drawn from i*4+1 to i*4+3;
		// for example, group 1 uses loop 4 plus one of 5, 6 or 7. This needs at least 12
		// instrument clips.
		while (i < 3)
		{
			loopPair = pickNumbers(i * 4 + 1, i * 4 + 4, 2);
			musicLoopsIndexes[i * 2] = i * 4;
			musicLoopsIndexes[i * 2 + 1] = loopPair[1];
			i++;
		}
		audioSources = new AudioSource[randomShapes.Length * 2];
		i = 0;
		while (i < randomShapes.Length * 2)
		{
			GameObject sourceObject = new GameObject();
			sourceObject.name = "AudioSourceGO(" + i + ")";
			sourceObject.transform.parent = transform;
			sourceObject.transform.localPosition = Vector3.zero + Vector3.back * 20f;
			AudioSource source = (AudioSource)sourceObject.AddComponent(typeof(AudioSource));
			source.playOnAwake = false;
			source.loop = true;
			source.volume = 0.7f;
			source.dopplerLevel = 0;
			source.rolloffMode = AudioRolloffMode.Linear;
			source.minDistance = 22f;
			source.maxDistance = 35f;
			source.spatialBlend = 1f;
			audioSources[i] = source;
			// Source i belongs to shape i, and every handler relies on this matching index.
			audioSources[i].clip = musicLoopsInstrument[musicLoopsIndexes[i]];
			shapes[i].SendMessage("fillAudio", audioSources[i]);
			i++;
		}
	}

	public virtual void shapeInserted(GameObject shapeGO)
	{
		activeHoles++;
		// Clamping to at least 1 keeps the count sane if a remove was clamped at 0 earlier.
		activeHoles = Mathf.Clamp(activeHoles, 1, 3);
		int shapeIndex = indexOf(shapeGO, shapes);
		if (shapeIndex < 0)
		{
			// In the locked layout the inserted shape is a wireframe slot, and only slot 0 has a
			// source.
			shapeIndex = indexOf(shapeGO, wireframeShapes);
		}
		// Starting half a second ahead of the clock source keeps the new loop in step with the
		// music already playing.
		float syncTime = clockWorkAudioSource.time + 0.5f;
		sumOfActiveShapes += 1 << shapeIndex;
		audioSources[shapeIndex].time = syncTime;
		audioSources[shapeIndex].Play();
		if (activeHoles >= 3)
		{
			// The harp only advances, and caterpillarHadFun is only sent, when the completed set
			// differs from the last completed one; the message goes out for the first three such
			// changes.
			if (lastSumOfActiveShapes != sumOfActiveShapes)
			{
				harpIndexPointer++;
				harpIndexPointer %= musicLoopsHarp.Length;
				caterpillarHarpFun++;
				if (caterpillarHarpFun < 4)
				{
					GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
				}
			}
			aSource.clip = musicLoopsHarp[harpIndexPointer];
			// The harp loop is positioned now, but fadeInHarp only starts it after its delay.
			aSource.time = syncTime;
			StartCoroutine(fadeInHarp());
			lastSumOfActiveShapes = sumOfActiveShapes;
		}
	}

	public virtual void shapePutOnTop(GameObject bottomShape, GameObject shapeGO)
	{
		int bottomIndex = indexOf(bottomShape, shapes);
		// A shape stacked on top plays only while the shape beneath it is playing.
		if (!audioSources[bottomIndex].isPlaying)
		{
			return;
		}
		int shapeIndex = indexOf(shapeGO, shapes);
		float syncTime = clockWorkAudioSource.time + 0.5f;
		audioSources[shapeIndex].time = syncTime;
		audioSources[shapeIndex].Play();
	}

	public virtual void shapeRemoved(GameObject shapeGO)
	{
		activeHoles--;
		activeHoles = Mathf.Clamp(activeHoles, 0, 2);
		// Incrementing the token cancels any harp fade still waiting or ramping.
		fadeInHarpID++;
		int index = indexOf(shapeGO, shapes);
		if (index < 0)
		{
			index = indexOf(shapeGO, wireframeShapes);
		}
		sumOfActiveShapes -= 1 << index;
		audioSources[index].Stop();
		aSource.Stop();
		GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("stopDance");
		fullMusicPlaying = false;
	}

	public virtual void shapeRemovedFromTop(GameObject shapeGO)
	{
		int shapeIndex = indexOf(shapeGO, shapes);
		audioSources[shapeIndex].Stop();
	}

	public virtual System.Collections.IEnumerator fadeInHarp()
	{
		fadeInHarpID++;
		// Stores the token so a later fade or a removal can be detected.
		int internalID = fadeInHarpID;
		float time = Time.deltaTime;
		float duration = 1f;
		yield return new WaitForSeconds(0.75f);
		if (fadeInHarpID != internalID)
		{
			yield break;
		}
		aSource.Play();
		fullMusicPlaying = true;
		GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("dance");
		// The volume ramps over one second and stops early if the token changes.
		while (time < duration && fadeInHarpID == internalID)
		{
			aSource.volume = Tween.Linear(time, 0, 0.7f, duration);
			time += Time.deltaTime;
			yield return null;
		}
		if (fadeInHarpID == internalID)
		{
			// Sets the exact final volume, because the frame steps rarely land on the end of the
			// ramp.
			aSource.volume = 0.7f;
		}
	}

	/// <summary>
	/// Returns howMany distinct random integers in [min, maxExclusive); for example, (0, 6, 6)
	/// gives a permutation of 0 to 5. Bad ranges log an error and return an array of zeros.
	/// </summary>
	public virtual int[] pickNumbers(int min, int maxExclusive, int howMany)
	{
		if (howMany < 1)
		{
			howMany = 1;
		}
		int[] picked = new int[howMany];
		if (maxExclusive <= min || howMany > maxExclusive - min)
		{
			Debug.LogError("pickNumbers() function got wrong arguments!!!");
			return picked;
		}
		for (int i = 0; i < picked.Length; i++)
		{
			// Fills the slots with min-1, which is outside the range, so each slot's first
			// candidate collides and a fresh number is drawn.
			picked[i] = min - 1;
		}
		for (int j = 0; j < howMany; j++)
		{
			int candidate = picked[j];
			// Rejection sampling: numbers are redrawn until one is not already picked.
			while (indexOf(candidate, picked) != -1)
			{
				candidate = UnityEngine.Random.Range(min, maxExclusive);
			}
			picked[j] = candidate;
		}
		return picked;
	}

	public virtual int indexOf(int n, int[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == n)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Uses Unity's == operator, so destroyed objects compare as null.
	/// </summary>
	public virtual int indexOf(GameObject go, GameObject[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == go)
			{
				return i;
			}
		}
		return -1;
	}

	public virtual System.Collections.IEnumerator animateIn(Transform animTransform, float initScale, float duration)
	{
		float time = 0f;
		// The object grows from initScale times its current scale back up to the current scale.
		Vector3 startScale = animTransform.localScale * initScale;
		Vector3 targetScale = animTransform.localScale;
		Vector3 changeInScale = targetScale - startScale;
		bool bursted = false;
		while (time < duration)
		{
			animTransform.localScale = Tween.BackOut(time, startScale, changeInScale, duration, 1.7f);
			// Halfway through, one particle burst is fired 2 units from the object toward the main
			// camera.
			if (time > duration * 0.5f && !bursted)
			{
				bursted = true;
				dotParticles.transform.position = animTransform.position;
				dotParticles.transform.position = dotParticles.transform.position + (Camera.main.transform.position - animTransform.position).normalized * 2f;
				particleScript.burstSingleColour(0, 16);
			}
			time += Time.deltaTime;
			yield return null;
		}
		animTransform.localScale = targetScale;
	}

	public virtual System.Collections.IEnumerator animateOut(Transform animTransform)
	{
		float time = 0f;
		float duration = 0.3f;
		Vector3 startScale = animTransform.localScale;
		// The loop also stops if the object is destroyed elsewhere while it is shrinking.
		while (time < duration && animTransform != null)
		{
			// The scale shrinks to zero over 0.3 seconds, and the object is then destroyed.
			animTransform.localScale = Tween.QuadIn(time, startScale, -startScale, duration);
			time += Time.deltaTime;
			yield return null;
		}
		if (animTransform != null)
		{
			UnityEngine.Object.Destroy(animTransform.gameObject);
		}
	}

	public virtual void Main()
	{
	}
}
