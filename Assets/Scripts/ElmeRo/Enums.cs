using System.Xml.Serialization;
using UnityEngine;
using HTTP;
using ElmeRo;
using TeldeRex;

namespace ElmeRo {
	/// <summary>
	/// Locale enumerator for slecting supported books.
	/// </summary>
	public enum Locale {
		/// <summary>
		/// Zero is the value of an unset field, so an unassigned locale reads as invalid.
		/// </summary>
		InvalidLocale = 0, // reserved
		DefaultLocale, _ar, _cy, _da, _de, _en, _es, _fr, _it, _ja, _ko, _pt, _ru, _tr, _zh
	}

	/// <summary>
	/// Supported Android stores.
	/// </summary>
	public enum AndroidStore {
		/// <summary>
		/// GooglePlay for Google Android devices.
		/// </summary>
		[XmlEnum(Name = "GooglePlay")]
		GooglePlay, // default
		/// <summary>
		/// Amazon for Amazon Android tablets.
		/// </summary>
		[XmlEnum(Name = "Amazon")]
		Amazon
	}

	public enum Promo {
		[XmlEnum(Name = "None")]
		None, // default
		[XmlEnum(Name = "Free")]
		Free,
		[XmlEnum(Name = "Sale")]
		Sale
	}

	/// <summary>
	/// The XmlEnum names are the text used in XML, so members can be renamed only if Name is kept.
	/// </summary>
	public enum TextureType {
		[XmlEnum(Name = "Invalid")]
		InvalidType = 0, // reserved
		[XmlEnum(Name = "Brick")]
		Brick, 
		[XmlEnum(Name = "Icon")]
		Icon, 
		[XmlEnum(Name = "Book")]
		Book
	}

	public enum AssetSize {
		InvalidSize = 0, // reserved
		x1, 
		x2,
		x4
	}
} // namespace
