// Stands in for the online service's feed side: reading the feeds it knows (RSS 0.9x/1.0/2.0 or Atom)
// and writing the RSS 2.0 pages it serves (synced feeds with ng: post ids and states, keyword and
// related smart feeds, public clippings feeds).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace OnlineService
{
	public class Item
	{
		public string Title = "", Link = "", Description = "", Guid = "", PubDate = "", Author = "";
		// Set on the pages of a synced feed.
		public string PostId;
		public int State, Flag;
	}

	public class Channel
	{
		public string Title = "", Link = "", Description = "";
		public List<Item> Items = new List<Item>();
	}

	/// <summary>Text that declares itself UTF-8, as it is sent.</summary>
	public class Utf8Writer : StringWriter
	{
		public override Encoding Encoding { get { return Encoding.UTF8; } }
	}

	public static class Feeds
	{
		public const string EXT = "http://garbebex.com/schema/extensions";

		public static Channel Parse(XmlDocument doc)
		{
			Channel c = new Channel();
			XmlElement root = doc.DocumentElement;
			bool atom = root.LocalName == "feed";
			XmlElement ch = atom ? root : Child(root, "channel");
			if (ch == null)
				throw new InvalidDataException("not a feed: " + root.LocalName);
			c.Title = Text(ch, "title");
			c.Link = atom ? AtomLink(ch) : Text(ch, "link");
			c.Description = Text(ch, atom ? "subtitle" : "description");
			// RSS 1.0 keeps its items beside the channel, RSS 2.0 inside it.
			foreach (XmlNode n in (atom || Child(ch, "item") != null ? ch : root).ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e == null || e.LocalName != (atom ? "entry" : "item"))
					continue;
				Item i = new Item();
				i.Title = Text(e, "title");
				i.Link = atom ? AtomLink(e) : Text(e, "link");
				i.Description = atom ? Text(e, "content") : Text(e, "encoded");
				if (i.Description.Length == 0)
					i.Description = Text(e, atom ? "summary" : "description");
				i.Guid = Text(e, atom ? "id" : "guid");
				if (i.Guid.Length == 0)
					i.Guid = e.GetAttribute("about", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				i.PubDate = Text(e, atom ? "updated" : "pubDate");
				if (i.PubDate.Length == 0)
					i.PubDate = Text(e, atom ? "published" : "date");
				XmlElement author = Child(e, "author") ?? Child(e, "creator");
				i.Author = author == null ? "" : (atom ? Text(author, "name") : author.InnerText.Trim());
				c.Items.Add(i);
			}
			return c;
		}

		static XmlElement Child(XmlElement parent, string name)
		{
			foreach (XmlNode n in parent.ChildNodes)
				if (n is XmlElement && n.LocalName == name)
					return (XmlElement)n;
			return null;
		}

		static string Text(XmlElement parent, string name)
		{
			XmlElement e = Child(parent, name);
			return e == null ? "" : (e.GetAttribute("type") == "xhtml" ? e.InnerXml : e.InnerText).Trim();
		}

		static string AtomLink(XmlElement parent)
		{
			foreach (XmlNode n in parent.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e != null && e.LocalName == "link" && (e.GetAttribute("rel") == "" || e.GetAttribute("rel") == "alternate"))
					return e.GetAttribute("href");
			}
			return "";
		}

		/// <summary>The key the service numbers a post by (Server.NumberOf): its feed's id and a hash of the post's guid, link or title.</summary>
		public static string PostId(int feedId, Item i)
		{
			string key = i.Guid.Length > 0 ? i.Guid : (i.Link.Length > 0 ? i.Link : i.Title);
			using (MD5 md5 = MD5.Create())
				return feedId + "-" + BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", "").Substring(0, 16).ToLowerInvariant();
		}

		public static XmlDocument Download(string url)
		{
			HttpWebRequest rq = (HttpWebRequest)WebRequest.Create(url);
			rq.Timeout = 15000;
			using (WebResponse rs = rq.GetResponse())
			using (Stream s = rs.GetResponseStream())
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(s);
				return doc;
			}
		}

		/// <summary>An RSS 2.0 page; the ng: elements are written for the items of a synced feed.</summary>
		public static string Write(Channel c, string token)
		{
			Utf8Writer sb = new Utf8Writer();
			using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true }))
			{
				w.WriteStartElement("rss");
				w.WriteAttributeString("version", "2.0");
				w.WriteAttributeString("xmlns", "ng", null, EXT);
				w.WriteStartElement("channel");
				w.WriteElementString("title", c.Title);
				w.WriteElementString("link", c.Link);
				w.WriteElementString("description", c.Description);
				if (token != null)
					w.WriteElementString("token", EXT, token);
				foreach (Item i in c.Items)
				{
					w.WriteStartElement("item");
					w.WriteElementString("title", i.Title);
					w.WriteElementString("link", i.Link);
					w.WriteElementString("description", i.Description);
					if (i.Guid.Length > 0) w.WriteElementString("guid", i.Guid);
					if (i.PubDate.Length > 0) w.WriteElementString("pubDate", i.PubDate);
					if (i.Author.Length > 0) w.WriteElementString("author", i.Author);
					if (token != null && i.PostId != null)
					{
						w.WriteElementString("id", EXT, i.PostId);
						w.WriteElementString("isRead", EXT, ((i.State & 1) != 0) ? "true" : "false");
						w.WriteElementString("deleted", EXT, ((i.State & 2) != 0) ? "true" : "false");
						w.WriteElementString("flagState", EXT, i.Flag.ToString());
					}
					w.WriteEndElement();
				}
				w.WriteEndElement();
				w.WriteEndElement();
			}
			return sb.ToString();
		}
	}
}
