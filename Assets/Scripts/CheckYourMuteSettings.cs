/*
 * Shows a localized unmute message and, each time the object is enabled, pops it in by scaling
 * from 0.75 to full size over 0.3 seconds with a back-out tween.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CheckYourMuteSettings : MonoBehaviour{
	public UnityEngine.UI.Text dialogueText;
	
	public virtual void Start ()
	{
		dialogueText.text = Localization.GetLocalizedString("Unmute");
	}
	
	public virtual void OnEnable ()
	{
		StartCoroutine(animateIn());
	}
	
	public virtual IEnumerator animateIn (  )
	{
		float time = 0;
		// Real time since startup is used rather than game time, so the pop still plays when
		// Time.timeScale is zero.
		float initTime = Time.realtimeSinceStartup;
		Vector3 startScale = Vector3.one * 0.75f;
		Vector3 changeInScale = Vector3.one - startScale;
		float duration = 0.3f;
		
		while(time < duration)
		{
			transform.localScale = Tween.BackOut(time, startScale, changeInScale, duration);
			time =  Time.realtimeSinceStartup - initTime;
			yield return null;
		}
		transform.localScale = Vector3.one;
		
	}
}
