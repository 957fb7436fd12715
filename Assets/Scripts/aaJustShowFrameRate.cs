using UnityEngine;
using System.Collections;

/// <summary>
/// Every half second, shows FPS on this object's GUIText from one frame's delta; a delta of 0.02 s
/// shows 50.
/// </summary>
public class aaJustShowFrameRate : MonoBehaviour {
	
	int fps;

	// Use this for initialization
	public virtual void Start () {
		StartCoroutine("showFPS");
	}

	public virtual IEnumerator showFPS(){
		GUIText guiText = GetComponent<GUIText>();
		while(true){
			fps = Mathf.RoundToInt(1/Time.deltaTime);
			guiText.text = "FPS: " + fps;
			yield return new WaitForSeconds(0.5f);
		}
	}

}
