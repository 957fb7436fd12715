/*
 * Serializable animation kinds, either moving up and down or rotating.
 */
using UnityEngine;

[System.Serializable]
public enum AnimType {
	UpAndDown,
	Rotate,
}
