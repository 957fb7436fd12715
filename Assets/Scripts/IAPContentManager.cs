/*
 * Manages the scene's purchasable content. On startup it reads per-item "Purchased" flags from
 * PlayerPrefs, localizes each item's title and blurb, and spawns either the real prefab or a
 * wireframe placeholder for each section from Resources under "IAPObjects/".
 * initiatePurchaseProcess sends the product name to the IAP manager object, and PurchaseSuccess or
 * PurchaseFailed later reports the result; successful products go through unlockIAP. Each unlock
 * coroutine stores its flag, moves the camera, waits for the camera script to finish, plays a
 * clip, then swaps wireframes for real objects with animateOut and animateIn. The static boughtAll
 * decides whether Start loads everything unlocked.
 */
using System;
using UnityEngine;

[Serializable]
public class IAPContentManager : MonoBehaviour
{
	public GameObject playCameraSnapPoint;

	/// <summary>
	/// Set by loadWireframeToyBox. It is removed either by loadToyBox directly or by the shrink
	/// animation in unlockToyBox.
	/// </summary>
	private GameObject toyBoxWireframe;

	public GameObject gardenCameraSnapPoint;

	public GameObject waterCameraSnapPoint;

	public GameObject paintCameraSnapPoint;

	/// <summary>
	/// Holds whatever loadPaintArea instantiated, which is wireframes or real paint objects
	/// depending on the name array passed in. unlockPaintingArea reads it by index.
	/// </summary>
	private GameObject[] paintAreaWireframes;

	public string[] paintAreaWireframeNames;

	/// <summary>
	/// Entry i pairs with paintAreaWireframes[i] in unlockPaintingArea. The wireframe swap is
	/// animated only when there are at least as many wireframes as names here.
	/// </summary>
	public string[] paintAreaPrefabNames;

	public GameObject musicCameraSnapPoint;

	public GameObject musicArea;

	public GameObject treasureCameraSnapPoint;

	public GameObject sleepCameraSnapPoint;

	public GameObject boatCameraSnapPoint;

	public string[] treasureIslandWireframesNames;

	/// <summary>
	/// Temporary objects grown in during unlockTreasureIsland, destroyed half a second later and
	/// replaced by treasureIslandPrefabNames.
	/// </summary>
	public string[] treasureIslandFakeNames;

	public string[] treasureIslandPrefabNames;

	private GameObject[] treasureIslandWireframes;

	private GameObject picnicBasketWire;

	private GameObject boatWire;

	private CameraScript cameraScript;

	public GameObject dotParticles;

	private DotParticleBurst particleScript;

	public IAPElement getBaloonOption;

	public IAPElement buyAllOption;

	public IAPElement[] iapItems;

	public GameObject noInternetGO;

	public GameObject purchaseFailedGO;

	/// <summary>
	/// Static, so it is shared by every instance. Set when a purchase request is sent and cleared
	/// by PurchaseSuccess or PurchaseFailed.
	/// </summary>
	[NonSerialized]
	public static bool purchaseInProgress;

	public GameObject iapManager;

	public bool notARealShopping;

	/// <summary>
	/// True when every entry in iapItems is bought or the BuyAll flag is stored. It is also forced
	/// true when Start finds no IAPManager.
	/// </summary>
	[NonSerialized]
	private static bool boughtAll;

	public IAPMenuButton buyAllPanel;

	public IAPMenuButton balloonPanel;

	public CornerUIButton iapUIButton;

	/// <summary>
	/// Starts as true from the constructor and is replaced in Start by the season check. When
	/// false, no boat or boat wireframe is spawned, and unlockBoat only stores the flag.
	/// </summary>
	private bool isLoadingBoat;

	private IAPElement requestedIAPItem;

	/// <summary>
	/// Filled by loadWireframeGarden with one clone per potPlaceHolders entry. unlockGarden
	/// replaces these pot by pot.
	/// </summary>
	private GameObject[] flowerPotWireframes;

	public Transform[] potPlaceHolders;

	public IAPContentManager()
	{
		isLoadingBoat = true;
	}

