using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Windows.Forms;


using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;


using SelreLix.Util;
using SelreLix.Aggregator;

namespace SelreLix 
{
	/// <summary>
	/// This is an abstract base class and can not be instantiated.There are
	/// 2 concrete types of folders, SF and CF, that inherit from this class.
	/// </summary>
	public abstract partial class FolderInfo: GlobalizedObject
	{
		public enum FolderType
		{
			NewsFolder,
			ClipFolder,
			PodcastsFolder
		};

		/// <summary>
		/// Only NewsFolder maps to its own name; every other value, PodcastsFolder included, is
		/// reported as "ClipFolder".
		/// </summary>
		public static string FolderTypeString(FolderType ft) 
		{
			if (ft == FolderType.NewsFolder) return "NewsFolder";
			else return "ClipFolder";
		}

		/// <summary>
		/// The ID for the EntryStore in Outlook where this folder is contained.
		/// This value is used when refering to the folder internally because all
		/// folders have unique ids within an EntryStore.
		/// </summary> 
		protected string storeId_;
		protected string entryId_;

		protected string name_;

		// The list of folders that are contained within this folder
		protected Folders childFolders_;

		// The list of items that are contained within this folder
		protected Outlook.Items items_;
		/// <summary>
		/// Guards CleanUp so the monitor's CleanUpFolder runs at most once per instance.
		/// </summary>
		protected bool doCleanup;
		protected MAPIFolder mapiFolder_;
		protected FolderInfo parentFolderInfo_;

		protected FolderType folderType;
		public FolderType Foldertype
		{
			get {return folderType;}
			set {folderType = value;}
		}

		public string StoreId
		{
			get { return storeId_; }
			set { storeId_ = value; }
		}

		public string EntryId
		{
			get { return entryId_; }
			set { entryId_ = value; }
		}

		public string Name
		{
			get { return name_; }
			set { name_ = value; }
		}

		public Folders ChildFolders
		{
			get { return childFolders_; }
			set { childFolders_ = value; }
		}

		public Outlook.Items FolderItems
		{
			get { return items_; }
			set { items_ = value; }
		}


		protected ArrayList childFolderInfos_ = new ArrayList();
		public ArrayList ChildFolderInfos
		{
			get { return childFolderInfos_; }
			set { childFolderInfos_ = value; }
		}




		public FolderInfo ParentFolderInfo
		{
			get { return parentFolderInfo_; }
			set { parentFolderInfo_ = value; }
		}

		// To allow this class to have references to its monitoring class
		public FolderMonitor folderMonitor;


		public FolderInfo(FolderMonitor fm, FolderInfo parent, FolderType fType)
		{
			folderMonitor = fm;
			parentFolderInfo_ = parent;
			doCleanup = true;
			folderType = fType;
		}

		protected abstract void OnFolderChange(MAPIFolder folder);

		protected abstract void OnItemAdded(object item);

		/// <summary>
		/// Clears the flag before calling the monitor, so a second call, even one made while the
		/// first is still running, does nothing.
		/// </summary>
		public void CleanUp()
		{
			if (doCleanup)
			{
				doCleanup = false;
				folderMonitor.CleanUpFolder(this);
			}
		}

		/// <summary>
		/// Add the specified Folder to this Folder data structure
		/// </summary>
		/// <param name="child">folder to add as a child of this Folder</param>
		public void AddChildFolderInfo(FolderInfo child)
		{
			ChildFolderInfos.Add(child);
		}

		public void RemoveChildFolderInfo(FolderInfo child)
		{
			ChildFolderInfos.Remove(child);
		}


		/// <summary>
		/// This method is meant to be
		/// called after an Outlook NewsFolder is being setup for monitoring.
		/// The child folders and items are passed in so that they don't
		/// have to be regotten from the parent folder since the calling function
		/// has already gone out and gotten them.
		/// </summary>
		public void AddMonitors(Folders childFolders, Outlook.Items items,
		                        MAPIFolder mapiFolder)
		{
			// Takes over the COM objects the caller already fetched; RemoveMonitors releases them,
			// so the caller must not release them too.
			mapiFolder_ = mapiFolder;
			items_ = items;
			ChildFolders = childFolders;

			AddFolderEvents();
		}

