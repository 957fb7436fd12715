/*
 * Runs a cocoon that the player first frees and then peels segment by segment until a butterfly
 * hatches. leafPutOff starts a wiggle and tap hints that continue until the cocoon is tapped. That
 * first tap (or activate) sets solo, and from then on taps make the current segment jump. Each
 * segment reports back through segmentRemoved, which advances the static segmentProgress, enables
 * the next segment and restarts drag hints. When the last segment is removed, the cocoon hatches,
 * records the count in PlayerPrefs and may send an analytics event. dragHintsID acts as a
 * generation counter, so that only the newest hint loop keeps running.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class Cocoon : MonoBehaviour {
	public GameObject[] segments;
	[NonSerialized]
	public static int segmentProgress;
	private bool solo;
	private GameObject butterfly;
	private Vector3 initRot;

	public AudioClip liftSound;
	public AudioClip wiggleAudioClip;
	public AudioClip[] segmentTapAudioClips;
	public AudioClip[] segmentRemovedAudioClips;

	public GameObject interactionColliderGameObject;

	public int dragHintsID;

	public void Start(){
		segmentProgress = 0;

		butterfly = GameObject.FindGameObjectWithTag("Butterfly");

		initRot = transform.eulerAngles;
	}

	public void activate(){
		solo = true;
		GetComponent<Collider>().enabled = true;
		// Only the current segment's collider is enabled, so segments must be removed in array
		// order.
		segments[segmentProgress].GetComponent<Collider>().enabled = true;
		foreach (Transform child in transform){
			// Each child records its resting position and angle here. CocoonSegment.jump returns
			// to that position.
			child.SendMessage("fillInitValues");
		}

		GameObject bed;
		GameObject leaf;

		bed = GameObject.FindGameObjectWithTag("Bed");
		leaf = GameObject.Find("TreeTrunkBed-Leaf");
		Destroy(bed);
		Destroy(leaf);

		StartCoroutine(doDragHints());
	}
	
	public void OnFingerDown(){
		if(solo){
			// The segment's jump coroutine is started by message.
			segments[segmentProgress].SendMessage("jump");
		}else{
			// The first tap ends the wiggle and tap-hint loops, because both run only while solo
			// is false. It also takes the cocoon off the wiggle pivot.
			solo = true;
			transform.parent = null;
			Camera.main.SendMessage("metamorphosis");
			GetComponent<AudioSource>().PlayOneShot(liftSound);
		}
	}

	public void leafPutOff(){
		GetComponent<Collider>().enabled = true;

		var pivot = new GameObject();
		// The pivot sits 0.75 units below the cocoon, so the wiggle rotates the cocoon about a
		// point beneath it rather than about its centre.
		pivot.transform.position = transform.position - Vector3.up * 0.75f;
		transform.parent = pivot.transform;
		StartCoroutine(wiggle(pivot.transform));

		StartCoroutine(doTapHints());
	}

	public void segmentRemoved(){
		segmentProgress++;

		// Example with 3 segments: removals bring progress to 1 and 2, which enable segments 1 and
		// 2. The third removal makes progress 3, which hatches.
		if(segmentProgress < segments.Length){
			//Enable collider
			segments[segmentProgress].GetComponent<Collider>().enabled = true;
			StartCoroutine(doDragHints());
		}else{
			//Hatch
			dragHintsID++;
			hatch();
			PlayerPrefs.SetInt("LastDayCompleted",0);
			int butterfliesBred = PlayerPrefs.GetInt("ButterflyiesBred",0);
			butterfliesBred++;
			PlayerPrefs.SetInt("ButterflyiesBred",butterfliesBred); 
			trackButterflyBredEvent(butterfliesBred);
		}

		// After the increment, progress - 1 is the index of the segment just removed.
		GetComponent<AudioSource>().PlayOneShot(segmentRemovedAudioClips[segmentProgress-1]);
	}

	public void hatch(){
		GetComponent<Collider>().enabled = false;
		butterfly.transform.parent = null;
		butterfly.SendMessage("hatch");
		Hashtable moveArgs = new Hashtable();
		// Drops the cocoon 6 units over 1 s, then names destroy as iTween's completion callback.
		// destroy waits 2 more seconds before removing the object.
		moveArgs.Add("position", transform.position + Vector3.down * 6);
		moveArgs.Add("time", 1f);
		moveArgs.Add("easetype", "easeInQuad");
		moveArgs.Add("oncomplete", "destroy");
		iTween.MoveTo(gameObject, moveArgs);
		Camera.main.SendMessage("startSteppingBack");
		interactionColliderGameObject.SendMessage("activate");
	}

	public IEnumerator destroy(){
		yield return new WaitForSeconds(2);
		Destroy(gameObject);
	}

	public IEnumerator wiggle(Transform targetTransform){
		yield return new WaitForSeconds(0.5f);
		
		while(!solo){
			// Each burst is 7 swings that alternate direction and shrink linearly. The ratio runs
			// 1, 5/6, … down to 0 on the last swing. Each swing lasts amount*0.02, so 0.14–0.3 s.
			// Bursts are spaced 2 s apart.
			float amount = UnityEngine.Random.Range(7f,15f);
			Vector3 targetRot = UnityEngine.Random.onUnitSphere * amount;

			//Do a couple of swings
			float time;
			Vector3 startValue;
			Vector3 targetValue;
			Vector3 changeInValue;
			float duration;
			
			GetComponent<AudioSource>().PlayOneShot(wiggleAudioClip);
			
			for (int i = 0; i < 7; i++){
				targetRot *= -1;
				float ratio = 1 - i * 1f/6f;

				time = Time.deltaTime;
				startValue = Geometry.EulerAnglesToHumanAngles(targetTransform.localEulerAngles);
				targetValue = targetRot * ratio;
				changeInValue = targetValue - startValue ;
				duration = amount * 0.02f;

				while (time < duration){
					targetTransform.localEulerAngles = Tween.QuadInOut(time, startValue, changeInValue, duration);
					time += Time.deltaTime;
					yield return null;
				}
			}

			yield return new WaitForSeconds(2);
		}
	}

	public IEnumerator doTapHints(){
		//Draw tap hints on the cocoon

		HintsEngine hintEngineScript = (HintsEngine)GameObject.FindGameObjectWithTag("UICamera").GetComponent(typeof (HintsEngine));

		// The first tap hint appears after 8 s, then one every 8 s until the cocoon is tapped.
		yield return new WaitForSeconds(8);
		while(!solo){
			StartCoroutine(hintEngineScript.drawTapHint(transform.position,1, gameObject));
			yield return new WaitForSeconds(8);
		}
	}

	public IEnumerator doDragHints(){
		// Starting a new loop makes any older loop's internalID stale, which ends that loop. The
		// first drag hint comes after 8 s, then one every 16 s.
		dragHintsID++;
		int internalID = dragHintsID;
		//Draw drag hints on current cocoon segment
		HintsEngine hintEngineScript = (HintsEngine)GameObject.FindGameObjectWithTag("UICamera").GetComponent(typeof (HintsEngine));

		yield return new WaitForSeconds(8);
		while(internalID == dragHintsID){
			StartCoroutine(hintEngineScript.drawDragHint(segments[segmentProgress].transform.position, segments[segmentProgress].transform.position + Vector3.up*2 , segments[segmentProgress]));
			yield return new WaitForSeconds(16);
		}
	}

	public void segmentTapped(){
		GetComponent<AudioSource>().PlayOneShot(segmentTapAudioClips[segmentProgress]);
	}

	public void trackButterflyBredEvent(int butterfliesBred){
		// Reports counts 1 to 5 and the milestones 10, 25 and 50. For example, 7 sends nothing,
		// and 10 sends "10 or more".
		if(butterfliesBred <= 5 || butterfliesBred == 10 || butterfliesBred == 25 || butterfliesBred == 50){
			AnalyticsEvent butterfliesBredEvent = new AnalyticsEvent("Butterflies");
			butterfliesBredEvent.Add("Amount",butterfliesBred + " or more");
			AnalyticsSender.Instance.SendEvent(butterfliesBredEvent);
		}
	}
}
