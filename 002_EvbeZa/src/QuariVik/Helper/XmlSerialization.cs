using System;
using System.IO;
using System.Xml.Serialization;

namespace QuariVik.Helper
{
	/// <summary>
	/// Reads objects from their XML text, as XmlSerializer writes them.
	/// </summary>
	public static class XmlSerialization
	{
		public static T FromXML<T>(string xml)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (StringReader reader = new StringReader(xml))
			{
				return (T)serializer.Deserialize(reader);
			}
		}
	}
}
