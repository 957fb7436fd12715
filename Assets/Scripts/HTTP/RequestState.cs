/*
 * Lists three request stages, in order: Waiting, Reading and Done.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace HTTP {
	public enum RequestState { Waiting, Reading, Done }

} // HTTP namespace
