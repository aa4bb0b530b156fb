/*
 * Last welcome page: Finish is offered in place of Next. Pressing it turns off the setting that
 * shows the welcome wizard, and returning true lets the form end with OK.
 */
using SelreLix.WizardBase;

namespace SelreLix.WizardWelcome
{
	/// <summary>
	/// Last page of the welcome wizard; Finish marks the wizard as done so it is not shown again.
	/// </summary>
	public class wpWelcomeFinish : SelreLix.WizardWelcome.wpWelcomeBase
	{
		private System.Windows.Forms.Label lblFinish;

		public wpWelcomeFinish()
		{
			InitializeComponent();
		}

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			// Back is left out, so the user cannot return from here.
			Wizard.SetWizardButtons(WizardButton.Finish);

			return true;
		}

		protected internal override bool OnWizardFinish()
		{
			ConfigInfo.ShowWelcomeWizard = false;
			return true;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblFinish = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(390, 23);
			this.titleLabel.Text = "You're all set!";
			// 
			// lblFinish
			// 
			this.lblFinish.Location = new System.Drawing.Point(88, 50);
			this.lblFinish.Name = "lblFinish";
			this.lblFinish.Size = new System.Drawing.Size(380, 80);
			this.lblFinish.TabIndex = 2;
			this.lblFinish.Text = "GarbeBex Inbox is set up and your subscriptions are synchronized with your online account.\r\n\r\nClick Finish to start reading.";
			// 
			// wpWelcomeFinish
			// 
			this.Controls.Add(this.lblFinish);
			this.Name = "wpWelcomeFinish";
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
