using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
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

		/// <summary>Update All Feeds, waiting (up to a minute) until the retrieval ends.</summary>
		static void UpdateAll(Connect connect)
		{
			connect.UpdateAllFeeds();
			WaitForRetrieval();
		}

		static void WaitForRetrieval()
		{
			DateTime end = DateTime.Now.AddSeconds(60);
			while (NewsProcessor.IsRetrieving() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		/// <summary>The host's start, Update All Feeds and the host's close, as the stand-in host's Main runs them.</summary>
		[Fact]
		public void StartMakesTheStore_UpdateFilesPosts_CloseSaves()
		{
			ConfigInfo.ShowWelcomeWizard = false;
			Outlook.Application app = new Outlook.Application();
			Connect connect = new Connect();
			Array custom = new object[0];
			connect.OnConnection(app, Extensibility.ext_ConnectMode.ext_cm_Startup, new Microsoft.Office.Core.COMAddIn(), ref custom);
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
				UpdateAll(connect);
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

		/// <summary>
		/// A host's close marks the process's retrieval as shut down for good; each test's host starts
		/// and closes as a process of its own.
		/// </summary>
		static void NewHostProcess()
		{
			typeof(NewsProcessor).GetField("shutdown", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}

		/// <summary>The host's start, a feed of three posts filed in its own folder (name), and the host's close after act.</summary>
		internal static void WithThreePosts(string name, Action<Connect, Outlook.MAPIFolder> act)
		{
			NewHostProcess();
			ConfigInfo.ShowWelcomeWizard = false;
			Outlook.Application app = new Outlook.Application();
			Connect connect = new Connect();
			Array custom = new object[0];
			connect.OnConnection(app, Extensibility.ext_ConnectMode.ext_cm_Startup, new Microsoft.Office.Core.COMAddIn(), ref custom);
			connect.OnStartupComplete(ref custom);
			using (FeedHost host = new FeedHost { Items = 3 })
			{
				// A feed address of its own (a port may come round again): its posts are known by it.
				Subscription sub = Subscription.CreateSubscription(host.Base + "feed.xml?" + name.Replace(' ', '-').Replace('\n', '-'), Subscription.CredentialMode.None, "", "", "");
				sub.AutoFolderName = false;
				sub.FolderName = name;
				connect.InboxSubs.ClearSubscriptionList();
				connect.InboxSubs.Add(sub);
				UpdateAll(connect);
				act(connect, app.GetNamespace("MAPI").GetFolderFromID(sub.LocalFolderEID, null));
			}
			connect.OnBeginShutdown(ref custom);
			connect.OnDisconnection(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			NewHostProcess();
		}

		/// <summary>A folder typed as a nested path (Lynx\Cubs): the feed's posts are filed in Cubs inside Lynx.</summary>
		[Fact]
		public void GetFolderEID_MakesTheSecondFolderOfAPathInsideTheFirst()
		{
			WithThreePosts("Lynx\nCubs", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				Outlook.MAPIFolder lynx = Child(connect.postManager.NewsFolder, "Lynx");
				Assert.Equal(folder.EntryID, Child(lynx, "Cubs").EntryID);
				Assert.Equal(3, folder.Items.Count);
				// Lynx is a plain news folder, which Manage Subscriptions' tree would show in a later test.
				lynx.Delete();
			});
		}

		[Fact]
		public void RenderSummaryForFolder_ShowsTheOptionsCountOfPostsThroughTheStylesheet()
		{
			WithThreePosts("News page", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				ConfigInfo.NewsPagePosts = 2;
				string page = connect.RenderSummaryForFolder(folder.EntryID, folder.StoreID, "");
				Assert.Equal(2, Regex.Matches(page, "<div class=\"ngpost\"").Count);
				Assert.Equal(2, Regex.Matches(page, "<div class=\"title\">").Count);
				// Dateless items take their times as filed, from the feed's end: Item 1 is the newest.
				Assert.Contains(">Item 1</a>", page);
				Assert.DoesNotContain(">Item 3</a>", page);
			});
		}

		/// <summary>The visits of a feed's folder, and the attention data the sync sends up.</summary>
		[Fact]
		public void FolderSwitch_CountsEachVisitOfTheFeedsFolder()
		{
			WithThreePosts("Visited", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				Subscription sub = connect.InboxSubs.GetCompleteSubscriptionList()[0];
				// Each update lists the feed's folder again: a visit still counts once.
				UpdateAll(connect);
				UpdateAll(connect);
				Outlook.Explorer explorer = Outlook.Application.AllExplorers.Open(connect.postManager.NewsFolder);
				explorer.CurrentFolder = folder;
				explorer.CurrentFolder = connect.postManager.NewsFolder;
				explorer.CurrentFolder = folder;
				explorer.OnClose();
				Assert.Equal(2, sub.NumVisits);
				Assert.Equal("V2", sub.UserActions);
			});
		}

		/// <summary>A news page's script adds a feed with no credentials: it goes to the account; an address that is none is a failed fetch.</summary>
		[Fact]
		public void AddSubscription_WithoutCredentialsIsSynchronized_NoAddressFails()
		{
			WithThreePosts("Adding", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				Services.OnlineServiceTests.WithService(url =>
				{
					// No items: the feed files nothing into the folder its title names, which other tests' feeds share.
					using (FeedHost host = new FeedHost { Items = 0 })
					{
						Assert.Equal("F", connect.AddSubscription(host.Base + "feed.xml?added"));
						Assert.True(UtilOpml.OpmlHelper.GetGarbeBexFeedId(WebServiceManager.GetGlobalSubscriptionList(), host.Base + "feed.xml?added") > 0);
						WaitForRetrieval();
					}
					int status = 0;
					Assert.Equal("", connect.AddSubscription2("not a url", false, false, "", "", "", ref status));
					Assert.Equal((int)Subscription.State.Failed, status);
				});
			});
		}

		/// <summary>The news page's SyncReadStates: a post read on the account (another profile) is shown read.</summary>
		[Fact]
		public void SyncReadStates_MarksReadAPostTheAccountRead()
		{
			WithThreePosts("Read states", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				Services.OnlineServiceTests.WithService(url =>
				{
					// Each service stand-in numbers its feeds and posts from 1: earlier tests' records of them go.
					connect.postManager.SyncData.postSyncData.ClearPostData();
					connect.postManager.SyncData.folderSyncData.ClearFolderData();
					using (FeedHost host = new FeedHost { Items = 1, Title = "Read on the account" })
					{
						connect.AddSubscription(host.Base + "feed.xml?read-states");
						WaitForRetrieval();
					}
					Outlook.MAPIFolder synced = Child(connect.postManager.NewsFolder, "Read on the account");
					Outlook.PostItem post = (Outlook.PostItem)synced.Items.Find("[Subject] = 'Item 1'");
					WebServiceManager.SetItemsState(new string[] { (string)post.UserProperties["Post ID"].Value }, new string[0], new string[0]);

					connect.SyncReadStates();
					Assert.False(((Outlook.PostItem)synced.Items.Find("[Subject] = 'Item 1'")).UnRead);
				});
			});
		}

		/// <summary>Folder Properties' OK on the clippings root in a fresh profile, before any sync: nothing changes and it closes.</summary>
		[Fact]
		public void FolderProperties_OkOnTheClippingsRootBeforeAnySyncCloses()
		{
			File.Delete(FolderSyncData.FOLDER_SYNC_STORE);
			WithThreePosts("Clippings root", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				System.Collections.ArrayList nodes = new System.Collections.ArrayList { new TreeNode { Tag = connect.postManager.ClipFolder } };
				using (SelreLix.Dialogs.DialogFolderProperties dlg = new SelreLix.Dialogs.DialogFolderProperties(SelreLix.Dialogs.DialogFolderProperties.FOLDER_TYPE.CLIP_FOLDER, nodes, connect))
				{
					dlg.Show();
					((Button)dlg.Controls.Find("btnOk", true)[0]).PerformClick();
					Assert.Equal(DialogResult.OK, dlg.DialogResult);
				}
			});
		}

		/// <summary>
		/// Folder Properties on a clippings folder the folder table lost: no feed links and OK closes. Unsharing the
		/// clippings root, confirmed: the account stops sharing it and the dialog answers OK.
		/// </summary>
		[Fact]
		public void FolderProperties_FolderWithoutSyncInfoHasNoLinks_UnsharingClosesWithOk()
		{
			WithThreePosts("Sharing", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				Services.OnlineServiceTests.WithService(url =>
				{
					FolderSyncData folders = connect.postManager.SyncData.folderSyncData;
					Outlook.MAPIFolder lost = connect.postManager.ClipFolder.Folders.Add("Lost", Outlook.OlItemType.olPostItem);
					folders.RemoveFolderByEid(lost.EntryID, 5);
					using (SelreLix.Dialogs.DialogFolderProperties dlg = new SelreLix.Dialogs.DialogFolderProperties(SelreLix.Dialogs.DialogFolderProperties.FOLDER_TYPE.CLIP_FOLDER, new System.Collections.ArrayList { new TreeNode { Tag = lost } }, connect))
					{
						dlg.Show();
						Assert.False(((LinkLabel)dlg.Controls.Find("lnkView", true)[0]).Enabled);
						((CheckBox)dlg.Controls.Find("chkPublic", true)[0]).Checked = true;
						((Button)dlg.Controls.Find("btnOk", true)[0]).PerformClick();
						Assert.Equal(DialogResult.OK, dlg.DialogResult);
					}
					lost.Delete();

					folders.UpdateClipFolderById("0", "", "0", WebServiceManager.SetClippingFolderPublic(true, "0"), true);
					using (SelreLix.Dialogs.DialogFolderProperties dlg = new SelreLix.Dialogs.DialogFolderProperties(SelreLix.Dialogs.DialogFolderProperties.FOLDER_TYPE.CLIP_FOLDER, new System.Collections.ArrayList { new TreeNode { Tag = connect.postManager.ClipFolder } }, connect))
					using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
					{
						// Public is unchecked and OK pressed as the dialog opens; the confirmation is answered Yes.
						timer.Tick += delegate
						{
							foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
								if (f.GetType().Name == "MessageBoxForm")
									f.Controls.OfType<Button>().Single(b => b.Text == "Yes").PerformClick();
								else if (f == dlg && ((CheckBox)dlg.Controls.Find("chkPublic", true)[0]).Checked)
								{
									((CheckBox)dlg.Controls.Find("chkPublic", true)[0]).Checked = false;
									// Clicked after this tick, so the timer ticks on while the confirmation is shown.
									dlg.BeginInvoke(new MethodInvoker(((Button)dlg.Controls.Find("btnOk", true)[0]).PerformClick));
								}
						};
						timer.Start();
						Assert.Equal(DialogResult.OK, dlg.ShowDialog());
					}
					Assert.False(folders.GetClipFolderById("0").ClippingsPublic);
				});
			});
		}

		/// <summary>The Select Folder dialog of the base folder's Browse is cancelled: folders made later in the news folder are still recorded.</summary>
		[Fact]
		public void ChangeFolder_CancelledPickerKeepsWatchingTheNewsFolder()
		{
			WithThreePosts("Watched", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
				{
					timer.Tick += delegate
					{
						foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
							if (f.Text == "Select Folder")
								f.DialogResult = DialogResult.Cancel;
					};
					timer.Start();
					connect.postManager.UserChangeFolder(FolderInfo.FolderType.NewsFolder);
				}
				Outlook.MAPIFolder made = connect.postManager.NewsFolder.Folders.Add("Made after", Outlook.OlItemType.olPostItem);
				Assert.Equal(0, connect.postManager.SyncData.folderSyncData.GetFolderTypeFromEid(made.EntryID));
				made.Delete();
			});
		}

		/// <summary>A folder sync that cannot reach the account fails, and leaves the folder table free for the next one.</summary>
		[Fact]
		public void SyncFolders_UnreachableServiceLeavesTheFolderTableUnlocked()
		{
			WithThreePosts("Unreached", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				Services.OnlineServiceTests.WithService(url =>
				{
					ConfigInfo.NGOSBaseURL = "http://127.0.0.1:1/";
					Assert.ThrowsAny<System.Net.WebException>(() => connect.postManager.SyncFolders());
					Assert.False(connect.postManager.SyncData.folderSyncData.Locked);
				});
			});
		}

		[Fact]
		public void ClipPost_CopiesThePostIntoThePickedFolder()
		{
			WithThreePosts("Clip source", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				Outlook.MAPIFolder picked = connect.postManager.ClipFolder.Folders.Add("Picked", Outlook.OlDefaultFolders.olFolderInbox);
				Outlook.PostItem post = (Outlook.PostItem)folder.Items.Find("[Subject] = 'Item 2'");
				// The picker is answered as it opens: the folder "Picked", then OK.
				using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
				{
					timer.Tick += delegate
					{
						foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
							if (f is SelreLix.Dialogs.DialogPickClippingFolder)
							{
								TreeView tree = (TreeView)f.Controls.Find("tvClipFolders", true)[0];
								tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Picked");
								f.DialogResult = DialogResult.OK;
							}
					};
					timer.Start();
					connect.ClipPost(post.EntryID, folder.StoreID);
				}
				Outlook.PostItem clip = (Outlook.PostItem)picked.Items.Find("[Subject] = 'Item 2'");
				Assert.NotNull(clip);
				Assert.Equal(post.HTMLBody, clip.HTMLBody);
				Assert.Equal(3, folder.Items.Count);
			});
		}
	}
}
