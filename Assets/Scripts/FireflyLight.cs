/*
 * Toggles a firefly's glow by touch. Pressing while lit hides the light and advances a texture
 * pointer; releasing either clears the lit flag or turns the light back on with the current
 * textures. While lit, Update keeps the glow aimed at the main camera. A static counter shared by
 * all fireflies is raised in each Start and used by autoLightOn to give successive calls different
 * textures.
 */
using System;
using UnityEngine;

[Serializable]
public class FireflyLight : MonoBehaviour
{
	public Transform lightTransform;
	
	public Renderer buttRenderer;
	public Texture2D[] lightTextures;
	public Texture2D[] buttTextures;
	public Texture2D buttOffTexture;
	
	private  bool isLightTurnedOn;
	private  Transform cameraTransform;
	public AudioClip click1;
	public AudioClip click2;
	
	private int pointer;
	
	[NonSerialized]
	public static int firefliesAmount;

	public virtual void Start()
	{
		cameraTransform = Camera.main.transform;
		firefliesAmount++;
	}
	
	public virtual void Update()
	{
		if(isLightTurnedOn)
		{
			lightTransform.LookAt(cameraTransform);
			var angles = lightTransform.eulerAngles;
			// After LookAt aims forward at the camera, the extra 180 degrees of yaw turns the
			// glow's other face toward it.
			angles.y = lightTransform.eulerAngles.y + 180;
			lightTransform.eulerAngles = angles;
		}
	}

	public virtual void OnFingerDown()
	{
		// Pressing while off does nothing, and the light comes on at release. isLightTurnedOn
		// stays true here, so the next release only clears it.
		if(!isLightTurnedOn) return;
		turnOff();
		
		pointer++;
		// The texture index is pointer/2, so each texture is used for two on-off cycles. With
		// three textures, pointer runs from 0 to 5 and then wraps to 0.
		if(pointer/2 >= lightTextures.Length) pointer = 0;
		
		GetComponent<AudioSource>().PlayOneShot(click2);
	}
	
	public virtual void OnFingerUp()
	{
		if(isLightTurnedOn) isLightTurnedOn = false;
		else
		{
			isLightTurnedOn = true;
			turnOn();
			GetComponent<AudioSource>().PlayOneShot(click1);
		}
	}

	public virtual void turnOn()
	{
		var renderer = lightTransform.GetComponent<Renderer>();
		renderer.enabled = true;
		
		print(pointer);
		renderer.material.mainTexture = lightTextures[pointer/2];
		buttRenderer.material.mainTexture = buttTextures[pointer/2];
	}
	
	public virtual void turnOff()
	{
		lightTransform.GetComponent<Renderer>().enabled = false;
		
		buttRenderer.material.mainTexture = buttOffTexture;
	}
	
	public virtual void autoLightOn(int firefliesAmountDummy)
	{
		// Cycles the shared counter through 1, 2 and 3, so pointer becomes 0, 2 or 4 and picks
		// texture 0, 1 or 2. It falls back to 0 when that texture doesn't exist.
		firefliesAmount = (firefliesAmount%3)+1;
		pointer = (firefliesAmount-1) * 2;
		if(pointer < 0) pointer = 0;
		
		if(pointer/2 >= lightTextures.Length) pointer = 0;
		
		isLightTurnedOn = true;
		turnOn();
	}
}
