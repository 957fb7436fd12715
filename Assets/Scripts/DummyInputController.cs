/*
 * Each frame while input is enabled, a Fire1 press is turned into a tap: the Button-tagged
 * GUITextures under the mouse are hit-tested, and the hit object receives OnFingerUpAsButton.
 * inputEnabled switches this polling on and off.
 */
using UnityEngine;

[System.Serializable]
public class DummyInputController : MonoBehaviour{
	
	private GameObject tappedButton;
		private bool readInput;
	
	public DummyInputController() {
		readInput = true;
	}

	
	public virtual void Start ()
	{}
	
	public virtual void Update (  )
	{
		if((readInput && Input.GetButtonDown("Fire1")))
		{
			tappedButton = tappedOnButton("Button");
			if(tappedButton != null)
			tappedButton.SendMessage("OnFingerUpAsButton");
		}
		
	}
	
	public virtual GameObject tappedOnButton ( string tag  )
	{
		GameObject nearestButton = null;
		GameObject[] buttons = GameObject.FindGameObjectsWithTag(tag);
		
		Vector2 inputPosition = Input.mousePosition;
		GameObject button;
		int i = 0;
		GameObject[] buttonArray = buttons;
		for(int buttonCount = buttonArray.Length; i < buttonCount; ++i){
			button = buttonArray[i];
			if(((GUITexture)button.GetComponent(typeof(GUITexture))).HitTest(inputPosition))
			{
				if(nearestButton != null)
				{
					// Among overlapping hits the button with the largest world z wins, the earlier
					// one is kept on a tie, and null comes back when nothing is hit, so Update
					// sends no message.
					if((button.transform.position.z > nearestButton.transform.position.z))
					{
						nearestButton = button;
					}
				}
				else
				{
					nearestButton = button;
				}
			}
			
		}
		return nearestButton;
	}
	
	public virtual void inputEnabled ( bool b  )
	{
		readInput = b;
	}
}
