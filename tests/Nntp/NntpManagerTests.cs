/*
 * Downloads groups from a local news server through NntpManager, which returns a stream of XML
 * item elements. The tests check titles, descriptions and decoded attachments. They also check how
 * the article-id marker carries over between calls, and which failures throw.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Xunit;

namespace SelreLix.Tests.Nntp
{
	// Against the INN2 that .ci/inn2.sh brings up: local.test holds a plain, a MIME multipart and a
	// uuencoded article; local.auth is read only as newsuser/newspass.
	public class NntpManagerTests
	{
		const string Server = "news://127.0.0.1/";

		/// <summary>
		/// mostRecentId goes in as the newest article already seen and comes back as the newest one
		/// fetched. Starting at -1 returns all three test articles.
		/// </summary>
		static XmlDocument Download(string group, string user, string password, ref int mostRecentId)
		{
			Stream s;
			NntpManager.Download(Server + group, user, password, true, ref mostRecentId, out s);
			XmlDocument doc = new XmlDocument();
			doc.Load(s);
			return doc;
		}

		static string Attachment(XmlDocument doc, string subject)
		{
			XmlNode item = doc.SelectSingleNode("//item[normalize-space(title)='" + subject + "']");
			Assert.NotNull(item);
			// Returns the decoded text of the first base64data element under the item's
			// attachments, or null when there is none. Matching by local name makes namespace
			// prefixes irrelevant.
			XmlNode data = item.SelectSingleNode("*[local-name()='attachments']/*/*[local-name()='base64data']");
			return data == null ? null : Encoding.ASCII.GetString(Convert.FromBase64String(data.InnerText));
		}

		[Fact]
		public void GroupBecomesItems_MimeAndUuencodedFilesAttached_OnlyNewerNextTime()
		{
			int id = -1;
			XmlDocument doc = Download("local.test", "", "", ref id);
			Assert.NotNull(doc.SelectSingleNode("//item[normalize-space(title)='A plain article']"));
			Assert.Equal("Attached by MIME.\n", Attachment(doc, "A MIME multipart article"));
			Assert.Contains("Text part of the MIME article.", doc.SelectSingleNode("//item[normalize-space(title)='A MIME multipart article']/description").InnerText);
			Assert.Equal("Hello from a uuencoded file.\n", Attachment(doc, "A uuencoded article"));
			Assert.DoesNotContain("begin 644", doc.SelectSingleNode("//item[normalize-space(title)='A uuencoded article']/description").InnerText);

			int last = id;
			// Stepping back one id makes the next download return only the newest article. The
			// download after that returns nothing and leaves id unchanged.
			id = last - 1;
			Assert.Equal(1, Download("local.test", "", "", ref id).SelectNodes("//item").Count);
			Assert.Equal(0, Download("local.test", "", "", ref id).SelectNodes("//item").Count);
			Assert.Equal(last, id);
		}

		[Fact]
		public void BadGroupAndAuthFailuresThrow_PasswordOpensAuthGroup()
		{
			int id = -1;
			Assert.Throws<ApplicationException>(() => Download("no.such.group", "", "", ref id));
			// The restricted group throws without credentials, just as an unknown group does.
			Assert.Throws<ApplicationException>(() => Download("local.auth", "", "", ref id));
			Assert.Throws<ApplicationException>(() => Download("local.auth", "newsuser", "wrong", ref id));
			Assert.NotNull(Download("local.auth", "newsuser", "newspass", ref id).SelectSingleNode("//item[normalize-space(title)='Only for signed-in readers']"));
		}
	}
}
