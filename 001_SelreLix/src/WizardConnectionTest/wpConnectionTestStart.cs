/*
 * Opening page of the Connection Test wizard. It only shows instructions, offers a link that opens
 * a fixed web address so the user can check their Internet connection in a browser, and enables
 * Next alone when activated.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.WizardConnectionTest {
	/// <summary>
	/// This is the start page of the Connection Test Wizard.
	/// </summary>
	public class wpConnectionTestStart : SelreLix.WizardBase.ExtWizardPage {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lblStartWarningTop;
		private System.Windows.Forms.LinkLabel lnkOpenDefaultWebBrowser;
		private System.Windows.Forms.Label lblStartWarningBottom;
		private System.Windows.Forms.Label lblConnectErrors;

		/// <summary>
		/// Create the wizard page.
		/// </summary>
		public wpConnectionTestStart() {
			InitializeComponent();
		}

		/// <summary>
		/// Setup the wizard's buttons.
		/// </summary>
		/// <returns></returns>
		protected internal override bool OnSetActive() {
			// Perform the base class's OnSetActive first.
			if (!base.OnSetActive()) {
				// When the base refuses activation, the buttons are left as they were.
				return false; // something went bad, return
			}

			// Setup the wizard buttons.
			Wizard.SetWizardButtons(SelreLix.WizardBase.WizardButton.Next);

			// Return true to allow activation.
			return true;
		}

		private void lnkOpenDefaultWebBrowser_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
			// Process.Start with a URL hands it to the shell, which opens it in the default
			// browser; the page does not wait for or check the result.
			System.Diagnostics.Process.Start("http://www.feedservice.example/ngs/subscriber/WebEd2.aspx");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.lblStartWarningTop = new System.Windows.Forms.Label();
			this.lnkOpenDefaultWebBrowser = new System.Windows.Forms.LinkLabel();
			this.lblStartWarningBottom = new System.Windows.Forms.Label();
			this.lblConnectErrors = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(327, 39);
			this.titleLabel.Text = "GarbeBex Inbox Connection Test";
			// 
			// lblStartWarningTop
			// 
			this.lblStartWarningTop.Location = new System.Drawing.Point(88, 66);
			this.lblStartWarningTop.Name = "lblStartWarningTop";
			this.lblStartWarningTop.Size = new System.Drawing.Size(360, 41);
			this.lblStartWarningTop.TabIndex = 2;
			this.lblStartWarningTop.Text = "Before starting this test, please verify that you have an active connection to th" +
				"e Internet by clicking the link below which will open your web browser.";
			// 
			// lnkOpenDefaultWebBrowser
			// 
			this.lnkOpenDefaultWebBrowser.AutoSize = true;
			this.lnkOpenDefaultWebBrowser.Location = new System.Drawing.Point(88, 111);
			this.lnkOpenDefaultWebBrowser.Name = "lnkOpenDefaultWebBrowser";
			this.lnkOpenDefaultWebBrowser.Size = new System.Drawing.Size(137, 13);
			this.lnkOpenDefaultWebBrowser.TabIndex = 3;
			this.lnkOpenDefaultWebBrowser.TabStop = true;
			this.lnkOpenDefaultWebBrowser.Text = "Open Default Web Browser";
			this.lnkOpenDefaultWebBrowser.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkOpenDefaultWebBrowser_LinkClicked);
			// 
			// lblStartWarningBottom
			// 
			this.lblStartWarningBottom.Location = new System.Drawing.Point(88, 144);
			this.lblStartWarningBottom.Name = "lblStartWarningBottom";
			this.lblStartWarningBottom.Size = new System.Drawing.Size(360, 44);
			this.lblStartWarningBottom.TabIndex = 4;
			this.lblStartWarningBottom.Text = "If your browser displays a message similar to one below, then there\'s a problem w" +
				"ith your connection that is unrelated to GarbeBex Inbox.";
			// 
			// lblConnectErrors
			// 
			this.lblConnectErrors.Location = new System.Drawing.Point(88, 189);
			this.lblConnectErrors.Name = "lblConnectErrors";
			this.lblConnectErrors.Size = new System.Drawing.Size(302, 48);
			this.lblConnectErrors.TabIndex = 5;
			this.lblConnectErrors.Text = "- Page cannot be displayed\r\n- Navigation cancelled\r\n- Could not connect to remote " +
				"server";
			// 
			// wpConnectionTestStart
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.lblConnectErrors);
			this.Controls.Add(this.lblStartWarningBottom);
			this.Controls.Add(this.lblStartWarningTop);
			this.Controls.Add(this.lnkOpenDefaultWebBrowser);
			this.Name = "wpConnectionTestStart";
			this.Controls.SetChildIndex(this.lnkOpenDefaultWebBrowser, 0);
			this.Controls.SetChildIndex(this.lblStartWarningTop, 0);
			this.Controls.SetChildIndex(this.watermarkPicture, 0);
			this.Controls.SetChildIndex(this.titleLabel, 0);
			this.Controls.SetChildIndex(this.lblStartWarningBottom, 0);
			this.Controls.SetChildIndex(this.lblConnectErrors, 0);
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
