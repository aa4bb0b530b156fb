/*
 * Collects how a returning user's subscriptions should be synced and where their folders go, then
 * runs that sync on Next. The recommended-settings box locks the option panel to Merge with
 * automatic folders. Clearing it unlocks the sync choice, and clearing the auto-create box in turn
 * unlocks the folder pickers. Each picker hands the choice to the post manager and only shows the
 * resulting path. On Next the radio buttons become a sync mode, and the subscription manager
 * writes its list and then syncs; a failure is logged and reported, and no next page is named.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelreLix.WizardBase;
using SelreLix;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix.WizardWelcome
{
    /// <summary>
    /// Sync options page for a returning user, after signing in. The base folders are set as
    /// they are picked; Next runs the manual sync in the chosen mode and leads to wpWelcomeFinish.
    /// </summary>
    public class wpWelcomeExistingUserConfigure : ExtWizardPage
    {
        private System.ComponentModel.IContainer components = null;
        private Panel pnlOptions;
        private GroupBox gbSubscriptionOptions;
        private RadioButton rbMerge;
        private RadioButton rbReplaceOnline;
        private RadioButton rbReplaceLocal;
        private GroupBox gbFolderOptions;
        private Button btnSelectClipFolder;
        private TextBox txtBaseClipFolder;
        private Button btnSelectNewsFolder;
        private TextBox txtBaseNewsFolder;
        private Label lblBaseClipplingFolder;
        private Label lblBaseNewsFolder;
        private CheckBox chkAutoCreateFolders;
        private CheckBox chkRecommendedSettings;

        public wpWelcomeExistingUserConfigure()
        {
            this.InitializeComponent();
        }

        protected internal override bool OnSetActive()
        {
            if (!base.OnSetActive())
                return false;

            // Nothing is reset on activation, so choices made earlier remain when the user comes
            // back.
            Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Next);
            return true;
        }

        protected internal override string OnWizardNext()
        {
            // Replace-local maps to ReplaceLocalWithOnline and replace-online to
            // ReplaceOnlineWithLocal; with neither checked the mode falls back to Merge.
            ManualSyncMode mode = rbReplaceLocal.Checked ? ManualSyncMode.ReplaceLocalWithOnline
                : rbReplaceOnline.Checked ? ManualSyncMode.ReplaceOnlineWithLocal : ManualSyncMode.Merge;
            // The wait cursor covers the write and the sync, and the finally block restores it on
            // success and failure alike.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                SelreLix.Aggregator.SubscriptionManager subs = ((WizardFormWelcome)Wizard).welcomeWizardOptions.inboxSubs;
                // The manual sync sends the local list from its file, which a new computer has not written yet.
                subs.WriteToOPML();
                // The third argument is the inverse of the auto-create box, so it is true only
                // when the user chose to pick folders.
                subs.DoManualSync(mode, true, !chkAutoCreateFolders.Checked);
            }
            catch (Exception ex)
            {
                SelreLix.Util.Logger.Error("wpWelcomeExistingUserConfigure.OnWizardNext: ", ex);
                // The exception's message is passed along with the SyncFailed text, and null is
                // returned so wpWelcomeFinish is not reached.
                MsgBox("SyncFailed", MessageBoxButtons.OK, MessageBoxIcon.Hand, ex.Message);
                return null;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            return "wpWelcomeFinish";
        }

        private void btnSelectNewsFolder_Click(object sender, EventArgs e)
        {
            PickFolder(txtBaseNewsFolder, FolderInfo.FolderType.NewsFolder);
        }

        private void btnSelectClipFolder_Click(object sender, EventArgs e)
        {
            PickFolder(txtBaseClipFolder, FolderInfo.FolderType.ClipFolder);
        }

        /// <summary>
        /// PostManager.UserChangeFolder picks the base folder and watches it at once; the box shows the base folder then set.
        /// </summary>
        private void PickFolder(TextBox box, FolderInfo.FolderType folderType)
        {
            PostManager postManager = ((WizardFormWelcome)Wizard).welcomeWizardOptions.inboxSubs.connect.postManager;
            postManager.UserChangeFolder(folderType);
            // The folder is read back from the post manager after the call; if it is null, the box
            // keeps its previous text.
            Outlook.MAPIFolder folder = folderType == FolderInfo.FolderType.NewsFolder ? postManager.NewsFolder : postManager.ClipFolder;
            if (folder != null)
                box.Text = folder.FolderPath;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The title and both button captions are looked up through _C when the page loads,
            // replacing the designer text.
            this.titleLabel.Text = this._C("titleLabel", "wpWelcomeStart");
            this.btnSelectClipFolder.Text = _C("btnSelect");
            this.btnSelectNewsFolder.Text = _C("btnSelect");

        }

        private void chkRecommendedSettings_CheckedChanged(object sender, EventArgs e)
        {
            // InitializeComponent sets this box checked and the panel disabled before wiring the
            // handler, so the starting state already matches what this handler produces.
            this.pnlOptions.Enabled = !chkRecommendedSettings.Checked;
            if (chkRecommendedSettings.Checked)
            {
                rbMerge.Checked = true;                
                // Setting this box raises its own CheckedChanged handler, which disables the
                // folder pickers; unchecking recommended settings leaves the earlier choices in
                // place.
                chkAutoCreateFolders.Checked = true;
            }
        }

        private void chkAutoCreateFolders_CheckedChanged(object sender, EventArgs e)
        {
            // The folder labels, read-only boxes and select buttons are usable only while
            // automatic folder creation is off.
            this.lblBaseClipplingFolder.Enabled = !this.chkAutoCreateFolders.Checked;
            this.lblBaseNewsFolder.Enabled = !this.chkAutoCreateFolders.Checked;
            this.txtBaseNewsFolder.Enabled = !this.chkAutoCreateFolders.Checked;
            this.txtBaseClipFolder.Enabled = !this.chkAutoCreateFolders.Checked;
            this.btnSelectNewsFolder.Enabled = !this.chkAutoCreateFolders.Checked;
            this.btnSelectClipFolder.Enabled = !this.chkAutoCreateFolders.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlOptions = new System.Windows.Forms.Panel();
            this.gbSubscriptionOptions = new System.Windows.Forms.GroupBox();
            this.rbMerge = new System.Windows.Forms.RadioButton();
            this.rbReplaceOnline = new System.Windows.Forms.RadioButton();
            this.rbReplaceLocal = new System.Windows.Forms.RadioButton();
            this.gbFolderOptions = new System.Windows.Forms.GroupBox();
            this.btnSelectClipFolder = new System.Windows.Forms.Button();
            this.txtBaseClipFolder = new System.Windows.Forms.TextBox();
            this.btnSelectNewsFolder = new System.Windows.Forms.Button();
            this.txtBaseNewsFolder = new System.Windows.Forms.TextBox();
            this.lblBaseClipplingFolder = new System.Windows.Forms.Label();
            this.lblBaseNewsFolder = new System.Windows.Forms.Label();
            this.chkAutoCreateFolders = new System.Windows.Forms.CheckBox();
            this.chkRecommendedSettings = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
            this.pnlOptions.SuspendLayout();
            this.gbSubscriptionOptions.SuspendLayout();
            this.gbFolderOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Size = new System.Drawing.Size(292, 21);
            this.titleLabel.Text = "Configure Sync";
            // 
            // pnlOptions
            // 
            this.pnlOptions.Controls.Add(this.gbFolderOptions);
            this.pnlOptions.Controls.Add(this.gbSubscriptionOptions);
            this.pnlOptions.Enabled = false;
            this.pnlOptions.Location = new System.Drawing.Point(87, 75);
            this.pnlOptions.Name = "pnlOptions";
            this.pnlOptions.Size = new System.Drawing.Size(418, 238);
            this.pnlOptions.TabIndex = 4;
            // 
            // gbSubscriptionOptions
            // 
            this.gbSubscriptionOptions.Controls.Add(this.rbMerge);
            this.gbSubscriptionOptions.Controls.Add(this.rbReplaceOnline);
            this.gbSubscriptionOptions.Controls.Add(this.rbReplaceLocal);
            this.gbSubscriptionOptions.Location = new System.Drawing.Point(3, 3);
            this.gbSubscriptionOptions.Name = "gbSubscriptionOptions";
            this.gbSubscriptionOptions.Size = new System.Drawing.Size(403, 89);
            this.gbSubscriptionOptions.TabIndex = 4;
            this.gbSubscriptionOptions.TabStop = false;
            this.gbSubscriptionOptions.Text = "Subscription Options";
            // 
            // rbMerge
            // 
            this.rbMerge.AutoSize = true;
            this.rbMerge.Checked = true;
            this.rbMerge.Location = new System.Drawing.Point(14, 19);
            this.rbMerge.Name = "rbMerge";
            this.rbMerge.Size = new System.Drawing.Size(135, 17);
            this.rbMerge.TabIndex = 0;
            this.rbMerge.TabStop = true;
            this.rbMerge.Text = "Merge my subscriptions";
            this.rbMerge.UseVisualStyleBackColor = true;
            // 
            // rbReplaceOnline
            // 
            this.rbReplaceOnline.AutoSize = true;
            this.rbReplaceOnline.Location = new System.Drawing.Point(14, 65);
            this.rbReplaceOnline.Name = "rbReplaceOnline";
            this.rbReplaceOnline.Size = new System.Drawing.Size(234, 17);
            this.rbReplaceOnline.TabIndex = 2;
            this.rbReplaceOnline.Text = "Replace my GarbeBex Online subscriptions";
            this.rbReplaceOnline.UseVisualStyleBackColor = true;
            // 
            // rbReplaceLocal
            // 
            this.rbReplaceLocal.AutoSize = true;
            this.rbReplaceLocal.Location = new System.Drawing.Point(14, 42);
            this.rbReplaceLocal.Name = "rbReplaceLocal";
            this.rbReplaceLocal.Size = new System.Drawing.Size(174, 17);
            this.rbReplaceLocal.TabIndex = 1;
            this.rbReplaceLocal.Text = "Replace my Inbox subscriptions";
            this.rbReplaceLocal.UseVisualStyleBackColor = true;
            // 
            // gbFolderOptions
            // 
            this.gbFolderOptions.Controls.Add(this.btnSelectClipFolder);
            this.gbFolderOptions.Controls.Add(this.txtBaseClipFolder);
            this.gbFolderOptions.Controls.Add(this.btnSelectNewsFolder);
            this.gbFolderOptions.Controls.Add(this.txtBaseNewsFolder);
            this.gbFolderOptions.Controls.Add(this.lblBaseClipplingFolder);
            this.gbFolderOptions.Controls.Add(this.lblBaseNewsFolder);
            this.gbFolderOptions.Controls.Add(this.chkAutoCreateFolders);
            this.gbFolderOptions.Location = new System.Drawing.Point(3, 98);
            this.gbFolderOptions.Name = "gbFolderOptions";
            this.gbFolderOptions.Size = new System.Drawing.Size(404, 139);
            this.gbFolderOptions.TabIndex = 5;
            this.gbFolderOptions.TabStop = false;
            this.gbFolderOptions.Text = "Folder Options";
            // 
            // btnSelectClipFolder
            // 
            this.btnSelectClipFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectClipFolder.Enabled = false;
            this.btnSelectClipFolder.Location = new System.Drawing.Point(323, 107);
            this.btnSelectClipFolder.Name = "btnSelectClipFolder";
            this.btnSelectClipFolder.Size = new System.Drawing.Size(75, 23);
            this.btnSelectClipFolder.TabIndex = 13;
            this.btnSelectClipFolder.Text = "Select";
            this.btnSelectClipFolder.UseVisualStyleBackColor = true;
            this.btnSelectClipFolder.Click += new System.EventHandler(this.btnSelectClipFolder_Click);
            // 
            // txtBaseClipFolder
            // 
            this.txtBaseClipFolder.Enabled = false;
            this.txtBaseClipFolder.Location = new System.Drawing.Point(14, 109);
            this.txtBaseClipFolder.Name = "txtBaseClipFolder";
            this.txtBaseClipFolder.ReadOnly = true;
            this.txtBaseClipFolder.Size = new System.Drawing.Size(297, 20);
            this.txtBaseClipFolder.TabIndex = 12;
            // 
            // btnSelectNewsFolder
            // 
            this.btnSelectNewsFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectNewsFolder.Enabled = false;
            this.btnSelectNewsFolder.Location = new System.Drawing.Point(323, 56);
            this.btnSelectNewsFolder.Name = "btnSelectNewsFolder";
            this.btnSelectNewsFolder.Size = new System.Drawing.Size(75, 23);
            this.btnSelectNewsFolder.TabIndex = 11;
            this.btnSelectNewsFolder.Text = "Select";
            this.btnSelectNewsFolder.UseVisualStyleBackColor = true;
            this.btnSelectNewsFolder.Click += new System.EventHandler(this.btnSelectNewsFolder_Click);
            // 
            // txtBaseNewsFolder
            // 
            this.txtBaseNewsFolder.Enabled = false;
            this.txtBaseNewsFolder.Location = new System.Drawing.Point(14, 58);
            this.txtBaseNewsFolder.Name = "txtBaseNewsFolder";
            this.txtBaseNewsFolder.ReadOnly = true;
            this.txtBaseNewsFolder.Size = new System.Drawing.Size(297, 20);
            this.txtBaseNewsFolder.TabIndex = 3;
            // 
            // lblBaseClipplingFolder
            // 
            this.lblBaseClipplingFolder.AutoSize = true;
            this.lblBaseClipplingFolder.Enabled = false;
            this.lblBaseClipplingFolder.Location = new System.Drawing.Point(11, 88);
            this.lblBaseClipplingFolder.Name = "lblBaseClipplingFolder";
            this.lblBaseClipplingFolder.Size = new System.Drawing.Size(106, 13);
            this.lblBaseClipplingFolder.TabIndex = 2;
            this.lblBaseClipplingFolder.Text = "Base Clipping Folder:";
            // 
            // lblBaseNewsFolder
            // 
            this.lblBaseNewsFolder.AutoSize = true;
            this.lblBaseNewsFolder.Enabled = false;
            this.lblBaseNewsFolder.Location = new System.Drawing.Point(11, 42);
            this.lblBaseNewsFolder.Name = "lblBaseNewsFolder";
            this.lblBaseNewsFolder.Size = new System.Drawing.Size(96, 13);
            this.lblBaseNewsFolder.TabIndex = 1;
            this.lblBaseNewsFolder.Text = "Base News Folder:";
            // 
            // chkAutoCreateFolders
            // 
            this.chkAutoCreateFolders.AutoSize = true;
            this.chkAutoCreateFolders.Checked = true;
            this.chkAutoCreateFolders.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoCreateFolders.Location = new System.Drawing.Point(14, 19);
            this.chkAutoCreateFolders.Name = "chkAutoCreateFolders";
            this.chkAutoCreateFolders.Size = new System.Drawing.Size(171, 17);
            this.chkAutoCreateFolders.TabIndex = 0;
            this.chkAutoCreateFolders.Text = "Automatically create my folders";
            this.chkAutoCreateFolders.UseVisualStyleBackColor = true;
            this.chkAutoCreateFolders.CheckedChanged += new System.EventHandler(this.chkAutoCreateFolders_CheckedChanged);
            // 
            // chkRecommendedSettings
            // 
            this.chkRecommendedSettings.AutoSize = true;
            this.chkRecommendedSettings.Checked = true;
            this.chkRecommendedSettings.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkRecommendedSettings.Location = new System.Drawing.Point(91, 55);
            this.chkRecommendedSettings.Name = "chkRecommendedSettings";
            this.chkRecommendedSettings.Size = new System.Drawing.Size(154, 17);
            this.chkRecommendedSettings.TabIndex = 5;
            this.chkRecommendedSettings.Text = "Use recommended settings";
            this.chkRecommendedSettings.UseVisualStyleBackColor = true;
            this.chkRecommendedSettings.CheckedChanged += new System.EventHandler(this.chkRecommendedSettings_CheckedChanged);
            // 
            // wpWelcomeExistingUserConfigure
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkRecommendedSettings);
            this.Controls.Add(this.pnlOptions);
            this.Name = "wpWelcomeExistingUserConfigure";
            this.Controls.SetChildIndex(this.watermarkPicture, 0);
            this.Controls.SetChildIndex(this.titleLabel, 0);
            this.Controls.SetChildIndex(this.pnlOptions, 0);
            this.Controls.SetChildIndex(this.chkRecommendedSettings, 0);
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
            this.pnlOptions.ResumeLayout(false);
            this.gbSubscriptionOptions.ResumeLayout(false);
            this.gbSubscriptionOptions.PerformLayout();
            this.gbFolderOptions.ResumeLayout(false);
            this.gbFolderOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
