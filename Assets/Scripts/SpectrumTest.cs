/*
 * Moves this object up and down as a level meter for its AudioSource. Each frame it takes the RMS
 * of 64 output samples, scales it against the loudest RMS heard so far onto 0 to 10, and snaps the
 * object up when the level is higher; otherwise the object falls with fallSpeed, which FixedUpdate
 * makes more negative each physics step.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class SpectrumTest : MonoBehaviour
{
	private AudioSource aSource;

	private float fallSpeed;

	private float gravity;

	public virtual void Start()
	{
		aSource = GetComponent<AudioSource>();
		StartCoroutine(animateToMusic());
	}

	public virtual IEnumerator animateToMusic()
	{
		float[] samples = new float[64];
		// The small starting peak keeps the division below off zero, and the peak only ever grows.
		float maxVolume = 0.001f;
		float maxYValue = 10f;
		float minYValue = 0;
		// (0 - 10) × 0.05 = -0.5 added to fallSpeed per fixed step.
		gravity = (minYValue - maxYValue) * 0.05f;
		while (true)
		{
			float vol = GetRMS(samples, 0);
			if (vol > maxVolume)
			{
				maxVolume = vol;
			}
			// An RMS of 0.05 against a peak of 0.1 maps to height 5.
			vol = vol / maxVolume * (maxYValue - minYValue) + minYValue;
			if (vol > transform.position.y)
			{
				fallSpeed = 0;
				Vector3 peakPosition = transform.position;
				peakPosition.y = vol;
				transform.position = peakPosition;
			}
			Vector3 newPosition = transform.position;
			newPosition.y = transform.position.y + UnityEngine.Time.deltaTime * fallSpeed;
			transform.position = newPosition;
			newPosition = transform.position;
			// The clamp keeps the object within 0 to 10 while fallSpeed keeps growing until the
			// next peak.
			newPosition.y = Mathf.Clamp(transform.position.y, minYValue, maxYValue);
			transform.position = newPosition;
			yield return null;
		}
	}

	public virtual float GetRMS(float[] samples, int channel)
	{
		// GetOutputData fills the whole array from the given channel, so the RMS covers 64
		// samples.
		aSource.GetOutputData(samples, channel);
		float sum = 0;
		for (int i = 0; i < samples.Length; i++)
		{
			sum += samples[i] * samples[i];
		}
		return Mathf.Sqrt(sum / samples.Length);
	}

	public virtual void FixedUpdate()
	{
		fallSpeed += gravity;
	}
}
