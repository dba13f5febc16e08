using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

/// <summary>
/// Deserializes a translations XML document into id/text pairs: a texts element whose text items
/// each carry an id attribute and inner text.
/// </summary>
[XmlRoot("translations")]
public class XmlContent
{
    public static XmlContent Parse(string data)
    {
        TextReader reader = new StringReader(data); 
		XmlSerializer serializer = new XmlSerializer(typeof(XmlContent));
		// The "as" cast yields null if the result is not an XmlContent.
		return serializer.Deserialize(reader) as XmlContent;
    }
	
	[XmlArrayItem("text")]
	public List<Translation> texts { get; set; }
	
	
	public class Translation
	{
		[XmlAttribute("id")]
		public string id { get; set; }
		[XmlText]
		public string text { get; set; }
	}
	
}
