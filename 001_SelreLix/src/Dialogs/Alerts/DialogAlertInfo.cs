/*
 * Shows one alert at a time and turns its action links into work on subscriptions and folders. The
 * constructor stores the alert and its collaborators, and the Load event calls LoadAlertInfo. That
 * method fills the labels, shows the action links that fit the alert type, and sets the check box
 * from that type's bit in ConfigInfo.AlertOptions. The two link handlers dispatch on AlertType to
 * re-add subscriptions, delete folders, rewrite feed URLs, edit or delete subscriptions, or open
 * an update page. Several actions can be applied to every alert of the same type queued in the
 * owning browser, after a confirmation prompt. Calls back into that browser go through
 * Control.Invoke, and OK can clear the alert type's bit before the dialog closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using SelreLix.Alerts;
using SelreLix.Util;

namespace SelreLix.Dialogs.Alerts
{
    /// <summary>
    /// All handlers act on the shared field ai, so whichever alert LoadAlertInfo last loaded is the
    /// one every link and the OK button work on.
    /// </summary>
    public class DialogAlertInfo : GlobalizedForm
    {
        private System.ComponentModel.IContainer components;
        private Button btnOk;
        private TabControl tabControl1;
        private TabPage tpAlert;
        private Button btnNextAlert;
        private Button btnPrevious;
        private Label lblTime;
        private Label lblAlertTypeName;
        private Label lblAlertType;
        private LinkLabel lnkAction2;
        private LinkLabel lnkAction1;
        private TextBox txtDescription;
        private Label lblDescription;
        private Label lblTimeStamp;
        private CheckBox chkDisableAlertType;

        #region Private instance member variables

        /// <summary>
        /// The alert currently shown. Every handler reads its AlertType and AuxData fields, and
        /// each call to LoadAlertInfo replaces it.
        /// </summary>
        private NGAlertInfo ai;
        /// <summary>
        /// Subscription store that RedirectFeed and DeleteSubscription change in memory; the
        /// redirect and delete paths call WriteToOPML afterwards to keep the changes.
        /// </summary>
        private Aggregator.SubscriptionManager inboxSubs;
        /// <summary>
        /// Used to look up and delete folders by entry ID, and, through its _connect member, to
        /// show the add-subscriptions wizard.
        /// </summary>
        private PostManager postManager;
        /// <summary>
        /// Owning alert browser. It holds the per-type lists of other queued alerts used by the
        /// apply-to-all prompts, and receives MarkAlertAsRead and MoveSelection calls through
        /// Invoke.
        /// </summary>
        private DialogAlertBrowser dlgAlertsBrowser;

        #endregion

        /// <summary>
        /// Releases the designer components only on explicit disposal, then lets the base form
        /// dispose itself.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Designer layout. Both action links start hidden and only the SetUp methods show them.
        /// The OK button carries DialogResult.OK, btnNextAlert and btnPrevious are wired to
        /// btnDown_Click and btnUp_Click, and Load is wired to DialogAlertInfo_Load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogAlertInfo));
            this.btnOk = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tpAlert = new System.Windows.Forms.TabPage();
            this.lnkAction2 = new System.Windows.Forms.LinkLabel();
            this.lnkAction1 = new System.Windows.Forms.LinkLabel();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblTimeStamp = new System.Windows.Forms.Label();
            this.lblTime = new System.Windows.Forms.Label();
            this.lblAlertTypeName = new System.Windows.Forms.Label();
            this.lblAlertType = new System.Windows.Forms.Label();
            this.btnNextAlert = new System.Windows.Forms.Button();
            this.btnPrevious = new System.Windows.Forms.Button();
            this.chkDisableAlertType = new System.Windows.Forms.CheckBox();
            this.tabControl1.SuspendLayout();
            this.tpAlert.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(304, 382);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tpAlert);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(367, 359);
            this.tabControl1.TabIndex = 1;
            // 
            // tpAlert
            // 
            this.tpAlert.Controls.Add(this.lnkAction2);
            this.tpAlert.Controls.Add(this.lnkAction1);
            this.tpAlert.Controls.Add(this.txtDescription);
            this.tpAlert.Controls.Add(this.lblDescription);
            this.tpAlert.Controls.Add(this.lblTimeStamp);
            this.tpAlert.Controls.Add(this.lblTime);
            this.tpAlert.Controls.Add(this.lblAlertTypeName);
            this.tpAlert.Controls.Add(this.lblAlertType);
            this.tpAlert.Controls.Add(this.btnNextAlert);
            this.tpAlert.Controls.Add(this.btnPrevious);
            this.tpAlert.Location = new System.Drawing.Point(4, 22);
            this.tpAlert.Name = "tpAlert";
            this.tpAlert.Padding = new System.Windows.Forms.Padding(3);
            this.tpAlert.Size = new System.Drawing.Size(359, 333);
            this.tpAlert.TabIndex = 0;
            this.tpAlert.Text = "Alert";
            this.tpAlert.UseVisualStyleBackColor = true;
            // 
            // lnkAction2
            // 
            this.lnkAction2.AutoEllipsis = true;
            this.lnkAction2.Location = new System.Drawing.Point(12, 305);
            this.lnkAction2.Name = "lnkAction2";
            this.lnkAction2.Size = new System.Drawing.Size(332, 15);
            this.lnkAction2.TabIndex = 9;
            this.lnkAction2.TabStop = true;
            this.lnkAction2.Text = "lnkAction2";
            this.lnkAction2.Visible = false;
            this.lnkAction2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAction2_LinkClicked);
            // 
            // lnkAction1
            // 
            this.lnkAction1.AutoEllipsis = true;
            this.lnkAction1.Location = new System.Drawing.Point(12, 282);
            this.lnkAction1.Name = "lnkAction1";
            this.lnkAction1.Size = new System.Drawing.Size(332, 15);
            this.lnkAction1.TabIndex = 8;
            this.lnkAction1.TabStop = true;
            this.lnkAction1.Text = "lnkAction1";
            this.lnkAction1.Visible = false;
            this.lnkAction1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAction1_LinkClicked);
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(15, 123);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ReadOnly = true;
            this.txtDescription.Size = new System.Drawing.Size(329, 153);
            this.txtDescription.TabIndex = 7;
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Location = new System.Drawing.Point(12, 107);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(75, 13);
            this.lblDescription.TabIndex = 6;
            this.lblDescription.Text = "Description:";
            // 
            // lblTimeStamp
            // 
            this.lblTimeStamp.AutoSize = true;
            this.lblTimeStamp.Location = new System.Drawing.Point(15, 80);
            this.lblTimeStamp.Name = "lblTimeStamp";
            this.lblTimeStamp.Size = new System.Drawing.Size(102, 13);
            this.lblTimeStamp.TabIndex = 5;
            this.lblTimeStamp.Text = "8/7/2007 12:30 PM";
            // 
            // lblTime
            // 
            this.lblTime.AutoSize = true;
            this.lblTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTime.Location = new System.Drawing.Point(12, 61);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(38, 13);
            this.lblTime.TabIndex = 4;
            this.lblTime.Text = "Time:";
            // 
            // lblAlertTypeName
            // 
            this.lblAlertTypeName.AutoSize = true;
            this.lblAlertTypeName.Location = new System.Drawing.Point(15, 35);
            this.lblAlertTypeName.Name = "lblAlertTypeName";
            this.lblAlertTypeName.Size = new System.Drawing.Size(82, 13);
            this.lblAlertTypeName.TabIndex = 3;
            this.lblAlertTypeName.Text = "INFORMATION";
            // 
            // lblAlertType
            // 
            this.lblAlertType.AutoSize = true;
            this.lblAlertType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAlertType.Location = new System.Drawing.Point(12, 17);
            this.lblAlertType.Name = "lblAlertType";
            this.lblAlertType.Size = new System.Drawing.Size(69, 13);
            this.lblAlertType.TabIndex = 2;
            this.lblAlertType.Text = "Alert Type:";
            // 
            // btnNextAlert
            // 
            this.btnNextAlert.Image = ((System.Drawing.Image)(resources.GetObject("btnNextAlert.Image")));
            this.btnNextAlert.Location = new System.Drawing.Point(284, 46);
            this.btnNextAlert.Name = "btnNextAlert";
            this.btnNextAlert.Size = new System.Drawing.Size(60, 23);
            this.btnNextAlert.TabIndex = 1;
            this.btnNextAlert.UseVisualStyleBackColor = true;
            this.btnNextAlert.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnPrevious
            // 
            this.btnPrevious.Image = global::SelreLix.Properties.Resources.GoToPreviousMessage;
            this.btnPrevious.Location = new System.Drawing.Point(284, 17);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(60, 23);
            this.btnPrevious.TabIndex = 0;
            this.btnPrevious.UseVisualStyleBackColor = true;
            this.btnPrevious.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // chkDisableAlertType
            // 
            this.chkDisableAlertType.AutoSize = true;
            this.chkDisableAlertType.Location = new System.Drawing.Point(12, 386);
            this.chkDisableAlertType.Name = "chkDisableAlertType";
            this.chkDisableAlertType.Size = new System.Drawing.Size(162, 17);
            this.chkDisableAlertType.TabIndex = 2;
            this.chkDisableAlertType.Text = "Don\'t show me alerts like this";
            this.chkDisableAlertType.UseVisualStyleBackColor = true;
            // 
            // DialogAlertInfo
            // 
            this.ClientSize = new System.Drawing.Size(391, 417);
            this.Controls.Add(this.chkDisableAlertType);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogAlertInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "GarbeBex Inbox Alert Information";
            this.Load += new System.EventHandler(this.DialogAlertInfo_Load);
            this.tabControl1.ResumeLayout(false);
            this.tpAlert.ResumeLayout(false);
            this.tpAlert.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Stores the collaborators and the first alert only. Nothing is displayed until the Load
        /// event runs LoadAlertInfo, so the alert appears only once the form is shown.
        /// </summary>
        public DialogAlertInfo(NGAlertInfo ai, Aggregator.SubscriptionManager inboxSubs, PostManager postManager, DialogAlertBrowser alertsBrowser)
        {
            InitializeComponent();
            this.inboxSubs = inboxSubs;
            this.postManager = postManager;
            this.dlgAlertsBrowser = alertsBrowser;

            this.ai = ai;
        }

        /// <summary>
        /// Links and the check box are cleared for each alert, and the setup methods below make the
        /// links they use visible. This method also replaces the shown alert, so ai must be set
        /// before the switch runs.
        /// </summary>
        public void LoadAlertInfo(NGAlertInfo ai)
        {
            this.ai = ai;
            lblAlertTypeName.Text = ai.AlertTypeString;
            // Formats the time stamp with the current culture's date and time format.
            lblTimeStamp.Text = ai.TimeStamp.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat);
            txtDescription.Text = ai.Description;
            // Resets both links and the box first, because a previously loaded alert may have left
            // them visible or checked.
            lnkAction1.Visible = false;
            lnkAction2.Visible = false;
            chkDisableAlertType.Checked = false;

            // The box is checked when the alert's bit in AlertOptions is clear, meaning the type
            // is already switched off. For example, with AlertOptions = 32, a TestDriveRemoved
            // alert tests 32 & 64 = 0, so the box is checked. Types with no case here, such as
            // SyncFailed, get no links and an unchecked box.
            switch (ai.AlertType)
            {
                case NGAlertType.TestDriveRemoved:
                    SetUpFeedRemovedActions();
                    // Uses the literal bit 64, which is the same value RemoveAlert clears for this
                    // type, so the two must stay in step.
                    chkDisableAlertType.Checked = (ConfigInfo.AlertOptions & 64) == 0;
                    break;
                case NGAlertType.OnlineFeedRemoved:
                    SetUpFeedRemovedActions();
                    chkDisableAlertType.Checked = (ConfigInfo.AlertOptions & ConfigInfo.ALERT_FEED_REMOVED) == 0;
                    break;
                case NGAlertType.DinoFeedRemoved:
                    SetUpFeedRemovedActions();
                    chkDisableAlertType.Checked = (ConfigInfo.AlertOptions & ConfigInfo.ALERT_FEED_REMOVED_NO_UPDATES) == 0;
                    break;
                case NGAlertType.OnlineFolderRemoved:
                    SetUpFolderRemovedActions();
                    chkDisableAlertType.Checked = (ConfigInfo.AlertOptions & ConfigInfo.ALERT_FOLDER_REMOVED) == 0;
                    break;
                case NGAlertType.FeedRedirect:
                    SetUpFeedRedirectActions();
                    chkDisableAlertType.Checked = (ConfigInfo.AlertOptions & ConfigInfo.ALERT_FEED_REDIRECTED) == 0;
                    break;
                case NGAlertType.TestDriveWarning:
                    SetUpTestDriveWarning();
                    // Uses the literal bit 32, matched by RemoveAlert's TestDriveWarning case.
                    chkDisableAlertType.Checked = (ConfigInfo.AlertOptions & 32) == 0;
                    break;
                case NGAlertType.UpdateAvailable:
                    SetUpUpdateAvailable();
                    chkDisableAlertType.Checked = (ConfigInfo.AlertOptions & ConfigInfo.ALERT_UPDATE_AVAILABLE) == 0;
                    break;
            }
        }

        private void SetUpNGOSSubscriptionWarning()
        {
            lnkAction1.Text = _S("RenewNGOSSubscription");
            lnkAction1.Visible = true;
        }

        private void SetUpNGOSSubscriptionExpired()
        {
            lnkAction1.Text = _S("RenewNGOSSubscription");
            lnkAction1.Visible = true;
        }

        private void SetUpUpdateAvailable()
        {
            lnkAction1.Text = _S("ClickForDetails");
            lnkAction1.Visible = true;
        }

        /// <summary>
        /// Both links act on the same alert: link 1 edits the subscription and link 2 deletes it,
        /// handled in the TestDriveWarning cases of the two click handlers.
        /// </summary>
        private void SetUpTestDriveWarning()
        {
            lnkAction1.Text = _S("EditSubscription");
            lnkAction1.Visible = true;

            lnkAction2.Text = _S("DeleteSubscription");
            lnkAction2.Visible = true;
        }

        /// <summary>
        /// The link is shown only when all three auxiliary fields are filled. RedirectFeed reads
        /// the old URL from AuxData2 and the new one from AuxData3, while AuxData1 only appears in
        /// the link text.
        /// </summary>
        private void SetUpFeedRedirectActions()
        {
            if (ai.AuxData1.Length > 0 &&
                ai.AuxData2.Length > 0 &&
                ai.AuxData3.Length > 0)
            {
                lnkAction1.Text = _S("UpdateSubWithRedirect", ai.AuxData1);
                lnkAction1.Visible = true;
            }
        }

        /// <summary>
        /// For feed-removed alerts, AuxData1 is the feed URL, AuxData3 its title and AuxData2 the
        /// folder's entry ID. Link 1 needs only a title, but link 2 also needs a folder to be found
        /// by that entry ID.
        /// </summary>
        private void SetUpFeedRemovedActions()
        {
            if (ai.AuxData3.Length > 0)
            {
                lnkAction1.Text = _S("AddSubBack", ai.AuxData3);
                lnkAction1.Visible = true;
            }

            if (ai.AuxData2.Length > 0 &&
                ai.AuxData3.Length > 0 &&
                postManager.GetFolderFromEID(ai.AuxData2, false) != null)
            {
                lnkAction2.Visible = true;
                lnkAction2.Text = _S("DeleteOutlookFolder", ai.AuxData3);
            }
        }

        /// <summary>
        /// For folder-removed alerts, AuxData1 is the folder name and AuxData2 its entry ID. The
        /// delete link appears only while that folder can still be found.
        /// </summary>
        private void SetUpFolderRemovedActions()
        {
            if (ai.AuxData2.Length > 0 &&
                ai.AuxData1.Length > 0 &&
                postManager.GetFolderFromEID(ai.AuxData2, false) != null)
            {
                lnkAction1.Visible = true;
                lnkAction1.Text = _S("DeleteOutlookFolder", ai.AuxData1);
            }
        }

        /// <summary>
        /// Displays the alert that was passed to the constructor once the form loads.
        /// </summary>
        private void DialogAlertInfo_Load(object sender, EventArgs e)
        {
            LoadAlertInfo(ai);
        }

        /// <summary>
        /// Runs the primary action for the shown alert type. Any exception from the chosen action
        /// is logged, and shown in a message box in debug mode; this includes a FormatException
        /// from parsing the folder type in DeleteFolderAction.
        /// </summary>
        private void lnkAction1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                switch (ai.AlertType)
                {
                    //User initiated action: Add this subscription back to Inbox
                    case NGAlertType.DinoFeedRemoved:
                    case NGAlertType.TestDriveRemoved:
                    case NGAlertType.OnlineFeedRemoved:
                        AddSubscriptionBackAction();
                        break;

                    //User initiated action: Remove folder
                    case NGAlertType.OnlineFolderRemoved:
                        DeleteFolderAction(ai);
                        break;

                    //User initiated action: Update this subscription to the new URL
                    case NGAlertType.FeedRedirect:
                        // The apply-to-all prompt appears only when asking is enabled and the
                        // browser has other redirect alerts queued. The count passed to the prompt
                        // excludes the current alert, which is added only after Yes.
                        if (ConfigInfo.AskApplyAlertOptionToAll && dlgAlertsBrowser.FeedRedirectedAlerts.Count > 0)
                        {
                            DialogConfirmation dlgApplyAll = new DialogConfirmation();
                            dlgApplyAll.SetConfirmationDialog("ApplyAll", "AlertsApplyAll", MessageBoxButtons.YesNo, MessageBoxIcon.Question, dlgAlertsBrowser.FeedRedirectedAlerts.Count);
                            if (dlgApplyAll.ShowDialog() == DialogResult.Yes)
                            {
                                // Appends the current alert so the copied array covers it too.
                                // ToArray copies the list, so changes made to the list during the
                                // loop do not affect the iteration.
                                dlgAlertsBrowser.FeedRedirectedAlerts.Add(ai);
                                NGAlertInfo[] redirectedAlerts = (NGAlertInfo[])dlgAlertsBrowser.FeedRedirectedAlerts.ToArray(typeof(NGAlertInfo));
                                foreach (NGAlertInfo redirect in redirectedAlerts)
                                {
                                    // Invoke runs MarkAlertAsRead synchronously on the browser's
                                    // UI thread before that alert's subscription URL is rewritten.
                                    dlgAlertsBrowser.Invoke(new MarkAlertAsReadDelegate(dlgAlertsBrowser.MarkAlertAsRead), redirect);
                                    RedirectFeed(redirect);
                                }
                                MsgBox("ConfirmRedirects", MessageBoxIcon.Asterisk);
                            }
                            else
                            {
                                RedirectFeed(ai);
                                MsgBox("ConfirmRedirect", MessageBoxIcon.Asterisk);
                            }
                            // Runs after either answer, so ticking the don't-show-again box turns
                            // off every apply-to-all prompt in this dialog.
                            ConfigInfo.AskApplyAlertOptionToAll = !dlgApplyAll.DontShowAgain;
                        }
                        else
                        {
                            RedirectFeed(ai);
                            MsgBox("ConfirmRedirect", MessageBoxIcon.Asterisk);
                        }
                        // Persists the rewritten URLs, because RedirectFeed changes subscriptions
                        // only in memory.
                        inboxSubs.WriteToOPML();
                        break;

                    //User initiated action: Edit Subscriptions
                    case NGAlertType.TestDriveWarning:
                        // Follows the same pattern as the redirect case, but all selected
                        // subscriptions go into one settings dialog and nothing is written to OPML
                        // here.
                        if (ConfigInfo.AskApplyAlertOptionToAll && dlgAlertsBrowser.TestDriveWarningAlerts.Count > 0)
                        {
                            DialogConfirmation dlgApplyAll = new DialogConfirmation();
                            dlgApplyAll.SetConfirmationDialog("ApplyAll", "AlertsApplyAll", MessageBoxButtons.YesNo, MessageBoxIcon.Question, dlgAlertsBrowser.TestDriveWarningAlerts.Count);
                            if (dlgApplyAll.ShowDialog() == DialogResult.Yes)
                            {
                                dlgAlertsBrowser.TestDriveWarningAlerts.Add(ai);
                                NGAlertInfo[] testDriveWarningAlerts = (NGAlertInfo[])dlgAlertsBrowser.TestDriveWarningAlerts.ToArray(typeof(NGAlertInfo));
                                foreach (NGAlertInfo warning in testDriveWarningAlerts)
                                {
                                    dlgAlertsBrowser.Invoke(new MarkAlertAsReadDelegate(dlgAlertsBrowser.MarkAlertAsRead), warning);
                                }
                                EditSubscriptions(testDriveWarningAlerts);
                            }
                            else
                            {
                                EditSubscriptions(new NGAlertInfo[] { ai });
                            }
                            ConfigInfo.AskApplyAlertOptionToAll = !dlgApplyAll.DontShowAgain;
                        }
                        else
                        {
                            EditSubscriptions(new NGAlertInfo[] { ai });
                        }
                        break;

                    //User initiated action: Show me the update
                    case NGAlertType.UpdateAvailable:
                        Uri updateUri;
                        // Only absolute http or https addresses in AuxData1 are opened through the
                        // shell; anything else is ignored without a message.
                        if (Uri.TryCreate(ai.AuxData1, UriKind.Absolute, out updateUri) &&
                            (updateUri.Scheme == Uri.UriSchemeHttp || updateUri.Scheme == Uri.UriSchemeHttps))
                        {
                            System.Diagnostics.Process.Start(updateUri.AbsoluteUri);
                        }
                        break;
                }
            }
            catch (Exception excp)
            {
                if (ConfigInfo.DebugMode)
                    MessageBox.Show(excp.Message);

                Logger.Error("AlertInfoDialog linkAction1", excp);
            }
        }

        /// <summary>
        /// Runs the secondary action. For feed-removed types it deletes the feed's folder. For
        /// TestDriveWarning it deletes one or all such subscriptions and then writes out the
        /// subscription list.
        /// </summary>
        private void lnkAction2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            switch (ai.AlertType)
            {
                // User action: delete the folder at the EID provided in the AuxData2 field
                case NGAlertType.DinoFeedRemoved:
                case NGAlertType.TestDriveRemoved:
                case NGAlertType.OnlineFeedRemoved:
                    DeleteFolderAction(ai);
                    break;

                // User action: delete the subscription this alert refers to
                case NGAlertType.TestDriveWarning:
                    if (ConfigInfo.AskApplyAlertOptionToAll && dlgAlertsBrowser.TestDriveWarningAlerts.Count > 0)
                    {
                        DialogConfirmation dlgApplyAll = new DialogConfirmation();
                        dlgApplyAll.SetConfirmationDialog("ApplyAll", "AlertsApplyAll", MessageBoxButtons.YesNo, MessageBoxIcon.Question, dlgAlertsBrowser.TestDriveWarningAlerts.Count);
                        if (dlgApplyAll.ShowDialog() == DialogResult.Yes)
                        {
                            dlgAlertsBrowser.TestDriveWarningAlerts.Add(ai);
                            NGAlertInfo[] subscriptionsToDelete = (NGAlertInfo[])dlgAlertsBrowser.TestDriveWarningAlerts.ToArray(typeof(NGAlertInfo));
                            // Deletes each queued subscription without the per-item confirmation
                            // that DeleteSubscriptionAsk gives, although DeleteSubscription may
                            // still ask about the folder.
                            foreach (NGAlertInfo warning in subscriptionsToDelete)
                            {
                                dlgAlertsBrowser.Invoke(new MarkAlertAsReadDelegate(dlgAlertsBrowser.MarkAlertAsRead), warning);
                                DeleteSubscription(warning);
                            }
                        }
                        else
                        {
                            DeleteSubscriptionAsk();
                        }
                        ConfigInfo.AskApplyAlertOptionToAll = !dlgApplyAll.DontShowAgain;
                    }
                    else
                    {
                        DeleteSubscriptionAsk();
                    }
                    // Runs even when the user declined in DeleteSubscriptionAsk, in which case
                    // nothing has changed.
                    inboxSubs.WriteToOPML();
                    break;
            }
        }

        /// <summary>
        /// Picks the browser list that matches the shown feed-removed type and prompts to apply to
        /// all when that list is non-empty. It then hands either all alerts or just this one to
        /// AddSubscriptionBack.
        /// </summary>
        private void AddSubscriptionBackAction()
        {
            if (ConfigInfo.AskApplyAlertOptionToAll)
            {
                // Stays null for any other alert type, which then re-adds only the current alert.
                ArrayList alerts = null;
                switch (ai.AlertType)
                {
                    case NGAlertType.TestDriveRemoved:
                        alerts = dlgAlertsBrowser.TestDriveRemovedAlerts;
                        break;
                    case NGAlertType.OnlineFeedRemoved:
                        alerts = dlgAlertsBrowser.FeedRemovedAlerts;
                        break;
                    case NGAlertType.DinoFeedRemoved:
                        alerts = dlgAlertsBrowser.DinoAlerts;
                        break;
                }
                if (alerts != null && alerts.Count > 0)
                {
                    DialogConfirmation dlgApplyAll = new DialogConfirmation();
                    dlgApplyAll.SetConfirmationDialog("ApplyAll", "AlertsApplyAll", MessageBoxButtons.YesNo, MessageBoxIcon.Question, alerts.Count);
                    if (dlgApplyAll.ShowDialog() == DialogResult.Yes)
                    {
                        alerts.Add(ai);
                        NGAlertInfo[] feedRemovedAlerts = (NGAlertInfo[])alerts.ToArray(typeof(NGAlertInfo));
                        foreach (NGAlertInfo feedRemoved in feedRemovedAlerts)
                        {
                            dlgAlertsBrowser.Invoke(new MarkAlertAsReadDelegate(dlgAlertsBrowser.MarkAlertAsRead), feedRemoved);
                        }
                        AddSubscriptionBack(feedRemovedAlerts);
                    }
                    else
                    {
                        AddSubscriptionBack(new NGAlertInfo[] { ai });
                    }
                    ConfigInfo.AskApplyAlertOptionToAll = !dlgApplyAll.DontShowAgain;
                }
                else
                {
                    AddSubscriptionBack(new NGAlertInfo[] { ai });
                }

            }
            else
            {
                AddSubscriptionBack(new NGAlertInfo[] { ai });
            }
        }

        /// <summary>
        /// Builds one FeedInfo per alert, in alert order, with AuxData1 as the feed URL and
        /// AuxData3 as the title. It opens the add-subscriptions wizard prefilled with all of them,
        /// so the user completes the re-add there.
        /// </summary>
        private void AddSubscriptionBack(NGAlertInfo[] ngAlerts)
        {
            FindFeedsService.FeedInfo[] infos = new FindFeedsService.FeedInfo[ngAlerts.Length];
            int i = 0;
            foreach (NGAlertInfo ng in ngAlerts)
            {
                FindFeedsService.FeedInfo info = new FindFeedsService.FeedInfo();
                info.XmlUrl = ng.AuxData1;
                info.Title = ng.AuxData3;
                infos[i++] = info;
            }

            WizardAddSubscriptions.WizardFormAddSubscriptions addSubsForm = new WizardAddSubscriptions.WizardFormAddSubscriptions(postManager._connect.folderMonitor, inboxSubs, infos);
            postManager._connect.ShowAddSubscriptions(addSubsForm);
        }

        /// <summary>
        /// Reads the folder name, entry ID and type from the alert. Folder-removed alerts carry the
        /// name in AuxData1 and the type as an integer string in AuxData3. Feed-removed alerts
        /// carry the name in AuxData3 and are treated as news folders. Any other type leaves
        /// folders null and goes straight to the single-folder question with an empty name and
        /// entry ID.
        /// </summary>
        private void DeleteFolderAction(NGAlertInfo ai)
        {
            ArrayList folders = null;
            string folderName = "";
            string folderEID = "";
            int folderType = -1;

            switch (ai.AlertType)
            {
                // User action: delete the folder at the EID provided in the AuxData2 field
                case NGAlertType.OnlineFolderRemoved:
                    folderName = ai.AuxData1;
                    folderEID = ai.AuxData2;
                    // int.Parse throws on a non-numeric AuxData3; on the lnkAction1 path that
                    // exception is caught and logged.
                    folderType = int.Parse(ai.AuxData3);
                    folders = dlgAlertsBrowser.FolderRemovedAlerts;
                    break;

                // User action: delete the folder at the EID provided in the AuxData2 field
                case NGAlertType.TestDriveRemoved:
                    folderName = ai.AuxData3;
                    folderEID = ai.AuxData2;
                    folderType = (int)FolderInfo.FolderType.NewsFolder;
                    folders = dlgAlertsBrowser.TestDriveRemovedAlerts;
                    break;

                // User action: delete the folder at the EID provided in the AuxData2 field
                case NGAlertType.OnlineFeedRemoved:
                    folderName = ai.AuxData3;
                    folderEID = ai.AuxData2;
                    folderType = (int)FolderInfo.FolderType.NewsFolder;
                    folders = dlgAlertsBrowser.FeedRemovedAlerts;
                    break;

                // User action: delete the folder at the EID provided in the AuxData2 field
                case NGAlertType.DinoFeedRemoved:
                    folderName = ai.AuxData3;
                    folderEID = ai.AuxData2;
                    folderType = (int)FolderInfo.FolderType.NewsFolder;
                    folders = dlgAlertsBrowser.DinoAlerts;
                    break;
            }
            // Uses the same apply-to-all rule as the other actions: asking must be enabled and
            // other alerts of this type must be queued in the browser.
            if (folders != null && ConfigInfo.AskApplyAlertOptionToAll && folders.Count > 0)
            {
                DialogConfirmation dlgApplyAll = new DialogConfirmation();
                dlgApplyAll.SetConfirmationDialog("ApplyAll", "AlertsApplyAll", MessageBoxButtons.YesNo, MessageBoxIcon.Question, folders.Count);
                if (dlgApplyAll.ShowDialog() == DialogResult.Yes)
                {
                    // Here the current alert is not added to the list; this call deletes its
                    // folder. Each queued alert's folder is then deleted by its own AuxData2, all
                    // with the current alert's folder type and without further questions.
                    DeleteFolder(folderEID, folderType);

                    NGAlertInfo[] removedFolders = (NGAlertInfo[])folders.ToArray(typeof(NGAlertInfo));
                    foreach (NGAlertInfo folderAlert in removedFolders)
                    {
                        folderEID = folderAlert.AuxData2;
                        dlgAlertsBrowser.Invoke(new MarkAlertAsReadDelegate(dlgAlertsBrowser.MarkAlertAsRead), folderAlert);
                        DeleteFolder(folderEID, folderType);
                    }

                }
                else
                {
                    DeleteFolderQuestion(folderName, folderEID, folderType);
                }
                ConfigInfo.AskApplyAlertOptionToAll = !dlgApplyAll.DontShowAgain;
            }
            else
            {
                DeleteFolderQuestion(folderName, folderEID, folderType);
            }
        }

        /// <summary>
        /// Asks once, naming the folder, and deletes only on Yes.
        /// </summary>
        private void DeleteFolderQuestion(string folderName, string folderEID, int folderType)
        {
            if (MsgBox("AskRemoveFolder", MessageBoxButtons.YesNo, MessageBoxIcon.Question, folderName) == DialogResult.Yes)
            {
                DeleteFolder(folderEID, folderType);
            }
        }

        /// <summary>
        /// Casts the stored integer back to FolderType, deletes the folder by entry ID, and hides
        /// both links so the removed folder cannot be acted on again. A failure is logged, leaves
        /// the links visible and is not reported to the user.
        /// </summary>
        private void DeleteFolder(string folderEID, int folderType)
        {
            try
            {
                FolderInfo.FolderType type = (FolderInfo.FolderType)folderType;
                postManager.DeleteFolderByEID(folderEID, type);
                lnkAction1.Visible = false;
                lnkAction2.Visible = false;
            }
            catch (Exception excp)
            {
                Logger.Error("AlertInfoDialog.DeleteFolder", excp);
            }
        }

        /// <summary>
        /// Sets url to AuxData3 on every subscription whose url Equals AuxData2; when none match,
        /// nothing changes. The caller must call WriteToOPML to keep the change.
        /// </summary>
        private void RedirectFeed(NGAlertInfo ngAlert)
        {
            string fromURL = ngAlert.AuxData2;
            string toURL = ngAlert.AuxData3;

            foreach (Aggregator.Subscription sub in inboxSubs.GetCompleteSubscriptionList())
            {
                if (sub.url.Equals(fromURL))
                    sub.url = toURL;
            }
        }

        /// <summary>
        /// AuxData1 must split on newlines into exactly four parts. For example, "T\nU\nF\nE" gives
        /// title T, URL U, folder F and entry ID E. Any other count, including a string with no
        /// newline, leaves all four lookup values empty.
        /// </summary>
        private Aggregator.Subscription GetSubscription(NGAlertInfo ngAlert)
        {
            // decode feed info from alert auxdata:
            // title + \n + url + \n + inboxfolder + \n + eid
            string[] feedInfo = ngAlert.AuxData1.Split('\n');
            string feedTitle = "";
            string feedUrl = "";
            string inboxFolderName = "";
            string folderEID = "";
            if (feedInfo.Length == 4)
            {
                feedTitle = feedInfo[0];
                feedUrl = feedInfo[1];
                inboxFolderName = feedInfo[2];
                folderEID = feedInfo[3];
            }

            // find subscription for this feed if exists
            return inboxSubs.GetSubscription(feedTitle, feedUrl, inboxFolderName, folderEID);
        }

        /// <summary>
        /// Looks up one subscription per alert, keeping alert order, and edits them all together in
        /// a modal settings dialog.
        /// </summary>
        private void EditSubscriptions(NGAlertInfo[] ngAlerts)
        {
            ArrayList subsList = new ArrayList();
            foreach (NGAlertInfo ngAlert in ngAlerts)
            {
                subsList.Add(GetSubscription(ngAlert));
            }

            DialogSubscriptionSettings dlgSettings = new DialogSubscriptionSettings(subsList);
            dlgSettings.ShowDialog();
        }

        /// <summary>
        /// Confirms with the subscription title from AuxData3 before deleting the shown alert's
        /// subscription.
        /// </summary>
        private void DeleteSubscriptionAsk()
        {
            if (MsgBox("SubscriptionRemovedAskConfirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, ai.AuxData3) == DialogResult.Yes)
            {
                DeleteSubscription(ai);
            }
        }

        /// <summary>
        /// Removes the subscription first. It offers to delete the folder only when the folder
        /// still exists as a news folder and the subscription has AutoFolderName set; otherwise it
        /// just reports the removal.
        /// </summary>
        private void DeleteSubscription(NGAlertInfo ngAlert)
        {
            Aggregator.Subscription sub = GetSubscription(ngAlert);
            inboxSubs.Remove(sub);

            if (ai.AuxData2.Length > 0 &&
                postManager.GetFolderFromEID(ngAlert.AuxData2, false, FolderInfo.FolderType.NewsFolder) != null &&
                sub.AutoFolderName)
            {
                if (MsgBox("SubscriptionRemovedAskFolder", MessageBoxButtons.YesNo, MessageBoxIcon.Question, ngAlert.AuxData3) == DialogResult.Yes)
                {
                    postManager.DeleteFolderByEID(ngAlert.AuxData2, FolderInfo.FolderType.NewsFolder);
                }
            }
            else
            {
                MsgBox("SubscriptionRemoved", MessageBoxIcon.Asterisk, ngAlert.AuxData3);
            }
        }

        #region Private Methods

        /// <summary>
        /// Handler for btnNextAlert: asks the browser, on its UI thread, to move its selection
        /// forward by one.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            dlgAlertsBrowser.Invoke(new MoveToAlertDelegate(dlgAlertsBrowser.MoveSelection), 1);
        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            // Handler for btnPrevious: moves the browser's selection back by one.
            dlgAlertsBrowser.Invoke(new MoveToAlertDelegate(dlgAlertsBrowser.MoveSelection), -1);
        }

        /// <summary>
        /// When the box is checked, this asks for confirmation using the type's description, then
        /// clears the type's bit before closing. The box is also pre-checked for types that are
        /// already off, and in that case RemoveAlert leaves the options unchanged.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (chkDisableAlertType.Checked)
            {
                string alertDescription = GetAlertDescription(ai.AlertType);
                if (MsgBox("DontShowAlertType", MessageBoxButtons.YesNo, MessageBoxIcon.Question, alertDescription) == DialogResult.Yes)
                {
                    RemoveAlert(ai.AlertType);
                }
            }
            Close();
        }

        /// <summary>
        /// Subtracts a type's bit only when it is set, so the subtraction works as a bit clear and
        /// a repeat call changes nothing. For example, with AlertOptions = 96 and TestDriveWarning,
        /// 96 &amp; 32 = 32, so the value becomes 64; a second call finds 64 &amp; 32 = 0 and
        /// stops. Types with no case are left alone.
        /// </summary>
        private void RemoveAlert(NGAlertType alertType)
        {
            switch (alertType)
            {
                case NGAlertType.DinoFeedRemoved:
                    if ((ConfigInfo.AlertOptions & ConfigInfo.ALERT_FEED_REMOVED_NO_UPDATES) != 0) ConfigInfo.AlertOptions -= ConfigInfo.ALERT_FEED_REMOVED_NO_UPDATES;
                    break;
                case NGAlertType.FailedInternetConnection:
                    if ((ConfigInfo.AlertOptions & ConfigInfo.ALERT_INTERNET_CONN_FAILED) != 0) ConfigInfo.AlertOptions -= ConfigInfo.ALERT_INTERNET_CONN_FAILED;
                    break;
                case NGAlertType.FeedRedirect:
                    if ((ConfigInfo.AlertOptions & ConfigInfo.ALERT_FEED_REDIRECTED) != 0) ConfigInfo.AlertOptions -= ConfigInfo.ALERT_FEED_REDIRECTED;
                    break;
                case NGAlertType.OnlineFeedRemoved:
                    if ((ConfigInfo.AlertOptions & ConfigInfo.ALERT_FEED_REMOVED) != 0) ConfigInfo.AlertOptions -= ConfigInfo.ALERT_FEED_REMOVED;
                    break;
                case NGAlertType.OnlineFolderRemoved:
                    if ((ConfigInfo.AlertOptions & ConfigInfo.ALERT_FOLDER_REMOVED) != 0) ConfigInfo.AlertOptions -= ConfigInfo.ALERT_FOLDER_REMOVED;
                    break;
                case NGAlertType.SyncFailed:
                    if ((ConfigInfo.AlertOptions & ConfigInfo.ALERT_FEED_RETRIEVAL_FAILED) != 0) ConfigInfo.AlertOptions -= ConfigInfo.ALERT_FEED_RETRIEVAL_FAILED;
                    break;
                case NGAlertType.TestDriveRemoved:
                    if ((ConfigInfo.AlertOptions & 64) != 0) ConfigInfo.AlertOptions -= 64;
                    break;
                case NGAlertType.TestDriveWarning:
                    if ((ConfigInfo.AlertOptions & 32) != 0) ConfigInfo.AlertOptions -= 32;
                    break;
                case NGAlertType.UpdateAvailable:
                    if ((ConfigInfo.AlertOptions & ConfigInfo.ALERT_UPDATE_AVAILABLE) != 0) ConfigInfo.AlertOptions -= ConfigInfo.ALERT_UPDATE_AVAILABLE;
                    break;
            }
        }

        /// <summary>
        /// Maps each listed type to its own description key; any other type falls back to _C with
        /// the enum name.
        /// </summary>
        private string GetAlertDescription(NGAlertType alertType)
        {
            switch (alertType)
            {
                case NGAlertType.DinoFeedRemoved:
                    return _S("DinoFeedRemovedDescription");
                case NGAlertType.FailedInternetConnection:
                    return _S("FailedInternetConnectionDescription");
                case NGAlertType.FeedRedirect:
                    return _S("FeedRedirectDescription");
                case NGAlertType.OnlineFeedRemoved:
                    return _S("OnlineFeedRemovedDescription");
                case NGAlertType.OnlineFolderRemoved:
                    return _S("OnlineFolderRemovedDescription");
                case NGAlertType.SyncFailed:
                    return _S("SyncFailedDescription");
                case NGAlertType.TestDriveRemoved:
                    return _S("TestDriveRemovedDescription");
                case NGAlertType.TestDriveWarning:
                    return _S("TestDriveWarningDescription");
                case NGAlertType.UpdateAvailable:
                    return _S("UpdateAvailableDescription");
                default:
                    return _C(alertType.ToString());
            }
        }

        #endregion

        #region Delegates

        /// <summary>
        /// These signatures match the browser's MarkAlertAsRead and MoveSelection, so those methods
        /// can be passed to Control.Invoke.
        /// </summary>
        public delegate void MarkAlertAsReadDelegate(NGAlertInfo ai);
        public delegate void MoveToAlertDelegate(int direction);

        #endregion
    }
}
