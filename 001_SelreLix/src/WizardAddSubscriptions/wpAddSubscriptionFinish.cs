/*
 * Lists the new feeds and smart feeds as the wizard's last page. On Finish, it turns the feeds the
 * earlier pages put in NewFeeds into subscriptions, skipping duplicates and placing each one
 * through the folder page's ApplyFolder. Each new subscription is appended to NewSubscriptions, so
 * a second loop handles imported feeds and smart feeds together before the list is written to
 * OPML. A failure logs, warns and keeps the wizard open; only success records whether posts are
 * fetched now.
 */
using System;
using System.Windows.Forms;
using SelreLix.Aggregator;
using SelreLix.FindFeedsService;
using SelreLix.UtilOpml;
using SelreLix.WizardBase;

namespace SelreLix.WizardAddSubscriptions
{
	/// <summary>
	/// Last page: on Finish the chosen feeds become subscriptions, in the folders the folder page
	/// chose, and the subscription list is saved.
	/// </summary>
	public class wpAddSubscriptionFinish : ExtWizardPage
	{
		private System.Windows.Forms.Label lblFinish;
		private System.Windows.Forms.ListBox lbSubscriptions;
		private System.Windows.Forms.CheckBox chkUpdateNow;

		public wpAddSubscriptionFinish()
		{
			InitializeComponent();
		}

		protected WizardFormAddSubscriptions Form
		{
			get { return (WizardFormAddSubscriptions)Wizard; }
		}

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			lbSubscriptions.Items.Clear();
			foreach (FeedInfo fi in Form.NewFeeds)
				lbSubscriptions.Items.Add(fi.Title != null && fi.Title.Length > 0 ? fi.Title : fi.XmlUrl);
			foreach (Subscription sub in Form.NewSubscriptions)
				lbSubscriptions.Items.Add(sub.title);

			Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Finish);

			return true;
		}

		protected internal override bool OnWizardFinish()
		{
			// The folder page is found by its control name among the wizard's controls, and it
			// supplies the placement chosen there.
			wpAddSubscriptionSelectFolders folders = (wpAddSubscriptionSelectFolders)Form.Controls["wpAddSubscriptionSelectFolders"];
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				foreach (FeedInfo fi in Form.NewFeeds)
				{
					Subscription sub = CreateSubscription(fi);
					// A feed already subscribed with the same address and credentials is skipped,
					// so it reaches neither inboxSubs nor NewSubscriptions.
					if (Form.inboxSubs.duplicateSubscriptionURL(sub.url, sub.SubscriptionCredentialMode, sub.UserName, sub.Password, sub.Domain))
						continue;
					if (fi.Title != null && fi.Title.Length > 0)
						sub.title = fi.Title;
					folders.ApplyFolder(sub);
					Form.inboxSubs.Add(sub);
					// Listed with the smart feeds, so "get the posts now" retrieves it too.
					Form.NewSubscriptions.Add(sub);
				}
				// Smart feeds were already reported to the online service by their page.
				foreach (Subscription sub in Form.NewSubscriptions)
				{
					// Feeds added by the loop above are already in inboxSubs, which is why each
					// entry is checked before AddSubLocal.
					if (!Form.inboxSubs.HasSubscription(sub))
						Form.inboxSubs.AddSubLocal(sub);
				}
				Form.inboxSubs.WriteToOPML();
			}
			catch (Exception ex)
			{
				SelreLix.Util.Logger.Error("wpAddSubscriptionFinish.OnWizardFinish: ", ex);
				MsgBox("AddSubscriptionsFailed", MessageBoxButtons.OK, MessageBoxIcon.Hand, ex.Message);
				return false;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}

			// This is reached only when every step in the try block finished without an exception.
			Form.StartDownload = chkUpdateNow.Checked;
			return true;
		}

		/// <summary>
		/// Credentials come from the OPML outline, or for newsgroups from the server page.
		/// </summary>
		private Subscription CreateSubscription(FeedInfo fi)
		{
			TreeViewFeedInfo tvfi = fi as TreeViewFeedInfo;
			// Credentials from an OPML outline with a user name come first. A newsgroup address
			// with a user name from the wizard comes next, and anything else gets no credentials.
			if (tvfi != null && tvfi.Username.Length > 0)
				return Subscription.CreateSubscription(fi.XmlUrl, Subscription.CredentialMode.Custom, tvfi.Username, tvfi.Password, tvfi.Domain);
			if (Subscription.IsNNTPSubscription(fi.XmlUrl) && Form.NntpUserName != null && Form.NntpUserName.Length > 0)
				return Subscription.CreateSubscription(fi.XmlUrl, Subscription.CredentialMode.Custom, Form.NntpUserName, Form.NntpPassword, "");
			return Subscription.CreateSubscription(fi.XmlUrl, Subscription.CredentialMode.None, "", "", "");
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblFinish = new System.Windows.Forms.Label();
			this.lbSubscriptions = new System.Windows.Forms.ListBox();
			this.chkUpdateNow = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(292, 23);
			this.titleLabel.Text = "Ready to subscribe";
			// 
			// lblFinish
			// 
			this.lblFinish.Location = new System.Drawing.Point(88, 40);
			this.lblFinish.Name = "lblFinish";
			this.lblFinish.Size = new System.Drawing.Size(390, 30);
			this.lblFinish.TabIndex = 2;
			this.lblFinish.Text = "Click Finish to subscribe to these feeds:";
			// 
			// lbSubscriptions
			// 
			this.lbSubscriptions.Location = new System.Drawing.Point(91, 73);
			this.lbSubscriptions.Name = "lbSubscriptions";
			this.lbSubscriptions.Size = new System.Drawing.Size(387, 173);
			this.lbSubscriptions.TabIndex = 3;
			// 
			// chkUpdateNow
			// 
			this.chkUpdateNow.AutoSize = true;
			this.chkUpdateNow.Checked = true;
			this.chkUpdateNow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkUpdateNow.Location = new System.Drawing.Point(91, 260);
			this.chkUpdateNow.Name = "chkUpdateNow";
			this.chkUpdateNow.TabIndex = 4;
			this.chkUpdateNow.Text = "Get the new feeds' posts now";
			// 
			// wpAddSubscriptionFinish
			// 
			this.Controls.Add(this.chkUpdateNow);
			this.Controls.Add(this.lbSubscriptions);
			this.Controls.Add(this.lblFinish);
			this.Name = "wpAddSubscriptionFinish";
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
