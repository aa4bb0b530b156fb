/*
 * Collects the OPML source for the feed tree page, either as a local path or as an address whose
 * OPML text is downloaded at once. Either way the result goes into the wizard's OpmlFile, and
 * OpmlIsFile tells the browser page whether it holds a path or the document itself.
 */
using System;
using System.Net;
using System.Windows.Forms;
using SelreLix.WizardBase;

namespace SelreLix.WizardAddSubscriptions
{
	/// <summary>
	/// Takes an OPML file or the address of one; the next page lists its feeds.
	/// </summary>
	public class wpAddSubscriptionImportOpml : ExtWizardPage
	{
		private System.Windows.Forms.Label lblImport;
		private System.Windows.Forms.RadioButton rbFile;
		private System.Windows.Forms.RadioButton rbUrl;
		private System.Windows.Forms.TextBox txtFile;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.TextBox txtUrl;

		public wpAddSubscriptionImportOpml()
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

		/// <summary>
		/// A file is handed on by its path; an address is fetched here and handed on as OPML text.
		/// </summary>
		protected internal override string OnWizardNext()
		{
			WizardFormAddSubscriptions form = (WizardFormAddSubscriptions)Wizard;
			string source = (rbFile.Checked ? txtFile.Text : txtUrl.Text).Trim();
			// Only the box of the ticked option is read, and whitespace alone counts as empty.
			// Null is returned after the warning, as on every failure here.
			if (source.Length == 0)
			{
				MsgBox("NoOpmlSource", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}

			if (rbFile.Checked)
			{
				// The file is not opened here; a missing or malformed file shows up when the
				// browser page parses it and warns.
				form.OpmlFile = source;
				form.OpmlIsFile = true;
				return "wpAddSubscriptionOpmlBrowser";
			}

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				using (WebClient client = new WebClient())
				{
					// The current Windows user's credentials are sent if the server asks for them.
					client.UseDefaultCredentials = true;
					form.OpmlFile = client.DownloadString(source);
				}
				form.OpmlIsFile = false;
				return "wpAddSubscriptionOpmlBrowser";
			}
			catch (Exception ex)
			{
				// A bad address or a network error throws before OpmlFile is assigned, so it keeps
				// its earlier value.
				SelreLix.Util.Logger.Error("wpAddSubscriptionImportOpml.OnWizardNext: ", ex);
				MsgBox("OpmlDownloadFailed", MessageBoxButtons.OK, MessageBoxIcon.Warning, source);
				return null;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "OPML files (*.opml;*.xml)|*.opml;*.xml|All files (*.*)|*.*";
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				txtFile.Text = dlg.FileName;
				// Picking a file also switches to the file option, so Next uses the chosen path.
				rbFile.Checked = true;
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblImport = new System.Windows.Forms.Label();
			this.rbFile = new System.Windows.Forms.RadioButton();
			this.rbUrl = new System.Windows.Forms.RadioButton();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.txtUrl = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(292, 23);
			this.titleLabel.Text = "Import feeds";
			// 
			// lblImport
			// 
			this.lblImport.Location = new System.Drawing.Point(88, 50);
			this.lblImport.Name = "lblImport";
			this.lblImport.Size = new System.Drawing.Size(380, 30);
			this.lblImport.TabIndex = 2;
			this.lblImport.Text = "Where is the OPML list of feeds you would like to import?";
			// 
			// rbFile
			// 
			this.rbFile.AutoSize = true;
			this.rbFile.Checked = true;
			this.rbFile.Location = new System.Drawing.Point(91, 88);
			this.rbFile.Name = "rbFile";
			this.rbFile.TabIndex = 3;
			this.rbFile.TabStop = true;
			this.rbFile.Text = "In a file:";
			// 
			// txtFile
			// 
			this.txtFile.Location = new System.Drawing.Point(108, 111);
			this.txtFile.Name = "txtFile";
			this.txtFile.Size = new System.Drawing.Size(300, 20);
			this.txtFile.TabIndex = 4;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(414, 109);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(30, 23);
			this.btnBrowse.TabIndex = 5;
			this.btnBrowse.Text = "...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// rbUrl
			// 
			this.rbUrl.AutoSize = true;
			this.rbUrl.Location = new System.Drawing.Point(91, 145);
			this.rbUrl.Name = "rbUrl";
			this.rbUrl.TabIndex = 6;
			this.rbUrl.Text = "At this address:";
			// 
			// txtUrl
			// 
			this.txtUrl.Location = new System.Drawing.Point(108, 168);
			this.txtUrl.Name = "txtUrl";
			this.txtUrl.Size = new System.Drawing.Size(336, 20);
			this.txtUrl.TabIndex = 7;
			// 
			// wpAddSubscriptionImportOpml
			// 
			this.Controls.Add(this.txtUrl);
			this.Controls.Add(this.rbUrl);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.txtFile);
			this.Controls.Add(this.rbFile);
			this.Controls.Add(this.lblImport);
			this.Name = "wpAddSubscriptionImportOpml";
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
