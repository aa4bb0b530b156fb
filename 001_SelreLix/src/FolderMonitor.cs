using System;
using System.Collections;
using System.Windows.Forms;

using Microsoft.Office.Interop.Outlook;

using SelreLix.Aggregator;
using SelreLix.Util;

namespace SelreLix
{
	/// <summary>
	/// Keeps a FolderInfo tree over the news folder and one over the clippings folder, each node
	/// hooked to its Outlook folder and item events, and raises the folder events the
	/// SubscriptionManager handlers take (FolderCreated, FolderDeleted, FolderMoved,
	/// FolderRenamed, FolderInfoChanged).
	/// </summary>
	public class FolderMonitor : GlobalizedObject
	{
		public event FolderAddEventHandler FolderCreated;
		public event FolderEventHandler FolderDeleted;
		public event FolderEventHandler FolderMoved;
		public event FolderEventHandler FolderRenamed;
		public event FolderInfoChangedEventHandler FolderInfoChanged;

		public MAPIFolder newsFolder;
		public MAPIFolder clipFolder;
		public MAPIFolder delItemsFolder;
		public FolderSyncData _folderSyncData;
		public ClipSyncData _clipSyncData;
		public PostSyncData _postSyncData;
		public SubscriptionManager news;
		public bool skipFolderEvents;
		public string BaseNewsParentEID = "";
		public string BaseClipParentEID = "";

		private string currentSyncFolderEID = "";
		private Items delItems;
		private FolderInfo newsRoot;
		private FolderInfo clipRoot;

		public FolderMonitor(SubscriptionManager news, SyncData syncData)
		{
			this.news = news;
			_folderSyncData = syncData.folderSyncData;
			_clipSyncData = syncData.clipSyncData;
			_postSyncData = syncData.postSyncData;
		}

		/// <summary>
		/// The folder the add-in itself is filling; its events are not reported.
		/// </summary>
		public string CurrentSyncFolderEID
		{
			get { return currentSyncFolderEID; }
			set { currentSyncFolderEID = value == null ? "" : value; }
		}

		#region tree
		public void InitNewsFolder(MAPIFolder folder)
		{
			if (newsRoot != null)
				newsRoot.RemoveMonitorsRecursive();
			newsRoot = null;
			if (delItems != null)
				delItems.ItemAdd -= new ItemsEvents_ItemAddEventHandler(OnItemDeleted);
			delItems = null;
			newsFolder = folder;
			BaseNewsParentEID = "";
			if (folder == null)
				return;
			BaseNewsParentEID = folder.EntryID;
			try
			{
				// The Deleted Items of the news folder's own store, where its posts go when deleted (as in
				// PostManager.WalkCurrentOutlookFolders).
				string bin = new MapiHelp.Class1().GetWasteBasketID(folder.StoreID);
				delItemsFolder = String.IsNullOrEmpty(bin) ? folder.Session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems) : folder.Session.GetFolderFromID(bin, folder.StoreID);
				delItems = delItemsFolder.Items;
				delItems.ItemAdd += new ItemsEvents_ItemAddEventHandler(OnItemDeleted);
			}
			catch (System.Exception e)
			{
				Logger.Warn("FolderMonitor: no deleted items folder: {0}", e.Message);
			}
			newsRoot = SetupFolderInfo(folder, null, FolderInfo.FolderType.NewsFolder);
		}

		public void InitClipFolder(MAPIFolder folder)
		{
			if (clipRoot != null)
				clipRoot.RemoveMonitorsRecursive();
			clipRoot = null;
			clipFolder = folder;
			BaseClipParentEID = "";
			if (folder == null)
				return;
			BaseClipParentEID = folder.EntryID;
			clipRoot = SetupFolderInfo(folder, null, FolderInfo.FolderType.ClipFolder);
		}

		/// <summary>
		/// Unhooks both trees; called at shut-down.
		/// </summary>
		public void Release()
		{
			InitNewsFolder(null);
			InitClipFolder(null);
			delItemsFolder = null;
		}

		/// <summary>
		/// Makes the FolderInfo for an Outlook folder under parent (null for a root), hooks its
		/// events and does the same for its sub-folders, leaving out the other tree's root.
		/// </summary>
		public FolderInfo SetupFolderInfo(MAPIFolder folder, FolderInfo parent, FolderInfo.FolderType ftype)
		{
			FolderInfo fi = (ftype == FolderInfo.FolderType.NewsFolder) ? (FolderInfo)new NewsFolderInfo(this, parent) : new ClipFolderInfo(this, parent);
			fi.StoreId = folder.StoreID;
			fi.EntryId = folder.EntryID;
			fi.Name = folder.Name;
			if (parent != null)
				parent.AddChildFolderInfo(fi);

			Folders children = folder.Folders;
			fi.AddMonitors(children, folder.Items, folder);

			string otherRoot = (ftype == FolderInfo.FolderType.NewsFolder) ? BaseClipParentEID : BaseNewsParentEID;
			for (MAPIFolder child = children.GetFirst(); child != null; child = children.GetNext())
			{
				if (!child.EntryID.Equals(otherRoot))
					SetupFolderInfo(child, fi, ftype);
			}
			return fi;
		}

