/*
 * A modal form that shows a localized message for the refused value and collects a replacement.
 * The constructor stores the error type, and OnLoad turns it into the message text. OK starts
 * disabled and is enabled only while the trimmed entry is non-empty; the caller then reads
 * NewData.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.Dialogs
{
	/// <summary>
	/// Says why GarbeBex Online refused the account and asks for a new value (for a taken user
	/// name, another user name); OK returns it in NewData.
	/// </summary>
	public class DialogCreateUpdateAccountError : GlobalizedForm
	{
		public enum ERROR_TYPE
		{
			DUPLICATE_USER_NAME
		}

		private System.Windows.Forms.Label lblError;
		private System.Windows.Forms.TextBox txtNewData;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private ERROR_TYPE errorType;

		public DialogCreateUpdateAccountError(ERROR_TYPE errorType)
		{
			InitializeComponent();
			this.errorType = errorType;
		}

		public string NewData
		{
			// Trimmed, so an entry of spaces alone counts as empty for the OK check and is never
			// returned with its padding.
			get { return txtNewData.Text.Trim(); }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (errorType == ERROR_TYPE.DUPLICATE_USER_NAME)
				lblError.Text = _S("DuplicateUserName");
		}

		private void txtNewData_TextChanged(object sender, System.EventArgs e)
		{
			btnOk.Enabled = NewData.Length > 0;
		}

		private void InitializeComponent()
		{
			this.lblError = new System.Windows.Forms.Label();
			this.txtNewData = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblError.Location = new System.Drawing.Point(12, 12);
			this.lblError.Name = "lblError";
			this.lblError.Size = new System.Drawing.Size(360, 48);
			this.txtNewData.Location = new System.Drawing.Point(12, 64);
			this.txtNewData.Name = "txtNewData";
			this.txtNewData.Size = new System.Drawing.Size(360, 20);
			this.txtNewData.TextChanged += new System.EventHandler(this.txtNewData_TextChanged);
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Enabled = false;
			this.btnOk.Location = new System.Drawing.Point(216, 96);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.Text = "OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(297, 96);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 131);
			this.Controls.Add(this.lblError);
			this.Controls.Add(this.txtNewData);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogCreateUpdateAccountError";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "GarbeBex Online Account";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
