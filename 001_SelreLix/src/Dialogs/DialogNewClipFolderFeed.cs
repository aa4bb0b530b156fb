/*
 * Shows a read-only feed address given by the caller, with three links. View hands the address to
 * the shell, and Copy puts it on the clipboard. E-mail closes the form with Abort; OK and Escape
 * both close it with OK.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.Dialogs
{
	/// <summary>
	/// Shows the RSS address of a clippings folder that was just shared. View opens it, Copy puts
	/// it on the clipboard, and E-mail closes with Abort so the caller sends it.
	/// </summary>
	public class DialogNewClipFolderFeed : GlobalizedForm
	{
		private System.Windows.Forms.Label lblShared;
		private System.Windows.Forms.TextBox txtRssUrl;
		private System.Windows.Forms.LinkLabel lnkView;
		private System.Windows.Forms.LinkLabel lnkCopy;
		private System.Windows.Forms.LinkLabel lnkEmail;
		private System.Windows.Forms.Button btnOk;

		public DialogNewClipFolderFeed(string rssUrl)
		{
			InitializeComponent();
			txtRssUrl.Text = rssUrl;
		}

		private void lnkView_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Process.Start passes the address to the shell, which opens it with the default
			// handler for its scheme.
			Process.Start(txtRssUrl.Text);
		}

		private void lnkCopy_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Clipboard.SetText(txtRssUrl.Text);
		}

		private void lnkEmail_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Abort rather than OK or Cancel lets the caller tell an e-mail request apart from a
			// plain close.
			this.DialogResult = DialogResult.Abort;
			this.Close();
		}

		private void InitializeComponent()
		{
			this.lblShared = new System.Windows.Forms.Label();
			this.txtRssUrl = new System.Windows.Forms.TextBox();
			this.lnkView = new System.Windows.Forms.LinkLabel();
			this.lnkCopy = new System.Windows.Forms.LinkLabel();
			this.lnkEmail = new System.Windows.Forms.LinkLabel();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblShared.Location = new System.Drawing.Point(12, 12);
			this.lblShared.Name = "lblShared";
			this.lblShared.Size = new System.Drawing.Size(400, 32);
			this.lblShared.Text = "Your clippings folder is now shared as an RSS feed. Anyone can read it at this address:";
			this.txtRssUrl.Location = new System.Drawing.Point(12, 48);
			this.txtRssUrl.Name = "txtRssUrl";
			this.txtRssUrl.ReadOnly = true;
			this.txtRssUrl.Size = new System.Drawing.Size(400, 20);
			this.lnkView.Location = new System.Drawing.Point(12, 76);
			this.lnkView.Name = "lnkView";
			this.lnkView.Size = new System.Drawing.Size(80, 20);
			this.lnkView.Text = "View";
			this.lnkView.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkView_LinkClicked);
			this.lnkCopy.Location = new System.Drawing.Point(96, 76);
			this.lnkCopy.Name = "lnkCopy";
			this.lnkCopy.Size = new System.Drawing.Size(80, 20);
			this.lnkCopy.Text = "Copy";
			this.lnkCopy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkCopy_LinkClicked);
			this.lnkEmail.Location = new System.Drawing.Point(180, 76);
			this.lnkEmail.Name = "lnkEmail";
			this.lnkEmail.Size = new System.Drawing.Size(80, 20);
			this.lnkEmail.Text = "E-mail";
			this.lnkEmail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkEmail_LinkClicked);
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(337, 104);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.Text = "OK";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnOk;
			this.ClientSize = new System.Drawing.Size(424, 139);
			this.Controls.Add(this.lblShared);
			this.Controls.Add(this.txtRssUrl);
			this.Controls.Add(this.lnkView);
			this.Controls.Add(this.lnkCopy);
			this.Controls.Add(this.lnkEmail);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogNewClipFolderFeed";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Clippings Folder Shared";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
