using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Windows.Forms;


using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;


using SelreLix.Aggregator;
using SelreLix.Util;

namespace SelreLix
{
	/// <summary>
	/// This is the folderInfo object that handles the Monitoring of the
	/// Outlook ClipFolder and it's child folders and items.
	/// Instantiate an instance of this object for each ClipFolder you need
	/// to monitor within Outlook.
	/// </summary>
	public class ClipFolderInfo: FolderInfo
	{
		public ClipFolderInfo(FolderMonitor fm, FolderInfo parent) 
			: base(fm, parent, FolderInfo.FolderType.ClipFolder)
		{
		}

		protected override void OnFolderChange(MAPIFolder folder)
		{
			// A change made while the add-in itself fills this folder is ignored.
			if (folderMonitor.CurrentSyncFolderEID.Equals(folder.EntryID))
				return;

			FolderInfo changedFolder = folderMonitor.FindFolderInfo(folder.StoreID, folder.EntryID);

			Logger.Debug("ClipFolderInfo.OnFolderChange - '{0}'", folder.Name);

			if (changedFolder == null)
			{
				Logger.Log(Logger.Level.WARN, "ClipFolderInfo.OnFolderChange - Could not find folder '{0}'", folder.Name);
				return;
			}

			
			// Get the list of feeds we know to be in this folder from the db
			string[] clipPostIDs = folderMonitor._clipSyncData.GetItemsInFolder(changedFolder.EntryId);
			
			// before we iterate though the outlook folder items, check to see if outlook 
			// and the db think that the folder count is the same.
			int diff = folder.Items.Count - clipPostIDs.Length;
			if (diff != 0)
			{
				Logger.Warn("Count difference in ClipFolderInfo.OnFolderChange ({0}) - walking all items", clipPostIDs.Length);
				ArrayList itemInTwoPlacesBugCatcher = new ArrayList();
				// New posts must be scanned first, because that pass fills the list of items
				// Outlook reports in two folders, which the missing-post pass then relies on.
				LookForNewPosts(folder, itemInTwoPlacesBugCatcher);
				LookForMissingPosts(folder, itemInTwoPlacesBugCatcher);
			}

			changedFolder.ProcessFolderChanged(folder);

			folderMonitor.CheckBaseClipFolderForChanges();

			folderMonitor.ReleaseComFolder(folder);
		}

		public void LookForNewPosts(MAPIFolder folder, ArrayList itemInTwoPlacesBugCatcher)
		{
			UserProperties userProperties = null;
			UserProperty userProperty = null;
			Outlook.Items outlookItems = null;
			PostItem subItem = null;
			ArrayList duplicatesToBeDeleted = new ArrayList();

			try
			{
				outlookItems = folder.Items;

				// get the items for the feed ring
				string frFolderID = folderMonitor._folderSyncData.GetClipFolderIdFromEid(folder.EntryID);
				// "0" is used when the folder has no clip folder ID in the database.
				if (frFolderID == "")
					frFolderID = "0";

				for (int i = 1; i <= outlookItems.Count; i++)
				{
					object item = outlookItems[i];

					subItem = item as PostItem;

					if (subItem != null)
					{
						// get the read state of the item
						int readState = subItem.UnRead ? 0 : 1;


						userProperties = subItem.UserProperties;
						userProperty = userProperties[_S("PostID")];


						if (userProperty != null)
						{
							string postID = Convert.ToString(userProperty.Value);

							// Posts whose PostID is not an integer are skipped; continue jumps
							// past the COM releases at the end of this iteration.
							try { int id = Int32.Parse(postID); }
							catch { continue; }

							ClipPostInfo cpi = folderMonitor._clipSyncData.GetClipPostInfo(postID);
							
							// check the parent folder - see if it matches the one OL is reporting - if it doesn't,
							// there is an Outlook bug where it reports an item in the receivd folder as well as the inbox folder
							// We will handle this later by just not changing the read state of that item.
							MAPIFolder outlookParentFolder = (MAPIFolder)subItem.Parent;
							string postEID = subItem.EntryID;
							// An item whose parent is not this folder is remembered by entry ID so
							// the missing-post pass does not mark it deleted.
							if (!outlookParentFolder.EntryID.Equals(folder.EntryID))
							{
								Logger.Warn("ClipItem '{0}'-({1}) says it lives in folder '{2}' when I found it in folder '{3}'... Adding this to itemInTwoPlacesBugCatcher ArrayList",
								            subItem.Subject, postID, outlookParentFolder.Name, name_);
								// Catch this hear and Store its info in an array list to be
								// used by the calling function up the chain
								itemInTwoPlacesBugCatcher.Add( subItem.EntryID );
							}

							if (cpi == null)
							{
								Logger.Debug("ClipFolderInfo.LookForNewPosts - Found NEW post {0}", postID);
								// new, so add it to the db
								folderMonitor._clipSyncData.AddPost(postID, postEID, frFolderID, folder.EntryID, System.DateTime.Now, readState);

								if (outlookParentFolder != null)
								{
									folderMonitor.ReleaseComFolder(outlookParentFolder);
								}
							}
							else if (!cpi.folderID.Equals(frFolderID))
							{
								// it has moved
								Logger.Debug("ClipFolderInfo.LookForNewPosts - Found MOVED post {0}", postID);
								if (ConfigInfo.DeleteClipCopies)
								{
									// We also want to clean up the old feed items that we've moved so they won't show up
									// Marked unread in the new CF feeds
									NameSpace ns = null;
									PostItem oldPost = null;
									try
									{
										ns = folder.Session;
										string oldPostEID = folderMonitor._clipSyncData.GetPostEID(postID);
										// The copy left behind in the old folder is deleted only
										// when its entry ID differs from the item just found.
										if (!oldPostEID.Equals(subItem.EntryID))
										{
											oldPost = (PostItem)ns.GetItemFromID(oldPostEID, ConfigInfo.ClippingsFolderStoreID);
											oldPost.Delete();
										}
									}
									catch (System.Exception e)
									{
										Logger.Warn("ClipFolderInfo.LookForNewPosts - Could not remove old copy of post {0}: {1}", postID, e.Message);
									}
									finally
									{
										if(oldPost!=null)
											NGUtils.ReleaseComObject(oldPost);
									}
								}

								// move it to the new CF
								folderMonitor._clipSyncData.UpdatePost(postID, subItem.EntryID, frFolderID, folder.EntryID, System.DateTime.Now, readState);
							}
							else if (cpi.folderID.Equals(frFolderID) && !cpi.postEID.Equals(subItem.EntryID))
							{
								Logger.Debug("ClipFolderInfo.LookForNewPosts - Found DUPLICATE post {0}", postID);
								if (ConfigInfo.ShowClipCopyWarning)
								{
									folderMonitor.ShowClipPostCopyWarning();
								}
								if (ConfigInfo.DeleteClipCopies)
								{
									// it is the same folder, but a different entryID, so it's a duplicate
									// to avoid problems we have to put it into the list of
									// duplicates, and delete it later
									duplicatesToBeDeleted.Add(subItem);
									subItem = null;
								}
							}
						}
					}

					if (userProperties != null) { NGUtils.ReleaseComObject(userProperties); }
					if (userProperty != null) { NGUtils.ReleaseComObject(userProperty); }
					if (subItem != null) { NGUtils.ReleaseComObject(subItem); }

					// call GC.Collect to nuke the reference manually
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}

				GC.Collect();
				GC.WaitForPendingFinalizers();
				//delete items in the end.
				while (duplicatesToBeDeleted.Count > 0)
				{
					try
					{
						subItem = (PostItem) duplicatesToBeDeleted[0];
						duplicatesToBeDeleted.RemoveAt(0);
						subItem.Delete();
						if (subItem != null) { NGUtils.ReleaseComObject(subItem); }
					}
					catch (System.Exception e)
					{
						if (ConfigInfo.DebugMode)
						{
							MessageBox.Show(e.Message);
						}
					}
				}
				
			}
			catch(System.Exception ex)
			{
				Logger.Error("LookForNewPosts", ex);
			}
			finally
			{
				if (outlookItems != null)
				{
					NGUtils.ReleaseComObject(outlookItems);
				}
			}
		}

