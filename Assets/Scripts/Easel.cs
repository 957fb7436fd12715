using System;
using Boo.Lang.Runtime;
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
		path = RuntimeServices.op_Addition(Application.persistentDataPath, "/PaintingSection");
		rend = GetComponent<Renderer>();
		string text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(path, "/"), imageName);
		if (System.IO.File.Exists(text))
		{
			byte[] data = System.IO.File.ReadAllBytes(text);
			Texture2D texture2D = new Texture2D(1, 1, TextureFormat.RGB24, false);
			texture2D.LoadImage(data);
			rend.material.mainTexture = texture2D;
		}
		canvasTextureCopy = new Texture2D(4, 4, TextureFormat.RGB24, false);
	}

	public virtual System.Collections.IEnumerator OnFingerUpAsButton()
	{
		if (PaintingCanvas.splatCount >= 1)
		{
			yield return new WaitForEndOfFrame();
			Texture2D texture2D = (Texture2D)GameObject.FindGameObjectWithTag("Canvas").GetComponent<Renderer>().material.mainTexture;
			canvasTextureCopy.Resize(texture2D.width, texture2D.height, TextureFormat.RGB24, false);
			Color[] pixels = texture2D.GetPixels(0);
			canvasTextureCopy.SetPixels(pixels, 0);
			canvasTextureCopy.Apply(false);
			byte[] bytes = ImageConversion.EncodeToPNG(canvasTextureCopy);
			if (!System.IO.Directory.Exists(path))
			{
				System.IO.Directory.CreateDirectory(path);
			}
			System.IO.File.WriteAllBytes(RuntimeServices.op_Addition(RuntimeServices.op_Addition(path, "/"), imageName), bytes);
			rend.material.SetTexture("_Texture2", canvasTextureCopy);
			GameObject.FindGameObjectWithTag("Canvas").SendMessage("clear");
			float t = 0f;
			while (t < 1f)
			{
				rend.material.SetFloat("_Blend", t);
				t += Time.deltaTime;
				yield return null;
			}
			rend.material.mainTexture = canvasTextureCopy;
			rend.material.SetFloat("_Blend", 0f);
		}
	}

	public virtual void Main()
	{
	}
}
