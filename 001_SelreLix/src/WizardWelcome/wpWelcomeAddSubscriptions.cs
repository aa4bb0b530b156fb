/*
 * Asks the user where starting subscriptions should come from, loads the choice as OPML into
 * WelcomeOptions.MergeOpml, then creates or updates the online account and merges the feeds on a
 * worker thread. OnWizardNext runs twice. The first pass (m_finished false) gathers the OPML,
 * starts DoSetupSync behind a status dialog and returns null to stay on the page.
 * SetupSyncComplete, back on the UI thread, sets m_finished and calls Wizard.OnClickNext again, so
 * the second pass returns the next page name. Cookie-login sources fetch in the background, and
 * their handlers re-click Next; calls from other threads reach the controls through Invoke.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Net;

using SelreLix.Dialogs;
using SelreLix.Providers;
using SelreLix.UtilMergeSubscriptions;
using SelreLix.UtilOpml;
using SelreLix.WizardBase;
using SelreLix.Util;
using GarbeBex.RestApiLibrary.AccountManagmentWebService;

namespace SelreLix.WizardWelcome
{
	public class wpWelcomeAddSubscriptions : SelreLix.WizardWelcome.wpWelcomeBase
	{
		public wpWelcomeAddSubscriptions()
		{
			InitializeComponent();
			// A failed import and a refused sign-in are said in the words of the Add Subscriptions
			// wizard's OPML import and of the connection test.
			AlternateResourceClassNames.Add("wpAddSubscriptionImportOpml");
			AlternateResourceClassNames.Add("ConnectionTestSuite");
		}

		/// <summary>
		/// Set only by SetupSyncComplete after a sync succeeds, and cleared on each activation and
		/// on a duplicate-name retry. It switches OnWizardNext from gathering subscriptions to
		/// moving to the next page.
		/// </summary>
		private bool m_finished = false;
		/// <summary>
		/// Shared status dialog. It is created for the sync in OnWizardNext or by
		/// CreateStatusDialog during a cookie login, and it is closed through its own Invoke.
		/// </summary>
		private DialogStatus dlgStatus;
		/// <summary>
		/// Written on the worker thread by DoSetupSync and read on the UI thread by
		/// SetupSyncComplete. Null means account setup and the merges finished without throwing.
		/// </summary>
		private Exception exceptionSetupSync = null;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			titleLabel.Text = _C("titleLabel", "wpWelcomeStart");
			cmbSource.SelectedIndex = 0;

			// When subscriptions already exist, the defaults option is hidden and No thanks is
			// preselected. No thanks moves up to 25 pixels above where the hidden button sits, and
			// every control below it moves up 25 pixels to close the gap.
			if (WelcomeOptions.HasExistingSubs || (WelcomeOptions.inboxSubs != null && WelcomeOptions.inboxSubs.localSubscriptionList.Length > 0))
			{
				lblAskForSubs.Text = _S("HasExistingSubs");
				rbAddDefaults.Visible = false;
				rbNoThanks.Text = _S("NoThanks");
				rbNoThanks.Checked = true;
				rbNoThanks.Top = rbAddDefaults.Top - 25; 
				rbAddFromService.Top = rbAddFromService.Top - 25;
				rbAddFromUri.Top = rbAddFromUri.Top - 25; 
				cmbSource.Top = cmbSource.Top - 25; 
				btnDots.Top = btnDots.Top - 25; 
				txtFileName.Top = txtFileName.Top - 25; 
			}

		}

		/// <summary>
		/// While true, picking a cookie source starts a login instead of the sync. A successful
		/// fetch clears it, so the automatic Next click that follows reaches the sync.
		/// </summary>
		private bool m_startCookieAuthRetrieve;

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			// Each activation, including a return through Back, restarts the two-pass flow and
			// allows a fresh cookie login.
			m_finished = false;
			m_startCookieAuthRetrieve = true;

			exceptionSetupSync = null;

			Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Next);

			return true;
		}

		protected internal override string OnWizardNext()
		{
			if (!m_finished)
			{
				OtherServiceOpmlHelper otherServiceOpmlHelper = new OtherServiceOpmlHelper();

				if (rbAddFromService.Checked)
				{
					// The buttons stay off while a source is read. Each early return below
					// restores them itself or leaves that to a callback.
					Wizard.SetWizardButtons(WizardButton.None);

					// Each case label must match the combo box item text exactly, so renaming an
					// item means renaming its label here.
					switch ((string)cmbSource.Items[cmbSource.SelectedIndex])
					{
						case "Bloglines":
							try
							{
								WelcomeOptions.MergeOpml = otherServiceOpmlHelper.GetBloglineSubs(_S("EnterBloglinesCredentials"), _C("lblEmailAddress"), _C("lblPassword"));
							}
							catch (Exception ex)
							{
								Logger.Error("wpWelcomeAddSubscriptions: Bloglines import failed: ", ex);
								MsgBox("OpmlDownloadFailed", MessageBoxButtons.OK, MessageBoxIcon.Hand, "Bloglines");
								Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Next);
								// Returning null keeps the wizard on this page with no sync
								// started.
								return null;
							}
							break;

						case "My Yahoo!":
							// The first time through, the user is asked to sign in, and the helper
							// then fetches the list in the background. Returning null leaves the
							// sync unstarted until cookieAuth_OnResourceRetrievalComplete clicks
							// Next with the flag cleared; this case then falls to the break.
							if (m_startCookieAuthRetrieve)
							{
								if (MsgBox("LogIntoOtherService", MessageBoxButtons.YesNo, MessageBoxIcon.Information, "My Yahoo!") == DialogResult.Yes)
								{
									CookieAuthViaIEHelper yahooCookieAuthIEHelper = 
										new CookieAuthViaIEHelper("My Yahoo!", "login.yahoo.com", "http://api2.my.yahoo.com/2.0/content/getsubs", "api2.my.yahoo.com");
									yahooCookieAuthIEHelper.OnResourceRetrievalComplete += new CookieAuthViaIEHelper.ResourceRetrievalCompleteEvent(cookieAuth_OnResourceRetrievalComplete);
									yahooCookieAuthIEHelper.OnResourceRetrievalFailed += new CookieAuthViaIEHelper.ResourceRetrieveFailedEvent(cookieAuth_OnResourceRetrievalFailed);
									yahooCookieAuthIEHelper.OnIEStateChange += new CookieAuthViaIEHelper.IEStateChangeEvent(cookieAuth_OnIEStateChange);
									yahooCookieAuthIEHelper.RetrieveResource();
								}
								else
									Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Next);
								return null;
							}
							break;

						case "Google Reader":
							// The same flow as the previous case, with its own login page, export
							// address and cookie domain.
							if (m_startCookieAuthRetrieve)
							{
								if (MsgBox("LogIntoOtherService", MessageBoxButtons.YesNo, MessageBoxIcon.Information, "Google Reader") == DialogResult.Yes)
								{
									CookieAuthViaIEHelper googleCookieAuthIEHelper = 
										new CookieAuthViaIEHelper("Google Reader", "www.google.com/accounts/ServiceLogin", "http://www.google.com/reader/subscriptions/export", "www.google.com");
									googleCookieAuthIEHelper.OnResourceRetrievalComplete += new CookieAuthViaIEHelper.ResourceRetrievalCompleteEvent(cookieAuth_OnResourceRetrievalComplete);
									googleCookieAuthIEHelper.OnResourceRetrievalFailed += new CookieAuthViaIEHelper.ResourceRetrieveFailedEvent(cookieAuth_OnResourceRetrievalFailed);
									googleCookieAuthIEHelper.OnIEStateChange += new CookieAuthViaIEHelper.IEStateChangeEvent(cookieAuth_OnIEStateChange);
									googleCookieAuthIEHelper.RetrieveResource();
								}
								else
									Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Next);
								return null;
							}
							break;

						case "Windows Common Feed List":
							WelcomeOptions.MergeOpml = MSCommonFeedListUtil.GetOPML();
							break;

					}
				}
				else if (rbAddFromUri.Checked)
				{
					// The text may be a path picked through btnDots_Click or a typed address; both
					// go to GetUrlSubs.
					WelcomeOptions.MergeOpml = otherServiceOpmlHelper.GetUrlSubs(txtFileName.Text);
				}
				else if (rbAddDefaults.Checked)
				{
					WelcomeOptions.MergeOpml = otherServiceOpmlHelper.GetDefaultSubs();
				}
				else
				{
					// A null MergeOpml makes DoSetupSync skip the first merge.
					WelcomeOptions.MergeOpml = null;	
				}

				// dlgStatus is assigned and shown before the thread starts, so SetupSyncComplete
				// finds this dialog when it closes it.
				System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(this.DoSetupSync));
				dlgStatus = new DialogStatus(null, "SetupSync", "SetupSync");
				dlgStatus.Show();
				t.Start();
				return null;
			}
			
			// A returning user chooses on the Configure Sync page how the account and this computer are synchronized.
			return WelcomeOptions.CreateAccount ? "wpWelcomeFinish" : "wpWelcomeExistingUserConfigure";
		}

		/// <summary>
		/// Keeps the status dialog opposite to the browser: it is shown while the browser is hidden
		/// and hidden while the browser is up for sign-in. Failures are only logged, so they never
		/// reach the helper.
		/// </summary>
		void cookieAuth_OnIEStateChange(CookieAuthViaIEHelper.IE_STATES currentIEState)
		{
			try
			{
				switch (currentIEState)
				{
					case CookieAuthViaIEHelper.IE_STATES.CREATING_IE:

						// Replaces dlgStatus with a new loading dialog, which the later states
						// then show or hide.
						this.Invoke(new CreateStatusDialogDelegate(CreateStatusDialog));

						break;

					case CookieAuthViaIEHelper.IE_STATES.HIDING_IE:

						this.Invoke(new SetStatusDialogVisibleDelegate(SetStatusDialogVisible), new object[] { true });

						break;

					case CookieAuthViaIEHelper.IE_STATES.SHOWING_IE:

						this.Invoke(new SetStatusDialogVisibleDelegate(SetStatusDialogVisible), new object[] { false });

						break;
				}
			}
			catch (Exception e)
			{
				Logger.Error("cookieAuth_OnIEStateChange: ", e);
			}
		}

		private void CreateStatusDialog()
		{
			dlgStatus = new DialogStatus(null, "LoadingSubscriptions", "LoadingSubscriptions");
		}

		private void SetStatusDialogVisible(bool visible)
		{
			if (visible)
				dlgStatus.Show();
			else
				dlgStatus.Hide();
		}

		private delegate void CreateStatusDialogDelegate();

		private delegate void SetStatusDialogVisibleDelegate(bool visible);
		
		/// <summary>
		/// Reached through this page's Invoke, it marshals again onto the dialog's own thread to
		/// close it.
		/// </summary>
		private void CloseStatusDialog()
		{
			this.dlgStatus.Invoke(new CloseStatusDialogDelegate(dlgStatus.CloseStatusDialog)); 
		}

		delegate void CloseStatusDialogDelegate();

		/// <summary>
		/// Closes the loading dialog first. The text is accepted only if OpmlValidator deems it
		/// OPML; otherwise the failure path re-enables the buttons. Valid text is parsed, its empty
		/// outline text is filled in using the service name, and it becomes MergeOpml.
		/// </summary>
		private void cookieAuth_OnResourceRetrievalComplete(string serviceName, string retrieveResourceString)
		{
			this.Invoke(new CloseStatusDialogDelegate(CloseStatusDialog));

			if (!OpmlValidator.IsOpml(retrieveResourceString))
			{
				cookieAuth_OnResourceRetrievalFailed();
			}
			else
			{
				XmlDocument resourceDoc = new XmlDocument();
				resourceDoc.LoadXml(retrieveResourceString);
				OpmlValidator.FixEmptyOutlineTextElements(ref resourceDoc, serviceName);
				WelcomeOptions.MergeOpml = resourceDoc;

				m_startCookieAuthRetrieve = false;
				// The flag is cleared before this Invoke so that the re-entered OnWizardNext
				// breaks out of the cookie case and starts the sync, instead of asking for a login
				// again.
				this.Invoke(new OnClickNextDelegate(Wizard.OnClickNext), new object[] { this, null });
			}

			// A failure restores the wizard buttons at once. After a success they stay off: the
			// Next click starts the sync, which restores them when it completes.
		}

		private void cookieAuth_OnResourceRetrievalFailed()
		{
			this.Invoke(new SetWizardButtonsDelegate(Wizard.SetWizardButtons), new object[] { WizardButton.Back | WizardButton.Next });
		}

		/// <summary>
		/// Titles of feeds the merges could not add online. A new list is made at the start of each
		/// sync, and SetupSyncComplete shows it.
		/// </summary>
		ArrayList failedSubscriptionTitles = new ArrayList();

		/// <summary>
		/// Runs on the worker thread started by OnWizardNext. It creates the account, copying the
		/// returned id, address and news flag back into WelcomeOptions, or it updates the existing
		/// account. It then saves the sync credentials, registers this location and merges. Any
		/// exception is kept in exceptionSetupSync, and the finally block always hands control to
		/// SetupSyncComplete, so the dialog closes even after a failure.
		/// </summary>
		private void DoSetupSync()
		{
			exceptionSetupSync = null;

			try
			{
				try
				{
					if (WelcomeOptions.CreateAccount)
					{
						UserAccount newAccount = WebServiceManager.CreateUserAccount(null, null, WelcomeOptions.Username, WelcomeOptions.Password, WelcomeOptions.EmailAddress, WelcomeOptions.SendEmailUpdates);
						WelcomeOptions.UserId = newAccount.UserID;
						WelcomeOptions.EmailAddress = newAccount.UserEmailAddress;
						WelcomeOptions.SendEmailUpdates = newAccount.AllowEmailNews;
					}
					else
					{
						UserAccount acct = new UserAccount();
						acct.UserID = WelcomeOptions.UserId;
						acct.AllowEmailNews = WelcomeOptions.SendEmailUpdates;
						acct.UserEmailAddress = WelcomeOptions.EmailAddress;
						acct.UserFirstName = "";
						acct.UserLastName = "";
						acct.UserName = WelcomeOptions.Username;
						acct.UserPassword = WelcomeOptions.Password;

						WebServiceManager.UpdateUserAccount(acct, WelcomeOptions.Username, WelcomeOptions.Password);
					}

					// This is reached only after the account call returns, so a throwing call
					// leaves these ConfigInfo settings untouched.
					ConfigInfo.NGOSSyncSubscriptions = true;
					ConfigInfo.NGOSUsername = WelcomeOptions.Username;
					ConfigInfo.NGOSPassword = WelcomeOptions.Password;
					WebServiceManager.ConfigureLocation(ConfigInfo.LocationName);

					ArrayList arrAllAddedFeeds = new ArrayList();
					ArrayList arrAllFailedFeeds = new ArrayList();

					failedSubscriptionTitles = new ArrayList();

					if (WelcomeOptions.MergeOpml != null)
					{
						MergeSubscriptionsAsync.MergeSubscriptions(
							WelcomeOptions.inboxSubs,
							WelcomeOptions.MergeOpml,
							0,
							out arrAllAddedFeeds,
							out arrAllFailedFeeds);

						failedSubscriptionTitles.AddRange(MergeSubscriptionsAsync.GetFeedsThatFailedMerge(WelcomeOptions.inboxSubs, arrAllFailedFeeds));
					}

					// Existing local subscriptions are written to OPML, read back and merged as
					// well, so they reach a new online account too (a returning user's go by the
					// Configure Sync page's choice). Failed titles from both merges are collected in one list.
					if (WelcomeOptions.CreateAccount && (WelcomeOptions.inboxSubs != null) && (WelcomeOptions.inboxSubs.localSubscriptionList.Length > 0))
					{
						WelcomeOptions.inboxSubs.WriteToOPML();
						XmlDocument resourceDoc = new XmlDocument();
						// Reads back the OPML from a fixed file under the app data path, right
						// after WriteToOPML runs.
						resourceDoc.Load(ConfigInfo.AppDataPath + @"GarbeBexSubs.opml");

						MergeSubscriptionsAsync.MergeSubscriptions(
							WelcomeOptions.inboxSubs,
							resourceDoc,
							0,
							out arrAllAddedFeeds,
							out arrAllFailedFeeds);

						failedSubscriptionTitles.AddRange(MergeSubscriptionsAsync.GetFeedsThatFailedMerge(WelcomeOptions.inboxSubs, arrAllFailedFeeds));
					}
				}
				catch (Exception e)
				{
					exceptionSetupSync = e;
				}
			}
			finally
			{
				this.Invoke(new SetupSyncCompleteDelegate(SetupSyncComplete));
			}
		}

		private delegate void SetupSyncCompleteDelegate();

		/// <summary>
		/// On success it may list the failed titles; the user can turn this list off for later
		/// runs. It then sets m_finished and clicks Next so OnWizardNext returns the next page. On
		/// failure the buttons come back and the user stays on this page.
		/// </summary>
		private void SetupSyncComplete()
		{
			this.Invoke(new SetWizardButtonsDelegate(Wizard.SetWizardButtons), new object[] { WizardButton.Back | WizardButton.Next });
			dlgStatus.Invoke(new CloseStatusDialogDelegate(dlgStatus.CloseStatusDialog)); 

			if (this.exceptionSetupSync == null)
			{
				if (failedSubscriptionTitles.Count > 0 && ConfigInfo.ShowFeedsFailedAddOnline)
				{
					DialogSubsFailedAddOnline dialogSubsFailed = new DialogSubsFailedAddOnline(failedSubscriptionTitles);
					dialogSubsFailed.ShowDialog();
					ConfigInfo.ShowFeedsFailedAddOnline = !dialogSubsFailed.DontShowAgain;
				}

				m_finished = true;
				Wizard.OnClickNext(this, null);
			}
			else
			{
				bool displayMessage = true;
				try
				{
					// A web error whose body reads duplicateusername (trimmed, any case) opens a
					// dialog for a new name, and OK retries the whole setup under that name. A 401
					// shows the localized sign-in message. Both cases suppress the generic box.
					if (exceptionSetupSync is WebException)
					{
						WebException webException = (WebException)exceptionSetupSync;
						WebResponse webResponse = webException.Response;
						StreamReader sr = new StreamReader(webResponse.GetResponseStream());
						string exceptionMsg = sr.ReadToEnd();
						if (exceptionMsg.Trim().ToLower().Equals("duplicateusername"))
						{
							displayMessage = false;
							DialogCreateUpdateAccountError d = new DialogCreateUpdateAccountError(DialogCreateUpdateAccountError.ERROR_TYPE.DUPLICATE_USER_NAME);
							if (d.ShowDialog() == DialogResult.OK)
							{
								m_finished = false;
								WelcomeOptions.Username = d.NewData;
								Wizard.OnClickNext(this, null);
							}
						}
						else if (webResponse is HttpWebResponse && ((HttpWebResponse)webResponse).StatusCode == HttpStatusCode.Unauthorized)
						{
							displayMessage = false;
							MsgBox("NGConExcpt401", MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
					}
				}
				catch (Exception e)
				{
					// If reading the response throws, displayMessage is still true, so the generic
					// message is shown after logging.
					SelreLix.Util.Logger.Error("SetupSyncComplete: ", e);
				}
				if(displayMessage)
					MessageBox.Show("An error occured:\r\n\r\n" + exceptionSetupSync.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private delegate void SetWizardButtonsDelegate(WizardButton flags);

		private delegate void OnClickNextDelegate(object sender, EventArgs e);

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblAskForSubs;
		private System.Windows.Forms.RadioButton rbAddDefaults;
		private System.Windows.Forms.RadioButton rbAddFromService;
		private System.Windows.Forms.ComboBox cmbSource;
		private System.Windows.Forms.RadioButton rbAddFromUri;
		private System.Windows.Forms.TextBox txtFileName;
		private System.Windows.Forms.RadioButton rbNoThanks;
		private System.Windows.Forms.Button btnDots;
		private System.Windows.Forms.OpenFileDialog dlgFileOpen;

		private void InitializeComponent()
		{
			this.lblAskForSubs = new System.Windows.Forms.Label();
			this.rbAddDefaults = new System.Windows.Forms.RadioButton();
			this.rbAddFromService = new System.Windows.Forms.RadioButton();
			this.cmbSource = new System.Windows.Forms.ComboBox();
			this.rbAddFromUri = new System.Windows.Forms.RadioButton();
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.rbNoThanks = new System.Windows.Forms.RadioButton();
			this.btnDots = new System.Windows.Forms.Button();
			this.dlgFileOpen = new System.Windows.Forms.OpenFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			this.titleLabel.Text = "GarbeBex Synchronization";

			this.lblAskForSubs.Location = new System.Drawing.Point(93, 65);
			this.lblAskForSubs.Name = "lblAskForSubs";
			this.lblAskForSubs.Size = new System.Drawing.Size(333, 58);
			this.lblAskForSubs.TabIndex = 2;
			this.lblAskForSubs.Text = "You don’t have any subscriptions yet!\r\n\r\nWould you like Inbox to add some subscri" +
				"ptions for you or add your subscriptions from another reader?";

			this.rbAddDefaults.AutoSize = true;
			this.rbAddDefaults.Checked = true;
			this.rbAddDefaults.Location = new System.Drawing.Point(96, 129);
			this.rbAddDefaults.Name = "rbAddDefaults";
			this.rbAddDefaults.Size = new System.Drawing.Size(250, 17);
			this.rbAddDefaults.TabIndex = 3;
			this.rbAddDefaults.TabStop = true;
			this.rbAddDefaults.Text = "Add some subscriptions for me to get me started";
			this.rbAddDefaults.UseVisualStyleBackColor = true;

			this.rbAddFromService.AutoSize = true;
			this.rbAddFromService.Location = new System.Drawing.Point(96, 152);
			this.rbAddFromService.Name = "rbAddFromService";
			this.rbAddFromService.Size = new System.Drawing.Size(150, 17);
			this.rbAddFromService.TabIndex = 4;
			this.rbAddFromService.Text = "Add my subscriptions from:";
			this.rbAddFromService.UseVisualStyleBackColor = true;
			this.rbAddFromService.CheckedChanged += new System.EventHandler(this.rbAddFromService_CheckedChanged);

			this.cmbSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSource.Enabled = false;
			this.cmbSource.FormattingEnabled = true;
			this.cmbSource.Items.AddRange(new object[] { "Bloglines", "Windows Common Feed List"});
			this.cmbSource.Location = new System.Drawing.Point(115, 175);
			this.cmbSource.Name = "cmbSource";
			this.cmbSource.Size = new System.Drawing.Size(311, 21);
			this.cmbSource.TabIndex = 5;

			this.rbAddFromUri.AutoSize = true;
			this.rbAddFromUri.Location = new System.Drawing.Point(96, 202);
			this.rbAddFromUri.Name = "rbAddFromUri";
			this.rbAddFromUri.Size = new System.Drawing.Size(261, 17);
			this.rbAddFromUri.TabIndex = 6;
			this.rbAddFromUri.Text = "Import my subscriptions from an OPML file or URL:";
			this.rbAddFromUri.UseVisualStyleBackColor = true;
			this.rbAddFromUri.CheckedChanged += new System.EventHandler(this.rbAddFromUri_CheckedChanged);

			this.txtFileName.Enabled = false;
			this.txtFileName.Location = new System.Drawing.Point(115, 225);
			this.txtFileName.Name = "txtFileName";
			this.txtFileName.Size = new System.Drawing.Size(277, 20);
			this.txtFileName.TabIndex = 7;

			this.rbNoThanks.AutoSize = true;
			this.rbNoThanks.Location = new System.Drawing.Point(96, 251);
			this.rbNoThanks.Name = "rbNoThanks";
			this.rbNoThanks.Size = new System.Drawing.Size(216, 17);
			this.rbNoThanks.TabIndex = 8;
			this.rbNoThanks.Text = "No thanks - I\'ll add my own subscriptions";
			this.rbNoThanks.UseVisualStyleBackColor = true;

			this.btnDots.Enabled = false;
			this.btnDots.Location = new System.Drawing.Point(398, 223);
			this.btnDots.Name = "btnDots";
			this.btnDots.Size = new System.Drawing.Size(28, 23);
			this.btnDots.TabIndex = 9;
			this.btnDots.Text = "...";
			this.btnDots.UseVisualStyleBackColor = true;
			this.btnDots.Click += new System.EventHandler(this.btnDots_Click);
			
			this.dlgFileOpen.Filter = "OPML Files (*.opml)|*.opml|All Files (*.*)|*.*";
			
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.btnDots);
			this.Controls.Add(this.rbNoThanks);
			this.Controls.Add(this.txtFileName);
			this.Controls.Add(this.rbAddFromUri);
			this.Controls.Add(this.cmbSource);
			this.Controls.Add(this.rbAddFromService);
			this.Controls.Add(this.lblAskForSubs);
			this.Controls.Add(this.rbAddDefaults);
			this.Name = "wpWelcomeAddSubscriptions";
			this.Controls.SetChildIndex(this.rbAddDefaults, 0);
			this.Controls.SetChildIndex(this.lblAskForSubs, 0);
			this.Controls.SetChildIndex(this.watermarkPicture, 0);
			this.Controls.SetChildIndex(this.titleLabel, 0);
			this.Controls.SetChildIndex(this.rbAddFromService, 0);
			this.Controls.SetChildIndex(this.cmbSource, 0);
			this.Controls.SetChildIndex(this.rbAddFromUri, 0);
			this.Controls.SetChildIndex(this.txtFileName, 0);
			this.Controls.SetChildIndex(this.rbNoThanks, 0);
			this.Controls.SetChildIndex(this.btnDots, 0);
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Only the chosen option's inputs are enabled. The designer starts them disabled because
		/// the defaults option starts checked.
		/// </summary>
		private void rbAddFromService_CheckedChanged(object sender, System.EventArgs e)
		{
			cmbSource.Enabled = rbAddFromService.Checked;
		}

		private void rbAddFromUri_CheckedChanged(object sender, System.EventArgs e)
		{
			txtFileName.Enabled = rbAddFromUri.Checked;
			btnDots.Enabled = rbAddFromUri.Checked;
		}

		private void btnDots_Click(object sender, System.EventArgs e)
		{
			if (dlgFileOpen.ShowDialog()== DialogResult.OK)
			{
				txtFileName.Text = dlgFileOpen.FileName;
			}
		}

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

	}
}
