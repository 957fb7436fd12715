/*
 * Shows the last saved painting on this object and, on a finger-up tap, saves the current canvas
 * as a PNG and cross-fades to it. Start sets the save path and renderer that the tap coroutine
 * reuses, so taps rely on Start having run first.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Easel : MonoBehaviour
{
	private string path;

	private string imageName;

	private Renderer rend;

	public Texture2D canvasTextureCopy;

	public Easel()
	{
		imageName = "MyVeryHungryMasterpiece.png";
	}

	public virtual void Start()
	{
		path = Application.persistentDataPath + "/PaintingSection";
		rend = GetComponent<Renderer>();
		string imagePath = path + "/" + imageName;
		if (System.IO.File.Exists(imagePath))
		{
			byte[] data = System.IO.File.ReadAllBytes(imagePath);
			// The 1x1 size does not matter; LoadImage resizes the texture to match the decoded
			// image.
			Texture2D savedPicture = new Texture2D(1, 1, TextureFormat.RGB24, false);
			savedPicture.LoadImage(data);
			rend.material.mainTexture = savedPicture;
		}
		canvasTextureCopy = new Texture2D(4, 4, TextureFormat.RGB24, false);
	}

	public virtual System.Collections.IEnumerator OnFingerUpAsButton()
	{
		if (PaintingCanvas.splatCount >= 1)
		{
			yield return new WaitForEndOfFrame();
			Texture2D canvasTexture = (Texture2D)GameObject.FindGameObjectWithTag("Canvas").GetComponent<Renderer>().material.mainTexture;
			canvasTextureCopy.Resize(canvasTexture.width, canvasTexture.height, TextureFormat.RGB24, false);
			Color[] pixels = canvasTexture.GetPixels(0);
			canvasTextureCopy.SetPixels(pixels, 0);
			canvasTextureCopy.Apply(false);
			byte[] bytes = ImageConversion.EncodeToPNG(canvasTextureCopy);
			if (!System.IO.Directory.Exists(path))
			{
				System.IO.Directory.CreateDirectory(path);
			}
			System.IO.File.WriteAllBytes(path + "/" + imageName, bytes);
			rend.material.SetTexture("_Texture2", canvasTextureCopy);
			GameObject.FindGameObjectWithTag("Canvas").SendMessage("clear");
			// _Texture2 holds the new picture while _Blend rises from 0 to 1 over about one second
			// of frame time.
			float t = 0f;
			while (t < 1f)
			{
				rend.material.SetFloat("_Blend", t);
				t += Time.deltaTime;
				yield return null;
			}
			// After the blend, the copy becomes the main texture and _Blend drops back to 0, so
			// the next save fades from this picture.
			rend.material.mainTexture = canvasTextureCopy;
			rend.material.SetFloat("_Blend", 0f);
		}
	}

	public virtual void Main()
	{
	}
}
