/*
 * Serializable set of ambient music choices: sleep, generic and water.
 */
using UnityEngine;

[System.Serializable]
public enum AmbientMusic {
	Sleep,
	Generic,
	Water,	
}
