// Stand-in for the store's billing plug-in (IAPManager; plain replacement of the outside code: only the members the game
// calls, written from its callers). The store answers unpaid: every purchase fails unless a test approved it beforehand.
using System.Collections.Generic;
using UnityEngine;

public class IAPManager : MonoBehaviour
{
    public static IAPManager Instance;
    static readonly HashSet<string> purchased = new HashSet<string>();
    static bool approveNext;
    bool initialized;

    // Test-only: the next PurchaseProduct succeeds (consumed by that one purchase). Nothing in the game calls it.
    public static void TestApprovePurchases(bool approve) { approveNext = approve; }
    // Test-only: the store forgets every purchase a test made succeed.
    public static void TestForgetPurchases() { purchased.Clear(); approveNext = false; }

    void Awake() { Instance = this; }
    void Start() { initialized = true; }

    public bool IsInitialized() { return initialized; }
    public string GetLocalizedPrice(string productId) { return "$0.99"; } // one placeholder price for any product
    public bool IsProductPurchased(string productId) { return productId != null && purchased.Contains(productId); }

    public void PurchaseProduct(string productId)
    {
        bool ok = approveNext;
        approveNext = false;
        if (ok) purchased.Add(productId);
        var told = new HashSet<GameObject>();
        foreach (Object o in FindObjectsOfType(typeof(MonoBehaviour)))
        {
            GameObject go = ((MonoBehaviour)o).gameObject;
            if (!told.Add(go)) continue;
            if (ok) go.SendMessage("PurchaseSuccess", productId, SendMessageOptions.DontRequireReceiver);
            else go.SendMessage("PurchaseFailed", SendMessageOptions.DontRequireReceiver);
        }
    }
}
