/*
 * First cleanup page: at least one box must be ticked before the wizard moves on. Otherwise a
 * message is shown and null keeps the page. The two choices are then stored in the options the
 * wizard form shares with later pages, and "" lets the form take the next page in added order.
 */
using System.Windows.Forms;
using SelreLix.WizardBase;

namespace SelreLix.WizardCleanUp
{
	/// <summary>
	/// First page of the cleanup wizard: which posts to clean, news, clippings or both.
	/// </summary>
	public class wpCleanupStart : wpCleanupBase
	{
		private System.Windows.Forms.Label lblCleanup;
		private System.Windows.Forms.CheckBox chkCleanNews;
		private System.Windows.Forms.CheckBox chkCleanClippings;

		public wpCleanupStart()
		{
			InitializeComponent();
		}

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			// Back is disabled and Finish stays hidden, so Next is the only way on.
			Wizard.SetWizardButtons(WizardButton.Next);

			return true;
		}

		protected internal override string OnWizardNext()
		{
			if (!chkCleanNews.Checked && !chkCleanClippings.Checked)
			{
				MsgBox("NothingToClean", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}
			CleanupOptions.CleanNews = chkCleanNews.Checked;
			CleanupOptions.CleanClippings = chkCleanClippings.Checked;
			return "";
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblCleanup = new System.Windows.Forms.Label();
			this.chkCleanNews = new System.Windows.Forms.CheckBox();
			this.chkCleanClippings = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(390, 23);
			this.titleLabel.Text = "Clean up old posts";
			// 
			// lblCleanup
			// 
			this.lblCleanup.Location = new System.Drawing.Point(88, 50);
			this.lblCleanup.Name = "lblCleanup";
			this.lblCleanup.Size = new System.Drawing.Size(380, 45);
			this.lblCleanup.TabIndex = 2;
			this.lblCleanup.Text = "This wizard removes or archives old posts so your folders stay small. Which posts would you like to clean up?";
			// 
			// chkCleanNews
			// 
			this.chkCleanNews.AutoSize = true;
			this.chkCleanNews.Checked = true;
			this.chkCleanNews.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkCleanNews.Location = new System.Drawing.Point(91, 104);
			this.chkCleanNews.Name = "chkCleanNews";
			this.chkCleanNews.TabIndex = 3;
			this.chkCleanNews.Text = "Posts in my news folders";
			// 
			// chkCleanClippings
			// 
			this.chkCleanClippings.AutoSize = true;
			this.chkCleanClippings.Location = new System.Drawing.Point(91, 129);
			this.chkCleanClippings.Name = "chkCleanClippings";
			this.chkCleanClippings.TabIndex = 4;
			this.chkCleanClippings.Text = "Posts in my clippings folders";
			// 
			// wpCleanupStart
			// 
			this.Controls.Add(this.chkCleanClippings);
			this.Controls.Add(this.chkCleanNews);
			this.Controls.Add(this.lblCleanup);
			this.Name = "wpCleanupStart";
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
