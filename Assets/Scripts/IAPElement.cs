/*
 * Serializable in-app purchase entry; hidden price, title, description and purchased are filled in
 * code.
 */
using UnityEngine;


[System.Serializable()] public class IAPElement {

	public string iapName;
	
	public int priority;
	
	[HideInInspector]
	public string price;
	
	[HideInInspector]
	public string title;
	
	[HideInInspector]
	public string description;

	[HideInInspector]
	public bool purchased;

	public string audioClipName;

}
