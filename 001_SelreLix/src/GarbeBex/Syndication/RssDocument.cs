/*
 * Reads a stream or an already loaded document, decides the format from the root's local name and
 * collects items before building the channel. Items are item children of channel for RSS, item
 * siblings of channel under the RDF root, or entry children of an Atom feed. Each successful Load
 * replaces Channel.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace GarbeBex.Syndication
{
	/// <summary>
	/// Loads RSS 0.9x/2.0, RSS 1.0 (RDF) or Atom into one channel model.
	/// </summary>
	public class RssDocument
	{
		private RssChannelInfo channel_;

		public RssChannelInfo Channel
		{
			get { return channel_; }
		}

		public void Load(Stream stream)
		{
			XmlDocument doc = new XmlDocument();
			// Both resolvers are null and DTDs are ignored, so no external resource is fetched
			// while parsing.
			doc.XmlResolver = null;
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(stream, settings))
				doc.Load(reader);
			Load(doc);
		}

		public void Load(XmlDocument doc)
		{
			XmlElement root = doc.DocumentElement;
			ArrayList items = new ArrayList();
			XmlElement channelElem;
			// Only the local name is tested, so any namespace on the root is accepted. An unknown
			// root throws and leaves Channel unchanged.
			switch (root.LocalName)
			{
				case "rss":
					channelElem = RssChannelInfo.Child(root, "channel");
					if (channelElem == null)
						throw new XmlException("rss without channel");
					AddItems(items, channelElem, "item", false);
					break;
				case "RDF":
					channelElem = RssChannelInfo.Child(root, "channel");
					if (channelElem == null)
						throw new XmlException("RDF without channel");
					AddItems(items, root, "item", false);
					break;
				case "feed":
					channelElem = root;
					AddItems(items, root, "entry", true);
					break;
				default:
					throw new XmlException("Not a feed: " + root.Name);
			}
			channel_ = new RssChannelInfo(channelElem, root.LocalName == "feed",
				(RssItemInfo[])items.ToArray(typeof(RssItemInfo)));
		}

		private static void AddItems(ArrayList items, XmlElement parent, string name, bool atom)
		{
			foreach (XmlNode n in parent.ChildNodes)
			{
				// An element of the right name is skipped if it is in an extension namespace.
				if (n is XmlElement && n.LocalName == name && !RssChannelInfo.IsExt(n.NamespaceURI))
					items.Add(new RssItemInfo((XmlElement)n, atom));
			}
		}
	}
}
