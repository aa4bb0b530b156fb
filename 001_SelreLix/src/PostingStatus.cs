/*
 * Shows a small status dialog that posts as soon as it appears. Set Rss, PlugIn and Edited before
 * ShowDialog, because OnShown reads them at once. A failure leaves the dialog open with the error
 * message. Success closes it with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Syndication.Extensibility;
using SelreLix.Aggregator;
using SelreLix.Util;

namespace SelreLix
{
	/// <summary>
	/// Hands an item (a one-item RSS document) to the blog plug-in once the form is shown and
	/// reports how it went. A post quoting a feed item counts as a post-to-weblog action on it.
	/// </summary>
	public class PostingStatus : GlobalizedForm
	{
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Button btnClose;
		private PostManager postManager;
		private string quotedPostEid;
		private XmlDocument rss;
		private IBlogExtension plugIn;
		/// <summary>
		/// Passed as the second argument of BlogItem.
		/// </summary>
		private bool edited;

		public PostingStatus(PostManager postManager, string quotedPostEid)
		{
			InitializeComponent();
			this.postManager = postManager;
			this.quotedPostEid = quotedPostEid;
		}

		public XmlDocument Rss
		{
			set { rss = value; }
		}

		public IBlogExtension PlugIn
		{
			set { plugIn = value; }
		}

		public bool Edited
		{
			set { edited = value; }
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			lblStatus.Text = _S("Posting");
			// Paints the "Posting" text before BlogItem blocks the UI thread.
			Refresh();
			try
			{
				plugIn.BlogItem(rss, edited);
			}
			catch (Exception ex)
			{
				Logger.Error("PostingStatus: ", ex);
				lblStatus.Text = _S("PostFailed", ex.Message);
				// Close starts disabled, so a failure is the only way the user can dismiss the
				// dialog. It then closes with Cancel.
				btnClose.Enabled = true;
				return;
			}

			try
			{
				// A null or empty id means nothing was quoted. Otherwise the post-to-weblog count
				// on that item goes up by 1.
				if (quotedPostEid != null && quotedPostEid.Length > 0 && postManager.SyncData != null)
					postManager.SyncData.postSyncData.UpdateUserActions(quotedPostEid, UserActions.POST_TO_WEBLOG, 1);
			}
			catch (Exception ex)
			{
				// The quoted item may not be a synchronized post; the blog post stands anyway.
				Logger.Error("PostingStatus: ", ex);
			}
			// OK tells the caller the post went through.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void InitializeComponent()
		{
			this.lblStatus = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblStatus.Location = new System.Drawing.Point(12, 12);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(360, 48);
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Enabled = false;
			this.btnClose.Location = new System.Drawing.Point(297, 68);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.Text = "Close";
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(384, 103);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PostingStatus";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Post to Weblog";
			this.ResumeLayout(false);
		}
	}
}
