/*
 * Tracks an Outlook inspector window so that saving a mail item opened while a post is selected in
 * the active explorer records an emailed user action for that post. The constructor always hooks
 * the inspector's Close event, but hooks the mail item's Write event only when a post id is found.
 * OnClose raises Closed and then releases the inspector. Dispose releases whichever COM references
 * are still held.
 */
using System;

using Microsoft.Office.Interop.Outlook;
using SelreLix.Aggregator;
using SelreLix.Util;

// Symbols for the Outlook developer object model. 
namespace SelreLix.OutlookWrappers
{
	class InspectorWrapper : System.IDisposable
	{
		/// <summary>
		/// A compose window opened on a post (forward or reply) is tracked under the post's id,
		/// taken from the explorer's selection it was opened from.
		/// </summary>
		public InspectorWrapper(Connect nginbox, Inspector olInspector)
		{
			m_nginbox = nginbox;
			m_olInspector = olInspector;
			((InspectorEvents_10_Event)olInspector).Close += new InspectorEvents_10_CloseEventHandler(OnClose);
			m_mailItem = olInspector.CurrentItem as MailItem;
			Explorer explorer = olInspector.Application.ActiveExplorer();
			// Without a mail item, an explorer or a selection there is no post to link, so no
			// Write handler is attached.
			if (m_mailItem == null || explorer == null || explorer.Selection.Count == 0)
				return;
			// Outlook selections are 1-based, and only the first selected item is checked.
			PostItem post = explorer.Selection[1] as PostItem;
			if (post != null)
				ngPostId = m_nginbox.postManager.SyncData.postSyncData.GetPostId(post.EntryID);
			if (!string.IsNullOrEmpty(ngPostId))
				((ItemEvents_10_Event)m_mailItem).Write += new ItemEvents_10_WriteEventHandler(mi_Write);
		}

		private void mi_Write(ref bool Cancel)
		{
			Recipients recs = this.m_mailItem.Recipients;
			Logger.Debug("@@@@@@@@@@ Updating UserAction: E" + recs.Count);
			// This runs on every Write event of the item, so repeated saves each report the
			// current recipient count. Cancel is left as is, so the save goes ahead.
			m_nginbox.postManager.SyncData.postSyncData.UpdateUserActions(ngPostId, UserActions.EMAILED, recs.Count);

			// Releases the Recipients collection fetched at the start of this handler.
			NGUtils.ReleaseComObject(recs);
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (m_mailItem != null)
				NGUtils.ReleaseComObject(m_mailItem);
			if (m_olInspector != null)
			{
				NGUtils.ReleaseComObject(m_olInspector);
			}
		}

		#endregion

		#region Events
		public event System.EventHandler Closed;


		#endregion

		private Connect m_nginbox = null;
		private Inspector m_olInspector = null;
		private MailItem m_mailItem = null;
		private string ngPostId;

		private void OnClose()
		{
			try
			{
				Logger.Log(Logger.Level.DEBUG, "InspectorWrapper.OnClose() called");
				if (Closed != null)
					Closed(this, System.EventArgs.Empty);
				if (m_olInspector != null)
				{
					NGUtils.ReleaseComObject(m_olInspector);
				}
				// Nulling the field after release stops Dispose from releasing the same inspector
				// a second time.
				m_olInspector = null;
				return;
			}
			catch (System.Exception e)
			{
				Logger.Log(Logger.Level.ERROR, "InspectorWrapper.OnClose", e);
				return;
			}
		}

	}
}
