/*
 * Holds the bundle ID and active Android store, read from attributes on an ElmeRo XML root
 * element.
 */
using System;
using System.Xml.Serialization;
using ElmeRo;
using UnityEngine;

namespace TeldeRex {
	/// <summary>
	/// TeldeRex structures.
	/// </summary>
	[XmlRoot("ElmeRo")]
	[Serializable()]
	public struct ConfigXml {
		[XmlAttribute("BundleID")]
		public string         bundleID;
		[XmlAttribute("ActiveStore")]
		public AndroidStore   androidStore;
	}
} // namespace
