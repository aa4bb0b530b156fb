/*
 * Shows the alerts held by an NGAlerts store in a three-column list view and lets the user delete,
 * clear, mark read, sort and open each one in a detail dialog. Window bounds and column widths are
 * restored from a per-user registry key on load and written back on closing. Each row is recorded
 * in a hashtable keyed by its alert, and unread alerts of six types are also collected in per-type
 * lists exposed as properties; MarkAlertAsRead is the one path that unbolds a row and removes its
 * alert from those lists. MoveSelection lets a caller step the selection up or down, wrapping at
 * either end after a yes/no prompt, and reopens the detail view for the new row.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Outlook = Microsoft.Office.Interop.Outlook;
using SelreLix.Util;
using SelreLix.Dialogs;

using SelreLix.Aggregator;
using SelreLix.Alerts;

namespace SelreLix.Dialogs
{
    public class DialogAlertBrowser : GlobalizedForm
    {
        /// <summary>
        /// Path below HKEY_CURRENT_USER; SizeForm reads it and the FormClosing handler creates or
        /// updates it.
        /// </summary>
        private static string DIALOG_ALERT_BROWSER_REG_KEY = ConfigInfo.KEY_NAME + "\\DialogAlertBrowser";
        
        private NGAlerts ngAlerts;
        private SubscriptionManager inboxSubs;
        private PostManager postManager;
        /// <summary>
        /// Non-null only while a detail dialog opened by the double-click handler is showing; the
        /// Activated handler and the return from ShowDialog both reset it to null.
        /// </summary>
        private Alerts.DialogAlertInfo dlgAlertInfo;

        /// <summary>
        /// Maps each NGAlertInfo to the row built for it, so MarkAlertAsRead can find the row from
        /// the alert alone; Hashtable.Add throws if the same alert object is added twice.
        /// </summary>
        private System.Collections.Hashtable htAlertToListview;
        /// <summary>
        /// This and the five lists below hold only unread alerts of one type each; CreateNewItem
        /// fills them and RemoveAlertFromArrayLists empties them.
        /// </summary>
        private System.Collections.ArrayList alDinoAlerts;
		private System.Collections.ArrayList alTestDriveWarningAlerts;
		private System.Collections.ArrayList alTestDriveRemovedAlerts;
		private System.Collections.ArrayList alFeedRemovedAlerts;
	    private System.Collections.ArrayList alFolderRemovedAlerts;
        private System.Collections.ArrayList alFeedRedirectedAlerts;

        private ListViewColumnSorterText lvColumnSorter;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Panel pnlDescription;
        private System.Windows.Forms.Panel pnlFill;
        private System.Windows.Forms.Panel pnlIcon;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblSelreLixAlerts;
        private System.Windows.Forms.PictureBox pictureBox8;
        private System.Windows.Forms.ListView lvAlerts;
        private System.Windows.Forms.ColumnHeader colType;
        private System.Windows.Forms.ColumnHeader colTime;
        private System.Windows.Forms.ColumnHeader colAlert;
        private System.Windows.Forms.ImageList ilMain;
        private System.Windows.Forms.Button btnMarkAllRead;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnAlertOptions;
        private System.Windows.Forms.Button btnClearAlerts;

        /// <summary>
        /// The properties return the lists themselves, so a caller sees every later removal made by
        /// MarkAlertAsRead.
        /// </summary>
        public System.Collections.ArrayList DinoAlerts { get { return alDinoAlerts; } }
		public System.Collections.ArrayList TestDriveWarningAlerts {get{return alTestDriveWarningAlerts;}}
	    public System.Collections.ArrayList TestDriveRemovedAlerts {get{return alTestDriveRemovedAlerts;}}
	    public System.Collections.ArrayList FeedRemovedAlerts {get{return alFeedRemovedAlerts;}}
		public System.Collections.ArrayList FolderRemovedAlerts {get{return alFolderRemovedAlerts;}}
        public System.Collections.ArrayList FeedRedirectedAlerts { get { return alFeedRedirectedAlerts; } }
        
        public DialogAlertBrowser( NGAlerts ngAlerts, SubscriptionManager inboxSubs, PostManager postManager)
        {
            // Must run first, since it creates lvAlerts, which the sorter assignment below uses.
            InitializeComponent();

			this.ngAlerts = ngAlerts;
            this.inboxSubs = inboxSubs;
			this.postManager = postManager;

            htAlertToListview = new Hashtable();
            alDinoAlerts = new System.Collections.ArrayList();
            alTestDriveWarningAlerts = new System.Collections.ArrayList();
            alTestDriveRemovedAlerts = new System.Collections.ArrayList();            
            alFeedRemovedAlerts = new ArrayList();
            alFolderRemovedAlerts = new ArrayList();
            alFeedRedirectedAlerts = new ArrayList();

            lvColumnSorter = new ListViewColumnSorterText();
            // From here on, lvAlerts.Sort() orders rows through this sorter, whose column and
            // direction the column-click handler changes.
            lvAlerts.ListViewItemSorter = lvColumnSorter;
        }


        /// <summary>
        /// If the key does not exist, OpenSubKey returns null and the first GetValue throws; the
        /// catch logs it and none of the stored sizes is applied. A single missing value converts
        /// to 0.
        /// </summary>
        private void SizeForm()
        {
            try
            {
                /* Size form, if registry keys exist */
                RegistryKey r = Registry.CurrentUser.OpenSubKey(DIALOG_ALERT_BROWSER_REG_KEY);
                this.StartPosition = FormStartPosition.Manual;
                Rectangle screen = System.Windows.Forms.SystemInformation.VirtualScreen;
                int top = System.Convert.ToInt32(r.GetValue("Top"));
                int left = System.Convert.ToInt32(r.GetValue("Left"));
                int height = System.Convert.ToInt32(r.GetValue("Height"));
                int width = System.Convert.ToInt32(r.GetValue("Width"));
                string windowState = System.Convert.ToString(r.GetValue("WindowState"));
                this.colType.Width = System.Convert.ToInt32(r.GetValue("colType"));
                this.colAlert.Width = System.Convert.ToInt32(r.GetValue("colAlert"));
                this.colTime.Width = System.Convert.ToInt32(r.GetValue("colTime"));
            
                // Pulls a window that would run off the bottom back to top 75. For example, on a
                // 1080-pixel-high screen, top 900 with height 1000 gives top 75 and height 930;
                // height 600 would be kept.
                if (top + height > screen.Height)
                {
                    top = 75;
                    if (height > screen.Height - 150){ height = screen.Height - 150; }
                }
                if (left + width > screen.Width)
                {
                    left = 75;
                    if (width > screen.Width - /* HARDCODE */ 150){ width = screen.Width - 150; }
                }
                this.Top = top;
                this.Left = left;
                this.Height = height;
                this.Width = width;

                // The state saved on closing is compared by name, ignoring case; only Maximized is
                // restored, any other stored state leaves the form normal.
                if (windowState.ToUpper().Equals(FormWindowState.Maximized.ToString().ToUpper()))
                {
                    WindowState = FormWindowState.Maximized;
                }
                
            }
            catch (System.Exception ex)
            {
                Logger.Error("Could not size Alert Browser dialog: ", ex);
            }
        }

        private void DialogAlertBrowser_Load(object sender, System.EventArgs e)
        {
            // Sizing runs before rows are added, while the form is not yet shown.
            this.SizeForm();


            NGAlertInfo[] aiArray = this.ngAlerts.GetAllAlerts();

            // HACK: need to unlight the outlook icon if it's lit up
            Connect.SyncForm.ShowAlertsIcon(false);

            // The icon call above still runs for an empty store; with no alerts the bulk buttons
            // are disabled and no rows are built.
            if (aiArray.Length == 0)
            {
                this.btnClearAlerts.Enabled = false;
                this.btnMarkAllRead.Enabled = false;
                return;
            }


            for (int i = 0; i < aiArray.Length; i++)
            {
                NGAlertInfo ai = aiArray[i];

                this.lvAlerts.Items.Add(this.CreateNewItem(ai));
            }
        }

        /// <summary>
        /// Builds one row per alert: bold font if unread, the alert in Tag for the handlers, and
        /// subitems in the designer's column order Type, Time, Alert.
        /// </summary>
        private ListViewItem CreateNewItem(NGAlertInfo ai)
        {
            Font f;
            if (ai.Read == false)
                f = new Font(lvAlerts.Font, FontStyle.Bold);
            else
                f = new Font(lvAlerts.Font, FontStyle.Regular);

            ListViewItem item = new ListViewItem();
            item.Font = f;

            item.Tag = ai;
            // The enum value is used directly as an index into ilMain, whose images carry keys at
            // positions 0 to 2.
            item.ImageIndex = (int)ai.Icon;

            item.Text = ai.AlertTypeString;
            item.SubItems.Add(ai.TimeStamp.ToShortDateString() + " " + ai.TimeStamp.ToShortTimeString());
            item.SubItems.Add(ai.Message);

            this.htAlertToListview.Add(ai, item);

            // Only unread alerts go into the per-type lists; other alert types get a row and a
            // hashtable entry only.
            switch (ai.AlertType)
            {
                case NGAlertType.DinoFeedRemoved:
                    if (ai.Read == false) { this.alDinoAlerts.Add(ai); }
                    break;

                case NGAlertType.FeedRedirect:
                    if (ai.Read == false) { this.alFeedRedirectedAlerts.Add(ai); }
                    break;

                case NGAlertType.OnlineFeedRemoved:
                    if (ai.Read == false) { this.alFeedRemovedAlerts.Add(ai); }
                    break;

                case NGAlertType.OnlineFolderRemoved:
                    if (ai.Read == false) { this.alFolderRemovedAlerts.Add(ai); }
                    break;

                case NGAlertType.TestDriveRemoved:
                    if (ai.Read == false) { this.alTestDriveRemovedAlerts.Add(ai); }
                    break;

                case NGAlertType.TestDriveWarning:
                    if (ai.Read == false) { this.alTestDriveWarningAlerts.Add(ai); }
                    break;
            }


            return item;
        }

        private void DialogAlertBrowser_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            try
            {
                /* Write sizes to registry */
                RegistryKey r = Registry.CurrentUser.CreateSubKey(DIALOG_ALERT_BROWSER_REG_KEY);
                // The enum is written as its name, which SizeForm later compares by text.
                r.SetValue("WindowState", WindowState);
                r.SetValue("colType", this.colType.Width);
                r.SetValue("colAlert", this.colAlert.Width);
                r.SetValue("colTime", this.colTime.Width);

                // Zero is FormWindowState.Normal, so bounds are saved only for a normal window; a
                // maximized or minimized form keeps the last normal bounds stored.
                if (WindowState == 0)
                {
                    r.SetValue("Top", this.Top);
                    r.SetValue("Left", this.Left);
                    r.SetValue("Height", this.Height);
                    r.SetValue("Width", this.Width);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error("Error saving Manage Subscriptions dialog sizes: ", ex);
            }
        }

        
        private void lvAlerts_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Delete is enabled only while a row is selected; the Delete key calls the handler
            // whether or not the button is enabled.
            if (this.lvAlerts.SelectedIndices.Count > 0)
            {
                this.btnDelete.Enabled = true;
            }
            else
            {
                this.btnDelete.Enabled = false;
            }
            
        }

        /// <summary>
        /// Removes selected rows one at a time, re-reading index 0 each pass because every removal
        /// updates SelectedIndices. Each alert is marked read before it leaves the store, so it
        /// also leaves the per-type lists and its row loses bold.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            int nextIndex = 0;
            while (this.lvAlerts.SelectedIndices.Count > 0)
            {
                nextIndex = this.lvAlerts.SelectedIndices[0];
                ListViewItem lvi = this.lvAlerts.Items[nextIndex];
                
                NGAlertInfo ngAlertInfo = (NGAlertInfo)lvi.Tag;
                MarkAlertAsRead(ngAlertInfo);
                ngAlerts.RemoveAlert(ngAlertInfo);

                this.lvAlerts.Items.Remove(lvi);
            }

            // Reselects the row that moved up into the last removed slot, or the row before it
            // when the removed one was last. With five rows, deleting index 4 selects index 3;
            // deleting index 2 selects the former index 3. With nothing selected the loop is
            // skipped and, if any rows exist, the first row becomes selected.
            if ((this.lvAlerts.Items.Count > 0) && (this.lvAlerts.Items.Count > nextIndex))
            {
                this.lvAlerts.Items[nextIndex].Selected = true;
            }
            else if ((this.lvAlerts.Items.Count > 0) && (this.lvAlerts.Items.Count > nextIndex - 1))
            {
                this.lvAlerts.Items[nextIndex - 1].Selected = true;
            }
        }

        private void btnClearAlerts_Click(object sender, System.EventArgs e)
        {
			// Clears the store and the list view; the per-type lists and hashtable are not touched
			// here.
			ngAlerts.ClearAllAlerts();
			this.lvAlerts.Items.Clear();
		}

        private void btnMarkAllRead_Click(object sender, System.EventArgs e)
        {
            // Each row goes through MarkAlertAsRead, so fonts, Read flags and per-type lists all
            // change together.
            foreach (ListViewItem lvi in this.lvAlerts.Items)
            {
                NGAlertInfo ngAlertInfo = (NGAlertInfo)lvi.Tag;
                this.MarkAlertAsRead(ngAlertInfo);
            }
        }

        /// <summary>
        /// KeyPreview is set in the designer, so these keys reach the form even while the list view
        /// has focus.
        /// </summary>
        private void DialogAlertBrowser_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.btnDelete_Click(sender, e);
            }
            
            if (e.KeyCode == Keys.A)
            {
                if (e.Control == true)
                {
                    // Ctrl+A sets Selected on every row.
                    foreach (ListViewItem lvi in this.lvAlerts.Items)
                    {
                        lvi.Selected = true;
                    }
                }
            }
        }

        private void btnAlertOptions_Click(object sender, System.EventArgs e)
        {
            Alerts.DialogAlertOptions dlgAlertOptions = new Alerts.DialogAlertOptions();
            // Shown modally; its result is not used here.
            dlgAlertOptions.ShowDialog();
        }

        private void lvAlerts_DoubleClick(object sender, System.EventArgs e)
        {
            // Only the first selected row is opened; MoveSelection calls this handler with null
            // arguments after changing the selection.
            if (this.lvAlerts.SelectedItems.Count > 0)
            {
                NGAlertInfo alertInfo = (NGAlertInfo)this.lvAlerts.SelectedItems[0].Tag;

                // Marking read before the dialog opens unbolds the row at once.
                this.MarkAlertAsRead(alertInfo);

                // While the detail dialog is open the reference stays set, so a MoveSelection call
                // made from it reloads its content instead of opening another modal dialog; it is
                // dropped when the dialog closes (Mono raises no Activated for the browser then).
                if (this.dlgAlertInfo == null)
                {
                    this.dlgAlertInfo = new Alerts.DialogAlertInfo(alertInfo, inboxSubs, postManager, this);
                    this.dlgAlertInfo.ShowDialog();
                    this.dlgAlertInfo = null;
                }
                else
                {
                    this.dlgAlertInfo.LoadAlertInfo(alertInfo);
                }
            }
        }

        public void MoveSelection(int direction)
        {
            try
            {
                // Acts only when exactly one row is selected; otherwise nothing happens.
                if (this.lvAlerts.SelectedIndices.Count == 1)
                {
                    int oldIndex = this.lvAlerts.SelectedIndices[0];
                    ListViewItem lvi = this.lvAlerts.Items[oldIndex];

                    // The step is added to the current index: direction +1 at index 2 of five rows
                    // gives 3, which is in range and selected directly.
                    int newIndex = lvi.Index + direction;

                    // move selection
                    if ((newIndex < this.lvAlerts.Items.Count) && (newIndex >= 0))
                    {
                        lvi.Selected = false;

                        lvi = this.lvAlerts.Items[newIndex];
                        lvi.Selected = true;

                        this.lvAlerts.EnsureVisible(newIndex);

                        // fire double-click event...
                        this.lvAlerts_DoubleClick(null, null);
                    }
                    else if (newIndex < 0)
                    {
						// Stepping back from index 0 gives -1; on Yes the selection wraps to the
						// last row and the detail view reloads.
						DialogResult result = this.MsgBox("AlertsBegin", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
						if (result == DialogResult.Yes)
						{
							lvi.Selected = false;

							lvi = this.lvAlerts.Items[this.lvAlerts.Items.Count - 1];
							lvi.Selected = true;

							this.lvAlerts.EnsureVisible(this.lvAlerts.Items.Count - 1);

							// fire double-click event...
							this.lvAlerts_DoubleClick(null, null);
						}
                    }
                        // move down
                    else if (newIndex >= this.lvAlerts.Items.Count)
                    {
						// Stepping forward from the last row, e.g. index 4 of five, gives 5; on
						// Yes the selection wraps to row 0.
						DialogResult result = this.MsgBox("AlertsEnd", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
						if (result == DialogResult.Yes)
						{
							lvi.Selected = false;

							lvi = this.lvAlerts.Items[0];
							lvi.Selected = true;

							this.lvAlerts.EnsureVisible(0);

							// fire double-click event...
							this.lvAlerts_DoubleClick(null, null);
						}
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are shown only in debug mode and otherwise dropped.
                if (ConfigInfo.DebugMode == true)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Reactivation of the browser means the detail dialog has lost focus, so it is closed and
        /// the reference cleared, letting the next double-click open a new dialog.
        /// </summary>
        private void DialogAlertBrowser_Activated(object sender, System.EventArgs e)
        {
            if (this.dlgAlertInfo != null)
            {
                this.dlgAlertInfo.Close();
            }

            this.dlgAlertInfo = null;
        }

        /// <summary>
        /// Sets Read on the alert object, unbolds its row if the hashtable has one (the indexer
        /// returns null for an unknown alert) and removes it from the per-type lists.
        /// </summary>
        public void MarkAlertAsRead(NGAlertInfo alertInfo)
        {
            alertInfo.Read = true;

            ListViewItem lvi = (ListViewItem)this.htAlertToListview[alertInfo];
            if (lvi != null)
            {
                UnboldListViewItem(lvi);
            }
            this.RemoveAlertFromArrayLists(alertInfo);
        }

        /// <summary>
        /// Removes from all six lists without checking the alert type; ArrayList.Remove does
        /// nothing when the item is absent.
        /// </summary>
        private void RemoveAlertFromArrayLists(NGAlertInfo alertInfo)
        {
            this.alDinoAlerts.Remove(alertInfo);
            this.alFeedRedirectedAlerts.Remove(alertInfo);
            this.alFeedRemovedAlerts.Remove(alertInfo);
            this.alFolderRemovedAlerts.Remove(alertInfo);
            this.alTestDriveRemovedAlerts.Remove(alertInfo);
            this.alTestDriveWarningAlerts.Remove(alertInfo);
        }

        private void UnboldListViewItem(ListViewItem lvi)
        {
            // A new regular Font is built from the list view's font on every call.
            Font normalFont = new Font(this.lvAlerts.Font, FontStyle.Regular);
            lvi.Font = normalFont;
        }

        private void lvAlerts_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            try
            {
                // Determine if clicked column is already the column that is being sorted.
                if (e.Column == this.lvColumnSorter.SortColumn)
                {
                    // Reverse the current sort direction for this column.
                    if (this.lvColumnSorter.Order == SortOrder.Ascending)
                    {
                        this.lvColumnSorter.Order = SortOrder.Descending;
                    }
                    else
                    {
                        this.lvColumnSorter.Order = SortOrder.Ascending;
                    }
                }
                else
                {
                    // Set the column number that is to be sorted; default to ascending.
                    this.lvColumnSorter.SortColumn = e.Column;
                    this.lvColumnSorter.Order = SortOrder.Ascending;
                }

                // Perform the sort with these new sort options.
                this.lvAlerts.Sort();
            }
            catch (System.Exception ex)
            {
                Logger.Error("FeedManager.lstVwAllFeeds_ColumnClick", ex);
            }
        }

        /// <summary>
        /// components holds ilMain, which was created with the container, so it is disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout; btnClose carries DialogResult.OK, so clicking it closes a modal
        /// dialog and raises FormClosing, which saves the sizes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogAlertBrowser));
            this.btnClose = new System.Windows.Forms.Button();
            this.pnlDescription = new System.Windows.Forms.Panel();
            this.pictureBox8 = new System.Windows.Forms.PictureBox();
            this.lblSelreLixAlerts = new System.Windows.Forms.Label();
            this.pnlFill = new System.Windows.Forms.Panel();
            this.btnAlertOptions = new System.Windows.Forms.Button();
            this.btnClearAlerts = new System.Windows.Forms.Button();
            this.btnMarkAllRead = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.lvAlerts = new System.Windows.Forms.ListView();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.colTime = new System.Windows.Forms.ColumnHeader();
            this.colAlert = new System.Windows.Forms.ColumnHeader();
            this.ilMain = new System.Windows.Forms.ImageList(this.components);
            this.pnlIcon = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pnlDescription.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).BeginInit();
            this.pnlFill.SuspendLayout();
            this.pnlIcon.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point(572, 205);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(100, 25);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // pnlDescription
            // 
            this.pnlDescription.Controls.Add(this.pictureBox8);
            this.pnlDescription.Controls.Add(this.lblSelreLixAlerts);
            this.pnlDescription.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlDescription.Location = new System.Drawing.Point(0, 0);
            this.pnlDescription.Name = "pnlDescription";
            this.pnlDescription.Size = new System.Drawing.Size(684, 27);
            this.pnlDescription.TabIndex = 1;
            // 
            // pictureBox8
            // 
            this.pictureBox8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox8.BackColor = System.Drawing.Color.DarkGray;
            this.pictureBox8.Location = new System.Drawing.Point(130, 15);
            this.pictureBox8.Name = "pictureBox8";
            this.pictureBox8.Size = new System.Drawing.Size(548, 1);
            this.pictureBox8.TabIndex = 7;
            this.pictureBox8.TabStop = false;
            // 
            // lblSelreLixAlerts
            // 
            this.lblSelreLixAlerts.AutoSize = true;
            this.lblSelreLixAlerts.Location = new System.Drawing.Point(7, 9);
            this.lblSelreLixAlerts.Name = "lblSelreLixAlerts";
            this.lblSelreLixAlerts.Size = new System.Drawing.Size(118, 13);
            this.lblSelreLixAlerts.TabIndex = 0;
            this.lblSelreLixAlerts.Text = "GarbeBex Inbox Alerts";
            // 
            // pnlFill
            // 
            this.pnlFill.Controls.Add(this.btnClose);
            this.pnlFill.Controls.Add(this.btnAlertOptions);
            this.pnlFill.Controls.Add(this.btnClearAlerts);
            this.pnlFill.Controls.Add(this.btnMarkAllRead);
            this.pnlFill.Controls.Add(this.btnDelete);
            this.pnlFill.Controls.Add(this.lvAlerts);
            this.pnlFill.Controls.Add(this.pnlIcon);
            this.pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFill.Location = new System.Drawing.Point(0, 27);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new System.Drawing.Size(684, 242);
            this.pnlFill.TabIndex = 2;
            // 
            // btnAlertOptions
            // 
            this.btnAlertOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAlertOptions.Location = new System.Drawing.Point(572, 174);
            this.btnAlertOptions.Name = "btnAlertOptions";
            this.btnAlertOptions.Size = new System.Drawing.Size(100, 25);
            this.btnAlertOptions.TabIndex = 5;
            this.btnAlertOptions.Text = "Alert Options";
            this.btnAlertOptions.UseVisualStyleBackColor = true;
            this.btnAlertOptions.Click += new System.EventHandler(this.btnAlertOptions_Click);
            // 
            // btnClearAlerts
            // 
            this.btnClearAlerts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearAlerts.Location = new System.Drawing.Point(572, 57);
            this.btnClearAlerts.Name = "btnClearAlerts";
            this.btnClearAlerts.Size = new System.Drawing.Size(100, 23);
            this.btnClearAlerts.TabIndex = 4;
            this.btnClearAlerts.Text = "Clear All";
            this.btnClearAlerts.UseVisualStyleBackColor = true;
            this.btnClearAlerts.Click += new System.EventHandler(this.btnClearAlerts_Click);
            // 
            // btnMarkAllRead
            // 
            this.btnMarkAllRead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMarkAllRead.Location = new System.Drawing.Point(572, 28);
            this.btnMarkAllRead.Name = "btnMarkAllRead";
            this.btnMarkAllRead.Size = new System.Drawing.Size(100, 23);
            this.btnMarkAllRead.TabIndex = 3;
            this.btnMarkAllRead.Text = "Mark All Read";
            this.btnMarkAllRead.UseVisualStyleBackColor = true;
            this.btnMarkAllRead.Click += new System.EventHandler(this.btnMarkAllRead_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelete.Enabled = false;
            this.btnDelete.Location = new System.Drawing.Point(572, -1);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(100, 23);
            this.btnDelete.TabIndex = 2;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // lvAlerts
            // 
            this.lvAlerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lvAlerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colType,
            this.colTime,
            this.colAlert});
            this.lvAlerts.FullRowSelect = true;
            this.lvAlerts.HideSelection = false;
            this.lvAlerts.LargeImageList = this.ilMain;
            this.lvAlerts.Location = new System.Drawing.Point(54, 0);
            this.lvAlerts.MultiSelect = false;
            this.lvAlerts.Name = "lvAlerts";
            this.lvAlerts.Size = new System.Drawing.Size(507, 230);
            this.lvAlerts.SmallImageList = this.ilMain;
            this.lvAlerts.TabIndex = 1;
            this.lvAlerts.UseCompatibleStateImageBehavior = false;
            this.lvAlerts.View = System.Windows.Forms.View.Details;
            this.lvAlerts.DoubleClick += new System.EventHandler(this.lvAlerts_DoubleClick);
            this.lvAlerts.SelectedIndexChanged += new System.EventHandler(this.lvAlerts_SelectedIndexChanged);
            this.lvAlerts.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvAlerts_ColumnClick);
            // 
            // colType
            // 
            this.colType.Text = "Type";
            this.colType.Width = 87;
            // 
            // colTime
            // 
            this.colTime.Text = "Time";
            this.colTime.Width = 129;
            // 
            // colAlert
            // 
            this.colAlert.Text = "Alert";
            this.colAlert.Width = 284;
            // 
            // ilMain
            // 
            this.ilMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilMain.ImageStream")));
            this.ilMain.TransparentColor = System.Drawing.Color.Transparent;
            this.ilMain.Images.SetKeyName(0, "warning16.png");
            this.ilMain.Images.SetKeyName(1, "error16.png");
            this.ilMain.Images.SetKeyName(2, "info16.png");
            // 
            // pnlIcon
            // 
            this.pnlIcon.Controls.Add(this.pictureBox1);
            this.pnlIcon.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlIcon.Location = new System.Drawing.Point(0, 0);
            this.pnlIcon.Name = "pnlIcon";
            this.pnlIcon.Size = new System.Drawing.Size(53, 242);
            this.pnlIcon.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(12, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // DialogAlertBrowser
            // 
            this.ClientSize = new System.Drawing.Size(684, 269);
            this.Controls.Add(this.pnlFill);
            this.Controls.Add(this.pnlDescription);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "DialogAlertBrowser";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GarbeBex Alerts";
            this.Activated += new System.EventHandler(this.DialogAlertBrowser_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DialogAlertBrowser_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DialogAlertBrowser_KeyDown);
            this.Load += new System.EventHandler(this.DialogAlertBrowser_Load);
            this.pnlDescription.ResumeLayout(false);
            this.pnlDescription.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.pnlIcon.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

    }
}
