/*
 * Component holding a single music clip name as a public string.
 */
using System;
using UnityEngine;

[Serializable]
public class MusicClipNameHolder : MonoBehaviour
{
	public string musicClipName;

	public MusicClipNameHolder()
	{
	}

	public virtual void Main()
	{
	}
}
