/*
 * Writes a subscription that has its own login to an OPML file through one SubscriptionManager. A
 * second manager then reads the file back. The password must not appear as plain text in the file,
 * yet the read-back subscription must still carry it.
 */
using System.IO;
using System.Xml;
using SelreLix;
using SelreLix.Aggregator;
using Xunit;

namespace SelreLix.Tests.Core
{
	public class NGUtilsTests
	{
		[Fact]
		public void PasswordInTheSubscriptionsOpmlReadsBack()
		{
			string url = "http://127.0.0.1:1/private.xml", file = NGUtils.GetUserAppDataPath() + "credentials.opml";
			SubscriptionManager written = SubscriptionManager.CreateFromInitFile();
			written.AddSubLocal(Subscription.CreateSubscription(url, Subscription.CredentialMode.Custom, "ann", "s3cret", "dom"));
			written.DoWriteToOPML(file, true);
			// This checks only that the plain password text is absent; the read-back below shows
			// it can still be recovered.
			Assert.DoesNotContain("s3cret", File.ReadAllText(file));

			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			SubscriptionManager read = SubscriptionManager.CreateFromInitFile();
			read.ReadFromOPML(doc);
			Subscription sub = read.GetSubscription(url);
			Assert.Equal(Subscription.CredentialMode.Custom, sub.SubscriptionCredentialMode);
			Assert.Equal("ann", sub.UserName);
			Assert.Equal("s3cret", sub.Password);
		}
	}
}
