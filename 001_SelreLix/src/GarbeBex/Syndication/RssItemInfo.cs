/*
 * Turns one RSS or Atom item element into plain fields when it is built, choosing among the
 * format's fallback elements, then rebuilds them as a new "item" element in GetItemNode. The
 * constructor reads everything once; only the description and the attachment list can change after
 * that. Enclosures become URL attachments through AddRef, and inline base64 attachments are read
 * from the attachments namespace. Dates are rewritten by NormalizeDate into one UTC form when they
 * can be parsed.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

namespace GarbeBex.Syndication
{
	/// <summary>
	/// One feed item (RSS item or Atom entry). GetItemNode gives the aggregate "item" element:
	/// title, link, description, commentlink, author, categories, baseUri, id, isRead,
	/// transformPath, date, originalItem/item (the feed's own children plus guid) and attachments.
	/// </summary>
	public class RssItemInfo
	{
		private const string ATTACH_NS = "http://feedreader.example/schema/attachments";

		private XmlElement source_;
		private string title_, link_, description_, author_, guid_, categories_, commentLink_, date_, baseUri_;
		private string id_, isRead_, transformPath_;
		private ArrayList attachments_ = new ArrayList();

		/// <summary>
		/// The atom flag picks the element set to read. Extension fields (id, isRead,
		/// transformPath), xml:base and the date normalization apply to both formats.
		/// </summary>
		internal RssItemInfo(XmlElement e, bool atom)
		{
			source_ = e;
			title_ = RssChannelInfo.Text(e, "title", atom);
			ArrayList cats = new ArrayList();
			if (atom)
			{
				link_ = RssChannelInfo.AtomLink(e, "alternate");
				description_ = AtomContent(e, "content");
				// Full content wins over summary, so a summary is used only when content is
				// missing or empty.
				if (description_.Length == 0)
					description_ = AtomContent(e, "summary");
				author_ = RssChannelInfo.AtomAuthor(e);
				guid_ = RssChannelInfo.Text(e, "id", false);
				commentLink_ = RssChannelInfo.AtomLink(e, "replies");
				date_ = RssChannelInfo.Text(e, "published", false);
				// Tried in order: published, then updated, then issued; the first non-empty one is
				// kept.
				if (date_.Length == 0)
					date_ = RssChannelInfo.Text(e, "updated", false);
				if (date_.Length == 0)
					date_ = RssChannelInfo.Text(e, "issued", false);
				foreach (XmlNode n in e.ChildNodes)
				{
					XmlElement c = n as XmlElement;
					if (c == null) continue;
					if (c.LocalName == "category" && c.GetAttribute("term").Length > 0)
						cats.Add(c.GetAttribute("term"));
					else if (c.LocalName == "link" && c.GetAttribute("rel") == "enclosure")
						AddRef(c.GetAttribute("href"));
				}
			}
			else
			{
				link_ = RssChannelInfo.Text(e, "link", false);
				// Full content from content:encoded is preferred over the plain description.
				description_ = Find(e, "encoded", RssChannelInfo.CONTENT);
				if (description_.Length == 0)
					description_ = RssChannelInfo.Text(e, "description", false);
				author_ = RssChannelInfo.Text(e, "author", false);
				if (author_.Length == 0)
					author_ = RssChannelInfo.Dc(e, "creator");
				guid_ = RssChannelInfo.Text(e, "guid", false);
				// RDF items often carry no guid, so their rdf:about attribute serves as the
				// identity.
				if (guid_.Length == 0)
					guid_ = e.GetAttribute("about", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				commentLink_ = RssChannelInfo.Text(e, "comments", false);
				date_ = RssChannelInfo.Text(e, "pubDate", false);
				if (date_.Length == 0)
					date_ = RssChannelInfo.Dc(e, "date");
				foreach (XmlNode n in e.ChildNodes)
				{
					XmlElement c = n as XmlElement;
					if (c == null) continue;
					// Only un-namespaced category elements count here; Dublin Core subjects are
					// added by the next branch.
					if (c.LocalName == "category" && c.NamespaceURI.Length == 0 && c.InnerText.Trim().Length > 0)
						cats.Add(c.InnerText.Trim());
					else if (c.LocalName == "subject" && c.NamespaceURI == RssChannelInfo.DC)
						cats.Add(c.InnerText.Trim());
					else if (c.LocalName == "enclosure" && c.NamespaceURI.Length == 0)
						AddRef(c.GetAttribute("url"));
					else if (c.LocalName == "attachments" && c.NamespaceURI == ATTACH_NS)
					{
						foreach (XmlNode a in c.ChildNodes)
						{
							if (!(a is XmlElement) || a.LocalName != "attachment") continue;
							RssItemAttachment att = new RssItemAttachment();
							att.Filename = Find((XmlElement)a, "filename", ATTACH_NS);
							att.DataBase64 = Find((XmlElement)a, "base64data", ATTACH_NS);
							attachments_.Add(att);
						}
					}
				}
			}
			// Categories are joined with a comma and a space, so "a" and "b" become "a, b".
			categories_ = String.Join(", ", (string[])cats.ToArray(typeof(string)));
			baseUri_ = e.GetAttribute("xml:base");
			id_ = RssChannelInfo.Ext(e, "id");
			isRead_ = RssChannelInfo.Ext(e, "isRead");
			if (isRead_.Length == 0)
				isRead_ = RssChannelInfo.Ext(e, "read");
			transformPath_ = RssChannelInfo.Ext(e, "transformPath");
			// Runs after both branches so every format's date goes through the same normalization.
			date_ = NormalizeDate(date_);
		}

		public string Title { get { return title_; } }
		public string Link { get { return link_; } }
		public string Description
		{
			get { return description_; }
			set { description_ = value; }
		}
		public string Author { get { return author_; } }
		public string Guid { get { return guid_; } }
		public string Categories { get { return categories_; } }
		public RssItemAttachment[] Attachments
		{
			// Each call builds a new array, but it holds the same attachment objects as the list.
			get { return (RssItemAttachment[])attachments_.ToArray(typeof(RssItemAttachment)); }
		}

		public void AddAttachment(RssItemAttachment attachment)
		{
			attachments_.Add(attachment);
		}

		/// <summary>
		/// The date in RFC 1123 form (UTC) when it could be read, else as the feed gave it.
		/// </summary>
		public string GetDateStr()
		{
			return date_;
		}

		public XmlNode GetItemNode(XmlDocument doc)
		{
			XmlElement item = doc.CreateElement("item");
			RssChannelInfo.Add(item, "title", title_);
			RssChannelInfo.Add(item, "link", link_);
			RssChannelInfo.Add(item, "description", description_);
			RssChannelInfo.Add(item, "commentlink", commentLink_);
			RssChannelInfo.Add(item, "author", author_);
			RssChannelInfo.Add(item, "categories", categories_);
			RssChannelInfo.Add(item, "baseUri", baseUri_);
			RssChannelInfo.Add(item, "id", id_);
			// Any value other than "true" in any letter case, empty included, is written as
			// "false".
			RssChannelInfo.Add(item, "isRead", isRead_.ToLower() == "true" ? "true" : "false");
			RssChannelInfo.Add(item, "transformPath", transformPath_);
			RssChannelInfo.Add(item, "date", date_);

			XmlElement original = RssChannelInfo.Add(item, "originalItem", null);
			XmlElement orig = RssChannelInfo.Add(original, "item", null);
			bool hasGuid = false;
			foreach (XmlNode n in source_.ChildNodes)
			{
				// Only an un-namespaced guid counts. Atom children are namespaced, so an Atom
				// entry always gets a guid element holding its id.
				if (n.LocalName == "guid" && n.NamespaceURI.Length == 0)
					hasGuid = true;
				orig.AppendChild(doc.ImportNode(n, true));
			}
			if (!hasGuid)
				RssChannelInfo.Add(orig, "guid", guid_);

			XmlElement atts = RssChannelInfo.Add(item, "attachments", null);
			foreach (RssItemAttachment a in attachments_)
			{
				// URL attachments are written as attachmentref with a url; inline ones are written
				// as attachment with base64data.
				XmlElement ae = RssChannelInfo.Add(atts, a.Url.Length > 0 ? "attachmentref" : "attachment", null);
				RssChannelInfo.Add(ae, "filename", a.Filename);
				if (a.Url.Length > 0)
					RssChannelInfo.Add(ae, "url", a.Url);
				else
					RssChannelInfo.Add(ae, "base64data", a.DataBase64);
			}
			return item;
		}

		private void AddRef(string url)
		{
			if (url == null || url.Length == 0)
				return;
			RssItemAttachment a = new RssItemAttachment();
			a.Url = url;
			try
			{
				// The last path segment is unescaped, so the path "/a/my%20file.mp3" gives "my
				// file.mp3". A relative URL throws, which leaves the name empty.
				a.Filename = Uri.UnescapeDataString(System.IO.Path.GetFileName(new Uri(url).AbsolutePath));
			}
			catch (UriFormatException)
			{
			}
			// This covers both a failed parse and a path ending in "/".
			if (a.Filename.Length == 0)
				a.Filename = "attachment";
			attachments_.Add(a);
		}

		private static string Find(XmlElement parent, string name, string ns)
		{
			foreach (XmlNode n in parent.ChildNodes)
				if (n is XmlElement && n.LocalName == name && n.NamespaceURI == ns)
					return n.InnerText.Trim();
			return "";
		}

		/// <summary>
		/// Atom content: html as given, xhtml as the markup of its div, text HTML-encoded.
		/// </summary>
		private static string AtomContent(XmlElement e, string name)
		{
			XmlElement c = RssChannelInfo.Child(e, name);
			if (c == null)
				return "";
			string type = c.GetAttribute("type");
			// Escaped mode and the HTML types are handed to RssChannelInfo.Text. Any other type,
			// such as an XML media type, falls through to the raw inner markup below.
			if (type == "xhtml" || type == "html" || type == "text/html" || c.GetAttribute("mode") == "escaped")
				return RssChannelInfo.Text(e, name, true);
			if (type.Length == 0 || type == "text" || type == "text/plain")
				return HttpUtility.HtmlEncode(c.InnerText.Trim());
			return c.InnerXml.Trim();
		}

		private static readonly string[][] ZONES = {
			new string[] {"UT", "+00:00"}, new string[] {"GMT", "+00:00"}, new string[] {"Z", "+00:00"},
			new string[] {"EST", "-05:00"}, new string[] {"EDT", "-04:00"}, new string[] {"CST", "-06:00"},
			new string[] {"CDT", "-05:00"}, new string[] {"MST", "-07:00"}, new string[] {"MDT", "-06:00"},
			new string[] {"PST", "-08:00"}, new string[] {"PDT", "-07:00"} };

		internal static string NormalizeDate(string s)
		{
			if (s.Length == 0)
				return s;
			string t = Regex.Replace(s.Trim(), @"\s+", " ");
			// A numeric offset without a colon is rewritten so the parser reads it: " +0200"
			// becomes " +02:00".
			t = Regex.Replace(t, @" ([+-]\d\d)(\d\d)$", " $1:$2");
			foreach (string[] z in ZONES)
			{
				// Only the first matching abbreviation is replaced. "04:00:00 EST" loses "EST" and
				// gains "-05:00", giving "04:00:00 -05:00".
				if (t.EndsWith(" " + z[0]))
				{
					t = t.Substring(0, t.Length - z[0].Length) + z[1];
					break;
				}
			}
			DateTimeOffset d;
			// With no zone at all, the time is taken as UTC. The "04:00:00 -05:00" example is
			// output as 09:00:00 GMT in RFC 1123 form.
			if (DateTimeOffset.TryParse(t, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out d))
				return d.UtcDateTime.ToString("r", CultureInfo.InvariantCulture);
			// An unparsable date is returned exactly as given, not in its trimmed or rewritten
			// form.
			return s;
		}
	}
}
