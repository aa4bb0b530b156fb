/*
 * Downloads recent articles from one NNTP newsgroup and writes them as RSS 2.0 XML into a memory
 * stream. Download does all the work: it parses the group URL, connects and optionally
 * authenticates, and picks a range of article numbers from the configured maximum and the caller's
 * last-seen id. It then fetches articles newest first and turns each into an item with decoded
 * body, uuencoded and MIME attachments, headers and a normalised date. The caller gets the
 * advanced mostRecentId and a stream rewound to the start.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using SelreLix.UtilNNTP;
using Elnovik.Mime;
using Elnovik.Mime.Mail;
using GarbeBex.Syndication;
using DateTime = System.DateTime;
using Message = Elnovik.Mime.Mail.Message;

namespace SelreLix
{
	public class NntpManager :  GlobalizedObject
	{
		public NntpManager()
		{
		}

		public static void Download(string url,string username,string password,bool downloadAttachments,ref int mostRecentId, out Stream responseStream)
		{
			int maxMessages = ConfigInfo.MaxNNTPMessages;
			
			string urlSansProtocol = url.Remove(0,7);

			string[] urlSplit = urlSansProtocol.Split(new char[]{'/'},2);
			string serverUrl = urlSplit[0];
			string groupName = urlSplit[1];
			NNTP nntp = new NNTP();
			nntp.Connect(serverUrl);

			MemoryStream ms = new MemoryStream();
			XmlTextWriter writer = new XmlTextWriter(ms,null);

			writer.WriteStartElement("rss");
			writer.WriteAttributeString("version","2.0");
			writer.WriteAttributeString("xmlns","dc",null,"http://purl.org/dc/elements/1.1/");

			writer.WriteStartElement("channel");
			writer.WriteElementString("title",groupName);		
			writer.WriteElementString("link","http://www.feedreader.example");		
			writer.WriteElementString("description",groupName);		

			// The channel header is already written, so a failure from here on closes the buffer
			// and rethrows, while the finally block always disconnects.
			try
			{
				if((username.Length > 0) || (password.Length > 0))
				{
					nntp.AuthenticateUser(username,password);
				}
				
				int firstMessage;
				int firstIndex;
				int lastIndex;

				nntp.SelectGroup(groupName,out firstMessage,out lastIndex);
				// With a limit, at most maxMessages articles are read. For example, last 500 and
				// limit 100 give firstIndex 400, so 500 down to 401 are fetched. Clamping to
				// firstMessage - 1 keeps firstMessage itself inside the loop. A negative limit
				// reads the whole group.
				if(maxMessages >= 0)
				{
					firstIndex = lastIndex - maxMessages;
					if (firstIndex < firstMessage)
					{
						firstIndex = firstMessage - 1;
					}
				}
				else
				{
					firstIndex = firstMessage - 1;
				}

				// Skips articles already seen: with mostRecentId 450 the loop stops after 451.
				if( (mostRecentId >= 0) && (firstIndex < mostRecentId))
				{
					firstIndex = mostRecentId;
				}
				for(int i = lastIndex;i > firstIndex;i--)
				{
					string article = "";
					bool contentIsHtml = false;

					byte[] data = null;
					// An article that fails to download is skipped and does not advance
					// mostRecentId.
					try
					{
						data = nntp.DownloadArticleBinary(i.ToString());
					}catch(Exception){continue;}

					// The loop runs downward, so the first article that downloads sets the new
					// high-water mark.
					if(i > mostRecentId)
					{
						mostRecentId = i;
					}
					// ISO-8859-1 maps each byte to one character, so the blank line splitting
					// headers from body is found at the same offset as in the raw bytes. Each
					// article must contain that blank line.
					article = Encoding.GetEncoding("iso-8859-1").GetString(data);
					int index = article.IndexOf("\r\n\r\n");
					string headers = article.Substring(0,index);
					string memoText = article.Substring(index + 4);
					string articleText = "";
					ByteString byteString = new ByteString(data);
					Message message = new Message();
					try
					{
						message.Parse(byteString);

						articleText = message.MemoText.Value;
					}catch(Exception)
					{
						articleText = memoText;
					}

					// Singleline lets .* span lines, and because it is greedy one match runs from
					// the first begin line to the last end in the text. Each match is decoded and
					// added to the message as an attachment.
					Regex r = new Regex("begin [0-9]+ .*end",RegexOptions.Singleline);
					MatchCollection mc = r.Matches(articleText);
					foreach(Match m in mc)
					{
						string uuencode = m.Value;
						Uuencode u = new Uuencode();
						u.AsciiChars = new ByteString(uuencode);
						u.Decode();
						Attachment a = new Attachment();
						a.FileName = u.FileName.ToString();
						a.Content = u.Bytes;
						message.AddAttachment(a);
					}

					// An empty parsed body with no attachments falls back to the raw body text.
					if((articleText.Trim().Length == 0) && (message.Attachments.Length == 0))
					{
						articleText = memoText;
					}
					articleText=r.Replace(articleText,"");
					// Encoding happens before the <br> tags are inserted, so the tags survive as
					// markup.
					articleText = HttpUtility.HtmlEncode(articleText);
					articleText = articleText.Replace("\r","<br>");
					// The first text/html attachment replaces the whole body and switches the item
					// to the HTML stylesheet.
					foreach(Elnovik.Mime.Mail.Attachment att in message.Attachments)
					{
						if(att.Type.Equals("text") && att.Subtype.Equals("html"))
						{
							articleText = att.Content.ToString();
							contentIsHtml = true;
							break;
						}
					}
						
					string creator = "";
					// Each header match is case-insensitive and not anchored, so it takes the
					// first occurrence in the header block. A missing header leaves an empty
					// string.
					Regex regex = new Regex("From: (?<from>.*)",RegexOptions.IgnoreCase);
					Match match = regex.Match(headers);
					if(match.Success)
					{
						creator = match.Groups["from"].Value;
					}
 
					string title = "";
					regex = new Regex("Subject: (?<subject>.*)",RegexOptions.IgnoreCase);
					match = regex.Match(headers);
					if(match.Success)
					{
						title = match.Groups["subject"].Value;
					}

					string mid = "";
					regex = new Regex("Message-ID: (?<id>.*)",RegexOptions.IgnoreCase);
					match = regex.Match(headers);
					if(match.Success)
					{
						mid = match.Groups["id"].Value;
					}

					// With no Date header this stays at the default DateTime. Any parse failure
					// below gives the current time.
					DateTime pubDate = new DateTime();
					regex = new Regex("Date: (?<date>.*)",RegexOptions.IgnoreCase);
					match = regex.Match(headers);
					if(match.Success)
					{
						try
						{
							string s = match.Groups["date"].Value;
							//remove any comments from the string
							regex = new Regex("\\([^)]*\\)");
							s = regex.Replace(s, "");
							s = s.Trim();

							if (s.EndsWith("Z") || s.EndsWith("GMT"))
							{
								pubDate = DateTime.Parse(s);
							}
							else if (s.EndsWith("DT") || s.EndsWith("ST"))
							{
								int offset = 0;
								if (s.IndexOf("PST") >= 0)
								{
									s = s.Replace("PST", "GMT");
									offset = 8;
								}
								else if (s.IndexOf("PDT") >= 0)
								{
									s = s.Replace("PDT", "GMT");
									offset = 7;
								}
								else if (s.IndexOf("MST") >= 0)
								{
									s = s.Replace("MST", "GMT");
									offset = 7;
								}
								else if (s.IndexOf("MDT") >= 0)
								{
									s = s.Replace("MDT", "GMT");
									offset = 6;
								}
								else if (s.IndexOf("CST") >= 0)
								{
									s = s.Replace("CST", "GMT");
									offset = 6;
								}
								else if (s.IndexOf("CDT") >= 0)
								{
									s = s.Replace("CDT", "GMT");
									offset = 5;
								}
								else if (s.IndexOf("EST") >= 0)
								{
									s = s.Replace("EST", "GMT");
									offset = 5;
								}
								else if (s.IndexOf("EDT") >= 0)
								{
									s = s.Replace("EDT", "GMT");
									offset = 4;
								}

								pubDate = DateTime.Parse(s, CultureInfo.InvariantCulture);
								pubDate = pubDate.AddHours(offset);
							}
							else if (char.IsDigit(s[0]))
							{
								// Cutting the last two characters turns a numeric zone such as
								// +0100 into +01 so it fits the zz pattern. "3 Jan 2005 10:00:00
								// +0100" becomes "3 Jan 2005 10:00:00 +01".
								s = s.Substring(0, s.Length - 2);
								string[] formats = {"d MMM yyyy HH:mm:ss zz","d MMM yyyy HH:mm zz"};
								pubDate = DateTime.ParseExact(s, formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
							}
							else
							{
								s = s.Substring(0, s.Length - 2);
								string[] formats = { "ddd, d MMM yyyy HH:mm:ss zz", "ddd, d MMM yyyy HH:mm zz" };
								pubDate = DateTime.ParseExact(s, formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
							}
						}catch(Exception)
						{
							pubDate = DateTime.Now;
						}
					}
					// When attachments are not embedded, the description only notes that some
					// existed.
					if(!downloadAttachments)
					{
						if(message.Attachments.Length > 0)
						{
							articleText = articleText + "<p><hr></p>";
							articleText = articleText + "<p>" + _S(typeof(NntpManager), "ContainedAttachments") + "</p>";
						}
					}
					writer.WriteStartElement("item");
					writer.WriteElementString("title",HttpUtility.HtmlEncode(title));
					writer.WriteElementString("link","nntp://"+serverUrl + "/" + groupName + "/" + mid);
					writer.WriteStartElement("guid");
					writer.WriteAttributeString("isPermaLink","false");
					writer.WriteString(HttpUtility.HtmlEncode(mid));
					writer.WriteEndElement();
					writer.WriteElementString("description",articleText);
					// Written as UTC in the RFC 1123 "r" format.
					writer.WriteElementString("pubDate",pubDate.ToUniversalTime().ToString("r"));		
					writer.WriteElementString("creator","http://purl.org/dc/elements/1.1/",creator);		
					writer.WriteElementString("transformPath","http://feedreader.example/schema/extensions",contentIsHtml ? "usenet post (html).xslt" : "usenet post (plain).xslt");		
					writer.WriteElementString("headers","http://feedreader.example/schema/extensions",headers);		
					if(downloadAttachments)
					{
						int numAttachments = 0;
						// The wrapper element opens on the first attachment that has a filename
						// and closes only if it was opened. Attachments without a filename are
						// left out.
						if(message.Attachments.Length > 0)
						{
							foreach(Attachment att in message.Attachments)
							{
								if(att.FileName.Length > 0)
								{
									if(numAttachments == 0)
									{
										writer.WriteStartElement("nga","attachments","http://feedreader.example/schema/attachments");
									}
									numAttachments++;
									writer.WriteStartElement("attachment","http://feedreader.example/schema/attachments");
									writer.WriteElementString("filename","http://feedreader.example/schema/attachments",att.FileName);		
									writer.WriteElementString("base64data","http://feedreader.example/schema/attachments",Convert.ToBase64String(att.Content.Data));		
									writer.WriteEndElement();
								}
							}

							if(numAttachments > 0)
							{
								writer.WriteEndElement();
							}
						}
					}
					writer.WriteEndElement();
				}
			}catch(Exception)
			{
				ms.Close();
				if (ms != null)
					ms.Dispose();
				throw;
			}
			finally
			{
				nntp.Disconnect();
			}

			writer.WriteEndElement();
			writer.WriteEndElement();

			// The stream is rewound so the caller reads from the start. The caller takes ownership
			// of it.
			writer.Flush();
			ms.Seek(0,SeekOrigin.Begin);
			responseStream = ms;
		}

		/// <summary>
		/// Decodes the item description's HTML entities, parses the result as a MIME message, then
		/// replaces the description with the encoded body text and adds each attachment to the item
		/// as base64.
		/// </summary>
		private void ProcessItemAttachments(GarbeBex.Syndication.RssItemInfo item)
		{
			string itemDescription = HttpUtility.HtmlDecode(item.Description);
			ByteString byteString=new ByteString(itemDescription);
			Message message=new Message();

			message.Parse(byteString);

			item.Description = HttpUtility.HtmlEncode(message.MemoText.Value);
			foreach(Attachment att in message.Attachments)
			{
				RssItemAttachment attachment = new RssItemAttachment();
				attachment.Filename = att.FileName;
				attachment.DataBase64 = Convert.ToBase64String(att.Content.Data);
				item.AddAttachment(attachment);
			}
		}
	}

}
