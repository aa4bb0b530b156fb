/*
 * Shows a feed-update progress window: a list with one row per feed and a status column, an "X of
 * Y" label, a progress bar, a last-update label and a hide checkbox. A fresh run needs ClearAll
 * before AddFeeds, since AddFeeds appends rows and leaves the completed count alone. After that,
 * each SetFeedDisposition call writes one row's status, counts completed feeds against the total
 * and advances the bar. Size, position and column widths persist in a current-user registry key:
 * SizeForm reads them and the FormClosing handler writes them. Closing only hides the form unless
 * AllowClose is set, which happens on session end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Microsoft.Win32;
using System.Globalization;

namespace SelreLix.Dialogs
{
    /// <summary>
    /// Summary description for DialogProgress.
    /// </summary>
    public class DialogProgress : GlobalizedForm
    {
        /// <summary>
        /// Registry path shared by SizeForm, which reads it, and DialogProgress_FormClosing, which
        /// writes it, so both must use the same value names.
        /// </summary>
        private static readonly string DIALOG_PROGRESS_REG_KEY = ConfigInfo.KEY_NAME + @"\DialogProgress";
        
        /// <summary>
        /// Set by AddFeeds to the size of the latest batch; completedFeeds only grows in
        /// SetFeedDisposition; ClearAll zeroes both.
        /// </summary>
        protected int totalFeeds;
        protected int completedFeeds;

        /// <summary>
        /// Reset by AddFeeds, not by ClearAll; used so the list only auto-scrolls downward.
        /// </summary>
        private int highestIndexUpdated;
        private int activationCount;

        /// <summary>
        /// Same parameters as SetFeedDisposition, so that method can be wrapped in this delegate.
        /// </summary>
        public delegate void SetFeedDispositionDelegate(int feedIndex, string disposition, bool feedComplete);

        /// <summary>
        /// While false, closing the form is cancelled and the form is hidden instead; WndProc sets
        /// it to true on WM_QUERYENDSESSION.
        /// </summary>
        public bool AllowClose;

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblXofYfeeds;
        private System.Windows.Forms.Button btnCancelUpdates;
        private System.Windows.Forms.ProgressBar pbUpdateProgress;
        private System.Windows.Forms.ListView lstStatus;
        private System.Windows.Forms.ColumnHeader colFeedName;
        private System.Windows.Forms.ColumnHeader colUpdateStatus;
        private System.Windows.Forms.Label lblLastUpdate;
        private CheckBox chkHideProgress;
        #endregion

        //constructor
        public DialogProgress()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        public int CompletedFeeds
        {
            get { return completedFeeds; }
        }

        public int TotalFeeds
        {
            get { return totalFeeds; }
        }

        private void DialogProgress_Load(object sender, EventArgs e)
        {
            GlobalizeControl(colFeedName, "colFeedName");
            GlobalizeControl(colUpdateStatus, "colUpdateStatus");

        }//end DialogProgress_Load()

        #region >- SizeForm -
        /// <summary>
        /// Sets the size and position from the config info
        /// </summary>
        public void SizeForm()
        {
            // Any failure is caught and logged, leaving the designer size; OpenSubKey gives null
            // when the key does not exist yet, so the first GetValue throws on a first run.
            try
            {
                RegistryKey regPosition = Registry.CurrentUser.OpenSubKey(DIALOG_PROGRESS_REG_KEY);

                // Manual start position lets the Top and Left values below take effect instead of
                // a system-chosen spot.
                this.StartPosition = FormStartPosition.Manual;

                Rectangle bounds = SystemInformation.VirtualScreen;

                int top     = Convert.ToInt32(regPosition.GetValue("Top"));
                int left    = Convert.ToInt32(regPosition.GetValue("Left"));
                int height  = Convert.ToInt32(regPosition.GetValue("Height"));
                int width   = Convert.ToInt32(regPosition.GetValue("Width"));

                // A value that is absent reads as null, and Convert.ToInt32 turns null into 0.
                this.colFeedName.Width = Convert.ToInt32(regPosition.GetValue("colFeedName"));
                this.colUpdateStatus.Width = Convert.ToInt32(regPosition.GetValue("colUpdateStatus"));

                this.Top = top;
                this.Left = left;
                this.Height = height;
                this.Width = width;

                this.WindowState = FormWindowState.Normal;
                this.ShowInTaskbar = true;
            }
            catch (Exception e)
            {
                SelreLix.Util.Logger.Error("Could not size Progress dialog: ", e);
            }
        }//end SizeForm()
        #endregion

        //this method expects an list of feeds
        public void AddFeeds(string[] feedNames)
        {
            //reset highest feed index updated
            highestIndexUpdated = 0;

            //begin repopulating the Status window's items
            lstStatus.BeginUpdate();
            
            //add the feeds
            for (int i=0;i<feedNames.Length;i++)
            {
                // Each row holds the feed name plus an empty status subitem at index 1, which
                // SetFeedDisposition and the double-click handler read and write.
                string[] itemInit = new string[2];
                itemInit[0] = feedNames[i];
                itemInit[1] = "";
                ListViewItem item = new ListViewItem(itemInit);
                lstStatus.Items.Add(item);

            }//end for

            // Pairs with BeginUpdate so the list repaints once for the whole batch rather than per
            // row.
            lstStatus.EndUpdate();
            
            // Counts only this batch; rows already in the list from before are not included.
            totalFeeds = feedNames.Length;

            lblXofYfeeds.Text = _S("XofYfeeds", 0, this.totalFeeds);
            // The bar gains 1 per completed feed, so it reaches the end once completedFeeds equals
            // totalFeeds.
            this.pbUpdateProgress.Maximum = this.totalFeeds;

        }//end AddFeeds()

        //this method expects a feed record index and a disposition message 
        public void SetFeedDisposition(int feedIndex, string disposition, bool feedComplete)
        {
            // A negative index means a general message: it goes into the X-of-Y label and no row
            // is touched.
            if (feedIndex < 0)
            {
                lblXofYfeeds.Text = disposition;
                lblXofYfeeds.Update();
                return;
            }

            // The index must refer to an existing row; an index past the end makes the ListView
            // indexer throw.
            ListViewItem item = lstStatus.Items[feedIndex];
            item.SubItems[1].Text = disposition;
            // Forces an immediate repaint so the new status shows without waiting for the next
            // paint message.
            lstStatus.Update();
            
            // Counting happens per call, so reporting the same feed complete twice counts it
            // twice. Example: with 5 feeds, the third completion sets the label from 3 and 5 and
            // steps the bar by 1.
            if (feedComplete)
            {
                //increment the number of finished feeds and update the progress bar
                this.completedFeeds++;

                lblXofYfeeds.Text = _S("XofYfeeds", this.completedFeeds, this.totalFeeds);
                lblXofYfeeds.Update();

                SelreLix.Util.ProgressBar.UpdateProgressBar(this.pbUpdateProgress, 1);
            }//end if(feedComplete)

            //scroll down the status window if this feed update 
            //occured lower than previously updated feeds
            if (feedIndex > this.highestIndexUpdated && ConfigInfo.ScrollDownloadProgress)
            {
                this.highestIndexUpdated = feedIndex;
                lstStatus.EnsureVisible(this.highestIndexUpdated);
            }

        }//end SetFeedDisposition()

        public void SetLastUpdate(DateTime lastUpdate)
        {
            // MinValue stands for no previous update, so the label is left blank.
            if (lastUpdate == DateTime.MinValue)
            {
                lblLastUpdate.Text = "";
            }
            else
            {
                // The localized prefix is joined to the date, which is formatted with the current
                // UI culture's date and time format.
                lblLastUpdate.Text = _S("LastUpdate") + lastUpdate.ToString(CultureInfo.CurrentUICulture.DateTimeFormat);
            }
        }

        //this method clears out all of the items on the form
        public void ClearAll()
        {
            this.totalFeeds = 0;
            this.completedFeeds = 0;
            this.lblXofYfeeds.Text = "";

            this.pbUpdateProgress.Value = 0;

            this.lstStatus.Items.Clear();

            // The checkbox is the inverse of ShowProgress; changing Checked here raises
            // CheckedChanged, which writes the same setting back.
            chkHideProgress.Checked = !ConfigInfo.ShowProgress;
        }//end ClearAll()
        

        private void Progress_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this.AllowClose)
            {
                this.Hide(); e.Cancel = true; 
            }//end if !AllowClose
        }//end Progress_Closing()

        /// <summary>
        /// Asks NewsProcessor to stop retrieving; any exception is swallowed and shown only in
        /// debug mode.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            try
            {
                NewsProcessor.CancelRetrieve();
            }//end try
            catch (Exception ex)
            {
                if (ConfigInfo.DebugMode) { MessageBox.Show("Exception in btnCancelAll_Click - " + ex.Message + "\r\n" + ex.StackTrace); }
            }

        }//end btnCancel_Click()


        /// <summary>
        /// Shows a row's full status text, which may be cut off in the narrow column; rows with an
        /// empty status do nothing. MultiSelect is off, so index 0 is the only selection.
        /// </summary>
        private void lstStatus_DoubleClick(object sender, System.EventArgs e)
        {
            if (this.lstStatus.SelectedItems.Count > 0)
            {
                ListViewItem item = this.lstStatus.SelectedItems[0];
                string status = item.SubItems[1].Text;

                if (status.Length > 0)
                {
                    MessageBox.Show(this, status, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void Progress_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Hide();
            }
        }//end Progress_KeyDown()


        protected override void WndProc(ref Message m)
        {
            try
            {
                int msg = m.Msg;
                switch (msg)
                {
                    //this event is called when the shut down listener is invoked
                    case 0x11: // WM_QUERYENDSESSION
                        // Set before default handling so that the FormClosing raised during logoff
                        // or shutdown is not cancelled and the session can end.
                        this.AllowClose = true;
                        base.WndProc(ref m);
                        break;

                    default:
                        base.WndProc(ref m);
                        break;
                }
            }//eng try
            catch (Exception ex)
            {
                if (ConfigInfo.DebugMode) { MessageBox.Show("Exception in Progress.WndProc - " + ex.Message + "\r\n" + ex.StackTrace); }
            }
        }//end WndProc()


        private void DialogProgress_FormClosing(object sender, FormClosingEventArgs e)
        {
            //remember the size of the form when it is closed
            try
            {
                // CreateSubKey opens the key or creates it, so a first close also writes the
                // values that SizeForm reads.
                RegistryKey regPosition = Registry.CurrentUser.CreateSubKey(DIALOG_PROGRESS_REG_KEY);
                regPosition.SetValue("colFeedName", this.colFeedName.Width);
                regPosition.SetValue("colUpdateStatus", this.colUpdateStatus.Width);

                // Position and size are saved only in the Normal state, so the bounds of a
                // minimized window are not stored and restored.
                if (this.WindowState == FormWindowState.Normal)
                {
                    regPosition.SetValue("Top", this.Top);
                    regPosition.SetValue("Left", this.Left);
                    regPosition.SetValue("Height", this.Height);
                    regPosition.SetValue("Width", this.Width);
                }

            }
            catch (Exception ex)
            {
                SelreLix.Util.Logger.Error("Error saving Progress dialog sizes: ", ex);
            }

            // Unless AllowClose is set, a close is cancelled and turned into a hide, so the form
            // and its list survive for the next update.
            if (!this.AllowClose)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void chkHideProgress_CheckedChanged(object sender, EventArgs e)
        {
            // Checked means hide, so the stored setting is its inverse.
            ConfigInfo.ShowProgress = !chkHideProgress.Checked;
        }


        /// <summary>
        /// Activation number four onward checks the position; the first three are skipped because
        /// the form starts at -10000,-10000, off every screen, and would otherwise be pulled to
        /// 100,100. The counter stops at 3, so it never overflows.
        /// </summary>
        private void DialogProgress_Activated(object sender, EventArgs e)
        {
            if (this.activationCount > 2)
            {
                // Only the top-left corner is tested, so a window whose corner is on some screen
                // stays put even if most of it is off.
                if (!SystemInformation.VirtualScreen.Contains(this.Location))
                {
                    this.Top = 100;
                    this.Left = 100;
                }//end if !VirtualScreen.Contains()
            }//end if after 2nd
            if (this.activationCount < 3)
            {
                this.activationCount++;
            }
        }//end DialogProgress_Activated()

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, not from the finalizer
            // path.
            if ( disposing )
            {
                 // Dispose Controls
                if (components != null) components.Dispose();
            }
            
            // Allow the Default handling to occur
            base.Dispose( disposing );
        }
        

        /// <summary>
        /// The design-time label texts are placeholders that AddFeeds and SetLastUpdate replace.
        /// lblLastUpdate and chkHideProgress share one location, and the label's right-to-left
        /// setting draws its text at the right end, clear of the checkbox.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogProgress));
            this.lblXofYfeeds = new System.Windows.Forms.Label();
            this.btnCancelUpdates = new System.Windows.Forms.Button();
            this.pbUpdateProgress = new System.Windows.Forms.ProgressBar();
            this.lstStatus = new System.Windows.Forms.ListView();
            this.colFeedName = new System.Windows.Forms.ColumnHeader();
            this.colUpdateStatus = new System.Windows.Forms.ColumnHeader();
            this.lblLastUpdate = new System.Windows.Forms.Label();
            this.chkHideProgress = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblXofYfeeds
            // 
            this.lblXofYfeeds.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblXofYfeeds.Location = new System.Drawing.Point(13, 7);
            this.lblXofYfeeds.Name = "lblXofYfeeds";
            this.lblXofYfeeds.Size = new System.Drawing.Size(244, 16);
            this.lblXofYfeeds.TabIndex = 0;
            this.lblXofYfeeds.Text = "Updated X of Y feeds";
            this.lblXofYfeeds.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnCancelUpdates
            // 
            this.btnCancelUpdates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancelUpdates.Location = new System.Drawing.Point(269, 4);
            this.btnCancelUpdates.Name = "btnCancelUpdates";
            this.btnCancelUpdates.Size = new System.Drawing.Size(97, 23);
            this.btnCancelUpdates.TabIndex = 1;
            this.btnCancelUpdates.Text = "Cancel Updates";
            this.btnCancelUpdates.UseVisualStyleBackColor = true;
            this.btnCancelUpdates.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pbUpdateProgress
            // 
            this.pbUpdateProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbUpdateProgress.Location = new System.Drawing.Point(16, 30);
            this.pbUpdateProgress.Name = "pbUpdateProgress";
            this.pbUpdateProgress.Size = new System.Drawing.Size(349, 12);
            this.pbUpdateProgress.TabIndex = 2;
            // 
            // lstStatus
            // 
            this.lstStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstStatus.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colFeedName,
            this.colUpdateStatus});
            this.lstStatus.FullRowSelect = true;
            this.lstStatus.Location = new System.Drawing.Point(16, 48);
            this.lstStatus.MultiSelect = false;
            this.lstStatus.Name = "lstStatus";
            this.lstStatus.Size = new System.Drawing.Size(349, 167);
            this.lstStatus.TabIndex = 3;
            this.lstStatus.UseCompatibleStateImageBehavior = false;
            this.lstStatus.View = System.Windows.Forms.View.Details;
            this.lstStatus.DoubleClick += new System.EventHandler(this.lstStatus_DoubleClick);
            // 
            // colFeedName
            // 
            this.colFeedName.Text = "Feed";
            this.colFeedName.Width = 170;
            // 
            // colUpdateStatus
            // 
            this.colUpdateStatus.Text = "Update Status";
            this.colUpdateStatus.Width = 170;
            // 
            // lblLastUpdate
            // 
            this.lblLastUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLastUpdate.Location = new System.Drawing.Point(16, 219);
            this.lblLastUpdate.Name = "lblLastUpdate";
            this.lblLastUpdate.Size = new System.Drawing.Size(353, 16);
            this.lblLastUpdate.TabIndex = 4;
            this.lblLastUpdate.Text = "Last Update: 6/4/2007 10:59 AM";
            this.lblLastUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblLastUpdate.RightToLeft = RightToLeft.Yes;
            // 
            // chkHideProgress
            // 
            this.chkHideProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.chkHideProgress.AutoSize = true;
            this.chkHideProgress.Location = new System.Drawing.Point(16, 219);
            this.chkHideProgress.Name = "chkHideProgress";
            this.chkHideProgress.Size = new System.Drawing.Size(92, 17);
            this.chkHideProgress.TabIndex = 5;
            this.chkHideProgress.Text = "Hide Progress";
            this.chkHideProgress.UseVisualStyleBackColor = true;
            this.chkHideProgress.CheckedChanged += new System.EventHandler(this.chkHideProgress_CheckedChanged);
            // 
            // DialogProgress
            // 
            this.ClientSize = new System.Drawing.Size(383, 241);
            this.Controls.Add(this.chkHideProgress);
            this.Controls.Add(this.lblLastUpdate);
            this.Controls.Add(this.lstStatus);
            this.Controls.Add(this.pbUpdateProgress);
            this.Controls.Add(this.btnCancelUpdates);
            this.Controls.Add(this.lblXofYfeeds);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(-10000, -10000);
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(385, 275);
            this.Name = "DialogProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "GarbeBex Inbox - Updating Feeds...";
            this.Activated += new System.EventHandler(this.DialogProgress_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DialogProgress_FormClosing);
            this.Load += new System.EventHandler(this.DialogProgress_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion

    }//end SelreLix.Dialogs.DialogProgress
}
