using System;
using System.Linq;
using System.Windows.Forms;
using SelreLix.Aggregator;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix.Tests.Core
{
	public class FolderMonitorTests
	{
		/// <summary>The folder watch over the program's subscriptions and post store, as Connect joins them.</summary>
		static FolderMonitor Monitor(out SyncData syncData)
		{
			SubscriptionManager subs = SubscriptionManager.CreateFromInitFile();
			syncData = new SyncData(subs);
			subs.SetSyncData(syncData);
			return new FolderMonitor(subs, syncData);
		}

		/// <summary>The host's copy of a post, or the user's own post, lands in a news folder without a post record.</summary>
		[Fact]
		public void ItemWithNoPostRecordAddedToNewsFolderRaisesNothing()
		{
			SyncData syncData;
			FolderMonitor monitor = Monitor(out syncData);
			Outlook.Application app = new Outlook.Application();
			Outlook.MAPIFolder folder = app.GetNamespace("MAPI").Folders[1];
			Outlook.PostItem post = (Outlook.PostItem)folder.Items.Add(Outlook.OlItemType.olPostItem);
			post.Save();
			monitor.OnItemAdded(post, FolderInfo.FolderType.NewsFolder, folder.EntryID);
		}

		/// <summary>
		/// The user makes a folder under the clippings folder: it is recorded as a clippings folder, not a news folder.
		/// Dropped into the news folder (the news folder's FolderAdd, before the clippings folder's FolderRemove), it is
		/// told it cannot stand there and goes back under clippings.
		/// </summary>
		[Fact]
		public void FolderAddedUnderClippingsIsRecordedAsClippingsFolder_DroppedUnderNewsGoesBack()
		{
			SyncData syncData;
			FolderMonitor monitor = Monitor(out syncData);
			Outlook.MAPIFolder inbox = new Outlook.Application().Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
			Outlook.MAPIFolder news = inbox.Folders.Add("News " + DateTime.Now.Ticks, Outlook.OlItemType.olPostItem);
			Outlook.MAPIFolder clippings = inbox.Folders.Add("Clippings " + DateTime.Now.Ticks, Outlook.OlItemType.olPostItem);
			monitor.InitNewsFolder(news);
			monitor.InitClipFolder(clippings);
			Outlook.MAPIFolder keepsakes = clippings.Folders.Add("Keepsakes", Outlook.OlItemType.olPostItem);
			Assert.Equal(5, syncData.folderSyncData.GetFolderTypeFromEid(keepsakes.EntryID));

			using (Timer timer = new Timer { Interval = 50 })
			{
				timer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
						if (f.GetType().Name == "MessageBoxForm")
							f.Close();
				};
				timer.Start();
				monitor.FindFolderInfo(news.StoreID, news.EntryID).OnFolderAdd(keepsakes);
			}
			Assert.Equal(clippings.EntryID, ((Outlook.MAPIFolder)keepsakes.Parent).EntryID);
		}

		/// <summary>The user deletes one of a news folder's posts: it goes to Deleted Items, and up to the account as deleted.</summary>
		[Fact]
		public void PostDeletedFromNewsFolderIsSentAsDeleted()
		{
			SyncData syncData;
			FolderMonitor monitor = Monitor(out syncData);
			Outlook.MAPIFolder inbox = new Outlook.Application().Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
			Outlook.MAPIFolder folder = inbox.Folders.Add("Deleting", Outlook.OlItemType.olPostItem);
			monitor.InitNewsFolder(folder);
			string postId = DateTime.Now.Ticks.ToString();
			Outlook.PostItem[] posts = new Outlook.PostItem[2];
			for (int i = 0; i < 2; i++)
			{
				posts[i] = (Outlook.PostItem)folder.Items.Add(Outlook.OlItemType.olPostItem);
				posts[i].Save();
				syncData.postSyncData.InsertPostData(postId + i, false, false, 0, posts[i].EntryID, DateTime.Now, DateTime.Now, folder.EntryID, "", "", "", "", "", "");
			}

			posts[0].Delete();

			Assert.Equal(new[] { postId + 0 }, syncData.postSyncData.GetDeletedItems(DateTime.MinValue));
		}
	}
}
