/*
 * Destroys its own object in Start. A finger lifted on it as a button sends nextDayImmediately to
 * the object tagged GameData.
 */
using System;
using UnityEngine;

[Serializable]
public class NextDayButton : MonoBehaviour
{
	public virtual void Start()
	{
		UnityEngine.Object.Destroy(gameObject);
	}

	public virtual void OnFingerUpAsButton()
	{
		GameObject.FindGameObjectWithTag("GameData").SendMessage("nextDayImmediately");
	}
}
