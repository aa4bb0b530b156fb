using System;

namespace GarbeBex.Syndication
{
	/// <summary>
	/// An attachment carried in the feed (base64 data) or referenced by URL (an enclosure).
	/// </summary>
	public class RssItemAttachment
	{
		public string Filename = "";
		public string DataBase64 = "";
		public string Url = "";
	}
}
