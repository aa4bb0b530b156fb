using SelreLix;
using SelreLix.Aggregator;
using Xunit;

namespace SelreLix.Tests.Aggregator
{
	public class SubscriptionManagerTests
	{
		[Fact]
		public void LocallyAddedSubscriptionIsFoundByItsFeedHash()
		{
			// posts' read states and attention data reach their feed through this table
			string url = "http://127.0.0.1:1/smart.xml";
			SubscriptionManager manager = SubscriptionManager.CreateFromInitFile();
			Subscription s = Subscription.CreateSubscription(url, Subscription.CredentialMode.Default, "", "", "");
			manager.AddSubLocal(s);
			Assert.Same(s, manager.GetSubscriptionByXmlUrlHash(PostManager.CreateHash(url)));
		}
	}
}
