/*
 * Turns touches on this object's collider into paint on a texture that is created at runtime and
 * assigned to the renderer's material. Taps and drags raycast onto the collider, then start
 * coroutines that grow a splat or fingerprint stamp over many frames, rewriting one rectangle of
 * the canvas each frame. A parallel Alpha8 wetmap records where paint is still wet, so a later tap
 * can choose between stamping a fingerprint and smudging. Stamp coroutines only raise a shared
 * counter, and LateUpdate uploads the canvas once per frame when that counter is above zero;
 * static flags carry progress to the hint sequence, and clear wipes both textures while halting
 * running stamps.
 */
using UnityEngine;
using System.Collections;
 
[System.Serializable]
public class PaintingCanvas : MonoBehaviour {
	public int textureWidth = 1024;
	public int textureHeight = 512;
	/// <summary>
	/// Stamp shapes whose alpha decides, pixel by pixel, when each stamp pixel receives paint; they
	/// must be readable for GetPixels to work.
	/// </summary>
	public Texture2D[] fingerPrintTextures;
	public Texture2D[] splatTextures;
	public Color splattingColor = Color.red;
	/// <summary>
	/// Fingerprint strength, from 0 to 1. pickColor and smudging reset it to 1, and each
	/// fingerprint lowers it.
	/// </summary>
	public float fingerPrintIntensity = 1f;
	public Texture2D wetmapTexture;
	public AudioClip splatAudioClip, savePictureAudioClip;
	/// <summary>
	/// Counts stamp steps that changed canvas pixels this frame. It is static, so every instance
	/// shares it; Update zeroes it and LateUpdate calls Apply once if it is above zero, which
	/// batches many coroutine writes into a single upload.
	/// </summary>
	public static int textureApplyCalls = 0;
	public Transform easelPicture;
	public GameObject fingerSmudgingBrush;

	private Texture2D canvasTexture;	
	/// <summary>
	/// True when the brush carries fresh paint, so a tap makes a full splat. Each animated splat
	/// coroutine sets it false, so later taps make fingerprints or smudges until pickColor sets it
	/// true again.
	/// </summary>
	private bool loaded = true;
	private CaterpillarAI caterpillarScript;
    /// <summary>
    /// Progress flags read by doPaintHints. newSplatMade is also stored in PlayerPrefs under
    /// NewSplatMade and restored in Start; pictureSaved is set by clear.
    /// </summary>
    public static bool newSplatMade = false, colorPicked = false, pictureSaved = false;
    public static int splatCount = 0;
    /// <summary>
    /// Raised on each tap and on each drag that hits the canvas; OnFingerUp compares a snapshot of
    /// it to tell whether anything happened during its wait.
    /// </summary>
    private int activityCounter = 0;
	/// <summary>
	/// Empty scene object moved to the hit point, so the caterpillar has a Transform to look at.
	/// </summary>
	private Transform dummyObjectOfInterest;
	private Renderer rend;
	private Collider coll;
	/// <summary>
	/// While true, every stamp loop stops at its next check, so no coroutine writes into the canvas
	/// while clear wipes it.
	/// </summary>
	public static bool clearInProcess = false;
	/// <summary>
	/// Updated by calculateFPS. It starts at 0, so touches before the first measurement take the
	/// optimized splat path.
	/// </summary>
	private int framesPerSecond;

    /// <summary>
    /// The renderer must be cached before generateWhiteTexture runs, because that method assigns
    /// the new texture to the renderer's material.
    /// </summary>
    public virtual void Awake () {
		rend = GetComponent<Renderer>();
		coll = GetComponent<Collider>();
		
		generateWhiteTexture ();
        splatCount = 0;
    
    }
	
	public virtual void Start ()
	{
		StartCoroutine(calculateFPS());
		clearInProcess = false;
		// Needs an object tagged Caterpillar that carries CaterpillarAI; its coroutines are
		// started from the touch handlers.
		caterpillarScript = (CaterpillarAI)GameObject.FindGameObjectWithTag("Caterpillar").GetComponent(typeof(CaterpillarAI));
		GameObject paintDummy = new GameObject();
		paintDummy.name = "PaintObjectOfInterest";
		dummyObjectOfInterest = paintDummy.transform;
		
		// While the PaintSectionPurchased key is 0 or absent, a starting splat is drawn
		// immediately.
		if (PlayerPrefs.GetInt("PaintSectionPurchased",0) == 0)
			makeInitSplat();
		
		if (PlayerPrefs.GetInt("NewSplatMade",0) == 1)
			newSplatMade = true;
	}
	
	public virtual void Update()
	{
	// Coroutines resumed by yield return null run after Update and before LateUpdate, so resetting
	// here lets this frame's stamp steps be counted before the upload.
	textureApplyCalls = 0;
	}

	public virtual void LateUpdate()
	{

		// One upload per frame, however many stamps are running; false skips recalculating
		// mipmaps.
		if (textureApplyCalls > 0) canvasTexture.Apply (false);
		
	}
        
	
	/// <summary>
	/// Reloads the brush: the next tap makes a full splat in this color, and fingerprint strength
	/// starts again from full.
	/// </summary>
	public virtual void pickColor(Color color)
	{
		splattingColor = color;
		loaded = true;
		fingerPrintIntensity = 1f;
		colorPicked = true;
	}
	
