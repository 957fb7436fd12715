/*
 * Floating bubbles that pop on tap. `spawnAtPosition` shows a bubble with a random size, a
 * bouncing scale-in and a random push that fades out. `Update` drifts it, makes it face the camera
 * and lets it sink until it drops below y 0.5. `burst` plays the shared burst effect, pushes
 * nearby bubbles away and hides this one by moving it in z rather than disabling it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Bubble : MonoBehaviour
{
	private Transform cameraTransform;
	
	private bool hidden = true;
	
	private float initForce = 3;
	
	private Vector3 tweenedValue = Vector3.zero;
	
	public virtual void Start() =>
		cameraTransform = Camera.main.transform;
	
	public virtual void Update()
	{
		if (!hidden)
		{
			transform.LookAt(cameraTransform);
			// `LookAt` points the local +z toward the camera, and the 180° turn makes the bubble
			// face it the other way round.
			transform.Rotate(new Vector3(0, 180, 0));
			transform.position = transform.position + tweenedValue * Time.deltaTime;
			var fallingPosition = transform.position;
			// Bigger bubbles sink more slowly. At scale 2, fallSpeed is 0.5, so the bubble falls
			// 0.8 × 0.5 × 1.5 = 0.6 units per second.
			fallingPosition.y = transform.position.y - 0.8f * Time.deltaTime * fallSpeed * gravityMultiplier;
			transform.position = fallingPosition;
			if (transform.position.y < 0.5f) hide();
		}
	}
	
	public virtual void hide()
	{
		var hiddenPosition = transform.position;
		// The bubble is moved 10 units below the camera's z and `Update` stops moving it until the
		// next spawn.
		hiddenPosition.z = cameraTransform.position.z - 10;
		transform.position = hiddenPosition;
		hidden = true;
	}
	
	private Vector3 initScale;
	
	/// <summary>
	/// The scale factor between 1 and 2 sets the target size, the value that `punchScale` resets
	/// to, and the fall speed as its inverse. The push is random with reduced z and a magnitude of
	/// up to 3.
	/// </summary>
	public virtual IEnumerator spawnAtPosition(Vector3 spawnPos)
	{
		hidden = false;
		transform.position = spawnPos;
		iTween.Stop(gameObject);
		var time = Time.deltaTime;
		var duration = 0.2f;
		float changeInScale;
		var startScale = 0f;
		changeInScale = UnityEngine.Random.Range(1f, 2f);
		initScale = changeInScale * Vector3.one;
		fallSpeed = 1 / changeInScale;
		var randomForce = UnityEngine.Random.insideUnitSphere;
		randomForce.z *= 0.67f;
		randomForce *= initForce;
		StartCoroutine(addForce(randomForce));
		while (time < duration)
		{
			transform.localScale = Tween.BounceOut(time, startScale, changeInScale, duration) * Vector3.one;
			time += Time.deltaTime;
			yield return null;
		}
	}
	
	private float wobbleTime;
	
	private float alternator = 1;
	
	private float gravityMultiplier = 1.5f;
	
	private float fallSpeed = 1f;
	
	private int addForceID;
	
	/// <summary>
	/// The push fades from full strength to zero over 5 seconds. Starting a new push increments
	/// `addForceID`, which ends any earlier loop, so only the newest push drives `tweenedValue`.
	/// </summary>
	public virtual IEnumerator addForce(Vector3 force)
	{
		addForceID++;
		var internalID = addForceID;
		print("addingForce: " + force.magnitude);
		var time = Time.deltaTime;
		var duration = 5f;
		while (time < duration && addForceID == internalID)
		{
			tweenedValue = Tween.QuadOut(time, 1, -1, duration) * force;
			time += Time.deltaTime;
			yield return null;
		}
	}
	
	public virtual IEnumerator punchScale()
	{
		// Any running iTween is stopped and the scale is reset. The code then waits one frame
		// before starting a punch whose squash direction is chosen at random.
		iTween.Stop(gameObject);
		transform.localScale = initScale;
		yield return null;
		if (UnityEngine.Random.Range(0, 2) == 0)
			iTween.PunchScale(gameObject, new Vector3(-0.35f, 0.35f, 0), 3);
		else iTween.PunchScale(gameObject, new Vector3(0.35f, -0.35f, 0), 3);
	}
	
	public virtual void OnFingerDown() => burst();
	
	public virtual void burst()
	{
		var g = GameObject.FindGameObjectWithTag("BubbleBurst");
		if (g != null)
		{
			g.transform.position = transform.position;
			var partS = g.GetComponent<ParticleSystem>();
			if (partS != null) partS.Emit(5);
			g.GetComponent<AudioSource>().Play();
		}
		// The bubble is untagged for a moment so the tag search leaves it out, then the tag is
		// restored.
		gameObject.tag = "Untagged";
		var bubbles = GameObject.FindGameObjectsWithTag("Bubble");
		var sqrDistance = default(float);
		var difference = default(Vector3);
		gameObject.tag = "Bubble";
		for (var i = 0; i < bubbles.Length; i++)
		{
			difference = bubbles[i].transform.position - transform.position;
			sqrDistance = difference.sqrMagnitude;
			if (sqrDistance < 10) // max sorta: 3.16
			{
				bubbles[i].SendMessage(
					"addForce",
					difference.normalized / sqrDistance * 2.5f);
				print("tapped: " + gameObject.name + ", affecting: " + bubbles[i].name);
			}
		}
		hide();
	}
	
	public virtual void OnFingerUp() { }
	
	public virtual void OnFingerDrag() { }
	
	public virtual void OnFingerOver() { }
	
	public virtual void OnFingerOverPassed() { }
}
