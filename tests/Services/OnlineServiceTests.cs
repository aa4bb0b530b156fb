/*
 * Runs WebServiceManager and ConnectTester against an online service started in-process on a
 * loopback port. Every test runs inside WithService, which points ConfigInfo at that service with
 * a fixed account and restores the settings afterwards. Tests add feeds, read and merge the
 * account's lists, and drive the settings dialog, then check the account state on the service or
 * the returned OPML.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml;
using SelreLix;
using SelreLix.Aggregator;
using SelreLix.Dialogs;
using SelreLix.Dialogs.Questions;
using SelreLix.UtilOpml;
using Xunit;

namespace SelreLix.Tests.Services
{
	// WebServiceManager and ConnectTester against the online service stand-in, started in-process.
	// Both classes set the service settings (ConfigInfo, one registry): not at the same time.
	[Collection("ServiceSettings")]
	public class OnlineServiceTests
	{
		// The stand-in of the test running, whose account state a test reads back.
		static OnlineService.Server service;

		internal static void WithService(Action<string> test)
		{
			// Binding port 0 lets the OS choose a free port. The listener stops at once, and the
			// port number is passed on to the service, which binds it itself.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			// One account, given as name:password; the service reports Offered as the available
			// version.
			OnlineService.Server server = new OnlineService.Server(port, new[] { "ann:s3cret" }, Offered, null);
			server.Start();
			service = server;
			// The old values are read before any change, so finally can restore them even when the
			// test throws.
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
				// LocationID is saved and restored although WithService never sets it, because a
				// test may change it.
				ConfigInfo.LocationID = oldLocation;
				// Reset so that a test that raised Offered leaves 1.0 for the next WithService.
				Offered = "1.0";
				server.Stop();
			}
		}

		/// <summary>The version the next WithService's service offers in CheckForUpdates.</summary>
		internal static string Offered = "1.0";

		internal static Subscription Feed(string url, string title)
		{
			// Only url and title are set; the assertions below expect SubscriptionAdded to fill in
			// Id and SyncUrl.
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
				// The sync URL is the base URL plus the feed's id and a token query, e.g. base +
				// ngws/svc/Feed.aspx/7?tok=….
				Assert.StartsWith(baseUrl + "ngws/svc/Feed.aspx/" + s.Id + "?tok=", s.SyncUrl);
				Assert.Equal(s.Id, OpmlHelper.GetGarbeBexFeedId(WebServiceManager.GetGlobalSubscriptionList(), s.url));
			});
		}

		/// <summary>
		/// The wizard's "Put all of them in this folder": another computer reads the account's list (as its
		/// merge and read sync do) with the feed in a folder of its own, named as chosen; the account makes
		/// no folder of that name.
		/// </summary>
		[Fact]
		public void FeedAddedIntoAChosenFolderStandsInThatFolder()
		{
			WithService(baseUrl =>
			{
				Subscription s = Feed("http://127.0.0.1:1/a.xml", "A");
				s.AutoFolderName = false;
				s.FolderName = "Lynx";
				WebServiceManager.SubscriptionAdded(s);

				SubscriptionManager merged = SubscriptionManager.CreateFromInitFile();
				// Cleared so that the read sync fills the manager from the account alone.
				merged.ClearSubscriptionList();
				WebServiceManager.DoReadSync(merged, "");
				Subscription back = merged.GetSubscription(s.url);
				Assert.False(back.AutoFolderName);
				Assert.Equal("Lynx", back.FolderName);
				Assert.Null(WebServiceManager.GetOnlineFolders().SelectSingleNode("//outline[@title='Lynx']"));
			});
		}

		/// <summary>A newsgroup with no user name (the NNTP wizard pages' CredentialMode.None) stays out of the account.</summary>
		[Fact]
		public void NewsgroupAddedWhileSignedInIsNotSentToTheAccount()
		{
			WithService(baseUrl =>
			{
				SubscriptionManager manager = SubscriptionManager.CreateFromInitFile();
				manager.ClearSubscriptionList();
				manager.Add(Subscription.CreateSubscription("news://127.0.0.1/local.test", Subscription.CredentialMode.None, "", "", ""));

				// Counts every element with an xmlUrl attribute in the account list; zero means
				// nothing was sent.
				Assert.Equal(0, WebServiceManager.GetGlobalSubscriptionList().SelectNodes("//*[@xmlUrl]").Count);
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
				// The id found in the global list must equal the one assigned on the first add,
				// and that id is what the location receives.
				int feedId = OpmlHelper.GetGarbeBexFeedId(WebServiceManager.GetGlobalSubscriptionList(), first.url);
				Assert.Equal(first.Id, feedId);
				WebServiceManager.AddSubscriptionToLocation(feedId);
				Assert.Equal(new[] { feedId }, service.Users["ann"].Locations.Find(l => l.Id == ConfigInfo.LocationID).Feeds);
			});
		}

		[Fact]
		public void SettingsDialogDeleteFromAccountSendsTheSubscriptionsIds()
		{
			WithService(baseUrl =>
			{
				Subscription a = Feed("http://127.0.0.1:1/a.xml", "A"), b = Feed("http://127.0.0.1:1/b.xml", "B");
				WebServiceManager.SubscriptionAdded(a);
				WebServiceManager.SubscriptionAdded(b);
				using (DialogSubscriptionSettings dlg = new DialogSubscriptionSettings(new ArrayList { a, b }))
				using (Timer answer = new Timer { Interval = 50 })
				{
					// "Delete from my account", for both.
					answer.Tick += delegate
					{
						// OpenForms is copied first, because setting DialogResult can close a form
						// and change the collection during the loop.
						foreach (Form f in new ArrayList(Application.OpenForms))
							if (f is DialogAskDeleteOrRemoveSub)
							{
								((CheckBox)f.Controls.Find("chkApplyToAll", true)[0]).Checked = true;
								f.DialogResult = DialogResult.Yes;
							}
					};
					dlg.Show();
					((CheckBox)dlg.Controls.Find("chkSynchronize", true)[0]).Checked = false;
					answer.Start();
					((Button)dlg.Controls.Find("btnOk", true)[0]).PerformClick();
				}
				XmlElement account = WebServiceManager.GetGlobalSubscriptionList();
				// Both feeds marked private and an empty account list together show that both were
				// deleted from the account.
				Assert.True(a.IsPrivate && b.IsPrivate);
				Assert.Equal(0, account.SelectNodes("//*[@xmlUrl]").Count);
			});
		}

		[Fact]
		public void WrongPasswordIsTheCredentialsError()
		{
			WithService(baseUrl =>
			{
				// Changed after WithService set the correct password, so only the login step
				// fails.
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

				// The account already holds A, while the local OPML has A at top level and B
				// inside News.
				XmlNode merged = WebServiceManager.MergeSubscriptions(local);

				// Two feeds in total means A, present on both sides, appears only once; B must
				// stay inside its News folder.
				Assert.Equal(2, merged.SelectNodes("//outline[@xmlUrl]").Count);
				Assert.NotNull(merged.SelectSingleNode("/opml/body/outline[@title='News']/outline[@xmlUrl='http://127.0.0.1:1/b.xml']"));
			});
		}
	}
}
