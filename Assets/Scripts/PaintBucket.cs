using UnityEngine;
using System.Collections;

// A paint bucket by the easel: a drag from it picks its colour for the canvas and, let go over the canvas,
// makes a splat at the drop point; "animate" (the paint hints) gives it a small wiggle.
[System.Serializable]
public class PaintBucket : MonoBehaviour {
	public Color paintColor;

	private PaintingCanvas canvasScript;

	public virtual void OnFingerDown(ArgumentTouch argumentTouch)
	{
		// OnFingerUp uses the canvas found here, so it needs a finger down on this bucket first.
		canvasScript = (PaintingCanvas)GameObject.FindGameObjectWithTag("Canvas").GetComponent(typeof(PaintingCanvas));
		canvasScript.pickColor(paintColor);
	}

	public virtual void OnFingerUp(ArgumentTouch argumentTouch)
	{
		canvasScript.paintBlobDragged(argumentTouch.touch.position);
	}

	public virtual IEnumerator animate()
	{
		Vector3 initEulerAngles = Geometry.EulerAnglesToHumanAngles(transform.localEulerAngles);
		Vector3 targetRot = Random.onUnitSphere * Random.Range(5f, 10f);
		float duration = 0.15f;
		// Seven swings of alternating sign, each eased over 0.15 s. The amplitude shrinks by 1 -
		// i/6, so 8° gives 8, 6.7, 5.3 and so on down to 0 on the last swing.
		for (int i = 0; i < 7; i++)
		{
			targetRot *= -1f;
			float time = Time.deltaTime;
			Vector3 startValue = Geometry.EulerAnglesToHumanAngles(transform.localEulerAngles);
			Vector3 changeInValue = initEulerAngles + targetRot * (1f - i / 6f) - startValue;
			while (time < duration)
			{
				transform.localEulerAngles = Tween.QuadInOut(time, startValue, changeInValue, duration);
				time += Time.deltaTime;
				yield return null;
			}
		}
		// Snaps back to the starting angles.
		transform.localEulerAngles = initEulerAngles;
	}
}
