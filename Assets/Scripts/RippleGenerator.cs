/*
 * Spawns a pool of ripple objects and a trailing wake mesh for an object moving on water. Start
 * launches the periodic-ripple and wake coroutines by flag, or builds the pool alone for finger
 * ripples. Both ripple paths share the pool and pointer and trigger a ripple with
 * SendMessage("animateCircleRipple", position). The wake coroutine owns a strip mesh of vertex
 * pairs, shifts in a new pair whenever the object has moved one segment length, and each frame
 * spreads the newest pairs outward by how far the object outruns a lagging point.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class RippleGenerator : MonoBehaviour {
	// Genearte ripples of water
	public bool isGeneratingRipples = true;
	public int numberOfRipples = 3;
	public GameObject ripplePrefab;
	public GameObject[] ripples;
	public float ripplesPeriod = 1.5f;
	public float rippleScale = 1.0f;

	// Generate Wakes behind characters as they move about in the water
	public bool isGeneratingeWakes = true;
	public Material wakeMaterial;
	public float startWidth = 1.0f;
	
	/// <summary>
	/// Index of the last pool ripple used, shared by periodic and finger ripples so they take turns
	/// in one round-robin.
	/// </summary>
	int pointer;
	
	// Finger Print Ripples
	public bool isGeneratingFingerRipples = false;
	
	public int wakeLength = 6;
	public int wakeQuality = 6;
	public float waveSpeed = 2.0f;
	
	float normalizedTailLength;
	
	
	// Use this for initialization
	public virtual void Start () {
	
		if(isGeneratingRipples == true) {		
			StartCoroutine(generateRipplesPeriodically());
		}
		
		if(isGeneratingeWakes == true) {
			StartCoroutine(generateWakes());
		}
		
		// The periodic coroutine builds the pool itself, so it is only built here when finger
		// ripples run without it; doFingerRipple needs one of the two.
		if(isGeneratingFingerRipples == true && isGeneratingRipples == false) {
			ripples = new GameObject[numberOfRipples];
			for(int i = 0; i < ripples.Length; i++) {
				ripples[i] = Instantiate(ripplePrefab);
				ripples[i].transform.localScale = Vector3.one * rippleScale;
			}
		}
	}
	
	public virtual IEnumerator generateRipplesPeriodically() {
		ripples = new GameObject[numberOfRipples];
		
		for(int i = 0; i < ripples.Length; i++) {
			ripples[i] = Instantiate(ripplePrefab);
			ripples[i].transform.localScale = Vector3.one * rippleScale;
		}
		
		yield return new WaitForSeconds(ripplesPeriod);
		
		// play ripple when ever character is moving
		Vector3 pos = transform.position;
		float time = 0;
		while(true) {
			// Moved at least 0.1 units (squared 0.01) since the last check.
			if((transform.position - pos).sqrMagnitude >= 0.01f) { // doesnt account for movement along y
					// This is relative to the top frog, but needs to be relative to the character type
					if(Mathf.Abs(transform.position.y) < 1.0f) {
						pointer++;
						if(pointer >= ripples.Length)
							pointer = 0;
						ripples[pointer].SendMessage("animateCircleRipple", transform.position);
						time = ripplesPeriod;
					} else {
						// Moving but outside the surface band: re-check after 0.2 s. If not moved
						// at all, time keeps its last value, 0 at first.
						time = 0.2f;	
					}
			}
			pos = transform.position;
			yield return new WaitForSeconds(time);
		}
		
	}
	
	public virtual IEnumerator generateWakes() {
		GameObject wakeGameObject = new GameObject();
		wakeGameObject.name = "WaterWake";
		wakeGameObject.AddComponent(typeof(MeshFilter));
		wakeGameObject.AddComponent(typeof(MeshRenderer));
		
		Renderer rend = wakeGameObject.GetComponent<Renderer>();
		rend.material = wakeMaterial;
		
		Mesh mesh = ((MeshFilter)wakeGameObject.GetComponent(typeof(MeshFilter))).mesh;
		
		// Example: wakeLength 6 and wakeQuality 6 give one unit of travel per segment.
		float distUptoWakeQuality = (float)wakeLength / wakeQuality; //the distance frog should travel for one wake peice to be formed
		
		Vector3 lastframeFrogPos = transform.position;
		// Vertices come in pairs, one per side of the path, oldest at index 0; wakeQuality 6 gives
		// 12 vertices and (12-2)*3 = 30 triangle indices for 5 quads.
		Vector3[] vertices = new Vector3[wakeQuality+wakeQuality];
		Vector2[] uv = new Vector2[wakeQuality+wakeQuality];
		int[] triangles = new int[(wakeQuality+wakeQuality-2)*3];
		generateTriangles(triangles);
		generateUVs(uv);
		
		
		// Per-vertex outward direction, used below to spread the wake sideways.
		Vector3[] normals = new Vector3[wakeQuality+wakeQuality];
		
		int i = 0;
		
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		
		float wakeSeparation = 0;
		
		Vector3 lastFrogPos = transform.position;
		float smoothingSpeed = 2.0f;
		Vector3 velocity = Vector3.zero;
		
		float distance = 0;
		
		while(true) {
			if(transform.position != lastframeFrogPos) {
				wakeSeparation = (transform.position - lastframeFrogPos).magnitude;
				// Distance since the last segment, in segment lengths; it keeps its value while
				// the object stands still.
				wakeSeparation = wakeSeparation/distUptoWakeQuality;
			}
			
			if(wakeSeparation > 1.0f) { // If wake vertices are far enough apart draw a new wake segment
				// Shift every pair back one slot, dropping the oldest; the last pair keeps a copy
				// that is overwritten below.
				i = 2;
				while(i < vertices.Length) {
					vertices[i-2] = vertices[i];
					uv[i-2] = uv[i];
					normals[i-2] = normals[i];
					i++;
				}
				
				float uvStep = 1.0f/(wakeQuality-1);
				// The new pair's u goes one step past the previous newest pair.
				uv[uv.Length-2].x += uvStep;
				uv[uv.Length-1].x += uvStep;
				
				// Once the oldest pair's u reaches 1, UVs are reset to their initial spread.
				if(Mathf.Abs(uv[0].x - 1) < 0.001f) {
					generateUVs(uv);
				}
				
				// There is a strange case where the new wake segment may shift the other segments over too far. It wont get culled or anything however.
				
				Vector3 dir = transform.position - lastframeFrogPos;
				// Horizontal perpendicular to the movement, giving the two sides of the wake.
				Vector3 dirN = Vector3.Cross(dir, Vector3.up).normalized;
				normals[normals.Length-2] = dirN;
				normals[normals.Length-1] = -dirN;
				
				vertices[vertices.Length-2] = transform.position + (dirN * startWidth);
				vertices[vertices.Length-1] = transform.position + (-dirN * startWidth);
				
				lastframeFrogPos = transform.position;
				
				mesh.uv = uv;
				mesh.RecalculateBounds();
				
				wakeSeparation = 0;
			}
			
			// A point lagging behind the object; its distance, clamped to 0..wakeQuality, sets how
			// much of the tail spreads and the mask offset.
			lastFrogPos = Vector3.SmoothDamp(lastFrogPos, transform.position, ref velocity, smoothingSpeed);
			distance = (transform.position - lastFrogPos).magnitude;
			distance = Mathf.Clamp(distance, 0, wakeQuality*1.0f);
			
			normalizedTailLength = distance/wakeQuality;
			
			rend.material.SetTextureOffset("_Mask", new Vector2(-uv[0].x-wakeSeparation/wakeQuality-1+normalizedTailLength , 0));
			
			i = 0;
			while(i < vertices.Length) {
				// Pairs with index at least wakeQuality - distance spread one unit per second
				// along their normals; with wakeQuality 6 and distance 2, pairs 4 and 5, the
				// newest, move.
				if(i/2 >= wakeQuality - distance)
					vertices[i] += normals[i] * Time.deltaTime;
				
				i++;
			}
			mesh.vertices = vertices;
			
			yield return null;
		}

	}
	
	/// <summary>
	/// Plays the next pool ripple at pos; the pool must already exist.
	/// </summary>
	public virtual void doFingerRipple(Vector3 pos) {
		pointer++;
		if(pointer >= ripples.Length)
			pointer = 0;
		ripples[pointer].SendMessage("animateCircleRipple", pos);
	}
	
	public virtual void generateUVs(Vector2[] uv) {
		// Pair k gets u = k/(wakeQuality-1), with v 1 at even and 0 at odd indices; wakeQuality 6
		// gives 0, 0.2, ..., 1.
		float init = 0.5f/(wakeQuality - 1);
		for(int i = 0; i < uv.Length; i++) {
			if(i%2 == 0) {
				uv[i].x = i*init;
				uv[i].y = 1;
			} else {
				uv[i].x = (i-1)*init;
				uv[i].y = 0;
			}
		}
	}
	
	public virtual void generateTriangles(int[] triangles) {
		// Each quad between pair i and pair i+1 is two triangles sharing the edge from vertex 2i+1
		// to 2i+2.
		for(int i = 0; i < wakeQuality-1; i++) { // pattern repeated between quad in story
			triangles[(i*6)+0] = (i*2)+0;
			triangles[(i*6)+1] = (i*2)+2;
			triangles[(i*6)+2] = (i*2)+1;
			
			triangles[(i*6)+3] = (i*2)+1;
			triangles[(i*6)+4] = (i*2)+2;
			triangles[(i*6)+5] = (i*2)+3;
		}
	}
}
