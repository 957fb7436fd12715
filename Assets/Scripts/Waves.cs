using UnityEngine;
using System.Collections;

[System.Serializable]
public class Waves : MonoBehaviour {
	
	public float waveDuration = 2f;
	public float yieldTime = 0;
	
	Renderer rend;
	
	public virtual void Start() {
		rend = GetComponent<Renderer>();
		rend.sortingLayerName = "CaterpillarWater";
		
		// Sorting order follows height: y 0.0123 gives 12, and higher waves draw on top.
		rend.sortingOrder = (int)(transform.position.y*1000);
		// A method to alternate between left to right and right to left 
		// using the mainTextureScale x or y value, cant do it in inspector due to 
		// mixing up z height of wave and y height in scene
		if(yieldTime/2.0f%2.0f == 0) {
			Vector2 scale = rend.material.mainTextureScale;
			scale.y = -1;
			rend.material.mainTextureScale = scale;
		}
		
		StartCoroutine(animateWave());
	}
	
	public virtual IEnumerator animateWave() {
		
		float time = 0;
		float alpha = 0;
		
		rend.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, alpha));
		yield return new WaitForSeconds(yieldTime);
		
		while(true) {
			
			time = 0;
			while(time < waveDuration) {
				float x = Tween.QuadOut(time, -3, 4, waveDuration);
				rend.material.mainTextureOffset = new Vector2(x, rend.material.mainTextureOffset.y);
				alpha = Tween.QuadInOut(time, -0.15f, 0.5f, waveDuration*0.33f);
				rend.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, alpha));
				time += Time.deltaTime;
				yield return null;
			}
		}
	}
}
