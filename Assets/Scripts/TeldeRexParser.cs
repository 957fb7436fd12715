/*
 * Reads and writes objects as XML with XmlSerializer. The read methods log any exception and leave
 * the default value; the write method logs serialization errors.
 */
using UnityEngine;
using System.Xml;
using System;
using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Text;

public class TeldeRexParser {
	/// <summary>
	/// A failure to read the file is logged, and the output stays default.
	/// </summary>
	public static void DeserialiseXml<T>(out T deserialised, string filePath) {
		deserialised = default(T);

		try {
			byte[] allFileBytes = File.ReadAllBytes(filePath);
			DeserialiseXml(out deserialised, allFileBytes);
		}
		catch (System.Exception e) {
			Debug.LogException(e);
		}

	}

	public static void DeserialiseXml<T>(out T deserializedObj, byte[] input) {
		deserializedObj = default(T);
		var serializer = new XmlSerializer(typeof(T));
		using (Stream stream = new MemoryStream(input)) {
			using(StreamReader reader = new StreamReader(stream)) {
				try {
					XmlReaderSettings settings = new XmlReaderSettings();
					// DTDs are skipped and no external resources are resolved while parsing.
					settings.DtdProcessing = DtdProcessing.Ignore;
					settings.XmlResolver = null;
					using (XmlReader xmlReader = XmlReader.Create(reader.BaseStream, settings)) {
						deserializedObj = (T)serializer.Deserialize(xmlReader);
					}
				}
				catch(System.Exception ex) {
					Debug.LogException(ex);
				}
			}
		}
	}

	/// <summary>
	/// Serializes using the object's runtime type and writes UTF-8, replacing any existing file.
	/// </summary>
	public static void SerializeResourceXML<T>(T item, string path) {
		var serializer = new XmlSerializer(item.GetType());

		using (var writer = new StreamWriter(path, false, Encoding.UTF8)) {
			try {
				serializer.Serialize(writer, item);
			}
			catch (System.Exception ex) {
				Debug.LogError("Error serialising to path " + path);
				Debug.LogException(ex);
			}
		}
	}
}
