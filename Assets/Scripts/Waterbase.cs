/*
 * Crossfades a material between two textures by animating _Blend up and down, pushed to the
 * renderer each Update. After each rise to 1 the main texture offset steps by a quarter, wrapping
 * at 1, and after each fall the second texture gets the negated offset.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Waterbase : MonoBehaviour {
	
	public float blendIntervalLength = 1;
	public float offsetSpeed = 1.0f;
	
	float blend;
	Vector2 offset = Vector2.zero;
	
	Renderer rend;
	
	public virtual void Start() {
		rend = GetComponent<Renderer>();
		
		StartCoroutine(animateBlend());
	}
	
	public virtual void Update() {
		rend.material.SetFloat("_Blend", blend);
	}
	
	
	public virtual IEnumerator animateBlend() {
		float time = 0;
		while(time < blendIntervalLength) {
			while(time < blendIntervalLength) {
				blend = Tween.Linear(time, 0, 1, blendIntervalLength);
				time += Time.deltaTime;
				yield return null;
			}
			
			time = 0;
			offset.y += 0.25f;
			if(offset.y >= 1) {
				offset.y = 0;
			}
			
			rend.material.SetTextureOffset("_MainTex", offset);
			
			while(time < blendIntervalLength) {
				blend = Tween.Linear(time, 1, -1, blendIntervalLength);
				time += Time.deltaTime;
				yield return null;
			}
			time = 0;
			rend.material.SetTextureOffset("_Texture2", -offset);
		}
	}
} 
