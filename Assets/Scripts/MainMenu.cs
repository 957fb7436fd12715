/*
 * Main pause menu: Start localizes the label and, for Russian, moves the label, its shadow and the
 * logo to fixed anchored heights. While enabled it freezes time, blocks camera input and scales
 * the panel in. It opens the bookshelf panel, toggles and saves the music mute, and closes on a
 * counted background tap. Disabling it restores input and time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class MainMenu : MonoBehaviour
{

	public Transform canvas;
	public RectTransform mainPanel;
	public Image fadeImage;
	public RawImage muteButton;
	public Texture2D muteOnTexture;
	public Texture2D muteOffTexture;
	public GameObject bookShelfPanelPrefab;
	public GameObject checkYourMuteSettingsGO;
	public Text moreFromText;
	public Text moreFromShadow;
	public RawImage priveTecLogo;
	public int pointerDowns;

	public virtual void Start()
	{
		moreFromText.text = Localization.GetLocalizedString("MoreFrom");
		moreFromShadow.text = Localization.GetLocalizedString("MoreFrom");
		if(Localization.Lang == Localization.Language.Russian)
		{
			//manual adjustment for cyrillic
			setAnchoredY(moreFromText, -64f);
			
			//manual adjustment for cyrillic
			setAnchoredY(moreFromShadow, -66f);
			
			//manual adjustment for cyrillic
			setAnchoredY(priveTecLogo, 28f);
		}
	}

	static void setAnchoredY(Component component, float y)
	{
		// anchoredPosition is a struct property, so y is changed on a copy that is then assigned
		// back, and x keeps its value.
		var rectTransform = component.GetComponent<RectTransform>();
		var position = rectTransform.anchoredPosition;
		position.y = y;
		rectTransform.anchoredPosition = position;
	}
	
	public virtual void OnEnable()
	{
		StartCoroutine(animateIn());
		

		if (GameData.muteMusic)
		{
			muteButton.texture = muteOnTexture;
		}
		else
		{
			muteButton.texture = muteOffTexture;
		}


		Debug.LogWarning("MainMenu Start(), Input.touchCount: " + Input.touchCount);
		// With one touch still held on opening this is 0. A background tap then only closes the
		// menu after DetectPointerDown has counted a further press.
		pointerDowns = -Input.touchCount + 1;

		Camera.main.SendMessage("enableInput", false);

		Time.timeScale = 0;

	}

	public virtual void OnDisable()
	{
		Camera.main.SendMessage("enableInput", true);

		Time.timeScale = 1.0f;

	}

	public virtual void bookShelfButtonTapped()
	{
		var bookShelfPanel = Instantiate(bookShelfPanelPrefab);
		bookShelfPanel.transform.SetParent(canvas);
		bookShelfPanel.transform.localScale = Vector3.one;

		// Only mainPanel is deactivated, and the bookshelf is parented to the canvas rather than
		// to this menu.
		hide();


	}

	public virtual void muteButtonTapped()
	{
		// Unmuting also hides the panel and shows the check-your-mute-settings object, while
		// muting only swaps the texture. Either way the new state is saved under the MuteMusic
		// preference as 1 or 0 and announced to the main camera.
		if (GameData.muteMusic)
		{
			// unmute
			GameData.muteMusic = false;

			muteButton.texture = muteOffTexture;
			hide();
			checkYourMuteSettingsGO.SetActive(true);
		}
		else
		{
			// mute
			GameData.muteMusic = true;
			muteButton.texture = muteOnTexture;
		}
		
		// save toggle change...
		if (GameData.muteMusic) 
			PlayerPrefs.SetInt("MuteMusic", 1);
		else 
			PlayerPrefs.SetInt("MuteMusic", 0);
		
		// apply mute settings
		Camera.main.SendMessage("musicSettingsChanged");
	}
	public virtual void hide()
	{
		mainPanel.gameObject.SetActive(false);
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

	public virtual IEnumerator animateIn()
	{
		float time = 0;
		var initTime = Time.realtimeSinceStartup;
		var startScale = Vector3.one*0.75f;
		var changeInScale = Vector3.one-startScale;
		var duration = 0.3f;
		
		while(time < duration)
		{
			mainPanel.localScale = Tween.BackOut(time,startScale,changeInScale,duration);
			time = Time.realtimeSinceStartup - initTime;
			
			yield return null;
		}
		mainPanel.localScale = Vector3.one;
	}
}
