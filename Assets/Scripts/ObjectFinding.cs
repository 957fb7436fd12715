/*
 * Scene and array lookups that each scan linearly and return the first match. Where nothing can
 * match, they return null or -1.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ObjectFinding  {

	public static GameObject FindInChildren (GameObject go, string name){
		// This covers go itself and its active descendants, since each has a Transform. The first
		// exact name match wins.
		Component[] array =  go.GetComponentsInChildren (typeof(Transform));
		foreach (var item in array) {
			if (item.gameObject.name == name) {
				return item.gameObject;
			}
		}
		return null;
	}

	public static Transform FindTransformInChildren (GameObject go, string name){
		Component[] array = go.GetComponentsInChildren (typeof(Transform));
		foreach (var item in array) {
			if (item.gameObject.name == name) {
				return item.gameObject.transform;
			}
		}
		return null;
	}

	public static GameObject[] FindGameObjectsWithLayer (int layer) {
		// FindObjectsOfType returns only active objects. No match returns null rather than an
		// empty array.
		GameObject[] goArray = (GameObject[])Object.FindObjectsOfType(typeof(GameObject));
		List<GameObject> goList = new List<GameObject>();
		
		
		for (int i = 0; i < goArray.Length; i++) {
			if (goArray[i].layer == layer) {
				goList.Add(goArray[i]);
			}
		}
		
		if (goList.Count == 0) {
			return null;
		}
		
		return goList.ToArray ();
	}


	// 'Returns' the top level parent of a transform:
	public static Transform FindTopParent(Transform t){
		Transform res = t;
		while(res.parent != null){
			res = res.parent;
		}
		return res;
	}

	public static int IndexOf(GameObject go, GameObject[] array){
		for (int i = 0; i < array.Length; i++) {
			if(go == array[i]) return i;
		}
		return -1;
	}

	public static int IndexOf(int n, int[] array){
		for (int i = 0; i < array.Length; i++) {
			if(n == array[i]) return i;
		}
		return -1;
	}

}