		public FolderInfo FindFolderInfo(string storeId, string entryId)
		{
			foreach (FolderInfo root in new FolderInfo[] { newsRoot, clipRoot })
			{
				if (root == null)
					continue;
				foreach (FolderInfo fi in root.GetAllChildrenFlattened())
				{
					if (fi.EntryId == entryId && (storeId == null || fi.StoreId == storeId))
						return fi;
				}
			}
			return null;
		}

		public void CleanUpFolder(FolderInfo fi)
		{
			if (fi.ParentFolderInfo != null)
				fi.ParentFolderInfo.RemoveChildFolderInfo(fi);
			fi.RemoveMonitorsRecursive();
		}

		/// <summary>
		/// Releases a folder unless it is one of the roots this monitor keeps.
		/// </summary>
		public void ReleaseComFolder(MAPIFolder folder)
		{
			if (folder != null && folder != newsFolder && folder != clipFolder && folder != delItemsFolder)
				NGUtils.ReleaseComObject(folder);
		}
		#endregion

		#region folder events
		private void Raise(FolderEventHandler handler, FolderEventArgs args)
		{
			if (handler == null)
				return;
			try
			{
				handler(this, args);
			}
			catch (System.Exception e)
			{
				Logger.Error("FolderMonitor: folder event handler failed: {0}", e);
			}
		}

		public void OnCreateFolder(MAPIFolder folder, string parentEid, FolderInfo.FolderType ftype)
		{
			FolderEventArgs args = new FolderEventArgs();
			args.FolderEID = folder.EntryID;
			args.FolderName = folder.Name;
			args.ParentEID = parentEid;
			if (FolderCreated != null)
			{
				try
				{
					FolderCreated(this, args, ftype);
				}
				catch (System.Exception e)
				{
					Logger.Error("FolderMonitor.OnCreateFolder: {0}", e);
				}
			}
		}

		public void OnRenameFolder(FolderInfo fi, string oldName, string newName)
		{
			FolderEventArgs args = new FolderEventArgs();
			args.FolderEID = fi.EntryId;
			args.FolderName = newName;
			args.OldFolderName = oldName;
			args.ParentEID = fi.ParentFolderInfo == null ? "" : fi.ParentFolderInfo.EntryId;
			Raise(FolderRenamed, args);
		}

		public void OnMoveFolder(FolderInfo fi, string oldParentEid, string newParentEid)
		{
			FolderEventArgs args = new FolderEventArgs();
			args.FolderEID = fi.EntryId;
			args.FolderName = fi.Name;
			args.OldParentEID = oldParentEid;
			args.ParentEID = newParentEid;
			Raise(FolderMoved, args);
		}

		/// <summary>
		/// A folder gone from its parent: its subtree is unhooked and the deletion reported.
		/// </summary>
		public void OnRemoveFolder(FolderInfo child, FolderInfo parent)
		{
			parent.RemoveChildFolderInfo(child);
			child.RemoveMonitorsRecursive();
			if (child.EntryId.Equals(CurrentSyncFolderEID))
				return;
			FolderEventArgs args = new FolderEventArgs();
			args.FolderEID = child.EntryId;
			args.FolderName = child.Name;
			args.ParentEID = parent.EntryId;
			Raise(FolderDeleted, args);
			OnFolderInfoChanged();
		}

		public void OnFolderInfoChanged()
		{
			if (FolderInfoChanged != null)
			{
				try
				{
					FolderInfoChanged(this, null);
				}
				catch (System.Exception e)
				{
					Logger.Error("FolderMonitor.OnFolderInfoChanged: {0}", e);
				}
			}
		}

		/// <summary>
		/// Sends the current local name of a folder online again.
		/// </summary>
		public void ForceOnlineRename(string eid)
		{
			FolderInfo fi = FindFolderInfo(null, eid);
			if (fi != null)
				OnRenameFolder(fi, fi.Name, fi.Name);
		}