	public virtual void generateWhiteTexture ()
	{
		// RGB24 with no mipmaps. Clamp stops stamps near one edge from bleeding across to the
		// opposite edge when the texture is sampled.
		Texture2D texture = new Texture2D (textureWidth, textureHeight, TextureFormat.RGB24, false);
		texture.wrapMode = TextureWrapMode.Clamp;
		
		rend.material.mainTexture = texture;
		canvasTexture = texture;
		
		Color[] initCols = texture.GetPixels(0);
		for (int index = 0 ; index < initCols.Length ; index++)
		{
			initCols[index] = Color.white;
			initCols[index].a = 0;
		}
		
		texture.SetPixels(initCols,0);		
		texture.Apply(false);
		
		// Alpha8 wetmap of the same size as the canvas; only its alpha matters, and 0 means dry.
		// This class reads it only on the CPU through GetPixel and GetPixels, and never calls
		// Apply on it.
		wetmapTexture = new Texture2D(textureWidth,textureHeight,TextureFormat.Alpha8,false);
		Color[] wetmapCols = wetmapTexture.GetPixels(0);
		for (int index = 0 ; index < wetmapCols.Length ; index++)
		{
			wetmapCols[index].a = 0;
		}
		
		wetmapTexture.SetPixels(wetmapCols,0);
	}
        
    /// <summary>
    /// Drag counterpart of the loaded branch of OnFingerDown. It paints only when the ray hits this
    /// collider within 100 units, and it always makes a splat, whatever loaded holds.
    /// </summary>
    public virtual void paintBlobDragged(Vector2 screenPos)
    {
			RaycastHit hit = new RaycastHit();
			Ray _ray = Camera.main.ScreenPointToRay(screenPos);
			if (coll.Raycast(_ray, out hit, 100f))
            {
                activityCounter++;
			
			if (!newSplatMade)
			{
				newSplatMade = true;
				PlayerPrefs.SetInt("NewSplatMade",1);
			}
			// Above 40 measured fps the per-pixel stamp runs; at 40 or below, the version that
			// splits the splat into index groups runs instead. Random.Range with int arguments
			// excludes the upper bound, so the index falls between 0 and Length-1.
			if (framesPerSecond > 40)
			{
				StartCoroutine(makeNewSplatSimple(hit.textureCoord, Random.Range(0,splatTextures.Length)));
                splatCount++;
				print(framesPerSecond + " FPS > 40; Making nice splat!");
			}
			else
			{
				StartCoroutine(makeNewSplatSimpleAndOptimized(hit.textureCoord, Random.Range(0,splatTextures.Length)));
                splatCount++;
				print(framesPerSecond + " FPS < 40; Making optimized splat!");
			}
            // The caterpillar turns to look at the paint only while it sits on the chair.
            if (CaterpillarAI.currentActivity == "SittingOnChair")
			{
				dummyObjectOfInterest.position = hit.point;
				StartCoroutine(caterpillarScript.lookAtObjectOfInterest(dummyObjectOfInterest));
			}
                
            // Reported for every hit, whichever painting path was taken.
            StartCoroutine(caterpillarScript.tappedOnFloor(hit.point, false, false));
        }
    }
	
	/// <summary>
	/// Tap entry point. Unlike in paintBlobDragged, the raycast result does not gate what follows.
	/// A loaded brush makes a splat; otherwise the wetmap at the touched pixel decides between a
	/// fingerprint and a smudge.
	/// </summary>
	public virtual void OnFingerDown(ArgumentTouch argumentTouch)
	{
		RaycastHit hit = new RaycastHit();
		Ray _ray = Camera.main.ScreenPointToRay(argumentTouch.touch.position);		
        activityCounter++;

		coll.Raycast(_ray, out hit, 100f);

		if (loaded)
		{
				
			if (!newSplatMade)
			{
				newSplatMade = true;
				PlayerPrefs.SetInt("NewSplatMade",1);
			}
			if (framesPerSecond > 40)
			{
				StartCoroutine(makeNewSplatSimple(hit.textureCoord, Random.Range(0,splatTextures.Length)));
                splatCount++;
				print(framesPerSecond + " FPS > 40; Making nice splat!");
			}
			else
			{
				StartCoroutine(makeNewSplatSimpleAndOptimized(hit.textureCoord, Random.Range(0,splatTextures.Length)));
                splatCount++;
				print(framesPerSecond + " FPS < 40; Making optimized splat!");
			}
				
                if (CaterpillarAI.currentActivity == "SittingOnChair")
				{
					dummyObjectOfInterest.position = hit.point;
					StartCoroutine(caterpillarScript.lookAtObjectOfInterest(dummyObjectOfInterest));
				}
			
		}
		else
		{
			// Converts the UV hit to wetmap pixels. On the default 1024 by 512 map, UV (0.5, 0.25)
			// gives pixel (512, 128).
			Vector2 pixelPos = new Vector2 ();
			pixelPos.x = hit.textureCoord.x * wetmapTexture.width;
			pixelPos.y = hit.textureCoord.y * wetmapTexture.height;
			
			Color wetCol = wetmapTexture.GetPixel((int)pixelPos.x,(int)pixelPos.y);
			
			// Paint that is dry or barely wet (alpha 0.5 or less) receives a fingerprint in the
			// current color; wetter paint is smudged instead.
			if (wetCol.a <= 0.5f)
			{
				StartCoroutine(makeNewFingerPrintSipmle(hit.textureCoord));
                splatCount++;
                
                if (CaterpillarAI.currentActivity == "SittingOnChair")
				{
					dummyObjectOfInterest.position = hit.point;
					StartCoroutine(caterpillarScript.lookAtObjectOfInterest(dummyObjectOfInterest));
				}

			}
			else
			{
				// Smudging resets fingerprint strength and picks up the canvas color at the same
				// pixel as the wetmap sample, which works because both textures share one size.
				// The brush object is then told to paint.
				fingerPrintIntensity = 1f;
				
				splattingColor = canvasTexture.GetPixel((int)pixelPos.x,(int)pixelPos.y);
				
				fingerSmudgingBrush.SendMessage("paintOnCanvasWithFinger",argumentTouch);
				StartCoroutine(caterpillarScript.lookAtObjectOfInterest(fingerSmudgingBrush.transform));
			}
			
		}
		
        // Uses the touch's own world position rather than the raycast point.
        StartCoroutine(caterpillarScript.tappedOnFloor(argumentTouch.touch.worldPosition, false, false));

	}
    
