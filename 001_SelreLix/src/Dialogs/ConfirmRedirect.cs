/*
 * Modal dialog asking whether to follow a server's redirect of a subscription to a new URL. It
 * returns the answer through DialogResult and whether further redirects should be suppressed
 * through NoMoreRedirects.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelreLix.Dialogs
{
	public class ConfirmRedirect : GlobalizedForm
	{
		private System.Windows.Forms.Label lblRedirectRequest;
		private System.Windows.Forms.CheckBox chkNoMoreRedirects;
		private System.Windows.Forms.Button btnYes;
		private System.Windows.Forms.Button btnNo;
	
		/// <summary>
		/// Set by the constructor before the form loads; the Load handler reads them to fill in the
		/// message.
		/// </summary>
		public string RedirectingServer;
		public string SubscriptionTitle;
		public string ExistingSubURL;
		public string RedirectURL;
		public bool NoMoreRedirects;
	

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ConfirmRedirect(string redirectingServer, string subTitle, string existingSubURL, string redirectURL)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			RedirectingServer = redirectingServer;
			SubscriptionTitle = subTitle;
			ExistingSubURL = existingSubURL;
			RedirectURL = redirectURL;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblRedirectRequest = new System.Windows.Forms.Label();
			this.chkNoMoreRedirects = new System.Windows.Forms.CheckBox();
			this.btnYes = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblRedirectRequest
			// 
			this.lblRedirectRequest.Location = new System.Drawing.Point(8, 16);
			this.lblRedirectRequest.Name = "lblRedirectRequest";
			this.lblRedirectRequest.Size = new System.Drawing.Size(400, 72);
			this.lblRedirectRequest.TabIndex = 0;
			this.lblRedirectRequest.Text = "[lblRedirectRequest]";
			// 
			// chkNoMoreRedirects
			// 
			this.chkNoMoreRedirects.Location = new System.Drawing.Point(8, 96);
			this.chkNoMoreRedirects.Name = "chkNoMoreRedirects";
			this.chkNoMoreRedirects.Size = new System.Drawing.Size(392, 32);
			this.chkNoMoreRedirects.TabIndex = 1;
			this.chkNoMoreRedirects.Text = "[chkNoMoreRedirects]";
			this.chkNoMoreRedirects.CheckedChanged += new System.EventHandler(this.chkNoMoreRedirects_CheckedChanged);
			// 
			// btnYes
			// 
			this.btnYes.Location = new System.Drawing.Point(123, 136);
			this.btnYes.Name = "btnYes";
			this.btnYes.TabIndex = 2;
			this.btnYes.Text = "[btnYes]";
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			// 
			// btnNo
			// 
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnNo.Location = new System.Drawing.Point(219, 136);
			this.btnNo.Name = "btnNo";
			this.btnNo.TabIndex = 3;
			this.btnNo.Text = "[btnNo]";
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			// 
			// ConfirmRedirect
			// 
			this.AcceptButton = this.btnYes;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnNo;
			this.ClientSize = new System.Drawing.Size(416, 174);
			this.Controls.Add(this.btnNo);
			this.Controls.Add(this.btnYes);
			this.Controls.Add(this.chkNoMoreRedirects);
			this.Controls.Add(this.lblRedirectRequest);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ConfirmRedirect";
			this.Text = "[ConfirmRedirect]";
			this.Load += new System.EventHandler(this.ConfirmRedirect_Load);
			this.ResumeLayout(false);

		}
		#endregion

		
		/// <summary>
		/// Treats the label's current text as a composite format string whose placeholders take, in
		/// order, server, title, existing URL and redirect URL.
		/// </summary>
		private void ConfirmRedirect_Load(object sender, System.EventArgs e)
		{
			lblRedirectRequest.Text = string.Format(lblRedirectRequest.Text, RedirectingServer, SubscriptionTitle, ExistingSubURL, RedirectURL);
		}

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Yes;
		}
		
		/// <summary>
		/// btnNo's own DialogResult is Cancel, but this handler replaces it with No. Closing the
		/// window by its title-bar button still leaves Cancel.
		/// </summary>
		private void btnNo_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.No;
		}

		/// <summary>
		/// Mirrors the checkbox into the public field so the caller can read it after the dialog
		/// closes.
		/// </summary>
		private void chkNoMoreRedirects_CheckedChanged(object sender, System.EventArgs e)
		{
			NoMoreRedirects = chkNoMoreRedirects.Checked;
		}
	}
}
