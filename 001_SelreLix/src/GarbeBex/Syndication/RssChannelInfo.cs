/*
 * Turns a channel element, or an Atom feed root, into plain strings and can build a new "channel"
 * element from them. The constructor picks fields by format. Atom reads subtitle (then tagline),
 * the alternate link and a composed author. RSS reads link, description and managingEditor,
 * falling back to the Dublin Core creator. The static helpers match children by local name against
 * a list of namespaces, so one lookup covers unqualified RSS, RSS 1.0, RSS 0.9 and both Atom
 * namespaces.
 */
using System;
using System.Collections;
using System.Xml;

namespace GarbeBex.Syndication
{
	/// <summary>
	/// The channel of a loaded feed; GetChannelNode gives the aggregate "channel" element the
	/// news processor reads.
	/// </summary>
	public class RssChannelInfo
	{
		internal const string DC = "http://purl.org/dc/elements/1.1/";
		internal const string CONTENT = "http://purl.org/rss/1.0/modules/content/";
		/// <summary>
		/// The empty string is listed so that unqualified RSS 0.9x/2.0 elements match as core.
		/// </summary>
		internal static readonly string[] CORE = { "", "http://purl.org/rss/1.0/", "http://my.netscape.com/rdf/simple/0.9/",
			"http://backend.userland.com/rss2", "http://www.w3.org/2005/Atom", "http://purl.org/atom/ns#" };
		/// <summary>
		/// Children in these namespaces supply Token and Comments, and RssDocument.AddItems skips
		/// items that are in them.
		/// </summary>
		internal static readonly string[] EXT = { "http://garbebex.com/schema/extensions", "http://feedreader.example/schema/extensions" };

		private string title_ = "";
		private string link_ = "";
		private string description_ = "";
		private string author_ = "";
		private string token_ = "";
		private string comments_ = "";
		private RssItemInfo[] items_;
		/// <summary>
		/// The Hashtable holds the values and the ArrayList holds the order of first insertion,
		/// because enumerating a Hashtable gives no defined order.
		/// </summary>
		private Hashtable extra_ = new Hashtable();
		private ArrayList extraOrder_ = new ArrayList();

		/// <summary>
		/// Fields missing from the element become empty strings, never null.
		/// </summary>
		internal RssChannelInfo(XmlElement e, bool atom, RssItemInfo[] items)
		{
			items_ = items;
			title_ = Text(e, "title", atom);
			if (atom)
			{
				link_ = AtomLink(e, "alternate");
				description_ = Text(e, "subtitle", true);
				if (description_.Length == 0)
					description_ = Text(e, "tagline", true);
				author_ = AtomAuthor(e);
			}
			else
			{
				link_ = Text(e, "link", false);
				description_ = Text(e, "description", false);
				author_ = Text(e, "managingEditor", false);
				if (author_.Length == 0)
					author_ = Dc(e, "creator");
			}
			token_ = Ext(e, "token");
			comments_ = Ext(e, "comments");
		}

		public string Title { get { return title_; } }
		public string Link { get { return link_; } }
		public string Description { get { return description_; } }
		public string Author { get { return author_; } }
		public string Token { get { return token_; } }
		public string Comments { get { return comments_; } }
		public RssItemInfo[] Items { get { return items_; } }

		/// <summary>
		/// Extra fields written as child elements of the aggregate channel node.
		/// </summary>
		public string this[string name]
		{
			get { return (string)extra_[name]; }
			set
			{
				// Only a new name is appended to the order, so setting a name twice keeps its
				// first position but takes the later value; null is stored as "". Reading an
				// unknown name gives null.
				if (!extra_.ContainsKey(name))
					extraOrder_.Add(name);
				extra_[name] = value == null ? "" : value;
			}
		}

		public XmlNode GetChannelNode(XmlDocument doc)
		{
			// The element is only created by doc; attaching it to doc is left to the caller. Extra
			// fields follow the four fixed ones.
			XmlElement channel = doc.CreateElement("channel");
			Add(channel, "title", title_);
			Add(channel, "link", link_);
			Add(channel, "description", description_);
			Add(channel, "author", author_);
			foreach (string name in extraOrder_)
				Add(channel, name, (string)extra_[name]);
			return channel;
		}

		internal static XmlElement Add(XmlElement parent, string name, string text)
		{
			XmlElement e = parent.OwnerDocument.CreateElement(name);
			// A null text still yields an empty child, so every field always produces an element.
			e.InnerText = text == null ? "" : text;
			parent.AppendChild(e);
			return e;
		}

		internal static bool IsExt(string ns)
		{
			return Array.IndexOf(EXT, ns) >= 0;
		}

		private static XmlElement Find(XmlElement parent, string name, string[] namespaces)
		{
			foreach (XmlNode n in parent.ChildNodes)
			{
				// The first match in document order wins. The namespace URI must appear in the
				// list exactly, and the prefix does not matter.
				if (n is XmlElement && n.LocalName == name && Array.IndexOf(namespaces, n.NamespaceURI) >= 0)
					return (XmlElement)n;
			}
			return null;
		}

		internal static XmlElement Child(XmlElement parent, string name)
		{
			return Find(parent, name, CORE);
		}

		/// <summary>
		/// The text of a core child; an Atom xhtml construct gives the markup of its div.
		/// </summary>
		internal static string Text(XmlElement parent, string name, bool atom)
		{
			XmlElement e = Child(parent, name);
			if (e == null)
				return "";
			// For an xhtml construct, the inner markup of the first child element (the wrapping
			// div) is returned. If there is no child element, the code falls through to the plain
			// text.
			if (atom && e.GetAttribute("type") == "xhtml")
			{
				foreach (XmlNode n in e.ChildNodes)
					if (n is XmlElement)
						return n.InnerXml.Trim();
			}
			return e.InnerText.Trim();
		}

		internal static string Dc(XmlElement parent, string name)
		{
			XmlElement e = Find(parent, name, new string[] { DC });
			return e == null ? "" : e.InnerText.Trim();
		}

		internal static string Ext(XmlElement parent, string name)
		{
			XmlElement e = Find(parent, name, EXT);
			return e == null ? "" : e.InnerText.Trim();
		}

		/// <summary>
		/// The href of the first Atom link with the given rel; "alternate" also matches a link
		/// with no rel.
		/// </summary>
		internal static string AtomLink(XmlElement parent, string rel)
		{
			foreach (XmlNode n in parent.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e == null || e.LocalName != "link" || Array.IndexOf(CORE, e.NamespaceURI) < 0)
					continue;
				string r = e.GetAttribute("rel");
				// Example: rel "alternate" matches both a link with no rel and one with
				// rel="alternate", while "self" matches only rel="self". A missing href gives "".
				if (r == rel || (r.Length == 0 && rel == "alternate"))
					return e.GetAttribute("href");
			}
			return "";
		}

		internal static string AtomAuthor(XmlElement parent)
		{
			XmlElement a = Child(parent, "author");
			if (a == null)
				return "";
			string name = Text(a, "name", false);
			string email = Text(a, "email", false);
			// Example: name N with email E gives "E (N)". Email only gives "E", name only gives
			// "N", and neither gives "".
			if (email.Length > 0)
				return name.Length > 0 ? email + " (" + name + ")" : email;
			return name;
		}
	}
}
