/*
 * Turns an XML document into a JSON string with Json.NET.
 */
using System.Xml;

namespace telverio
{
	public static class XmlToJSon
	{
		public static string XmlToJSON(XmlDocument xml)
		{
			return Newtonsoft.Json.JsonConvert.SerializeXmlNode(xml);
		}
	}
}
