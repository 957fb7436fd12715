/*
 * Serializable record of a fruit's origin transform, initial local pose and scale, and world
 * position.
 */
using System;
using UnityEngine;

[Serializable]
public class RespawnFruitData
{
	public Transform originTransform;
	public Vector3 initLocalPos;
	public Vector3 initLocalEulerAngles;
	public Vector3 initLocalScale;
	public Vector3 initWorldPos;
	
	public RespawnFruitData()
	{
	}
	
}
