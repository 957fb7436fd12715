/*
 * Store product button: on start it fills the title, price and description panels from its
 * IAPElement. It shows either a single thumbnail or a cross-fading slideshow with breadcrumb dots.
 * The slideshow keeps two stacked Images, the original and a clone behind it, and alternates which
 * one takes the next sprite and fades in. It measures time in real seconds, so it runs while the
 * menu has time frozen. Clicks are forwarded to the owning menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class IAPMenuButton : MonoBehaviour
{
	public IAPElement iapItem;

	public string iapName;

	public GameObject iapMenu;
	public Text title;
	public Text price;
	public Text restorePurchase;

	public Image mainImage;

	public string[] imageNames;
	public float slideShowInterval = 2f;
	public float fadeDuration = 1f;
	public Transform breadCrumbPanel;
	public GameObject breadCrumbPrefab;
	GameObject[] breadCrumbs;
	/// <summary>
	/// Shared by every button: the next one whose Start runs a slideshow begins at this index, and
	/// the index is then reset to 0.
	/// </summary>
	public static int firstImageToDisplay;

	public Transform textPanel;
	public GameObject plainTextpanel;
	public GameObject bulletPointPanel;
	public RectTransform buttonPanel;

	// Use this for initialization
	public virtual void Start()
	{
		iapName = iapItem.iapName;
		title.text = iapItem.title;
		string[] descriptionArray = iapItem.description.Split('#');

		GameObject textPanelClone;
		Text description = null;
		// A '#' in the description splits it into bullet points, one panel per segment. For
		// example, "Fast#Fun" yields two bullet panels, while text without '#' yields one plain
		// panel.
		if (descriptionArray.Length > 1)
		{
			for (int i=0; i<descriptionArray.Length; i++)
			{
				var bulletPointPanelClone = Instantiate(bulletPointPanel);
				bulletPointPanelClone.transform.SetParent(textPanel, false);
				bulletPointPanelClone.transform.localScale = Vector3.one;
				textPanelClone = bulletPointPanelClone.transform.Find("Description").gameObject;
				description = (Text)textPanelClone.GetComponent(typeof(Text));
				description.text = descriptionArray[i];
			} 
		}
		else
		{
			var plainTextpanelClone = Instantiate(plainTextpanel);
			plainTextpanelClone.transform.SetParent(textPanel);
			plainTextpanelClone.transform.localScale = Vector3.one;
			textPanelClone = plainTextpanelClone.transform.Find("Description").gameObject;
			description = (Text)textPanelClone.GetComponent(typeof(Text));
			description.text = descriptionArray[0];
		}
		// Bought items show no price, and an empty price falls back to the localized BuyNow label.
		if (iapItem.purchased)
			price.text = string.Empty;
		else if (string.IsNullOrEmpty(iapItem.price)) 
			price.text = Localization.GetLocalizedString("BuyNow");
		else
			price.text = iapItem.price;

		// With no image names nothing is loaded, and the main image keeps its existing sprite.
		if (imageNames.Length == 1)
			mainImage.sprite = (Sprite)Resources.Load("IAPThumbs/" + imageNames[0], typeof(Sprite));
		else if (imageNames.Length > 1)
		{
			StartCoroutine(rotateImages(firstImageToDisplay));
			firstImageToDisplay = 0;
		}
		if (restorePurchase != null)
			restorePurchase.text = Localization.GetLocalizedString("RestorePurchases");

		buttonPanel.SetAsLastSibling();


	}
	
	public virtual void onClick()
	{
		iapMenu.SendMessage("iapButtonClicked",iapItem);
		
	}

	public virtual IEnumerator rotateImages(int pointer)
	{
		if (pointer < 0)
			pointer = 0;
		// Wraps the start index: with 3 images, a pointer of 5 becomes 2.
		pointer %= imageNames.Length;

		var flipClone = Instantiate(mainImage);

		var layoutEle = (LayoutElement)flipClone.gameObject.GetComponent (typeof(LayoutElement));
		// The clone is excluded from layout and pinned to the top-left at (10,-10) with a fixed
		// 320x238 size. It is placed first among its siblings so it draws behind the original.
		layoutEle.ignoreLayout = true;
		flipClone.rectTransform.SetParent(mainImage.rectTransform.parent);
		flipClone.rectTransform.position = mainImage.rectTransform.position;
		flipClone.rectTransform.localScale = mainImage.rectTransform.localScale;
		flipClone.rectTransform.SetAsFirstSibling();
		flipClone.rectTransform.pivot = new Vector2(0,1);
		flipClone.rectTransform.anchorMax = new Vector2(0,1);
		flipClone.rectTransform.anchorMin = new Vector2(0,1);
		flipClone.rectTransform.anchoredPosition3D = new Vector3(10,-10,0);
		flipClone.rectTransform.sizeDelta = new Vector2(320f,238f);

		var alterImages = new Sprite[imageNames.Length];

		var origImage = mainImage;
		var clonedImage = flipClone;
		var count = 0;
		var startTime = 0f;

		//create breadCrumbs based on the number of images
		breadCrumbs = new GameObject[imageNames.Length];
		var flipped = false;
		for (var i = 0; i < breadCrumbs.Length; i++)
		{
			breadCrumbs[i] = Instantiate(breadCrumbPrefab);
			breadCrumbs[i].transform.SetParent(breadCrumbPanel, false);
			breadCrumbs[i].transform.localScale = Vector3.one;
		}
		//make first breadCrumb active;
		updateBreadCrumbs(pointer);


		while (true)
		{
			// Sprites load lazily and are cached. A missing one stays null and is retried each
			// time the loop comes back to it.
			if(alterImages[pointer] == null)
				alterImages[pointer] = (Sprite)Resources.Load("IAPThumbs/" + imageNames[pointer], typeof(Sprite));


			if(alterImages[pointer] != null)
			{
				//crossfade cloned image with above image
				flipped = false;
				// Even counts bring the new sprite in on the original, odd counts on the clone. On
				// the first pass count is 0, so the fade loop is skipped and the first sprite
				// appears at once.
				if(count%2 == 0)
				{
					origImage.sprite = alterImages[pointer];
					startTime = Time.realtimeSinceStartup;
					while (Time.realtimeSinceStartup - startTime < fadeDuration && count>0)
					{
						var time = Tween.Linear(Time.realtimeSinceStartup - startTime,0.0f,1.0f, fadeDuration);
						setAlpha(origImage, time);
						
						time = Tween.Linear(Time.realtimeSinceStartup - startTime,1.0f,-1.0f, fadeDuration);
						setAlpha(clonedImage, time);

						// The breadcrumbs switch once, when the incoming image passes half
						// opacity.
						if(origImage.color.a > 0.5f && !flipped)
						{
							updateBreadCrumbs(pointer);
							flipped = true;
						}

						yield return null;
					}
					setAlpha(origImage, 1.0f);
					setAlpha(clonedImage, 0.0f);

				}else
				{
					clonedImage.sprite = alterImages[pointer];
					
					startTime = Time.realtimeSinceStartup;
					
					while (Time.realtimeSinceStartup - startTime < fadeDuration && count>0)
					{
						var time = Tween.Linear(Time.realtimeSinceStartup - startTime,0.0f,1.0f, fadeDuration);
						setAlpha(clonedImage, time);
						
						time = Tween.Linear(Time.realtimeSinceStartup - startTime,1.0f,-1.0f, fadeDuration);
						setAlpha(origImage, time);
						
						if(clonedImage.color.a > 0.5f && !flipped)
						{
							updateBreadCrumbs(pointer);
							flipped = true;
						}
						yield return null;
					}
					setAlpha(clonedImage, 1.0f);
					setAlpha(origImage, 0.0f);
					
				}
				count ++;
				
				//initialize to start time again
				startTime = Time.realtimeSinceStartup;
				
				//wait interval until next slide
				while (Time.realtimeSinceStartup - startTime < slideShowInterval)
				{
					yield return null;
				}
				
				
			}else
			{
				// An image that fails to load is skipped after half a second of real time instead
				// of being shown.
				var time = Time.realtimeSinceStartup;
				while(Time.realtimeSinceStartup - time < 0.5f)
				{

					yield return null;
				}
			}
			pointer++;
			pointer %= imageNames.Length;
			
			
			//otherwise,skip it and go to the next

		}

	}

	static void setAlpha(Graphic graphic, float alpha)
	{
		// Color is a struct, so it is copied, changed and written back.
		var color = graphic.color;
		color.a = alpha;
		graphic.color = color;
	}

	public virtual void updateBreadCrumbs(int pointer)
	{
		// Relies on the breadCrumbs array built by rotateImages; only the crumb at pointer is made
		// active.
		for (var i = 0; i < imageNames.Length; i++)
		{
			breadCrumbs[i].SendMessage("makeBreadCrumbActive",  i == pointer);
		}
	}

}
