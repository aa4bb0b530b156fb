/*
 * Page with only welcome text and Next. It keeps the default OnWizardNext, whose "" moves the form
 * to the next page in added order.
 */
using SelreLix.WizardBase;

namespace SelreLix.WizardWelcome
{
	/// <summary>
	/// First page of the welcome wizard.
	/// </summary>
	public class wpWelcomeStart : SelreLix.WizardWelcome.wpWelcomeBase
	{
		private System.Windows.Forms.Label lblWelcome;

		public wpWelcomeStart()
		{
			InitializeComponent();
		}

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			Wizard.SetWizardButtons(WizardButton.Next);

			return true;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblWelcome = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(390, 23);
			this.titleLabel.Text = "Welcome to GarbeBex Inbox";
			// 
			// lblWelcome
			// 
			this.lblWelcome.Location = new System.Drawing.Point(88, 50);
			this.lblWelcome.Name = "lblWelcome";
			this.lblWelcome.Size = new System.Drawing.Size(380, 120);
			this.lblWelcome.TabIndex = 2;
			this.lblWelcome.Text = "GarbeBex Inbox brings your feeds into Outlook and keeps them in step with your online account.\r\n\r\nThis wizard sets up your account and your first subscriptions. Click Next to continue.";
			// 
			// wpWelcomeStart
			// 
			this.Controls.Add(this.lblWelcome);
			this.Name = "wpWelcomeStart";
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
