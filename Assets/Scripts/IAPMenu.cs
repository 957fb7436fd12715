/*
 * Store menu shown over a paused game: enabling it freezes time, blocks camera input and scales
 * the content panel in. Product buttons report back through iapButtonClicked, which handles the
 * balloon item locally, warns when a purchase is already running, or opens a parent gate for a
 * product not yet bought. Restore looks up the content manager and either unlocks everything or
 * starts the buy-all flow, then destroys the menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class IAPMenu : MonoBehaviour
{
	public GameObject iapMenuButtonPrefab;
	public Transform contentPanel;
	public Image fadeImage;
	IAPElement[] iapItems;
	public bool showGetBaloon;
	public GameObject buyAllMenuButtonPrefab;
	bool iapsUnlocked;

	GameObject iapContentManager;
	public GameObject parentGatePrefab;
	public GameObject purchaseInProgressWarning;

	public int pointerDowns;

	// Use this for initialization
	public virtual void Start()
	{

	}

	public virtual void OnEnable()
	{
		StartCoroutine(animateIn());
	
		Debug.LogWarning("MainMenu Start(), Input.touchCount: " + Input.touchCount);
		pointerDowns = -Input.touchCount + 1;

		Camera.main.SendMessage("enableInput", false);

		Time.timeScale = 0;



	}
	public virtual void Update()
	{
	
	}

	public virtual void OnDisable()
	{
		Time.timeScale = 1.0f;

		Camera.main.SendMessage("enableInput", true);
	}

	public virtual void iapButtonClicked(IAPElement clickedIAPItem)
	{
		if (string.IsNullOrEmpty(clickedIAPItem.iapName))
		{
			return;
		}
		// The balloon item is not bought. It adds a balloon at the stall object and then tries to
		// close the menu, which only happens if fadeTapped's press count allows it.
		if (clickedIAPItem.iapName == "Balloon")
		{
			GameObject.Find("BaloonStall").SendMessage("addBaloon");
			fadeTapped();
			return;
		}
		if (!clickedIAPItem.purchased)
		{
			if (IAPContentManager.purchaseInProgress)
			{
				purchaseInProgressWarning.SetActive(true);

				Debug.LogError("Purchase in progres!!!!!");
				return;
			}

			var parentGateClone = Instantiate(parentGatePrefab);
			// The gate is parented beside the menu rather than under it, so destroying or hiding
			// the menu leaves the gate in place. The gate is then given the item to buy.
			parentGateClone.transform.SetParent(transform.parent, false);


			var parentGate = (NewIAPParentGate)parentGateClone.GetComponent(typeof(NewIAPParentGate));

			parentGate.iapItem = clickedIAPItem;
		}
		else
		{
			Debug.LogError("Clicked on purchased IAP!!!!!");
		}
		
		
		
	}

	public virtual void restorePurchasesButtonClicked()
	{
		var iapContentManager = (IAPContentManager)GameObject.Find("IAPContentManager").GetComponent(typeof(IAPContentManager));

		if(IAPManager.Instance.IsInitialized())
		{
			// unlockAll is started on the content manager, so the coroutine keeps running after
			// this menu destroys itself below.
			if (IAPManager.Instance.IsProductPurchased("BuyAll"))
				iapContentManager.StartCoroutine(iapContentManager.unlockAll());
			else
			{
				iapButtonClicked(iapContentManager.buyAllOption);
			}
		}
		else
		{
			iapButtonClicked(iapContentManager.buyAllOption);
		}



		Destroy(gameObject);

	}

	public virtual IEnumerator animateIn()
	{
		float time = 0;
		var initTime = Time.realtimeSinceStartup;
		var startScale = Vector3.one * 0.75f;
		var changeInScale = Vector3.one - startScale;
		var duration = 0.3f;
		
		while(time < duration)
		{
			contentPanel.localScale = Tween.BackOut(time,startScale,changeInScale,duration);
			time = Time.realtimeSinceStartup - initTime;
			
			yield return null;
		}
		contentPanel.localScale = Vector3.one;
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
}
