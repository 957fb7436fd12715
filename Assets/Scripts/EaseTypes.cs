/*
 * Serializable list of easing curve names: quad, cubic, linear, bounce, back.
 */
using UnityEngine;

[System.Serializable]
public enum EaseTypes {
	QuadOut,
	QuadIn,
	QuadInOut,
	CubicOut,
	CubicIn,
	Linear,
	BounceOut,
	BackOut,
}
