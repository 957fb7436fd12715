/*
 * Animates water strip meshes from fourteen shared reference heights: seven coroutines swing the
 * first half with a quad in-out tween and write each value negated into the matching second-half
 * slot, and one coroutine per mesh copies those heights into its vertices every frame. Each pair
 * of strips gets a texture y offset 0.125 higher, and each strip a random phase shift.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class WaterWave : MonoBehaviour{
	public float wavePeriod = 1f;
	public float waveHeight = 0.2f;
	public float[] refPoints;
	private int refPointsLength = 14;
	private int halfRefPointsLength = 7;
	
	public MeshFilter[] waterStripMeshFilters;
	private Mesh[] waterStripMeshes;
	
	
	private int totalTopVertices = 114;
	
	
	public virtual void Start ()
	{
		refPoints = new float[refPointsLength];
		
		int i = 0;
		while(i < halfRefPointsLength)
		{
			// Offsets are i/14 of a period and wave doubles them, so the seven points start at 0,
			// 1/7, ... 6/7 of the period.
			float yOffSet = ((float)i / refPoints.Length) * wavePeriod;
			StartCoroutine(wave(i, yOffSet));
			i+=1;
		}
		
		waterStripMeshes = new Mesh[waterStripMeshFilters.Length];
		i = 0;
		while(i<waterStripMeshFilters.Length)
		{
			waterStripMeshes[i] = waterStripMeshFilters[i].mesh;
			
			Renderer curRenderer = (Renderer)waterStripMeshFilters[i].gameObject.GetComponent(typeof(Renderer));
			
			float texOffset = (i / 2) * 0.125f;
			
			Vector2 textureOffset = curRenderer.material.mainTextureOffset;
			textureOffset.y = texOffset;
			curRenderer.material.mainTextureOffset = textureOffset;
			
			StartCoroutine(waveMesh(waterStripMeshes[i], i*Random.Range(4,10)));
			i+=1;
		}
		
			
	}
	
	public virtual IEnumerator wave ( int indexOfRefPoint, float shifByTime  )
	{
		float time = shifByTime * 2f;
		float startValue = -waveHeight;
		float changeInValue = waveHeight * 2f;
		float duration = wavePeriod * 1f;
		for(;;)
		{
			// Flipping both signs each pass alternates the tween: the first pass falls from
			// +waveHeight to -waveHeight, the next rises back.
			startValue = startValue * -1;
			changeInValue = changeInValue * -1;
			
			while(time<duration)
			{
				refPoints[indexOfRefPoint] = Tween.QuadInOut(time, startValue, changeInValue, duration);
				refPoints[indexOfRefPoint+halfRefPointsLength] = -refPoints[indexOfRefPoint];
				time += 0.017f;
				yield return null;
			}
			time = 0.017f;
		}
	}
	
	
	public virtual IEnumerator waveMesh ( Mesh mesh, int shiftBy  )
	{
		int pointer = 0; 
		Vector3[] vertices = mesh.vertices;
		int shiftedPointer = 0;
		for(;;)
		{
			int i = 0;
			while(i<refPointsLength)
			{
				pointer = (i+shiftBy)*2;
				int j = 0;
				while(j<4)
				{
					// Each reference point sets a vertex pair in four bands 28 vertices apart,
					// wrapping at 112; e.g. i 13, shiftBy 4, j 3 gives (34 + 84) % 112 = 6.
					shiftedPointer = (pointer+j*(refPointsLength*2))%112;
					vertices[shiftedPointer].y = refPoints[i];
					vertices[shiftedPointer+1].y = refPoints[i];
					j+=1;
				}
				i+=1;
			}
			mesh.vertices = vertices;
			yield return null;
		}
	}
}
