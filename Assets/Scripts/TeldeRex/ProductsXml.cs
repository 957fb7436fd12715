/*
 * Maps a Products XML document onto product records, each with a name, a qualified ID and, for
 * each platform, a store URL and a URL scheme. The iOS, Amazon and Google Play entries are
 * separate child elements under StoreURL and URLScheme.
 */
using System;
using System.Xml.Serialization;
using ElmeRo;

namespace TeldeRex {

	/// <summary>
	/// TeldeRex structures.
	/// </summary>
	[XmlRoot("Products")]
	[Serializable()]
	public struct ProductsXml
	{
		[XmlElement("Product")]
		public Product[] products;
	}
	[Serializable()]
	public struct Product {
		[XmlAttribute("Name")]
		public string              name;
		[XmlAttribute("QualifiedID")]
		public string              qualifiedID;
		[XmlElement("StoreURL")]
		public StoreUrlCollection  storeUrls;
		[XmlElement("URLScheme")]
		public UrlSchemeCollection schemes;
	}
	[Serializable()]
	public struct StoreUrlCollection {
		[XmlElement("iOS")]
		public StoreUrl ios;
		/// <summary>
		/// The serializer matches elements by name, so these dotted names must appear exactly so in
		/// the XML.
		/// </summary>
		[XmlElement("Android.Amazon")]
		public StoreUrl amazon;
		[XmlElement("Android.GooglePlay")]
		public StoreUrl googlePlay;
	}
	[Serializable()]
	public struct UrlScheme {
		[XmlAttribute("Scheme")]
		public string scheme;
	}
	[Serializable()]
	public struct UrlSchemeCollection {
		[XmlElement("iOS")]
		public UrlScheme ios;
		[XmlElement("Android.Amazon")]
		public UrlScheme amazon;
		[XmlElement("Android.GooglePlay")]
		public UrlScheme googlePlay;
	}
}
