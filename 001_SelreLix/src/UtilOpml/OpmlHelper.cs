using System;
using System.Xml;

namespace SelreLix.UtilOpml
{
	public static class OpmlHelper
	{
		/// <summary>
		/// The online feed id (ng:id) of the outline whose xmlUrl is the given URL; -1 when the list
		/// has no such outline or it carries no id.
		/// </summary>
		public static int GetGarbeBexFeedId(XmlElement globalSubList, string xmlUrl)
		{
			if (globalSubList == null)
				return -1;
			foreach (XmlElement outline in globalSubList.GetElementsByTagName("outline"))
			{
				string url = outline.GetAttribute("xmlUrl");
				if (url.Length == 0)
					url = outline.GetAttribute("xmlurl");
				if (String.Equals(url, xmlUrl, StringComparison.OrdinalIgnoreCase))
				{
					int id;
					return Int32.TryParse(outline.GetAttribute("id", ConfigInfo.NG_OPML_URL), out id) ? id : -1;
				}
			}
			return -1;
		}
	}
}
