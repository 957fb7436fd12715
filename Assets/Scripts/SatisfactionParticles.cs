/*
 * Spawns a pool of particle sprites once and replays it as a burst that flies from a point to a
 * progress bar. Start instantiates frequency copies of each particle type into four parallel
 * arrays indexed alike, then parks them behind the main camera. A burst starts two coroutines per
 * particle, one particle per frame: one flies it outward and then toward the bar, and the other
 * picks a texture tile and fades it in. Each particle that arrives is parked again and sends hit
 * to the progress bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SatisfactionParticles : MonoBehaviour {
	public float spawnSphereSize = 1f;
	public MyParticle[] particleTypes;
	private Transform[] particlePoolTransforms;
	private Renderer[] particlePoolRenderers;
	private Vector3[] initScales;
	private float[] textureTileScales;
	public Transform targetProgressBar;
	private Vector3 targetScreenPosition;
	public Transform catHeadTransform;
	
	public void  Start (){
		var particlePoolTransformList = new List<Transform>();
		var particlePoolRendererList = new List<Renderer>();
		var initScalesList = new List<Vector3>();
		var textureTileScalesList = new List<float>();
		var particlePoolSize = 0;
		// Example: types with frequency 3 and 5 give eight particles, with indices 0–2 from the
		// first type.
		for(var i = 0; i < particleTypes.Length; i++) {
			for(var j = 0; j < particleTypes[i].frequency; j++)
			{
				GameObject spawnedParticle = Instantiate(particleTypes[i].particlePrefab);
				// Each copy gets a random 80–120% of its type's scale, kept in initScales for
				// later bursts.
				spawnedParticle.transform.localScale = particleTypes[i].scale * Vector3.one * Random.Range(0.8f, 1.2f);
				particlePoolTransformList.Add(spawnedParticle.transform);
				particlePoolRendererList.Add(spawnedParticle.GetComponent<Renderer>());
				initScalesList.Add(spawnedParticle.transform.localScale);
				textureTileScalesList.Add(particleTypes[i].textureTileScale);
				spawnedParticle.hideFlags = HideFlags.HideInHierarchy;
				particlePoolSize++;
			}
		}
		this.particlePoolTransforms = particlePoolTransformList.ToArray();
		this.particlePoolRenderers = particlePoolRendererList.ToArray();
		this.initScales = initScalesList.ToArray();
		this.textureTileScales = textureTileScalesList.ToArray();
		var uiCamera = GameObject.FindGameObjectWithTag("UICamera");
		// The bar is located through the UI camera; z 20 is the depth used later when converting
		// back with the main camera.
		targetScreenPosition = uiCamera.GetComponent<Camera>().WorldToScreenPoint(targetProgressBar.transform.position);
		targetScreenPosition.z = 20;
		
		this.hide();
	}
	
	public void  hide (){
		// Parks every particle 10 units further down z than the main camera.
		var hidePosition = Camera.main.transform.position - new Vector3(0,0,10);
		foreach (Transform particlePoolTransform in this.particlePoolTransforms){
			particlePoolTransform.position = hidePosition;
		}
	}
	
	public IEnumerator  burst (){
		var uiCamera = GameObject.FindGameObjectWithTag("UICamera");
		// Recomputed for each burst so a moved bar or UI camera is followed.
		targetScreenPosition = uiCamera.GetComponent<Camera>().WorldToScreenPoint(targetProgressBar.transform.position);
		targetScreenPosition.z = 20;
		
		for(var i = 0; i < this.particlePoolTransforms.Length; i++)
		{			
			this.particlePoolTransforms[i].position = catHeadTransform.position;
			StartCoroutine(animateParticlePosition(catHeadTransform.position, this.particlePoolTransforms[i], initScales[i]));
			StartCoroutine(animateParticleRenderer(this.particlePoolRenderers[i], this.textureTileScales[i], i));
			// Launches one particle per frame rather than all at once.
			yield return null;
		}
	}
	
	public IEnumerator  burstAtPosition ( Vector3 burstPosition) {
		var uiCamera = GameObject.FindGameObjectWithTag("UICamera");
		targetScreenPosition = uiCamera.GetComponent<Camera>().WorldToScreenPoint(targetProgressBar.transform.position);
		targetScreenPosition.z = 20;
		
		for(var i = 0; i < this.particlePoolTransforms.Length; i++)
		{			
			this.particlePoolTransforms[i].position = burstPosition;
			StartCoroutine(animateParticlePosition(burstPosition, this.particlePoolTransforms[i], initScales[i]));
			StartCoroutine(animateParticleRenderer(this.particlePoolRenderers[i], this.textureTileScales[i], i));
			yield return null;
		}
	}
	
	public IEnumerator  animateParticleRenderer (Renderer targetRenderer, float texScale, int i){
		var time = Time.deltaTime;
		
		// A tile scale below 1 selects a horizontal strip of the texture by pool index: with 0.25,
		// index 2 gets offset 0.5.
		if(texScale < 1){
			Vector2 textureScale = targetRenderer.material.mainTextureScale;
			textureScale.x = texScale;
			targetRenderer.material.mainTextureScale = textureScale;
			Vector2 textureOffset = targetRenderer.material.mainTextureOffset;
			textureOffset.x = texScale * i;
			targetRenderer.material.mainTextureOffset = textureOffset;
		}
		
		while(time < 0.5f){
			Color fadeColor = targetRenderer.material.color;
			// Alpha eases from 0.5 to 1 over half a second, then is set to exactly 1.
			fadeColor.a = Tween.CubicIn(time, 0.5f, 0.5f, 0.5f);
			targetRenderer.material.color = fadeColor;
			time += Time.deltaTime;
			yield return null;
		}
		Color finalColor = targetRenderer.material.color;
		finalColor.a = 1;
		targetRenderer.material.color = finalColor;
	}
	
	public IEnumerator  animateParticlePosition (Vector3 initParticlePosition, Transform targetParticleTransform, Vector3 initScale){
		var dir = Random.onUnitSphere;
		var time = Time.deltaTime;
		var duration = Random.Range(0.6f, 1f);
		// The outward flight starts 0.25 units from the origin along a random direction and
		// travels a further 0.7–0.9 over 0.6–1 s.
		var startValue = initParticlePosition + dir * 0.25f;
		Vector3 changeInValue = dir * Random.Range(0.7f, 0.9f);
		// A random sign times 25–100 degrees per second of spin.
		var rotation = (Random.Range(0,2) * 2f - 1)*Random.Range(25f, 100f);
		
		while(time < duration)
		{	
			targetParticleTransform.position = Tween.QuartOut(time, startValue, changeInValue, duration);
			// Scale grows from zero four times faster, reaching full size a quarter of the way
			// through.
			targetParticleTransform.localScale = Tween.QuartOut(Mathf.Clamp(time*4, 0, duration), Vector3.zero, initScale, duration);
			Vector3 angles = targetParticleTransform.eulerAngles;
			angles.z += rotation * Time.deltaTime;
			targetParticleTransform.eulerAngles = angles;
			time += Time.deltaTime;
			yield return null; 
		}
		targetParticleTransform.position = startValue + changeInValue;
		targetParticleTransform.localScale = initScale;
		
		time = Time.deltaTime;
		duration = 1;
		startValue = targetParticleTransform.position;
		
		
		while(time < duration)
		{	
			// The target is re-projected every frame so it follows the moving main camera.
			changeInValue = Camera.main.ScreenToWorldPoint(targetScreenPosition) - startValue;
			targetParticleTransform.position = Tween.QuartIn(time, startValue, changeInValue, duration);
			Vector3 angles = targetParticleTransform.eulerAngles;
			angles.z += rotation * Time.deltaTime;
			targetParticleTransform.eulerAngles = angles;
			time += Time.deltaTime;
			yield return null; 
		}
		
		targetParticleTransform.position = Camera.main.transform.position - new Vector3(0,0,10);
		// One hit is sent per particle, so a burst hits the bar once for each pooled particle.
		targetProgressBar.SendMessage("hit");
	}
}
