/*
 * Drives RSSSubscription's fetching against FeedHost, a local HttpListener that serves a generated
 * RSS 2.0 feed. FeedHost's ETag follows its Items count, so a repeat fetch gets 304 until the test
 * raises Items. It gzips only when the request's Accept-Encoding names gzip. The tests check that
 * a fresh fetch parses, that a 304 gives null with a Succeeded status, that only unseen items come
 * back, that a 301 is reported as a redirect, and that a 404 throws and leaves the subscription
 * Failed.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using SelreLix.Aggregator;
using Xunit;

namespace SelreLix.Tests.Aggregator
{
	/// <summary>
	/// A feed host on 127.0.0.1: /feed.xml (gzip when asked) with an ETag (304 when it matches), /old a 301
	/// to it, /page a web page naming it, anything else 404.
	/// </summary>
	sealed class FeedHost : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly string Base;
		public volatile int Items = 2;
		public string Title = "F";

		public FeedHost()
		{
			// Binding to port 0 makes the system pick a free port, which is read and then released
			// so the HttpListener can take it.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			Base = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Base);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				// GetContext throws once Dispose closes the listener, and that ends this
				// background thread.
				try { c = listener.GetContext(); } catch { return; }
				// With Items at 2 the ETag is "v2"; raising Items to 3 makes it "v3", so a client
				// still sending "v2" gets the full feed again.
				string path = c.Request.Url.AbsolutePath, etag = "\"v" + Items + "\"";
				if (path == "/old")
				{
					c.Response.StatusCode = 301;
					c.Response.RedirectLocation = Base + "feed.xml";
				}
				else if (path == "/page")
				{
					byte[] page = Encoding.UTF8.GetBytes("<html><head><link rel='alternate' type='application/rss+xml' href='feed.xml'></head></html>");
					c.Response.OutputStream.Write(page, 0, page.Length);
				}
				else if (path != "/feed.xml")
					c.Response.StatusCode = 404;
				else if (c.Request.Headers["If-None-Match"] == etag)
					c.Response.StatusCode = 304;
				else
				{
					StringBuilder sb = new StringBuilder("<rss version='2.0'><channel><title>" + Title + "</title><link>http://h/</link><description>d</description>");
					for (int i = 1; i <= Items; i++)
						sb.AppendFormat("<item><title>Item {0}</title><link>http://h/{0}</link><description>x{0}</description><author>ann@h.example (Ann)</author><guid>g{0}</guid></item>", i);
					sb.Append("</channel></rss>");
					MemoryStream ms = new MemoryStream();
					byte[] b = Encoding.UTF8.GetBytes(sb.ToString());
					if ((c.Request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
					{
						// leaveOpen is true so the MemoryStream outlives the GZipStream. Disposing
						// the GZipStream writes the gzip trailer before ms is read.
						using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
							gz.Write(b, 0, b.Length);
						c.Response.AddHeader("Content-Encoding", "gzip");
					}
					else
						ms.Write(b, 0, b.Length);
					c.Response.AddHeader("ETag", etag);
					c.Response.OutputStream.Write(ms.ToArray(), 0, (int)ms.Length);
				}
				c.Response.Close();
			}
		}

		public void Dispose() { listener.Close(); }
	}

	public class RSSSubscriptionTests
	{
		static XmlDocument Fetch(Subscription s)
		{
			return s.RetrieveAndParse(DateTime.Now, false, false, true, new object(), false);
		}

		[Fact]
		public void FetchesGzipThenNotModifiedThenOnlyNewItems()
		{
			using (FeedHost host = new FeedHost())
			{
				RSSSubscription s = new RSSSubscription(host.Base + "feed.xml", Subscription.CredentialMode.None, "", "", "");
				XmlDocument first = Fetch(s);
				Assert.Equal(2, first.SelectNodes("/channel/item").Count);
				Assert.Equal("F", s.title);

				Assert.Null(Fetch(s));
				Assert.Equal(Subscription.State.Succeeded, s.Status);

				host.Items = 3;
				// The host now lists items 1 to 3 under a new ETag, yet only item 3, unseen
				// before, comes back.
				XmlNodeList items = Fetch(s).SelectNodes("/channel/item");
				Assert.Single(items);
				Assert.Equal("Item 3", items[0].SelectSingleNode("title").InnerText);
				Assert.False(s.IsRedirected);
			}
		}

		[Fact]
		public void FailedFilingMakesItemsNewAgain()
		{
			using (FeedHost host = new FeedHost())
			{
				RSSSubscription s = new RSSSubscription(host.Base + "feed.xml", Subscription.CredentialMode.None, "", "", "");
				s.RetrieveAndParse(DateTime.Now, false, true, true, new object(), false);
				// Dropping the GUIDs the last fetch recorded as new makes both items count as new
				// again on the next fetch.
				s.RemoveNewMd5Guids();
				Assert.Equal(2, s.RetrieveAndParse(DateTime.Now, false, true, true, new object(), false).SelectNodes("/channel/item").Count);
			}
		}

		[Fact]
		public void PermanentRedirectIsReported()
		{
			using (FeedHost host = new FeedHost())
			{
				RSSSubscription s = new RSSSubscription(host.Base + "old", Subscription.CredentialMode.None, "", "", "");
				Assert.Equal(2, Fetch(s).SelectNodes("/channel/item").Count);
				Assert.True(s.IsRedirected);
				Assert.Equal(host.Base + "feed.xml", s.RedirectURL);
			}
		}

		[Fact]
		public void MissingFeedFails()
		{
			using (FeedHost host = new FeedHost())
			{
				RSSSubscription s = new RSSSubscription(host.Base + "gone.xml", Subscription.CredentialMode.None, "", "", "");
				Assert.Throws<WebException>(() => Fetch(s));
				Assert.Equal(Subscription.State.Failed, s.Status);
				Assert.Contains("404", s.errorMessage);
			}
		}
	}
}
