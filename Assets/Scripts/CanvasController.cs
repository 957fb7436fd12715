using UnityEngine;

/// <summary>
/// Sits on the interface's canvas and tells the size the canvas is laid out at (its RectTransform's size).
/// </summary>
public class CanvasController : MonoBehaviour {

	/// <summary>
	/// Static, so the size comes from the last canvas whose Awake ran; read it only after Awake.
	/// </summary>
	public static Vector2 CanvasSize;

	void Awake() {
		CanvasSize = GetComponent<RectTransform>().sizeDelta;
	}
}