		/// <summary>
		/// Unhooks events before releasing the COM objects they were bound to, then nulls the
		/// fields so a repeated call skips the Items and Folders releases.
		/// </summary>
		public void RemoveMonitors()
		{
			Logger.Debug("RemoveMonitors for '{0}'", Name);

			RemoveFolderEvents();

			if (ChildFolders != null)
			{
				NGUtils.ReleaseComObject(ChildFolders);
			}
			if (items_ != null)
			{
				NGUtils.ReleaseComObject(items_);
			}
			folderMonitor.ReleaseComFolder(mapiFolder_);
			ChildFolders = null;
			items_ = null;
			mapiFolder_ = null;
		}

		/// <summary>
		/// Parent first, then children depth-first; the child list itself is left intact.
		/// </summary>
		public void RemoveMonitorsRecursive()
		{
			RemoveMonitors();
			foreach (FolderInfo child in ChildFolderInfos)
			{
				child.RemoveMonitorsRecursive();
			}
		}

		public ArrayList GetAllChildrenFlattened()
		{
			ArrayList al = new ArrayList();
			AddChildrenToList(al);
			return al;
		}

		/// <summary>
		/// Walks up the Outlook hierarchy and joins names with "\n", root side first. The top
		/// folder and the one whose parent is the news folder are left out, so for News &gt; A &gt;
		/// B starting at B the result is "A\nB". Any COM failure ends the walk with whatever path
		/// is built so far.
		/// </summary>
		protected string BuildFolderPath(MAPIFolder folder)
		{
			string folderPath = "";
			while (folder != null)
			{
				MAPIFolder currentFolder = null;
				try
				{
					string currentName = folder.Name;
					string entryID = folder.EntryID;
					// The current folder is released in finally, after its Parent is read.
					currentFolder = folder;
					folder = (MAPIFolder)currentFolder.Parent;
					if ((folder != null) && (!(folderMonitor.newsFolder.EntryID.Equals(entryID))))
					{
						if (folderPath != "")
						{
							folderPath = currentName + "\n" + folderPath;
						}
						else
						{
							folderPath = currentName;
						}
					}
				}
				catch
				{
					break;
				}
				finally
				{
					folderMonitor.ReleaseComFolder(currentFolder);
				}
			}
			return folderPath;
		}


		/// <summary>
		/// Pre-order: this folder comes before its descendants.
		/// </summary>
		protected void AddChildrenToList(ArrayList al)
		{
			al.Add(this);

			foreach (FolderInfo childFolderInfo in ChildFolderInfos)
			{
				childFolderInfo.AddChildrenToList(al);
			}
		}

		public void ProcessFolderChanged(MAPIFolder changedFolder)
		{
			// Trims surrounding whitespace in Outlook itself, so the stored name and the Outlook
			// name match.
			if (!changedFolder.Name.Equals(changedFolder.Name.Trim()))
			{
				changedFolder.Name = changedFolder.Name.Trim();
			}

			string newName = changedFolder.Name.Trim();
			string newParentEID = ((MAPIFolder)changedFolder.Parent).EntryID;

			// If the name has changed, the folder has been renamed
			if (!Name.Equals(newName))
			{
				// If it is the ClipPodcasts folder don't allow it to be changed.
				if (folderType == FolderType.ClipFolder
				    && EntryId.Equals(ConfigInfo.MyPodcastFolderEntryID))
				{
					MsgBox(MessageBoxIcon.Stop, "CannotChangeMyPodcasts" );
					changedFolder.Name = Name;
					return;
				}

				// don't send events for folders being changed from the current folder
				if (!changedFolder.EntryID.Equals(folderMonitor.CurrentSyncFolderEID))
				{
					folderMonitor.OnRenameFolder(this, Name, newName);
				}

				// update the local database
				int type = folderMonitor._folderSyncData.GetFolderTypeFromEid(changedFolder.EntryID);
				folderMonitor._folderSyncData.SetFolderName(changedFolder.EntryID, type, newName);

				Name = newName;
			}

			// Assume no parent change and let the folder remove find me if I'm wrong.
		}

		public void OnFolderRemove()
		{
			try
			{
				Logger.Debug("OnFolderRemove - ParentFolder: '{0}'", name_);

				ArrayList allChildren = new ArrayList();
				MAPIFolder tmpChildFolder = null;

				// Collects the entry IDs Outlook still lists as children, then finds the first
				// known child that is missing from that list.
				tmpChildFolder = ChildFolders.GetFirst();
				while (tmpChildFolder != null)
				{
					allChildren.Add(tmpChildFolder.EntryID);
					folderMonitor.ReleaseComFolder(tmpChildFolder);
					tmpChildFolder = ChildFolders.GetNext();
				}
				foreach (FolderInfo childFolderInfo in ChildFolderInfos)
				{
					if (!allChildren.Contains(childFolderInfo.EntryId) )
					{
						// OnRemoveFolder can change ChildFolderInfos, so the loop stops before the
						// enumerator is used again; only one removal is handled per event.
						folderMonitor.OnRemoveFolder(childFolderInfo, this);
						// I removed the folder, so I have to stop processing the infos
						break;
					}
				}
				folderMonitor.ReleaseComFolder(tmpChildFolder);
				tmpChildFolder = null;
			}
			catch (System.Exception ex)
			{
				Logger.Log(Logger.Level.WARN, "Exception in on folder remove", ex);
			}
		}


