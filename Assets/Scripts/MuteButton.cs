/*
 * Mute toggle on a renderer: it shows pressed or released textures that match the current mute
 * state. A completed tap flips GameData.muteMusic, saves it as the MuteMusic preference and tells
 * the main camera to reapply the music settings.
 */
using UnityEngine;

[System.Serializable]
public class MuteButton : MonoBehaviour
{
	public Texture2D muteOffTexture;
	public Texture2D muteOffTextureDown;
	public Texture2D muteOnTexture;
	public Texture2D muteOnTextureDown;

	public GameObject checkMuteSettingDialoguePrefab;


	public virtual void Start()
	{
		if (GameData.muteMusic)
			GetComponent<Renderer>().material.mainTexture = muteOnTexture;
		else
			GetComponent<Renderer>().material.mainTexture = muteOffTexture;

	}
	public virtual void OnFingerDown()
	{
		// The down textures are chosen by the current state, and OnFingerUp puts the matching up
		// texture back.
		if (GameData.muteMusic)
			GetComponent<Renderer>().material.mainTexture = muteOnTextureDown;
		else
			GetComponent<Renderer>().material.mainTexture = muteOffTextureDown;
	}
	public virtual void OnFingerUp()
	{
		if (GameData.muteMusic)
			GetComponent<Renderer>().material.mainTexture = muteOnTexture;
		else
			GetComponent<Renderer>().material.mainTexture = muteOffTexture;
	}

	public virtual void OnFingerUpAsButton()
	{
		if (GameData.muteMusic)
		{
			// unmute
			GameData.muteMusic = false;
			GetComponent<Renderer>().material.mainTexture = muteOffTexture;


			// Unmuting opens a check-settings dialogue under the object tagged UIDialogueCamera,
			// set at local z 5 after parenting, and passes it to that object's hide handler.
			var dialoguePanel = GameObject.FindWithTag ("UIDialogueCamera");

			var mutePanel = Instantiate(checkMuteSettingDialoguePrefab);
			mutePanel.transform.parent = dialoguePanel.transform;
			mutePanel.transform.localPosition = new Vector3(0,0,5);

			dialoguePanel.SendMessage("hide",mutePanel);
		}
		else
		{
			// mute
			GameData.muteMusic = true;
			GetComponent<Renderer>().material.mainTexture = muteOnTexture;
		}


		// save toggle change...
		if (GameData.muteMusic) 
			PlayerPrefs.SetInt("MuteMusic", 1);
		else 
			PlayerPrefs.SetInt("MuteMusic", 0);

		// apply mute settings
		Camera.main.SendMessage("musicSettingsChanged");
	}
}