    /// <summary>
    /// Clears the caterpillar's focus two seconds after release, but only if no tap or drag hit
    /// arrived meanwhile. For example, a release at counter 5 followed by a tap that raises it to 6
    /// makes this wait do nothing.
    /// </summary>
    public virtual IEnumerator OnFingerUp()
    {
        
        int internalActivityID = activityCounter;
        
        yield return new WaitForSeconds(2f);
        
        if (CaterpillarAI.currentActivity == "SittingOnChair" && (activityCounter == internalActivityID))
            caterpillarScript.makeObjOfInterestNull();
    }
	
	/// <summary>
	/// Grows a tinting splat over 90 frames. Each frame the threshold wetness = (1 - i/120)^4
	/// falls: it is 1 at i = 0, 0.0625 at i = 60 and about 0.0045 at i = 89. Every stamp pixel
	/// whose alpha exceeds the threshold is painted, so the shape spreads outward from its most
	/// opaque pixels.
	/// </summary>
	public virtual IEnumerator makeNewSplat(Vector2 textureCoord, int splatTextureIndex)
	{
		GetComponent<AudioSource>().PlayOneShot(splatAudioClip);	
				
		loaded = false;
		int width = splatTextures[splatTextureIndex].width;
		int height = splatTextures[splatTextureIndex].height;
		// Centers the stamp on the hit point. A 128 by 128 stamp at UV (0.5, 0.5) on a 1024 by 512
		// canvas starts at pixel (448, 192).
		Rect canvasTextureRect = new Rect (textureCoord.x * canvasTexture.width - width * 0.5f,textureCoord.y * canvasTexture.height - height * 0.5f,width,height);
		Color[] canvasTexColors = null;
		Color[] wetmapTexColors = null;
		Color[] splatTexColors = null;
		Rect forLoopRect = new Rect();
		
		// Adjusts both rectangles for stamps that cross the canvas edge. The loops below use one
		// index into the canvas, wetmap and stamp arrays, so the two rectangles must cover the
		// same number of pixels.
		PaintOnEdges.ModifyBlocks(ref canvasTextureRect, ref forLoopRect, canvasTexture.width, canvasTexture.height, width, height);

		splatTexColors = splatTextures[splatTextureIndex].GetPixels ((int)forLoopRect.x,(int)forLoopRect.y,(int)forLoopRect.width,(int)forLoopRect.height);
		
		Color paintCol = splattingColor;
		Color adjColor = new Color ();
		float brightness = 0;

		int wetIndex = 0;
		int maxWetIndex = 120;
		float wetness = 0;
		while (wetIndex < maxWetIndex - 30 && !clearInProcess)
		
		{
		wetness = 1 - ((float)wetIndex / maxWetIndex);
		wetness *= wetness;
		wetness *= wetness;
			
			// Canvas pixels are read again every frame, so changes made by other stamps running
			// over the same area are kept.
			canvasTexColors = canvasTexture.GetPixels ((int)canvasTextureRect.x,(int)canvasTextureRect.y,(int)canvasTextureRect.width,(int)canvasTextureRect.height);
			wetmapTexColors = wetmapTexture.GetPixels ((int)canvasTextureRect.x,(int)canvasTextureRect.y,(int)canvasTextureRect.width,(int)canvasTextureRect.height);
			
			for (int index = 0 ; index < canvasTexColors.Length ; index++)
			{
				// Mean of the three channels, close to 1 on white. The lerp therefore lays full
				// paint on white while dark pixels barely change, so the paint tints rather than
				// covers.
				brightness = (canvasTexColors[index].r + canvasTexColors[index].g + canvasTexColors[index].b) * 0.333f;
				bool dry = splatTexColors[index].a <= wetness;
				
				adjColor.r = dry ? canvasTexColors[index].r : Mathf.Lerp(canvasTexColors[index].r, paintCol.r, brightness);
				adjColor.g = dry ? canvasTexColors[index].g : Mathf.Lerp(canvasTexColors[index].g, paintCol.g, brightness);
				adjColor.b = dry ? canvasTexColors[index].b : Mathf.Lerp(canvasTexColors[index].b, paintCol.b, brightness);
				// Each frame a pixel is wet adds 0.01 to its wetmap alpha, capped at 1.
				adjColor.a = dry ? wetmapTexColors[index].a : Mathf.Clamp(wetmapTexColors[index].a + 0.01f, 0f, 1f);
				
				canvasTexColors[index] = adjColor;
				// Only alpha is kept in the Alpha8 wetmap, so the whole color can be stored here.
				wetmapTexColors[index] = adjColor;
			}
			
			canvasTexture.SetPixels((int)canvasTextureRect.x, (int)canvasTextureRect.y, (int)canvasTextureRect.width, (int)canvasTextureRect.height, canvasTexColors, 0);
			wetmapTexture.SetPixels((int)canvasTextureRect.x, (int)canvasTextureRect.y, (int)canvasTextureRect.width, (int)canvasTextureRect.height, wetmapTexColors, 0);
			textureApplyCalls ++;
			
			wetIndex ++;
			// One growth step per frame; LateUpdate uploads the result.
			yield return null;
		}
		
	}
	
