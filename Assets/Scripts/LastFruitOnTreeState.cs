/*
 * Serializable state of the last fruit: undefined, plucked, ripe, not ripe.
 */
using UnityEngine;

[System.Serializable]
public enum LastFruitOnTreeState {
	Undefined,
	Plucked,
	Ripe,
	NotRipe,
}
