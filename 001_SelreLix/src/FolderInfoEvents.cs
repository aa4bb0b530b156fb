/*
 * Attaches and detaches this folder node's handlers on its Outlook child-folder and item
 * collections. A flag keeps hooking and unhooking in turn, and a null collection is skipped.
 */
using System;

using Microsoft.Office.Interop.Outlook;

namespace SelreLix
{
	public abstract partial class FolderInfo
	{
		/// <summary>
		/// True while the handlers are attached; reset by RemoveFolderEvents so they can be
		/// attached again.
		/// </summary>
		private bool eventsAdded_;

		/// <summary>
		/// Hooks the child folders' add/change/remove and the items' add events; a second call
		/// while hooked does nothing.
		/// </summary>
		public void AddFolderEvents()
		{
			// Without this guard a second call would add each handler again, and every event would
			// then run it twice.
			if (eventsAdded_)
				return;
			if (childFolders_ != null)
			{
				childFolders_.FolderAdd += new FoldersEvents_FolderAddEventHandler(OnFolderAdd);
				childFolders_.FolderChange += new FoldersEvents_FolderChangeEventHandler(OnFolderChange);
				childFolders_.FolderRemove += new FoldersEvents_FolderRemoveEventHandler(OnFolderRemove);
			}
			if (items_ != null)
				items_.ItemAdd += new ItemsEvents_ItemAddEventHandler(OnItemAdded);
			eventsAdded_ = true;
		}

		public void RemoveFolderEvents()
		{
			if (!eventsAdded_)
				return;
			if (childFolders_ != null)
			{
				// A new delegate removes the earlier one because delegates over the same method
				// and instance compare equal.
				childFolders_.FolderAdd -= new FoldersEvents_FolderAddEventHandler(OnFolderAdd);
				childFolders_.FolderChange -= new FoldersEvents_FolderChangeEventHandler(OnFolderChange);
				childFolders_.FolderRemove -= new FoldersEvents_FolderRemoveEventHandler(OnFolderRemove);
			}
			if (items_ != null)
				items_.ItemAdd -= new ItemsEvents_ItemAddEventHandler(OnItemAdded);
			eventsAdded_ = false;
		}
	}
}
