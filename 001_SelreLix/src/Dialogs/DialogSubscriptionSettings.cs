/*
 * Shows a modal dialog that edits the settings of one or more selected Subscription objects and,
 * on OK, writes the changes straight into those objects. Load fills each control from the first
 * subscription. With several selected, it compares every subscription per setting and shows an
 * indeterminate checkbox, an empty number box or no checked radio button where they differ; OK
 * then leaves those settings as they are. Changing synchronization sorts subscriptions into lists
 * to add, delete or remove online. If any list is non-empty, OK keeps the dialog open, shows a
 * status window and runs the web-service calls before setting DialogResult.OK. The checkbox
 * handlers keep dependent controls and the icon in step, and Load calls them directly once all
 * values are set.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using SelreLix.Aggregator;
using SelreLix.Util;
using SelreLix.UtilOpml;
using SelreLix.Dialogs.Questions;
using SelreLix.Properties;
using System.Xml;

namespace SelreLix.Dialogs
{
	/// <summary>
	/// Every element of the list given to the constructor is cast to Subscription, and element 0 is
	/// read unconditionally on load.
	/// </summary>
	public class DialogSubscriptionSettings : GlobalizedForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblSubscriptionName;
		private System.Windows.Forms.Label lblSubscriptionUrl;
		private System.Windows.Forms.PictureBox pictureBox8;
		private System.Windows.Forms.PictureBox pbIcon;
		private System.Windows.Forms.Label lblSubscriptionSettings;
		private System.Windows.Forms.TextBox txtSubName;
		private System.Windows.Forms.TextBox txtSubUrl;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.TabControl tcSubscriptions;
		private System.Windows.Forms.TabPage tpGeneral;
		private System.Windows.Forms.TabPage tpFolder;
		private System.Windows.Forms.TabPage tpCredentials;
		private System.Windows.Forms.TabPage tpEnclosures;
		private System.Windows.Forms.CheckBox chkSynchronize;
		private System.Windows.Forms.Label lblMinutes;
		private System.Windows.Forms.NumericUpDown numUpdateInterval;
		private System.Windows.Forms.CheckBox chkOverrideInterval;
		private System.Windows.Forms.CheckBox chkTreatModifiedAsNew;
		private System.Windows.Forms.CheckBox chkDisplayWebpage;
		private System.Windows.Forms.CheckBox chkIncludeInNewsPage;
		private System.Windows.Forms.TextBox txtDomain;
		private System.Windows.Forms.Label lblDomain;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.RadioButton rbSpecificCredentials;
		private System.Windows.Forms.RadioButton rbUseNGLogin;
		private System.Windows.Forms.RadioButton rbDefaultCreds;
		private System.Windows.Forms.RadioButton rbNoCreds;
		private System.Windows.Forms.RadioButton rbDownloadAttachments;
		private System.Windows.Forms.RadioButton rbIncludeLink;
		private System.Windows.Forms.LinkLabel lnkGetFeedStation;
		private System.Windows.Forms.RadioButton rbUseFeedStation;
		private System.Windows.Forms.RadioButton rbManual;
		private System.Windows.Forms.RadioButton rbAutoFolder;
		private System.Windows.Forms.TabPage tpAdvanced;
		private System.Windows.Forms.NumericUpDown numUnsubscribeDays;
		private System.Windows.Forms.CheckBox chkAutoUnsubscribe;
		private System.Windows.Forms.Label lblDays;
		private System.Windows.Forms.ComboBox cmbStyleSheet;
		private System.Windows.Forms.Label lblStylesheet;
		private System.Windows.Forms.Label lblTestDriveDays;
		private System.Windows.Forms.NumericUpDown numTestDriveDays;
		private System.Windows.Forms.CheckBox chkTestDrive;
		private System.Windows.Forms.Button btnValidateFeed;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.CheckBox chkCollectAttentionData;

		/// <summary>
		/// Created only by the OK handler when online updates are needed, and closed by the
		/// completion method, so it stays null otherwise.
		/// </summary>
		private DialogStatus dlgStatus;
		/// <summary>
		/// The caller's list, kept by reference; OK changes the Subscription objects in it in
		/// place, so the caller sees the new settings through its own list.
		/// </summary>
		private ArrayList editSubsList;
		/// <summary>
		/// Public subscriptions whose sync was turned off and whose user answered Yes in the
		/// delete-or-remove question.
		/// </summary>
		private ArrayList alDeleteSubs;
		private ArrayList alRenameSubs;
		/// <summary>
		/// Public subscriptions whose sync was turned off and whose user declined deletion, so they
		/// are only detached from this location online.
		/// </summary>
		private ArrayList alRemoveSubs;
		/// <summary>
		/// Private subscriptions that the OK handler found with sync turned on, to be registered
		/// online.
		/// </summary>
		private ArrayList alAddSubs;

		/// <summary>
		/// Disposes the designer container only on an explicit Dispose, not from a finalizer, then
		/// lets the base form release its controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Sets the defaults that Load depends on: interval range 5 to 500, a minimum of 1 for both
		/// day counts, auto-folder, no credentials and include-link preselected. It also gives the
		/// OK button DialogResult.OK and wires it to btnOk_Click.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogSubscriptionSettings));
			this.lblSubscriptionName = new System.Windows.Forms.Label();
			this.lblSubscriptionUrl = new System.Windows.Forms.Label();
			this.pictureBox8 = new System.Windows.Forms.PictureBox();
			this.pbIcon = new System.Windows.Forms.PictureBox();
			this.lblSubscriptionSettings = new System.Windows.Forms.Label();
			this.txtSubName = new System.Windows.Forms.TextBox();
			this.txtSubUrl = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.tcSubscriptions = new System.Windows.Forms.TabControl();
			this.tpGeneral = new System.Windows.Forms.TabPage();
			this.chkCollectAttentionData = new System.Windows.Forms.CheckBox();
			this.chkDisplayWebpage = new System.Windows.Forms.CheckBox();
			this.chkIncludeInNewsPage = new System.Windows.Forms.CheckBox();
			this.lblMinutes = new System.Windows.Forms.Label();
			this.numUpdateInterval = new System.Windows.Forms.NumericUpDown();
			this.chkOverrideInterval = new System.Windows.Forms.CheckBox();
			this.chkTreatModifiedAsNew = new System.Windows.Forms.CheckBox();
			this.chkSynchronize = new System.Windows.Forms.CheckBox();
			this.tpFolder = new System.Windows.Forms.TabPage();
			this.rbManual = new System.Windows.Forms.RadioButton();
			this.rbAutoFolder = new System.Windows.Forms.RadioButton();
			this.tpCredentials = new System.Windows.Forms.TabPage();
			this.txtDomain = new System.Windows.Forms.TextBox();
			this.lblDomain = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.lblUsername = new System.Windows.Forms.Label();
			this.rbSpecificCredentials = new System.Windows.Forms.RadioButton();
			this.rbUseNGLogin = new System.Windows.Forms.RadioButton();
			this.rbDefaultCreds = new System.Windows.Forms.RadioButton();
			this.rbNoCreds = new System.Windows.Forms.RadioButton();
			this.tpEnclosures = new System.Windows.Forms.TabPage();
			this.lnkGetFeedStation = new System.Windows.Forms.LinkLabel();
			this.rbUseFeedStation = new System.Windows.Forms.RadioButton();
			this.rbDownloadAttachments = new System.Windows.Forms.RadioButton();
			this.rbIncludeLink = new System.Windows.Forms.RadioButton();
			this.tpAdvanced = new System.Windows.Forms.TabPage();
			this.btnValidateFeed = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.cmbStyleSheet = new System.Windows.Forms.ComboBox();
			this.lblStylesheet = new System.Windows.Forms.Label();
			this.lblTestDriveDays = new System.Windows.Forms.Label();
			this.numTestDriveDays = new System.Windows.Forms.NumericUpDown();
			this.chkTestDrive = new System.Windows.Forms.CheckBox();
			this.lblDays = new System.Windows.Forms.Label();
			this.numUnsubscribeDays = new System.Windows.Forms.NumericUpDown();
			this.chkAutoUnsubscribe = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
			this.tcSubscriptions.SuspendLayout();
			this.tpGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numUpdateInterval)).BeginInit();
			this.tpFolder.SuspendLayout();
			this.tpCredentials.SuspendLayout();
			this.tpEnclosures.SuspendLayout();
			this.tpAdvanced.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numTestDriveDays)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numUnsubscribeDays)).BeginInit();
			this.SuspendLayout();
			// 
			// lblSubscriptionName
			// 
			this.lblSubscriptionName.AutoSize = true;
			this.lblSubscriptionName.Location = new System.Drawing.Point(53, 31);
			this.lblSubscriptionName.Name = "lblSubscriptionName";
			this.lblSubscriptionName.Size = new System.Drawing.Size(38, 13);
			this.lblSubscriptionName.TabIndex = 0;
			this.lblSubscriptionName.Text = "Name:";
			// 
			// lblSubscriptionUrl
			// 
			this.lblSubscriptionUrl.AutoSize = true;
			this.lblSubscriptionUrl.Location = new System.Drawing.Point(53, 57);
			this.lblSubscriptionUrl.Name = "lblSubscriptionUrl";
			this.lblSubscriptionUrl.Size = new System.Drawing.Size(32, 13);
			this.lblSubscriptionUrl.TabIndex = 1;
			this.lblSubscriptionUrl.Text = "URL:";
			// 
			// pictureBox8
			// 
			this.pictureBox8.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pictureBox8.BackColor = System.Drawing.Color.DarkGray;
			this.pictureBox8.Location = new System.Drawing.Point(122, 16);
			this.pictureBox8.Name = "pictureBox8";
			this.pictureBox8.Size = new System.Drawing.Size(245, 1);
			this.pictureBox8.TabIndex = 9;
			this.pictureBox8.TabStop = false;
			// 
			// pbIcon
			// 
			this.pbIcon.Image = ((System.Drawing.Image)(resources.GetObject("pbIcon.Image")));
			this.pbIcon.Location = new System.Drawing.Point(15, 31);
			this.pbIcon.Name = "pbIcon";
			this.pbIcon.Size = new System.Drawing.Size(32, 32);
			this.pbIcon.TabIndex = 8;
			this.pbIcon.TabStop = false;
			// 
			// lblSubscriptionSettings
			// 
			this.lblSubscriptionSettings.AutoSize = true;
			this.lblSubscriptionSettings.Location = new System.Drawing.Point(12, 9);
			this.lblSubscriptionSettings.Name = "lblSubscriptionSettings";
			this.lblSubscriptionSettings.Size = new System.Drawing.Size(106, 13);
			this.lblSubscriptionSettings.TabIndex = 7;
			this.lblSubscriptionSettings.Text = "Subscription Settings";
			// 
			// txtSubName
			// 
			this.txtSubName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtSubName.Location = new System.Drawing.Point(98, 28);
			this.txtSubName.Name = "txtSubName";
			this.txtSubName.ReadOnly = true;
			this.txtSubName.Size = new System.Drawing.Size(262, 20);
			this.txtSubName.TabIndex = 10;
			// 
			// txtSubUrl
			// 
			this.txtSubUrl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtSubUrl.Location = new System.Drawing.Point(98, 54);
			this.txtSubUrl.Name = "txtSubUrl";
			this.txtSubUrl.ReadOnly = true;
			this.txtSubUrl.Size = new System.Drawing.Size(262, 20);
			this.txtSubUrl.TabIndex = 11;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(285, 304);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 12;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(204, 304);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 13;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// tcSubscriptions
			// 
			this.tcSubscriptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tcSubscriptions.Controls.Add(this.tpGeneral);
			this.tcSubscriptions.Controls.Add(this.tpFolder);
			this.tcSubscriptions.Controls.Add(this.tpCredentials);
			this.tcSubscriptions.Controls.Add(this.tpEnclosures);
			this.tcSubscriptions.Controls.Add(this.tpAdvanced);
			this.tcSubscriptions.Location = new System.Drawing.Point(15, 80);
			this.tcSubscriptions.Name = "tcSubscriptions";
			this.tcSubscriptions.SelectedIndex = 0;
			this.tcSubscriptions.Size = new System.Drawing.Size(345, 214);
			this.tcSubscriptions.TabIndex = 14;
			// 
			// tpGeneral
			// 
			this.tpGeneral.Controls.Add(this.chkCollectAttentionData);
			this.tpGeneral.Controls.Add(this.chkDisplayWebpage);
			this.tpGeneral.Controls.Add(this.chkIncludeInNewsPage);
			this.tpGeneral.Controls.Add(this.lblMinutes);
			this.tpGeneral.Controls.Add(this.numUpdateInterval);
			this.tpGeneral.Controls.Add(this.chkOverrideInterval);
			this.tpGeneral.Controls.Add(this.chkTreatModifiedAsNew);
			this.tpGeneral.Controls.Add(this.chkSynchronize);
			this.tpGeneral.Location = new System.Drawing.Point(4, 22);
			this.tpGeneral.Name = "tpGeneral";
			this.tpGeneral.Padding = new System.Windows.Forms.Padding(3);
			this.tpGeneral.Size = new System.Drawing.Size(337, 188);
			this.tpGeneral.TabIndex = 0;
			this.tpGeneral.Text = "General";
			this.tpGeneral.UseVisualStyleBackColor = true;
			// 
			// chkCollectAttentionData
			// 
			this.chkCollectAttentionData.AutoSize = true;
			this.chkCollectAttentionData.Location = new System.Drawing.Point(11, 126);
			this.chkCollectAttentionData.Name = "chkCollectAttentionData";
			this.chkCollectAttentionData.Size = new System.Drawing.Size(219, 17);
			this.chkCollectAttentionData.TabIndex = 7;
			this.chkCollectAttentionData.Text = "Collect attention data for this subscription";
			this.chkCollectAttentionData.UseVisualStyleBackColor = true;
			// 
			// chkDisplayWebpage
			// 
			this.chkDisplayWebpage.AutoSize = true;
			this.chkDisplayWebpage.Location = new System.Drawing.Point(11, 103);
			this.chkDisplayWebpage.Name = "chkDisplayWebpage";
			this.chkDisplayWebpage.Size = new System.Drawing.Size(156, 17);
			this.chkDisplayWebpage.TabIndex = 6;
			this.chkDisplayWebpage.Text = "Display web page snapshot";
			this.chkDisplayWebpage.UseVisualStyleBackColor = true;
			// 
			// chkIncludeInNewsPage
			// 
			this.chkIncludeInNewsPage.AutoSize = true;
			this.chkIncludeInNewsPage.Location = new System.Drawing.Point(11, 80);
			this.chkIncludeInNewsPage.Name = "chkIncludeInNewsPage";
			this.chkIncludeInNewsPage.Size = new System.Drawing.Size(145, 17);
			this.chkIncludeInNewsPage.TabIndex = 5;
			this.chkIncludeInNewsPage.Text = "Include in the NewsPage";
			this.chkIncludeInNewsPage.UseVisualStyleBackColor = true;
			// 
			// lblMinutes
			// 
			this.lblMinutes.AutoSize = true;
			this.lblMinutes.Location = new System.Drawing.Point(222, 58);
			this.lblMinutes.Name = "lblMinutes";
			this.lblMinutes.Size = new System.Drawing.Size(43, 13);
			this.lblMinutes.TabIndex = 4;
			this.lblMinutes.Text = "minutes";
			// 
			// numUpdateInterval
			// 
			this.numUpdateInterval.Location = new System.Drawing.Point(170, 56);
			this.numUpdateInterval.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.numUpdateInterval.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.numUpdateInterval.Name = "numUpdateInterval";
			this.numUpdateInterval.Size = new System.Drawing.Size(46, 20);
			this.numUpdateInterval.TabIndex = 3;
			this.numUpdateInterval.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			// 
			// chkOverrideInterval
			// 
			this.chkOverrideInterval.AutoSize = true;
			this.chkOverrideInterval.Location = new System.Drawing.Point(11, 57);
			this.chkOverrideInterval.Name = "chkOverrideInterval";
			this.chkOverrideInterval.Size = new System.Drawing.Size(162, 17);
			this.chkOverrideInterval.TabIndex = 2;
			this.chkOverrideInterval.Text = "Update independantly every ";
			this.chkOverrideInterval.UseVisualStyleBackColor = true;
			this.chkOverrideInterval.CheckedChanged += new System.EventHandler(this.chkOverrideInterval_CheckedChanged);
			// 
			// chkTreatModifiedAsNew
			// 
			this.chkTreatModifiedAsNew.AutoSize = true;
			this.chkTreatModifiedAsNew.Location = new System.Drawing.Point(11, 34);
			this.chkTreatModifiedAsNew.Name = "chkTreatModifiedAsNew";
			this.chkTreatModifiedAsNew.Size = new System.Drawing.Size(153, 17);
			this.chkTreatModifiedAsNew.TabIndex = 1;
			this.chkTreatModifiedAsNew.Text = "Treat modified post as new";
			this.chkTreatModifiedAsNew.UseVisualStyleBackColor = true;
			// 
			// chkSynchronize
			// 
			this.chkSynchronize.AutoSize = true;
			this.chkSynchronize.Location = new System.Drawing.Point(11, 11);
			this.chkSynchronize.Name = "chkSynchronize";
			this.chkSynchronize.Size = new System.Drawing.Size(195, 17);
			this.chkSynchronize.TabIndex = 0;
			this.chkSynchronize.Text = "Synchronize with GarbeBex Online";
			this.chkSynchronize.UseVisualStyleBackColor = true;
			this.chkSynchronize.CheckedChanged += new System.EventHandler(this.chkSynchronize_CheckedChanged);
			// 
			// tpFolder
			// 
			this.tpFolder.Controls.Add(this.rbManual);
			this.tpFolder.Controls.Add(this.rbAutoFolder);
			this.tpFolder.Location = new System.Drawing.Point(4, 22);
			this.tpFolder.Name = "tpFolder";
			this.tpFolder.Padding = new System.Windows.Forms.Padding(3);
			this.tpFolder.Size = new System.Drawing.Size(337, 188);
			this.tpFolder.TabIndex = 1;
			this.tpFolder.Text = "Folder";
			this.tpFolder.UseVisualStyleBackColor = true;
			// 
			// rbManual
			// 
			this.rbManual.AutoSize = true;
			this.rbManual.Location = new System.Drawing.Point(11, 32);
			this.rbManual.Name = "rbManual";
			this.rbManual.Size = new System.Drawing.Size(274, 17);
			this.rbManual.TabIndex = 3;
			this.rbManual.Text = "Add new items for this subscription to its parent folder";
			this.rbManual.UseVisualStyleBackColor = true;
			// 
			// rbAutoFolder
			// 
			this.rbAutoFolder.AutoSize = true;
			this.rbAutoFolder.Checked = true;
			this.rbAutoFolder.Location = new System.Drawing.Point(11, 9);
			this.rbAutoFolder.Name = "rbAutoFolder";
			this.rbAutoFolder.Size = new System.Drawing.Size(251, 17);
			this.rbAutoFolder.TabIndex = 2;
			this.rbAutoFolder.TabStop = true;
			this.rbAutoFolder.Text = "Automatically create a folder for this subscription";
			this.rbAutoFolder.UseVisualStyleBackColor = true;
			this.rbAutoFolder.CheckedChanged += new System.EventHandler(this.rbAutoFolder_CheckedChanged);
			// 
			// tpCredentials
			// 
			this.tpCredentials.Controls.Add(this.txtDomain);
			this.tpCredentials.Controls.Add(this.lblDomain);
			this.tpCredentials.Controls.Add(this.txtPassword);
			this.tpCredentials.Controls.Add(this.lblPassword);
			this.tpCredentials.Controls.Add(this.txtUsername);
			this.tpCredentials.Controls.Add(this.lblUsername);
			this.tpCredentials.Controls.Add(this.rbSpecificCredentials);
			this.tpCredentials.Controls.Add(this.rbUseNGLogin);
			this.tpCredentials.Controls.Add(this.rbDefaultCreds);
			this.tpCredentials.Controls.Add(this.rbNoCreds);
			this.tpCredentials.Location = new System.Drawing.Point(4, 22);
			this.tpCredentials.Name = "tpCredentials";
			this.tpCredentials.Padding = new System.Windows.Forms.Padding(3);
			this.tpCredentials.Size = new System.Drawing.Size(337, 188);
			this.tpCredentials.TabIndex = 2;
			this.tpCredentials.Text = "Credentials";
			this.tpCredentials.UseVisualStyleBackColor = true;
			// 
			// txtDomain
			// 
			this.txtDomain.Location = new System.Drawing.Point(127, 156);
			this.txtDomain.Name = "txtDomain";
			this.txtDomain.Size = new System.Drawing.Size(148, 20);
			this.txtDomain.TabIndex = 9;
			// 
			// lblDomain
			// 
			this.lblDomain.AutoSize = true;
			this.lblDomain.Location = new System.Drawing.Point(28, 159);
			this.lblDomain.Name = "lblDomain";
			this.lblDomain.Size = new System.Drawing.Size(92, 13);
			this.lblDomain.TabIndex = 8;
			this.lblDomain.Text = "Domain (optional):";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(127, 130);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(148, 20);
			this.txtPassword.TabIndex = 7;
			// 
			// lblPassword
			// 
			this.lblPassword.AutoSize = true;
			this.lblPassword.Location = new System.Drawing.Point(28, 133);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(56, 13);
			this.lblPassword.TabIndex = 6;
			this.lblPassword.Text = "Password:";
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(127, 104);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(148, 20);
			this.txtUsername.TabIndex = 5;
			// 
			// lblUsername
			// 
			this.lblUsername.AutoSize = true;
			this.lblUsername.Location = new System.Drawing.Point(28, 107);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(58, 13);
			this.lblUsername.TabIndex = 4;
			this.lblUsername.Text = "Username:";
			// 
			// rbSpecificCredentials
			// 
			this.rbSpecificCredentials.AutoSize = true;
			this.rbSpecificCredentials.Location = new System.Drawing.Point(11, 80);
			this.rbSpecificCredentials.Name = "rbSpecificCredentials";
			this.rbSpecificCredentials.Size = new System.Drawing.Size(167, 17);
			this.rbSpecificCredentials.TabIndex = 3;
			this.rbSpecificCredentials.Text = "I\'ll supply the login information:";
			this.rbSpecificCredentials.UseVisualStyleBackColor = true;
			this.rbSpecificCredentials.CheckedChanged += new System.EventHandler(this.rbSpecificCredentials_CheckedChanged);
			// 
			// rbUseNGLogin
			// 
			this.rbUseNGLogin.AutoSize = true;
			this.rbUseNGLogin.Location = new System.Drawing.Point(11, 34);
			this.rbUseNGLogin.Name = "rbUseNGLogin";
			this.rbUseNGLogin.Size = new System.Drawing.Size(141, 17);
			this.rbUseNGLogin.TabIndex = 2;
			this.rbUseNGLogin.Text = "Use my GarbeBex login";
			this.rbUseNGLogin.UseVisualStyleBackColor = true;
			// 
			// rbDefaultCreds
			// 
			this.rbDefaultCreds.AutoSize = true;
			this.rbDefaultCreds.Location = new System.Drawing.Point(11, 57);
			this.rbDefaultCreds.Name = "rbDefaultCreds";
			this.rbDefaultCreds.Size = new System.Drawing.Size(132, 17);
			this.rbDefaultCreds.TabIndex = 1;
			this.rbDefaultCreds.Text = "Use my Windows login";
			this.rbDefaultCreds.UseVisualStyleBackColor = true;
			// 
			// rbNoCreds
			// 
			this.rbNoCreds.AutoSize = true;
			this.rbNoCreds.Checked = true;
			this.rbNoCreds.Location = new System.Drawing.Point(11, 11);
			this.rbNoCreds.Name = "rbNoCreds";
			this.rbNoCreds.Size = new System.Drawing.Size(229, 17);
			this.rbNoCreds.TabIndex = 0;
			this.rbNoCreds.TabStop = true;
			this.rbNoCreds.Text = "Do not use credentials for this subscriptions";
			this.rbNoCreds.UseVisualStyleBackColor = true;
			// 
			// tpEnclosures
			// 
			this.tpEnclosures.Controls.Add(this.lnkGetFeedStation);
			this.tpEnclosures.Controls.Add(this.rbUseFeedStation);
			this.tpEnclosures.Controls.Add(this.rbDownloadAttachments);
			this.tpEnclosures.Controls.Add(this.rbIncludeLink);
			this.tpEnclosures.Location = new System.Drawing.Point(4, 22);
			this.tpEnclosures.Name = "tpEnclosures";
			this.tpEnclosures.Padding = new System.Windows.Forms.Padding(3);
			this.tpEnclosures.Size = new System.Drawing.Size(337, 188);
			this.tpEnclosures.TabIndex = 3;
			this.tpEnclosures.Text = "Podcasts";
			this.tpEnclosures.UseVisualStyleBackColor = true;
			// 
			// lnkGetFeedStation
			// 
			this.lnkGetFeedStation.AutoSize = true;
			this.lnkGetFeedStation.Location = new System.Drawing.Point(10, 83);
			this.lnkGetFeedStation.Name = "lnkGetFeedStation";
			this.lnkGetFeedStation.Size = new System.Drawing.Size(133, 13);
			this.lnkGetFeedStation.TabIndex = 3;
			this.lnkGetFeedStation.TabStop = true;
			this.lnkGetFeedStation.Text = "Get FeedStation for FREE!";
			this.lnkGetFeedStation.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkGetFeedStation_LinkClicked);
			// 
			// rbUseFeedStation
			// 
			this.rbUseFeedStation.AutoSize = true;
			this.rbUseFeedStation.Location = new System.Drawing.Point(11, 57);
			this.rbUseFeedStation.Name = "rbUseFeedStation";
			this.rbUseFeedStation.Size = new System.Drawing.Size(174, 17);
			this.rbUseFeedStation.TabIndex = 2;
			this.rbUseFeedStation.Text = "Queue podcasts in FeedStation";
			this.rbUseFeedStation.UseVisualStyleBackColor = true;
			// 
			// rbDownloadAttachments
			// 
			this.rbDownloadAttachments.AutoSize = true;
			this.rbDownloadAttachments.Location = new System.Drawing.Point(11, 34);
			this.rbDownloadAttachments.Name = "rbDownloadAttachments";
			this.rbDownloadAttachments.Size = new System.Drawing.Size(194, 17);
			this.rbDownloadAttachments.TabIndex = 1;
			this.rbDownloadAttachments.Text = "Download podcasts as attachments";
			this.rbDownloadAttachments.UseVisualStyleBackColor = true;
			// 
			// rbIncludeLink
			// 
			this.rbIncludeLink.AutoSize = true;
			this.rbIncludeLink.Checked = true;
			this.rbIncludeLink.Location = new System.Drawing.Point(11, 11);
			this.rbIncludeLink.Name = "rbIncludeLink";
			this.rbIncludeLink.Size = new System.Drawing.Size(166, 17);
			this.rbIncludeLink.TabIndex = 0;
			this.rbIncludeLink.TabStop = true;
			this.rbIncludeLink.Text = "Include a link to any podcasts";
			this.rbIncludeLink.UseVisualStyleBackColor = true;
			// 
			// tpAdvanced
			// 
			this.tpAdvanced.Controls.Add(this.btnValidateFeed);
			this.tpAdvanced.Controls.Add(this.pictureBox1);
			this.tpAdvanced.Controls.Add(this.cmbStyleSheet);
			this.tpAdvanced.Controls.Add(this.lblStylesheet);
			this.tpAdvanced.Controls.Add(this.lblTestDriveDays);
			this.tpAdvanced.Controls.Add(this.numTestDriveDays);
			this.tpAdvanced.Controls.Add(this.chkTestDrive);
			this.tpAdvanced.Controls.Add(this.lblDays);
			this.tpAdvanced.Controls.Add(this.numUnsubscribeDays);
			this.tpAdvanced.Controls.Add(this.chkAutoUnsubscribe);
			this.tpAdvanced.Location = new System.Drawing.Point(4, 22);
			this.tpAdvanced.Name = "tpAdvanced";
			this.tpAdvanced.Padding = new System.Windows.Forms.Padding(3);
			this.tpAdvanced.Size = new System.Drawing.Size(337, 188);
			this.tpAdvanced.TabIndex = 4;
			this.tpAdvanced.Text = "Advanced";
			this.tpAdvanced.UseVisualStyleBackColor = true;
			// 
			// btnValidateFeed
			// 
			this.btnValidateFeed.Location = new System.Drawing.Point(10, 157);
			this.btnValidateFeed.Name = "btnValidateFeed";
			this.btnValidateFeed.Size = new System.Drawing.Size(128, 23);
			this.btnValidateFeed.TabIndex = 13;
			this.btnValidateFeed.Text = "Validate Feed...";
			this.btnValidateFeed.UseVisualStyleBackColor = true;
			this.btnValidateFeed.Click += new System.EventHandler(this.btnValidateFeed_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.BackColor = System.Drawing.Color.DarkGray;
			this.pictureBox1.Location = new System.Drawing.Point(12, 144);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(315, 1);
			this.pictureBox1.TabIndex = 12;
			this.pictureBox1.TabStop = false;
			// 
			// cmbStyleSheet
			// 
			this.cmbStyleSheet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbStyleSheet.FormattingEnabled = true;
			this.cmbStyleSheet.Location = new System.Drawing.Point(72, 111);
			this.cmbStyleSheet.Name = "cmbStyleSheet";
			this.cmbStyleSheet.Size = new System.Drawing.Size(212, 21);
			this.cmbStyleSheet.TabIndex = 11;
			// 
			// lblStylesheet
			// 
			this.lblStylesheet.AutoSize = true;
			this.lblStylesheet.Location = new System.Drawing.Point(7, 114);
			this.lblStylesheet.Name = "lblStylesheet";
			this.lblStylesheet.Size = new System.Drawing.Size(59, 13);
			this.lblStylesheet.TabIndex = 10;
			this.lblStylesheet.Text = "Stylesheet:";
			// 
			// lblTestDriveDays
			// 
			this.lblTestDriveDays.AutoSize = true;
			this.lblTestDriveDays.Location = new System.Drawing.Point(79, 84);
			this.lblTestDriveDays.Name = "lblTestDriveDays";
			this.lblTestDriveDays.Size = new System.Drawing.Size(31, 13);
			this.lblTestDriveDays.TabIndex = 5;
			this.lblTestDriveDays.Text = "Days";
			// 
			// numTestDriveDays
			// 
			this.numTestDriveDays.Location = new System.Drawing.Point(26, 82);
			this.numTestDriveDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numTestDriveDays.Name = "numTestDriveDays";
			this.numTestDriveDays.Size = new System.Drawing.Size(46, 20);
			this.numTestDriveDays.TabIndex = 4;
			this.numTestDriveDays.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// chkTestDrive
			// 
			this.chkTestDrive.AutoSize = true;
			this.chkTestDrive.Location = new System.Drawing.Point(8, 62);
			this.chkTestDrive.Name = "chkTestDrive";
			this.chkTestDrive.Size = new System.Drawing.Size(166, 17);
			this.chkTestDrive.TabIndex = 3;
			this.chkTestDrive.Text = "Test drive this subscription for";
			this.chkTestDrive.UseVisualStyleBackColor = true;
			this.chkTestDrive.CheckedChanged += new System.EventHandler(this.chkTestDrive_CheckedChanged);
			// 
			// lblDays
			// 
			this.lblDays.AutoSize = true;
			this.lblDays.Location = new System.Drawing.Point(79, 33);
			this.lblDays.Name = "lblDays";
			this.lblDays.Size = new System.Drawing.Size(31, 13);
			this.lblDays.TabIndex = 2;
			this.lblDays.Text = "Days";
			// 
			// numUnsubscribeDays
			// 
			this.numUnsubscribeDays.Location = new System.Drawing.Point(26, 31);
			this.numUnsubscribeDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numUnsubscribeDays.Name = "numUnsubscribeDays";
			this.numUnsubscribeDays.Size = new System.Drawing.Size(46, 20);
			this.numUnsubscribeDays.TabIndex = 1;
			this.numUnsubscribeDays.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// chkAutoUnsubscribe
			// 
			this.chkAutoUnsubscribe.AutoSize = true;
			this.chkAutoUnsubscribe.Location = new System.Drawing.Point(8, 11);
			this.chkAutoUnsubscribe.Name = "chkAutoUnsubscribe";
			this.chkAutoUnsubscribe.Size = new System.Drawing.Size(288, 17);
			this.chkAutoUnsubscribe.TabIndex = 0;
			this.chkAutoUnsubscribe.Text = "Automatically unsubscribe when feed hasn\'t updated in ";
			this.chkAutoUnsubscribe.UseVisualStyleBackColor = true;
			this.chkAutoUnsubscribe.CheckedChanged += new System.EventHandler(this.chkAutoUnsubscribe_CheckedChanged);
			// 
			// DialogSubscriptionSettings
			// 
			this.ClientSize = new System.Drawing.Size(372, 339);
			this.Controls.Add(this.tcSubscriptions);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.txtSubUrl);
			this.Controls.Add(this.txtSubName);
			this.Controls.Add(this.pictureBox8);
			this.Controls.Add(this.pbIcon);
			this.Controls.Add(this.lblSubscriptionSettings);
			this.Controls.Add(this.lblSubscriptionUrl);
			this.Controls.Add(this.lblSubscriptionName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogSubscriptionSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Subscription Settings";
			this.Load += new System.EventHandler(this.DialogSubscriptionProperties_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
			this.tcSubscriptions.ResumeLayout(false);
			this.tpGeneral.ResumeLayout(false);
			this.tpGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numUpdateInterval)).EndInit();
			this.tpFolder.ResumeLayout(false);
			this.tpFolder.PerformLayout();
			this.tpCredentials.ResumeLayout(false);
			this.tpCredentials.PerformLayout();
			this.tpEnclosures.ResumeLayout(false);
			this.tpEnclosures.PerformLayout();
			this.tpAdvanced.ResumeLayout(false);
			this.tpAdvanced.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numTestDriveDays)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numUnsubscribeDays)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// InitializeComponent must run before anything else touches the controls. The four action
		/// lists start empty for each dialog instance.
		/// </summary>
		public DialogSubscriptionSettings(ArrayList editSubsList)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.editSubsList = editSubsList;			

			alDeleteSubs = new ArrayList();
			alRenameSubs = new ArrayList();
			alRemoveSubs = new ArrayList();
			alAddSubs = new ArrayList();
		}

		/// <summary>
		/// Runs on the form's Load event. It splits into a multi-selection branch that merges
		/// values and a single-selection branch that copies them.
		/// </summary>
		private void DialogSubscriptionProperties_Load(object sender, System.EventArgs e)
		{
			// The list is filled first because both branches pick the stylesheet by matching item
			// text.
			RenderStylesheetFunctions.PopulateDefaultStylesheets(cmbStyleSheet);
			lblTestDriveDays.Text = _C("lblDays");

			// The reference value for every comparison below, and the source of every shown value
			// when all subscriptions agree.
			Subscription first = (Subscription)editSubsList[0];

			if (editSubsList.Count > 1) // multiple subs selected so give the user options based on that
			{
				// Validation opens a single feed URL, so it is unavailable for a multiple
				// selection.
				btnValidateFeed.Enabled = false;

				txtSubName.ReadOnly = true;
				txtSubName.Text = _S("Multiple");
				txtSubUrl.Text = _S("Multiple");

				// Sync is offered only when the global setting allows it; otherwise the box is
				// forced off and disabled.
				if (ConfigInfo.NGOSSyncSubscriptions)
				{
					chkSynchronize.Enabled = true;
					// Each block below follows one pattern. It takes the first subscription's
					// value and scans all of them, the first included. At the first difference it
					// marks the control as mixed and stops, and only when none differ does it show
					// the shared value. Example: sync flags true, true, false give an
					// indeterminate box.
					bool otherSync = first.IsSynchronized;
					foreach (Subscription sub in editSubsList)
					{
						if (otherSync != sub.IsSynchronized)
						{
							chkSynchronize.CheckState = CheckState.Indeterminate;
							break;
						}
					}
					if (chkSynchronize.CheckState != CheckState.Indeterminate)
					{
						chkSynchronize.Checked = otherSync;
					}
				}
				else
				{
					chkSynchronize.Enabled = false;
					chkSynchronize.Checked = false;
				}

				// Checked reports true for an indeterminate box, so CheckState is tested too.
				// Treat-modified stays editable only when sync is unavailable or off for every
				// selected subscription.
				if (chkSynchronize.Enabled == false || ((chkSynchronize.CheckState != CheckState.Indeterminate) && (chkSynchronize.Checked == false)))
				{
					chkTreatModifiedAsNew.Enabled = true;
					bool otherTreatModified = first.UseGuid;
					foreach (Subscription sub in editSubsList)
					{
						if (otherTreatModified != sub.UseGuid)
						{
							chkTreatModifiedAsNew.CheckState = CheckState.Indeterminate;
							break;
						}
					}
					if (chkTreatModifiedAsNew.CheckState != CheckState.Indeterminate)
					{
						// The box shows the inverse of UseGuid: UseGuid false means checked.
						chkTreatModifiedAsNew.Checked = !otherTreatModified;
					}
				}
				else
				{
					chkTreatModifiedAsNew.Enabled = false;
					chkTreatModifiedAsNew.Checked = false;
				}

				{
					// An interval of 0 means no override. Example: 0 and 0 give an unchecked box;
					// 30 and 30 give a checked box showing 30.
					int otherInterval = first.Interval;
					foreach (Subscription sub in editSubsList)
					{
						if (otherInterval != sub.Interval)
						{
							chkOverrideInterval.CheckState = CheckState.Indeterminate;
							// Empty text marks a mixed interval that should be left alone.
							numUpdateInterval.Text = "";
							break;
						}
					}
					if (chkOverrideInterval.CheckState != CheckState.Indeterminate)
					{
						chkOverrideInterval.Checked = (otherInterval > 0);
						if (chkOverrideInterval.Checked)
						{
							numUpdateInterval.Value = otherInterval;
						}
					}
				}

				{
					bool otherIncludeInNP = first.IncludeInNewsPage;
					foreach (Subscription sub in editSubsList)
					{
						if (otherIncludeInNP != sub.IncludeInNewsPage)
						{
							chkIncludeInNewsPage.CheckState = CheckState.Indeterminate;
							break;
						}
					}
					if (chkIncludeInNewsPage.CheckState != CheckState.Indeterminate)
					{
						chkIncludeInNewsPage.Checked = otherIncludeInNP;
					}
				}

				{
					bool otherRFC = first.RetrieveFullContent;
					foreach (Subscription sub in editSubsList)
					{
						if (otherRFC != sub.RetrieveFullContent)
						{
							chkDisplayWebpage.CheckState = CheckState.Indeterminate;
							break;
						}
					}
					if (chkDisplayWebpage.CheckState != CheckState.Indeterminate)
					{
						chkDisplayWebpage.Checked = otherRFC;
					}
				}

				{
					// With mixed folder modes neither radio button is checked, and OK then skips
					// the folder setting entirely.
					bool otherAF = first.AutoFolderName;
					bool commonChecked = true;
					foreach (Subscription sub in editSubsList)
					{
						if (otherAF != sub.AutoFolderName)
						{
							rbAutoFolder.Checked = false;
							rbManual.Checked = false;
							commonChecked = false;
							break;
						}
					}
					if (commonChecked)
					{
						if (otherAF)
						{
							rbAutoFolder.Checked = true;
						}
						else
						{
							rbManual.Checked = true;
						}
					}
				}

				{
					Subscription.CredentialMode otherCredMode = first.SubscriptionCredentialMode;
					bool commonChecked = true;
					foreach (Subscription sub in editSubsList)
					{
						// Two custom logins count as equal only when user name, password and
						// domain all match. Different users therefore leave every credential radio
						// button unchecked.
						if (otherCredMode != sub.SubscriptionCredentialMode ||
							(otherCredMode == Subscription.CredentialMode.Custom &&
							 (first.UserName != sub.UserName || first.Password != sub.Password || first.Domain != sub.Domain)))
						{
							rbNoCreds.Checked = false;
							rbUseNGLogin.Checked = false;
							rbDefaultCreds.Checked = false;
							rbSpecificCredentials.Checked = false;
							commonChecked = false;
							break;
						}
					}
					if (commonChecked)
					{
						if (first.SubscriptionCredentialMode == Subscription.CredentialMode.None)
						{
							rbNoCreds.Checked = true;
						}
						else if (first.SubscriptionCredentialMode == Subscription.CredentialMode.NGOS)
						{
							rbUseNGLogin.Checked = true;
						}
						else if (first.SubscriptionCredentialMode == Subscription.CredentialMode.Default)
						{
							rbDefaultCreds.Checked = true;
						}
						else if (first.SubscriptionCredentialMode == Subscription.CredentialMode.Custom)
						{
							rbSpecificCredentials.Checked = true;
						}
					
						// Credentials are copied from the first subscription only when every
						// selected one uses the same mode and, for custom logins, the same login.
						txtUsername.Text = first.UserName;
						txtPassword.Text = first.Password;
						txtDomain.Text = first.Domain;
					}
				}

				{
					// The mode comes from two flags. FeedStationPodcast is tested before
					// DownloadAttachments, so both true selects the queue option, and neither set
					// selects include-link.
					bool otherDL = first.DownloadAttachments;
					bool otherFS = first.FeedStationPodcast;
					bool commonChecked = true;
					foreach (Subscription sub in editSubsList)
					{
						if ((otherDL != sub.DownloadAttachments) || (otherFS != sub.FeedStationPodcast))
						{
							rbIncludeLink.Checked = false;
							rbDownloadAttachments.Checked = false;
							rbUseFeedStation.Checked = false;
							commonChecked = false;
							break;
						}
					}
					if (commonChecked)
					{
						if (first.FeedStationPodcast)
						{
							rbUseFeedStation.Checked = true;
						}
						else if (first.DownloadAttachments)
						{
							rbDownloadAttachments.Checked = true;
						}
						else
						{
							rbIncludeLink.Checked = true;
						}
					}
				}

				{
					// Zero days means off. The shown number is raised to the control minimum of 1
					// so that a 0 can still be displayed. Example: 0 gives an unchecked box
					// showing 1, and 14 gives a checked box showing 14.
					int otherDays = first.UnsubscribeDays;
					foreach (Subscription sub in editSubsList)
					{
						if (otherDays != sub.UnsubscribeDays)
						{
							chkAutoUnsubscribe.Checked = false;
							chkAutoUnsubscribe.CheckState = CheckState.Indeterminate;
							// The empty text is what OK tests to leave mixed unsubscribe days
							// unchanged.
							numUnsubscribeDays.Text = "";
							break;
						}
					}
					if (chkAutoUnsubscribe.CheckState != CheckState.Indeterminate)
					{
						numUnsubscribeDays.Enabled = true;
						numUnsubscribeDays.Value = (otherDays >= numUnsubscribeDays.Minimum) ? otherDays : numUnsubscribeDays.Minimum;
						chkAutoUnsubscribe.Checked = (otherDays > 0);
					}
				}

				{
					// Same rule as the unsubscribe days above, applied to the test-drive period.
					int otherDays = first.TestDriveDays;
					foreach (Subscription sub in editSubsList)
					{
						if (otherDays != sub.TestDriveDays)
						{
							chkTestDrive.Checked = false;
							chkTestDrive.CheckState = CheckState.Indeterminate;
							numTestDriveDays.Text = "";
							break;
						}
					}
					if (chkTestDrive.CheckState != CheckState.Indeterminate)
					{
						numTestDriveDays.Enabled = true;
						numTestDriveDays.Value = (otherDays >= numTestDriveDays.Minimum) ? otherDays : numTestDriveDays.Minimum;
						chkTestDrive.Checked = (otherDays > 0);
					}
				}

				{
					bool otherCollectAttentionData = first.CollectAttentionData;
					foreach (Subscription sub in editSubsList)
					{
						if (otherCollectAttentionData != sub.CollectAttentionData)
						{
							chkCollectAttentionData.Checked = false;
							chkCollectAttentionData.CheckState = CheckState.Indeterminate;
							break;
						}
					}
					if (chkCollectAttentionData.CheckState != CheckState.Indeterminate)
					{
						chkCollectAttentionData.Checked = otherCollectAttentionData;
					}
				}

				{
					// An empty transform path is treated as default.xsl, so an empty path and an
					// explicit default.xsl compare equal.
					string otherStylesheet = (first.RenderTransformPath.Length == 0) ? "default.xsl" : first.RenderTransformPath;
					bool commonChecked = true;
					foreach (Subscription sub in editSubsList)
					{
						string tmpStylesheet = (sub.RenderTransformPath.Length == 0) ? "default.xsl" : sub.RenderTransformPath;
						if (!otherStylesheet.Equals(tmpStylesheet))
						{
							// Clearing the selection leaves empty text, which OK reads as leave
							// the stylesheet unchanged.
							cmbStyleSheet.SelectedIndex = -1;
							cmbStyleSheet.Text = "";
							commonChecked = false;
							break;
						}
					}
					if (commonChecked)
					{
						// If the shared stylesheet isn't in the list, nothing is selected and OK
						// likewise leaves the path unchanged.
						for (int i = 0; i < cmbStyleSheet.Items.Count; i++)
						{
							string tmpStylesheet = (string)cmbStyleSheet.Items[i];
							if (tmpStylesheet.Equals(otherStylesheet))
							{
								cmbStyleSheet.SelectedIndex = i;
								break;
							}
						}
					}
				}

				// Assigning a checkbox the state it already has raises no CheckedChanged event, so
				// the handlers are called directly to apply their enabling rules to the loaded
				// values.
				chkSynchronize_CheckedChanged(null, null);
				chkOverrideInterval_CheckedChanged(null, null);
				chkAutoUnsubscribe_CheckedChanged(null, null);
				chkTestDrive_CheckedChanged(null, null);
				rbSpecificCredentials_CheckedChanged(null, null);
			}
			else
			{
				if (editSubsList.Count > 0)
				{
					txtSubName.Text = first.title;
					txtSubUrl.Text = first.url;

					// NNTP subscriptions cannot be synchronized, so the box is disabled and
					// unchecked for them.
					chkSynchronize.Enabled = ConfigInfo.NGOSSyncSubscriptions && !first.IsNNTPSubscription();
					chkSynchronize.Checked = first.IsSynchronized && chkSynchronize.Enabled;

					// Checked only when GUIDs are off and sync is off, matching the rule that
					// synced subscriptions keep this option disabled.
					chkTreatModifiedAsNew.Checked = !first.UseGuid && !chkSynchronize.Checked;

					chkIncludeInNewsPage.Checked = first.IncludeInNewsPage;
					chkDisplayWebpage.Checked = first.RetrieveFullContent;
					chkCollectAttentionData.Checked = first.CollectAttentionData;

					// Both radio buttons are set explicitly so exactly one ends up checked.
					rbAutoFolder.Checked = first.AutoFolderName;
					rbManual.Checked = !rbAutoFolder.Checked;

					{
						int interval = first.Interval;
						if (interval > 0)
						{
							chkOverrideInterval.Checked = true;
							numUpdateInterval.Enabled = true;
							numUpdateInterval.Value = interval;
						}
						else
						{
							chkOverrideInterval.Checked = false;
							numUpdateInterval.Enabled = false;
							// Reset to the minimum so that enabling the override later shows a
							// valid value.
							numUpdateInterval.Value = numUpdateInterval.Minimum;
						}
					}

					if (first.SubscriptionCredentialMode == Subscription.CredentialMode.None)
					{
						rbNoCreds.Checked = true;
					}
					else if (first.SubscriptionCredentialMode == Subscription.CredentialMode.NGOS)
					{
						rbUseNGLogin.Checked = true;
					}
					else if (first.SubscriptionCredentialMode == Subscription.CredentialMode.Default)
					{
						rbDefaultCreds.Checked = true;
					}
					else if (first.SubscriptionCredentialMode == Subscription.CredentialMode.Custom)
					{
						rbSpecificCredentials.Checked = true;
					}
					// The stored login is loaded in every mode; the text boxes stay disabled
					// unless custom credentials are selected.
					txtUsername.Text = first.UserName;
					txtPassword.Text = first.Password;
					txtDomain.Text = first.Domain;

					if (first.FeedStationPodcast)
					{
						rbUseFeedStation.Checked = true;
					}
					else if (first.DownloadAttachments)
					{
						rbDownloadAttachments.Checked = true;
					}
					else
					{
						rbIncludeLink.Checked = true;
					}

					if (first.UnsubscribeDays > 0)
					{
						chkAutoUnsubscribe.Checked = true;
						numUnsubscribeDays.Value = first.UnsubscribeDays;
					}
					else
					{
						chkAutoUnsubscribe.Checked = false;
						numUnsubscribeDays.Value = numUnsubscribeDays.Minimum;
					}

					if (first.TestDriveDays > 0)
					{
						chkTestDrive.Checked = true;
						numTestDriveDays.Value = first.TestDriveDays;
					}
					else
					{
						chkTestDrive.Checked = false;
						numTestDriveDays.Value = numTestDriveDays.Minimum;
					}

					for (int i = 0; i < cmbStyleSheet.Items.Count; i++)
					{
						string tmpStylesheet = (string)cmbStyleSheet.Items[i];
						// An empty path selects default.xsl; otherwise the item must equal the
						// path exactly.
						if (((first.RenderTransformPath.Length == 0) && tmpStylesheet.Equals("default.xsl")) || 
							(tmpStylesheet.Equals(first.RenderTransformPath)))
						{
							cmbStyleSheet.SelectedIndex = i;
							break;
						}
					}

					chkSynchronize_CheckedChanged(null, null);					
					chkOverrideInterval_CheckedChanged(null, null);
					chkAutoUnsubscribe_CheckedChanged(null, null);
					chkTestDrive_CheckedChanged(null, null);
					rbSpecificCredentials_CheckedChanged(null, null);
					SetIcon();
				}
				else
				{
					Close();
				}
			}
		} // Load

		/// <summary>
		/// Runs before the form closes. Because the button carries DialogResult.OK, the dialog
		/// closes after this handler unless DialogResult is reset. Each setting whose control is
		/// determinate is applied to every selected subscription.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// Holds an apply-to-all answer. Example: with three subscriptions, a Yes without
			// apply-to-all still asks again for the second one.
			UnsyncOption unsyncOption = UnsyncOption.Unknown;

			foreach (Subscription sub in editSubsList)
			{
				if (chkSynchronize.CheckState != CheckState.Indeterminate)
				{
					// Turning sync off for a public subscription needs a choice: Yes deletes it
					// online, and any other result only removes it from this location.
					if (sub.IsPrivate == false && chkSynchronize.Checked == false)
					{
						if (unsyncOption == UnsyncOption.Unknown)
						{
							DialogAskDeleteOrRemoveSub dlgAsk = new DialogAskDeleteOrRemoveSub(sub.title, editSubsList.Count > 1);
							DialogResult dr = dlgAsk.ShowDialog();
						
							if (dr == DialogResult.Yes)
							{
								alDeleteSubs.Add(sub);
								if (dlgAsk.ApplyToAllSubscriptions)
									unsyncOption = UnsyncOption.Delete;
							}
							else
							{
								alRemoveSubs.Add(sub);
								if (dlgAsk.ApplyToAllSubscriptions)
									unsyncOption = UnsyncOption.Remove;
							}
						}
						else if (unsyncOption == UnsyncOption.Delete)
						{
							alDeleteSubs.Add(sub);
						}
						else
						{
							alRemoveSubs.Add(sub);
						}
					}
					else if (sub.IsPrivate == true && chkSynchronize.Checked == true)
					{
						alAddSubs.Add(sub);
					}

					// Once the box is determinate, privacy is always the inverse of sync.
					sub.IsPrivate = !chkSynchronize.Checked;
				}

				// NNTP subscriptions are forced private after the sync step, whatever the box
				// shows.
				if (sub.IsNNTPSubscription())
				{
					sub.IsPrivate = true;
				}

				if (chkTreatModifiedAsNew.CheckState != CheckState.Indeterminate)
				{
					sub.UseGuid = !chkTreatModifiedAsNew.Checked;
				}

				if (chkCollectAttentionData.CheckState != CheckState.Indeterminate)
				{
					sub.CollectAttentionData = chkCollectAttentionData.Checked;
				}

				// An indeterminate box marks an interval that differed across the selection, and
				// those intervals are left as they are (Mono's NumericUpDown does not keep empty
				// text). A disabled box stores 0, which Load reads back as "no override".
				if (chkOverrideInterval.CheckState != CheckState.Indeterminate)
				{
					if (numUpdateInterval.Enabled)
					{
						// The control shows whole numbers only, so the value is rounded to whole
						// minutes, within the 5–500 range set on the control.
						sub.Interval = (int)Math.Round(numUpdateInterval.Value);
					}
					else
					{
						sub.Interval = 0;
					}
				}

				if (chkIncludeInNewsPage.CheckState != CheckState.Indeterminate)
				{
					sub.IncludeInNewsPage = chkIncludeInNewsPage.Checked;
				}

				if (chkDisplayWebpage.CheckState != CheckState.Indeterminate)
				{
					sub.RetrieveFullContent = chkDisplayWebpage.Checked;
				}

				if (rbAutoFolder.Checked || rbManual.Checked)
				{
					sub.AutoFolderName = rbAutoFolder.Checked;
					// Manual placement also clears any stored folder name.
					if (sub.AutoFolderName == false)
					{
						sub.FolderName = "";
					}
				}

				// No radio button checked means the modes were mixed, and the credentials stay
				// untouched.
				if (rbNoCreds.Checked || rbUseNGLogin.Checked || rbDefaultCreds.Checked || rbSpecificCredentials.Checked)
				{
					if (rbNoCreds.Checked)
					{
						sub.SubscriptionCredentialMode = Subscription.CredentialMode.None;
						sub.UserName = "";
						sub.Password = "";
						sub.Domain = "";
					}
					else if (rbUseNGLogin.Checked || rbDefaultCreds.Checked)
					{
						sub.SubscriptionCredentialMode = (rbDefaultCreds.Checked) ? Subscription.CredentialMode.Default : Subscription.CredentialMode.NGOS;
						sub.UserName = "";
						sub.Password = "";
						sub.Domain = "";
					}
					else if (txtUsername.Text.Length > 0)
					{
						sub.SubscriptionCredentialMode = Subscription.CredentialMode.Custom;
						sub.UserName = txtUsername.Text;
						sub.Password = txtPassword.Text;
						sub.Domain = txtDomain.Text;
					}
					else
					{
						sub.SubscriptionCredentialMode = Subscription.CredentialMode.None;
						sub.UserName = "";
						sub.Password = "";
						sub.Domain = "";
					}
				}

				if (rbIncludeLink.Checked || rbDownloadAttachments.Checked || rbUseFeedStation.Checked)
				{
					// Both flags are written from the radio buttons; include-link sets both to
					// false.
					sub.FeedStationPodcast = rbUseFeedStation.Checked;
					sub.DownloadAttachments = rbDownloadAttachments.Checked;
				}

				// Empty text marks mixed day counts carried over from Load. A disabled box means
				// the feature is off and stores 0.
				if (numUnsubscribeDays.Text.Length > 0)
				{
					if (numUnsubscribeDays.Enabled)
					{
						sub.UnsubscribeDays = (int)Math.Round(numUnsubscribeDays.Value);
					}
					else
					{
						sub.UnsubscribeDays = 0;
					}
				}

				if (numTestDriveDays.Text.Length > 0)
				{
					if (numTestDriveDays.Enabled)
					{
						// Rounded to whole days; the control enforces a minimum of 1.
						sub.TestDriveDays = (int)Math.Round(numTestDriveDays.Value);
					}
					else
					{
						sub.TestDriveDays = 0;
					}
				}

				if (cmbStyleSheet.Text.Length > 0)
				{
					// The selected item is stored as text, so the default is saved as default.xsl
					// rather than as an empty path.
					sub.RenderTransformPath = (string)cmbStyleSheet.SelectedItem;
				}
			}

			// if we need to notify NGOS of any changes that were just made, we need to make sure the dialog doesn't
			// close until those notifications are complete
			if ((alDeleteSubs.Count > 0) || (alRemoveSubs.Count > 0) || (alRenameSubs.Count > 0) || (alAddSubs.Count > 0))
			{
				// Keep the modal dialog open even though the OK button carries DialogResult.OK.
				// UpdateGarbeBexComplete sets OK once the online updates have run.
				DialogResult = DialogResult.None;
				dlgStatus = new DialogStatus(this, "UpdatingGarbeBexOnline", "UpdatingGarbeBexOnline");
				dlgStatus.Show();
				// Invoke is called from the thread that owns this form, so DoUpdateGarbeBex runs
				// to completion before this handler returns.
				this.Invoke(new UpdateGarbeBexDelegate(DoUpdateGarbeBex));
			}
		}

		/// <summary>
		/// Runs on the UI thread through Invoke, in the order delete, add, remove. An exception
		/// from the delete or remove calls stops the remaining steps and leaves this method. The
		/// finally block still runs the completion step, which closes the status window and sets
		/// the result.
		/// </summary>
		private void DoUpdateGarbeBex()
		{
			// Fetched lazily, at most once, and only when an add reports that the feed already
			// exists.
			XmlElement ngosGlobalSubList = null;
			try
			{
				if (alDeleteSubs.Count > 0)
				{
					WebServiceManager.DeleteSubscriptions(alDeleteSubs, true);
				}

				foreach (Subscription sub in alAddSubs)
				{
					try
					{
						WebServiceManager.SubscriptionAdded(sub);
					}
					catch (System.Web.Services.Protocols.SoapException se)
					{
						Logger.Error("Error Adding Subscription (" + se.Code.Name + "): ", se);
						if (se.Code.Name.Equals(GarbeBex.APIErrorCodes.SUBSCRIPTION_ALREADY_EXISTS))
						{
							if (ngosGlobalSubList == null) ngosGlobalSubList = WebServiceManager.GetGlobalSubscriptionList();
							int ngosFeedId = OpmlHelper.GetGarbeBexFeedId(ngosGlobalSubList, sub.url);
							if (ngosFeedId > 0)
							{
								WebServiceManager.AddSubscriptionToLocation(ngosFeedId);
							}
						}
					}
				}

				foreach (Subscription sub in alRemoveSubs)
				{
					WebServiceManager.RemoveSubscriptionFromLocation(sub.Id);
				}
			}
			finally
			{
				// Invoke from the owning thread runs the completion step synchronously.
				this.Invoke(new UpdateGarbeBexCompleteDelegate(UpdateGarbeBexComplete));
			}
		}

		/// <summary>
		/// Closes the status window on its own thread. Setting DialogResult to OK then ends the
		/// modal loop.
		/// </summary>
		private void UpdateGarbeBexComplete()
		{
            dlgStatus.Invoke(new CloseStatusDialogDelegate(dlgStatus.CloseStatusDialog));
			DialogResult = DialogResult.OK;
		}

        /// <summary>
        /// Picks one of four images from two inputs. Example: sync on with manual folder gives the
        /// parent-synced image. An indeterminate sync box reads as checked, and mixed folder modes
        /// read as not auto-folder.
        /// </summary>
        private void SetIcon()
		{
			if (chkSynchronize.Checked == true && rbAutoFolder.Checked == true)
			{
				pbIcon.Image = Resources._32x32ownfolder_syncd;
			}
			else if (chkSynchronize.Checked == true && rbAutoFolder.Checked == false)
			{
				pbIcon.Image = Resources._32x32parent_syncd;
			}
			else if (chkSynchronize.Checked == false && rbAutoFolder.Checked == true)
			{
				pbIcon.Image = Resources._32x32ownfolder_notsyncd;
			}
			else
			{
				pbIcon.Image = Resources._32x32parent_notsyncd;
			}
		}


		/// <summary>
		/// An indeterminate box also reads as checked here, so a mixed sync selection disables
		/// treat-modified too.
		/// </summary>
		private void chkSynchronize_CheckedChanged(object sender, System.EventArgs e)
		{
			chkTreatModifiedAsNew.Enabled = !chkSynchronize.Checked;
			SetIcon();
		}

		/// <summary>
		/// The number is enabled only for a truly checked box. When text emptied for a mixed
		/// selection meets a now-determinate box, the minimum is restored so a real value is shown
		/// again.
		/// </summary>
		private void chkOverrideInterval_CheckedChanged(object sender, System.EventArgs e)
		{
			numUpdateInterval.Enabled = ((chkOverrideInterval.Checked == true) && (chkOverrideInterval.CheckState != CheckState.Indeterminate));
			if ((numUpdateInterval.Text.Length == 0) && (chkOverrideInterval.CheckState != CheckState.Indeterminate))
			{
				numUpdateInterval.Value = numUpdateInterval.Minimum;
				numUpdateInterval.Text = numUpdateInterval.Minimum.ToString();
			}
		}

		/// <summary>
		/// Restoring the text matters here, because OK skips the unsubscribe setting while the text
		/// is empty.
		/// </summary>
		private void chkAutoUnsubscribe_CheckedChanged(object sender, System.EventArgs e)
		{
			numUnsubscribeDays.Enabled = ((chkAutoUnsubscribe.Checked == true) && (chkAutoUnsubscribe.CheckState != CheckState.Indeterminate));
			lblDays.Enabled = ((chkAutoUnsubscribe.Checked == true) && (chkAutoUnsubscribe.CheckState != CheckState.Indeterminate));
			if ((numUnsubscribeDays.Text.Length == 0) && (chkAutoUnsubscribe.CheckState != CheckState.Indeterminate))
			{
				numUnsubscribeDays.Value = numUnsubscribeDays.Minimum;
				numUnsubscribeDays.Text = numUnsubscribeDays.Minimum.ToString();
			}
		}

		/// <summary>
		/// Same rule as the unsubscribe handler, applied to the test-drive days and their label.
		/// </summary>
		private void chkTestDrive_CheckedChanged(object sender, System.EventArgs e)
		{
			numTestDriveDays.Enabled = ((chkTestDrive.Checked == true) && (chkTestDrive.CheckState != CheckState.Indeterminate));
			lblTestDriveDays.Enabled = ((chkTestDrive.Checked == true) && (chkTestDrive.CheckState != CheckState.Indeterminate));

			if ((numTestDriveDays.Text.Length == 0) && (chkTestDrive.CheckState != CheckState.Indeterminate))
			{
				numTestDriveDays.Value = numTestDriveDays.Minimum;
				numTestDriveDays.Text = numTestDriveDays.Minimum.ToString();
			}
		}

		private void rbAutoFolder_CheckedChanged(object sender, System.EventArgs e)
		{
			SetIcon();
		}

		private void lnkGetFeedStation_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens the link through the shell's default handler for URLs.
			System.Diagnostics.Process.Start("http://www.vendor.example/Individuals/FreeTools/Default.aspx");
		}

		/// <summary>
		/// The login fields are editable only in custom mode. Load also calls this so they start in
		/// step with the loaded mode.
		/// </summary>
		private void rbSpecificCredentials_CheckedChanged(object sender, System.EventArgs e)
		{
			lblUsername.Enabled = rbSpecificCredentials.Checked;
			lblPassword.Enabled = rbSpecificCredentials.Checked;
			lblDomain.Enabled = rbSpecificCredentials.Checked;
			txtUsername.Enabled = rbSpecificCredentials.Checked;
			txtPassword.Enabled = rbSpecificCredentials.Checked;
			txtDomain.Enabled = rbSpecificCredentials.Checked;
		}

		private void btnValidateFeed_Click(object sender, System.EventArgs e)
		{
			// Passes the first subscription's URL, URL-encoded as a query parameter, to an online
			// feed validator in the default browser.
			System.Diagnostics.Process.Start("http://validator.w3.org/feed/check.cgi?url=" + System.Web.HttpUtility.UrlEncode(((Subscription)editSubsList[0]).url));
		}

		#region Web service updates

		/// <summary>
		/// Both delegates wrap parameterless methods for Control.Invoke.
		/// </summary>
		private delegate void UpdateGarbeBexCompleteDelegate();
		private delegate void UpdateGarbeBexDelegate();
		/// <summary>
		/// Unknown means ask the user; Delete and Remove record an apply-to-all answer.
		/// </summary>
		private enum UnsyncOption
		{
			Unknown,
			Delete,
			Remove
		}

		#endregion
	}
}
