/*
 * Previews a feed before it is subscribed. OnLoad first fills the labels from the stored FeedInfo.
 * It then fetches the feed synchronously under a wait cursor, replaces the title, description and
 * home page with the channel's values, and lists the item titles. A missing document keeps the
 * FeedInfo values; a thrown error is logged and shown in the item box. items holds the fetched
 * items in list order, so a selected row indexes straight back to its item.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using GarbeBex.Syndication;
using SelreLix.FindFeedsService;
using SelreLix.Util;

namespace SelreLix.Dialogs
{
	/// <summary>
	/// Shows a feed before it is subscribed: it is fetched when the dialog loads, and its title,
	/// home page, description and items are listed; picking an item shows its text. A feed from
	/// a search also shows its subscriber count.
	/// </summary>
	public class DialogFeedPreview : GlobalizedForm
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.LinkLabel lnkHomePage;
		private System.Windows.Forms.Label lblSubscribers;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.ListBox lstItems;
		private System.Windows.Forms.TextBox txtItem;
		private System.Windows.Forms.Button btnClose;
		private FeedInfo feedInfo;
		private bool fromSearch;
		/// <summary>
		/// Empty rather than null until a fetch replaces it; entry i is row i of lstItems.
		/// </summary>
		private RssItemInfo[] items = new RssItemInfo[0];

		public DialogFeedPreview(FeedInfo feedInfo, bool fromSearch)
		{
			InitializeComponent();
			this.feedInfo = feedInfo;
			this.fromSearch = fromSearch;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			lblTitle.Text = feedInfo.Title != null ? feedInfo.Title : feedInfo.XmlUrl;
			lblDescription.Text = feedInfo.Description;
			lnkHomePage.Text = feedInfo.HtmlUrl;
			// Hidden outside a search, and for a negative SubscriberCount even within one.
			lblSubscribers.Visible = fromSearch && feedInfo.SubscriberCount >= 0;
			lblSubscribers.Text = _S("Subscribers", feedInfo.SubscriberCount);
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				RssDocument doc = RssUtils.GetRssDocument(feedInfo.XmlUrl);
				// Returning here still runs the finally block, so the cursor is restored.
				if (doc == null)
					return;
				lblTitle.Text = doc.Channel.Title;
				lblDescription.Text = doc.Channel.Description;
				lnkHomePage.Text = doc.Channel.Link;
				items = doc.Channel.Items;
				foreach (RssItemInfo item in items)
					lstItems.Items.Add(item.Title);
			}
			catch (Exception ex)
			{
				Logger.Error("DialogFeedPreview: ", ex);
				txtItem.Text = _S("PreviewFailed", ex.Message);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void lstItems_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lstItems.SelectedIndex < 0)
				return;
			RssItemInfo item = items[lstItems.SelectedIndex];
			// The item's HTML is shown as plain text: tags dropped, entities decoded.
			string text = Regex.Replace(item.Description ?? "", @"<(br|p|/p|div|/div)[^>]*>", "\r\n", RegexOptions.IgnoreCase);
			txtItem.Text = item.Link + "\r\n\r\n" + HttpUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", "")).Trim();
		}

		private void lnkHomePage_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Link text with any other scheme, or with none, does nothing when clicked.
			if (lnkHomePage.Text.StartsWith("http://") || lnkHomePage.Text.StartsWith("https://"))
				Process.Start(lnkHomePage.Text);
		}

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lnkHomePage = new System.Windows.Forms.LinkLabel();
			this.lblSubscribers = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lstItems = new System.Windows.Forms.ListBox();
			this.txtItem = new System.Windows.Forms.TextBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblTitle.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
			this.lblTitle.Location = new System.Drawing.Point(12, 12);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(476, 20);
			this.lnkHomePage.Location = new System.Drawing.Point(12, 34);
			this.lnkHomePage.Name = "lnkHomePage";
			this.lnkHomePage.Size = new System.Drawing.Size(330, 20);
			this.lnkHomePage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkHomePage_LinkClicked);
			this.lblSubscribers.Location = new System.Drawing.Point(348, 34);
			this.lblSubscribers.Name = "lblSubscribers";
			this.lblSubscribers.Size = new System.Drawing.Size(140, 20);
			this.lblSubscribers.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.lblDescription.Location = new System.Drawing.Point(12, 56);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(476, 36);
			this.lstItems.Location = new System.Drawing.Point(12, 96);
			this.lstItems.Name = "lstItems";
			this.lstItems.Size = new System.Drawing.Size(476, 108);
			this.lstItems.SelectedIndexChanged += new System.EventHandler(this.lstItems_SelectedIndexChanged);
			this.txtItem.Location = new System.Drawing.Point(12, 212);
			this.txtItem.Multiline = true;
			this.txtItem.Name = "txtItem";
			this.txtItem.ReadOnly = true;
			this.txtItem.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtItem.Size = new System.Drawing.Size(476, 140);
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(413, 362);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.Text = "Close";
			this.AcceptButton = this.btnClose;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(500, 397);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lnkHomePage);
			this.Controls.Add(this.lblSubscribers);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.lstItems);
			this.Controls.Add(this.txtItem);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogFeedPreview";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Feed Preview";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
