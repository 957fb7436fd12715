using UnityEngine;

/// <summary>
/// Marks a panel that the device's back button can close; the bookshelf holds one (ElmeRoUI.BackButtonSupportElement).
/// </summary>
public class BackButtonSupportElement : MonoBehaviour {
}
