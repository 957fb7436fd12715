/*
 * Modal quit confirmation: while enabled it freezes game time and blocks camera input, and it
 * scales its panel in. Yes quits the application, and a background tap closes the dialogue once a
 * new press has been counted. Disabling it restores time and input.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class ExitDialogue : MonoBehaviour
{

	public RectTransform mainPanel;
	public Image fadeImage;
	public Text promptText;
	public Text yesText;
	public Text noText;

	public int pointerDowns;

	// Use this for initialization
	public virtual void Start()
	{
		promptText.text = Localization.GetLocalizedString("ExitPrompt");
		yesText.text = Localization.GetLocalizedString("Yes");
		noText.text = Localization.GetLocalizedString("No");
	}
	
	public virtual void OnEnable()
	{
		// Touches already down when the dialogue opens are counted as negative, so the opening
		// touch cannot close it. With one touch held this starts at 0, and one DetectPointerDown
		// is needed before fadeTapped closes. With no touches it starts at 1.
		pointerDowns = -Input.touchCount + 1;

		Camera.main.SendMessage("enableInput", false);

		Time.timeScale = 0;
		StartCoroutine(animateIn());
	}

	public virtual void Update()
	{
	
	}

	public virtual void yesTapped()
	{
		StartCoroutine(quitApp());
	}

	public virtual IEnumerator quitApp()
	{
		Time.timeScale = 1.0f;
		// Time is unfrozen first because WaitForSeconds runs on scaled time and would never finish
		// with timeScale at 0.
		yield return new WaitForSeconds(0.1f);
		print("Application Quit");
		Application.Quit();
	}

	public virtual void DetectPointerDown()
	{
		Debug.LogWarning("DetectPointerDown, Input.touchCount: " + Input.touchCount);
		pointerDowns++;
	}

	public virtual void fadeTapped()
	{
		if(pointerDowns > 0)
		{
			Time.timeScale = 1.0f;
			gameObject.SetActive(false);
		}
	}
	public virtual void OnDisable()
	{
		Time.timeScale = 1.0f;

		Camera.main.SendMessage("enableInput", true);
	}

	public virtual IEnumerator animateIn()
	{
		float time = 0;
		float initTime = Time.realtimeSinceStartup;
		Vector3 startScale = Vector3.one*0.75f;
		Vector3 changeInScale = Vector3.one-startScale;
		float duration = 0.3f;
		
		while(time < duration)
		{
			mainPanel.localScale = Tween.BackOut(time,startScale,changeInScale,duration);
			time = Time.realtimeSinceStartup - initTime;
			
			yield return null;
		}
		mainPanel.localScale = Vector3.one;

	}

}
