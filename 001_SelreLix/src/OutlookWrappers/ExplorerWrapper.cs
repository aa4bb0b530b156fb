using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using SelreLix.Util;

namespace SelreLix.OutlookWrappers
{
	/// <summary>
	/// Summary description for ExplorerWrapper.
	/// </summary>
	internal class ExplorerWrapper : IDisposable
	{
		public event EventHandler Closed;
		int m_iUnreadItemCount;
		Connect m_nginbox;
		Explorer m_olExplorer;
		ToolbarWrapper m_twToolBar;
		private string m_sCurrentFolderEID;
		private int m_iItemCount;

		public ExplorerWrapper(Connect nginbox, Explorer olExplorer)
		{
			m_nginbox = nginbox;
			m_olExplorer = olExplorer;
			m_twToolBar = new ToolbarWrapper(nginbox, olExplorer);
			ExplorerEvents_10_Event events = (ExplorerEvents_10_Event)olExplorer;
			events.Close += new ExplorerEvents_10_CloseEventHandler(OnClose);
			events.Activate += new ExplorerEvents_10_ActivateEventHandler(OnActivate);
			events.FolderSwitch += new ExplorerEvents_10_FolderSwitchEventHandler(OnFolderSwitch);
			OnFolderSwitch();
		}

		public void Dispose()
		{
			if( m_twToolBar!=null )
			{
				m_twToolBar.Dispose();
				m_twToolBar = null;
			}
			if( m_olExplorer != null )
			{
				NGUtils.ReleaseComObject(m_olExplorer);
			}
			m_olExplorer = null;
		}

		public void OnSyncChanged()
		{
			m_twToolBar.OnSyncChanged();
		}

		public void OnEnablePostChanged(bool newState)
		{
			m_twToolBar.OnEnablePostChanged(newState);
		}


		/// <summary>
		/// Cleans up the toolbar and raises Closed before releasing the explorer, so listeners can
		/// still use it during Closed.
		/// </summary>
		private void OnClose()
		{
			try
			{
				Logger.Log(Logger.Level.DEBUG, "ExplorerWrapper.OnClose() called");
				m_twToolBar.Cleanup();
				if( Closed != null )
				{
					Closed(this, EventArgs.Empty);
				}

				if( m_olExplorer != null )
				{
					NGUtils.ReleaseComObject(m_olExplorer);
				}
				m_olExplorer = null;
			}
			catch( System.Exception e )
			{
				Logger.Log(Logger.Level.ERROR, "ExplorerWrapper.OnClose", e);
			}
		}
	

		private void OnActivate()
		{
			try 
			{
				Logger.Debug("ExplorerWrapper.OnActivate called");
				m_twToolBar.InitializeToolbar();
			}
			catch (System.Exception ex)
			{
				Logger.Error("Exception initializing toolbar", ex);
			}
		}

		/// <summary>
		/// The counts saved on the previous switch are recorded for the folder being left before
		/// the new folder's counts are read; reversing the blocks would record the new folder's
		/// counts under the old id. Each block catches separately so one failure does not stop the
		/// others.
		/// </summary>
		private void OnFolderSwitch()
		{
			try 
			{
				Logger.Log(Logger.Level.DEBUG, "OnFolderSwitch()");
				m_twToolBar.InitializeToolbar();
			}
			catch (System.Exception ex)
			{
				Logger.Error("Exception initializing toolbar", ex);
			}
	
			try 
			{
				if (m_sCurrentFolderEID != null)
				{
					// Skipped on the first switch, when no folder has been seen yet.
					m_nginbox.folderMonitor.UpdateFolderItems(m_sCurrentFolderEID, m_iUnreadItemCount, m_iItemCount);
				}
			}
			catch (System.Exception ex) 
			{
				Logger.Log(Logger.Level.ERROR, "ExplorerWrapper.OnFolderSwitch: Error syncing read states", ex);
			}
			try 
			{
				MAPIFolder f = m_olExplorer.CurrentFolder;
				if (f != null)
				{
					m_sCurrentFolderEID = f.EntryID;
					m_iUnreadItemCount = f.UnReadItemCount;
					m_iItemCount = f.Items.Count;
					
					FolderInfo fi = m_nginbox.folderMonitor.FindFolderInfo(f.StoreID, f.EntryID);
					// Visit counts are kept only for news folders.
					if (fi != null && FolderInfo.FolderType.NewsFolder == fi.Foldertype)
					{
					    m_nginbox.InboxSubs.UpdateNumVisitsByEid(fi.EntryId);
					}

					Logger.Log(Logger.Level.INFO, "Switching to folder {0} had {1} unread and {2} total", 
						f.Name, 
						f.UnReadItemCount,
						m_iItemCount);
				}
				else
				{
					// Clearing the id stops the next switch from recording stale counts.
					m_sCurrentFolderEID = null;
				}
				NGUtils.ReleaseComObject(f);
				f = null;
			}
			catch (System.Exception ex) 
			{
				Logger.Error("ExplorerWrapper.OnFolderSwitch(): Exception saving unread item count", ex);
			}
		}

	}
}