	/// <summary>
	/// Same 90-frame growth as makeNewSplat, but pixels that pass are set to the flat paint color.
	/// The wetmap copy is read once before the loop and written back only on frames 22, 45, 67 and
	/// 89, each time marking the pixels reached so far as fully wet.
	/// </summary>
	public virtual IEnumerator makeNewSplatSimple(Vector2 textureCoord, int splatTextureIndex)
	{
		print ("Making WetMap");
		GetComponent<AudioSource>().PlayOneShot(splatAudioClip);	
				
		loaded = false;
		int width = splatTextures[splatTextureIndex].width;
		int height = splatTextures[splatTextureIndex].height;
		Rect canvasTextureRect = new Rect (textureCoord.x * canvasTexture.width - width * 0.5f,textureCoord.y * canvasTexture.height - height * 0.5f,width,height);
		Color[] canvasTexColors = null;
		Color[] wetmapTexColors = null;
		Color[] splatTexColors = null;
		Rect forLoopRect = new Rect();
		
		PaintOnEdges.ModifyBlocks(ref canvasTextureRect, ref forLoopRect, canvasTexture.width, canvasTexture.height, width, height);

		splatTexColors = splatTextures[splatTextureIndex].GetPixels ((int)forLoopRect.x,(int)forLoopRect.y,(int)forLoopRect.width,(int)forLoopRect.height);
		
		Color paintCol = splattingColor;
		Color adjColor = new Color ();

		int wetIndex = 0;
		int maxWetIndex = 120;
		float wetness = 0;
		wetmapTexColors = wetmapTexture.GetPixels ((int)canvasTextureRect.x,(int)canvasTextureRect.y,(int)canvasTextureRect.width,(int)canvasTextureRect.height);
		bool edgesExist = false;
		while (wetIndex < maxWetIndex - 30 && !clearInProcess)
		
		{
		wetness = 1 - ((float)wetIndex / maxWetIndex);
		wetness *= wetness;
		wetness *= wetness;
			
			canvasTexColors = canvasTexture.GetPixels ((int)canvasTextureRect.x,(int)canvasTextureRect.y,(int)canvasTextureRect.width,(int)canvasTextureRect.height);
			
			edgesExist = false;
			// Wetness on these frames is about 0.445, 0.153, 0.038 and 0.0045. The last of them,
			// frame maxWetIndex - 31, is the final pass of the loop.
			if (wetIndex == 22) edgesExist = true;
			if (wetIndex == 45) edgesExist = true;
			if (wetIndex == 67) edgesExist = true;
			if (wetIndex == maxWetIndex - 31) edgesExist = true;
			
			
			for (int index = 0 ; index < canvasTexColors.Length ; index++)
			{
				if (splatTexColors[index].a <= wetness) continue;
				
				canvasTexColors[index] = paintCol;
				if (edgesExist)
					wetmapTexColors[index].a = 1f;
			}
			
			canvasTexture.SetPixels((int)canvasTextureRect.x, (int)canvasTextureRect.y, (int)canvasTextureRect.width, (int)canvasTextureRect.height, canvasTexColors, 0);
			textureApplyCalls ++;
			if (edgesExist)
				wetmapTexture.SetPixels((int)canvasTextureRect.x, (int)canvasTextureRect.y, (int)canvasTextureRect.width, (int)canvasTextureRect.height, wetmapTexColors, 0);
			
			wetIndex ++;
			yield return null;
		}
		
	}
	
