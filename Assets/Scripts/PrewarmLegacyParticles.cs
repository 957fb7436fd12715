/*
 * Advances the attached legacy particle emitter five seconds on start.
 */
using UnityEngine;

[System.Serializable]
public class PrewarmLegacyParticles : MonoBehaviour {
	
	public void  Start (){
		GetComponent<ParticleEmitter>().Simulate(5f);
	}
}
