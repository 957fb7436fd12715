/*
 * Serializable gate instructions: four directions, none, invalid, or gate failure.
 */
using UnityEngine;

[System.Serializable]
public enum GateInstructionType {
	Left,
	Up,
	Right,
	Down,
	None,
	Invalid,
	GateFailure,
}