	/// <summary>
	/// Stamps a random fingerprint over 40 frames, tinting as makeNewSplat does but leaving the
	/// wetmap and loaded untouched. Each print first lowers fingerPrintIntensity by 0.1, and that
	/// loss is added to the threshold. The first print after pickColor runs at 0.9, so its
	/// threshold falls from 0.3 to about 0.1, and fewer pixels pass with each later print.
	/// </summary>
	public virtual IEnumerator makeNewFingerPrint(Vector2 textureCoord)
	{
		if (fingerPrintIntensity > 0)
		{
				int fingerPrintTexIndex = Random.Range(0, fingerPrintTextures.Length);
				int width = fingerPrintTextures[fingerPrintTexIndex].width;
				int height = fingerPrintTextures[fingerPrintTexIndex].height;
				Rect canvasTextureRect = new Rect (textureCoord.x * canvasTexture.width - width * 0.5f,textureCoord.y * canvasTexture.height - height * 0.5f,width,height);
				Color[] canvasTexColors = null;
				Color[] fingerTexColors = null;
				Rect forLoopRect = new Rect();
				
		PaintOnEdges.ModifyBlocks(ref canvasTextureRect, ref forLoopRect, canvasTexture.width, canvasTexture.height, width, height);
				
				fingerTexColors = fingerPrintTextures[fingerPrintTexIndex].GetPixels ((int)forLoopRect.x,(int)forLoopRect.y,(int)forLoopRect.width,(int)forLoopRect.height);		
				
				Color paintCol = splattingColor;
				Color adjColor = new Color ();
				float brightness = 0;
				
				float wetness = 0;
				int wetIndex = 0;
				int maxWetIndex = 40;
				fingerPrintIntensity -= 0.1f;
				float fpIntensity = fingerPrintIntensity;
			
				while (wetIndex < maxWetIndex && !clearInProcess)
				
				{
				wetness = 1 - ((float)wetIndex / maxWetIndex);
				wetness *= wetness;
				wetness *= wetness;
				wetness *= 0.2f;
				wetness += (1 - fpIntensity);
					
					canvasTexColors = canvasTexture.GetPixels ((int)canvasTextureRect.x,(int)canvasTextureRect.y,(int)canvasTextureRect.width,(int)canvasTextureRect.height);					
					
					for (int index = 0 ; index < canvasTexColors.Length ; index++)
					{
						brightness = (canvasTexColors[index].r + canvasTexColors[index].g + canvasTexColors[index].b) * 0.333f;
						bool dry = fingerTexColors[index].a <= wetness;
						
						adjColor.r = dry ? canvasTexColors[index].r : Mathf.Lerp(canvasTexColors[index].r, paintCol.r, brightness);
						adjColor.g = dry ? canvasTexColors[index].g : Mathf.Lerp(canvasTexColors[index].g, paintCol.g, brightness);
						adjColor.b = dry ? canvasTexColors[index].b : Mathf.Lerp(canvasTexColors[index].b, paintCol.b, brightness);
						
						canvasTexColors[index] = adjColor;						
					}
									
					canvasTexture.SetPixels((int)canvasTextureRect.x, (int)canvasTextureRect.y, (int)canvasTextureRect.width, (int)canvasTextureRect.height, canvasTexColors, 0);
					textureApplyCalls ++;
								
					wetIndex ++;
					yield return null;
		}
		}
		
	}
	
	/// <summary>
	/// Flat-color form of makeNewFingerPrint, used by taps, losing 0.2 strength per print. From
	/// full strength the prints run at about 0.8, 0.6, 0.4 and 0.2, with thresholds falling from
	/// 0.4 to 0.2, then from 0.6 to 0.4, and so on. Near zero strength the threshold reaches about
	/// 1 and the stamp paints almost nothing.
	/// </summary>
	public virtual IEnumerator makeNewFingerPrintSipmle(Vector2 textureCoord)
	{
		// Checked before the decrement, so a print still starts while strength is just above zero.
		if (fingerPrintIntensity > 0)
		{
				int fingerPrintTexIndex = Random.Range(0, fingerPrintTextures.Length);
				int width = fingerPrintTextures[fingerPrintTexIndex].width;
				int height = fingerPrintTextures[fingerPrintTexIndex].height;
				Rect canvasTextureRect = new Rect (textureCoord.x * canvasTexture.width - width * 0.5f,textureCoord.y * canvasTexture.height - height * 0.5f,width,height);
				Color[] canvasTexColors = null;
				Color[] fingerTexColors = null;
				Rect forLoopRect = new Rect();
				
		PaintOnEdges.ModifyBlocks(ref canvasTextureRect, ref forLoopRect, canvasTexture.width, canvasTexture.height, width, height);
				
				fingerTexColors = fingerPrintTextures[fingerPrintTexIndex].GetPixels ((int)forLoopRect.x,(int)forLoopRect.y,(int)forLoopRect.width,(int)forLoopRect.height);		
				
				Color paintCol = splattingColor;
				
				float wetness = 0;
				int wetIndex = 0;
				int maxWetIndex = 40;
				fingerPrintIntensity -= 0.2f;
				float fpIntensity = fingerPrintIntensity;
			
				while (wetIndex < maxWetIndex && !clearInProcess)
				
				{
				wetness = 1 - ((float)wetIndex / maxWetIndex);
				wetness *= wetness;
				wetness *= wetness;
				wetness *= 0.2f;
				wetness += (1 - fpIntensity);
					
					canvasTexColors = canvasTexture.GetPixels ((int)canvasTextureRect.x,(int)canvasTextureRect.y,(int)canvasTextureRect.width,(int)canvasTextureRect.height);					
					
					for (int index = 0 ; index < canvasTexColors.Length ; index++)
					{
						if (fingerTexColors[index].a <= wetness) continue;
						
						canvasTexColors[index] = paintCol;						
					}
									
					canvasTexture.SetPixels((int)canvasTextureRect.x, (int)canvasTextureRect.y, (int)canvasTextureRect.width, (int)canvasTextureRect.height, canvasTexColors, 0);
					textureApplyCalls ++;
								
					wetIndex ++;
					yield return null;
		}
		}
		
	}
	
