/*
 * Shows the feed-update settings held in ConfigInfo and writes them back. Load copies each setting
 * into its control, and btnOk_Click copies every control back, so Cancel or closing the window
 * leaves ConfigInfo unchanged. The unread-only box is stored inverted as ShowOldItems. The
 * auto-scroll box is enabled only while the status-dialog box is checked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.Dialogs.Options
{
	public class DialogUpdateFeedsOptions : GlobalizedForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.CheckBox chkUpdateOffline;
		private System.Windows.Forms.Label lblMinutes;
		private System.Windows.Forms.NumericUpDown numStartupWait;
		private System.Windows.Forms.CheckBox chkUpdateOnStartup;
		private System.Windows.Forms.PictureBox pictureBox8;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label lblUpdateFeeds;
		private System.Windows.Forms.CheckBox chkAutoScroll;
		private System.Windows.Forms.CheckBox chkShowStatus;
		private System.Windows.Forms.CheckBox chkShowNewItemNotification;
		private System.Windows.Forms.CheckBox chkShowTaskbarIcon;
		private System.Windows.Forms.CheckBox chkRetrieveUnreadOnly;
		private System.Windows.Forms.Label lblNNTPLimit;
		private System.Windows.Forms.NumericUpDown numNNTPPosts;

		public DialogUpdateFeedsOptions()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Each ConfigInfo value must fit its control's range, or setting Value throws.
		/// numStartupWait keeps the default range of 0–100. numNNTPPosts allows 0–1000.
		/// </summary>
		private void DialogUpdateFeedsOptions_Load(object sender, System.EventArgs e)
		{
			this.chkUpdateOnStartup.Checked = ConfigInfo.RetrieveAtStartup;
			this.numStartupWait.Value = ConfigInfo.RetrieveStartupWait;
			this.chkUpdateOffline.Checked = ConfigInfo.RetrieveWhenOffline;
			// The checkbox is the inverse of the stored flag: ShowOldItems = true shows the box
			// unchecked.
			this.chkRetrieveUnreadOnly.Checked = !ConfigInfo.ShowOldItems;
			this.chkShowTaskbarIcon.Checked = ConfigInfo.ShowBusyIcon;
			this.chkShowNewItemNotification.Checked = ConfigInfo.ShowNewMessageNotification;
			this.chkShowStatus.Checked = ConfigInfo.ShowProgress;
			this.chkAutoScroll.Checked = ConfigInfo.ScrollDownloadProgress;
            this.numNNTPPosts.Value = ConfigInfo.MaxNNTPMessages;
			// Setting Checked raises CheckedChanged only when the value changes, so a stored false
			// never runs the handler; this direct call syncs chkAutoScroll.Enabled either way. The
			// handler ignores its arguments, so null is acceptable.
			chkShowStatus_CheckedChanged(null, null);
		}

		/// <summary>
		/// btnOk has DialogResult.OK, so this handler saves the values and the dialog then closes.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			ConfigInfo.RetrieveAtStartup = chkUpdateOnStartup.Checked;
			// The spinner has no decimal places, so the cast drops no fraction.
			ConfigInfo.RetrieveStartupWait = (int) numStartupWait.Value;
			ConfigInfo.RetrieveWhenOffline = chkUpdateOffline.Checked ;
			ConfigInfo.ShowOldItems = !chkRetrieveUnreadOnly.Checked;
			ConfigInfo.ShowBusyIcon = chkShowTaskbarIcon.Checked;
			ConfigInfo.ShowNewMessageNotification = chkShowNewItemNotification.Checked;
			ConfigInfo.ShowProgress = chkShowStatus.Checked;
			ConfigInfo.ScrollDownloadProgress = chkAutoScroll.Checked;
            ConfigInfo.MaxNNTPMessages = (int)numNNTPPosts.Value;
		}

		private void chkShowStatus_CheckedChanged(object sender, System.EventArgs e)
		{
			chkAutoScroll.Enabled = chkShowStatus.Checked;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// InitializeComponent never assigns components, so it can be null here.
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}
		#endregion

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogUpdateFeedsOptions));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.panel4 = new System.Windows.Forms.Panel();
            this.numNNTPPosts = new System.Windows.Forms.NumericUpDown();
            this.lblNNTPLimit = new System.Windows.Forms.Label();
            this.chkAutoScroll = new System.Windows.Forms.CheckBox();
            this.chkShowStatus = new System.Windows.Forms.CheckBox();
            this.chkShowNewItemNotification = new System.Windows.Forms.CheckBox();
            this.chkShowTaskbarIcon = new System.Windows.Forms.CheckBox();
            this.chkRetrieveUnreadOnly = new System.Windows.Forms.CheckBox();
            this.chkUpdateOffline = new System.Windows.Forms.CheckBox();
            this.lblMinutes = new System.Windows.Forms.Label();
            this.numStartupWait = new System.Windows.Forms.NumericUpDown();
            this.chkUpdateOnStartup = new System.Windows.Forms.CheckBox();
            this.pictureBox8 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.lblUpdateFeeds = new System.Windows.Forms.Label();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numNNTPPosts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numStartupWait)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(332, 213);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(251, 213);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.numNNTPPosts);
            this.panel4.Controls.Add(this.lblNNTPLimit);
            this.panel4.Controls.Add(this.chkAutoScroll);
            this.panel4.Controls.Add(this.chkShowStatus);
            this.panel4.Controls.Add(this.chkShowNewItemNotification);
            this.panel4.Controls.Add(this.chkShowTaskbarIcon);
            this.panel4.Controls.Add(this.chkRetrieveUnreadOnly);
            this.panel4.Controls.Add(this.chkUpdateOffline);
            this.panel4.Controls.Add(this.lblMinutes);
            this.panel4.Controls.Add(this.numStartupWait);
            this.panel4.Controls.Add(this.chkUpdateOnStartup);
            this.panel4.Controls.Add(this.pictureBox8);
            this.panel4.Controls.Add(this.pictureBox2);
            this.panel4.Controls.Add(this.lblUpdateFeeds);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(419, 206);
            this.panel4.TabIndex = 13;
            // 
            // numNNTPPosts
            // 
            this.numNNTPPosts.Location = new System.Drawing.Point(327, 181);
            this.numNNTPPosts.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numNNTPPosts.Name = "numNNTPPosts";
            this.numNNTPPosts.Size = new System.Drawing.Size(43, 20);
            this.numNNTPPosts.TabIndex = 17;
            // 
            // lblNNTPLimit
            // 
            this.lblNNTPLimit.AutoSize = true;
            this.lblNNTPLimit.Location = new System.Drawing.Point(53, 183);
            this.lblNNTPLimit.Name = "lblNNTPLimit";
            this.lblNNTPLimit.Size = new System.Drawing.Size(265, 13);
            this.lblNNTPLimit.TabIndex = 16;
            this.lblNNTPLimit.Text = "Number of items to download from NNTP Newsgroups:";
            // 
            // chkAutoScroll
            // 
            this.chkAutoScroll.AutoSize = true;
            this.chkAutoScroll.Location = new System.Drawing.Point(78, 160);
            this.chkAutoScroll.Name = "chkAutoScroll";
            this.chkAutoScroll.Size = new System.Drawing.Size(182, 17);
            this.chkAutoScroll.TabIndex = 15;
            this.chkAutoScroll.Text = "Automatically scroll update status";
            this.chkAutoScroll.UseVisualStyleBackColor = true;
            // 
            // chkShowStatus
            // 
            this.chkShowStatus.AutoSize = true;
            this.chkShowStatus.Location = new System.Drawing.Point(56, 139);
            this.chkShowStatus.Name = "chkShowStatus";
            this.chkShowStatus.Size = new System.Drawing.Size(217, 17);
            this.chkShowStatus.TabIndex = 14;
            this.chkShowStatus.Text = "Show status dialog when updating feeds";
            this.chkShowStatus.UseVisualStyleBackColor = true;
            this.chkShowStatus.CheckedChanged += new System.EventHandler(this.chkShowStatus_CheckedChanged);
            // 
            // chkShowNewItemNotification
            // 
            this.chkShowNewItemNotification.AutoSize = true;
            this.chkShowNewItemNotification.Location = new System.Drawing.Point(56, 116);
            this.chkShowNewItemNotification.Name = "chkShowNewItemNotification";
            this.chkShowNewItemNotification.Size = new System.Drawing.Size(157, 17);
            this.chkShowNewItemNotification.TabIndex = 13;
            this.chkShowNewItemNotification.Text = "Show new items notification";
            this.chkShowNewItemNotification.UseVisualStyleBackColor = true;
            // 
            // chkShowTaskbarIcon
            // 
            this.chkShowTaskbarIcon.AutoSize = true;
            this.chkShowTaskbarIcon.Location = new System.Drawing.Point(56, 93);
            this.chkShowTaskbarIcon.Name = "chkShowTaskbarIcon";
            this.chkShowTaskbarIcon.Size = new System.Drawing.Size(216, 17);
            this.chkShowTaskbarIcon.TabIndex = 12;
            this.chkShowTaskbarIcon.Text = "Show taskbar icon when updating feeds";
            this.chkShowTaskbarIcon.UseVisualStyleBackColor = true;
            // 
            // chkRetrieveUnreadOnly
            // 
            this.chkRetrieveUnreadOnly.AutoSize = true;
            this.chkRetrieveUnreadOnly.Location = new System.Drawing.Point(56, 70);
            this.chkRetrieveUnreadOnly.Name = "chkRetrieveUnreadOnly";
            this.chkRetrieveUnreadOnly.Size = new System.Drawing.Size(148, 17);
            this.chkRetrieveUnreadOnly.TabIndex = 11;
            this.chkRetrieveUnreadOnly.Text = "Only retrieve unread items";
            this.chkRetrieveUnreadOnly.UseVisualStyleBackColor = true;
            // 
            // chkUpdateOffline
            // 
            this.chkUpdateOffline.AutoSize = true;
            this.chkUpdateOffline.Location = new System.Drawing.Point(56, 47);
            this.chkUpdateOffline.Name = "chkUpdateOffline";
            this.chkUpdateOffline.Size = new System.Drawing.Size(263, 17);
            this.chkUpdateOffline.TabIndex = 10;
            this.chkUpdateOffline.Text = "Automatically update feeds when Outlook is offline";
            this.chkUpdateOffline.UseVisualStyleBackColor = true;
            // 
            // lblMinutes
            // 
            this.lblMinutes.AutoSize = true;
            this.lblMinutes.Location = new System.Drawing.Point(362, 26);
            this.lblMinutes.Name = "lblMinutes";
            this.lblMinutes.Size = new System.Drawing.Size(43, 13);
            this.lblMinutes.TabIndex = 9;
            this.lblMinutes.Text = "minutes";
            // 
            // numStartupWait
            // 
            this.numStartupWait.Location = new System.Drawing.Point(313, 24);
            this.numStartupWait.Name = "numStartupWait";
            this.numStartupWait.Size = new System.Drawing.Size(43, 20);
            this.numStartupWait.TabIndex = 8;
            // 
            // chkUpdateOnStartup
            // 
            this.chkUpdateOnStartup.AutoSize = true;
            this.chkUpdateOnStartup.Location = new System.Drawing.Point(56, 25);
            this.chkUpdateOnStartup.Name = "chkUpdateOnStartup";
            this.chkUpdateOnStartup.Size = new System.Drawing.Size(246, 17);
            this.chkUpdateOnStartup.TabIndex = 6;
            this.chkUpdateOnStartup.Text = "Update subscriptions when Outlook starts after";
            this.chkUpdateOnStartup.UseVisualStyleBackColor = true;
            // 
            // pictureBox8
            // 
            this.pictureBox8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox8.BackColor = System.Drawing.Color.DarkGray;
            this.pictureBox8.Location = new System.Drawing.Point(120, 11);
            this.pictureBox8.Name = "pictureBox8";
            this.pictureBox8.Size = new System.Drawing.Size(292, 1);
            this.pictureBox8.TabIndex = 5;
            this.pictureBox8.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(18, 25);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(32, 32);
            this.pictureBox2.TabIndex = 4;
            this.pictureBox2.TabStop = false;
            // 
            // lblUpdateFeeds
            // 
            this.lblUpdateFeeds.AutoSize = true;
            this.lblUpdateFeeds.Location = new System.Drawing.Point(6, 5);
            this.lblUpdateFeeds.Name = "lblUpdateFeeds";
            this.lblUpdateFeeds.Size = new System.Drawing.Size(108, 13);
            this.lblUpdateFeeds.TabIndex = 0;
            this.lblUpdateFeeds.Text = "Update Subscriptions";
            // 
            // DialogUpdateFeedsOptions
            // 
            this.ClientSize = new System.Drawing.Size(419, 248);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogUpdateFeedsOptions";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Update Feeds Options";
            this.Load += new System.EventHandler(this.DialogUpdateFeedsOptions_Load);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numNNTPPosts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numStartupWait)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
