/*
 * Lets the user tick newsgroups from the list held on the add-subscription wizard form and turns
 * the ticks into feed entries. Group names, the ticked set and the outgoing feed list all live on
 * the wizard form and are read through the properties below, so this page keeps no copy. Each
 * activation rebuilds the checked list from that shared state. Typing in the filter box narrows
 * the list without touching the ticked set, and each tick updates the set at once. Next turns
 * every ticked name into a feed entry and names the folder page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using SelreLix.WizardBase;

namespace SelreLix.WizardAddSubscriptions
{
    public class wpAddSubscriptionNNTPChooseGroups : ExtWizardPage
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblSelectNewsGroups;
        private Label lblFilter;
        private TextBox txtFilter;
        private CheckedListBox cklbNewsGroups;

        public wpAddSubscriptionNNTPChooseGroups()
            : base()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// These properties read the wizard form anew on each access and assume the page sits in a
        /// WizardFormAddSubscriptions.
        /// </summary>
        protected ArrayList NntpGroups
        {
            get
            {
                return (Wizard as WizardFormAddSubscriptions).NntpGroups;
            }
        }

        protected ArrayList SelectedNntpGroups
        {
            get
            {
                return (Wizard as WizardFormAddSubscriptions).SelectedNntpGroups;
            }
        }

        protected ArrayList NewFeedInfos
        {
            get
            {
                return (Wizard as WizardFormAddSubscriptions).NewFeeds;
            }
        }

        protected string NntpServerName
        {
            get
            {
                return (Wizard as WizardFormAddSubscriptions).NntpServerName;
            }
        }

        protected string NntpUserName
        {
            get
            {
                return (Wizard as WizardFormAddSubscriptions).NntpUserName;
            }
        }

        protected string NntpPassword
        {
            get
            {
                return (Wizard as WizardFormAddSubscriptions).NntpPassword;
            }
        }

        protected internal override bool OnSetActive()
        {
            if (!base.OnSetActive())
                return false;

            Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Next);

            // fill the list of newsgroups
            cklbNewsGroups.Items.Clear();
            // Emptying the shared feed list here means that going Back and then Next again
            // rebuilds it from the ticks rather than appending a second set.
            NewFeedInfos.Clear();

            this.txtFilter.Text = "";
            cklbNewsGroups.Items.Clear();

            foreach (string ngName in NntpGroups)
            {
                // Ticks are restored from the shared set, so earlier choices survive leaving and
                // reentering the page.
                bool chk = SelectedNntpGroups.IndexOf(ngName) >= 0;
                cklbNewsGroups.Items.Add(ngName, chk);
            }

            return true;
        }

        protected internal override string OnWizardNext()
        {
            // The count covers the whole ticked set, including groups hidden by the current
            // filter; with none ticked, a message is shown and null is returned instead of a page
            // name.
            if (SelectedNntpGroups.Count == 0)
            {
                MsgBox("NoNntpGroupsSelected", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return null;
            }

            // create the list of feed infos
            foreach (string ngName in SelectedNntpGroups)
            {
                FindFeedsService.FeedInfo fi = new FindFeedsService.FeedInfo();
                fi.Title = ngName;
                fi.XmlUrl = "news://" + NntpServerName + "/" + ngName;
                NewFeedInfos.Add(fi);
            }

            return "wpAddSubscriptionSelectFolders";
        }

        private void txtFilter_TextChanged(object sender, EventArgs e)
        {
            // Matching is a case-sensitive substring search on the trimmed text, so "lang" keeps a
            // group named comp.lang.misc.
            string filterStr = txtFilter.Text.Trim();

            // BeginUpdate and EndUpdate stop the list from redrawing for every item added.
            this.cklbNewsGroups.BeginUpdate();
            cklbNewsGroups.Items.Clear();

            if(filterStr.Length == 0)
            {
                foreach (string ngName in NntpGroups)
                {
                    bool chk = SelectedNntpGroups.IndexOf(ngName) >= 0;
                    cklbNewsGroups.Items.Add(ngName, chk);
                }
            }
            else
            {
                foreach (string ngName in NntpGroups)
                {
                    if (ngName.IndexOf(filterStr) >= 0)
                    {
                        bool chk = SelectedNntpGroups.IndexOf(ngName) >= 0;
                        cklbNewsGroups.Items.Add(ngName, chk);
                    }
                }
            }

            this.cklbNewsGroups.EndUpdate();
        }

        private void cklbNewsGroups_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the box changes, so the new state comes from e.NewValue, not
            // from the control.
            string ngName = this.cklbNewsGroups.Items[e.Index].ToString();
            bool chk = e.NewValue == CheckState.Checked;

            if (chk == true)
            {
                // The IndexOf check keeps a name from entering the set twice; Remove on an absent
                // name leaves the list unchanged.
                if (SelectedNntpGroups.IndexOf(ngName) < 0)
                    SelectedNntpGroups.Add(ngName);
            }
            else
            {
                SelectedNntpGroups.Remove(ngName);
            }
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
            this.lblSelectNewsGroups = new System.Windows.Forms.Label();
            this.lblFilter = new System.Windows.Forms.Label();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.cklbNewsGroups = new System.Windows.Forms.CheckedListBox();
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Text = "Select Newsgroups";
            // 
            // lblSelectNewsGroups
            // 
            this.lblSelectNewsGroups.AutoSize = true;
            this.lblSelectNewsGroups.Location = new System.Drawing.Point(88, 56);
            this.lblSelectNewsGroups.Name = "lblSelectNewsGroups";
            this.lblSelectNewsGroups.Size = new System.Drawing.Size(273, 13);
            this.lblSelectNewsGroups.TabIndex = 2;
            this.lblSelectNewsGroups.Text = "Select which newsgroups you would like to subscribe to:";
            // 
            // lblFilter
            // 
            this.lblFilter.AutoSize = true;
            this.lblFilter.Location = new System.Drawing.Point(88, 84);
            this.lblFilter.Name = "lblFilter";
            this.lblFilter.Size = new System.Drawing.Size(32, 13);
            this.lblFilter.TabIndex = 3;
            this.lblFilter.Text = "Filter:";
            // 
            // txtFilter
            // 
            this.txtFilter.Location = new System.Drawing.Point(91, 100);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(384, 20);
            this.txtFilter.TabIndex = 4;
            this.txtFilter.TextChanged += new System.EventHandler(this.txtFilter_TextChanged);
            // 
            // cklbNewsGroups
            // 
            this.cklbNewsGroups.CheckOnClick = true;
            this.cklbNewsGroups.FormattingEnabled = true;
            this.cklbNewsGroups.Location = new System.Drawing.Point(91, 126);
            this.cklbNewsGroups.Name = "cklbNewsGroups";
            this.cklbNewsGroups.Size = new System.Drawing.Size(384, 184);
            this.cklbNewsGroups.TabIndex = 5;
            this.cklbNewsGroups.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.cklbNewsGroups_ItemCheck);
            // 
            // wpAddSubscriptionNNTPChooseGroups
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.lblSelectNewsGroups);
            this.Controls.Add(this.cklbNewsGroups);
            this.Controls.Add(this.txtFilter);
            this.Controls.Add(this.lblFilter);
            this.Name = "wpAddSubscriptionNNTPChooseGroups";
            this.Controls.SetChildIndex(this.lblFilter, 0);
            this.Controls.SetChildIndex(this.txtFilter, 0);
            this.Controls.SetChildIndex(this.cklbNewsGroups, 0);
            this.Controls.SetChildIndex(this.titleLabel, 0);
            this.Controls.SetChildIndex(this.lblSelectNewsGroups, 0);
            this.Controls.SetChildIndex(this.watermarkPicture, 0);
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
