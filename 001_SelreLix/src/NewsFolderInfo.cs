using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;


using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;


using SelreLix.Util;

namespace SelreLix 
{
	/// <summary>
	/// This is the folderInfo object that handles the Monitoring of the
	/// Outlook NewsFolder and it's child folders and items.
	/// Instantiate an instance of this object for each NewsFolder you need
	/// to monitor within Outlook.
	/// </summary>
	public class NewsFolderInfo: FolderInfo
	{

		public NewsFolderInfo(FolderMonitor fm, FolderInfo parent) : base(fm, parent, FolderInfo.FolderType.NewsFolder)
		{
		}


		protected override void OnFolderChange(MAPIFolder folder)
		{
			Logger.Debug("NewsFolderInfo.OnFolderChange - '{0}'", folder.Name);

			bool showItems = false;
			Outlook.Selection selection = null;

			// Changes raised while folder events are skipped, or for the folder being synced, are
			// ignored.
			if ( folderMonitor.skipFolderEvents || folder.EntryID.Equals(folderMonitor.CurrentSyncFolderEID))
				return;

			FolderInfo changedFolder = folderMonitor.FindFolderInfo(folder.StoreID, folder.EntryID);

			if (changedFolder == null)
			{
				Logger.Log(Logger.Level.WARN, "FolderMonitor.OnFolderChange - Could not find folder '{0}'", folder.Name);
				return;
			}

			try
			{
				Outlook.Application app = folder.Application;
				Explorer exp = app.ActiveExplorer();

				bool needFullScan = false;

				// If the active explorer has no readable selection, the code falls back to a full
				// UpdateFolderItems scan further down.
				try
				{
					selection = exp.Selection;
					showItems = true;
				}
				catch
				{
					// do this in case the structure changes
					needFullScan = true;
					Logger.Log(Logger.Level.DEBUG, "OnFolderChange() - Getting the selection from folder.Application.ActiveExplorer().Selection failed - Trying with newsFolder");
				}

				// Do a little short circuit logic here to speed things up a bit.
				// If the folder's unreadcount is 0 and the items count is 0
				// it is safe to assume that there are NO items because this all
				// linked up.  However, if the unread count is 0 but there are items
				// then then a flag in the db needs to be set to indicate that all 
				// the items are now read

				if (folder.UnReadItemCount == 0 && folder.Items.Count == 0)
				{
					folderMonitor.MarkAllItemsDeleteForFolder(folder.EntryID);
				}
				else if (folder.UnReadItemCount == 0)
				{
					folderMonitor.MarkAllItemsReadForFolder(folder.EntryID);
				}
				else if (showItems && selection != null)
				{
					Logger.Log(Logger.Level.DEBUG, "FolderInfo.OnFolderChange: {0} updating state on {1} items", folder.Name, selection.Count );

					for (int i = 1; i <= selection.Count; i++)
					{
						object tmp = selection[i];
						PostItem subItem = tmp as PostItem;
						if (subItem != null)
						{
							folderMonitor.OnItemChanged(subItem);
						}
						else
							needFullScan = true;

						NGUtils.ReleaseComObject(tmp);
					}
					NGUtils.ReleaseComObject(selection);
					selection = null;
				}

				// A full scan when the selection could not be read or held items other than posts
				if (needFullScan && folder != null)
				{
					folderMonitor.UpdateFolderItems(folder);
				}

				// The rename check runs after the read-state sync and before the COM folder is
				// released.
				changedFolder.ProcessFolderChanged(folder);

				folderMonitor.CheckBaseClipFolderForChanges();


				folderMonitor.ReleaseComFolder(folder);

				if (exp != null)
				{
					NGUtils.ReleaseComObject(exp);
				}

				if (app != null)
				{
					NGUtils.ReleaseComObject(app);
				}
			}
			catch(System.Exception ex)
			{
				Logger.Warn( "FolderMonitor.OnFolderChange: Exception caught", ex);
			}
		}

		protected override void OnItemAdded(object item)
		{
			Logger.Debug("NewsFolderInfo.OnItemAdded");

			folderMonitor.OnItemAdded(item, FolderInfo.FolderType.NewsFolder, entryId_);
		}

	}
}
