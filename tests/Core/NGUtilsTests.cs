using System;
using System.IO;
using System.Xml;
using SelreLix;
using SelreLix.Aggregator;
using Xunit;

namespace Tests.Core
{
    public class NGUtilsTests
    {
        [Fact]
        public void StoredPasswordReadsBack()
        {
            string enc = NGUtils.EncryptString("s3cret wörd");
            Assert.DoesNotContain("s3cret", enc);
            Assert.Equal("s3cret wörd", NGUtils.DecryptString(enc));
        }

        [Fact]
        public void ValueNotMadeByEncryptIsRefused()
        {
            // A plain password in the passwordenc field must not come back as if it were decrypted.
            Assert.ThrowsAny<Exception>(() => NGUtils.DecryptString(Convert.ToBase64String(new byte[40])));
        }

        [Fact]
        public void PasswordInTheSubscriptionsOpmlReadsBack()
        {
            string url = "http://127.0.0.1:1/private.xml", file = NGUtils.GetUserAppDataPath() + "credentials.opml";
            SubscriptionManager written = SubscriptionManager.CreateFromInitFile();
            written.AddSubLocal(Subscription.CreateSubscription(url, Subscription.CredentialMode.Custom, "ann", "s3cret", "dom"));
            written.DoWriteToOPML(file, true);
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
