/*
 * Sizes a rounded rectangle mesh and its BoxCollider to a fraction of the UI dialogue camera's
 * view, scales an optional icon, reparents listed transforms and then pops the shape in with an
 * overshooting scale. A finger-up on it is forwarded to the parent as blueBGTapped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class RoundedBlueSquare : MonoBehaviour
{
	public Vector2 size = new Vector2(0.9f, 0.55f);
	public GameObject iconGO;
	public Vector3 iconSize = new Vector3(1f, 1f, 1f);
	public Transform[] futureChildren;
	private Vector3 targetLocalScale;

	public virtual void Start() {
		float cameraSize = GameObject.FindWithTag("UIDialogueCamera").GetComponent<Camera>().orthographicSize;
		// orthographicSize is half the view height, so the scale is a third of the view height;
		// with orthographicSize 5 it is 10/3, about 3.33.
		transform.localScale = Vector3.one * 0.33333334f * cameraSize * 2;
		targetLocalScale = transform.localScale;
		Vector3 intendedWorldSize = new Vector3(cameraSize * 2 * size.x, cameraSize * 2 * size.y, 1f);
		Vector3 currentScale = transform.localScale;
		// With orthographicSize 5 the intended size is 9 by 5.5 world units, giving local sizes of
		// 2.7 by 1.65; the z value is replaced by 0.1 below so the collider is flat.
		Vector3 colSize = new Vector3(intendedWorldSize.x / currentScale.x, intendedWorldSize.y / currentScale.y, intendedWorldSize.x / currentScale.z);
		BoxCollider col = GetComponent<BoxCollider>();
		col.size = colSize;
		Vector3 flatSize = col.size;
		flatSize.z = 0.1f;
		col.size = flatSize;
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;

		List<int> leftVerts = new List<int>();
		List<int> rightVerts = new List<int>();
		List<int> topVerts = new List<int>();
		List<int> bottomVerts = new List<int>();
		// Each vertex goes into one horizontal half and one vertical half; a coordinate of exactly
		// zero counts as right or top.
		for (int i = 0; i < vertices.Length; i++)  {
			if (vertices[i].x < 0)
				leftVerts.Add(i);
			else
				rightVerts.Add(i);
			if (vertices[i].y < 0)
				bottomVerts.Add(i);
			else
				topVerts.Add(i);
		}

		Vector3 rightCentre = Vector3.zero;
		foreach (int k in rightVerts)
			rightCentre += vertices[k];
		rightCentre /= rightVerts.Count;
		List<int> rightOuter = new List<int>();
		foreach (int k in rightVerts)  {
			// Vertices at or beyond the mean x of the right half form the outer edge; the top test
			// below uses strictly greater.
			if (vertices[k].x >= rightCentre.x)
				rightOuter.Add(k);
		}

		Vector3 topCentre = Vector3.zero;
		foreach (int k in topVerts)
			topCentre += vertices[k];
		topCentre /= topVerts.Count;
		List<int> topOuter = new List<int>();
		foreach (int k in topVerts)  {
			if (vertices[k].y > topCentre.y)
				topOuter.Add(k);
		}

		// Each half is moved outward by the same amount, which keeps the corner shapes. For an
		// outer x of 0.5 and colSize.x of 2.7 the shift is 0.85, so the edges move to ±1.35 and
		// the width becomes 2.7, matching the collider.
		float xTranslation = vertices[rightOuter[0]].x * colSize.x - vertices[rightOuter[0]].x;
		float yTranslation = vertices[topOuter[0]].y * colSize.y - vertices[topOuter[0]].y;
		foreach (int k in leftVerts)
			vertices[k].x = vertices[k].x - xTranslation;
		foreach (int k in rightVerts)
			vertices[k].x = vertices[k].x + xTranslation;
		foreach (int k in topVerts)
			vertices[k].y = vertices[k].y + yTranslation;
		foreach (int k in bottomVerts)
			vertices[k].y = vertices[k].y - yTranslation;
		// mesh.vertices returns a copy, so the edited array has to be assigned back.
		mesh.vertices = vertices;

		bool hasIcon = iconGO != null;
		if (hasIcon)  {
			// The icon is a sixth of the view height times iconSize, and a BuyAll texture makes it
			// 1.25 times larger.
			iconGO.transform.localScale = iconSize * 0.16666667f * cameraSize * 2;
			bool isBuyAllIcon = iconGO.GetComponent<Renderer>().material.mainTexture != null && iconGO.GetComponent<Renderer>().material.mainTexture.name == "BuyAll";
			if (isBuyAllIcon)
				iconGO.transform.localScale = iconGO.transform.localScale * 1.25f;
		}
		// The transforms are reparented after the final scale is set, so they follow the pop-in
		// animation.
		foreach (Transform child in futureChildren)
			child.parent = transform;
		StartCoroutine(animateIn());
	}

	public virtual IEnumerator animateIn() {
		float time = 0f;
		float duration = 0.3f;
		Vector3 targetValue = targetLocalScale;
		// The shape starts at 75% of its target and eases to full size over 0.3 seconds of real
		// time.
		Vector3 startValue = targetValue * 0.75f;
		Vector3 changeInValue = targetValue - startValue;
		float initTime = Time.realtimeSinceStartup;
		while (time <  duration)  {
			transform.localScale = BackOut(time, startValue, changeInValue, duration);
			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}
		transform.localScale = targetValue;
	}

	public virtual void OnFingerUp() { transform.parent.gameObject.SendMessage("blueBGTapped"); }

	/// <summary>
	/// This is an ease-out with overshoot: it returns b at t=0 and b+c at t=d, and goes past b+c in
	/// between.
	/// </summary>
	public virtual float BackOut(float t, float b, float c, float d) {
		t = t / d - 1;
		return c * (t * t * (2.70158f * t + 1.70158f) + 1) + b;
	}

	public virtual Vector3 BackOut(float t, Vector3 b, Vector3 c, float d) {
		t = t / d - 1;
		return c * (t * t * (2.70158f * t + 1.70158f) + 1) + b;
	}
}
