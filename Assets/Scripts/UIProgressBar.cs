/*
 * Draws a progress bar by sliding its material's texture offset, and animates it with coroutines:
 * an eased fill, a scale punch, sliding between a hidden and a shown height, and a fading sideways
 * shake. Start must run before any animation, because it records the scale and shown position that
 * they return to. Each animation kind bumps its own counter when started and keeps looping only
 * while that counter is unchanged. Starting a newer run therefore stops the older one without its
 * final snap; slideIn and slideOut share one counter, so either cancels the other.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class UIProgressBar : MonoBehaviour {
	public float xPos = 1f;
	private float hiddenYPos = 11.5f;
	public float progress = 0;
	public Renderer progressBarRenderer;
	private Vector3 initScale;
	private float targetYPos;
	private Vector3 progressBarPosition;
	private int animateToProgressID = 0;
	private int hitID = 0;
	private int popID = 0;
	private int slideID = 0;
	private int wobbleID = 0;

	public void Start () {
		initScale = transform.localScale;

		GameObject MainCameraPlane = transform.parent.gameObject;
		float screenRatio = (float) Screen.width / (float) Screen.height;
		// Places the bar xPos units inside the left edge of the parent's orthographic view, whose
		// half-width is orthographicSize times the aspect ratio: at 16:9 with size 5 this gives
		// -8.89 + 1 = -7.89.
		float xpos = -screenRatio*MainCameraPlane.GetComponent<Camera>().orthographicSize + xPos;
		transform.localPosition = new Vector3(xpos, transform.localPosition.y, transform.localPosition.z);
		targetYPos = transform.localPosition.y;
		progressBarPosition = transform.localPosition;

		// The shown height is stored in targetYPos first, so the bar can be parked off-screen here
		// and brought back later by slideIn.
		transform.localPosition = new Vector3(transform.localPosition.x, hiddenYPos, transform.localPosition.z);
	}

	public void showProgress(float p)
	{
		p = Mathf.Clamp(p, 0, 1f);

		//this scale func is a dirty fix for imperfect textures.
		float newOffsetX = 1f - (p * 1.01f - 0.01f);
		// Offset 0 shows a full bar: p = 1 gives 1 - (1.01 - 0.01) = 0, p = 0.5 gives 0.505, and p
		// = 0 gives 1.01.
		progressBarRenderer.material.mainTextureOffset = new Vector2(newOffsetX, progressBarRenderer.material.mainTextureOffset.y);

		progress = p;
	}

	public IEnumerator animateToProgress(float p)
	{
		animateToProgressID ++;
		int internalID = animateToProgressID;

		// Time starts one frame in, so the first frame already moves the bar.
		float time = Time.deltaTime;
		float duration = 1f;

		//ease value
		float startValue = progress;
		float changeInValue = p - startValue;

		while(time < duration && animateToProgressID == internalID)
		{
			progress = Tween.Linear(time, startValue, changeInValue, duration);
			showProgress(progress);
			time += Time.deltaTime;
			yield return null;
		}

		// The exact target is set only when no newer call has taken over, because the loop can end
		// short of the full duration.
		if(animateToProgressID == internalID)
		{
			progress = p;
			showProgress(progress);
		}
	}

	public IEnumerator hit()
	{
		hitID ++;
		int internalID = hitID;

		float time = 0;
		float duration = 0.5f;

		//ease scale
		Vector3 startValue = initScale * 1.1f;
		// The bar jumps to 110% of its resting scale and then eases back over half a second.
		Vector3 changeInValue = initScale - startValue;

		while(time < duration && hitID == internalID)
		{
			transform.localScale = Tween.QuadOut(time, startValue, changeInValue, duration);

			time += Time.deltaTime;
			yield return null;
		}

		if(hitID == internalID) transform.localScale = initScale;
	}

	public IEnumerator pop()
	{
		popID ++;
		int internalID = popID;
		yield break;
	}

	public IEnumerator slideOut(float delay)
	{
		slideID ++;
		int internalID = slideID;

		yield return new WaitForSeconds(delay);

		// A slide started during the wait cancels this one before it moves at all.
		if(slideID != internalID) yield break;



		float time = Time.deltaTime;
		float duration = 1f;

		//ease value
		float startValue = transform.localPosition.y;
		// Easing from the current height lets an interrupted slide carry on from wherever the bar
		// stopped.
		float changeInValue = hiddenYPos - startValue;

		while(time < duration && slideID == internalID)
		{
			transform.localPosition = new Vector3(transform.localPosition.x, Tween.QuadOut(time, startValue, changeInValue, duration), transform.localPosition.z);
			time += Time.deltaTime;
			yield return null;
		}

		if(slideID == internalID)
			transform.localPosition = new Vector3(transform.localPosition.x, hiddenYPos, transform.localPosition.z);
	}

	public IEnumerator slideIn(float delay)
	{
		slideID ++;
		int internalID = slideID;

		yield return new WaitForSeconds(delay);

		if(slideID != internalID) yield break;

		float time = Time.deltaTime;
		float duration = 1f;

		//ease value
		float startValue = transform.localPosition.y;
		float changeInValue = targetYPos - startValue;

		while(time < duration && slideID == internalID)
		{
			transform.localPosition = new Vector3(transform.localPosition.x, Tween.QuadOut(time, startValue, changeInValue, duration), transform.localPosition.z);
			time += Time.deltaTime;
			yield return null;
		}

		if(slideID == internalID)
			transform.localPosition = new Vector3(transform.localPosition.x, targetYPos, transform.localPosition.z);
	}

	public IEnumerator wobble()
	{
		wobbleID ++;
		int internalID = wobbleID;

		float time = 0;
		float amount = 0.4f;
		//ease value
		float startValue = amount;

		float duration = 0.75f;

		// The bar is moved to half its stored depth while it shakes and is restored afterwards.
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, progressBarPosition.z*0.5f);

		while(time < duration && wobbleID == internalID)
		{
			amount = Tween.Linear(time, startValue, -startValue, duration);
			// The bar swings on a sine of time times 40; its 0.4 swing shrinks linearly to 0 over
			// 0.75 s around the stored x.
			transform.localPosition = new Vector3(Mathf.Sin(time*40)*amount + progressBarPosition.x, transform.localPosition.y, transform.localPosition.z);
			time+= Time.deltaTime;
			yield return null;
		}

		if(wobbleID == internalID)
		{
			transform.localPosition = new Vector3(progressBarPosition.x, transform.localPosition.y, transform.localPosition.z);
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, progressBarPosition.z);
		}
	}
}
