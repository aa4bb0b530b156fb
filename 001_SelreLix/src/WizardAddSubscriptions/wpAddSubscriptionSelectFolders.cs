/*
 * Lists the new feeds and offers two placements: a folder of its own for each feed, or one folder
 * picked from or typed into a combo box. The combo box is filled with the news folder's subfolders
 * as backslash-joined paths. Each folder's EntryID is kept by path, so the Finish page's call to
 * ApplyFolder can point a subscription at a folder that already exists. When this page starts the
 * wizard, Back is not offered.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using SelreLix.Aggregator;
using SelreLix.FindFeedsService;
using SelreLix.WizardBase;

namespace SelreLix.WizardAddSubscriptions
{
	/// <summary>
	/// Chooses where the new feeds' posts go: each feed in a folder of its own, or all of them in
	/// one folder of the news folder tree. The Finish page applies the choice.
	/// </summary>
	public class wpAddSubscriptionSelectFolders : ExtWizardPage
	{
		private System.Windows.Forms.Label lblFeeds;
		private System.Windows.Forms.ListBox lbFeeds;
		private System.Windows.Forms.RadioButton rbOwnFolders;
		private System.Windows.Forms.RadioButton rbOneFolder;
		private System.Windows.Forms.ComboBox cmbFolder;
		/// <summary>
		/// Maps each listed path to its folder's EntryID; it is cleared and refilled together with
		/// the combo box.
		/// </summary>
		private Hashtable folderEids = new Hashtable();

		public wpAddSubscriptionSelectFolders()
		{
			InitializeComponent();
		}

		protected WizardFormAddSubscriptions Form
		{
			get { return (WizardFormAddSubscriptions)Wizard; }
		}

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			lbFeeds.Items.Clear();
			foreach (FeedInfo fi in Form.NewFeeds)
				lbFeeds.Items.Add(fi.Title != null && fi.Title.Length > 0 ? fi.Title : fi.XmlUrl);

			// The folder names are the news folder's subfolders, as paths below it.
			cmbFolder.Items.Clear();
			folderEids.Clear();
			// Without the folder monitor or its news folder the list stays empty, though a name
			// can still be typed.
			if (Form.folderMonitor != null && Form.folderMonitor.newsFolder != null)
				AddFolders(Form.folderMonitor.newsFolder, "");

			// When this is the first page there is nowhere to go back to.
			Wizard.SetWizardButtons(Form.SelectFoldersIsStart ? WizardButton.Next : WizardButton.Back | WizardButton.Next);

			return true;
		}

		private void AddFolders(Outlook.MAPIFolder parent, string path)
		{
			foreach (Outlook.MAPIFolder folder in parent.Folders)
			{
				// For example, a subfolder Tech holding Blogs gives the entries Tech and
				// Tech\Blogs.
				string name = path + folder.Name;
				cmbFolder.Items.Add(name);
				folderEids[name] = folder.EntryID;
				AddFolders(folder, name + "\\");
			}
		}

		protected internal override string OnWizardNext()
		{
			// Only the one-folder choice needs a name; with a folder per feed the combo box is
			// ignored.
			if (rbOneFolder.Checked && cmbFolder.Text.Trim().Length == 0)
			{
				MsgBox("NoFolderSelected", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}
			return "wpAddSubscriptionFinish";
		}

		/// <summary>
		/// Puts the subscription in the chosen place. A typed name that is no folder yet is made
		/// when the first post arrives.
		/// </summary>
		public void ApplyFolder(Subscription sub)
		{
			if (rbOwnFolders.Checked)
			{
				sub.AutoFolderName = true;
				sub.FolderName = "";
			}
			else
			{
				string path = cmbFolder.Text.Trim();
				sub.AutoFolderName = false;
				// For example, Tech\Blogs is stored as Tech, a newline, then Blogs.
				sub.FolderName = path.Replace('\\', '\n');
				// The lookup is exact and case-sensitive, so a typed tech\blogs does not match a
				// listed Tech\Blogs and gets an empty EntryID.
				sub.LocalFolderEID = folderEids.Contains(path) ? (string)folderEids[path] : "";
			}
		}

		private void rbOneFolder_CheckedChanged(object sender, EventArgs e)
		{
			// The combo box can be used only while the one-folder option is ticked.
			cmbFolder.Enabled = rbOneFolder.Checked;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblFeeds = new System.Windows.Forms.Label();
			this.lbFeeds = new System.Windows.Forms.ListBox();
			this.rbOwnFolders = new System.Windows.Forms.RadioButton();
			this.rbOneFolder = new System.Windows.Forms.RadioButton();
			this.cmbFolder = new System.Windows.Forms.ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(292, 23);
			this.titleLabel.Text = "Choose folders";
			// 
			// lblFeeds
			// 
			this.lblFeeds.Location = new System.Drawing.Point(88, 40);
			this.lblFeeds.Name = "lblFeeds";
			this.lblFeeds.Size = new System.Drawing.Size(390, 18);
			this.lblFeeds.TabIndex = 2;
			this.lblFeeds.Text = "You are subscribing to these feeds:";
			// 
			// lbFeeds
			// 
			this.lbFeeds.Location = new System.Drawing.Point(91, 61);
			this.lbFeeds.Name = "lbFeeds";
			this.lbFeeds.Size = new System.Drawing.Size(387, 134);
			this.lbFeeds.TabIndex = 3;
			// 
			// rbOwnFolders
			// 
			this.rbOwnFolders.AutoSize = true;
			this.rbOwnFolders.Checked = true;
			this.rbOwnFolders.Location = new System.Drawing.Point(91, 206);
			this.rbOwnFolders.Name = "rbOwnFolders";
			this.rbOwnFolders.TabIndex = 4;
			this.rbOwnFolders.TabStop = true;
			this.rbOwnFolders.Text = "Put each feed in a folder of its own";
			// 
			// rbOneFolder
			// 
			this.rbOneFolder.AutoSize = true;
			this.rbOneFolder.Location = new System.Drawing.Point(91, 231);
			this.rbOneFolder.Name = "rbOneFolder";
			this.rbOneFolder.TabIndex = 5;
			this.rbOneFolder.Text = "Put all of them in this folder:";
			this.rbOneFolder.CheckedChanged += new System.EventHandler(this.rbOneFolder_CheckedChanged);
			// 
			// cmbFolder
			// 
			this.cmbFolder.Enabled = false;
			this.cmbFolder.Location = new System.Drawing.Point(108, 254);
			this.cmbFolder.Name = "cmbFolder";
			this.cmbFolder.Size = new System.Drawing.Size(300, 21);
			this.cmbFolder.TabIndex = 6;
			// 
			// wpAddSubscriptionSelectFolders
			// 
			this.Controls.Add(this.cmbFolder);
			this.Controls.Add(this.rbOneFolder);
			this.Controls.Add(this.rbOwnFolders);
			this.Controls.Add(this.lbFeeds);
			this.Controls.Add(this.lblFeeds);
			this.Name = "wpAddSubscriptionSelectFolders";
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
