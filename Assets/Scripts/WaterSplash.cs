/*
 * Moves a splash to a spot on the water, plays its animation, particle burst and sound, and sets
 * tint alpha from animation progress. Each call takes a new ID, so a newer splash ends an older
 * loop and stops it moving the object away.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class WaterSplash : MonoBehaviour {
	
	public Renderer splashRenderer;
	public ParticleSystem splashParticles;
	
	int splashID = 0;
	
	public AudioClip splashSound;
	
	public virtual void Start() {
		// With zero emission rate, particles come only from the burst in splash.
		splashParticles.emissionRate = 0;
	}
	
	public virtual IEnumerator splash(Vector3 splashPos) {
		splashID++;
		int internalID = splashID;
		transform.position = new Vector3(splashPos.x, transform.position.y, splashPos.z);
		Animation anim = GetComponent<Animation>();
		anim["Splash"].time = 0;
		anim.Play();
		float time = 0;
		// Progress is measured against 95% of the clip length, so the loop ends slightly early.
		float duration = anim["Splash"].length*0.95f;
		float alpha = 0;
		splashParticles.Emit(20);
		GetComponent<AudioSource>().PlayOneShot(splashSound);
		while(time < 1 && (splashID == internalID)) {
			alpha = Tween.Linear(time, 1.2f, -1.2f, 1);
			splashRenderer.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, alpha));
			time = anim["Splash"].time/duration;
			yield return null;
		}
		if(splashID == internalID) {
			transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z-30);
		}
	}
}
