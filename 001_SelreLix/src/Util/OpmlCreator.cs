/*
 * Calls run StartOpmlDoc, nested StartFolder, AddSubscription and EndFolder, then CloseOpmlDoc; a
 * stack holds the element that receives new outlines, body at the bottom, so each lands in the
 * innermost open folder.
 */
using System.Collections;
using System.Xml;

namespace SelreLix.Util
{
	/// <summary>
	/// Builds an OPML document of folders and subscriptions, in the order they are added.
	/// </summary>
	public class OpmlCreator
	{
		private XmlDocument opmlDoc;
		private Stack parents = new Stack();

		public XmlDocument OpmlDoc
		{
			get { return opmlDoc; }
		}

		public void StartOpmlDoc()
		{
			opmlDoc = new XmlDocument();
			opmlDoc.LoadXml("<opml version=\"1.0\"><head><title>GarbeBex Inbox subscriptions</title></head><body/></opml>");
			parents.Clear();
			parents.Push(opmlDoc.DocumentElement["body"]);
		}

		public void StartFolder(string name)
		{
			// A folder is an outline like a feed, pushed so later outlines nest in it.
			XmlElement folder = AddOutline();
			folder.SetAttribute("text", name);
			folder.SetAttribute("title", name);
			parents.Push(folder);
		}

		public void EndFolder()
		{
			parents.Pop();
		}

		public void AddSubscription(string title, string text, string description, string xmlUrl, string htmlUrl)
		{
			XmlElement outline = AddOutline();
			outline.SetAttribute("text", text);
			outline.SetAttribute("title", title);
			outline.SetAttribute("type", "rss");
			outline.SetAttribute("description", description);
			outline.SetAttribute("xmlUrl", xmlUrl);
			outline.SetAttribute("htmlUrl", htmlUrl);
		}

		/// <summary>Closes the folders left open.</summary>
		public void CloseOpmlDoc()
		{
			// Stopping at one entry keeps body on the stack, so outlines added afterwards still go
			// into body.
			while (parents.Count > 1)
				parents.Pop();
		}

		private XmlElement AddOutline()
		{
			// Requires StartOpmlDoc first: opmlDoc is null until then.
			XmlElement outline = opmlDoc.CreateElement("outline");
			((XmlElement)parents.Peek()).AppendChild(outline);
			return outline;
		}
	}
}
