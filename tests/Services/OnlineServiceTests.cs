using System;
using System.Net;
using System.Net.Sockets;
using System.Web.Services.Protocols;
using System.Xml;
using SelreLix;
using SelreLix.Aggregator;
using SelreLix.UtilOpml;
using Xunit;

namespace SelreLix.Tests.Services
{
	// WebServiceManager and ConnectTester against the online service stand-in, started in-process.
	// Both classes set the service settings (ConfigInfo, one registry): not at the same time.
	[Collection("ServiceSettings")]
	public class OnlineServiceTests
	{
		internal static void WithService(Action<string> test)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			OnlineService.Server server = new OnlineService.Server(port, new[] { "ann:s3cret" }, Offered, null);
			server.Start();
			string oldBase = ConfigInfo.NGOSBaseURL, oldMethod = ConfigInfo.AuthenticationMethod, oldUser = ConfigInfo.NGOSUsername, oldPassword = ConfigInfo.NGOSPassword;
			bool oldSync = ConfigInfo.NGOSSyncSubscriptions;
			int oldLocation = ConfigInfo.LocationID;
			try
			{
				ConfigInfo.NGOSBaseURL = server.Url;
				ConfigInfo.AuthenticationMethod = "Digest";
				ConfigInfo.NGOSUsername = "ann";
				ConfigInfo.NGOSPassword = "s3cret";
				ConfigInfo.NGOSSyncSubscriptions = true;
				test(server.Url);
			}
			finally
			{
				ConfigInfo.NGOSBaseURL = oldBase;
				ConfigInfo.AuthenticationMethod = oldMethod;
				ConfigInfo.NGOSUsername = oldUser;
				ConfigInfo.NGOSPassword = oldPassword;
				ConfigInfo.NGOSSyncSubscriptions = oldSync;
				ConfigInfo.LocationID = oldLocation;
				Offered = "1.0";
				server.Stop();
			}
		}

		/// <summary>The version the next WithService's service offers in CheckForUpdates.</summary>
		internal static string Offered = "1.0";

		internal static Subscription Feed(string url, string title)
		{
			Subscription s = new RSSSubscription();
			s.url = url;
			s.title = title;
			return s;
		}

		[Fact]
		public void AddedSubscriptionTakesTheServiceIdAndSyncUrlAndIsInTheAccountList()
		{
			WithService(baseUrl =>
			{
				Subscription s = Feed("http://127.0.0.1:1/a.xml", "A");
				WebServiceManager.SubscriptionAdded(s);

				Assert.True(s.Id > 0);
				Assert.StartsWith(baseUrl + "ngws/svc/Feed.aspx/" + s.Id + "?tok=", s.SyncUrl);
				Assert.Equal(s.Id, OpmlHelper.GetGarbeBexFeedId(WebServiceManager.GetGlobalSubscriptionList(), s.url));
			});
		}

		[Fact]
		public void DuplicateFaultsWithTheCodeThatSendsTheSettingsDialogToTheGlobalList()
		{
			WithService(baseUrl =>
			{
				Subscription first = Feed("http://127.0.0.1:1/a.xml", "A");
				WebServiceManager.SubscriptionAdded(first);

				SoapException se = Assert.Throws<SoapException>(() => WebServiceManager.SubscriptionAdded(Feed(first.url, "again")));
				// GarbeBex.APIErrorCodes.SUBSCRIPTION_ALREADY_EXISTS (internal)
				Assert.Equal("FFFFD7C4", se.Code.Name);

				// DialogSubscriptionSettings then takes the feed's id from the global list for this location.
				WebServiceManager.ConfigureLocation("Home");
				int feedId = OpmlHelper.GetGarbeBexFeedId(WebServiceManager.GetGlobalSubscriptionList(), first.url);
				Assert.Equal(first.Id, feedId);
				WebServiceManager.AddSubscriptionToLocation(feedId);
			});
		}

		[Fact]
		public void WrongPasswordIsTheCredentialsError()
		{
			WithService(baseUrl =>
			{
				ConfigInfo.NGOSPassword = "wrong";
				NGConnectionException e = Assert.Throws<NGConnectionException>(() => ConnectTester.TestGarbeBexCredentials());
				Assert.Equal("NGConExcpt401", e.GlobalizedMessageKey);
			});
		}

		[Fact]
		public void MergeKeepsServerAndLocalFeedsOnceInTheirFolders()
		{
			WithService(baseUrl =>
			{
				WebServiceManager.SubscriptionAdded(Feed("http://127.0.0.1:1/a.xml", "A"));
				XmlDocument local = new XmlDocument();
				local.LoadXml("<opml version='1.0'><head/><body><outline title='News'><outline title='B' xmlUrl='http://127.0.0.1:1/b.xml'/></outline>"
					+ "<outline title='A' xmlUrl='http://127.0.0.1:1/a.xml'/></body></opml>");

				XmlNode merged = WebServiceManager.MergeSubscriptions(local);

				Assert.Equal(2, merged.SelectNodes("//outline[@xmlUrl]").Count);
				Assert.NotNull(merged.SelectSingleNode("/opml/body/outline[@title='News']/outline[@xmlUrl='http://127.0.0.1:1/b.xml']"));
			});
		}
	}
}
