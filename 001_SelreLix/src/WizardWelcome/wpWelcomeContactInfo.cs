/*
 * Collects the online account details. Next checks the fields in order and stops at the first
 * problem with a message, returning null so the page stays. When all checks pass, the values go
 * into the shared welcome options and the subscriptions page is named as the next page. The radio
 * button enables the fields that only a new account needs.
 */
using System;
using System.Windows.Forms;
using SelreLix.WizardBase;

namespace SelreLix.WizardWelcome
{
	/// <summary>
	/// Takes the online account: a new one to create, or an existing one to sign in to. Both go
	/// on to the subscriptions page, which sets the account up.
	/// </summary>
	public class wpWelcomeContactInfo : SelreLix.WizardWelcome.wpWelcomeBase
	{
		private System.Windows.Forms.RadioButton rbNewAccount;
		private System.Windows.Forms.RadioButton rbExistingAccount;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblConfirmPassword;
		private System.Windows.Forms.TextBox txtConfirmPassword;
		private System.Windows.Forms.Label lblEmailAddress;
		private System.Windows.Forms.TextBox txtEmailAddress;
		private System.Windows.Forms.CheckBox chkSendEmailUpdates;

		public wpWelcomeContactInfo()
		{
			InitializeComponent();
		}

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Next);

			return true;
		}

		protected internal override string OnWizardNext()
		{
			bool create = rbNewAccount.Checked;
			string error = null;
			// The user name is trimmed for the check and for storing, while the password is taken
			// as typed. The e-mail check only needs an @ after at least one character: "@x" fails
			// at index 0, "a@" passes.
			if (txtUsername.Text.Trim().Length == 0)
				error = "EnterUsername";
			else if (txtPassword.Text.Length == 0)
				error = "EnterPassword";
			else if (create && txtPassword.Text != txtConfirmPassword.Text)
				error = "PasswordsDontMatch";
			else if (create && txtEmailAddress.Text.IndexOf('@') < 1)
				error = "EnterEmailAddress";
			if (error != null)
			{
				MsgBox(error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}

			WelcomeOptions.CreateAccount = create;
			WelcomeOptions.Username = txtUsername.Text.Trim();
			WelcomeOptions.Password = txtPassword.Text;
			// For an existing account these are blanked even if they were filled in before
			// switching.
			WelcomeOptions.EmailAddress = create ? txtEmailAddress.Text.Trim() : "";
			WelcomeOptions.SendEmailUpdates = create && chkSendEmailUpdates.Checked;
			// An existing account already has its subscriptions online, so the starter set is
			// not offered.
			WelcomeOptions.HasExistingSubs = !create;

			// Naming the page, rather than returning "", makes the form jump there whatever the
			// page order.
			return "wpWelcomeAddSubscriptions";
		}

		/// <summary>
		/// Only rbNewAccount is wired. The two radio buttons share a container, so its
		/// CheckedChanged fires whichever one is picked.
		/// </summary>
		private void rbNewAccount_CheckedChanged(object sender, EventArgs e)
		{
			bool create = rbNewAccount.Checked;
			lblConfirmPassword.Enabled = txtConfirmPassword.Enabled = create;
			lblEmailAddress.Enabled = txtEmailAddress.Enabled = create;
			chkSendEmailUpdates.Enabled = create;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.rbNewAccount = new System.Windows.Forms.RadioButton();
			this.rbExistingAccount = new System.Windows.Forms.RadioButton();
			this.lblUsername = new System.Windows.Forms.Label();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblConfirmPassword = new System.Windows.Forms.Label();
			this.txtConfirmPassword = new System.Windows.Forms.TextBox();
			this.lblEmailAddress = new System.Windows.Forms.Label();
			this.txtEmailAddress = new System.Windows.Forms.TextBox();
			this.chkSendEmailUpdates = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(390, 23);
			this.titleLabel.Text = "Your online account";
			// 
			// rbNewAccount
			// 
			this.rbNewAccount.AutoSize = true;
			this.rbNewAccount.Checked = true;
			this.rbNewAccount.Location = new System.Drawing.Point(91, 48);
			this.rbNewAccount.Name = "rbNewAccount";
			this.rbNewAccount.TabIndex = 2;
			this.rbNewAccount.TabStop = true;
			this.rbNewAccount.Text = "I'm new - create an account for me";
			this.rbNewAccount.CheckedChanged += new System.EventHandler(this.rbNewAccount_CheckedChanged);
			// 
			// rbExistingAccount
			// 
			this.rbExistingAccount.AutoSize = true;
			this.rbExistingAccount.Location = new System.Drawing.Point(91, 71);
			this.rbExistingAccount.Name = "rbExistingAccount";
			this.rbExistingAccount.TabIndex = 3;
			this.rbExistingAccount.Text = "I already have an account";
			// 
			// lblUsername
			// 
			this.lblUsername.Location = new System.Drawing.Point(91, 106);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(120, 20);
			this.lblUsername.TabIndex = 4;
			this.lblUsername.Text = "User name:";
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(215, 103);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(220, 20);
			this.txtUsername.TabIndex = 5;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(91, 134);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(120, 20);
			this.lblPassword.TabIndex = 6;
			this.lblPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(215, 131);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(220, 20);
			this.txtPassword.TabIndex = 7;
			// 
			// lblConfirmPassword
			// 
			this.lblConfirmPassword.Location = new System.Drawing.Point(91, 162);
			this.lblConfirmPassword.Name = "lblConfirmPassword";
			this.lblConfirmPassword.Size = new System.Drawing.Size(120, 20);
			this.lblConfirmPassword.TabIndex = 8;
			this.lblConfirmPassword.Text = "Confirm password:";
			// 
			// txtConfirmPassword
			// 
			this.txtConfirmPassword.Location = new System.Drawing.Point(215, 159);
			this.txtConfirmPassword.Name = "txtConfirmPassword";
			this.txtConfirmPassword.PasswordChar = '*';
			this.txtConfirmPassword.Size = new System.Drawing.Size(220, 20);
			this.txtConfirmPassword.TabIndex = 9;
			// 
			// lblEmailAddress
			// 
			this.lblEmailAddress.Location = new System.Drawing.Point(91, 190);
			this.lblEmailAddress.Name = "lblEmailAddress";
			this.lblEmailAddress.Size = new System.Drawing.Size(120, 20);
			this.lblEmailAddress.TabIndex = 10;
			this.lblEmailAddress.Text = "E-mail address:";
			// 
			// txtEmailAddress
			// 
			this.txtEmailAddress.Location = new System.Drawing.Point(215, 187);
			this.txtEmailAddress.Name = "txtEmailAddress";
			this.txtEmailAddress.Size = new System.Drawing.Size(220, 20);
			this.txtEmailAddress.TabIndex = 11;
			// 
			// chkSendEmailUpdates
			// 
			this.chkSendEmailUpdates.AutoSize = true;
			this.chkSendEmailUpdates.Location = new System.Drawing.Point(94, 220);
			this.chkSendEmailUpdates.Name = "chkSendEmailUpdates";
			this.chkSendEmailUpdates.TabIndex = 12;
			this.chkSendEmailUpdates.Text = "Send me news about GarbeBex Inbox by e-mail";
			// 
			// wpWelcomeContactInfo
			// 
			this.Controls.Add(this.chkSendEmailUpdates);
			this.Controls.Add(this.txtEmailAddress);
			this.Controls.Add(this.lblEmailAddress);
			this.Controls.Add(this.txtConfirmPassword);
			this.Controls.Add(this.lblConfirmPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtUsername);
			this.Controls.Add(this.lblUsername);
			this.Controls.Add(this.rbExistingAccount);
			this.Controls.Add(this.rbNewAccount);
			this.Name = "wpWelcomeContactInfo";
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
