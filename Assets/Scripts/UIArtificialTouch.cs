using UnityEngine;
using System;

/// <summary>
/// Serializable record holding the fields of Unity's Touch plus a world-space position.
/// </summary>
[Serializable]
public class UIArtificialTouch
{
	public Vector2 deltaPosition;
	public float deltaTime;
	public int fingerId;
	public TouchPhase phase;
	public Vector2 position;
	public Vector2 rawPosition;
	public int tapCount;
	public Vector3 worldPosition;
}
