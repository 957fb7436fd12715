/*
 * Serializable choice of where a drag starts: box or ceiling.
 */
using UnityEngine;

[System.Serializable]
public enum DraggingFrom {
	Box,
	Ceiling,
}
