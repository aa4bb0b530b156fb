/*
 * Shows the given titles as a list in a fixed dialog with a single OK button, which both Enter and
 * Escape press.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.Dialogs
{
	/// <summary>
	/// Lists the subscriptions that could not be added to GarbeBex Online; read DontShowAgain
	/// after it closes.
	/// </summary>
	public class DialogSubsFailedAddOnline : GlobalizedForm
	{
		private System.Windows.Forms.Label lblFailed;
		private System.Windows.Forms.ListBox lstTitles;
		private System.Windows.Forms.CheckBox chkDontShowAgain;
		private System.Windows.Forms.Button btnOk;

		public DialogSubsFailedAddOnline(ArrayList titles)
		{
			InitializeComponent();
			// Each element of titles becomes one list entry, shown through its ToString; a null
			// list throws here.
			lstTitles.Items.AddRange(titles.ToArray());
		}

		public bool DontShowAgain
		{
			get { return chkDontShowAgain.Checked; }
		}

		private void InitializeComponent()
		{
			this.lblFailed = new System.Windows.Forms.Label();
			this.lstTitles = new System.Windows.Forms.ListBox();
			this.chkDontShowAgain = new System.Windows.Forms.CheckBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblFailed.Location = new System.Drawing.Point(12, 12);
			this.lblFailed.Name = "lblFailed";
			this.lblFailed.Size = new System.Drawing.Size(360, 32);
			this.lblFailed.Text = "These subscriptions could not be added to GarbeBex Online. They stay on this computer only:";
			this.lstTitles.Location = new System.Drawing.Point(12, 48);
			this.lstTitles.Name = "lstTitles";
			this.lstTitles.Size = new System.Drawing.Size(360, 121);
			this.chkDontShowAgain.Location = new System.Drawing.Point(12, 180);
			this.chkDontShowAgain.Name = "chkDontShowAgain";
			this.chkDontShowAgain.Size = new System.Drawing.Size(270, 20);
			this.chkDontShowAgain.Text = "Don't show this message again";
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(297, 178);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.Text = "OK";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnOk;
			this.ClientSize = new System.Drawing.Size(384, 212);
			this.Controls.Add(this.lblFailed);
			this.Controls.Add(this.lstTitles);
			this.Controls.Add(this.chkDontShowAgain);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogSubsFailedAddOnline";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Subscriptions Not Added Online";
			this.ResumeLayout(false);
		}
	}
}
