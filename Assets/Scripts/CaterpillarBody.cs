/*
 * Shapes the caterpillar's body. Awake pairs each bone under "Root" with a same-named child
 * prefixed "Floatng-" and builds a weight curve that peaks at the middle segment. Update copies
 * each bone's pose onto its partner and lifts the segments, and setWeight widens them by the
 * curve. The swallow coroutines send a scale pulse from head to tail, and LateUpdate scales
 * segments near a hole while squeeze is active. Ear, shadow and swallow-stop helpers set state
 * directly.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class CaterpillarBody : MonoBehaviour
{

	/// <summary>
	/// Parallel arrays: hierarchyBones[i] and floatingBones[i] are always pushed together, so equal
	/// indexes form a pair.
	/// </summary>
	private Transform[] hierarchyBones;
	private Transform[] floatingBones;
	
	// segments
	public Transform[] segments;
	
	// helpers for segment action
	public float[] weightCurve;
	
	public float weight = 1.0f;
	private float horAdjust = 0.12f;

	public float swallowChangeInValue = 0.1f;
	
	public float swallowSpeed = 0.05f;
	
	public float blobDuration = 0.1f;
	
	public float swallowIntervalSpeed = 0.5f;
	
	public Renderer[] shadowRenderers;
	
	public Transform[] earChainL;
	
	public Transform[] earChainR;
	
	// private vars
	int swallowPeriodicallyID;
	
	bool goingThroughHole;
	
	Vector3 holePosition;
	
	public float holeSqrLength = 0.25f;

	public void Awake()
	{
		GameObject root = this.transform.Find("Root").gameObject;
		// GetComponentsInChildren also returns Root's own transform, so Root can be paired too.
		var rootChildren = root.GetComponentsInChildren(typeof(Transform));
		var cleanHierarchyBonesComponents = new Array();
		var cleanFloatingBonesComponents = new Array();
		
		foreach (Transform trans in rootChildren)
		{
			Transform found = null;
			
			// Transform.Find with a plain name looks only at this object's direct children; bones
			// without a partner are skipped.
			found = this.transform.Find("Floatng-" + trans.gameObject.name);
			if (found != null)
			{
				cleanHierarchyBonesComponents.Push(trans.gameObject.transform);
				cleanFloatingBonesComponents.Push(found);
			}
			
		}
		
		this.hierarchyBones = (Transform[])cleanHierarchyBonesComponents.ToBuiltin(typeof(Transform));
		this.floatingBones = (Transform[])cleanFloatingBonesComponents.ToBuiltin(typeof(Transform));
		
		
		Array tempArray = new Array();
		
		// Integer division, so 5 segments give 2.
		int halfSegments = this.segments.Length/2;
		
		for (int i = 0; i < this.segments.Length; i++)
		{
			// For 5 segments (half = 2), indexes 0..4 map to -2/3, -1/3, 0, 1/3, 2/3. After
			// squaring, the curve is 0.56, 0.89, 1, 0.89, 0.56, always in (0, 1].
			float value = (float)(i-halfSegments)/(halfSegments+1);
			value = 1 - value*value;
			tempArray.Push(value);
		}
		this.weightCurve = (float[])tempArray.ToBuiltin(typeof(float));
		
	}

	public void Update()
	{
		// do the floating bones system

		for (var i = 0; i < this.floatingBones.Length; i++)
		{
			this.floatingBones[i].transform.position = this.hierarchyBones[i].transform.position;
			this.floatingBones[i].transform.rotation = this.hierarchyBones[i].transform.rotation;
		}
		
		// do the caterpillar level options
		for (var i = 0; i < this.segments.Length; i++)
			this.segments[i].Translate(Vector3.up*this.weight*this.weightCurve[i]*this.horAdjust);
	}
	
	public void setWeight(float w)
	{
		this.weight = w;
		for (var i = 0; i < this.segments.Length; i++)
		{
			// The rest scale on x and y is weight × curve + 1, for example 2 for the middle
			// segment at weight 1; z is left unchanged.
			var value = (this.weight*this.weightCurve[i] + 1);
			Vector3 scale = this.segments[i].localScale;
			scale.x = value;
			this.segments[i].localScale = scale;
			value = (this.weight*this.weightCurve[i] + 1);
			scale = this.segments[i].localScale;
			scale.y = value;
			this.segments[i].localScale = scale;
		}
			
	}

	public IEnumerator sallow()
	{
		// Starts at index 1, so the first segment never pulses. Each next segment starts
		// swallowSpeed later, which makes a wave along the body.
		for (int i = 1; i < this.segments.Length; i++)
		{
			this.StartCoroutine(blob(i));
			yield return new WaitForSeconds(this.swallowSpeed);
		}
	}
	
	public IEnumerator blob(int i)
	{
		var time = Time.deltaTime;
		var duration = this.blobDuration;
		
		// The start scale is the segment's rest scale, rebuilt from weight and curve rather than
		// read from the transform.
		var initScale = Vector3.zero;
		initScale.z = 1;
		initScale.x = this.weight*this.weightCurve[i] + 1;
		initScale.y = this.weight*this.weightCurve[i] + 1;
		
		// target scale
		var endValue = Vector3.one*this.swallowChangeInValue;
		
		// On the back half, the pulse shrinks by curve squared, for example a curve of 0.56 gives
		// about 0.31 of swallowChangeInValue.
		if (i > this.segments.Length*0.5f)
			endValue *= this.weightCurve[i]*this.weightCurve[i];
		
		// first phase
		while (time < duration)
		{
			this.segments[i].localScale = Tween.QuadOut(time, initScale, endValue, duration);
			time += Time.deltaTime;
			yield return null;
		}
		
		// second phase
		time = Time.deltaTime;
		
		// The second phase's change is the distance back to the start scale, so the segment eases
		// back out.
		endValue = initScale - this.segments[i].localScale;	

		initScale = this.segments[i].localScale;
		
		while (time < duration)
		{
			this.segments[i].localScale = Tween.QuadOut(time, initScale, endValue, duration);
			time += Time.deltaTime;
			yield return null;
		}
		
		// restart
		Vector3 scale = this.segments[i].localScale;
		scale.z = 1;
		this.segments[i].localScale = scale;
		scale = this.segments[i].localScale;
		scale.x = this.weight*this.weightCurve[i] + 1;
		this.segments[i].localScale = scale;
		scale = this.segments[i].localScale;
		scale.y = this.weight*this.weightCurve[i] + 1;
		this.segments[i].localScale = scale;
		
		yield break;
	}
	
	public IEnumerator swallowPeriodically()
	{
		// Each call takes a new ID; raising the ID, here or in stopSwallowingPeriodically, ends an
		// older loop at its next check. Swallows that are already running still finish.
		this.swallowPeriodicallyID++;
		int internalID = this.swallowPeriodicallyID;
		
		while(this.swallowPeriodicallyID == internalID)
		{
			this.StartCoroutine(sallow());
			yield return new WaitForSeconds(this.swallowIntervalSpeed);
		}
	}
	
	public void stopSwallowingPeriodically()
	{
		this.swallowPeriodicallyID++;
	}
	
	public void squeeze(Vector3 p)
	{
		goingThroughHole = true;
		holePosition = p;
	}
	
	public void stopSqueeze()
	{
		goingThroughHole = false;
	}
	
	public void LateUpdate()
	{
		if (goingThroughHole)
		{
			float sqrLength, mappedL;
			foreach(Transform segment in segments)
			{
				// With the default 0.25, only segments within 0.5 units of the hole are affected.
				sqrLength = (holePosition - segment.position).sqrMagnitude; 

				if (sqrLength < holeSqrLength)
				{
					// mappedL runs from 0 at the hole to 1 at the edge and sets how far the scale
					// is blended toward Vector3.one.
					mappedL = sqrLength / holeSqrLength;
					segment.localScale = Tween.Linear(mappedL, segment.localScale, Vector3.one - segment.localScale, 1);
				}
			}
		}
	}
	
	public void switchShadows(bool b)
	{
		foreach(Renderer r in this.shadowRenderers)
		{
			r.enabled = b;
			// Each shadow renderer is expected to carry a ShadowGeneric; switching also resets its
			// height offset to 0.
			ShadowGeneric shadow = (ShadowGeneric)r.gameObject.GetComponent(typeof(ShadowGeneric));
			
			shadow.yPos = 0;
		}
	}
	
	public void changeShadowPos(float yPos)
	{
		foreach(Renderer r in this.shadowRenderers)
		{
			ShadowGeneric shadow = (ShadowGeneric)r.gameObject.GetComponent(typeof(ShadowGeneric));
			
			shadow.yPos = yPos;
		}
	}
	
	public void curlEarsBack()
	{
		// Fixed local angles for the first three joints of each ear chain, so each chain needs at
		// least three entries.
		this.earChainL[0].localEulerAngles = new Vector3(-69.0f, -28.0f, 29.7f);
		this.earChainL[1].localEulerAngles = new Vector3(-33.55f, 0, 0);
		this.earChainL[2].localEulerAngles = new Vector3(-25.00f, 0, 0);
		
		this.earChainR[0].localEulerAngles = new Vector3(-68.70f, 30.00f, -30.50f);
		this.earChainR[1].localEulerAngles = new Vector3(-36.25f, 0, 0);
		this.earChainR[2].localEulerAngles = new Vector3(-18.1f, 0, 0);
	}
	
	public void resetEars()
	{
		this.earChainL[0].localEulerAngles = new Vector3(16.2f, 3.00f, 10.68f);
		this.earChainL[1].localEulerAngles = new Vector3(11.9f, 0, 0);
		this.earChainL[2].localEulerAngles = new Vector3(14.6f, 0, 0);
		
		this.earChainR[0].localEulerAngles = new Vector3(6.9f, 0, -10.68f);
		this.earChainR[1].localEulerAngles = new Vector3(10.0f, 0, 0);
		this.earChainR[2].localEulerAngles = new Vector3(14.60f, 0, 0);
		
	}
}
