using UnityEngine;

// The holder of the old dialogue layer's purchase dialogue, which MakeInAppPurchaseButton asks by name: it opens the
// ParentGateIAP dialogue for the product the player wants.
[System.Serializable]
public class IAPDialoguesPrefabsHolder : MonoBehaviour
{
	public GameObject parentGatePrefab;

	public virtual void userWantsInAppPurchase(string iapName)
	{
		// The name is set on the static field before instantiating, so the new gate can already
		// read it.
		ParentGateIAP.iapName = iapName;
		Instantiate(parentGatePrefab);
	}
}
