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
		/// Records the recipient count of the compose window as an EMAILED action for this post.
		/// </summary>
		private void mi_Write(ref bool Cancel)
		{
			Recipients recs = this.m_mailItem.Recipients;
			Logger.Debug("@@@@@@@@@@ Updating UserAction: E" + recs.Count);
			m_nginbox.postManager.SyncData.postSyncData.UpdateUserActions(ngPostId, UserActions.EMAILED, recs.Count);

			// The Recipients collection is a separate COM object and must be released on its own.
			NGUtils.ReleaseComObject(recs);
		}

		#region IDisposable Members

		/// <summary>
		/// Dispose leaves the fields set, so a later call would release the same objects again.
		/// </summary>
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
				// Subscribers run before the inspector is released; any exception they throw is
				// only logged.
				if (Closed != null)
					Closed(this, System.EventArgs.Empty);
				if (m_olInspector != null)
				{
					NGUtils.ReleaseComObject(m_olInspector);
				}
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
