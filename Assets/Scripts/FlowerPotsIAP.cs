using UnityEngine;

[System.Serializable]
public class FlowerPotsIAP : MonoBehaviour
{
	public GameObject[] seedTargets;

	public virtual void Start ()
	{
		GameObject fs = GameObject.Find ("FlowersAndSeeds");
		FlowersAndSeeds fas = fs.GetComponent<FlowersAndSeeds>();
		fas.addSeedTargets (seedTargets);
		StartCoroutine (fas.loadGarden ());
	}
}
