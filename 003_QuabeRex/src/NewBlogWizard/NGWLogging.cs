/*
 * Wizard page that lets the user turn on logging, pick an XML log file, and choose between a new
 * log or appending to one. The check box gates the file box, the browse button and both radio
 * buttons, which all start disabled and are switched together. On Next the page checks that a file
 * was chosen. When logging is on, it builds a WebServiceLogger into the inherited WSLogger. It
 * then writes the logging settings into the shared NBWBlogConfigInfo and picks the next page name
 * from the blog type chosen earlier.
 */
using System;

namespace QuabeRex.NewBlogWizard
{
	/// <summary>
	/// Summary description for NGWLogging.
	/// </summary>
	public class NGWLogging : QuabeRex.NewBlogWizard.NewBlogWizardInitPage
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox chkEnableLogging;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtLogFile;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.RadioButton rbCreateNewLog;
		private System.Windows.Forms.RadioButton rbAlwaysAppend;
		private System.Windows.Forms.OpenFileDialog dlgOpen;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public NGWLogging()
		{

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.chkEnableLogging = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtLogFile = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.rbCreateNewLog = new System.Windows.Forms.RadioButton();
            this.rbAlwaysAppend = new System.Windows.Forms.RadioButton();
            this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Text = "Setup Logging";
            // 
            // subtitleLabel
            // 
            this.subtitleLabel.Text = "Setup logging to track communication between GarbeBex Publisher and your blogging" +
                " service";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(392, 40);
            this.label1.TabIndex = 5;
            this.label1.Text = "Setup logging to track communication between GarbeBex Publisher and your blogging" +
                " service.  This will help trouble shoot problems you may encounter when using Ne" +
                "wsGator Publisher.";
            // 
            // chkEnableLogging
            // 
            this.chkEnableLogging.Location = new System.Drawing.Point(8, 112);
            this.chkEnableLogging.Name = "chkEnableLogging";
            this.chkEnableLogging.TabIndex = 6;
            this.chkEnableLogging.Text = "Enable Logging";
            this.chkEnableLogging.CheckedChanged += new System.EventHandler(this.chkEnableLogging_CheckedChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 147);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 16);
            this.label2.TabIndex = 7;
            this.label2.Text = "Log File:";
            // 
            // txtLogFile
            // 
            this.txtLogFile.Enabled = false;
            this.txtLogFile.Location = new System.Drawing.Point(64, 144);
            this.txtLogFile.Name = "txtLogFile";
            this.txtLogFile.Size = new System.Drawing.Size(248, 20);
            this.txtLogFile.TabIndex = 8;
            this.txtLogFile.Text = "";
            // 
            // btnBrowse
            // 
            this.btnBrowse.Enabled = false;
            this.btnBrowse.Location = new System.Drawing.Point(320, 142);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.TabIndex = 9;
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // rbCreateNewLog
            // 
            this.rbCreateNewLog.Checked = true;
            this.rbCreateNewLog.Enabled = false;
            this.rbCreateNewLog.Location = new System.Drawing.Point(8, 171);
            this.rbCreateNewLog.Name = "rbCreateNewLog";
            this.rbCreateNewLog.Size = new System.Drawing.Size(192, 24);
            this.rbCreateNewLog.TabIndex = 10;
            this.rbCreateNewLog.TabStop = true;
            this.rbCreateNewLog.Text = "Always create new log";
            // 
            // rbAlwaysAppend
            // 
            this.rbAlwaysAppend.Enabled = false;
            this.rbAlwaysAppend.Location = new System.Drawing.Point(8, 195);
            this.rbAlwaysAppend.Name = "rbAlwaysAppend";
            this.rbAlwaysAppend.Size = new System.Drawing.Size(192, 24);
            this.rbAlwaysAppend.TabIndex = 11;
            this.rbAlwaysAppend.Text = "Always append to log";
            // 
            // dlgOpen
            // 
            this.dlgOpen.CheckFileExists = false;
            this.dlgOpen.Filter = "XML (xml) | *.xml";
            // 
            // NGWLogging
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.rbAlwaysAppend,
                this.headerPicture,
                this.subtitleLabel,
                this.titleLabel,
                this.headerSeparator,
                this.headerPanel,
                this.rbCreateNewLog,
                this.btnBrowse,
                this.txtLogFile,
                this.label2,
                this.chkEnableLogging,
                this.label1});
            this.Name = "NGWLogging";
            this.ResumeLayout(false);

		}

		#endregion	
	
		/// <summary>
		/// Keeps the four logging inputs in step with the check box, so a path or append mode can
		/// only be edited while logging is on.
		/// </summary>
		private void chkEnableLogging_CheckedChanged(object sender, System.EventArgs e)
		{		
			txtLogFile.Enabled = chkEnableLogging.Checked;
			btnBrowse.Enabled = chkEnableLogging.Checked;
			rbAlwaysAppend.Enabled = chkEnableLogging.Checked;
			rbCreateNewLog.Enabled = chkEnableLogging.Checked;
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			// An empty path box pre-fills the dialog with the alias plus .xml, so alias MyBlog
			// proposes MyBlog.xml. CheckFileExists is off, so a file that does not exist yet is
			// accepted.
			if(txtLogFile.Text.Length == 0)
                dlgOpen.FileName = NBWBlogConfigInfo.BlogAlias + ".xml";

			if(dlgOpen.ShowDialog() == System.Windows.Forms.DialogResult.OK)			
				txtLogFile.Text = dlgOpen.FileName;
		}

		protected internal override string OnWizardNext()
		{			
			string wizPage = "";

			// Refuses to enable logging without a path: it returns null and leaves every setting
			// untouched.
			if(chkEnableLogging.Checked && txtLogFile.Text.Length == 0)
			{
				System.Windows.Forms.MessageBox.Show("Please choose a log file", "Choose Log File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				wizPage = null;
				return wizPage;
			}

			// Any exception here, including the one from the default case below, is swallowed and
			// turned into a null result; a logger created above stays assigned to WSLogger.
			try 
			{
				if(chkEnableLogging.Checked)
				{
					WSLogger = new QuabeRex.WebServiceLogger(txtLogFile.Text, rbAlwaysAppend.Checked);
				}

				switch(NBWBlogConfigInfo.BlogType) 
				{
					case BlogTypeEnum.WordPress:
					case BlogTypeEnum.Blogger:
					case BlogTypeEnum.MSNSpaces:
					case BlogTypeEnum.LiveJournal:
					case BlogTypeEnum.BlogHarbor:
                    case BlogTypeEnum.TypePad:
                        wizPage = "NGWAuthentication";
						break;
                    case BlogTypeEnum.CommunityServer:
					case BlogTypeEnum.BloggerAPI:
					case BlogTypeEnum.MetaWeblogAPI:
					case BlogTypeEnum.MetaWeblogAPIIntBool:
					case BlogTypeEnum.MoveableType:
					case BlogTypeEnum.AtomApi:
					case BlogTypeEnum.AtomApiWsse:
						wizPage = "NGWUrlSetup";
						break;					
					case BlogTypeEnum.Unknown:
						// do nothing
						break;
					default:
						throw new Exception("NGWLogging.OnWizardNext(): Switch statement does not contain all possible cases (" + NBWBlogConfigInfo.BlogType.ToString() + ")");
				}
				// The settings are stored when logging is on, and cleared when it is turned off.
				if(chkEnableLogging.Checked)
				{
					NBWBlogConfigInfo.EnableLogging = chkEnableLogging.Checked;
					NBWBlogConfigInfo.LogFile = txtLogFile.Text;
					NBWBlogConfigInfo.AlwaysAppendLog = rbAlwaysAppend.Checked;
				}
				else
				{
					NBWBlogConfigInfo.EnableLogging = false;
					NBWBlogConfigInfo.LogFile = "";
				}
			}
			catch
			{
				wizPage = null;
			}
			return wizPage;
		}
	}
}
