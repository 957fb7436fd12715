/*
 * Plays ripple effects on the water with two renderers, one using the main texture and one using
 * _AlphaTexture. Start places the object at waterLevel and hides both renderers. Each coroutine
 * moves to the given point, shows the renderers, then every frame tweens the texture's Y tiling
 * and offset, grows both transforms and fades the alpha. The circle ripple runs for rippleDuration
 * over a wide tiling range; the trail ripple runs for trailRippleDuration at half alpha. Both
 * share animateRippleID, so starting one cancels any ripple that is still running.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Ripple : MonoBehaviour
{
	/// <summary>
	/// Every ripple has its y set to this height, whatever the y of the point it is given.
	/// </summary>
	public float waterLevel = -0.08f;
	public float rippleDuration = 2;
	
	public Transform addRippleTransform;
	public Transform multiplyRippleTransform;
	
	private Renderer addRippleRenderer;
	private Renderer multiplyRippleRenderer;
	
	public float trailRippleDuration = 1;
	
	/// <summary>
	/// Cancel token shared by both coroutines; only the newest call's ID matches it.
	/// </summary>
	private int animateRippleID = 0;
	
	public void  Start ()
	{
		var tempPos = transform.position;
		tempPos.y = waterLevel;
		transform.position = tempPos;
		
		addRippleRenderer = addRippleTransform.gameObject.GetComponent<Renderer>();
		multiplyRippleRenderer = multiplyRippleTransform.gameObject.GetComponent<Renderer>();
		
		addRippleRenderer.enabled = false;
		multiplyRippleRenderer.enabled = false;
	}
	
	public IEnumerator  animateCircleRipple (Vector3 originPos)
	{
		animateRippleID++;
		
		int internalID = animateRippleID;
		
		transform.position = originPos;
		
		var tempPos = transform.position;
		tempPos.y = waterLevel;
		transform.position = tempPos;
		
		// Starts 10% into the animation, which is 0.2 seconds with the default duration of 2.
		float time = rippleDuration * 0.1f;
		
		var startYTileAndYOffset = new Vector2(1, 0.5f);
		// Change is (7, -7.5): the Y tiling goes from 1 to 8 and the offset from 0.5 to -7.
		var changeInYTileAndYOffset = new Vector2(8, -7) - startYTileAndYOffset;
		
		Vector2 tweenedYTileAndYOffset;
		
		float tweenedScale;
		
		float alpha;
		
		addRippleRenderer.enabled = true;
		multiplyRippleRenderer.enabled = true;
		
		while(time < rippleDuration && animateRippleID == internalID)
		{
			tweenedYTileAndYOffset = Tween.Linear(time, startYTileAndYOffset, changeInYTileAndYOffset, rippleDuration);
			
			var tempscale = addRippleRenderer.material.mainTextureScale;
			tempscale.y = tweenedYTileAndYOffset.x;
			addRippleRenderer.material.mainTextureScale = tempscale;
			
			var tempoffset = addRippleRenderer.material.mainTextureOffset;
			tempoffset.y = tweenedYTileAndYOffset.y;
			addRippleRenderer.material.mainTextureOffset = tempoffset;
			
			// The renderer using _AlphaTexture gets the same Y tiling and offset through named
			// texture properties.
			multiplyRippleRenderer.material.SetTextureScale ("_AlphaTexture", new Vector2(1, tweenedYTileAndYOffset.x));
			multiplyRippleRenderer.material.SetTextureOffset ("_AlphaTexture", new Vector2(0, tweenedYTileAndYOffset.y));
			
			// Scale tween with start 1 and change 0.5, applied equally to both ripple transforms.
			tweenedScale = Tween.Linear(time, 1, 0.5f, rippleDuration);
			addRippleTransform.localScale = Vector3.one * tweenedScale;
			multiplyRippleTransform.localScale = Vector3.one * tweenedScale;
			
			// The alpha tween is given half the ripple's duration, with start 0 and change 0.5.
			alpha = Tween.QuadInOut(time, 0, 0.5f, rippleDuration * 0.5f);
			addRippleRenderer.material.SetColor ("_TintColor", new Color(0.5f, 0.5f, 0.5f, alpha));
			
			var tempColor = multiplyRippleRenderer.material.color;
			tempColor.a = alpha;
			multiplyRippleRenderer.material.color = tempColor;
			
			time += Time.deltaTime;
			yield return null;
		}
		
		// Only the newest ripple hides the renderers, so an older one that was cancelled leaves
		// the newer ripple visible.
		if(animateRippleID == internalID) 
		{
			addRippleRenderer.enabled = false;
			multiplyRippleRenderer.enabled = false;
		}
	}
	
	public IEnumerator  animateTrailRipple (Vector3 originPos)
	{
		animateRippleID++;
		int internalID = animateRippleID;
		
		transform.position = originPos;
		
		var tempPos = transform.position;
		tempPos.y = waterLevel;
		transform.position = tempPos;
		
		// Unlike the circle ripple, this one starts from time 0.
		float time = 0;
		
		var startYTileAndYOffset = new Vector2(1, 0.5f);
		// Change is (1, -1.5): the Y tiling goes from 1 to 2 and the offset from 0.5 to -1.
		var changeInYTileAndYOffset = new Vector2(2, -1) - startYTileAndYOffset;
		
		Vector2 tweenedYTileAndYOffset;
		
		float tweenedScale;
		
		float alpha;
		
		addRippleRenderer.enabled = true;
		multiplyRippleRenderer.enabled = true;
		
		while(time < trailRippleDuration && animateRippleID == internalID)
		{
			tweenedYTileAndYOffset = Tween.Linear(time, startYTileAndYOffset, changeInYTileAndYOffset, trailRippleDuration);
			
			var tempscale = addRippleRenderer.material.mainTextureScale;
			tempscale.y = tweenedYTileAndYOffset.x;
			addRippleRenderer.material.mainTextureScale = tempscale;
			
			var tempoffset = addRippleRenderer.material.mainTextureOffset;
			tempoffset.y = tweenedYTileAndYOffset.y;
			addRippleRenderer.material.mainTextureOffset = tempoffset;
			
			multiplyRippleRenderer.material.SetTextureScale ("_AlphaTexture", new Vector2(1, tweenedYTileAndYOffset.x));
			multiplyRippleRenderer.material.SetTextureOffset ("_AlphaTexture", new Vector2(0, tweenedYTileAndYOffset.y));

			
			tweenedScale = Tween.Linear(time, 1, 0.5f, trailRippleDuration);
			addRippleTransform.localScale = Vector3.one * tweenedScale;
			multiplyRippleTransform.localScale = Vector3.one * tweenedScale;
			
			alpha = Tween.QuadInOut(time, 0, 0.5f, trailRippleDuration * 0.5f);
			// The alpha is halved, so the trail is fainter than a circle ripple.
			addRippleRenderer.material.SetColor ("_TintColor", new Color(0.5f, 0.5f, 0.5f, alpha * 0.5f));
			
			var tempColor = multiplyRippleRenderer.material.color;
			tempColor.a = alpha * 0.5f;
			multiplyRippleRenderer.material.color = tempColor;
			
			time += Time.deltaTime;
			yield return null;
		}
		
		// Same rule as the circle ripple: only the latest call hides the renderers.
		if(animateRippleID == internalID) 
		{
			addRippleRenderer.enabled = false;
			multiplyRippleRenderer.enabled = false;
		}
	}
}
