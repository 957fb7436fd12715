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
		base.transform.parent = null;
		positionInToyBox = base.transform.position;
		rotationInBox = Geometry.EulerAnglesToHumanAngles(base.transform.eulerAngles);
		toyBoxlid = GameObject.FindGameObjectWithTag("ToyBox");
	}

	public virtual void readLidOpenProgress(float lidAngleProgress)
	{
		float z = 1f;
		float MaxAngle = 140f;
		float MinAngle = 160f;
		int sign = (int)z;
		for (int i = 1; i < UnityScript.Lang.Extensions.get_length((System.Array)chain); i++)
		{
			float angle = (float)sign * Tween.Linear(lidAngleProgress, MinAngle, MaxAngle - MinAngle, 1f);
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
