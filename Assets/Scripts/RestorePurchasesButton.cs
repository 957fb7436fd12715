/*
 * Finds the root of its hierarchy once in Start and, on click, sends it a
 * restorePurchasesButtonClicked message.
 */
using UnityEngine;
using System;

[Serializable]
public class RestorePurchasesButton : MonoBehaviour
{
	private GameObject iapMenu;

	public virtual void Start() {
		Transform topParent = ObjectFinding.FindTopParent(transform);
		iapMenu = topParent.gameObject;
	}

	public virtual void onClick() { iapMenu.SendMessage("restorePurchasesButtonClicked"); }
}
