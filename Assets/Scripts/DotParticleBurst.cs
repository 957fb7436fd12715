/*
 * Picks a colour from colours, by chance or by index, into currentColour, then emits that many
 * dots from the object's ParticleSystem; without one, only the colour changes.
 */
using UnityEngine;

// Bursts of coloured dots where something is unlocked or placed (IAPContentManager, MusicArea).
public class DotParticleBurst : MonoBehaviour
{
	public Color[] colours = new Color[] { Color.white };
	public Color currentColour = Color.white;
	private ParticleSystem dots;

	public virtual void Awake()
	{
		dots = GetComponent<ParticleSystem>();
	}

	public virtual void burst(int amount)
	{
		currentColour = colours[Random.Range(0, colours.Length)];
		if (dots != null) dots.Emit(amount);
	}

	public virtual void burstSingleColour(int colourIndex, int amount)
	{
		// The index wraps round the palette: with three colours, index 4 gives colours[1].
		currentColour = colours[colourIndex % colours.Length];
		if (dots != null) dots.Emit(amount);
	}
}