	/// <summary>
	/// Cheaper 90-frame splat for low frame rates. OptimizePainting.GetIndexGroups sorts the
	/// stamp's pixels into four index arrays, and each frame only the group for the current wetness
	/// band is filled instead of testing every pixel. The wetmap copy, read once, is written back
	/// only on phase frames and on the last frame.
	/// </summary>
	public virtual IEnumerator makeNewSplatSimpleAndOptimized(Vector2 textureCoord, int splatTextureIndex)
	{
		GetComponent<AudioSource>().PlayOneShot(splatAudioClip);	
				
		loaded = false;
		int width = splatTextures[splatTextureIndex].width;
		int height = splatTextures[splatTextureIndex].height;
		Rect canvasTextureRect = new Rect (textureCoord.x * canvasTexture.width - width * 0.5f,textureCoord.y * canvasTexture.height - height * 0.5f,width,height);
		Color[] canvasTexColors = null;
		Color[] wetmapTexColors = null;
		Color[] splatTexColors = null;
		Rect forLoopRect = new Rect();
		
		PaintOnEdges.ModifyBlocks(ref canvasTextureRect, ref forLoopRect, canvasTexture.width, canvasTexture.height, width, height);
		
		splatTexColors = splatTextures[splatTextureIndex].GetPixels ((int)forLoopRect.x,(int)forLoopRect.y,(int)forLoopRect.width,(int)forLoopRect.height);
		
		
		
		int[] filler0Indices = new int[0], filler1Indices = new int[0], filler2Indices = new int[0], filler3Indices = new int[0];

		OptimizePainting.GetIndexGroups (ref filler0Indices, ref filler1Indices, ref filler2Indices, ref filler3Indices, splatTexColors);		
		print(filler0Indices.Length+filler1Indices.Length+filler2Indices.Length+filler3Indices.Length);


		Color paintCol = splattingColor;
		Color adjColor = new Color ();
		int wetIndex = 0;
		int maxWetIndex = 120;
		
		float wetness = 0;
		int filledCount = 0, count1 = 0;
		bool fillPhase1 = false, fillPhase2 = false, fillPhase3 = false;
		
		wetmapTexColors = wetmapTexture.GetPixels ((int)canvasTextureRect.x,(int)canvasTextureRect.y,(int)canvasTextureRect.width,(int)canvasTextureRect.height);
		bool setWetmap = false;
		while (wetIndex < maxWetIndex - 30 && !clearInProcess)
		
		{
			setWetmap = false;
			wetness = 1 - ((float)wetIndex / maxWetIndex);
			wetness *= wetness;
			wetness *= wetness;
			
			// The first frame wetness drops below 0.75, then 0.5, then 0.25 (frames 9, 20 and 36),
			// it is pinned to exactly that value and the wetmap is saved. Only one phase is
			// checked per frame, in that order.
			if (!fillPhase1)
			{
				if (wetness < 0.75f)
				{
					wetness = 0.75f;
					fillPhase1 = true;
					setWetmap = true;
				}
			}
			else if (!fillPhase2)
			{
				if (wetness < 0.5f)
				{
					wetness = 0.5f;
					setWetmap = true;
					fillPhase2 = true;
				}
			}
			else if (!fillPhase3)
			{
				if (wetness < 0.25f)
				{
					wetness = 0.25f;
					setWetmap = true;
					fillPhase3 = true;
				}
			}
			
			canvasTexColors = canvasTexture.GetPixels ((int)canvasTextureRect.x,(int)canvasTextureRect.y,(int)canvasTextureRect.width,(int)canvasTextureRect.height);
			
			// Incremented before the band test, so the check below can detect the loop's last
			// pass.
			wetIndex ++;
			
			// On the last pass, when wetIndex reaches 90, all four groups are filled at threshold
			// 0.05 with the last argument true, and the wetmap is saved. If clear stops the loop
			// earlier, this pass never runs.
			if (wetIndex >= maxWetIndex - 30)
			{
				OptimizePainting.FillPixelsWithColorAndWet(filler3Indices, splatTexColors, ref canvasTexColors, ref wetmapTexColors, 0.05f, paintCol, true);				
				OptimizePainting.FillPixelsWithColorAndWet(filler2Indices, splatTexColors, ref canvasTexColors, ref wetmapTexColors, 0.05f, paintCol, true);				
				OptimizePainting.FillPixelsWithColorAndWet(filler1Indices, splatTexColors, ref canvasTexColors, ref wetmapTexColors, 0.05f, paintCol, true);				
				OptimizePainting.FillPixelsWithColorAndWet(filler0Indices, splatTexColors, ref canvasTexColors, ref wetmapTexColors, 0.05f, paintCol, true);
				setWetmap = true;
			}
			else if (wetness < 0.25f)
				OptimizePainting.FillPixelsWithColorAndWet(filler0Indices, splatTexColors, ref canvasTexColors, ref wetmapTexColors, wetness, paintCol, false);
			else if (wetness < 0.5f)			
			{
				OptimizePainting.FillPixelsWithColorAndWet(filler1Indices, splatTexColors, ref canvasTexColors, ref wetmapTexColors, wetness, paintCol, false);
				// On the frame pinned to exactly 0.25, groups 2 and 3 are also filled, with the
				// last argument true.
				if (wetness == 0.25f)
				{
					OptimizePainting.FillPixelsWithColorAndWet(filler2Indices, splatTexColors, ref canvasTexColors, ref wetmapTexColors, wetness, paintCol, true);
					OptimizePainting.FillPixelsWithColorAndWet(filler3Indices, splatTexColors, ref canvasTexColors, ref wetmapTexColors, wetness, paintCol, true);
				}
			}
			else if (wetness < 0.75f)
			{
				OptimizePainting.FillPixelsWithColorAndWet(filler2Indices, splatTexColors, ref canvasTexColors, ref wetmapTexColors, wetness, paintCol, false);
				// On the frame pinned to exactly 0.5, group 3 is also filled with the last
				// argument true. The frame pinned to 0.75 falls through to the final else and
				// fills group 3 alone.
				if (wetness == 0.5f)
					OptimizePainting.FillPixelsWithColorAndWet(filler3Indices, splatTexColors, ref canvasTexColors, ref wetmapTexColors, wetness, paintCol, true);
			}
			else
				OptimizePainting.FillPixelsWithColorAndWet(filler3Indices, splatTexColors, ref canvasTexColors, ref wetmapTexColors, wetness, paintCol, false);
			
			canvasTexture.SetPixels((int)canvasTextureRect.x, (int)canvasTextureRect.y, (int)canvasTextureRect.width, (int)canvasTextureRect.height, canvasTexColors, 0);
			if (setWetmap)
				wetmapTexture.SetPixels((int)canvasTextureRect.x, (int)canvasTextureRect.y, (int)canvasTextureRect.width, (int)canvasTextureRect.height, wetmapTexColors, 0);
			
			textureApplyCalls ++;
			yield return null;
		}
		
	}
	
