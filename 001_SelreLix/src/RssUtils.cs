/*
 * Fetches an RSS feed over HTTP, reopening a credentials dialog each time the server answers 401,
 * and loads the body into an RssDocument. CreateRssXmlDocument then rewrites the channel and its
 * items as a new RSS 2.0 document in memory and returns a reader over it, with item dates turned
 * into friendly labels by GetDateTimeString. GetFeedInfo instead copies only the channel header
 * into a FeedInfo. UrlIsPrivate decides whether a URL's host is local or on a private network,
 * either from a dotted IPv4 literal or by resolving the name through DNS. Every method is static
 * and there are no fields, so calls share no state.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Xml;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Net.Sockets;
using Outlook = Microsoft.Office.Interop.Outlook;

using GarbeBex.Syndication;
using SelreLix.Dialogs;
using SelreLix.FindFeedsService;
using SelreLix.Util;

namespace SelreLix
{
	/// <summary>
	/// Utility functions to generate the XmlDocument for the RSS link that was clicked on.
	/// </summary>
	class RssUtils
	{
		/// <summary>
		/// Returns null when the user cancels the credentials prompt, otherwise a reader positioned
		/// at the start of the rebuilt document. Only WebException is logged here before it is
		/// rethrown; other exceptions pass through unlogged.
		/// </summary>
		public static System.Xml.XmlReader CreateRssXmlDocument(string xmlUrl)
		{
			RssDocument ngRssDoc = new RssDocument();
			MemoryStream rssXmlStream = new MemoryStream();

			XmlTextWriter  rssXmlWriter = null;
			XmlReader rssXmlDoc = null;

			try
			{
                ngRssDoc = GetRssDocument(xmlUrl);

                if (ngRssDoc == null)
                    return null;
                   
                    
				rssXmlWriter = new XmlTextWriter(rssXmlStream, Encoding.GetEncoding("ISO-8859-1"));
				WriteRssXml(rssXmlWriter, ngRssDoc);
				// Flush moves buffered output into the stream before the rewind. Rewinding is
				// needed because writing leaves the position at the end, where the reader would
				// find nothing.
				rssXmlWriter.Flush();
				rssXmlStream.Position = 0;
				rssXmlDoc = new XmlTextReader(rssXmlStream);
			}
			catch (WebException ex)
			{
				Logger.Error("CreateRssXmlDocument: ", ex);
				throw ex;
			}

            return rssXmlDoc;
		}

        /// <summary>
        /// Only the channel title, link and description are copied; items are ignored. Null means
        /// the user declined to enter credentials. Any exception is logged under the
        /// CreateRssXmlDocument label and rethrown.
        /// </summary>
        public static FindFeedsService.FeedInfo GetFeedInfo(string xmlUrl)
        {
            FindFeedsService.FeedInfo feed = null;
            try
            {
                RssDocument ngRssDoc = GetRssDocument(xmlUrl);
                if (ngRssDoc == null)
                    return null;

                 
                if (ngRssDoc != null)
                {
                    feed = new FindFeedsService.FeedInfo();
                    feed.XmlUrl = xmlUrl;
                    feed.Title = ngRssDoc.Channel.Title;
                    feed.HtmlUrl = ngRssDoc.Channel.Link;
                    feed.Description = ngRssDoc.Channel.Description;
                }
           
            }
            catch (Exception ex)
            {
                Logger.Error("CreateRssXmlDocument: ", ex);
                throw ex;
            }

            return feed;
        }


        /// <summary>
        /// The first request is anonymous. Each 401 opens the dialog preloaded with the last values
        /// entered, with default credentials preselected when neither option was chosen yet. The
        /// loop ends on a non-401 response or when the user cancels. Other HTTP errors are thrown
        /// by GetWebResponse and escape the loop.
        /// </summary>
        public static RssDocument GetRssDocument(string xmlUrl)
        {
            RssDocument ngRssDoc = new RssDocument();
            bool useDefaultCreds = false, useSpecificCreds = false;
            string username = "", password = "", domain = "";

            HttpWebResponse httpXmlResponse =
                    GetWebResponse(xmlUrl, false, useSpecificCreds, username, password, domain);

            while (httpXmlResponse == null)
            {
                DialogCredentials dialogCreds = new DialogCredentials(true, xmlUrl);
                if (useDefaultCreds == false && useSpecificCreds == false)
                {
                    useDefaultCreds = true;
                }
                dialogCreds.Username = username;
                dialogCreds.Password = password;
                dialogCreds.Domain = domain;
                dialogCreds.UseSpecificCreds = useSpecificCreds;
                dialogCreds.UseDefaultCreds = useDefaultCreds;

                if (dialogCreds.ShowDialog() == DialogResult.OK)
                {
                    username = dialogCreds.Username;
                    password = dialogCreds.Password;
                    domain = dialogCreds.Domain;
                    useSpecificCreds = dialogCreds.UseSpecificCreds;
                    useDefaultCreds = dialogCreds.UseDefaultCreds;

                    // With default credentials the name, password and domain are sent empty,
                    // because GetWebResponse ignores them when useDefault is true.
                    if (dialogCreds.UseDefaultCreds == true)
                    {
                        httpXmlResponse = GetWebResponse(xmlUrl, true, true, "", "", "");
                    }
                    else
                    {
                        httpXmlResponse = GetWebResponse(xmlUrl,
                            true, false, username, password, domain);
                    }
                }
                else
                {
                    // just return null if the user opts to not enter 
                    // their credentials
                    return null;
                }
            }
            if (httpXmlResponse == null)
                return null;
            // The whole response body is buffered in memory before RssDocument parses it.
            ngRssDoc.Load(GetMemoryStreamFromResponse(httpXmlResponse.GetResponseStream()));

            return ngRssDoc;
        }

        /// <summary>
        /// Copies the stream in 4096-byte chunks until Read returns 0 at end of stream. The last
        /// pass writes zero bytes, which changes nothing. The stream is then rewound so the caller
        /// reads from the start.
        /// </summary>
        private static MemoryStream GetMemoryStreamFromResponse(Stream httpResponseStream)
		{
			MemoryStream responseMemoryStream =  new MemoryStream();
			Byte []streamReadBuffer = new byte[4096];
			int count = 0;

			do
			{
				count = httpResponseStream.Read(streamReadBuffer, 0,  streamReadBuffer.Length);
				responseMemoryStream.Write(streamReadBuffer, 0, count);
			}
			while (count != 0);
			responseMemoryStream.Position = 0;
			return responseMemoryStream;
		}

		/// <summary>
		/// The timeout is 10000 ms, i.e. 10 seconds. When useCreds is false no credentials are
		/// attached. Only an HTTP 401 yields null, which drives the retry loop in GetRssDocument.
		/// Any other WebException is rethrown, including timeouts and name failures that carry no
		/// response.
		/// </summary>
		private static HttpWebResponse GetWebResponse(string xmlUrl, 
			bool useCreds, bool useDefault, string userName, string password, string domain)
		{
			HttpWebRequest httpXmlRequest = (HttpWebRequest)WebRequest.Create(xmlUrl);

			httpXmlRequest.Timeout = 10000;

			if (useCreds == true)
			{
				if (useDefault == true)
				{
					httpXmlRequest.Credentials = CredentialCache.DefaultCredentials;
				}
				else
				{
					// An empty domain selects the two-argument NetworkCredential constructor.
					if (domain.Length > 0)
					{
						httpXmlRequest.Credentials =
							new NetworkCredential(userName, password, domain);
					}
					else
					{
						httpXmlRequest.Credentials =
							new NetworkCredential(userName, password);
					}
				}
			}
			try
			{
				return (HttpWebResponse)httpXmlRequest.GetResponse();
			}
			catch (WebException ex)
			{
				HttpWebResponse errorResponse = (HttpWebResponse)ex.Response;
				if (errorResponse != null)
				{
					if (errorResponse.StatusCode == HttpStatusCode.Unauthorized)
					{
						return null;
					}
				}
				{
					throw ex;
				}
			}
		}

        /// <summary>
        /// Writes rss (version 2.0) containing channel, with the channel header first and then one
        /// item per entry. The two WriteEndElement calls close channel and then rss, in that order.
        /// </summary>
        private static void WriteRssXml(XmlTextWriter xmlWriter, RssDocument ngRssDoc)
		{
			xmlWriter.WriteStartDocument();
			xmlWriter.WriteStartElement("rss");
			xmlWriter.WriteAttributeString("version", "2.0");
			xmlWriter.WriteStartElement("channel");

			WriteChannelInfo(xmlWriter, ngRssDoc.Channel);
			WriteRssItems(xmlWriter, ngRssDoc.Channel.Items);

			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndDocument();
		}

		private static void WriteChannelInfo(XmlTextWriter xmlWriter, 
			RssChannelInfo ngRssChannelInfo)
		{
			xmlWriter.WriteElementString("title", ngRssChannelInfo.Title);
			xmlWriter.WriteElementString("link", ngRssChannelInfo.Link);
			xmlWriter.WriteElementString("description", ngRssChannelInfo.Description);
		}

		private static void WriteRssItems(XmlTextWriter xmlWriter, 
            RssItemInfo[] rssItems)
		{
			// Each item gets title, link, description, pubDate and author, in that order.
			foreach (RssItemInfo rssItem in rssItems)
			{
				xmlWriter.WriteStartElement("item");
				xmlWriter.WriteElementString("title", rssItem.Title);
				xmlWriter.WriteElementString("link", rssItem.Link);
				xmlWriter.WriteElementString("description", rssItem.Description);

				// pubDate is parsed with the invariant culture and replaced by a label such as
				// "Yesterday 3:05 PM". If parsing fails, the raw date string is written unchanged.
				// The element can therefore hold either form.
				try
				{
					xmlWriter.WriteElementString("pubDate",
						GetDateTimeString(DateTime.Parse(rssItem.GetDateStr(), CultureInfo.InvariantCulture))) ;
				}
				catch (Exception e)
				{
					xmlWriter.WriteElementString("pubDate", rssItem.GetDateStr());
				}

				xmlWriter.WriteElementString("author", rssItem.Author);
				xmlWriter.WriteEndElement();
			}
		}

        /// <summary>
        /// daysAgo compares calendar dates only, so 23:59 yesterday against 00:01 today counts as
        /// 1. For example, today at 14:05 gives "Today 2:05 PM", and 3 days back on a Monday gives
        /// "Monday 2:05 PM". Eight or more days back gives month/day/year and then the time. A
        /// future date makes daysAgo negative, which passes the &lt;= 7 test and gets a weekday
        /// name.
        /// </summary>
        public static string GetDateTimeString(DateTime dateTime)
        {
            string dateString = "";
            try
            {
                int daysAgo = (DateTime.Now.Date - dateTime.Date).Days;
                if (daysAgo == 0)
                {
                    dateString += "Today ";
                }
                else if (daysAgo == 1)
                {
                    dateString += "Yesterday ";
                }
                else if (daysAgo <= 7)
                {
                    // Each case appends the enum member's name followed by a space.
                    switch (dateTime.DayOfWeek)
                    {
                        case DayOfWeek.Monday:
                            dateString += DayOfWeek.Monday + " ";
                            break;
                        case DayOfWeek.Tuesday:
                            dateString += DayOfWeek.Tuesday + " ";
                            break;
                        case DayOfWeek.Wednesday:
                            dateString += DayOfWeek.Wednesday + " ";
                            break;
                        case DayOfWeek.Thursday:
                            dateString += DayOfWeek.Thursday + " ";
                            break;
                        case DayOfWeek.Friday:
                            dateString += DayOfWeek.Friday + " ";
                            break;
                        case DayOfWeek.Saturday:
                            dateString += DayOfWeek.Saturday + " ";
                            break;
                        case DayOfWeek.Sunday:
                            dateString += DayOfWeek.Sunday + " ";
                            break;
                    }
                }
                else
                {
                    dateString += dateTime.ToString("MM/dd/yyyy ");
                }

                // The "tt" designator and the "/" separators above come from the current culture,
                // so the output varies by locale.
                dateString += dateTime.ToString("h:mm tt");
            }
            catch
            {
                dateString = dateTime.ToShortDateString() + " " + dateTime.ToShortTimeString();
            }
            return dateString;
        }


        // this method is an attempt to make the URL validation more extensible
        // instead of just hard coding checks for private strings.  We should really
        // get a class involved
		public static bool UrlIsPrivate(string url)
		{
			// Stays false if the URL cannot be parsed or its host fails to resolve. Both failures
			// are only logged.
			bool urlIsPrivateNetwork = false;
            try
            {
                Uri uriCandidate = new Uri(url);

                // let's at least get a start on an IP address regex... if we care to extend, this should
                // first be done on the CANDIDATE host rather than on the URL
                string ipaddress = @"([01]?\d\d?|2[0-4]\d|25[0-5])";
                Regex r = new Regex(ipaddress + @"\." + ipaddress + @"\." + ipaddress + @"\." + ipaddress);
                Match m = r.Match(uriCandidate.Host);
                if (m.Success)
                {
                    byte byte1 = byte.Parse(m.Groups[1].Value);
                    byte byte2 = byte.Parse(m.Groups[2].Value);
                    urlIsPrivateNetwork = IsPrivateNetwork(byte1, byte2);

                    if (uriCandidate.Host == IPAddress.Loopback.ToString() ||
                        uriCandidate.Host == IPAddress.Broadcast.ToString() ||
                        uriCandidate.Host == IPAddress.Any.ToString())
                    {
                        urlIsPrivateNetwork = true;
                    }
                }
                else
                {
                    // check for a qualified domain name... if there are no '.'s in the host would not be qualified and could resolve
                    // on a private network
                    if (uriCandidate.Host.IndexOf(".") == -1)
                    {
                        // A dotless host such as a bare machine name is treated as private without
                        // any DNS lookup.
                        urlIsPrivateNetwork = true;
                    }
                    else
                    {
                        //  this is the most semantically correct way to do this, but falls down in corporate environments that
                        // for one reason or another resolve internal host names to an IP address 
                        IPHostEntry ipHostEntry = Dns.GetHostEntry(uriCandidate.Host);

                        foreach (IPAddress ipaddr in ipHostEntry.AddressList)
                        {
                            if (IsPrivateAddress(ipaddr))
                            {
                                urlIsPrivateNetwork = true;
                                break;
                            }
                        }
                    }

                }
            }
            catch (SocketException socketEx)
            {
                Logger.Warn("Error resolving host {0} : {1} ({2})", url, socketEx.Message, socketEx.ErrorCode);
            }
            catch
            {
                Logger.Error("Error parsing URL {0}", url);
            }
			
			return urlIsPrivateNetwork;
		}

		private static bool IsPrivateAddress(IPAddress address)
		{
			if (address.IsIPv4MappedToIPv6)
			{
				address = address.MapToIPv4();
			}

			if (IPAddress.IsLoopback(address) || address.IsIPv6LinkLocal || address.IsIPv6SiteLocal)
			{
				return true;
			}

			if (address.AddressFamily == AddressFamily.InterNetwork)
			{
				byte[] bytes = address.GetAddressBytes();
				return IsPrivateNetwork(bytes[0], bytes[1]) ||
					address.Equals(IPAddress.Any) ||
					address.Equals(IPAddress.Broadcast);
			}

			return false;
		}

		/// <summary>
		/// Recognises 10.x, 172.16–172.31 and 192.168 from the first two octets. The 0xf0 mask
		/// keeps the high nibble of the second octet, so only 16–31 pass. For example, 31 is 0x1F,
		/// and 0x1F &amp; 0xF0 = 0x10, which is true; 32 is 0x20, which is false.
		/// </summary>
		private static bool IsPrivateNetwork(byte b1, byte b2)
		{
			if (b1  == 10)
			{
				return true;
			}

			if (b1 == 172)
			{
				if ((b2 & 0xf0) == 0x10)
				{
					return true;
				}
			}

			if ((b1 == 192) && (b2 == 168))
			{
				return true;
			}

			return false;
		}
	}
}
