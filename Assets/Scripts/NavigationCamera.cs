using UnityEngine;

// The camera a Navigation strip hangs from (the old dialogue layer): hands the strip its limits from the items it
// holds, sets their textures' filtering as the strip moves or rests, and passes a tap on to the item under it.
[System.Serializable]
public class NavigationCamera : MonoBehaviour
{
	public Navigation navigation;

	public virtual void Start()
	{
		Camera cam = GetComponent<Camera>();
		// An orthographic size is half the view height, so the view width is 2 × size × aspect;
		// size 5 on a 16:9 screen gives about 17.8 units.
		float viewWidth = 2f * cam.orthographicSize * Screen.width / Screen.height;
		Bounds items = new Bounds(navigation.transform.position, Vector3.zero);
		foreach (Renderer item in navigation.GetComponentsInChildren<Renderer>())
			items.Encapsulate(item.bounds);
		float startX = navigation.transform.localPosition.x;
		// The strip can move from its start x down by however much the items are wider than the
		// view; if they are narrower, the second limit lies above startX.
		navigation.setLimits(new Vector2(startX, startX - (items.size.x - viewWidth)));
	}

	public virtual void changeTextureFilterMode(FilterMode filterMode)
	{
		foreach (Renderer item in navigation.GetComponentsInChildren<Renderer>())
			if (item.material.mainTexture != null)
				item.material.mainTexture.filterMode = filterMode;
	}

	public virtual void tappedItem(float worldX)
	{
		foreach (Transform item in navigation.transform)
		{
			Renderer itemRenderer = item.GetComponent<Renderer>();
			// The tap hits an item when its world x lies within the renderer bounds, edges
			// included; every item overlapping that x gets the message.
			if (itemRenderer != null && worldX >= itemRenderer.bounds.min.x && worldX <= itemRenderer.bounds.max.x)
				item.SendMessage("OnFingerUpAsButton");
		}
	}
}