		/// <summary>
		/// This function is called when a folder is added in this folder.
		/// </summary>
		/// <param name="folder">Outlook folder being added.</param>
		public void OnFolderAdd(MAPIFolder folder)
		{
			// A match here means the folder is already monitored, so the add is really a move into
			// this folder.
			FolderInfo addedFolderInfo = folderMonitor.FindFolderInfo(folder.StoreID, folder.EntryID);

			if (!folder.Name.Equals(folder.Name.Trim()))
			{
				folder.Name = folder.Name.Trim();
			}

			// get the folder type from the EID
			int dbFolderType = folderMonitor._folderSyncData.GetFolderTypeFromEid(folder.EntryID);

			// folder added must be handled in some way
			// if the id == -1 then the folder does not exist in the database
			// if the id is not -1 then the folder exists in the database but
			// was moved, typically only applies to nf moved into nf or nf moved into cf
			// and visa-versa.  Little odd but thats the name of this app.

			Logger.Debug("OnFolderAdd Called - {0} | {1} - type: {2}",
			             folder.Name, folder.EntryID, FolderInfo.FolderTypeString(this.folderType));
			Logger.Debug("\t\tAdded to - {0} | {1}", name_, EntryId);

			// if not moved
			if (addedFolderInfo == null)
			{
				// create folder info and folderEvents object
				folderMonitor.SetupFolderInfo(folder, this, this.folderType);

				// call an interface if it's a brand new folder
				if (!(folder.EntryID.Equals(ConfigInfo.NewsFolderEntryID))
				    && !(folder.EntryID.Equals(ConfigInfo.ClippingsFolderEntryID))
				    && !folderMonitor._folderSyncData.IsFolderLockedByEid(folder.EntryID, dbFolderType)
				    && !(folder.EntryID.Equals(folderMonitor.CurrentSyncFolderEID)))
				{
					folderMonitor.OnCreateFolder(folder, EntryId, this.folderType);
				}

				if (!folderMonitor._folderSyncData.Locked && dbFolderType == -1)
				{
					// determine the new folder type
					int addedFolderType = EFolderType.NewsFolderType;
					if (folderMonitor.news.IsSubscriptionFolder(folder.EntryID))
						addedFolderType = EFolderType.SubscriptionFolderType;


					// parentID is always empty here, so it always becomes this folder's entry ID
					// before the root check.
					string parentID = "";
					if (parentID == "")
						parentID = EntryId;

					// A folder created directly under either root gets "0" as its parent, the id
					// of both roots' rows.
					if (parentID.Equals(ConfigInfo.NewsFolderEntryID))
						parentID = "0";
					else if (parentID.Equals(ConfigInfo.ClippingsFolderEntryID))
						parentID = "0";

					// The database type is 0 under a news folder and 5 otherwise.
					dbFolderType = (this.Foldertype == FolderInfo.FolderType.NewsFolder) ? EFolderType.NewsFolderType : EFolderType.ClippedFolderType;

					// Skips the insert when a folder of the same name already exists under that
					// parent, which stops duplicate rows.
					if (folderMonitor._folderSyncData.FolderNameExistsForParent
					    (folder.Name, parentID, dbFolderType) == false)
					{
						folderMonitor._folderSyncData.AddNewFolder(folder.EntryID, folder.Name, folder.EntryID, this.Foldertype == FolderInfo.FolderType.NewsFolder ? addedFolderType : EFolderType.ClippedFolderType, parentID, "", false);
					}
					folderMonitor.OnFolderInfoChanged();
				}
			}
			else
			{
				// A clip folder (type 5) dropped under news, or any non-clip folder dropped under
				// clippings, is moved back to the base of its own tree and not recorded as moved.
				if (this.Foldertype == FolderInfo.FolderType.NewsFolder
				    && dbFolderType == EFolderType.ClippedFolderType)
				{
					MsgBox(MessageBoxButtons.OK, MessageBoxIcon.Stop, "ClipFolderCannotBeUnderBaseNews" );
					MoveFolderBack(folder, folderMonitor.BaseClipParentEID, FolderInfo.FolderType.ClipFolder);
					return;
				}
				else if (this.Foldertype == FolderInfo.FolderType.ClipFolder ||
				         this.Foldertype == FolderInfo.FolderType.PodcastsFolder)
				{
					if (dbFolderType != EFolderType.ClippedFolderType)
					{
						MsgBox(MessageBoxButtons.OK, MessageBoxIcon.Stop, "NewsFolderCannotBeUnderClippings" );
						MoveFolderBack(folder, folderMonitor.BaseNewsParentEID, FolderInfo.FolderType.NewsFolder);
						return;
					}
				}
				// Set the folder to moved 

				folderMonitor._folderSyncData.SetFolderMovedByEid
					(addedFolderInfo.EntryId, dbFolderType, true);

				// get the new folder type and parentid
				int newFolderType = folderMonitor._folderSyncData.GetFolderTypeFromEid(this.EntryId);

				// Nothing about the move is recorded when the new parent's database type is 1.
				if (newFolderType != EFolderType.SubscriptionFolderType)
				{
					//get old parent
					FolderInfo oldParent = addedFolderInfo.ParentFolderInfo;
					// Re-links the in-memory tree before the move event fires, so handlers see the
					// new parent.
					oldParent.RemoveChildFolderInfo(addedFolderInfo);
					// add it to the GUI tree
					AddChildFolderInfo(addedFolderInfo);
					addedFolderInfo.ParentFolderInfo = this;

					// don't send events for folders being changed from the current folder
					if (!folder.EntryID.Equals(folderMonitor.CurrentSyncFolderEID))
					{
						folderMonitor.OnMoveFolder(addedFolderInfo, oldParent.EntryId, this.EntryId);
					}
		
					// update the database
					if (!folderMonitor._folderSyncData.Locked )
					{
						// update the Row to reflect the new parent but leave
						// the folder id the same
						string parentID = folderMonitor._folderSyncData.GetFolderId(this.EntryId, newFolderType);

						// An empty result means the parent has no row of that type, so its entry
						// ID is used before the root check.
						if (parentID == "")
							parentID = EntryId;
						if (parentID.Equals(ConfigInfo.NewsFolderEntryID))
							parentID = "0";
						else if (parentID.Equals(ConfigInfo.ClippingsFolderEntryID))
							parentID = "0";


						if (folderMonitor._folderSyncData.GetFolderTypeFromEid(addedFolderInfo.EntryId) == -1)
						{
							// determine the new folder type
							int addedFolderType = EFolderType.NewsFolderType;
							if (folderMonitor.news.IsSubscriptionFolder(addedFolderInfo.EntryId))
								addedFolderType = EFolderType.SubscriptionFolderType;

							Logger.Debug("!!!!!!!!!!!!!!  HERE !!!!!!!!!!!!!!!!!!");
							folderMonitor._folderSyncData.AddNewFolder(addedFolderInfo.EntryId, addedFolderInfo.Name, addedFolderInfo.EntryId, this.Foldertype == FolderInfo.FolderType.NewsFolder ? addedFolderType : EFolderType.ClippedFolderType, parentID, "", false);
						}
						else
						{
							//update folder
							folderMonitor._folderSyncData.UpdateFolderByEid(addedFolderInfo.EntryId, dbFolderType,
							                                                addedFolderInfo.Name, parentID);
						}
					}
					folderMonitor.OnFolderInfoChanged();
				}
			}
		}

		/// <summary>
		/// Failures are logged and swallowed, so the folder may stay where the user dropped it.
		/// </summary>
		private void MoveFolderBack(MAPIFolder folder, string parentEID, FolderType fType)
		{
			try
			{
				Outlook.Application app = folderMonitor.newsFolder.Application;
				NameSpace ns = app.GetNamespace("MAPI");
				// Only the Application reference is released; the NameSpace taken from it is still
				// used below.
				NGUtils.ReleaseComObject(app);
					
				string ssid =  (fType == FolderType.NewsFolder) ?
					ConfigInfo.NewsFolderStoreID :
					ConfigInfo.ClippingsFolderStoreID;

				MAPIFolder newParentFolder = ns.GetFolderFromID(parentEID, ssid);

				if (newParentFolder != null) {
					folder.MoveTo(newParentFolder);
				}
			}
			catch(System.Exception ex)
			{
				if (ConfigInfo.DebugMode)
				{
					MessageBox.Show(ex.Message);
				}
				Logger.Error("MoveFolderBack: ", ex);
			}
		}
	}
}
