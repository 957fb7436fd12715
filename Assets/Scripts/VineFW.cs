/*
 * A simpler vine stays in the toy box. It records its box pose at start. Its links alternate
 * between ±160 degrees (lid progress 0) and ±140 degrees, bending toward 140 as the progress
 * passed in rises toward 1.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class VineFW : MonoBehaviour
{
	public GameObject[] chain;

	private Vector3 positionInToyBox;

	private Vector3 rotationInBox;

	private GameObject toyBoxlid;

	public virtual void Start()
	{
		transform.parent = null;
		positionInToyBox = transform.position;
		rotationInBox = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
		toyBoxlid = GameObject.FindGameObjectWithTag("ToyBox");
	}

	public virtual void readLidOpenProgress(float lidAngleProgress)
	{
		float MaxAngle = 140f;
		float MinAngle = 160f;
		int sign = 1;
		// Unlike Vine, this applies regardless of state; link 0 is skipped.
		for (int i = 1; i < chain.Length; i++)
		{
			float angle = sign * Tween.Linear(lidAngleProgress, MinAngle, MaxAngle - MinAngle, 1f);
			Vector3 eulerAngles = chain[i].transform.localEulerAngles;
			eulerAngles.z = angle;
			chain[i].transform.localEulerAngles = eulerAngles;
			sign *= -1;
		}
	}

	public virtual void Main()
	{
	}
}
