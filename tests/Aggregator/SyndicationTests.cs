/*
 * Checks that RssDocument reads RSS 2.0, RSS 1.0 and Atom feeds into the same aggregate item
 * shape, and rejects other XML. The Item helper builds that shape: a channel node as the document
 * root with each item's node appended beneath it, and it returns the first item. The asserts cover
 * title and description unescaping, dates turned into GMT, category joining, GUIDs and extension
 * elements kept under originalItem, enclosure file names, and channel authors.
 */
using System.IO;
using System.Text;
using System.Xml;
using GarbeBex.Syndication;
using Xunit;

namespace SelreLix.Tests.Aggregator
{
	public class SyndicationTests
	{
		static XmlNode Item(string feed, out RssChannelInfo channel)
		{
			RssDocument doc = new RssDocument();
			doc.Load(new MemoryStream(Encoding.UTF8.GetBytes(feed)));
			channel = doc.Channel;
			XmlDocument agg = new XmlDocument();
			agg.AppendChild(channel.GetChannelNode(agg));
			foreach (RssItemInfo i in channel.Items)
				agg.DocumentElement.AppendChild(i.GetItemNode(agg));
			return agg.SelectSingleNode("/channel/item");
		}

		[Fact]
		public void Rss2ItemBecomesAggregateItem()
		{
			RssChannelInfo ch;
			XmlNode item = Item(@"<rss version='2.0' xmlns:ng='http://garbebex.com/schema/extensions'><channel><title>T</title><link>http://h/</link>
<description>D</description><ng:token>tok1</ng:token><item><title>A &amp; B</title><link>http://h/a</link><description>&lt;p&gt;x&lt;/p&gt;</description>
<guid>g1</guid><pubDate>Tue, 10 Jun 2003 04:00:00 +0200</pubDate><category>c1</category><category>c2</category><author>a@h.org (Al)</author>
<enclosure url='http://h/m/ep%201.mp3' type='audio/mpeg'/><ng:flagState>3</ng:flagState><ng:id>42</ng:id></item></channel></rss>", out ch);
			Assert.Equal("tok1", ch.Token);
			Assert.Equal("A & B", item.SelectSingleNode("title").InnerText);
			Assert.Equal("<p>x</p>", item.SelectSingleNode("description").InnerText);
			// A pubDate of 04:00 at +0200 is 02:00 GMT.
			Assert.Equal("Tue, 10 Jun 2003 02:00:00 GMT", item.SelectSingleNode("date").InnerText);
			// Categories are joined with a comma and a space.
			Assert.Equal("c1, c2", item.SelectSingleNode("categories").InnerText);
			Assert.Equal("42", item.SelectSingleNode("id").InnerText);
			Assert.Equal("g1", item.SelectSingleNode("originalItem/item/guid").InnerText);
			XmlNamespaceManager ns = new XmlNamespaceManager(item.OwnerDocument.NameTable);
			ns.AddNamespace("ng", "http://garbebex.com/schema/extensions");
			Assert.Equal("3", item.SelectSingleNode("originalItem/item/ng:flagState", ns).InnerText);
			// The enclosure's file name is the last segment of its URL, with %20 decoded to a
			// space.
			Assert.Equal("ep 1.mp3", item.SelectSingleNode("attachments/attachmentref/filename").InnerText);
			// A feed without a channel author still gets an author element, left empty.
			Assert.Equal("", item.OwnerDocument.SelectSingleNode("/channel/author").InnerText);
		}

		[Fact]
		public void Rss1ItemsSitBesideTheChannel()
		{
			RssChannelInfo ch;
			// In RSS 1.0 the items are siblings of channel under rdf:RDF, yet they still end up in
			// ch.Items.
			XmlNode item = Item(@"<rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#' xmlns='http://purl.org/rss/1.0/' xmlns:dc='http://purl.org/dc/elements/1.1/'>
<channel rdf:about='http://h/'><title>R1</title><link>http://h/</link><description>d</description></channel>
<item rdf:about='http://h/1'><title>One</title><link>http://h/1</link><dc:creator>Bo</dc:creator><dc:date>2004-01-02T03:04:05Z</dc:date></item></rdf:RDF>", out ch);
			Assert.Equal("R1", ch.Title);
			Assert.Single(ch.Items);
			Assert.Equal("Bo", item.SelectSingleNode("author").InnerText);
			Assert.Equal("Fri, 02 Jan 2004 03:04:05 GMT", item.SelectSingleNode("date").InnerText);
			// With no guid element, the item's rdf:about becomes its GUID.
			Assert.Equal("http://h/1", item.SelectSingleNode("originalItem/item/guid").InnerText);
		}

		[Fact]
		public void AtomEntryTakesAlternateLinkAndContent()
		{
			RssChannelInfo ch;
			XmlNode item = Item(@"<feed xmlns='http://www.w3.org/2005/Atom'><title>AF</title><link rel='self' href='http://h/feed'/><link href='http://h/'/>
<author><name>Cy</name></author><entry><id>urn:e1</id><title type='html'>E &lt;b&gt;1&lt;/b&gt;</title><link rel='alternate' href='http://h/e1'/>
<link rel='enclosure' href='http://h/f.ogg'/><updated>2005-06-07T08:09:10+01:00</updated><summary>s &lt; t</summary>
<content type='xhtml'><div xmlns='http://www.w3.org/1999/xhtml'><p>Hi</p></div></content><category term='k'/></entry></feed>", out ch);
			// Of the two channel links, the one with rel self is passed over.
			Assert.Equal("http://h/", ch.Link);
			Assert.Equal("Cy", ch.Author);
			Assert.Equal("http://h/e1", item.SelectSingleNode("link").InnerText);
			Assert.Contains("<p", item.SelectSingleNode("description").InnerText);
			// 08:09:10 at +01:00 is 07:09:10 GMT.
			Assert.Equal("Tue, 07 Jun 2005 07:09:10 GMT", item.SelectSingleNode("date").InnerText);
			Assert.Equal("urn:e1", item.SelectSingleNode("originalItem/item/guid").InnerText);
			// The rel enclosure link gives the attachment, named by the last segment of its path.
			Assert.Equal("f.ogg", item.SelectSingleNode("attachments/attachmentref/filename").InnerText);
		}

		[Fact]
		public void NonFeedIsRejected()
		{
			Assert.Throws<XmlException>(() => new RssDocument().Load(new MemoryStream(Encoding.UTF8.GetBytes("<html><body/></html>"))));
		}
	}
}
