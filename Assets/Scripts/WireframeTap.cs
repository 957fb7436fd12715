using UnityEngine;

[System.Serializable]
public class WireframeTap : MonoBehaviour{
	
	public int menuImageIndex;
	
	public virtual void OnFingerUpAsButton ()
	{
		IAPMenuButton.firstImageToDisplay = menuImageIndex;
		
		GameObject[] buttons = null;
		
		buttons = GameObject.FindGameObjectsWithTag("Button");
		
		GameObject uibutton;
		int i = 0;
		GameObject[] buttonArray = buttons;
		for(int buttonCount = ((GameObject[])buttonArray).Length; i < buttonCount; ++i){
			uibutton = ((GameObject)(buttonArray[i]));
			if((uibutton.name == "IAPUIButton"))
			{
				uibutton.SendMessage("OnFingerUpAsButton");
				break;
			}
			
		}
		
	}
}
