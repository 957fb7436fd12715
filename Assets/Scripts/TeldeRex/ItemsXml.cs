/*
 * Maps a Shelf XML document to an array of items, each naming a product, its texture type and its
 * promo strap by attribute.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using ElmeRo;

namespace TeldeRex {
	/// <summary>
	/// TeldeRex structures.
	/// </summary>
	[XmlRoot("Shelf")]
	[Serializable()]
	public struct ItemsXml
	{
		[XmlElement("Item")]
		public ItemElement[] items;
	}
	[Serializable()]
	public struct ItemElement {
		[XmlAttribute("Product")]
		public string    Product;
		[XmlAttribute("Type")]
		public TextureType type;
		[XmlAttribute("Strap")]
		public Promo       promo;
	}
}
