/*
 * Parses raw messages with the Elnovik MIME parser and checks headers, body text, attachments and
 * an embedded uuencoded block. One message nests multipart/alternative inside multipart/mixed and
 * has encoded-word headers. The other message has no MIME headers at all.
 */
using System.Text.RegularExpressions;
using Elnovik.Mime;
using Xunit;
using MailMessage = Elnovik.Mime.Mail.Message;

namespace SelreLix.Tests.Mime
{
	public class MessageTests
	{
		static MailMessage Parse(string raw)
		{
			MailMessage m = new MailMessage();
			// The test messages are written with bare newlines; Replace turns each \n into \r\n
			// before the bytes reach the parser.
			m.Parse(new ByteString(raw.Replace("\n", "\r\n")));
			return m;
		}

		[Fact]
		public void MultipartNewsPostWithUuencodedFile()
		{
			MailMessage m = Parse(@"From: =?iso-8859-1?Q?J=F6rg?= <joerg@example.org>
To: a@example.org, Team: b@example.org;
Subject: =?iso-8859-1?Q?R=E9sum=E9?= files
Date: Tue, 1 Nov 2005 10:20:30 -0500
MIME-Version: 1.0
Content-Type: multipart/mixed; boundary=""XX""

--XX
Content-Type: multipart/alternative; boundary=""YY""

--YY
Content-Type: text/plain; charset=iso-8859-1
Content-Transfer-Encoding: quoted-printable

Voil=E0 the file:
begin 644 hello.txt
%:&5L;&\`
`
end

--YY
Content-Type: text/html

<p>html</p>
--YY--
--XX
Content-Type: application/octet-stream; name=""data.bin""
Content-Transfer-Encoding: base64

AAEC/w==
--XX--
");
			Assert.Equal("joerg@example.org", m.Originator.InetName);
			Assert.Equal("Jörg", m.Originator.DisplayName);
			Assert.Equal("iso-8859-1", m.Originator.Charset);
			Assert.Equal(2, m.ToRecipients.Length);
			Assert.Equal("a@example.org", m.ToRecipients[0].InetName);
			Assert.Equal("Team", m.ToRecipients[1].DisplayName);
			Assert.Equal("Résumé files", m.Subject.Value);
			// Zone holds the offset in minutes: -0500 gives -300.
			Assert.Equal(new[] { 2005, 11, 1, 10, 20, 30, -300 },
				new[] { m.Date.Year, m.Date.Month, m.Date.Day, m.Date.Hour, m.Date.Minute, m.Date.Second, m.Date.Zone });
			Assert.StartsWith("Voilà the file:\r\nbegin 644", m.MemoText.Value);
			Assert.Equal("iso-8859-1", m.MemoText.Charset);

			// Only the base64 part counts as an attachment; neither the HTML alternative nor the
			// uuencoded lines inside the text part count.
			Assert.Single(m.Attachments);
			Elnovik.Mime.Mail.Attachment a = m.Attachments[0];
			Assert.Equal("application/octet-stream data.bin", a.Type + "/" + a.Subtype + " " + a.FileName);
			Assert.Equal(new byte[] { 0, 1, 2, 255 }, a.Content.ToByteArray());

			// the newsgroup download takes uuencoded blocks out of the memo text this way
			Uuencode u = new Uuencode();
			// Singleline lets the dot match newlines, so the match runs from "begin" through "end"
			// across every line of the block.
			u.AsciiChars = new ByteString(new Regex("begin [0-9]+ .*end", RegexOptions.Singleline).Match(m.MemoText.Value).Value);
			u.Decode();
			Assert.Equal("hello.txt", u.FileName.ToString());
			Assert.Equal("hello", u.Bytes.ToString());
		}

		[Fact]
		public void PlainPostWithoutMimeHeadersKeepsBodyAndHasNoDate()
		{
			MailMessage m = Parse("From: b@example.org\nSubject: hi\n\nplain text\n");
			Assert.True(m.Date.IsNull);
			Assert.Equal("plain text\r\n", m.MemoText.Value);
			// With no Content-Type, the body's charset is reported as US-ASCII; with no Date
			// header, Date is null.
			Assert.Equal("US-ASCII", m.MemoText.Charset);
			Assert.Empty(m.Attachments);
		}
	}
}
