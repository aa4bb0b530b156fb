/*
 * A modal question shown before the news page options when Outlook's security setting may block
 * the news page's script. Yes closes the form with DialogResult.Yes and turns on
 * ConfigInfo.OutlookSecurityNonDefaultStoreScript. No closes it with Cancel and changes nothing.
 * The link opens the information URL in the default handler, and the caller reads DontShowAgain
 * after ShowDialog returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelreLix.Util;

namespace SelreLix.Dialogs.Questions
{
    public class DialogAskOverrideOutlookSecurity : GlobalizedForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnNo;
        private System.Windows.Forms.Button btnYes;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblOutlookSecurityWarning;
        private System.Windows.Forms.LinkLabel lnkMoreInfo;
        private System.Windows.Forms.Label lnkAskOverride;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox chkDontShowAgain;
        private System.Windows.Forms.PictureBox pictureBox8;

        /// <summary>
        /// Reads the checkbox itself, so it holds the user's choice whichever button closed the
        /// dialog.
        /// </summary>
        public bool DontShowAgain
        {
            get
            {
                return chkDontShowAgain.Checked;
            }
        }

        public DialogAskOverrideOutlookSecurity()
        {
            InitializeComponent();
        }

        private void lnkMoreInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(ConfigInfo.OUTLOOK_SECURITY_INFORMATION_URL);
        }

        /// <summary>
        /// Runs before the button's DialogResult closes the form, so the setting is already saved
        /// when ShowDialog returns.
        /// </summary>
        private void btnYes_Click(object sender, EventArgs e)
        {
            ConfigInfo.OutlookSecurityNonDefaultStoreScript = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogAskOverrideOutlookSecurity));
            this.btnNo = new System.Windows.Forms.Button();
            this.btnYes = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblOutlookSecurityWarning = new System.Windows.Forms.Label();
            this.lnkMoreInfo = new System.Windows.Forms.LinkLabel();
            this.lnkAskOverride = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkDontShowAgain = new System.Windows.Forms.CheckBox();
            this.pictureBox8 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).BeginInit();
            this.SuspendLayout();
            // 
            // btnNo
            // 
            this.btnNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnNo.Location = new System.Drawing.Point(308, 12);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(75, 23);
            this.btnNo.TabIndex = 0;
            this.btnNo.Text = "No";
            this.btnNo.UseVisualStyleBackColor = true;
            // 
            // btnYes
            // 
            this.btnYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnYes.Location = new System.Drawing.Point(227, 12);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(75, 23);
            this.btnYes.TabIndex = 1;
            this.btnYes.Text = "Yes";
            this.btnYes.UseVisualStyleBackColor = true;
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = SelreLix.Properties.Resources.warning;
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // lblOutlookSecurityWarning
            // 
            this.lblOutlookSecurityWarning.Location = new System.Drawing.Point(50, 12);
            this.lblOutlookSecurityWarning.Name = "lblOutlookSecurityWarning";
            this.lblOutlookSecurityWarning.Size = new System.Drawing.Size(329, 32);
            this.lblOutlookSecurityWarning.TabIndex = 3;
            this.lblOutlookSecurityWarning.Text = "Outlooks security settings are preventing GarbeBex Inbox from displaying the New" +
                "sPage.";
            // 
            // lnkMoreInfo
            // 
            this.lnkMoreInfo.Location = new System.Drawing.Point(50, 52);
            this.lnkMoreInfo.Name = "lnkMoreInfo";
            this.lnkMoreInfo.Size = new System.Drawing.Size(329, 23);
            this.lnkMoreInfo.TabIndex = 4;
            this.lnkMoreInfo.TabStop = true;
            this.lnkMoreInfo.Text = "Click here to learn more.";
            this.lnkMoreInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkMoreInfo_LinkClicked);
            // 
            // lnkAskOverride
            // 
            this.lnkAskOverride.Location = new System.Drawing.Point(50, 85);
            this.lnkAskOverride.Name = "lnkAskOverride";
            this.lnkAskOverride.Size = new System.Drawing.Size(329, 20);
            this.lnkAskOverride.TabIndex = 5;
            this.lnkAskOverride.Text = "Would you like GarbeBex Inbox to override this setting?";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.chkDontShowAgain);
            this.panel1.Controls.Add(this.btnYes);
            this.panel1.Controls.Add(this.btnNo);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 110);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(395, 47);
            this.panel1.TabIndex = 6;
            // 
            // chkDontShowAgain
            // 
            this.chkDontShowAgain.AutoSize = true;
            this.chkDontShowAgain.Location = new System.Drawing.Point(12, 16);
            this.chkDontShowAgain.Name = "chkDontShowAgain";
            this.chkDontShowAgain.Size = new System.Drawing.Size(127, 17);
            this.chkDontShowAgain.TabIndex = 2;
            this.chkDontShowAgain.Text = "Don\'t show this again";
            this.chkDontShowAgain.UseVisualStyleBackColor = true;
            // 
            // pictureBox8
            // 
            this.pictureBox8.BackColor = System.Drawing.Color.DarkGray;
            this.pictureBox8.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pictureBox8.Location = new System.Drawing.Point(0, 109);
            this.pictureBox8.Name = "pictureBox8";
            this.pictureBox8.Size = new System.Drawing.Size(395, 1);
            this.pictureBox8.TabIndex = 7;
            this.pictureBox8.TabStop = false;
            // 
            // DialogAskOverrideOutlookSecurity
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(395, 157);
            this.Controls.Add(this.pictureBox8);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lnkAskOverride);
            this.Controls.Add(this.lnkMoreInfo);
            this.Controls.Add(this.lblOutlookSecurityWarning);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogAskOverrideOutlookSecurity";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NewsPage Cannot Be Displayed";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).EndInit();
            this.ResumeLayout(false);

		}


    }
}
