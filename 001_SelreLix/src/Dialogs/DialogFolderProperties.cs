/*
 * Edits the properties of one or more selected Outlook folders: for news folders, whether the
 * web-view page shows; for clip folders, whether clippings are shared as an RSS feed. The
 * constructor fixes the folder type and hides the panel that does not apply, and Load fills the
 * controls from the selected tree nodes, whose Tag holds the MAPIFolder. OK writes renames and
 * web-view settings straight to the folders, but queues clip folders whose sharing flag changes
 * for a web-service call on a worker thread. Callers read the outcome through DialogResult (Abort
 * means the feed should be emailed) and the public properties.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using Microsoft.Office.Interop.Outlook;
using SelreLix.Aggregator;
using SelreLix.Dialogs.Options;

namespace SelreLix.Dialogs
{
	public class DialogFolderProperties : GlobalizedForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.PictureBox pictureBox8;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label lblFolderSettings;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Panel pnlClipFolder;
        private System.Windows.Forms.Label lblFolderName;
        private System.Windows.Forms.TextBox txtFolderName;
        private System.Windows.Forms.CheckBox chkPublic;
        private System.Windows.Forms.Panel pnlNewsFolder;
        private System.Windows.Forms.CheckBox chkShowNewsPage;
		private LinkLabel lnkEmail;
		private Label lblDivider2;
		private Label lblDivider;
		private LinkLabel lnkCopy;
		private LinkLabel lnkView;
        public enum FOLDER_TYPE { NEWS_FOLDER, CLIP_FOLDER };
        /// <summary>
        /// Set once in the constructor; every later branch between the news and clip behaviour
        /// reads it.
        /// </summary>
        private FOLDER_TYPE folderType;
        /// <summary>
        /// Selected tree nodes; each node's Tag is cast to MAPIFolder, and with more than one node
        /// the name box becomes read-only.
        /// </summary>
        private ArrayList alFolders;
        private Connect inboxConnect;
        private string oldName;
        /// <summary>
        /// Sync record of the most recently looked-up clip folder, overwritten by Load and by each
        /// loop pass in btnOk_Click. The link handlers and the completion step read whatever it
        /// holds last.
        /// </summary>
        private InboxFolderInfo inboxFolderInfo;
        /// <summary>
        /// Sync records whose sharing flag must change, filled in btnOk_Click and walked by
        /// UpdatePublicSettings on the worker thread.
        /// </summary>
        private ArrayList alUpdateClipFolders;
        private DialogStatus dlgStatus;
        private delegate void OnUpdateGarbeBexComplete();
        /// <summary>
        /// Outputs for the caller, set only when a feed was shown after sharing or the Email link
        /// closed the dialog.
        /// </summary>
        string newClippingsRssUrl;
        string newClippingsRssName;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Builds the control tree. btnCancel closes with Cancel on its own, while btnOk runs
        /// btnOk_Click and sets the result itself. The clip panel starts at y=52 and is 25 high,
        /// and the news panel below it at y=78 is 24 high, which the constructor's resizing depends
        /// on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogFolderProperties));
            this.pictureBox8 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.lblFolderSettings = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.pnlClipFolder = new System.Windows.Forms.Panel();
			this.lnkEmail = new System.Windows.Forms.LinkLabel();
			this.lblDivider2 = new System.Windows.Forms.Label();
			this.lblDivider = new System.Windows.Forms.Label();
			this.lnkCopy = new System.Windows.Forms.LinkLabel();
			this.lnkView = new System.Windows.Forms.LinkLabel();
            this.chkPublic = new System.Windows.Forms.CheckBox();
            this.lblFolderName = new System.Windows.Forms.Label();
            this.txtFolderName = new System.Windows.Forms.TextBox();
            this.pnlNewsFolder = new System.Windows.Forms.Panel();
            this.chkShowNewsPage = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.pnlClipFolder.SuspendLayout();
            this.pnlNewsFolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox8
            // 
            this.pictureBox8.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pictureBox8.BackColor = System.Drawing.Color.DarkGray;
            this.pictureBox8.Location = new System.Drawing.Point(99, 16);
            this.pictureBox8.Name = "pictureBox8";
            this.pictureBox8.Size = new System.Drawing.Size(291, 1);
            this.pictureBox8.TabIndex = 12;
            this.pictureBox8.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(11, 31);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(32, 32);
            this.pictureBox2.TabIndex = 11;
            this.pictureBox2.TabStop = false;
            // 
            // lblFolderSettings
            // 
            this.lblFolderSettings.AutoSize = true;
            this.lblFolderSettings.Location = new System.Drawing.Point(8, 9);
            this.lblFolderSettings.Name = "lblFolderSettings";
            this.lblFolderSettings.Size = new System.Drawing.Size(77, 13);
            this.lblFolderSettings.TabIndex = 10;
            this.lblFolderSettings.Text = "Folder Settings";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(309, 111);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(228, 111);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 14;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // pnlClipFolder
            // 
			this.pnlClipFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlClipFolder.Controls.Add(this.lnkEmail);
			this.pnlClipFolder.Controls.Add(this.lblDivider2);
			this.pnlClipFolder.Controls.Add(this.lblDivider);
			this.pnlClipFolder.Controls.Add(this.lnkCopy);
			this.pnlClipFolder.Controls.Add(this.lnkView);
			this.pnlClipFolder.Controls.Add(this.chkPublic);
			this.pnlClipFolder.Location = new System.Drawing.Point(49, 52);
			this.pnlClipFolder.Name = "pnlClipFolder";
            this.pnlClipFolder.Size = new System.Drawing.Size(346, 25);
			this.pnlClipFolder.TabIndex = 15;
			// 
			// lnkEmail
			// 
			this.lnkEmail.AutoSize = true;
			this.lnkEmail.Location = new System.Drawing.Point(298, 6);
			this.lnkEmail.Name = "lnkEmail";
			this.lnkEmail.Size = new System.Drawing.Size(32, 13);
			this.lnkEmail.TabIndex = 27;
			this.lnkEmail.TabStop = true;
			this.lnkEmail.Text = "Email";
			this.lnkEmail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkEmail_LinkClicked);
			// 
			// lblDivider2
			// 
			this.lblDivider2.AutoSize = true;
			this.lblDivider2.Location = new System.Drawing.Point(286, 6);
			this.lblDivider2.Name = "lblDivider2";
			this.lblDivider2.Size = new System.Drawing.Size(9, 13);
			this.lblDivider2.TabIndex = 26;
			this.lblDivider2.Text = "|";
			// 
			// lblDivider
			// 
			this.lblDivider.AutoSize = true;
			this.lblDivider.Location = new System.Drawing.Point(242, 6);
			this.lblDivider.Name = "lblDivider";
			this.lblDivider.Size = new System.Drawing.Size(9, 13);
			this.lblDivider.TabIndex = 25;
			this.lblDivider.Text = "|";
			// 
			// lnkCopy
			// 
			this.lnkCopy.AutoSize = true;
			this.lnkCopy.Location = new System.Drawing.Point(255, 6);
			this.lnkCopy.Name = "lnkCopy";
			this.lnkCopy.Size = new System.Drawing.Size(31, 13);
			this.lnkCopy.TabIndex = 24;
			this.lnkCopy.TabStop = true;
			this.lnkCopy.Text = "Copy";
			this.lnkCopy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkCopy_LinkClicked);
			// 
			// lnkView
			// 
			this.lnkView.AutoSize = true;
			this.lnkView.Location = new System.Drawing.Point(210, 6);
			this.lnkView.Name = "lnkView";
			this.lnkView.Size = new System.Drawing.Size(30, 13);
			this.lnkView.TabIndex = 23;
			this.lnkView.TabStop = true;
			this.lnkView.Text = "View";
			this.lnkView.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkView_LinkClicked);
			// 
			// chkPublic
			// 
			this.chkPublic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.chkPublic.AutoSize = true;
			this.chkPublic.Location = new System.Drawing.Point(4, 5);
			this.chkPublic.Name = "chkPublic";
			this.chkPublic.Size = new System.Drawing.Size(132, 17);
			this.chkPublic.TabIndex = 22;
			this.chkPublic.Text = "Share as an RSS feed";
			this.chkPublic.UseVisualStyleBackColor = true;
			// 
			// lblFolderName
			// 
			this.lblFolderName.AutoSize = true;
			this.lblFolderName.Location = new System.Drawing.Point(50, 34);
			this.lblFolderName.Name = "lblFolderName";
			this.lblFolderName.Size = new System.Drawing.Size(73, 13);
			this.lblFolderName.TabIndex = 16;
			this.lblFolderName.Text = "Folder Name: ";
			// 
			// txtFolderName
			// 
            this.txtFolderName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtFolderName.Location = new System.Drawing.Point(129, 31);
			this.txtFolderName.Name = "txtFolderName";
			this.txtFolderName.Size = new System.Drawing.Size(255, 20);
			this.txtFolderName.TabIndex = 17;
			// 
			// pnlNewsFolder
			// 
            this.pnlNewsFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlNewsFolder.Controls.Add(this.chkShowNewsPage);
			this.pnlNewsFolder.Location = new System.Drawing.Point(49, 78);
			this.pnlNewsFolder.Name = "pnlNewsFolder";
            this.pnlNewsFolder.Size = new System.Drawing.Size(346, 24);
			this.pnlNewsFolder.TabIndex = 18;
			// 
			// chkShowNewsPage
			// 
			this.chkShowNewsPage.AutoSize = true;
			this.chkShowNewsPage.Location = new System.Drawing.Point(5, 5);
			this.chkShowNewsPage.Name = "chkShowNewsPage";
			this.chkShowNewsPage.Size = new System.Drawing.Size(108, 17);
			this.chkShowNewsPage.TabIndex = 0;
			this.chkShowNewsPage.Text = "Show NewsPage";
			this.chkShowNewsPage.UseVisualStyleBackColor = true;
			// 
			// DialogFolderProperties
			// 
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(396, 146);
			this.Controls.Add(this.pnlNewsFolder);
			this.Controls.Add(this.txtFolderName);
			this.Controls.Add(this.lblFolderName);
			this.Controls.Add(this.pnlClipFolder);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.pictureBox8);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.lblFolderSettings);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogFolderProperties";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Folder Properties";
			this.Load += new System.EventHandler(this.DialogFolderProperties_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.pnlClipFolder.ResumeLayout(false);
			this.pnlClipFolder.PerformLayout();
			this.pnlNewsFolder.ResumeLayout(false);
			this.pnlNewsFolder.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        public string NewFolderName
        {
            // Reads the text box live, so with several folders selected it returns the read-only
            // placeholder set in Load rather than a real name.
            get { return this.txtFolderName.Text; }
        }

        public string NewClippingsRssUrl
        {
            get { return this.newClippingsRssUrl; }
        }

        public string NewClippingsRssName
        {
            get { return this.newClippingsRssName; }
        }

        public DialogFolderProperties(FOLDER_TYPE folderType, ArrayList alFolders, Connect inboxConnect)
		{
            this.folderType = folderType;
			InitializeComponent();
            this.alFolders = alFolders;
            this.inboxConnect = inboxConnect;
            this.alUpdateClipFolders = new ArrayList();

            // Hides the panel that does not apply and shrinks the form by that panel's height. For
            // a clip folder the form loses 24 pixels. For a news folder the news panel moves up to
            // y=52 and the form loses 25 pixels.
            switch (folderType)
            {
                case FOLDER_TYPE.CLIP_FOLDER:
                    pnlNewsFolder.Visible = false;
                    this.Height -= pnlNewsFolder.Height;
                    break;

                case FOLDER_TYPE.NEWS_FOLDER:
                    pnlClipFolder.Visible = false;
                    pnlNewsFolder.Top = pnlClipFolder.Top;
                    this.Height -= pnlClipFolder.Height;
                    break;
            }
		}

        private void DialogFolderProperties_Load(object sender, System.EventArgs e)
        {
			lblDivider2.Text = _C("lblDivider");
            // With several folders selected, each checkbox becomes tri-state: checked if all agree
            // on on, unchecked if all agree on off, indeterminate otherwise.
            if (alFolders.Count > 1)
            {
                this.txtFolderName.ReadOnly = true;
                this.txtFolderName.Text = _S("Multiple");

                if (this.folderType == FOLDER_TYPE.CLIP_FOLDER)
                {
                    // Links stay disabled for a multi-selection because inboxFolderInfo only ends
                    // up holding the last folder's record.
                    this.DisableClippingLinks();

                    int iPublic = 0;
                    int iPrivate = 0;
                    foreach (System.Windows.Forms.TreeNode tn in alFolders)
                    {
                        MAPIFolder f = (MAPIFolder)tn.Tag;
                        // The folder matching postManager.ClipFolder is looked up by a fixed ID;
                        // every other clip folder is looked up by its entry ID.
                        if (f.EntryID.Equals(this.inboxConnect.postManager.ClipFolder.EntryID))
                        {
                            this.inboxFolderInfo = this.inboxConnect.folderMonitor._folderSyncData.GetClipFolderById("0");
                        }
                        else
                        {
                            this.inboxFolderInfo = this.inboxConnect.folderMonitor._folderSyncData.GetClipFolderByEid(f.EntryID);
                        }

                        // Folders without sync info count as neither public nor private. If no
                        // folder has sync info, both counts stay zero and the box shows
                        // indeterminate.
                        if (this.inboxFolderInfo != null)
                        {
                            if (this.inboxFolderInfo.ClippingsPublic)
                            {
                                iPublic++;
                            }
                            else
                            {
                                iPrivate++;
                            }
                        }
                    }

                    // Example: two public folders and one private folder give iPublic=2 and
                    // iPrivate=1, which falls through to Indeterminate.
                    if (iPublic > 0 && iPrivate == 0)
                    {
                        this.chkPublic.Checked = true;
                    }
                    else if (iPublic == 0 && iPrivate > 0)
                    {
                        this.chkPublic.Checked = false;
                    }
                    else
                    {
                        this.chkPublic.CheckState = CheckState.Indeterminate;
                    }
                }
                else
                {
                    int iWebViewOff = 0;
                    int iWebViewOn = 0;
                    foreach (System.Windows.Forms.TreeNode tn in alFolders)
                    {
                        MAPIFolder f = (MAPIFolder)tn.Tag;
                        if (f.WebViewOn)
                        {
                            iWebViewOn++;
                        }
                        else
                        {
                            iWebViewOff++;
                        }
                    }

                    if (iWebViewOn > 0 && iWebViewOff == 0)
                    {
                        this.chkShowNewsPage.CheckState = CheckState.Checked;
                    }
                    else if (iWebViewOn == 0 && iWebViewOff > 0)
                    {
                        this.chkShowNewsPage.CheckState = CheckState.Unchecked;
                    }
                    else
                    {
                        this.chkShowNewsPage.CheckState = CheckState.Indeterminate;
                    }

                }
            }
            else
            {
                // A single selection is assumed here; an empty list would fail on index 0.
                MAPIFolder f = (MAPIFolder)((System.Windows.Forms.TreeNode)alFolders[0]).Tag;
                this.txtFolderName.Text = f.Name;
                // Holds the name as it was before editing.
                this.oldName = txtFolderName.Text;
        
                switch (folderType)
                {
                    case FOLDER_TYPE.NEWS_FOLDER:
                        if (f.WebViewOn) this.chkShowNewsPage.Checked = true;
                        else this.chkShowNewsPage.Checked = false;
                        break;

                    case FOLDER_TYPE.CLIP_FOLDER:
                        if (f.EntryID.Equals(this.inboxConnect.postManager.ClipFolder.EntryID))
                        {
                            this.inboxFolderInfo = this.inboxConnect.folderMonitor._folderSyncData.GetClipFolderById("0");
                        }
                        else
                        {
                            this.inboxFolderInfo = this.inboxConnect.folderMonitor._folderSyncData.GetClipFolderByEid(f.EntryID);
                        }

                        if (this.inboxFolderInfo != null)
                        {
                            this.chkPublic.Checked = this.inboxFolderInfo.ClippingsPublic;

                            // A private folder has no feed URL worth opening, so View, Copy and
                            // Email are turned off.
                            if (!this.inboxFolderInfo.ClippingsPublic)
                            {
                                this.DisableClippingLinks();
                            }
                        }
                        else
                        {
                            // Nor has a folder whose sync info is not found.
                            this.DisableClippingLinks();
                        }
                        break;
                }
            }
        }

		private void btnOk_Click(object sender, System.EventArgs e)
		{
            MAPIFolder folder;
            foreach (System.Windows.Forms.TreeNode tn in this.alFolders)
            {
                folder = (MAPIFolder)tn.Tag;
                if (folder != null)
                {
                    // Only a single selection can be renamed. The old COM reference is released,
                    // the folder is fetched again by its saved entry ID, and the fresh object
                    // replaces the node's Tag so the settings below apply to it.
                    if (this.alFolders.Count == 1)
                    {
                        string entryId = folder.EntryID;
                        folder.Name = this.txtFolderName.Text;

                        NGUtils.ReleaseComObject(folder);
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        folder = this.inboxConnect.postManager.GetFolderFromEID(entryId, false);
                        tn.Tag = folder;
                    }

                    switch (this.folderType)
                    {
                        case FOLDER_TYPE.NEWS_FOLDER:
                            // An indeterminate box leaves every folder's WebViewOn as it was.
                            // Checked sets it, and the main news folder gets a computed page URL
                            // while the others share one fixed path.
                            if (this.chkShowNewsPage.CheckState == CheckState.Checked)
                            {
                                if (folder.EntryID.Equals(ConfigInfo.NewsFolderEntryID))
                                {
                                    folder.WebViewURL = ConfigInfo.GetNewsPageUrl(this.inboxConnect.postManager);
                                }
                                else
                                {
                                    folder.WebViewURL = ConfigInfo.SingleFolderNewsPagePath;
                                }
                                folder.WebViewOn = true;
                            }
                            else if (this.chkShowNewsPage.CheckState == CheckState.Unchecked)
                            {
                                folder.WebViewOn = false;
                            }
                            break;

                        case FOLDER_TYPE.CLIP_FOLDER:
                            // An indeterminate public box queues nothing, so a mixed selection
                            // keeps each folder's sharing state.
                            if (this.chkPublic.CheckState != CheckState.Indeterminate)
                            {
                                if (folder.EntryID.Equals(this.inboxConnect.postManager.ClipFolder.EntryID))
                                {
                                    this.inboxFolderInfo = this.inboxConnect.folderMonitor._folderSyncData.GetClipFolderById("0");
                                }
                                else
                                {
                                    this.inboxFolderInfo = this.inboxConnect.folderMonitor._folderSyncData.GetClipFolderByEid(folder.EntryID);
                                }

                                // Only folders whose sharing state actually changes are queued, so
                                // unchanged folders, and those with no sync info, cause no web call.
                                if (this.inboxFolderInfo != null && this.chkPublic.Checked != this.inboxFolderInfo.ClippingsPublic)
                                {
                                    this.alUpdateClipFolders.Add(this.inboxFolderInfo);
                                }
                            }
                            break;
                    }
                }
            }

            // With nothing queued, OK closes the dialog at the end.
            if (this.alUpdateClipFolders.Count > 0)
            {

                DialogResult yesNo = DialogResult.Yes;
                // Only unsharing asks for confirmation. If the answer is No, the queue is dropped
                // and the dialog still closes with OK, while renames and web-view changes already
                // written stay in place.
                if (this.chkPublic.CheckState == CheckState.Unchecked)
                {
                    yesNo = MsgBox("ConfirmUnshare", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                }

                if (yesNo == DialogResult.Yes)
                {
                    // btnOk carries no DialogResult (on Mono setting one closes a modal form at
                    // once), so the dialog stays open until UpdateGarbeBexComplete closes it.
                    this.dlgStatus = new DialogStatus(this, "UpdatingGarbeBexOnline", "UpdatingGarbeBexOnline");
                    // The web calls run on a separate thread while the status dialog shows;
                    // btnOk_Click returns at once, and the dialog is closed later by
                    // UpdateGarbeBexComplete.
                    System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(this.UpdatePublicSettings));
                    this.dlgStatus.Show();
                    t.Start();
                    return;
                }
            }
            this.DialogResult = DialogResult.OK;
		}

        private void UpdatePublicSettings()
        {
            string newRssUrl = "";
            // For each queued folder, the web service returns the feed URL for the new state. Both
            // the stored sync data and the in-memory record are then updated, so the completion
            // step can read the URL from inboxFolderInfo.
            foreach (InboxFolderInfo inboxFolder in this.alUpdateClipFolders)
            {
                newRssUrl = WebServiceManager.SetClippingFolderPublic(chkPublic.Checked, inboxFolder.FolderID);
                this.inboxConnect.folderMonitor._folderSyncData.UpdateClipFolderById(inboxFolder.FolderID, inboxFolder.FolderName, inboxFolder.ParentFolderID, newRssUrl, this.chkPublic.Checked);
                inboxFolder.ClippingsRssUrl = newRssUrl;
            } 

            // Invoke runs the completion step on the form's UI thread, because it closes forms and
            // shows another dialog.
            this.Invoke(new OnUpdateGarbeBexComplete(this.UpdateGarbeBexComplete));
        }

        private void UpdateGarbeBexComplete()
        {
            // The status dialog is closed through its own Invoke so the call runs on the thread
            // that owns it.
            this.dlgStatus.Invoke(new CloseStatusDialogDelegate(this.dlgStatus.CloseStatusDialog));

            // For a single folder just made public, the new feed URL is shown. For a single
            // folder, inboxFolderInfo is the same record that was queued, so it already holds the
            // URL returned by the worker.
            if (this.alFolders.Count == 1 && this.chkPublic.Checked)
            {
                DialogNewClipFolderFeed dialog = new DialogNewClipFolderFeed(this.inboxFolderInfo.ClippingsRssUrl);

                // Abort from the feed dialog is passed on, so the caller treats it like the Email
                // link and uses NewClippingsRssUrl and NewClippingsRssName.
                if (dialog.ShowDialog() == DialogResult.Abort)
                {
                    this.DialogResult = DialogResult.Abort;
                }
                else
                {
                    this.DialogResult = DialogResult.OK;
                }
                
                this.newClippingsRssUrl = this.inboxFolderInfo.ClippingsRssUrl;
                this.newClippingsRssName = this.txtFolderName.Text;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }

            this.Close();
        }

		#region Sharing Links
		private void lnkView_LinkClicked(
			object sender,
			System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// These handlers rely on inboxFolderInfo set by Load; Load disables the links whenever
			// that record is missing or private.
			Process.Start(this.inboxFolderInfo.ClippingsRssUrl);
		}
		
		private void lnkCopy_LinkClicked(
			object sender,
			System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Clipboard.SetText(this.inboxFolderInfo.ClippingsRssUrl);
		}

		private void DisableClippingLinks()
		{
			lnkView.Enabled = false;
			lnkEmail.Enabled = false;
			lnkCopy.Enabled = false;
			lblDivider.Enabled = false;
			lblDivider2.Enabled = false;
		}
		#endregion

		private void lnkEmail_LinkClicked(
			object sender, 
			System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// An empty URL leaves the dialog open. Otherwise the URL and the current name are
			// exposed and the dialog closes with Abort, which the caller can tell apart from OK.
			if (this.inboxFolderInfo.ClippingsRssUrl.Length > 0)
			{
				this.newClippingsRssUrl = this.inboxFolderInfo.ClippingsRssUrl;
				this.newClippingsRssName = this.txtFolderName.Text;
				this.DialogResult = DialogResult.Abort;
				this.Close();
			}
		}
	}

}
