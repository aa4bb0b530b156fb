/*
 * Collects the address of a feed for the Add Subscriptions wizard and turns it into FeedInfo
 * entries in the NewFeeds list owned by the hosting WizardFormAddSubscriptions. OnSetActive
 * empties that list each time the page is shown, and OnWizardNext fills it. With verification on,
 * DetermineUrlType decides whether the text is a feed or a page with auto-discovered feeds. With
 * verification off, the text is added unchecked. Preview opens the typed address in a dialog
 * without touching the list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.WizardAddSubscriptions {
	/// <summary>
	/// This page of the Add Subscriptions Wizard takes the URL of the feed to subscribe to.
	/// </summary>
	public class wpAddSubscriptionEnterUrl : SelreLix.WizardBase.ExtWizardPage {
		#region ArrayLists

		/// <summary>
		/// Casts the host wizard, so this page works only inside a WizardFormAddSubscriptions; any
		/// other host makes the cast throw InvalidCastException.
		/// </summary>
		protected System.Collections.ArrayList NewFeedInfos {
			get { return ((WizardFormAddSubscriptions)this.Wizard).NewFeeds; }
		}

		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lblEnterUrl;
		private System.Windows.Forms.TextBox txtUrl;
		private System.Windows.Forms.Button btnPreview;
		private System.Windows.Forms.CheckBox chkVerifyFeed;
		private System.Windows.Forms.Label lblEnterHomepage;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(wpAddSubscriptionEnterUrl));
			this.lblEnterUrl = new System.Windows.Forms.Label();
			this.txtUrl = new System.Windows.Forms.TextBox();
			this.btnPreview = new System.Windows.Forms.Button();
			this.chkVerifyFeed = new System.Windows.Forms.CheckBox();
			this.lblEnterHomepage = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(292, 26);
			this.titleLabel.Text = "Subscribe to a feed";
			// 
			// lblEnterUrl
			// 
			this.lblEnterUrl.AutoSize = true;
			this.lblEnterUrl.Location = new System.Drawing.Point(88, 53);
			this.lblEnterUrl.Name = "lblEnterUrl";
			this.lblEnterUrl.Size = new System.Drawing.Size(155, 13);
			this.lblEnterUrl.TabIndex = 2;
			this.lblEnterUrl.Text = "Enter the feed\'s URL (address):";
			// 
			// txtUrl
			// 
			this.txtUrl.Location = new System.Drawing.Point(91, 69);
			this.txtUrl.Name = "txtUrl";
			this.txtUrl.Size = new System.Drawing.Size(272, 20);
			this.txtUrl.TabIndex = 3;
			this.txtUrl.Text = "http://";
			// 
			// btnPreview
			// 
			this.btnPreview.Image = ((System.Drawing.Image)(resources.GetObject("btnPreview.Image")));
			this.btnPreview.Location = new System.Drawing.Point(369, 67);
			this.btnPreview.Name = "btnPreview";
			this.btnPreview.Size = new System.Drawing.Size(94, 23);
			this.btnPreview.TabIndex = 5;
			this.btnPreview.Text = "Preview";
			this.btnPreview.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnPreview.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnPreview.UseVisualStyleBackColor = true;
			this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
			// 
			// chkVerifyFeed
			// 
			this.chkVerifyFeed.AutoSize = true;
			this.chkVerifyFeed.Checked = true;
			this.chkVerifyFeed.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkVerifyFeed.Location = new System.Drawing.Point(91, 146);
			this.chkVerifyFeed.Name = "chkVerifyFeed";
			this.chkVerifyFeed.Size = new System.Drawing.Size(184, 17);
			this.chkVerifyFeed.TabIndex = 6;
			this.chkVerifyFeed.Text = "Verify this feed before subscribing";
			this.chkVerifyFeed.UseVisualStyleBackColor = true;
			// 
			// lblEnterHomepage
			// 
			this.lblEnterHomepage.Location = new System.Drawing.Point(88, 94);
			this.lblEnterHomepage.Name = "lblEnterHomepage";
			this.lblEnterHomepage.Size = new System.Drawing.Size(375, 30);
			this.lblEnterHomepage.TabIndex = 4;
			this.lblEnterHomepage.Text = "If you don\'t know the URL of the feed, enter the address of the web sites homepag" +
				"e and Inbox will look for the feed.";
			// 
			// wpAddSubscriptionEnterUrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.chkVerifyFeed);
			this.Controls.Add(this.txtUrl);
			this.Controls.Add(this.lblEnterUrl);
			this.Controls.Add(this.btnPreview);
			this.Controls.Add(this.lblEnterHomepage);
			this.Name = "wpAddSubscriptionEnterUrl";
			this.Controls.SetChildIndex(this.lblEnterHomepage, 0);
			this.Controls.SetChildIndex(this.btnPreview, 0);
			this.Controls.SetChildIndex(this.lblEnterUrl, 0);
			this.Controls.SetChildIndex(this.txtUrl, 0);
			this.Controls.SetChildIndex(this.chkVerifyFeed, 0);
			this.Controls.SetChildIndex(this.watermarkPicture, 0);
			this.Controls.SetChildIndex(this.titleLabel, 0);
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// Create the wizard page.
		/// </summary>
		public wpAddSubscriptionEnterUrl() {
			// Required for Windows Form Designer support
			InitializeComponent();
		}

		/// <summary>
		/// Setup the wizard's buttons.
		/// </summary>
		/// <returns></returns>
		protected internal override bool OnSetActive() {
			// Perform the base class's OnSetActive first.
			if (!base.OnSetActive()) {
				return false; // something went bad, return
			}

			// Empties the list on every activation, so going Back and then Next again does not
			// keep entries from an earlier attempt.
			this.NewFeedInfos.Clear();

			// Setup the wizard buttons.
			this.Wizard.SetWizardButtons(SelreLix.WizardBase.WizardButton.Back
				| SelreLix.WizardBase.WizardButton.Next
				);

			// Return true to allow activation.
			return true;
		}

		protected internal override string OnWizardNext() {
			string nextPage = "wpAddSubscriptionSelectFolders";

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			try {
				SelreLix.FindFeedsService.FeedInfo feedInfo = new SelreLix.FindFeedsService.FeedInfo();
				feedInfo.XmlUrl = this.txtUrl.Text;

				if (this.chkVerifyFeed.Checked == true) {
					bool feedValid = false;

					// Classifies the typed text as a feed, a page listing auto-discovered feeds,
					// or something else; any other result leaves feedValid false.
					SelreLix.UtilWeb.DetermineUrlType urlType = new SelreLix.UtilWeb.DetermineUrlType(this.txtUrl.Text);
					if (urlType.DeterminedType == SelreLix.UtilWeb.UrlType.Feed) {
						feedValid = true;

						feedInfo.Title = urlType.FeedTitle;
						this.NewFeedInfos.Add(feedInfo);
					} else if (urlType.DeterminedType == SelreLix.UtilWeb.UrlType.AutoDiscoveredFeeds) {
						// Candidates are tried in order, and the empty catch skips any whose
						// document fails to load. The first that loads is added and ends the loop,
						// so at most one feed is added here.
						foreach (string discoveredFeed in urlType.AutoDiscoveredFeeds) {
							try {
								GarbeBex.Syndication.RssDocument doc = SelreLix.RssUtils.GetRssDocument(discoveredFeed);

								// Replaces the typed page address with the discovered feed
								// address, so only the feed's own URL is stored in this branch.
								feedInfo.XmlUrl = discoveredFeed;
								feedInfo.Title = doc.Channel.Title;
								this.NewFeedInfos.Add(feedInfo);

								feedValid = true;
								break;
							} catch { }
						}
					}

					// no valid feed found, display error
					if (feedValid == false) {
						this.MsgBox("InvalidFeed",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning,
							this.txtUrl.Text);
						// With no feed added, the folder-selection page name is dropped and null
						// is returned instead.
						nextPage = null;
					}
				} else {
					// bypass validating the feed
					feedInfo.Title = this.txtUrl.Text;
					this.NewFeedInfos.Add(feedInfo);
				}
			} catch (Exception ex) {
				// Any exception during verification gives the same warning as an invalid feed, and
				// is also logged.
				this.MsgBox("InvalidFeed",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning,
					this.txtUrl.Text);
				nextPage = null;

				SelreLix.Util.Logger.Error("wpAddSubscriptionEnterUrl.OnWizardNext: ", ex);
			} finally {
				// Runs on every path, so the wait cursor set above is reset even when verification
				// throws.
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}

			return nextPage;
		}

		private void btnPreview_Click(object sender, System.EventArgs e) {
			SelreLix.FindFeedsService.FeedInfo feedInfo = new SelreLix.FindFeedsService.FeedInfo();
			feedInfo.XmlUrl = this.txtUrl.Text;
			feedInfo.SubscriberCount = -1;
			SelreLix.Dialogs.DialogFeedPreview preview = new SelreLix.Dialogs.DialogFeedPreview(feedInfo, false);
			preview.ShowDialog();
		}
	}
}
