/*
 * Spins each cog about its Y axis at its matching speed, in degrees per second.
 */
using UnityEngine;

[System.Serializable()] public class HoleCogAnimations : MonoBehaviour {

	public Transform[] cogs;
	public float[] speeds;

	public void Start(){

	}

	public void Update(){
		for(int i = 0; i < cogs.Length; i++)
			cogs[i].Rotate(0, speeds[i] * Time.deltaTime, 0);
	}

}