	/// <summary>
	/// An item counts as bought when its "&lt;iapName&gt;Purchased" int is 1; such items are marked
	/// purchased and get 999 added to priority. Any unbought item clears boughtAll, but a stored
	/// BuyAll flag sets it back. Example: three items with flags 1, 0, 1 and BuyAllPurchased 0 give
	/// boughtAll false.
	/// </summary>
	public virtual void Awake()
	{
		boughtAll = true;
		IAPElement[] array = iapItems;
		for (int i = 0; i < array.Length; i++)
		{
			IAPElement iapElement = array[i];
			if (PlayerPrefs.GetInt(iapElement.iapName + "Purchased", 0) == 1)
			{
				iapElement.purchased = true;
				iapElement.priority += 999;
			}
			else
			{
				boughtAll = false;
			}
		}
		if (PlayerPrefs.GetInt("BuyAllPurchased", 0) == 1)
		{
			boughtAll = true;
		}
	}

	/// <summary>
	/// Runs after Awake, so boughtAll is already computed here. A missing IAPManager unlocks
	/// everything for this session without writing any flags. Prices are fetched only while content
	/// is still locked.
	/// </summary>
	public virtual void Start()
	{
		// The boat section exists only outside winter.
		isLoadingBoat = SeasonSwitcher.selectedSeason != SeasonSwitcher.Season.Winter;
		IAPManager iAPManager = ((IAPManager)FindObjectOfType(typeof(IAPManager)));
		if (iAPManager != null)
		{
			iapManager = iAPManager.gameObject;
		}
		else
		{
			Debug.LogError("IAPManager is turned off, unlocking all!!!!!!!!!!");
			boughtAll = true;
		}
		for (int i = 0; i < iapItems.Length; i++)
		{
			IAPElement iapItem = iapItems[i];
			iapItem.title = Localization.GetLocalizedString(iapItem.iapName + "_Title");
			iapItem.description = Localization.GetLocalizedString(iapItem.iapName + "_Blurb");
		}
		getBaloonOption.title = Localization.GetLocalizedString(getBaloonOption.iapName + "_Title");
		getBaloonOption.description = Localization.GetLocalizedString(getBaloonOption.iapName + "_Blurb");
		// The balloon shows the localized "FREE" text, and FillPrices never overwrites it with a
		// store price.
		getBaloonOption.price = Localization.GetLocalizedString("FREE");
		buyAllOption.title = Localization.GetLocalizedString(buyAllOption.iapName + "_Title");
		buyAllOption.description = Localization.GetLocalizedString(buyAllOption.iapName + "_Blurb");
		buyAllOption.purchased = boughtAll;
		if (IAPsUnlocked())
		{
			LoadFullIAPContent();
		}
		else
		{
			LoadWireFrameIAPContent();
			StartCoroutine(FillPrices());
		}
		// These references must exist before any unlock coroutine or animateIn runs. The load
		// calls above do not use them.
		cameraScript = (CameraScript)Camera.main.GetComponent(typeof(CameraScript));
		particleScript = (DotParticleBurst)dotParticles.GetComponent(typeof(DotParticleBurst));
		buyAllPanel.iapItem = buyAllOption;
		balloonPanel.iapItem = getBaloonOption;
	}

	/// <summary>
	/// Polls every 0.15 s until IAPManager.Instance exists and reports initialized. It then copies
	/// localized store prices into each item and the BuyAll option. If initialization never
	/// completes, it keeps polling.
	/// </summary>
	public virtual global::System.Collections.IEnumerator FillPrices()
	{
		while (IAPManager.Instance == null)
		{
			yield return new WaitForSeconds(0.15f);
		}
		while (!IAPManager.Instance.IsInitialized())
		{
			yield return new WaitForSeconds(0.15f);
		}
		for (int i = 0; i < iapItems.Length; i++)
		{
			IAPElement iapItem = iapItems[i];
			iapItem.price = IAPManager.Instance.GetLocalizedPrice(iapItem.iapName);
		}
		buyAllOption.price = IAPManager.Instance.GetLocalizedPrice(buyAllOption.iapName);
		yield break;
	}

	private void LoadFullIAPContent()
	{
		loadToyBox();
		loadPaintArea(paintAreaPrefabNames);
		loadMusicSection();
		if (isLoadingBoat)
		{
			loadBoat();
		}
		loadGarden();
		loadTreasureIsland(treasureIslandPrefabNames);
	}

