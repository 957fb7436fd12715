/*
 * Builds and animates a scrolling product shelf, and sends the buyer to a store link through an
 * optional swipe gate. Start picks sizes from the canvas height and runs two coroutines at once:
 * one slides the shelf in, the other loads shared textures, waits for the resource manager and a
 * resource lock, then fills the shelf. Each item first gets an empty placeholder, so the content
 * width and order are fixed before its texture streams in. Tapping an item either opens the gate
 * or goes straight to the store; closing slides the shelf out, then frees its textures and
 * destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ionic.Zlib;

public class ElmeRoUI : MonoBehaviour {

	public GameObject itemPrefab;
	public SwipeGate swipeGate;
	public GameObject noConnectionDialogue;

	public Button CloseButton;
	public BackButtonSupportElement BackButtonSupportElement;

	[SerializeField]
	private ScrollRect scrollRect;
	[SerializeField]
	private RectTransform shelfRect;
	[SerializeField]
	private RawImage shelfBGRawImage;
	[SerializeField]
	private RectTransform scrollContentRect;
	[SerializeField]
	private Image faderImage;

	[SerializeField]
	private bool useSwipeGate = true;


	/// <summary>
	/// Shared by every shelf instance; GetTextures loads each one only while it is still null, so
	/// later shelves reuse them.
	/// </summary>
	private static Texture2D _shelfBG = null;
	private static Texture2D _bookMask;
	private static Texture2D _brickMask;
	private static Texture2D _iconMask;
	private static Texture2D _strapFree;
	private static Texture2D _strapSale;


	/// <summary>
	/// Static so the horizontal scroll position carries over to the next shelf that is opened.
	/// </summary>
	private static float lastScrollPos;
	private float scrollContentRectHeight;	// height for 1.0 scale book and bricks


	/// <summary>
	/// Side length of the square promo strap image, set in Start.
	/// </summary>
	private float strapSize;


	private Texture2D loadedIconFromPersistentData;
	private Texture2D loadedIconFromResources;


	private float brickWidth;
	private float bookWidth;
	private HorizontalLayoutGroup horLayoutGroup;


	/// <summary>
	/// Bumped by each open or close animation; a running animation stops as soon as the value no
	/// longer matches the one it captured.
	/// </summary>
	private int openCloseID;


	void Start() {
		// Two size sets: a canvas exactly 500 high gets the smaller set, and any other height gets
		// the larger.
		if (CanvasController.CanvasSize.y == 500) {
			shelfRect.sizeDelta = new Vector2(0f, 200f);
			scrollContentRectHeight = 140.625f;
			strapSize = 87.5f;
		}
		else {
			shelfRect.sizeDelta = new Vector2(0f, 256f);
			scrollContentRectHeight = 180;
			strapSize = 112f;
		}


		// Widths scale with the content height; at 180 a brick is 328 and a book 160, and at
		// 140.625 they are 256.25 and 125.
		brickWidth = 1.8222222222222f * scrollContentRectHeight;
		bookWidth = 0.8888888888889f * scrollContentRectHeight;
		horLayoutGroup = scrollContentRect.GetComponent<HorizontalLayoutGroup>();

		faderImage.color = Color.clear;
		// Moves the shelf down by its own height so it starts out of view. With an x size of 0
		// this only changes y, and OpenCoroutine slides it up from here.
		shelfRect.anchoredPosition = -shelfRect.sizeDelta;

		// Both coroutines run at the same time, so the shelf slides in while its contents are
		// still loading.
		StartCoroutine(OpenCoroutine());
		StartCoroutine(LoadBookShelfCoroutine());
	}

	void OnDestroy() {
		// Releases the lock in case the object is destroyed while LoadBookShelfCoroutine still
		// holds it.
		ElmeRoResourcesLock.ReleaseLock(this);
	}


	/// <summary>
	/// Loads the shared textures, waits for the manager and lock, sizes the scroll content, then
	/// fills each slot in turn and releases the lock.
	/// </summary>
	private IEnumerator LoadBookShelfCoroutine() {
		yield return GetTextures();

		RawImage iconImage = swipeGate.image as RawImage;
		// The gate icon's material takes the icon mask, which is only available once GetTextures
		// has finished.
		iconImage.material.SetTexture("_Mask", _iconMask);

		while (!ElmeRoResourceManager.Instance.IsReady) {
			yield return null;
		}

		// Polls once per frame until RequestLock returns true. The lock is held until every item
		// has been instantiated.
		while (!ElmeRoResourcesLock.RequestLock(this)) {
			yield return null;
		}


		BookshelfItemDesc[] itemDescriptors = ElmeRoResourceManager.Instance.GetBookshelfItemDescriptors();

		// Content width is spacing between items, plus the padding, plus each item's width. For
		// example, a book, a brick and a book with spacing 10, padding 20+20 and height 180 give
		// 20 + 40 + 160 + 328 + 160 = 708.
		float scrollContentRectWidth  = horLayoutGroup.spacing * (itemDescriptors.Length - 1);
		scrollContentRectWidth += horLayoutGroup.padding.left + horLayoutGroup.padding.right;
		RectTransform[] placeHolders = new RectTransform[itemDescriptors.Length];

		for (int i = 0; i < itemDescriptors.Length; i++) {
			scrollContentRectWidth += itemDescriptors[i].type == ElmeRo.TextureType.Book ? bookWidth : brickWidth;

			// Empty placeholders reserve each item's slot in the layout group, so items keep their
			// order as they load one by one.
			GameObject placeHolder = new GameObject();
			placeHolders[i] = placeHolder.AddComponent<RectTransform>();
			if (itemDescriptors[i].type == ElmeRo.TextureType.Book) {
				placeHolders[i].sizeDelta = new Vector2(bookWidth, 0f);
			}
			else {
				placeHolders[i].sizeDelta = new Vector2(brickWidth, 0f);
			}

			placeHolders[i].SetParent(scrollContentRect, false);
		}
		scrollContentRect.sizeDelta = new Vector2(scrollContentRectWidth, 0f);
		// Applied only after the content width is set, because a normalized position means
		// different offsets for different widths.
		scrollRect.horizontalNormalizedPosition = lastScrollPos;

		for (int i = 0; i < itemDescriptors.Length; i++) {
			// Items load one after another, each waiting for its own texture request.
			yield return StartCoroutine(InstantiateBookshelfItem(itemDescriptors[i], placeHolders[i]));
		}

		ElmeRoResourcesLock.ReleaseLock(this);
	}


	private List<Texture2D> loadedProductTexturesFromPersistent = new List<Texture2D>();
	private List<Texture2D> loadedProductTexturesFromResources = new List<Texture2D>();

	/// <summary>
	/// Waits for the item texture, then swaps the placeholder for a prefab instance with its mask,
	/// strap and tap handler, and fades it in.
	/// </summary>
	private IEnumerator InstantiateBookshelfItem(BookshelfItemDesc itemDesc, RectTransform placeholderRect) {
		ElmeRoTextureRequest request = ElmeRoResourceManager.Instance.LoadItemTextureAsync(itemDesc);
		while (!request.IsDone) {
			yield return null;
		}

		Texture2D itemTex = request.GetTexture();
		// With no texture, the slot is dropped and the content shrinks by the item's width plus
		// one spacing, e.g. 160 + 10 for a book.
		if (itemTex == null) {
			Destroy(placeholderRect.gameObject);
			float desiredWidth = itemDesc.type == ElmeRo.TextureType.Book ? bookWidth : brickWidth;
			scrollContentRect.sizeDelta -= Vector2.right * (desiredWidth + horLayoutGroup.spacing);
			yield break;
		}

		// Textures are sorted by where they came from, because ClearTexturesFromMemory destroys
		// disk textures but unloads Resources textures.
		if (request is ElmeRoDiskTextureRequest) {
			loadedProductTexturesFromPersistent.Add(itemTex);
		}
		else {
			loadedProductTexturesFromResources.Add(itemTex);
		}

		GameObject newItem = Instantiate(itemPrefab);
		newItem.transform.SetParent(scrollContentRect, false);
		// The new item takes the placeholder's index before the placeholder is destroyed, so it
		// lands in the same slot.
		newItem.transform.SetSiblingIndex(placeholderRect.GetSiblingIndex());
		Destroy(placeholderRect.gameObject);

		RectTransform newItemRect = newItem.GetComponent<RectTransform>();
		ElmeRoUIItem bookshelfUIItem = newItem.GetComponent<ElmeRoUIItem>();
		bookshelfUIItem.productImage.texture = itemTex;
		// A copy of the material for each item, so setting one item's mask or fade colour leaves
		// the others unchanged. ClearTexturesFromMemory destroys these copies.
		bookshelfUIItem.productImage.material = Instantiate(bookshelfUIItem.productImage.material);
		if (itemDesc.strap != ElmeRo.Promo.None) {
			bookshelfUIItem.strapImage.gameObject.SetActive(true);
			if (itemDesc.strap == ElmeRo.Promo.Free) {
				bookshelfUIItem.strapImage.texture = _strapFree;
			}
			else {
				bookshelfUIItem.strapImage.texture = _strapSale;
			}
			bookshelfUIItem.strapImage.rectTransform.sizeDelta = Vector2.one * strapSize;
		}

		if (itemDesc.type == ElmeRo.TextureType.Book) {
			newItemRect.sizeDelta = new Vector2(bookWidth, newItemRect.sizeDelta.y);
			bookshelfUIItem.productImage.material.SetTexture("_Mask", _bookMask);
		}
		else {
			newItemRect.sizeDelta = new Vector2(brickWidth, newItemRect.sizeDelta.y);
			bookshelfUIItem.productImage.material.SetTexture("_Mask", _brickMask);
		}

		// The lambda captures this item's descriptor, so each button reports its own product.
		bookshelfUIItem.button.onClick.AddListener(() => ProductTapped(itemDesc));

		StartCoroutine(FadeIn(bookshelfUIItem.productImage.material, 0.11f));
	}

	/// <summary>
	/// Fades the material's alpha from 0 to 1 on unscaled real time. It starts at a small elapsed
	/// time so the first frame already shows some alpha, and it ends exactly at white.
	/// </summary>
	private IEnumerator FadeIn(Material mat, float duration) {
		float time = Mathf.Min(0.017f, duration);
		float initTime = Time.realtimeSinceStartup;

		Color startColor = Color.white;
		startColor.a = 0f;
		while (time < duration) {
			float t = time / duration;
			mat.color = Color.Lerp(startColor, Color.white, t);

			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}

		mat.color = Color.white;
	}

	/// <summary>
	/// Each texture path is the asset name plus a resolution suffix; the two strap textures also
	/// get a locale suffix. Each load is skipped when its static is already set.
	/// </summary>
	private IEnumerator GetTextures() {

		if (_shelfBG == null) {
			ResourceRequest rr = Resources.LoadAsync<Texture>("ElmeRo/Textures/shelf" + ElmeRoHelper.GetAssetSizeFileSuffix(ElmeRoHelper.GetCurrentResolution()));
			yield return rr;
			_shelfBG = (Texture2D)rr.asset;
		}
		shelfBGRawImage.texture = _shelfBG;


		if (_bookMask == null) {
			ResourceRequest rr = Resources.LoadAsync<Texture>("ElmeRo/Textures/masks/book" + ElmeRoHelper.GetAssetSizeFileSuffix(ElmeRoHelper.GetCurrentResolution()));
			yield return rr;
			_bookMask = (Texture2D)rr.asset;
		}
		if (_brickMask == null) {
			ResourceRequest rr = Resources.LoadAsync<Texture>("ElmeRo/Textures/masks/brick" + ElmeRoHelper.GetAssetSizeFileSuffix(ElmeRoHelper.GetCurrentResolution()));
			yield return rr;
			_brickMask = (Texture2D)rr.asset;
		}
		if (_iconMask == null) {
			ResourceRequest rr = Resources.LoadAsync<Texture>("ElmeRo/Textures/masks/icon" + ElmeRoHelper.GetAssetSizeFileSuffix(ElmeRoHelper.GetCurrentResolution()));
			yield return rr;
			_iconMask = (Texture2D)rr.asset;
		}

		if (_strapFree == null) {
			ResourceRequest rr = Resources.LoadAsync<Texture>("ElmeRo/Textures/straps/strapfree" + ElmeRoHelper.GetLocaleFileSuffix(ElmeRoHelper.GetCurrentLocale()) + ElmeRoHelper.GetAssetSizeFileSuffix(ElmeRoHelper.GetCurrentResolution()));
			yield return rr;
			_strapFree = (Texture2D)rr.asset;
		}
		if (_strapSale == null) {
			ResourceRequest rr = Resources.LoadAsync<Texture>("ElmeRo/Textures/straps/sale" + ElmeRoHelper.GetLocaleFileSuffix(ElmeRoHelper.GetCurrentLocale()) + ElmeRoHelper.GetAssetSizeFileSuffix(ElmeRoHelper.GetCurrentResolution()));
			yield return rr;
			_strapSale = (Texture2D)rr.asset;
		}
	}


	/// <summary>
	/// With the gate on, this replays the open animation, which cancels a running close. It then
	/// shows the gate, wires its pass event and loads the product icon. Without the gate, the
	/// launcher (if one exists) and GatePassed run at once.
	/// </summary>
	public void ProductTapped(BookshelfItemDesc itemDesc) {
		Debug.Log("Tapped: " + itemDesc.product);
		if (useSwipeGate) {
			StartCoroutine(OpenCoroutine());
			swipeGate.gameObject.SetActive(true);
			// Clears earlier listeners so that passing the gate only acts on the product tapped
			// last.
			swipeGate.onPass.RemoveAllListeners();
			swipeGate.onPass.AddListener(() => GatePassed(itemDesc));

			AutoBookshelfLauncher launcher = FindObjectOfType<AutoBookshelfLauncher>();
			if (launcher != null) {
				swipeGate.onPass.AddListener(() => launcher.GatePassed(itemDesc));
			}

			StartCoroutine(LoadIcon(itemDesc));
		}
		else {
			AutoBookshelfLauncher launcher = FindObjectOfType<AutoBookshelfLauncher>();
			if (launcher != null) {
				launcher.GatePassed(itemDesc);
			}
			GatePassed(itemDesc);
		}
	}



	/// <summary>
	/// Hides the gate and frees its icon first. It then opens the store link when some network is
	/// reachable, or shows the no-connection dialogue otherwise.
	/// </summary>
	public void GatePassed(BookshelfItemDesc itemDesc) {
		Debug.Log("GatePassed: " + itemDesc.product);
		GateFadeTapped();

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			DisplayNoConnectionDialogue();
		}
		else {
			Application.OpenURL(itemDesc.storeUrl);
		}
	}


	/// <summary>
	/// Hides the gate and releases the icon by where it came from: a disk texture is destroyed, a
	/// Resources texture is unloaded.
	/// </summary>
	public void GateFadeTapped() {
		Debug.Log("GateFadeTapped()");
		swipeGate.gameObject.SetActive(false);

		if (loadedIconFromPersistentData != null) {
			Destroy(loadedIconFromPersistentData);
		}
		if (loadedIconFromResources != null) {
			Resources.UnloadAsset(loadedIconFromResources);
		}
	}


	/// <summary>
	/// Incremented by each LoadIcon call, so only the most recent icon request applies its result.
	/// </summary>
	private int loadIconID;

	private IEnumerator LoadIcon(BookshelfItemDesc itemDesc) {
		loadIconID++;
		int internalID = loadIconID;

		// The icon's container stays hidden until a texture arrives; if the load returns null, it
		// stays hidden.
		swipeGate.image.rectTransform.parent.gameObject.SetActive(false);

		ElmeRoTextureRequest request = ElmeRoResourceManager.Instance.LoadIconTextureAsync(itemDesc);
		// Stops waiting if a newer tap has started another icon load, and then drops this result.
		while (!request.IsDone && loadIconID == internalID) {
			yield return null;
		}

		if (loadIconID == internalID) {
			Texture2D iconTexture = request.GetTexture();
			if (iconTexture == null) {
				yield break;
			}

			if (request is ElmeRoDiskTextureRequest) {
				loadedIconFromPersistentData = iconTexture;
			}
			else {
				loadedIconFromResources = iconTexture;
			}

			swipeGate.image.rectTransform.parent.gameObject.SetActive(true);

			RawImage rawImage = swipeGate.image as RawImage;
			rawImage.texture = iconTexture;
		}
	}


	private void DisplayNoConnectionDialogue() {
		Debug.Log("connection error msg");

		GameObject newDialogue = Instantiate(noConnectionDialogue);
		// Parented beside the shelf rather than under it, so the dialogue is not moved along with
		// the shelf.
		newDialogue.transform.SetParent(this.transform.parent, false);
	}


	public void Close() {
		StartCoroutine(CloseCoroutine());
	}

	/// <summary>
	/// Slides the shelf to y 0 and fades the backdrop to half alpha. The duration scales with the
	/// distance left: fully hidden takes 0.4 s, and half hidden takes 0.2 s.
	/// </summary>
	private IEnumerator OpenCoroutine() {
		openCloseID++;
		int internalID = openCloseID;
		float time = 0;
		float initTime = Time.realtimeSinceStartup;
		float duration = 0.4f * (Mathf.Abs(shelfRect.anchoredPosition.y) / shelfRect.sizeDelta.y);
		Vector2 startAnchoredPos = shelfRect.anchoredPosition;
		Color faderStartColor = faderImage.color;
		Color faderTargetColor = faderStartColor;
		faderTargetColor.a = 0.5f;
		while (time < duration && internalID == openCloseID) {
			float t = time / duration;
			// Ease-out curve: t = 0.5 maps to 0.75, so the motion slows toward the end.
			t = -t * (t - 2);
			shelfRect.anchoredPosition = Vector2.Lerp(startAnchoredPos, Vector2.zero, t);
			faderImage.color = Color.Lerp(faderStartColor, faderTargetColor, t);

			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}

		if (internalID == openCloseID) {
			shelfRect.anchoredPosition = Vector2.zero;
		}
	}

	/// <summary>
	/// Slides the shelf back down by its height and fades the backdrop to clear, with ease-in (t
	/// squared) on position. It frees textures and destroys the object only if no newer animation
	/// has started.
	/// </summary>
	private IEnumerator CloseCoroutine() {
		openCloseID++;
		int internalID = openCloseID;
		float time = 0;
		float initTime = Time.realtimeSinceStartup;
		// From fully open (y 0) this takes 0.3 s; from half open (y = -128 with height 256) it
		// takes 0.15 s.
		float duration = 0.3f * (shelfRect.anchoredPosition.y / shelfRect.sizeDelta.y + 1f);
		Vector2 startAnchoredPos = shelfRect.anchoredPosition;
		Color faderStartColor = faderImage.color;
		Color faderTargetColor = faderStartColor;
		faderTargetColor.a = 0f;
		while (time < duration && internalID == openCloseID) {
			float t = time / duration;
			shelfRect.anchoredPosition = Vector2.Lerp(startAnchoredPos, -shelfRect.sizeDelta, t * t);
			faderImage.color = Color.Lerp(faderStartColor, faderTargetColor, t);

			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}

		if (internalID == openCloseID) {
			ClearTexturesFromMemory();
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Frees the product textures by where they came from, then destroys every item's material
	/// copy.
	/// </summary>
	public void ClearTexturesFromMemory() {
		for (int i = 0; i < loadedProductTexturesFromPersistent.Count; i++) {
			if (loadedProductTexturesFromPersistent[i] != null) {
				Destroy(loadedProductTexturesFromPersistent[i]);
			}
		}
		loadedProductTexturesFromPersistent.Clear();

		for (int i = 0; i < loadedProductTexturesFromResources.Count; i++) {
			if (loadedProductTexturesFromResources[i] != null) {
				Resources.UnloadAsset(loadedProductTexturesFromResources[i]);
			}
		}
		loadedProductTexturesFromResources.Clear();

		// Destroys the per-item material copies made in InstantiateBookshelfItem.
		foreach (ElmeRoUIItem item in scrollContentRect.GetComponentsInChildren<ElmeRoUIItem>()) {
			Destroy(item.productImage.material);
		}
	}


	/// <summary>
	/// Stores the x of the scroll position so the next shelf opens at the same place.
	/// </summary>
	public void ScrollPosChanged(Vector2 normalizedPos) {
		lastScrollPos = normalizedPos.x;
	}
}
