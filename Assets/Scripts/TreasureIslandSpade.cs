/*
 * Turns vertical finger drags into spade strikes that deepen a hole one mesh at a time, and then
 * pops a chest out of the ground. Raising the spade above drawHeight and bringing it back below
 * strikeHeight counts as a strike, and releasing the finger drops the spade and digs too. Each dig
 * lowers all three height thresholds, so the spade follows the hole down. When the last stage is
 * passed, the spade deactivates, and the chest and spade animations run side by side. The chest's
 * lid collider is enabled only after the spade is parked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class TreasureIslandSpade : MonoBehaviour {
	
	public MeshFilter holeMeshFilter;
	public Renderer holeRenderer;
	public Mesh[] holeMeshes;
	public Material holeMaterial;
	
    private float dragOffset;
	private bool passedDrawHeight;
	private bool passedStrikeHeight;
	private bool digged;
	public GameObject shadow;
	
	private float minYPos = 2.0f;
	private float drawHeight = 3.3f;
	private float strikeHeight = 3.0f;
	
	private bool spadeIsActive = true;
	
	public Transform treasureChestTransform;
	private Renderer chestShadowRenderer;
	
	public ParticleSystem whiteParticleSystem;
	public ParticleSystem brownParticleSystem;
	
	
	public AudioClip[] digSounds;
	private int[] digSoundsOrder;
	public AudioClip chestThudSound;
	public AudioClip chestPopSound;
	
	private int OnFingerUpID;
	
	public virtual void Start()  {
		// Emission is zero, so particles appear only through the Emit bursts in diggHole.
		whiteParticleSystem.emissionRate = 0;
		brownParticleSystem.emissionRate = 0;
		chestShadowRenderer = ObjectFinding.FindInChildren(treasureChestTransform.gameObject, "Shadow").GetComponent<Renderer>();
		chestShadowRenderer.enabled = false;
		
		// Its entries index digSounds, one per dig call.
		digSoundsOrder = RandomExtras.PickNumbers(0, digSounds.Length, digSounds.Length);
	}
	
	public virtual void OnFingerDown(ArgumentTouch argumentTouch)  {
		
		if (!spadeIsActive)
			return;
		
		setPositionY(2.8f);
		// The offset between the spade and the finger's world y keeps the spade from jumping to
		// the finger. The touch is projected at a depth of minus the camera's z.
		dragOffset = transform.position.y - Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, -Camera.main.transform.position.z)).y;
		digged = false;
		
	}
	
	public virtual void OnFingerDrag(ArgumentTouch argumentTouch)  {
		
		if (!spadeIsActive)
			return;
		
		Vector3 position = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, -Camera.main.transform.position.z));
		setPositionY(dragOffset + position.y);
		
		if (transform.position.y > drawHeight)
			passedDrawHeight = true;
		
		// A strike snaps the spade to the floor and clears both flags, so another lift above
		// drawHeight is needed. The offset is rebased and clamped so the spade stays near the
		// finger.
		if (transform.position.y < strikeHeight && passedDrawHeight) {
			
			setPositionY(minYPos);
			passedDrawHeight = false;
			passedStrikeHeight = false;
			dragOffset =transform.position.y - position.y;
			dragOffset = Mathf.Clamp(dragOffset, -0.7f, 1.3f);
			digged = true;
			diggHole();
			
		}
			
		// The first time the spade rises past strikeHeight after a strike, the offset is forced to
		// its 1.3 upper bound.
		if (transform.position.y > strikeHeight && !passedStrikeHeight) {
			dragOffset = 1.3f;
			passedStrikeHeight = true;
		}
		
		// This is the floor: the spade cannot go below minYPos, and the offset is rebased so
		// pulling down further has no effect.
		if (transform.position.y < minYPos) {
			setPositionY(minYPos);
			dragOffset = transform.position.y - position.y;
			dragOffset = Mathf.Clamp(dragOffset, -0.7f, 1.3f);
		}
		
	}
	
	//	FUNCTIONALITY
	
	public virtual IEnumerator OnFingerUp()  {
		
		// The counter is bumped before the active check, so any earlier drop still running stops
		// even when the spade is inactive.
		OnFingerUpID += 1;
        int internalID = OnFingerUpID;
		
		if (!spadeIsActive)
			yield break;
		
		float time = 0;
		float duration = 0.1f;
		
		float startPos = transform.position.y;
		float changeInPos = minYPos - startPos;
		
		while (time < duration && internalID == OnFingerUpID) {
			
			setPositionY(Tween.QuadIn(time, startPos, changeInPos, duration));
			time += Time.deltaTime;
			yield return null;
			
		}
		
		if (internalID == OnFingerUpID) {
			setPositionY(minYPos);
			diggHole();
		}
		
	}
	
	private int diggProgress = -1;
	private int moreDigging;
	public virtual void diggHole()  {
		
		if (shadow != null)
			Destroy(shadow);
		
		moreDigging += 1;
		
		// Only odd calls advance a stage, because a strike and its release each call this. Calls 1
		// and 2 both use stage 0, and stage N (holeMeshes.Length) arrives on call 2N+1. Each
		// advance lowers minYPos, drawHeight and strikeHeight by 0.2.
		if (moreDigging % 2 == 1) {
			diggProgress += 1;
			minYPos -= 0.2f;
			drawHeight -= 0.2f;
			strikeHeight -= 0.2f;
		}
		
		if (diggProgress == 0)
			whiteParticleSystem.Emit(10);
		
		if (diggProgress > 0 && diggProgress < holeMeshes.Length) {
			whiteParticleSystem.Emit(5);
			brownParticleSystem.Emit(10);
		}
		
		if (diggProgress == holeMeshes.Length)
			brownParticleSystem.Emit(15);
		
		
		// The guard keeps the mesh index inside holeMeshes; at the final stage the hole is widened
		// by 10% in x and z instead.
		if (diggProgress < holeMeshes.Length) {
			holeRenderer.material = holeMaterial;
			holeMeshFilter.mesh = holeMeshes[diggProgress];
		}
		
		if (diggProgress == holeMeshes.Length) {
			
			Vector3 holeScale = holeRenderer.gameObject.transform.localScale;
			holeScale.x = holeScale.x * 1.1f;
			holeRenderer.gameObject.transform.localScale = holeScale;
			holeScale = holeRenderer.gameObject.transform.localScale;
			holeScale.z = holeScale.z * 1.1f;
			holeRenderer.gameObject.transform.localScale = holeScale;
			
			spadeIsActive = false;
		}
		
		// The chest pop and spade parking start in the same frame and run together.
		if (diggProgress >= holeMeshes.Length) {
			
			StartCoroutine(popOutChest());
			StartCoroutine(parkSpade());
		}
			
		
		//	SOUND
		GetComponent<AudioSource>().PlayOneShot(digSounds[digSoundsOrder[Mathf.Clamp(moreDigging-1, 0, digSoundsOrder.Length - 1)]], 0.5f);
		
	}
	
	public virtual IEnumerator popOutChest()  {
		
		float time = 0;
		float duration = 0.4f;
		
		Vector3 startPos = new Vector3(70.416f, -1.203f, -1.753f);
		Vector3 startScale = new Vector3(2.59f, 4, 2.59f);
		
		// Halving the change makes phase one rise only halfway: y goes from -1.203 to -1.203 + (4
		// + 1.203) * 0.5 = 1.3985. y eases out while the scale eases in to 4.84.
		Vector3 changeInPos = (new Vector3(70.352f, 4, -2.214f) - startPos) * 0.5f;
		Vector3 changeInScale = (Vector3.one*4.84f) - startScale;
		
		while (time < duration) {
			
			treasureChestTransform.position = Tween.Linear(time, startPos, changeInPos, duration);
			Vector3 chestPos = treasureChestTransform.position;
			chestPos.y = Tween.QuadOut(time, startPos.y, changeInPos.y, duration);
			treasureChestTransform.position = chestPos;
			treasureChestTransform.localScale = Tween.QuadIn(time, startScale, changeInScale, duration);
			
			time += Time.deltaTime;
			yield return null;
			
		}
		
		GetComponent<AudioSource>().PlayOneShot(chestPopSound);
		
		treasureChestTransform.position = Tween.Linear(1, startPos, changeInPos, 1);
		treasureChestTransform.localScale = Tween.Linear(1, startScale, changeInScale, 1);
		
		
		time = 0;
		duration = 0.5f;
		
		startPos = treasureChestTransform.position;
		startScale = treasureChestTransform.localScale;
		
		// Phase two falls to ground level with y easing in. The scale change is already zero here,
		// so the size holds.
		changeInPos = new Vector3(70.352f, 0, -2.214f) - startPos;
		changeInScale = (Vector3.one*4.84f) - startScale;
		
		while (time < duration) {
			
			treasureChestTransform.position = Tween.Linear(time, startPos, changeInPos, duration);
			Vector3 chestPos = treasureChestTransform.position;
			chestPos.y = Tween.QuadIn(time, startPos.y, changeInPos.y, duration);
			treasureChestTransform.position = chestPos;
			treasureChestTransform.localScale = Tween.QuadInOut(time, startScale, changeInScale, duration);
			
			time += Time.deltaTime;
			yield return null;
			
		}
		
		treasureChestTransform.position = Tween.Linear(1, startPos, changeInPos, 1);
		
		GetComponent<AudioSource>().PlayOneShot(chestThudSound);
		chestShadowRenderer.enabled = true;
		
		treasureChestTransform.localScale = (Vector3.one*4.84f);
		
		// The thud, the chest shadow and the activate message come only after the chest has
		// landed.
		treasureChestTransform.SendMessage("activate");
		
	}
	
	public virtual IEnumerator parkSpade()  {
		
		float time = Time.deltaTime;
		float duration = 0.5f;
		
		Vector3 startPos = transform.position;
		Vector3 changeInPos = new Vector3(70, 4, -0.33f) - startPos;
		
		changeInPos *= 0.5f;
		
		Vector3 startAngles = transform.eulerAngles;
		Vector3 changeInAngles;
		
		// DeltaAngle picks the shorter turn, so x going from 350 to 270 changes by -80 rather than
		// 280.
		changeInAngles.x = Mathf.DeltaAngle(startAngles.x, 270);
		changeInAngles.y = Mathf.DeltaAngle(startAngles.y, 90);
		changeInAngles.z = Mathf.DeltaAngle(startAngles.z, 0);
		
		while (time < duration) {
			
			transform.position = Tween.CubicOut(time, startPos, changeInPos, duration);
			transform.eulerAngles = Tween.CubicOut(time, startAngles, changeInAngles, duration);
			
			time += Time.deltaTime;
			yield return null;
		}
		
		transform.position = Tween.Linear(1, startPos, changeInPos, 1);
		transform.eulerAngles = Tween.Linear(1, startAngles, changeInAngles, 1);

		startPos = transform.position;
		
		// After travelling halfway toward the parking spot, the spade drops straight to y = 0.1
		// and only then enables the lid's collider.
		changeInPos = new Vector3(70, 0.1f, -0.33f) - startPos;
		
		time = 0;
		
		while (time < duration) {
			
			transform.position = Tween.QuadIn(time, startPos, changeInPos, duration);
			
			time += Time.deltaTime;
			yield return null;
		}
		
		transform.position = new Vector3(70, 0.1f, -0.33f);
		ObjectFinding.FindInChildren(treasureChestTransform.gameObject, "Lid").GetComponent<Collider>().enabled = true;
	}
	
	private void setPositionY(float y)  {
		Vector3 position = transform.position;
		position.y = y;
		transform.position = position;
	}
	
}