	/// <summary>
	/// Chooses full or wireframe content per section from that section's own flag. The paint and
	/// treasure loaders take the name array to spawn.
	/// </summary>
	private void LoadWireFrameIAPContent()
	{
		if (PlayerPrefs.GetInt("ToyboxPurchased", 0) == 1) loadToyBox(); else loadWireframeToyBox();
		loadPaintArea(PlayerPrefs.GetInt("PaintSectionPurchased", 0) == 1 ? paintAreaPrefabNames : paintAreaWireframeNames);
		if (PlayerPrefs.GetInt("MusicSectionPurchased", 0) == 1) loadMusicSection(); else loadWireframeMusicSection();
		if (isLoadingBoat)
		{
			if (PlayerPrefs.GetInt("BoatPurchased", 0) == 1) loadBoat(); else loadWireframeBoat();
		}
		if (PlayerPrefs.GetInt("GardenSectionPurchased", 0) == 1) loadGarden(); else loadWireframeGarden();
		loadTreasureIsland(PlayerPrefs.GetInt("TreasureIslandPurchased", 0) == 1 ? treasureIslandPrefabNames : treasureIslandWireframesNames);
	}

	public static bool IAPsUnlocked()
	{
		return boughtAll;
	}

	/// <summary>
	/// Waits one frame first. With no network it shows noInternetGO and sends nothing. Otherwise
	/// the result arrives later through PurchaseSuccess or PurchaseFailed.
	/// </summary>
	public virtual global::System.Collections.IEnumerator initiatePurchaseProcess(IAPElement iapItem)
	{
		yield return null;
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			noInternetGO.SetActive(true);
			yield break;
		}
		requestedIAPItem = iapItem;
		purchaseInProgress = true;
		print("Buying Item: " + iapItem.iapName);
		iapManager.SendMessage("PurchaseProduct", iapItem.iapName);
		yield break;
	}

	/// <summary>
	/// "BuyAll" goes through unlockIAP with buyAllOption and sends no analytics event. Other names
	/// unlock only the first iapItems entry with that name; an unknown name unlocks nothing but is
	/// still reported as succeeded.
	/// </summary>
	public virtual void PurchaseSuccess(string productName)
	{
		Debug.Log("PurchaseSuccess: " + productName);
		purchaseInProgress = false;
		if (productName == "BuyAll")
		{
			unlockIAP(buyAllOption);
		}
		else
		{
			IAPElement[] array = iapItems;
			for (int i = 0; i < array.Length; i++)
			{
				IAPElement iAPElement = array[i];
				if (iAPElement.iapName == productName)
				{
					unlockIAP(iAPElement);
					break;
				}
			}
			AnalyticsEvent analyticsEvent = new AnalyticsEvent("InAppPurchase");
			analyticsEvent.Add("ProductName ", productName);
			analyticsEvent.Add("Result", "Succeded");
			AnalyticsSender.Instance.SendEvent(analyticsEvent);
		}
	}

	/// <summary>
	/// The failure callback carries no product name, so the analytics event records only the
	/// result.
	/// </summary>
	public virtual void PurchaseFailed()
	{
		purchaseInProgress = false;
		purchaseFailedGO.SetActive(true);
		AnalyticsEvent analyticsEvent = new AnalyticsEvent("InAppPurchase");
		analyticsEvent.Add("Result", "Failed or Cancelled");
		AnalyticsSender.Instance.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// Sends fadeTapped to every object tagged UIDialogueCamera. With DontRequireReceiver, objects
	/// lacking that handler are skipped without an error.
	/// </summary>
	public virtual void closeOtherOpenMenus()
	{
		GameObject[] dialogueCameras = GameObject.FindGameObjectsWithTag("UIDialogueCamera");
		for (int i = 0; i < dialogueCameras.Length; i++)
		{
			GameObject dialogueCamera = dialogueCameras[i];
			dialogueCamera.SendMessage("fadeTapped", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Dispatches on iapName. Each section checks that its Purchased flag is still 0, so an already
	/// stored item does not replay its unlock. Balloon has no such check and adds a balloon on
	/// every call.
	/// </summary>
	public virtual void unlockIAP(IAPElement iapItem)
	{
		print("Unlock " + iapItem.iapName);
		string iapName = iapItem.iapName;
		if (iapName == "Balloon")
		{
			GameObject.Find("BaloonStall").SendMessage("addBaloon");
		}
		else if (iapName == "BuyAll")
		{
			// The unlock coroutines store their Purchased flag before their first yield.
			// StartCoroutine runs them up to that yield at once, so the flag is already written
			// when the recount below reads it.
			if (PlayerPrefs.GetInt(iapItem.iapName + "Purchased", 0) == 0)
			{
				StartCoroutine(unlockAll());
			}
		}
		else if (iapName == "Toybox")
		{
			if (PlayerPrefs.GetInt(iapItem.iapName + "Purchased", 0) == 0)
			{
				StartCoroutine(unlockToyBox(iapItem));
			}
		}
		else if (iapName == "PaintSection")
		{
			if (PlayerPrefs.GetInt(iapItem.iapName + "Purchased", 0) == 0)
			{
				StartCoroutine(unlockPaintingArea(iapItem));
			}
		}
		else if (iapName == "MusicSection")
		{
			if (PlayerPrefs.GetInt(iapItem.iapName + "Purchased", 0) == 0)
			{
				StartCoroutine(unlockMusicSection(iapItem));
			}
		}
		else if (iapName == "GardenSection")
		{
			if (PlayerPrefs.GetInt(iapItem.iapName + "Purchased", 0) == 0)
			{
				StartCoroutine(unlockGarden(iapItem));
			}
		}
		else if (iapName == "TreasureIsland")
		{
			if (PlayerPrefs.GetInt(iapItem.iapName + "Purchased", 0) == 0)
			{
				StartCoroutine(unlockTreasureIsland(iapItem));
			}
		}
		else if (iapName == "PicnicBasket")
		{
			if (PlayerPrefs.GetInt(iapItem.iapName + "Purchased", 0) == 0)
			{
				StartCoroutine(unlockPicnicBasket(iapItem));
			}
		}
		else if (iapName == "Boat" && PlayerPrefs.GetInt(iapItem.iapName + "Purchased", 0) == 0)
		{
			StartCoroutine(unlockBoat(iapItem));
		}
		// Recount: an item counts as bought if either its stored flag or its purchased field is
		// set. Example: when unlocking Toybox while every other flag is 1, boughtAll ends true and
		// the corner button is hidden.
		iapItem.purchased = true;
		boughtAll = true;
		IAPElement[] array = iapItems;
		for (int i = 0; i < array.Length; i++)
		{
			IAPElement iAPElement = array[i];
			if (PlayerPrefs.GetInt(iAPElement.iapName + "Purchased", 0) == 0 && !iAPElement.purchased)
			{
				boughtAll = false;
			}
		}
		if (PlayerPrefs.GetInt("BuyAllPurchased", 0) == 1)
		{
			boughtAll = true;
		}
		if (boughtAll && iapUIButton != null)
		{
			iapUIButton.hide();
		}
	}

	/// <summary>
	/// Instances are kept in treasureIslandWireframes whichever array was passed.
	/// unlockTreasureIsland destroys them by index.
	/// </summary>
	public virtual void loadTreasureIsland(string[] prefabNames)
	{
		print("Loading Treasure Assets: " + prefabNames);
		treasureIslandWireframes = new GameObject[prefabNames.Length];
		for (int i = 0; i < prefabNames.Length; i++)
		{
			treasureIslandWireframes[i] = Instantiate((GameObject)Resources.Load("IAPObjects/" + prefabNames[i], typeof(GameObject)));
		}
	}

	/// <summary>
	/// Moves the camera by message rather than starting cameraScript.showNewArea. Loops once per
	/// wireframe name: it grows the matching fake if one exists and destroys the wireframe at the
	/// same index, 0.1 s apart. Half a second later the fakes are destroyed and the real prefabs
	/// are spawned.
	/// </summary>
	public virtual global::System.Collections.IEnumerator unlockTreasureIsland(IAPElement iapItem)
	{
		PlayerPrefs.SetInt(iapItem.iapName + "Purchased", 1);
		Camera.main.SendMessage("showNewArea", treasureCameraSnapPoint);
		while (cameraScript.animatedByOtherScript)
		{
			yield return new WaitForSeconds(0.1f);
		}
		AudioClip aClip = (AudioClip)Resources.Load("IAPAudio/" + iapItem.audioClipName, typeof(AudioClip));
		yield return new WaitForSeconds(0.5f);
		((AudioSource)GetComponent(typeof(AudioSource))).PlayOneShot(aClip);
		GameObject[] fakes = new GameObject[treasureIslandFakeNames.Length];
		for (int i = 0; i < treasureIslandWireframesNames.Length; i++)
		{
			if (i < treasureIslandFakeNames.Length)
			{
				GameObject fake = (fakes[i] = Instantiate((GameObject)Resources.Load("IAPObjects/" + treasureIslandFakeNames[i], typeof(GameObject))));
				StartCoroutine(animateIn(fake.transform, 0.67f, 0f, 2));
			}
			if (i < treasureIslandWireframes.Length && treasureIslandWireframes[i] != null)
			{
				Destroy(treasureIslandWireframes[i]);
			}
			yield return new WaitForSeconds(0.1f);
		}
		yield return new WaitForSeconds(0.5f);
		for (int j = 0; j < fakes.Length; j++)
		{
			Destroy(fakes[j]);
		}
		for (int k = 0; k < treasureIslandPrefabNames.Length; k++)
		{
			string prefabName = treasureIslandPrefabNames[k];
			Instantiate((GameObject)Resources.Load("IAPObjects/" + prefabName, typeof(GameObject)));
		}
	}

	/// <summary>
	/// The snap point is activated and the camera told to refresh its points before showNewArea, so
	/// the new point is known when the camera moves there. The separate "Unlocked" flag is written
	/// only after every object has been spawned.
	/// </summary>
	public virtual global::System.Collections.IEnumerator unlockPaintingArea(IAPElement iapItem)
	{
		PlayerPrefs.SetInt(iapItem.iapName + "Purchased", 1);
		paintCameraSnapPoint.SetActive(value: true);
		Camera.main.SendMessage("updateCameraSnapPoints");
		Camera.main.SendMessage("showNewArea", paintCameraSnapPoint);
		while (cameraScript.animatedByOtherScript)
		{
			yield return new WaitForSeconds(0.1f);
		}
		AudioClip aClip = (AudioClip)Resources.Load("IAPAudio/" + iapItem.audioClipName, typeof(AudioClip));
		yield return new WaitForSeconds(0.5f);
		((AudioSource)GetComponent(typeof(AudioSource))).PlayOneShot(aClip);
		for (int i = 0; i < paintAreaPrefabNames.Length; i++)
		{
			GameObject paintObject = Instantiate((GameObject)Resources.Load("IAPObjects/" + paintAreaPrefabNames[i], typeof(GameObject)));
			// Shrinks the matching wireframe only when the array is at least as long as the prefab
			// list, so index i is in range.
			if (paintAreaWireframes.Length >= paintAreaPrefabNames.Length && paintAreaWireframes[i] != null)
			{
				StartCoroutine(animateOut(paintAreaWireframes[i].transform));
			}
			StartCoroutine(animateIn(paintObject.transform, 0.5f, 0.4f, 1));
			// The pause between objects comes from Tween.QuadIn with start 0.1 and change -0.1
			// across the object count.
			float delay = Tween.QuadIn(i, 0.1f, -0.1f, paintAreaPrefabNames.Length);
			yield return new WaitForSeconds(delay);
		}
		PlayerPrefs.SetInt(iapItem.iapName + "Unlocked", 1);
		yield break;
	}

	/// <summary>
	/// A fake toy box grows over 0.4 s while the wireframe shrinks. After 0.5 s the fake is
	/// destroyed and the ToyBox prefab is spawned.
	/// </summary>
	public virtual global::System.Collections.IEnumerator unlockToyBox(IAPElement iapItem)
	{
		PlayerPrefs.SetInt(iapItem.iapName + "Purchased", 1);
		playCameraSnapPoint.SetActive(value: true);
		Camera.main.SendMessage("updateCameraSnapPoints");
		StartCoroutine(cameraScript.showNewArea(playCameraSnapPoint));
		while (cameraScript.animatedByOtherScript)
		{
			yield return new WaitForSeconds(0.1f);
		}
		AudioClip aClip = (AudioClip)Resources.Load("IAPAudio/" + iapItem.audioClipName, typeof(AudioClip));
		yield return new WaitForSeconds(0.5f);
		if (aClip != null)
		{
			((AudioSource)GetComponent(typeof(AudioSource))).PlayOneShot(aClip);
		}
		GameObject toyBox = Instantiate((GameObject)Resources.Load("IAPObjects/ToyBoxFake", typeof(GameObject)));
		StartCoroutine(animateOut(toyBoxWireframe.transform));
		StartCoroutine(animateIn(toyBox.transform, 0.5f, 0.4f, 2));
		yield return new WaitForSeconds(0.5f);
		Destroy(toyBox);
		toyBox = Instantiate((GameObject)Resources.Load("IAPObjects/ToyBox", typeof(GameObject)));
		yield break;
	}

	/// <summary>
	/// Removes any wireframe first, so this can follow loadWireframeToyBox without leaving both in
	/// the scene.
	/// </summary>
	public virtual void loadToyBox()
	{
		print("Loading Toybox");
		if (toyBoxWireframe != null)
		{
			Destroy(toyBoxWireframe);
		}
		Instantiate((GameObject)Resources.Load("IAPObjects/ToyBox", typeof(GameObject)));
		playCameraSnapPoint.SetActive(value: true);
		Camera.main.SendMessage("updateCameraSnapPoints");
	}

	public virtual void loadWireframeToyBox()
	{
		toyBoxWireframe = Instantiate((GameObject)Resources.Load("IAPObjects/ToyBoxWireframe", typeof(GameObject)));
	}

	/// <summary>
	/// The check below compares array references, so only passing the paintAreaPrefabNames field
	/// itself activates the paint snap point; a different array with the same names would not.
	/// </summary>
	public virtual void loadPaintArea(string[] prefabNames)
	{
		print("Loading Painting Assets: " + prefabNames);
		paintAreaWireframes = new GameObject[prefabNames.Length];
		for (int i = 0; i < prefabNames.Length; i++)
		{
			paintAreaWireframes[i] = Instantiate((GameObject)Resources.Load("IAPObjects/" + prefabNames[i], typeof(GameObject)));
		}
		if (prefabNames == paintAreaPrefabNames)
		{
			paintCameraSnapPoint.SetActive(value: true);
			Camera.main.SendMessage("updateCameraSnapPoints");
		}
	}

	/// <summary>
	/// The music area object swaps its own content in response to the message. The snap point is
	/// then activated and the camera refreshed.
	/// </summary>
	public virtual void loadMusicSection()
	{
		print("Loading Music Section");
		musicArea.SendMessage("loadUnlockedMusicArea");
		musicCameraSnapPoint.SetActive(value: true);
		Camera.main.SendMessage("updateCameraSnapPoints");
	}

	public virtual void loadWireframeMusicSection()
	{
		musicArea.SendMessage("loadLockedMusicArea");
	}

	/// <summary>
	/// Ends by calling loadMusicSection, which activates the snap point again and switches the
	/// music area to its unlocked state.
	/// </summary>
	public virtual global::System.Collections.IEnumerator unlockMusicSection(IAPElement iapItem)
	{
		PlayerPrefs.SetInt(iapItem.iapName + "Purchased", 1);
		musicCameraSnapPoint.SetActive(value: true);
		Camera.main.SendMessage("updateCameraSnapPoints");
		StartCoroutine(cameraScript.showNewArea(musicCameraSnapPoint));
		while (cameraScript.animatedByOtherScript)
		{
			yield return new WaitForSeconds(0.1f);
		}
		AudioClip aClip = (AudioClip)Resources.Load("IAPAudio/" + iapItem.audioClipName, typeof(AudioClip));
		yield return new WaitForSeconds(0.5f);
		((AudioSource)GetComponent(typeof(AudioSource))).PlayOneShot(aClip);
		loadMusicSection();
		yield break;
	}

	/// <summary>
	/// The FlowerPotFake template is lifted to y 50 and used as the source for one clone per
	/// wireframe pot. Each clone copies that pot's position and scale, grows while the wireframe
	/// shrinks, and is destroyed after 0.5 s when FlowerPotsIAP is spawned.
	/// </summary>
	public virtual global::System.Collections.IEnumerator unlockGarden(IAPElement iapItem)
	{
		PlayerPrefs.SetInt(iapItem.iapName + "Purchased", 1);
		StartCoroutine(cameraScript.showNewArea(gardenCameraSnapPoint));
		while (cameraScript.animatedByOtherScript)
		{
			yield return new WaitForSeconds(0.1f);
		}
		AudioClip aClip = (AudioClip)Resources.Load("IAPAudio/" + iapItem.audioClipName, typeof(AudioClip));
		yield return new WaitForSeconds(0.5f);
		((AudioSource)GetComponent(typeof(AudioSource))).PlayOneShot(aClip);
		GameObject fakePot = Instantiate((GameObject)Resources.Load("IAPObjects/FlowerPotFake", typeof(GameObject)));
		Vector3 position = fakePot.transform.position;
		position.y = 50f;
		fakePot.transform.position = position;
		GameObject[] fakePots = new GameObject[flowerPotWireframes.Length];
		for (int i = 0; i < flowerPotWireframes.Length; i++)
		{
			fakePots[i] = Instantiate(fakePot, flowerPotWireframes[i].transform.position, Quaternion.identity);
			fakePots[i].transform.localScale = flowerPotWireframes[i].transform.localScale;
			StartCoroutine(animateOut(flowerPotWireframes[i].transform));
			StartCoroutine(animateIn(fakePots[i].transform, 0.5f, 0.4f, 3));
			float delay = Tween.QuadIn(i, 0.1f, -0.1f, flowerPotWireframes.Length);
			yield return new WaitForSeconds(delay);
		}
		Destroy(fakePot);
		yield return new WaitForSeconds(0.5f);
		for (int j = 0; j < fakePots.Length; j++)
		{
			Destroy(fakePots[j]);
		}
		Instantiate((GameObject)Resources.Load("IAPObjects/FlowerPotsIAP", typeof(GameObject)));
		yield break;
	}

	public virtual void loadGarden()
	{
		Instantiate((GameObject)Resources.Load("IAPObjects/FlowerPotsIAP", typeof(GameObject)));
	}

	/// <summary>
	/// Clones one PotWireFrame per placeholder, copying position, rotation and scale, and names
	/// them "Flowerpot WF-0", "Flowerpot WF-1" and so on. The source instance is destroyed, then
	/// FlowersAndSeeds is told to load its garden.
	/// </summary>
	public virtual void loadWireframeGarden()
	{
		GameObject original = Instantiate((GameObject)Resources.Load("IAPObjects/PotWireFrame", typeof(GameObject)));
		flowerPotWireframes = new GameObject[potPlaceHolders.Length];
		for (int i = 0; i < potPlaceHolders.Length; i++)
		{
			flowerPotWireframes[i] = Instantiate(original, potPlaceHolders[i].position, potPlaceHolders[i].rotation);
			flowerPotWireframes[i].name = "Flowerpot WF-" + i;
			flowerPotWireframes[i].transform.localScale = potPlaceHolders[i].localScale;
		}
		Destroy(original);
		GameObject.Find("FlowersAndSeeds").SendMessage("loadGarden");
	}

	public virtual void loadPicnicBasket()
	{
		if (picnicBasketWire != null)
		{
			Destroy(picnicBasketWire);
		}
		Instantiate((GameObject)Resources.Load("IAPObjects/PicnicBasket", typeof(GameObject)));
	}

	public virtual void loadWireframePicnicBasket()
	{
		picnicBasketWire = Instantiate((GameObject)Resources.Load("IAPObjects/PicnicBasketWireframe", typeof(GameObject)));
	}

	/// <summary>
	/// Moves the camera to sleepCameraSnapPoint. It shrinks the wireframe only if one was spawned,
	/// and grows the basket with particle colour 0.
	/// </summary>
	public virtual global::System.Collections.IEnumerator unlockPicnicBasket(IAPElement iapItem)
	{
		PlayerPrefs.SetInt(iapItem.iapName + "Purchased", 1);
		StartCoroutine(cameraScript.showNewArea(sleepCameraSnapPoint));
		while (cameraScript.animatedByOtherScript)
		{
			yield return new WaitForSeconds(0.1f);
		}
		AudioClip aClip = (AudioClip)Resources.Load("IAPAudio/" + iapItem.audioClipName, typeof(AudioClip));
		yield return new WaitForSeconds(0.5f);
		((AudioSource)GetComponent(typeof(AudioSource))).PlayOneShot(aClip);
		GameObject picnicBasket = Instantiate((GameObject)Resources.Load("IAPObjects/PicnicBasket", typeof(GameObject)));
		if (picnicBasketWire != null)
		{
			StartCoroutine(animateOut(picnicBasketWire.transform));
		}
		StartCoroutine(animateIn(picnicBasket.transform, 0.5f, 0.4f, 0));
		yield break;
	}

	public virtual void loadBoat()
	{
		if (boatWire != null)
		{
			Destroy(boatWire);
		}
		Instantiate((GameObject)Resources.Load("IAPObjects/Leaf-Boat-Master", typeof(GameObject)));
		waterCameraSnapPoint.SetActive(value: true);
		Camera.main.SendMessage("updateCameraSnapPoints");
	}

	public virtual void loadWireframeBoat()
	{
		boatWire = Instantiate((GameObject)Resources.Load("IAPObjects/Leaf-Boat-WF", typeof(GameObject)));
	}

	/// <summary>
	/// The flag is stored even when the boat is not loaded this season. Start then spawns the full
	/// boat whenever a later season loads it.
	/// </summary>
	public virtual global::System.Collections.IEnumerator unlockBoat(IAPElement iapItem)
	{
		PlayerPrefs.SetInt(iapItem.iapName + "Purchased", 1);
		if (!isLoadingBoat)
		{
			yield break;
		}
		boatCameraSnapPoint.SetActive(value: true);
		StartCoroutine(cameraScript.showNewArea(boatCameraSnapPoint));
		while (cameraScript.animatedByOtherScript)
		{
			yield return new WaitForSeconds(0.1f);
		}
		AudioClip aClip = (AudioClip)Resources.Load("IAPAudio/" + iapItem.audioClipName, typeof(AudioClip));
		yield return new WaitForSeconds(0.5f);
		((AudioSource)GetComponent(typeof(AudioSource))).PlayOneShot(aClip);
		GameObject boat = Instantiate((GameObject)Resources.Load("IAPObjects/Leaf-Boat-Master", typeof(GameObject)));
		if (boatWire != null)
		{
			StartCoroutine(animateOut(boatWire.transform));
		}
		StartCoroutine(animateIn(boat.transform, 0.5f, 0.4f, 0));
		waterCameraSnapPoint.SetActive(value: true);
		Camera.main.SendMessage("updateCameraSnapPoints");
	}

	/// <summary>
	/// Stores BuyAllPurchased first, so each unlockIAP recount below sees it and keeps boughtAll
	/// true. Items are unlocked one at a time, waiting for the camera to finish and then one more
	/// second, so their animations do not overlap.
	/// </summary>
	public virtual global::System.Collections.IEnumerator unlockAll()
	{
		PlayerPrefs.SetInt("BuyAllPurchased", 1);
		print("Total to unlock: " + iapItems.Length);
		IAPElement[] array = iapItems;
		for (int i = 0; i < array.Length; i++)
		{
			IAPElement iAPElement2 = array[i];
			if (iAPElement2.purchased)
			{
				continue;
			}
			print("unlocking all: " + iAPElement2.iapName);
			// An item is skipped if either its purchased field or its stored flag is already set.
			if (PlayerPrefs.GetInt(iAPElement2.iapName + "Purchased", 0) == 0)
			{
				unlockIAP(iAPElement2);
				while (cameraScript.animatedByOtherScript)
				{
					yield return new WaitForSeconds(0.1f);
				}
				yield return new WaitForSeconds(1f);
			}
		}
	}

	/// <summary>
	/// Grows the transform from initScale times its current scale back to that scale using
	/// Tween.BackOut with 1.7. Example: localScale (2,2,2) with initScale 0.5 starts at (1,1,1)
	/// with change (1,1,1). Particles burst once past the halfway point, or after the loop if it
	/// never passed it, such as with a duration of 0.
	/// </summary>
	public virtual global::System.Collections.IEnumerator animateIn(Transform animTransform, float initScale, float duration, int particleColorIndex)
	{
		float time = 0f;
		Vector3 startScale = animTransform.localScale * initScale;
		Vector3 targetScale = animTransform.localScale;
		Vector3 changeInScale = targetScale - startScale;
		bool bursted = false;
		while (time < duration)
		{
			if (animTransform != null)
			{
				animTransform.localScale = Tween.BackOut(time, startScale, changeInScale, duration, 1.7f);
			}
			if (time > duration * 0.5f && !bursted)
			{
				bursted = true;
				// The particle emitter is placed 2 units from the object toward the camera.
				dotParticles.transform.position = animTransform.position;
				dotParticles.transform.position += (Camera.main.transform.position - animTransform.position).normalized * 2f;
				particleScript.burstSingleColour(particleColorIndex, 16);
			}
			time += Time.deltaTime;
			yield return null;
		}
		if (!bursted)
		{
			dotParticles.transform.position = animTransform.position;
			dotParticles.transform.position += (Camera.main.transform.position - animTransform.position).normalized * 2f;
			particleScript.burstSingleColour(particleColorIndex, 16);
		}
		if (animTransform != null)
		{
			animTransform.localScale = targetScale;
		}
	}

	/// <summary>
	/// Uses the same 2-unit offset toward the camera as animateIn, but fires the emitter's "burst"
	/// message instead of a single-colour burst.
	/// </summary>
	public virtual void particleBurst(Vector3 pos)
	{
		dotParticles.transform.position = pos;
		dotParticles.transform.position += (Camera.main.transform.position - pos).normalized * 2f;
		dotParticles.SendMessage("burst", 16);
	}

	/// <summary>
	/// Shrinks the transform to zero over 0.3 s with Tween.QuadIn, with change equal to minus the
	/// start scale, then destroys its GameObject. Callers therefore never destroy the object
	/// themselves.
	/// </summary>
	public virtual global::System.Collections.IEnumerator animateOut(Transform animTransform)
	{
		float time = 0f;
		float duration = 0.3f;
		Vector3 startScale = animTransform.localScale;
		while (time < duration)
		{
			animTransform.localScale = Tween.QuadIn(time, startScale, -startScale, duration);
			time += Time.deltaTime;
			yield return null;
		}
		Destroy(animTransform.gameObject);
	}
}
