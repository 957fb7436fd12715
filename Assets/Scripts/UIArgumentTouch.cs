/*
 * Bundles a UIArtificialTouch with a 2D delta in one serializable object.
 */
using UnityEngine;
using System;

[Serializable]
public class UIArgumentTouch
{
	public UIArtificialTouch touch;
	public Vector2 delta;
}
