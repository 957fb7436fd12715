/*
 * Emits floating "z" particles over this object until die is called. While isAlive, every
 * delayBetweenParticles seconds a copy of the prefab is made a child, shown with one quarter of
 * its texture in turn, placed at a random x, and given two coroutines: one scales it in and one
 * swings it side to side while it rises and fades. die clears isAlive, which stops spawning and
 * makes live particles age five times faster, and a quarter of lifeLength later this object is
 * destroyed along with its children.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class SleepParticles : MonoBehaviour
{
	public GameObject zParticlePrefab;

	public float delayBetweenParticles;

	public float sideToSideSpeed;

	public float sideToSideSpan;

	public float elevation;

	public float lifeLength;

	private int alternator;

	private bool isAlive;

	private int offsetAlternator;

	public SleepParticles()
	{
		delayBetweenParticles = 1f;
		sideToSideSpeed = 1f;
		sideToSideSpan = 1f;
		elevation = 3f;
		lifeLength = 3f;
		isAlive = true;
	}

	public virtual void Start()
	{
		StartCoroutine(spawnParticles());
	}

	public virtual IEnumerator spawnParticles()
	{
		while (isAlive)
		{
			// Cycles 1, 2, 3, 0, giving texture offsets 0.25, 0.5, 0.75 and 0.
			offsetAlternator++;
			if (offsetAlternator >= 4)
			{
				offsetAlternator = 0;
			}
			GameObject particle = UnityEngine.Object.Instantiate(zParticlePrefab, transform.position, Quaternion.identity);
			Renderer particleRenderer = particle.GetComponent<Renderer>();
			particle.transform.parent = transform;
			Vector2 textureScale = particleRenderer.material.mainTextureScale;
			// A scale of 0.25 with the offset below shows one quarter-width cell of the texture.
			textureScale.x = 0.25f;
			particleRenderer.material.mainTextureScale = textureScale;
			Vector2 textureOffset = particleRenderer.material.mainTextureOffset;
			textureOffset.x = offsetAlternator * 0.25f;
			particleRenderer.material.mainTextureOffset = textureOffset;
			Vector3 particlePosition = particle.transform.localPosition;
			particlePosition.x = UnityEngine.Random.Range(-sideToSideSpan, sideToSideSpan);
			particle.transform.localPosition = particlePosition;
			StartCoroutine(moveLeftAndRight(particle.transform, particleRenderer));
			StartCoroutine(scaleFromTo(particle.transform, 0f, 1f, 1f));
			yield return new WaitForSeconds(delayBetweenParticles);
		}
		yield return new WaitForSeconds(lifeLength * 0.25f);
		UnityEngine.Object.Destroy(gameObject);
	}

	public virtual IEnumerator scaleFromTo(Transform particleTransform, float startScale, float targetScale, float duration)
	{
		// Squaring skews the gain towards small values: r = 0.6 gives 0.18, so the particle ends
		// at 1.18 times its prefab scale, at most 1.5 times.
		float randomValue = UnityEngine.Random.Range(0f, 1f);
		float randomGain = randomValue * randomValue * 0.5f;
		Vector3 initScale = particleTransform.localScale * (1f + randomGain);
		float changeInScale = targetScale - startScale;
		float time = UnityEngine.Time.deltaTime;
		while (time < duration)
		{
			// The particle can be destroyed by moveLeftAndRight before the scale tween ends.
			if (particleTransform != null)
			{
				particleTransform.localScale = Tween.QuadInOut(time, startScale, changeInScale, duration) * initScale;
			}
			time += UnityEngine.Time.deltaTime;
			yield return null;
		}
	}

	public virtual IEnumerator moveLeftAndRight(Transform particleTransform, Renderer particleRenderer)
	{
		alternator++;
		int internalAlternator;
		// Each new particle heads towards the opposite side from the one before.
		if (alternator % 2 == 0)
		{
			internalAlternator = -1;
		}
		else
		{
			internalAlternator = 1;
		}
		float startXPosition = particleTransform.localPosition.x;
		float changeInXPosition = internalAlternator * sideToSideSpan - startXPosition;
		float runtimeTimestamp = 0;
		// The first swing's duration is the fraction of a full 2 × span sweep it covers: span 1,
		// speed 1, starting at x = 0.5 towards +1 gives 0.25 seconds.
		float swingDuration = sideToSideSpeed * (changeInXPosition / (sideToSideSpan * 2f));
		float startYValue = particleTransform.localPosition.y;
		float changeInYValue = elevation - startYValue;
		float time = 0;
		float duration = lifeLength;
		while (particleTransform != null && time < duration)
		{
			runtimeTimestamp += UnityEngine.Time.deltaTime;
			// After the first partial swing, every swing runs from one edge to the other in
			// sideToSideSpeed seconds.
			if (runtimeTimestamp > swingDuration)
			{
				runtimeTimestamp = 0;
				startXPosition = internalAlternator * sideToSideSpan;
				internalAlternator *= -1;
				changeInXPosition = internalAlternator * sideToSideSpan - startXPosition;
				swingDuration = sideToSideSpeed;
			}
			time += UnityEngine.Time.deltaTime;
			Vector3 newPosition = particleTransform.localPosition;
			newPosition.x = Tween.QuadInOut(runtimeTimestamp, startXPosition, changeInXPosition, swingDuration);
			particleTransform.localPosition = newPosition;
			newPosition = particleTransform.localPosition;
			// Scaling x by time / duration makes the swing widen from nothing to full width over
			// the particle's life.
			newPosition.x = particleTransform.localPosition.x * (time / duration);
			particleTransform.localPosition = newPosition;
			newPosition = particleTransform.localPosition;
			newPosition.y = Tween.QuadIn(time, startYValue, changeInYValue, duration);
			particleTransform.localPosition = newPosition;
			Color newColor = particleRenderer.material.color;
			// Doubling time makes the alpha tween run over the first half of the life.
			newColor.a = Tween.QuadInOut(time * 2f, 0f, 1f, duration);
			particleRenderer.material.color = newColor;
			if (!isAlive)
			{
				// Together with the step above, time advances five frames' worth per frame after
				// die.
				time += UnityEngine.Time.deltaTime * 4f;
			}
			yield return null;
		}
		// Reading .material gave this particle its own material copy, which is destroyed along
		// with the object.
		UnityEngine.Object.Destroy(particleRenderer.material);
		UnityEngine.Object.Destroy(particleTransform.gameObject);
	}

	public virtual void die()
	{
		isAlive = false;
	}
}