		/// <summary>
		/// A database post that cannot be opened, or that now sits in another folder, is marked
		/// deleted unless the new-post pass flagged it as reported in two folders.
		/// </summary>
		public void LookForMissingPosts(MAPIFolder folder, ArrayList itemInTwoPlacesBugCatcher)
		{
			string[] clipPostIDs;

			// Get the array of post we have in the db
			clipPostIDs = folderMonitor._clipSyncData.GetItemsInFolder(folder.EntryID);

			NameSpace ns = folder.Session;


			// Search email post array for the post in the DB
			MAPIFolder tmpFolder = null;
			PostItem tmpPost = null;
			ClipPostInfo cpi;
			foreach (string postEID in clipPostIDs)
			{
				try
				{
					cpi = folderMonitor._clipSyncData.GetClipPostInfoByEID(postEID);
					tmpPost = (PostItem)ns.GetItemFromID(postEID, ConfigInfo.ClippingsFolderStoreID);
					tmpFolder = (MAPIFolder) tmpPost.Parent;
					if (!tmpFolder.EntryID.Equals(cpi.folderEID))
					{
						// We could have been notified that something we had in the clip post table has moved
						// But the folderChange event has not fired to update the timeStamp.  Don't delete this
						// as this will do the wrong thing
						string folderName = tmpFolder.Name;
						
						// see if this item is one that we caught earlier with the
						// bug in Outlook catcher
						if( itemInTwoPlacesBugCatcher.Contains(postEID) )
						{
							Logger.Warn("ClipItem '{0}'-({1}) has been marked as having an incorrect parent.  It will not be marked as deleted",
							                    tmpPost.Subject, cpi.postID);
						}
						else
						{
							Logger.Warn("ClipItem '{0}'-({1}) no longer exists in folder '{2}'... Marking as deleted",
							                    tmpPost.Subject, cpi.postID, name_);
							folderMonitor._clipSyncData.MarkPostDeleted(postEID);
						}
					}
				}
				catch
				{
					// exception thrown, thus the item doesn't exist in Outlook and should be marked deleted
					folderMonitor._clipSyncData.MarkPostDeleted(postEID);
				}
			}

		}

		protected override void OnItemAdded(object item)
		{
			Logger.Debug("ClipFolderInfo.OnItemAdded - {0}", name_);

			folderMonitor.OnItemAdded(item, FolderInfo.FolderType.ClipFolder, entryId_);
		}
	}
}
