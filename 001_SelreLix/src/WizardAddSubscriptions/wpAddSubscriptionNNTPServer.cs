/*
 * Collects an NNTP server address and optional credentials, downloads the server's newsgroup list
 * on a worker thread behind a status dialog, and only then lets the wizard advance. The first Next
 * click starts the download and keeps the page open. When the download succeeds, the completion
 * callback clicks Next again, and that second call finds the flag set and copies the entries into
 * the wizard form. Results and entries live on the wizard form, so the group-choosing page reads
 * them from there.
 */
using System;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using SelreLix.Util;
using SelreLix.WizardBase;
using SelreLix.UtilNNTP;
using SelreLix.Dialogs;

namespace SelreLix.WizardAddSubscriptions
{

    /// <summary>
    /// Page that asks for the NNTP server and its credentials.
    /// </summary>
    public class wpAddSubscriptionNNTPServer : SelreLix.WizardBase.ExtWizardPage
    {
        /// <summary>
        /// Set by the worker thread only after a full download, and read by the re-entered
        /// OnWizardNext to decide between advancing and starting a download.
        /// </summary>
        private bool bNewsGroupDownloadComplete = false;
        /// <summary>
        /// Created anew for each download; the worker's progress and completion calls are
        /// marshalled onto it.
        /// </summary>
        private DialogStatus dlgStatus = null;
        private System.ComponentModel.IContainer components = null;

        private delegate void OnDownloadNntpServerCompleteDelegate();
        private delegate void OnShowDownloadErrorDelegate(string errorString);
        private Label lblEnterNNTPServerInfo;
        private Label lblNNTPServer;
        private TextBox txtNNTPServer;
        private Label lblUsername;
        private Label lblPassword;
        private TextBox txtUsername;
        private TextBox txtPassword;

        /// <summary>
        /// Casting Wizard means this page works only inside a WizardFormAddSubscriptions.
        /// </summary>
        protected ArrayList NntpGroups
        {
            get { return ((WizardFormAddSubscriptions)Wizard).NntpGroups; }
            set { ((WizardFormAddSubscriptions)Wizard).NntpGroups = value; }
        }

        protected ArrayList SelectedNntpGroups
        {
            get { return ((WizardFormAddSubscriptions)Wizard).SelectedNntpGroups; }
        }

        protected string NntpServerName
        {
            get { return ((WizardFormAddSubscriptions)Wizard).NntpServerName; }
            set { ((WizardFormAddSubscriptions)Wizard).NntpServerName = value; }
        }

        protected string NntpUserName
        {
            get { return ((WizardFormAddSubscriptions)Wizard).NntpUserName; }
            set { ((WizardFormAddSubscriptions)Wizard).NntpUserName = value; }
        }

        protected string NntpPassword
        {
            get { return ((WizardFormAddSubscriptions)Wizard).NntpPassword; }
            set { ((WizardFormAddSubscriptions)Wizard).NntpPassword = value; }
        }
 
        public wpAddSubscriptionNNTPServer()
        {
            InitializeComponent();
        }

        #region Overriden Methods

        protected internal override bool OnSetActive()
        {
            if (!base.OnSetActive()) return false;

            // No Finish button here; the wizard can only end on a later page.
            Wizard.SetWizardButtons(WizardBase.WizardButton.Back | WizardBase.WizardButton.Next);

            return true;
        }

