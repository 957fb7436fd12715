/*
 * Registers this pot's seed targets with the scene's "FlowersAndSeeds" object, then starts its
 * loadGarden coroutine.
 */
using UnityEngine;

[System.Serializable]
public class FlowerPotsIAP : MonoBehaviour
{
	public GameObject[] seedTargets;

	public virtual void Start ()
	{
		FlowersAndSeeds flowersAndSeeds = GameObject.Find ("FlowersAndSeeds").GetComponent<FlowersAndSeeds>();
		flowersAndSeeds.addSeedTargets (seedTargets);
		StartCoroutine (flowersAndSeeds.loadGarden ());
	}
}
