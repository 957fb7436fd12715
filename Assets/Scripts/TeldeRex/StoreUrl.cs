/*
 * A store link read from XML attributes. IsLive is written with XmlConvert and read back as true
 * only for "true" in any letter case.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

namespace TeldeRex {
    [System.Serializable]
    public struct StoreUrl {
        [XmlAttribute("URL")]
        public string url;

        [XmlAttribute("IsLive")]
        public string _isLiveAsString {
            get {
                return XmlConvert.ToString(isLive);
            }
            set {
                isLive = value.ToLower() == "true";
            }
        }

        [XmlIgnore]
        public bool isLive;
    }
}
