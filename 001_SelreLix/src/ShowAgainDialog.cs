/*
 * A fixed-size message box whose text is set through Message. The checkbox can be read after it
 * closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix
{
	/// <summary>
	/// A message with a "do not show again" box; read DoNotShowAgain after it closes.
	/// </summary>
	public class ShowAgainDialog : GlobalizedForm
	{
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.CheckBox chkDoNotShowAgain;
		private System.Windows.Forms.Button btnOk;

		public ShowAgainDialog()
		{
			InitializeComponent();
		}

		public string Message
		{
			set { lblMessage.Text = value; }
		}

		/// <summary>
		/// Reads the checkbox directly, so read it before the form is disposed.
		/// </summary>
		public bool DoNotShowAgain
		{
			get { return chkDoNotShowAgain.Checked; }
		}

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.chkDoNotShowAgain = new System.Windows.Forms.CheckBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblMessage.Location = new System.Drawing.Point(12, 12);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(360, 64);
			this.chkDoNotShowAgain.Location = new System.Drawing.Point(12, 86);
			this.chkDoNotShowAgain.Name = "chkDoNotShowAgain";
			this.chkDoNotShowAgain.Size = new System.Drawing.Size(260, 20);
			this.chkDoNotShowAgain.Text = "Do not show this message again";
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(297, 84);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.Text = "OK";
			this.AcceptButton = this.btnOk;
			this.ClientSize = new System.Drawing.Size(384, 118);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.chkDoNotShowAgain);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ShowAgainDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "GarbeBex Inbox";
			this.ResumeLayout(false);
		}
	}
}
