/*
 * Places a square GUITexture button relative to its anchor, with posIndex shifting it left by one
 * button plus a gap. Start sizes it, hides it and keeps it across scene loads. appear fades it in
 * and tags it "Button", and hide clears both. A finger released on it spawns menuPrefab. punch
 * scales the button around its centre, and punchID lets a newer punch cancel an older one.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CornerUIButton : MonoBehaviour {
	public int posIndex;
	public GameObject menuPrefab;
	private GUITexture guitexture;
	private float buttonHeight;
	private int punchID;

	public void Awake(){
		guitexture = GetComponent<GUITexture>();
	}

	public void Start(){
		// The side is 10.42% of screen height and 1.75 times that below 650 px. A 1080 px screen
		// gives about 112.5 px, and a 600 px screen gives 62.5*1.75 ≈ 109.4 px.
		buttonHeight = 0.1042f * Screen.height;
		if(Screen.height < 650){
			buttonHeight *= 1.75f;
		}
		float buttonOffset = buttonHeight * 0.16f;
		// Negative offsets put the square left of and below the anchor. Each posIndex step moves
		// it a further buttonHeight + offset/2 to the left.
		guitexture.pixelInset = new Rect(-buttonHeight - buttonOffset - posIndex * (buttonHeight + buttonOffset * 0.5f), -buttonHeight - buttonOffset * 0.5f,
			 buttonHeight,buttonHeight);
		Color color = guitexture.color;
		color.a = 0;
		guitexture.color = color;
		DontDestroyOnLoad(gameObject);
		print("Button magic - Start");
	}
	
	public IEnumerator appear(){
		print("Button magic - Appear");
		float buttonOffset = buttonHeight * 0.16f;
		guitexture.pixelInset = new Rect(-buttonHeight - buttonOffset - posIndex * (buttonHeight + buttonOffset * 0.5f), -buttonHeight - buttonOffset * 0.5f,
			 buttonHeight,buttonHeight);

		float t = Time.deltaTime;
		float startValue = guitexture.color.a;
		Color color;
		while (t < 0.5f){
			color = guitexture.color;
			// Alpha rises by 0.5 from its current value over 0.5 s and is then set to exactly 0.5.
			color.a = Tween.Linear(t, startValue, 0.5f, 0.5f);
			guitexture.color = color;
			t += Time.deltaTime;
			yield return null;
		}
		color = guitexture.color;
		color.a = 0.5f;
		guitexture.color = color;
		gameObject.tag = "Button";
	}

	public void hide(){
		Color color = guitexture.color;
		color.a = 0;
		guitexture.color = color;
		gameObject.tag = "Untagged";
	}

	public void OnFingerDown(){}

	public void OnFingerUp(){}

	public void OnFingerUpAsButton(){
		// A new menu is instantiated on every release over the button.
		Instantiate(menuPrefab);
	}

	public IEnumerator punch(){
		punchID++;
		int internalID = punchID;

		// The height is recomputed here because a cancelled punch can leave buttonHeight at a
		// scaled value. Without this, sizes would drift with each punch.
		buttonHeight = 0.1042f * Screen.height;
		if(Screen.height < 650){
			buttonHeight *= 1.75f;
		}

		float buttonOffset = buttonHeight * 0.16f;
		guitexture.pixelInset = new Rect(-buttonHeight - buttonOffset - posIndex * (buttonHeight + buttonOffset * 0.5f), -buttonHeight - buttonOffset * 0.5f,
			 buttonHeight,buttonHeight);
		
		// The centre point stays fixed, so every later inset grows or shrinks around it.
		Vector2 centerPoint = new Vector2(-buttonHeight - buttonOffset - posIndex * (buttonHeight + buttonOffset * 0.5f) + buttonHeight * 0.5f,
								-buttonHeight * 0.5f - buttonOffset * 0.5f);

		float startButtonHeight = buttonHeight;
		// The button first grows toward 1.3 times its size, resets, then shrinks toward 0.9 times
		// and resets again. Each phase loops for 0.2 s with a 0.1 s tween duration.
		float changeInHeight = buttonHeight * 1.3f - startButtonHeight;
		float time = Time.deltaTime;
		float duration = 0.2f;
		while(time < duration && punchID == internalID){
			buttonHeight = Tween.QuadOut(time, startButtonHeight, changeInHeight, duration * 0.5f);
			guitexture.pixelInset = new Rect(centerPoint.x - buttonHeight*0.5f, centerPoint.y - buttonHeight * 0.5f, buttonHeight, buttonHeight);

			time += Time.deltaTime;
			yield return null;
		}
		if(punchID == internalID){
			buttonHeight = startButtonHeight;
			guitexture.pixelInset = new Rect(centerPoint.x - buttonHeight*0.5f, centerPoint.y - buttonHeight * 0.5f, buttonHeight, buttonHeight);

			time = 0;
			startButtonHeight = buttonHeight;
			changeInHeight = buttonHeight * 0.9f - startButtonHeight;
			while(time < duration && punchID == internalID){
				buttonHeight = Tween.QuadOut(time, startButtonHeight, changeInHeight, duration * 0.5f);
				guitexture.pixelInset = new Rect(centerPoint.x - buttonHeight*0.5f, centerPoint.y - buttonHeight * 0.5f, buttonHeight, buttonHeight);

				time += Time.deltaTime;
				yield return null;
			}
			if(punchID == internalID){
				buttonHeight = startButtonHeight;
				guitexture.pixelInset = new Rect(centerPoint.x - buttonHeight*0.5f, centerPoint.y - buttonHeight * 0.5f, buttonHeight, buttonHeight);
			}
		}
	}
}
