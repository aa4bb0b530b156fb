/*
 * Collects credentials for the feed address shown at the top. The user picks either their default
 * Windows credentials, offered only when the constructor allows it, or a typed user name, password
 * and domain. The Use* setters keep the two radio buttons opposite each other, and the text boxes
 * are enabled only while specific credentials are chosen. Place sets the name, position, height
 * and text of the controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.Dialogs
{
	/// <summary>
	/// Asks for the credentials of a feed that answered 401: the user's own Windows credentials
	/// (offered when allowDefaultCreds) or a user name, password and domain.
	/// </summary>
	public class DialogCredentials : GlobalizedForm
	{
		private System.Windows.Forms.Label lblUrl;
		private System.Windows.Forms.RadioButton rbDefaultCreds;
		private System.Windows.Forms.RadioButton rbSpecificCreds;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblDomain;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.TextBox txtDomain;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public DialogCredentials(bool allowDefaultCreds, string url)
		{
			InitializeComponent();
			lblUrl.Text = url;
			rbDefaultCreds.Enabled = allowDefaultCreds;
			// rbSpecificCreds starts unchecked, so checking it here fires CheckedChanged, which
			// enables the three text boxes.
			rbSpecificCreds.Checked = true;
		}

		public string Username
		{
			get { return txtUsername.Text; }
			set { txtUsername.Text = value; }
		}

		public string Password
		{
			get { return txtPassword.Text; }
			set { txtPassword.Text = value; }
		}

		public string Domain
		{
			get { return txtDomain.Text; }
			set { txtDomain.Text = value; }
		}

		public bool UseDefaultCreds
		{
			get { return rbDefaultCreds.Checked; }
			// Asking for default credentials when they are disabled falls back to specific ones;
			// for example, true with allowDefaultCreds false leaves rbSpecificCreds checked.
			set { rbDefaultCreds.Checked = value && rbDefaultCreds.Enabled; rbSpecificCreds.Checked = !rbDefaultCreds.Checked; }
		}

		public bool UseSpecificCreds
		{
			get { return rbSpecificCreds.Checked; }
			// The mirror rule: specific credentials are forced on while defaults are disabled, so
			// setting false there cannot leave both buttons unchecked.
			set { rbSpecificCreds.Checked = value || !rbDefaultCreds.Enabled; rbDefaultCreds.Checked = !rbSpecificCreds.Checked; }
		}

		private void rbSpecificCreds_CheckedChanged(object sender, EventArgs e)
		{
			txtUsername.Enabled = txtPassword.Enabled = txtDomain.Enabled = rbSpecificCreds.Checked;
		}

		private static void Place(Control c, string name, int x, int y, int w, string text)
		{
			c.Name = name;
			c.Location = new Point(x, y);
			// Height depends only on the kind of control: 23 for a button and 20 for anything
			// else.
			c.Size = new Size(w, c is Button ? 23 : 20);
			if (text != null)
				c.Text = text;
		}

		private void InitializeComponent()
		{
			this.lblUrl = new System.Windows.Forms.Label();
			this.rbDefaultCreds = new System.Windows.Forms.RadioButton();
			this.rbSpecificCreds = new System.Windows.Forms.RadioButton();
			this.lblUsername = new System.Windows.Forms.Label();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblDomain = new System.Windows.Forms.Label();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtDomain = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			Place(this.lblUrl, "lblUrl", 12, 12, 360, null);
			Place(this.rbDefaultCreds, "rbDefaultCreds", 12, 40, 360, "Use my Windows credentials");
			Place(this.rbSpecificCreds, "rbSpecificCreds", 12, 64, 360, "Use this user name and password:");
			this.rbSpecificCreds.CheckedChanged += new System.EventHandler(this.rbSpecificCreds_CheckedChanged);
			Place(this.lblUsername, "lblUsername", 30, 92, 90, "User name:");
			Place(this.txtUsername, "txtUsername", 124, 90, 248, null);
			Place(this.lblPassword, "lblPassword", 30, 118, 90, "Password:");
			Place(this.txtPassword, "txtPassword", 124, 116, 248, null);
			this.txtPassword.UseSystemPasswordChar = true;
			Place(this.lblDomain, "lblDomain", 30, 144, 90, "Domain:");
			Place(this.txtDomain, "txtDomain", 124, 142, 248, null);
			Place(this.btnOk, "btnOk", 216, 176, 75, "OK");
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			Place(this.btnCancel, "btnCancel", 297, 176, 75, "Cancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 210);
			this.Controls.AddRange(new Control[] { this.lblUrl, this.rbDefaultCreds, this.rbSpecificCreds, this.lblUsername,
				this.txtUsername, this.lblPassword, this.txtPassword, this.lblDomain, this.txtDomain, this.btnOk, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogCredentials";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Feed credentials";
			this.ResumeLayout(false);
		}
	}
}
