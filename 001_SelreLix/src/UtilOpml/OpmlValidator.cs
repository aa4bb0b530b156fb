using System;
using System.Xml;

namespace SelreLix.UtilOpml
{
	public static class OpmlValidator
	{
		/// <summary>True when the text is XML whose root is opml with a body.</summary>
		public static bool IsOpml(string text)
		{
			if (text == null || text.Trim().Length == 0)
				return false;
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(text);
				return doc.DocumentElement.LocalName == "opml" && doc.DocumentElement["body"] != null;
			}
			catch (XmlException)
			{
				return false;
			}
		}

		/// <summary>
		/// Gives each outline without text its title, else its feed URL, else the service's name,
		/// so every folder and subscription imported has a name.
		/// </summary>
		public static void FixEmptyOutlineTextElements(ref XmlDocument doc, string serviceName)
		{
			foreach (XmlElement outline in doc.GetElementsByTagName("outline"))
			{
				if (outline.GetAttribute("text").Trim().Length > 0)
					continue;
				string text = outline.GetAttribute("title").Trim();
				if (text.Length == 0)
					text = outline.GetAttribute("xmlUrl").Trim();
				if (text.Length == 0)
					text = serviceName;
				outline.SetAttribute("text", text);
			}
		}
	}
}
