/*
 * Drives a set of halo lights in time with background music. Start pairs each halo object with its
 * Light and with a colour chosen by the object's name. It then runs flicker2, which re-rolls every
 * halo on each music interval while the main camera is at least 25 units from x = 0. flicker1 is a
 * fixed three-group cycle that this class does not start itself. swapGenericMusic passes
 * christmasMusic on to the main camera.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class ChristmasLights : MonoBehaviour {

	public AudioClip christmasMusic;

	public GameObject[] halos;

	private GameObject[] group1;
	private GameObject[] group2;
	private GameObject[] group3;

	private Light[] lights;
	private bool[] enabledValues;
	public Color turqColor;
	public Color redColor;
	public Color yellowColor;
	public Color greenColor;
	private Color[] colors;

	public float bgMusicBPM = 103;
	
	public void Awake(){
	}

	public void Start(){
		// UnityScript arrays are grown with Push and then turned into typed arrays. lights[i]
		// always belongs to halos[i]. colors[i] lines up with halos[i] only when every halo is
		// named Green, Red, Yellow or Turq.
		var lightsList = new UnityScript.Lang.Array();
		var colorsList = new UnityScript.Lang.Array();

		Light haloLight;
		foreach (var go in halos){
			haloLight = go.GetComponent<Light>();
			lightsList.Push(haloLight);

			if (go.name == "Green"){
				colorsList.Push(greenColor);
			}else if (go.name == "Red"){
				colorsList.Push(redColor);
			}else if (go.name == "Yellow"){
				colorsList.Push(yellowColor);
			}else if (go.name == "Turq"){
				colorsList.Push(turqColor);
			}
		}
		lights = lightsList.ToBuiltin(typeof(Light)) as Light[];
		colors = colorsList.ToBuiltin(typeof(Color)) as Color[];

		// Every entry starts false, so the first pass of flicker2 only changes halos whose roll
		// comes up enabled.
		enabledValues = new bool[halos.GetLength(0)];

		StartCoroutine(flicker2());
	}

	/// <summary>
	/// Lights one group at a time and switches groups every 0.9 s. With i = 0, 1, 2, 3 the lit
	/// group is group1, group2, group3, then group1 again.
	/// </summary>
	public IEnumerator flicker1(){
		var i=0;
		Component halo = null;
		while(true){
			var litGroup = i % 3;
			if(litGroup==0){
				foreach (var go in group1){
					// The Halo component is looked up by its name, and its enabled property is set
					// through reflection.
					halo = go.GetComponent("Halo");
					halo.GetType().GetProperty("enabled").SetValue(halo, true, null);
				}
				foreach (var go in group2){
					halo = go.GetComponent("Halo");
					halo.GetType().GetProperty("enabled").SetValue(halo, false, null);
				}
				foreach (var go in group3){
					halo = go.GetComponent("Halo");
					halo.GetType().GetProperty("enabled").SetValue(halo, false, null);
				}
			}
			else if(litGroup==1){
				foreach (var go in group1){
					halo = go.GetComponent("Halo");
					halo.GetType().GetProperty("enabled").SetValue(halo, false, null);
				}
				foreach (var go in group2){
					halo = go.GetComponent("Halo");
					halo.GetType().GetProperty("enabled").SetValue(halo, true, null);
				}
				foreach (var go in group3){
					halo = go.GetComponent("Halo");
					halo.GetType().GetProperty("enabled").SetValue(halo, false, null);
				}
			}
			else{
				foreach (var go in group1){
					halo = go.GetComponent("Halo");
					halo.GetType().GetProperty("enabled").SetValue(halo, false, null);
				}
				foreach (var go in group2){
					halo = go.GetComponent("Halo");
					halo.GetType().GetProperty("enabled").SetValue(halo, false, null);
				}
				foreach (var go in group3){
					halo = go.GetComponent("Halo");
					halo.GetType().GetProperty("enabled").SetValue(halo, true, null);
				}
			}
			i++;
			yield return new WaitForSeconds(0.9f);
		}
	}

	public IEnumerator flicker2(){
		var musicCamera = Camera.main.transform;
		// This gives two beats per step. At the default 103 BPM that is 60/103*2 ≈ 1.165 s.
		var bpmDuration = 60/bgMusicBPM * 2;
		Component halo;
		bool targetEnabled;

		while(true){
		
			// Re-rolls happen only while the camera is at least 25 units from x = 0 on either
			// side. Elsewhere the halos keep their last state.
			if (Mathf.Abs(musicCamera.position.x) >= 25){
				for (var i = 0; i < halos.Length; i++){
					// Each halo has about a 70% chance to be lit on each step.
					targetEnabled = UnityEngine.Random.Range(0f,1f) > 0.3f;

					//Change color and range of lights if necessary
					if (targetEnabled != enabledValues[i]){
						halo = halos[i].GetComponent("Halo");
						halo.GetType().GetProperty("enabled").SetValue(halo, targetEnabled, null);

						if (targetEnabled){
							lights[i].range = 0.2f;
							lights[i].color = Color.white;
						}else{
							lights[i].range = 0.1f;
							lights[i].color = colors[i];
						}
					}

					enabledValues[i] = targetEnabled;
				}
			}

			yield return new WaitForSeconds(bpmDuration);
		}
	}

	/// <summary>
	/// Hands the Christmas clip to the main camera's swapGenericMusic handler.
	/// </summary>
	public void swapGenericMusic(){
		Camera.main.SendMessage("swapGenericMusic",christmasMusic);
	}
}
