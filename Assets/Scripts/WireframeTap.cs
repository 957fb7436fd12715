/*
 * On a button tap, records which image the IAP menu should show first and forwards the tap to the
 * first Button-tagged object named IAPUIButton.
 */
using UnityEngine;

[System.Serializable]
public class WireframeTap : MonoBehaviour{
	
	public int menuImageIndex;
	
	public virtual void OnFingerUpAsButton ()
	{
		IAPMenuButton.firstImageToDisplay = menuImageIndex;
		
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		
		for(int i = 0; i < buttons.Length; ++i){
			GameObject uibutton = buttons[i];
			if(uibutton.name == "IAPUIButton")
			{
				uibutton.SendMessage("OnFingerUpAsButton");
				break;
			}
			
		}
		
	}
}