	/// <summary>
	/// Draws a whole splat at once, with no sound or animation. It uses stamp 3, so splatTextures
	/// needs at least four entries, centered at UV (0.9, 0.5). It paints splattingColor wherever
	/// stamp alpha exceeds 0.04, marks those pixels fully wet, and uploads with its own Apply call.
	/// </summary>
	public virtual void makeInitSplat()
	{
		Vector2 textCoord = new Vector2 (0.9f,0.5f);
		int splatTextureIndex = 3;
		loaded = false;
		int width = splatTextures[splatTextureIndex].width;
		int height = splatTextures[splatTextureIndex].height;
		Rect canvasTextureRect = new Rect (textCoord.x * canvasTexture.width - width * 0.5f,textCoord.y * canvasTexture.height - height * 0.5f,width,height);
		Color[] canvasTexColors = null;
		Color[] wetmapTexColors = null;
		Color[] splatTexColors = null;
		Rect forLoopRect = new Rect();
		
		PaintOnEdges.ModifyBlocks(ref canvasTextureRect, ref forLoopRect, canvasTexture.width, canvasTexture.height, width, height);
		
		splatTexColors = splatTextures[splatTextureIndex].GetPixels ((int)forLoopRect.x,(int)forLoopRect.y,(int)forLoopRect.width,(int)forLoopRect.height);
		
		Color paintCol = splattingColor;
		
		float threshold = 0.04f;
		
		wetmapTexColors = wetmapTexture.GetPixels ((int)canvasTextureRect.x,(int)canvasTextureRect.y,(int)canvasTextureRect.width,(int)canvasTextureRect.height);
		canvasTexColors = canvasTexture.GetPixels ((int)canvasTextureRect.x,(int)canvasTextureRect.y,(int)canvasTextureRect.width,(int)canvasTextureRect.height);
		for (int index = 0 ; index < canvasTexColors.Length ; index++)
		{			
			if (splatTexColors[index].a <= threshold) continue;
			
			canvasTexColors[index] = paintCol;
			wetmapTexColors[index].a = 1f;
			
		}
		
		canvasTexture.SetPixels((int)canvasTextureRect.x, (int)canvasTextureRect.y, (int)canvasTextureRect.width, (int)canvasTextureRect.height, canvasTexColors, 0);
		wetmapTexture.SetPixels((int)canvasTextureRect.x, (int)canvasTextureRect.y, (int)canvasTextureRect.width, (int)canvasTextureRect.height, wetmapTexColors, 0);
		canvasTexture.Apply (false);
		
		splatCount++;

	}
	