        protected internal override string OnWizardNext()
        {
            string nextPage = null;
            
            // An empty server name blocks both the download and navigation.
            if (txtNNTPServer.Text.Length == 0)
            {
                MsgBox("NoNntpServer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else if (bNewsGroupDownloadComplete)
            {
               NntpServerName = txtNNTPServer.Text;
               NntpUserName = txtUsername.Text;
               NntpPassword = txtPassword.Text;
               nextPage = "wpAddSubscriptionNNTPChooseGroups";
            }
            else { GetNewsGroups(); }

            // Cleared after every call, so one success allows exactly one advance; coming back and
            // pressing Next again downloads afresh.
            bNewsGroupDownloadComplete = false;            

            return nextPage;
        }

        #endregion

        private void GetNewsGroups()
        {
            // The dialog is modeless, so this method returns at once and OnWizardNext returns null
            // while the thread works.
            dlgStatus = new DialogStatus(Wizard, "GettingNNTPGroups", "GettingNNTPGroups");
            System.Threading.Thread thGetGroups = new System.Threading.Thread(new System.Threading.ThreadStart(this.DoGetNewsGroups));
            thGetGroups.Start();
            dlgStatus.Show();
        }

        private void DoGetNewsGroups()
        {
            // This pause comes before any call onto dlgStatus, which GetNewsGroups shows only
            // after starting this thread.
            System.Threading.Thread.Sleep(100);

            NntpGroups.Clear();
            NNTP nntpServer = new NNTP();
            nntpServer.OnProgress += new SelreLix.UtilNNTP.NNTP.GroupProgressDelegate(nntpServer_OnProgress);

            try
            {
                nntpServer.Connect(txtNNTPServer.Text);
                // Authentication is sent when either field is non-empty, so a password with a
                // blank user name is still sent.
                if (txtUsername.Text.Length > 0 || txtPassword.Text.Length > 0)
                    nntpServer.AuthenticateUser(txtUsername.Text, txtPassword.Text);
                // The downloaded list replaces the cleared one on the wizard, so the next page
                // sees only this server's groups.
                NntpGroups = nntpServer.GetNewsgroups();
                bNewsGroupDownloadComplete = true;
            }
            catch (Exception ex)
            {
                Logger.Error("wpAddSubscriptionNNTPServer.GetNewsGroups: ", ex);
                // Invoke runs the message box on the UI thread and blocks this worker until it is
                // dismissed.
                this.Invoke(new OnShowDownloadErrorDelegate(this.OnShowError), new object[] { "NNTPGroupDownloadFailed" });
            }
            finally
            {
                // Runs even when Connect threw. The flag is only set after a successful download,
                // so the automatic Next does not follow a failed one.
                nntpServer.Disconnect();
                this.Invoke(new OnDownloadNntpServerCompleteDelegate(this.OnNntpDownloadComplete));
            }
        }

        private void nntpServer_OnProgress(int numGroups)
        {
            // Runs on the worker thread each time the NNTP object reports progress; the count goes
            // in as a string argument for the status text.
            dlgStatus.Invoke(new SetStatusDialogDelegate(dlgStatus.SetStatus), new object[] { "GettingNNTPGroups", "GettingNNTPGroupsWithNum", new object[] { numGroups.ToString() } });
        }

        private void OnShowError(string errorString)
        {
            MsgBox(errorString, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        
        private void OnNntpDownloadComplete()
        {
            dlgStatus.Invoke(new CloseStatusDialogDelegate(dlgStatus.CloseStatusDialog));
            // Re-enters OnWizardNext, which now takes the success branch; after a failure the user
            // stays on this page.
            if (bNewsGroupDownloadComplete) Wizard.OnClickNext(this, null);
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.lblEnterNNTPServerInfo = new System.Windows.Forms.Label();
            this.lblNNTPServer = new System.Windows.Forms.Label();
            this.txtNNTPServer = new System.Windows.Forms.TextBox();
            this.lblUsername = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Size = new System.Drawing.Size(292, 29);
            this.titleLabel.Text = "NNTP Server Information";
            // 
            // lblEnterNNTPServerInfo
            // 
            this.lblEnterNNTPServerInfo.Location = new System.Drawing.Point(88, 56);
            this.lblEnterNNTPServerInfo.Name = "lblEnterNNTPServerInfo";
            this.lblEnterNNTPServerInfo.Size = new System.Drawing.Size(301, 33);
            this.lblEnterNNTPServerInfo.TabIndex = 2;
            this.lblEnterNNTPServerInfo.Text = "Enter the address of the NNTP server you wish to connect to and supply any credent" +
                "ials below:";
            // 
            // lblNNTPServer
            // 
            this.lblNNTPServer.AutoSize = true;
            this.lblNNTPServer.Location = new System.Drawing.Point(88, 100);
            this.lblNNTPServer.Name = "lblNNTPServer";
            this.lblNNTPServer.Size = new System.Drawing.Size(74, 13);
            this.lblNNTPServer.TabIndex = 3;
            this.lblNNTPServer.Text = "NNTP Server:";
            // 
            // txtNNTPServer
            // 
            this.txtNNTPServer.Location = new System.Drawing.Point(168, 97);
            this.txtNNTPServer.Name = "txtNNTPServer";
            this.txtNNTPServer.Size = new System.Drawing.Size(221, 20);
            this.txtNNTPServer.TabIndex = 4;
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.Location = new System.Drawing.Point(88, 126);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new System.Drawing.Size(61, 13);
            this.lblUsername.TabIndex = 5;
            this.lblUsername.Text = "User name:";
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(88, 152);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(56, 13);
            this.lblPassword.TabIndex = 6;
            this.lblPassword.Text = "Password:";
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(168, 123);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(221, 20);
            this.txtUsername.TabIndex = 7;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(168, 149);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(221, 20);
            this.txtPassword.TabIndex = 8;
            // 
            // wpAddSubscriptionNNTPServer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtUsername);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.lblUsername);
            this.Controls.Add(this.lblEnterNNTPServerInfo);
            this.Controls.Add(this.lblNNTPServer);
            this.Controls.Add(this.txtNNTPServer);
            this.Name = "wpAddSubscriptionNNTPServer";
            this.Controls.SetChildIndex(this.txtNNTPServer, 0);
            this.Controls.SetChildIndex(this.lblNNTPServer, 0);
            this.Controls.SetChildIndex(this.lblEnterNNTPServerInfo, 0);
            this.Controls.SetChildIndex(this.watermarkPicture, 0);
            this.Controls.SetChildIndex(this.titleLabel, 0);
            this.Controls.SetChildIndex(this.lblUsername, 0);
            this.Controls.SetChildIndex(this.lblPassword, 0);
            this.Controls.SetChildIndex(this.txtUsername, 0);
            this.Controls.SetChildIndex(this.txtPassword, 0);
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
