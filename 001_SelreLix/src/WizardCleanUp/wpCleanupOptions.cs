/*
 * Lets the user pick which posts to clean up and whether to archive or delete them. OnLoad fills
 * the controls from the saved configuration, and OnWizardNext copies them into the shared
 * CleanupOptions. Moving on is refused when archiving to a file whose extension is not ".pst". An
 * optional confirmation warning can also cancel the move.
 */
using System;
using System.Windows.Forms;
using SelreLix.Util;
using SelreLix.Dialogs;

namespace SelreLix.WizardCleanUp
{
	/// <summary>
	/// Options
	/// </summary>
	public class wpCleanupOptions : SelreLix.WizardCleanUp.wpCleanupBase
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.CheckBox chkCleanupOldPosts;
		private System.Windows.Forms.CheckBox chkKeepTotalPosts;
		private System.Windows.Forms.CheckBox chkDontCleanupUnreadPosts;
		private System.Windows.Forms.CheckBox chkDontCleanupFlaggedPosts;
		private System.Windows.Forms.RadioButton rbArchivePosts;
		private System.Windows.Forms.RadioButton rbDeletePosts;
		private System.Windows.Forms.NumericUpDown numDaysOld;
		private System.Windows.Forms.Label lblDaysOld;
		private System.Windows.Forms.Label lblPosts;
		private System.Windows.Forms.NumericUpDown numKeepItems;
		private System.Windows.Forms.TextBox txtArchivePath;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.OpenFileDialog dlgFileOpen;

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		private void InitializeComponent()
		{
            this.chkCleanupOldPosts = new System.Windows.Forms.CheckBox();
            this.chkKeepTotalPosts = new System.Windows.Forms.CheckBox();
            this.chkDontCleanupUnreadPosts = new System.Windows.Forms.CheckBox();
            this.chkDontCleanupFlaggedPosts = new System.Windows.Forms.CheckBox();
            this.rbArchivePosts = new System.Windows.Forms.RadioButton();
            this.rbDeletePosts = new System.Windows.Forms.RadioButton();
            this.numDaysOld = new System.Windows.Forms.NumericUpDown();
            this.lblDaysOld = new System.Windows.Forms.Label();
            this.lblPosts = new System.Windows.Forms.Label();
            this.numKeepItems = new System.Windows.Forms.NumericUpDown();
            this.txtArchivePath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.dlgFileOpen = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDaysOld)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numKeepItems)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Text = "Options";
            // 
            // chkCleanupOldPosts
            // 
            this.chkCleanupOldPosts.AutoSize = true;
            this.chkCleanupOldPosts.Checked = true;
            this.chkCleanupOldPosts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCleanupOldPosts.Location = new System.Drawing.Point(91, 69);
            this.chkCleanupOldPosts.Name = "chkCleanupOldPosts";
            this.chkCleanupOldPosts.Size = new System.Drawing.Size(146, 17);
            this.chkCleanupOldPosts.TabIndex = 2;
            this.chkCleanupOldPosts.Text = "Cleanup posts more then ";
            this.chkCleanupOldPosts.UseVisualStyleBackColor = true;
            // 
            // chkKeepTotalPosts
            // 
            this.chkKeepTotalPosts.AutoSize = true;
            this.chkKeepTotalPosts.Checked = true;
            this.chkKeepTotalPosts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkKeepTotalPosts.Location = new System.Drawing.Point(91, 92);
            this.chkKeepTotalPosts.Name = "chkKeepTotalPosts";
            this.chkKeepTotalPosts.Size = new System.Drawing.Size(152, 17);
            this.chkKeepTotalPosts.TabIndex = 3;
            this.chkKeepTotalPosts.Text = "Keep only the most recent ";
            this.chkKeepTotalPosts.UseVisualStyleBackColor = true;
            // 
            // chkDontCleanupUnreadPosts
            // 
            this.chkDontCleanupUnreadPosts.AutoSize = true;
            this.chkDontCleanupUnreadPosts.Checked = true;
            this.chkDontCleanupUnreadPosts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDontCleanupUnreadPosts.Location = new System.Drawing.Point(91, 136);
            this.chkDontCleanupUnreadPosts.Name = "chkDontCleanupUnreadPosts";
            this.chkDontCleanupUnreadPosts.Size = new System.Drawing.Size(156, 17);
            this.chkDontCleanupUnreadPosts.TabIndex = 4;
            this.chkDontCleanupUnreadPosts.Text = "Don\'t cleanup unread posts";
            this.chkDontCleanupUnreadPosts.UseVisualStyleBackColor = true;
            // 
            // chkDontCleanupFlaggedPosts
            // 
            this.chkDontCleanupFlaggedPosts.AutoSize = true;
            this.chkDontCleanupFlaggedPosts.Checked = true;
            this.chkDontCleanupFlaggedPosts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDontCleanupFlaggedPosts.Location = new System.Drawing.Point(91, 159);
            this.chkDontCleanupFlaggedPosts.Name = "chkDontCleanupFlaggedPosts";
            this.chkDontCleanupFlaggedPosts.Size = new System.Drawing.Size(158, 17);
            this.chkDontCleanupFlaggedPosts.TabIndex = 5;
            this.chkDontCleanupFlaggedPosts.Text = "Don\'t cleanup flagged posts";
            this.chkDontCleanupFlaggedPosts.UseVisualStyleBackColor = true;
            // 
            // rbArchivePosts
            // 
            this.rbArchivePosts.AutoSize = true;
            this.rbArchivePosts.Checked = true;
            this.rbArchivePosts.Location = new System.Drawing.Point(91, 201);
            this.rbArchivePosts.Name = "rbArchivePosts";
            this.rbArchivePosts.Size = new System.Drawing.Size(160, 17);
            this.rbArchivePosts.TabIndex = 6;
            this.rbArchivePosts.TabStop = true;
            this.rbArchivePosts.Text = "Archive cleaned up posts to:";
            this.rbArchivePosts.UseVisualStyleBackColor = true;
            // 
            // rbDeletePosts
            // 
            this.rbDeletePosts.AutoSize = true;
            this.rbDeletePosts.Location = new System.Drawing.Point(91, 250);
            this.rbDeletePosts.Name = "rbDeletePosts";
            this.rbDeletePosts.Size = new System.Drawing.Size(140, 17);
            this.rbDeletePosts.TabIndex = 7;
            this.rbDeletePosts.TabStop = true;
            this.rbDeletePosts.Text = "Delete cleaned up posts";
            this.rbDeletePosts.UseVisualStyleBackColor = true;
            // 
            // numDaysOld
            // 
            this.numDaysOld.Location = new System.Drawing.Point(243, 66);
            this.numDaysOld.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numDaysOld.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numDaysOld.Name = "numDaysOld";
            this.numDaysOld.Size = new System.Drawing.Size(43, 20);
            this.numDaysOld.TabIndex = 8;
            this.numDaysOld.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // lblDaysOld
            // 
            this.lblDaysOld.AutoSize = true;
            this.lblDaysOld.Location = new System.Drawing.Point(292, 70);
            this.lblDaysOld.Name = "lblDaysOld";
            this.lblDaysOld.Size = new System.Drawing.Size(46, 13);
            this.lblDaysOld.TabIndex = 9;
            this.lblDaysOld.Text = "days old";
            // 
            // lblPosts
            // 
            this.lblPosts.AutoSize = true;
            this.lblPosts.Location = new System.Drawing.Point(292, 93);
            this.lblPosts.Name = "lblPosts";
            this.lblPosts.Size = new System.Drawing.Size(32, 13);
            this.lblPosts.TabIndex = 11;
            this.lblPosts.Text = "posts";
            // 
            // numKeepItems
            // 
            this.numKeepItems.Location = new System.Drawing.Point(243, 89);
            this.numKeepItems.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numKeepItems.Name = "numKeepItems";
            this.numKeepItems.Size = new System.Drawing.Size(43, 20);
            this.numKeepItems.TabIndex = 10;
            this.numKeepItems.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            // 
            // txtArchivePath
            // 
            this.txtArchivePath.Location = new System.Drawing.Point(110, 224);
            this.txtArchivePath.Name = "txtArchivePath";
            this.txtArchivePath.Size = new System.Drawing.Size(270, 20);
            this.txtArchivePath.TabIndex = 12;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(386, 222);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 13;
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // dlgFileOpen
            // 
            this.dlgFileOpen.Filter = "Outlook Personal Folders File (*.pst)|*pst";
            // 
            // wpCleanupOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtArchivePath);
            this.Controls.Add(this.lblPosts);
            this.Controls.Add(this.numKeepItems);
            this.Controls.Add(this.lblDaysOld);
            this.Controls.Add(this.numDaysOld);
            this.Controls.Add(this.rbDeletePosts);
            this.Controls.Add(this.rbArchivePosts);
            this.Controls.Add(this.chkDontCleanupFlaggedPosts);
            this.Controls.Add(this.chkDontCleanupUnreadPosts);
            this.Controls.Add(this.chkKeepTotalPosts);
            this.Controls.Add(this.chkCleanupOldPosts);
            this.Name = "wpCleanupOptions";
            this.Controls.SetChildIndex(this.chkCleanupOldPosts, 0);
            this.Controls.SetChildIndex(this.watermarkPicture, 0);
            this.Controls.SetChildIndex(this.titleLabel, 0);
            this.Controls.SetChildIndex(this.chkKeepTotalPosts, 0);
            this.Controls.SetChildIndex(this.chkDontCleanupUnreadPosts, 0);
            this.Controls.SetChildIndex(this.chkDontCleanupFlaggedPosts, 0);
            this.Controls.SetChildIndex(this.rbArchivePosts, 0);
            this.Controls.SetChildIndex(this.rbDeletePosts, 0);
            this.Controls.SetChildIndex(this.numDaysOld, 0);
            this.Controls.SetChildIndex(this.lblDaysOld, 0);
            this.Controls.SetChildIndex(this.numKeepItems, 0);
            this.Controls.SetChildIndex(this.lblPosts, 0);
            this.Controls.SetChildIndex(this.txtArchivePath, 0);
            this.Controls.SetChildIndex(this.btnBrowse, 0);
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDaysOld)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numKeepItems)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        public wpCleanupOptions()
		{
			InitializeComponent();
		}
        #region Overridden Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            txtArchivePath.Text = ConfigInfo.CleanupArchiveFile;
            chkCleanupOldPosts.Checked = ConfigInfo.CleanupRemoveOlderPosts;
            chkDontCleanupFlaggedPosts.Checked = ConfigInfo.CleanupIgnoreFlaggedPosts;
            chkDontCleanupUnreadPosts.Checked = ConfigInfo.CleanupIgnoreUnreadPosts;
            chkKeepTotalPosts.Checked = ConfigInfo.CleanupKeepTotalPosts;
            rbArchivePosts.Checked = ConfigInfo.CleanupArchivePosts;
            // Setting Archive to false does not check the other button by itself, so Delete is set
            // explicitly and exactly one action stays selected.
            rbDeletePosts.Checked = !rbArchivePosts.Checked;
            // Saved values must fall inside the spinner ranges from InitializeComponent (days 1 to
            // 999, posts 0 to 999), or setting Value throws ArgumentOutOfRangeException.
            numDaysOld.Value = (Decimal)ConfigInfo.CleanupOlderPostsDays;
            numKeepItems.Value = (Decimal)ConfigInfo.CleanupKeepTotalPostsNum;
        }

        protected internal override bool OnSetActive()
        {
            if (!base.OnSetActive()) return false;

            Wizard.SetWizardButtons(WizardBase.WizardButton.Back | WizardBase.WizardButton.Next);

            return true;
        }

		protected internal override string OnWizardNext()
		{

            CleanupOptions.ArchivePosts = rbArchivePosts.Checked;
            CleanupOptions.IgnoreFlaggedPosts = chkDontCleanupFlaggedPosts.Checked;
            CleanupOptions.IgnoreUnreadPosts = chkDontCleanupUnreadPosts.Checked;
            CleanupOptions.KeepTotalPosts = chkKeepTotalPosts.Checked;
            // Neither spinner sets decimal places, so the values are rounded to whole numbers.
            // Days range 1..999 and kept posts 0..999.
            CleanupOptions.KeepTotalPostsNum = (int)Math.Round(numKeepItems.Value);
            CleanupOptions.OlderPostsDays = (int)Math.Round(numDaysOld.Value);
            CleanupOptions.RemoveOlderPosts = chkCleanupOldPosts.Checked;
            CleanupOptions.ArchiveFile = txtArchivePath.Text;
            
            // GetExtension includes the dot and Equals is case-sensitive. For example,
            // "C:\mail\old.pst" gives ".pst" and passes, while "OLD.PST" or an empty path is
            // rejected when archiving is on.
            if (CleanupOptions.ArchivePosts &&
                !System.IO.Path.GetExtension(CleanupOptions.ArchiveFile).Equals(".pst"))
            {
                MsgBox("ArchiveFileMustBePst", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // The options are already written to CleanupOptions, but the page reports failure
                // so the user can correct the path.
                return null;
            }

            DialogResult result = DialogResult.OK;

            if (ConfigInfo.ShowCleanupWarning)
            {
                SelreLix.Dialogs.DialogConfirmation confirm = new DialogConfirmation();
                confirm.SetConfirmationDialog("Warning", "CleanupWarning", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation);
                result = ConfigInfo.ShowCleanupWarning ? confirm.ShowDialog() : DialogResult.OK;

                // Ticking "don't show again" turns the warning off even when the user chose
                // Cancel.
                ConfigInfo.ShowCleanupWarning = !confirm.DontShowAgain;
            }

            // Cancel returns null, like a failed check; OK returns an empty string.
            if (result == DialogResult.OK)
            {
                return "";
            }
            return null;
		}

        #endregion

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // Cancelling the file dialog leaves the typed path unchanged.
            if (dlgFileOpen.ShowDialog() == DialogResult.OK)
            {
                txtArchivePath.Text = dlgFileOpen.FileName;
            }
        }
	}
}
