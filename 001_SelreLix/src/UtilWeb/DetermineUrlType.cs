/*
 * The constructor downloads the URL, tries the body as XML and, if the root is rss, RDF or feed,
 * records the feed title and stops; otherwise it scans the raw text for link tags with an RSS,
 * Atom or RDF type and keeps their absolute URLs. Request failures propagate out of the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using SelreLix.Aggregator;

namespace SelreLix.UtilWeb
{
	public enum UrlType
	{
		Unknown,
		Feed,
		AutoDiscoveredFeeds
	}

	/// <summary>
	/// Fetches a URL and tells whether it is a feed (with its title) or a page that names feeds
	/// in its &lt;link rel="alternate"&gt; tags.
	/// </summary>
	public class DetermineUrlType
	{
		private static readonly Regex linkTag = new Regex("<link\\s[^>]*>", RegexOptions.IgnoreCase);
		/// <summary>
		/// A value is double-quoted, single-quoted or bare; only that form's group captures, so
		/// joining groups 2 to 4 yields it.
		/// </summary>
		private static readonly Regex attribute = new Regex("(\\w+)\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)'|([^\\s>]+))");

		private UrlType determinedType = UrlType.Unknown;
		private string feedTitle = "";
		private List<string> autoDiscoveredFeeds = new List<string>();

		public DetermineUrlType(string url)
		{
			WebRequest request = AggregatorRequest.CreateRequest(url, null, false);
			string content;
			Uri baseUri;
			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				content = reader.ReadToEnd();
				baseUri = response.ResponseUri;
			}

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(content);
				string root = doc.DocumentElement.LocalName;
				if (root == "rss" || root == "RDF" || root == "feed")
				{
					determinedType = UrlType.Feed;
					// local-name() ignores namespaces, so RSS 2.0 channel/title, RDF channel/title
					// and Atom feed/title all match.
					XmlNode title = doc.SelectSingleNode("/*/*[local-name()='channel']/*[local-name()='title'] | /*[local-name()='feed']/*[local-name()='title']");
					if (title != null)
						feedTitle = title.InnerText.Trim();
					return;
				}
			}
			catch (XmlException)
			{
			}

			foreach (Match tag in linkTag.Matches(content))
			{
				// Ignore-case keys let REL and rel match; a repeated attribute keeps its last
				// value.
				Dictionary<string, string> attrs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (Match a in attribute.Matches(tag.Value))
					attrs[a.Groups[1].Value] = a.Groups[2].Value + a.Groups[3].Value + a.Groups[4].Value;
				string rel, type, href;
				if (attrs.TryGetValue("rel", out rel) && rel.ToLower().Contains("alternate")
					&& attrs.TryGetValue("type", out type) && Regex.IsMatch(type, "application/(rss|atom|rdf)\\+xml", RegexOptions.IgnoreCase)
					&& attrs.TryGetValue("href", out href))
				{
					// The href is HTML-decoded and resolved against ResponseUri, the address after
					// any redirect, so relative links point at the page actually served.
					autoDiscoveredFeeds.Add(new Uri(baseUri, System.Web.HttpUtility.HtmlDecode(href)).AbsoluteUri);
				}
			}
			if (autoDiscoveredFeeds.Count > 0)
				determinedType = UrlType.AutoDiscoveredFeeds;
		}

		public UrlType DeterminedType
		{
			get { return determinedType; }
		}

		public string FeedTitle
		{
			get { return feedTitle; }
		}

		public IEnumerable<string> AutoDiscoveredFeeds
		{
			get { return autoDiscoveredFeeds; }
		}
	}
}
