/*
 * Turns an object into XML text, and XML text or a stream back into an object, with an
 * XmlSerializer built for the type the caller names. Both loaders go through one helper that
 * answers null on any exception, so bad XML and a mismatched type look alike.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Zallelor.Common
{
	/// <summary>
	/// XmlSerializer round trips; loading answers null for text that does not deserialize.
	/// </summary>
	public static class Serialization
	{
		public static string SaveObjectToXml(object obj, Type type)
		{
			using (StringWriter writer = new StringWriter())
			{
				new XmlSerializer(type).Serialize(writer, obj);
				return writer.ToString();
			}
		}

		public static object LoadObjectFromXml(string xml, Type type)
		{
			return LoadObjectFromXml(() => new XmlSerializer(type).Deserialize(new StringReader(xml)));
		}

		public static object LoadObjectFromXml(Stream stream, Type type)
		{
			// No using here: the stream stays with the caller, who must dispose it.
			return LoadObjectFromXml(() => new XmlSerializer(type).Deserialize(stream));
		}

		private static object LoadObjectFromXml(Func<object> deserialize)
		{
			try
			{
				return deserialize();
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
