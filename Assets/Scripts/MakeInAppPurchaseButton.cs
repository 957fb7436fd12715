/*
 * Purchase button that sends its product name to the IAP dialogue holder object, then asks its
 * topmost ancestor to close through fadeTapped. It can also show text and load its icon by product
 * name.
 */
using UnityEngine;

[System.Serializable]
public class MakeInAppPurchaseButton : MonoBehaviour
{

	public string iapName;
	public TextMesh textMesh;
	public Renderer iconRenderer;

	public virtual void OnFingerUpAsButton()
	{
		GameObject.Find("IAPDialoguesPrefabsHolder").SendMessage("userWantsInAppPurchase",iapName);

		var aParent = transform.parent;
		while(aParent.parent != null)
		{
			aParent = aParent.parent;
		}
		
		aParent.SendMessage("fadeTapped");
	}

	public virtual void displayText(string textToDisplay)
	{
		textMesh.text = textToDisplay;
	}

	public virtual void loadIcon()
	{
		var texture = (Texture2D)Resources.Load("IAPIcons/New/" + iapName, typeof(Texture2D));
		iconRenderer.material.mainTexture = texture;
	}

}
