using SelreLix.Aggregator;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix.Tests.Core
{
	public class FolderMonitorTests
	{
		/// <summary>The host's copy of a post, or the user's own post, lands in a news folder without a post record.</summary>
		[Fact]
		public void ItemWithNoPostRecordAddedToNewsFolderRaisesNothing()
		{
			SubscriptionManager subs = SubscriptionManager.CreateFromInitFile();
			SyncData syncData = new SyncData(subs);
			subs.SetSyncData(syncData);
			FolderMonitor monitor = new FolderMonitor(subs, syncData);
			Outlook.Application app = new Outlook.Application();
			Outlook.MAPIFolder folder = app.GetNamespace("MAPI").Folders[1];
			Outlook.PostItem post = (Outlook.PostItem)folder.Items.Add(Outlook.OlItemType.olPostItem);
			post.Save();
			monitor.OnItemAdded(post, FolderInfo.FolderType.NewsFolder, folder.EntryID);
		}
	}
}
