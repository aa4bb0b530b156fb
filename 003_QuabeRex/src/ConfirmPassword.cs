/*
 * Modal dialog with a single masked text box. After OK, the caller reads Password; the dialog
 * itself checks nothing, not even emptiness.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuabeRex
{
	/// <summary>
	/// Asks for a changed password a second time.
	/// </summary>
	public class ConfirmPassword : Form
	{
		/// <summary>
		/// Kept as a field, unlike the other controls, because Password reads it after the dialog
		/// closes.
		/// </summary>
		private TextBox txtPassword;

		public ConfirmPassword()
		{
			Label lblPassword = new Label();
			lblPassword.SetBounds(8, 12, 120, 16);
			lblPassword.Text = "Confirm password:";
			txtPassword = new TextBox();
			txtPassword.PasswordChar = '*';
			txtPassword.SetBounds(128, 8, 144, 20);

			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.SetBounds(116, 40, 75, 23);
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(197, 40, 75, 23);

			// Enter maps to OK and Esc to Cancel; both buttons set DialogResult, so no click
			// handlers are needed to close the dialog.
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new Size(280, 72);
			this.Controls.AddRange(new Control[] { lblPassword, txtPassword, btnOK, btnCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Confirm Password";
		}

		public string Password
		{
			get { return txtPassword.Text; }
		}
	}
}
