using UnityEngine;

/// <summary>
/// Told by the bookshelf (ElmeRoUI) when a parent has passed the gate for a product, when one is in the scene.
/// </summary>
public class AutoBookshelfLauncher : MonoBehaviour {

	/// <summary>
	/// Only logs. itemDesc is dereferenced, so it must not be null.
	/// </summary>
	public void GatePassed(BookshelfItemDesc itemDesc) {
		Debug.Log("Bookshelf gate passed for " + itemDesc.product);
	}
}