		/// <summary>
		/// Records news folders made while the add-in was not watching: each folder of the news
		/// tree missing from the folder table is added, as FolderInfo.OnFolderAdd does.
		/// </summary>
		public void FindLostFolders()
		{
			if (newsRoot == null || _folderSyncData.Locked)
				return;
			bool changed = false;
			foreach (FolderInfo fi in newsRoot.GetAllChildrenFlattened())
			{
				if (fi == newsRoot || _folderSyncData.GetFolderTypeFromEid(fi.EntryId) != -1)
					continue;
				string parentId = fi.ParentFolderInfo == newsRoot ? "0" : fi.ParentFolderInfo.EntryId;
				if (!_folderSyncData.FolderNameExistsForParent(fi.Name, parentId, EFolderType.NewsFolderType))
				{
					_folderSyncData.AddNewFolder(fi.EntryId, fi.Name, fi.EntryId, news.IsSubscriptionFolder(fi.EntryId) ? EFolderType.SubscriptionFolderType : EFolderType.NewsFolderType, parentId, "", false);
					changed = true;
				}
			}
			if (changed)
				OnFolderInfoChanged();
		}
		#endregion

		#region item events
		public void MarkAllItemsReadForFolder(string eid)
		{
			news.MarkAllItemsReadInFolder(eid);
		}

		public void MarkAllItemsDeleteForFolder(string eid)
		{
			news.MarkAllItemsDeletedInFolder(eid);
		}

		public void OnItemChanged(PostItem item)
		{
			news.MarkEntryIDRead(item.EntryID, !item.UnRead);
		}

		/// <summary>
		/// A post moved into a news folder is recorded there; one dropped into a clip folder
		/// becomes a clipping. Posts the add-in is filing itself are skipped.
		/// </summary>
		public void OnItemAdded(object item, FolderInfo.FolderType ftype, string folderEid)
		{
			if (skipFolderEvents || folderEid.Equals(CurrentSyncFolderEID))
				return;
			PostItem post = item as PostItem;
			if (post == null)
				return;
			if (ftype == FolderInfo.FolderType.NewsFolder)
			{
				// An item with no post record (the user's own post, the host's copy while moved) is not a feed post.
				if (_postSyncData.HasEntryId(post.EntryID))
					news.SetParentFolderForItem(post.EntryID, folderEid);
				return;
			}
			ClipFolderInfo cfi = FindFolderInfo(ConfigInfo.ClippingsFolderStoreID, folderEid) as ClipFolderInfo;
			MAPIFolder folder = post.Parent as MAPIFolder;
			if (cfi != null && folder != null)
			{
				cfi.LookForNewPosts(folder, new ArrayList());
				ReleaseComFolder(folder);
			}
		}

		/// <summary>
		/// A post of the news folders the user deleted (moved to Deleted Items) goes up as deleted.
		/// </summary>
		public void OnItemDeleted(object item)
		{
			PostItem post = item as PostItem;
			if (post != null && !skipFolderEvents && _postSyncData.HasEntryId(post.EntryID))
				news.MarkEntryIDDeleted(post.EntryID, true, FolderInfo.FolderType.NewsFolder);
		}

		/// <summary>
		/// Read states of a news folder whose counts changed since they were noted (-1: always).
		/// </summary>
		public void UpdateFolderItems(string eid, int unreadCount, int itemCount)
		{
			if (eid == null || newsFolder == null)
				return;
			FolderInfo fi = FindFolderInfo(null, eid);
			if (fi == null || fi.Foldertype != FolderInfo.FolderType.NewsFolder)
				return;
			MAPIFolder folder = null;
			try
			{
				folder = newsFolder.Session.GetFolderFromID(eid, fi.StoreId);
				if (unreadCount < 0 || folder.UnReadItemCount != unreadCount || folder.Items.Count != itemCount)
					UpdateFolderItems(folder);
			}
			catch (System.Exception e)
			{
				Logger.Warn("FolderMonitor.UpdateFolderItems: {0}", e.Message);
			}
			finally
			{
				ReleaseComFolder(folder);
			}
		}

		/// <summary>
		/// Every post of the folder passes its read state on to the post store.
		/// </summary>
		public void UpdateFolderItems(MAPIFolder folder)
		{
			Items items = folder.Items;
			for (int i = 1; i <= items.Count; i++)
			{
				PostItem post = items[i] as PostItem;
				if (post != null)
					OnItemChanged(post);
			}
		}

		/// <summary>
		/// The clippings root gets no change event of its own, so its posts are compared with
		/// the clip store here.
		/// </summary>
		public void CheckBaseClipFolderForChanges()
		{
			ClipFolderInfo root = clipRoot as ClipFolderInfo;
			if (root == null)
				return;
			if (clipFolder.Items.Count != _clipSyncData.GetItemsInFolder(clipFolder.EntryID).Length)
			{
				ArrayList twice = new ArrayList();
				root.LookForNewPosts(clipFolder, twice);
				root.LookForMissingPosts(clipFolder, twice);
			}
		}

		public void ShowClipPostCopyWarning()
		{
			ShowAgainDialog dlg = new ShowAgainDialog();
			dlg.Message = _S("ClipPostCopyWarning");
			dlg.ShowDialog();
			if (dlg.DoNotShowAgain)
				ConfigInfo.ShowClipCopyWarning = false;
		}
		#endregion
	}
}