	/// <summary>
	/// A second call while one is running exits at once. Setting clearInProcess halts all stamp
	/// loops at their next check. The material's _Blend float ramps to 1 over about a second; then
	/// both textures are reset and _Blend returns to 0 in the same step, so the wiped canvas is
	/// uploaded in that frame's LateUpdate.
	/// </summary>
	public virtual IEnumerator clear ()
	{
        if (clearInProcess == true)
            yield break;
        
        splatCount = 0;
        
        pictureSaved = true;
        
		clearInProcess = true;
        
		// The sound plays only when the camera is within 25 units of the canvas along x.
		if (Mathf.Abs(Camera.main.transform.position.x - transform.position.x) < 25f)
			GetComponent<AudioSource>().PlayOneShot(savePictureAudioClip);
        // Needs objects named PaintBrush1 and PaintBrush2 in the scene.
        GameObject.Find("PaintBrush1").SendMessage("clear");
        GameObject.Find("PaintBrush2").SendMessage("clear");
        
		float t = Time.deltaTime;

		while (t < 1f)
		{
			rend.material.SetFloat("_Blend", t);
			t += Time.deltaTime;
			yield return null;
		}
		
		rend.material.SetFloat("_Blend", 1f);

		Color[] pixels = canvasTexture.GetPixels (0);
		for (int index = 0 ; index < pixels.Length ; index++)
		{
			pixels[index] = Color.white;
			pixels[index].a = 0;
		}
				
		canvasTexture.SetPixels (pixels, 0);
		textureApplyCalls ++;
		
		Color[] wetPixels = wetmapTexture.GetPixels (0);
		for (int index = 0 ; index < wetPixels.Length ; index++)
		{
			wetPixels[index].a = 0;
		}
		
		wetmapTexture.SetPixels (wetPixels, 0);
		clearInProcess = false;
		rend.material.SetFloat("_Blend", 0f);
			
	}
    
    /// <summary>
    /// Runs tutorial hints in three stages. First, a drag hint from the red bucket appears roughly
    /// every seven seconds until both colorPicked and newSplatMade are set. Then the coroutine
    /// waits for the caterpillar to sit, stop sitting and sit again. Last, a tap hint over the
    /// easel picture repeats every four seconds until clear sets pictureSaved.
    /// </summary>
    public virtual IEnumerator doPaintHints()
    {
        HintsEngine hintEngineScript = (HintsEngine)GameObject.Find("UICamera").GetComponent(typeof(HintsEngine));
        Transform colorPickTransform = null;
        GameObject colorPick = GameObject.Find("PaintSection-PaintBucket1-Red(Clone)");
        // The locked paint area has no bucket yet: no hints until it is bought.
        if (colorPick == null)
            yield break;
        
        colorPickTransform = colorPick.transform;
        
        Transform caterpillarTransform = GameObject.FindGameObjectWithTag("Caterpillar").transform;
        
        Vector3 canvasHintPos1 = new Vector3(-87f, 0, -4.19f), canvasHintPos2 = new Vector3(-85f, 0, 0);
        
        while (!colorPicked || !newSplatMade)
        {
            // A squared distance above 6 (about 2.45 units) from the first point aims the hint
            // there; otherwise the hint goes to the second point.
            if ((canvasHintPos1 - caterpillarTransform.position ).sqrMagnitude > 6f)
                StartCoroutine (hintEngineScript.drawDragHint(colorPickTransform.position,canvasHintPos1,colorPickTransform.gameObject));
            else StartCoroutine (hintEngineScript.drawDragHint(colorPickTransform.position,canvasHintPos2,colorPickTransform.gameObject));
            yield return new WaitForSeconds(1f);
            if (!colorPicked)
                colorPickTransform.gameObject.SendMessage("animate");
            
            if (!colorPicked || !newSplatMade)
                yield return new WaitForSeconds(6f);
        }
        
        // Each wait polls currentActivity every 0.1 s. If the caterpillar is already sitting when
        // this starts, that counts as the first sit.
        while (CaterpillarAI.currentActivity != "Sitting")
            yield return new WaitForSeconds(0.1f);
        
        while (CaterpillarAI.currentActivity == "Sitting")
            yield return new WaitForSeconds(0.1f);
        
        while (CaterpillarAI.currentActivity != "Sitting")
            yield return new WaitForSeconds(0.1f);
        
        while (!pictureSaved)
        {
            StartCoroutine(hintEngineScript.drawTapHint(easelPicture.position + new Vector3(0,4f,-2),1,easelPicture.gameObject));
            yield return new WaitForSeconds(4f);
        }
    }
    
    /// <summary>
    /// Runs for the object's lifetime. Frames are counted until more than 0.25 s has passed, and
    /// the count times four becomes framesPerSecond, so values are multiples of four and refresh
    /// about four times a second.
    /// </summary>
    public virtual IEnumerator calculateFPS()
	{
		float timeLag = 0;
		int frameCount = 0;
		
		while(true)
		{
            timeLag += Time.deltaTime;

            if(timeLag > 0.25f)
            {
                framesPerSecond = frameCount * 4;
                timeLag = 0;
                frameCount = 0;
            }

            // Counted after the check, so the frame that closes one window is counted in the next.
            frameCount++;
            yield return null;
        }
	}
}
