using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SelreLix.Aggregator;
using SelreLix.Tests.Aggregator;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix.Tests.Core
{
	public class ConnectTests
	{
		static Outlook.MAPIFolder Child(Outlook.MAPIFolder parent, string name)
		{
			foreach (Outlook.MAPIFolder f in parent.Folders)
				if (f.Name == name) return f;
			return null;
		}

		/// <summary>The host's start, Update All Feeds and the host's close, as the stand-in host's Main runs them.</summary>
		[Fact]
		public void StartMakesTheStore_UpdateFilesPosts_CloseSaves()
		{
			ConfigInfo.ShowWelcomeWizard = false;
			Outlook.Application app = new Outlook.Application();
			Connect connect = new Connect();
			Array custom = new object[0];
			connect.OnConnection(app, Extensibility.ext_ConnectMode.ext_cm_Startup, null, ref custom);
			connect.OnStartupComplete(ref custom);

			Outlook.NameSpace ns = app.GetNamespace("MAPI");
			Outlook.MAPIFolder root = ns.Folders[ns.Folders.Count], news = Child(root, ConfigInfo.DEFAULT_NEWSFOLDERNAME);
			Assert.NotNull(news);
			Assert.NotNull(Child(root, ConfigInfo.DEFAULT_CLIPFOLDERNAME));
			Assert.True(File.Exists(ConfigInfo.DEFAULT_PST_LOCATION.Replace('\\', '/')));

			using (FeedHost host = new FeedHost())
			{
				Subscription sub = Subscription.CreateSubscription(host.Base + "feed.xml", Subscription.CredentialMode.None, "", "", "");
				connect.InboxSubs.ClearSubscriptionList();
				connect.InboxSubs.Add(sub);
				connect.UpdateAllFeeds();
				DateTime end = DateTime.Now.AddSeconds(60);
				while (NewsProcessor.IsRetrieving() && DateTime.Now < end)
				{
					Application.DoEvents();
					Thread.Sleep(20);
				}
				Assert.False(NewsProcessor.IsRetrieving());

				Outlook.MAPIFolder folder = ns.GetFolderFromID(sub.LocalFolderEID, null);
				Assert.Equal(2, folder.Items.Count);
				Outlook.PostItem post = (Outlook.PostItem)folder.Items.Find("[Subject] = 'Item 1'");
				Assert.Contains("x1", post.Body);
				Assert.Equal("Ann", post.UserProperties["Post Author"].Value);
			}

			string opml = connect.InboxSubs.GetSubscriptionFilePath();
			foreach (string f in new string[] { opml, SyncData.POST_SYNC_STORE, Alerts.NGAlerts.NG_ALERTS_FILE })
				File.Delete(f);
			connect.OnBeginShutdown(ref custom);
			connect.OnDisconnection(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			Assert.Contains("feed.xml", File.ReadAllText(opml));
			Assert.True(File.Exists(SyncData.POST_SYNC_STORE));
			Assert.True(File.Exists(Alerts.NGAlerts.NG_ALERTS_FILE));
		}
	}
}
