using UnityEngine;

[System.Serializable]
public enum ToyBoxState {
	Closed,
	Open,
}
