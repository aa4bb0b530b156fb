/*
 * Lets the user act on subscriptions through a checkbox tree that is rebuilt from scratch by
 * LoadTree. The tree walks the Outlook news folder and then the clippings folder, so the news root
 * is Nodes[0] and the clippings root is Nodes[1]. Each button gathers its nodes through Chosen and
 * passes them to another dialog or to the subscription manager. Buttons that may change the
 * subscriptions then write the OPML and reload the tree. Folder nodes are keyed by EntryID, which
 * lets Tree Find place each feed under its folder.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using SelreLix.Aggregator;
using SelreLix.Dialogs.Questions;
using SelreLix.Dialogs.SubscriptionSettings;
using SelreLix.UtilOpml;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix.Dialogs
{
	/// <summary>
	/// The news folder tree with its subscriptions, then the clippings folder tree. A node's Tag
	/// is its Subscription (null for a folder), as TreeViewToOPML reads it; its Name is the
	/// EntryID of the folder behind it, so a feed with a folder of its own stands for that folder.
	/// The ticked nodes are acted on, or the selected one when none is ticked.
	/// </summary>
	public class DialogManageSubscriptions : GlobalizedForm
	{
		private System.Windows.Forms.TreeView tvSubs;
		private System.Windows.Forms.Button btnSettings;
		private System.Windows.Forms.Button btnProperties;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnDefaults;
		private System.Windows.Forms.Button btnExport;
		private System.Windows.Forms.Button btnClose;
		private Connect inboxConnect;
		private SubscriptionManager inboxSubs;

		public DialogManageSubscriptions(Connect inboxConnect)
		{
			InitializeComponent();
			this.inboxConnect = inboxConnect;
			this.inboxSubs = inboxConnect.InboxSubs;
		}

		private void DialogManageSubscriptions_Load(object sender, EventArgs e)
		{
			LoadTree();
		}

		private void LoadTree()
		{
			tvSubs.Nodes.Clear();
			// Maps an EntryID to the feed whose automatically named folder it is, so AddFolder can
			// tag that folder's node with the feed.
			Hashtable ownFolders = new Hashtable();
			foreach (Subscription sub in inboxSubs.GetCompleteSubscriptionList())
			{
				if (sub.AutoFolderName && sub.LocalFolderEID.Length > 0)
					ownFolders[sub.LocalFolderEID] = sub;
			}
			TreeNode newsRoot = AddFolder(tvSubs.Nodes, inboxConnect.postManager.NewsFolder, ownFolders);
			AddFolder(tvSubs.Nodes, inboxConnect.postManager.ClipFolder, ownFolders);

			// A feed that shares a folder goes under it; one with no folder yet under the news folder.
			foreach (Subscription sub in inboxSubs.GetCompleteSubscriptionList())
			{
				// Find searches the whole tree by node Name, which is the EntryID; a feed with no
				// folder gets an empty array.
				TreeNode[] folder = sub.LocalFolderEID.Length > 0 ? tvSubs.Nodes.Find(sub.LocalFolderEID, true) : new TreeNode[0];
				// The folder node already stands for this feed, so it is not listed a second time
				// as a leaf.
				if (folder.Length > 0 && folder[0].Tag == sub)
					continue;
				// Otherwise the feed becomes a leaf under its shared folder. It goes under the
				// news root when its folder is unset or is not in the tree.
				TreeNode node = (folder.Length > 0 ? folder[0] : newsRoot).Nodes.Add(sub.title);
				node.Tag = sub;
			}
			tvSubs.ExpandAll();
		}

		private TreeNode AddFolder(TreeNodeCollection nodes, Outlook.MAPIFolder folder, Hashtable ownFolders)
		{
			// The key is the EntryID and the text is the folder name. The Hashtable returns null
			// for an absent key, so a plain folder gets a null Tag.
			TreeNode node = nodes.Add(folder.EntryID, folder.Name);
			node.Tag = ownFolders[folder.EntryID];
			Outlook.Folders subFolders = folder.Folders;
			foreach (Outlook.MAPIFolder subFolder in subFolders)
			{
				AddFolder(node.Nodes, subFolder, ownFolders);
				// Each COM folder is released once its subtree is built; the node keeps only
				// strings and the Tag.
				NGUtils.ReleaseComObject(subFolder);
			}
			NGUtils.ReleaseComObject(subFolders);
			return node;
		}

		/// <summary>
		/// The ticked subscription (or folder) nodes, else the selected one if it is of that kind.
		/// </summary>
		private ArrayList Chosen(bool subscriptions)
		{
			ArrayList chosen = new ArrayList();
			AddChecked(tvSubs.Nodes, chosen, subscriptions);
			TreeNode selected = tvSubs.SelectedNode;
			// A subscription node is one with a Subscription in its Tag. A folder node is one with
			// an EntryID, which feed leaves lack, since they are added by title only. A feed's own
			// folder qualifies both ways.
			if (chosen.Count == 0 && selected != null && (subscriptions ? selected.Tag != null : selected.Name.Length > 0))
				chosen.Add(selected);
			if (chosen.Count == 0)
				MsgBox("SelectFirst", MessageBoxIcon.Information);
			return chosen;
		}

		private void AddChecked(TreeNodeCollection nodes, ArrayList chosen, bool subscriptions)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Checked && (subscriptions ? node.Tag != null : node.Name.Length > 0))
					chosen.Add(node);
				// Recurses into every child whether or not the parent is ticked, so a ticked node
				// under an unticked folder is still found.
				AddChecked(node.Nodes, chosen, subscriptions);
			}
		}

		private static TreeNode Root(TreeNode node)
		{
			while (node.Parent != null)
				node = node.Parent;
			return node;
		}

		private void btnSettings_Click(object sender, EventArgs e)
		{
			ArrayList subs = new ArrayList();
			foreach (TreeNode node in Chosen(true))
				subs.Add(node.Tag);
			if (subs.Count == 0)
				return;
			using (DialogSubscriptionSettings dialog = new DialogSubscriptionSettings(subs))
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
					inboxSubs.WriteToOPML();
			}
		}

		/// <summary>
		/// The chosen folders of the tree (news or clippings) the first one is in.
		/// </summary>
		private void btnProperties_Click(object sender, EventArgs e)
		{
			ArrayList nodes = Chosen(false);
			if (nodes.Count == 0)
				return;
			// Folders under the other root are skipped, so the properties dialog receives folders
			// of a single type.
			TreeNode root = Root((TreeNode)nodes[0]);
			ArrayList folders = new ArrayList();
			foreach (TreeNode node in nodes)
			{
				if (Root(node) != root)
					continue;
				TreeNode folder = new TreeNode(node.Text);
				folder.Tag = inboxConnect.postManager.GetFolderFromEID(node.Name, false);
				folders.Add(folder);
			}
			// Nodes[1] is the clippings root, added second in LoadTree.
			DialogFolderProperties.FOLDER_TYPE type = root == tvSubs.Nodes[1] ? DialogFolderProperties.FOLDER_TYPE.CLIP_FOLDER : DialogFolderProperties.FOLDER_TYPE.NEWS_FOLDER;
			using (DialogFolderProperties dialog = new DialogFolderProperties(type, folders, inboxConnect))
				if (dialog.ShowDialog(this) == DialogResult.Abort)
				{
					// Email of a shared clippings folder: its feed's address goes out in a new mail.
					Outlook.MailItem mail = (Outlook.MailItem)inboxConnect.postManager.Application.CreateItem(Outlook.OlItemType.olMailItem);
					mail.Subject = _S("EmailClippingsSubject", dialog.NewClippingsRssName);
					mail.Body = _S("EmailClippingsBody", dialog.NewClippingsRssName, dialog.NewClippingsRssUrl);
					mail.Display();
				}
			// Reloaded whatever the properties dialog returned.
			LoadTree();
		}

		/// <summary>
		/// A synchronized feed is deleted from the account or only removed from this location, as
		/// the settings dialog does when its sync is turned off.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			ArrayList nodes = Chosen(true);
			DialogResult toAll = DialogResult.None;
			foreach (TreeNode node in nodes)
			{
				Subscription sub = (Subscription)node.Tag;
				if (sub.IsSynchronized)
				{
					// Once apply-to-all has been ticked, toAll answers the remaining synchronized
					// feeds without asking again.
					DialogResult answer = toAll;
					if (answer == DialogResult.None)
					{
						using (DialogAskDeleteOrRemoveSub ask = new DialogAskDeleteOrRemoveSub(sub.title, nodes.Count > 1))
						{
							answer = ask.ShowDialog(this);
							if (ask.ApplyToAllSubscriptions)
								toAll = answer;
						}
					}
					// Any answer other than Yes takes the location-only path: the feed is removed
					// from this location on the service and marked private before it is removed
					// locally.
					if (answer != DialogResult.Yes)
					{
						WebServiceManager.RemoveSubscriptionFromLocation(sub.Id);
						sub.IsPrivate = true;
					}
				}
				inboxSubs.Remove(sub);
				// The folder is offered for deletion only when it was created for this feed alone.
				if (sub.AutoFolderName && sub.LocalFolderEID.Length > 0 &&
					MsgBox("SubscriptionRemovedAskFolder", MessageBoxButtons.YesNo, MessageBoxIcon.Question, sub.title) == DialogResult.Yes)
				{
					inboxConnect.postManager.DeleteFolderByEID(sub.LocalFolderEID, FolderInfo.FolderType.NewsFolder);
				}
			}
			// A single OPML write and reload covers the whole batch; nothing is written when no
			// node was chosen.
			if (nodes.Count > 0)
			{
				inboxSubs.WriteToOPML();
				LoadTree();
			}
		}

		private void btnDefaults_Click(object sender, EventArgs e)
		{
			using (DialogSubscriptionSettingsGeneral general = new DialogSubscriptionSettingsGeneral())
			{
				// Nothing is applied when the defaults dialog is cancelled or left unchanged. The
				// defaults dialog is disposed before the chooser opens.
				if (general.ShowDialog(this) != DialogResult.OK || !general.HasChanged)
					return;
			}
			using (DialogChooseSubsToApplyNewSettings choose = new DialogChooseSubsToApplyNewSettings(inboxSubs))
			{
				if (choose.ShowDialog(this) != DialogResult.OK)
					return;
			}
			// The defaults may reset the chosen feeds' folders.
			inboxSubs.WriteToOPML();
			LoadTree();
		}

		/// <summary>
		/// The news folder's part of the tree: OK writes every subscription, Yes the ticked ones.
		/// </summary>
		private void btnExport_Click(object sender, EventArgs e)
		{
			DialogResult which;
			using (DialogAskExportAllSubs ask = new DialogAskExportAllSubs())
				which = ask.ShowDialog(this);
			// Any other answer, such as closing the question dialog, ends the export before a file
			// is asked for.
			if (which != DialogResult.OK && which != DialogResult.Yes)
				return;
			using (SaveFileDialog save = new SaveFileDialog())
			{
				save.Filter = "OPML Files (*.opml)|*.opml|All Files (*.*)|*.*";
				if (save.ShowDialog(this) != DialogResult.OK)
					return;
				// Written through a UTF-8 writer, which sets the declaration's encoding.
				using (System.IO.StreamWriter file = new System.IO.StreamWriter(save.FileName))
					new TreeViewToOPML(tvSubs, false).CreateOPML(which == DialogResult.OK, TreeViewToOPML.TAG_TYPE.SUBSCRIPTION).Save(file);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// The tree is anchored to all four sides and the action buttons to the right edge, so
		/// resizing the form grows only the tree.
		/// </summary>
		private void InitializeComponent()
		{
			this.tvSubs = new System.Windows.Forms.TreeView();
			this.btnSettings = new System.Windows.Forms.Button();
			this.btnProperties = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnDefaults = new System.Windows.Forms.Button();
			this.btnExport = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// tvSubs
			// 
			this.tvSubs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tvSubs.CheckBoxes = true;
			this.tvSubs.HideSelection = false;
			this.tvSubs.Location = new System.Drawing.Point(12, 12);
			this.tvSubs.Name = "tvSubs";
			this.tvSubs.Size = new System.Drawing.Size(320, 336);
			this.tvSubs.TabIndex = 0;
			// A folder's tick goes to everything under it, as in the OPML browser.
			this.tvSubs.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(WizardAddSubscriptions.wpAddSubscriptionOpmlBrowser.tvFeeds_AfterCheck);
			// 
			// btnSettings
			// 
			this.btnSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSettings.Location = new System.Drawing.Point(344, 12);
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Size = new System.Drawing.Size(128, 23);
			this.btnSettings.TabIndex = 1;
			this.btnSettings.Text = "Settings...";
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// btnProperties
			// 
			this.btnProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnProperties.Location = new System.Drawing.Point(344, 41);
			this.btnProperties.Name = "btnProperties";
			this.btnProperties.Size = new System.Drawing.Size(128, 23);
			this.btnProperties.TabIndex = 2;
			this.btnProperties.Text = "Folder Properties...";
			this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRemove.Location = new System.Drawing.Point(344, 70);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(128, 23);
			this.btnRemove.TabIndex = 3;
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnDefaults
			// 
			this.btnDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDefaults.Location = new System.Drawing.Point(344, 111);
			this.btnDefaults.Name = "btnDefaults";
			this.btnDefaults.Size = new System.Drawing.Size(128, 23);
			this.btnDefaults.TabIndex = 4;
			this.btnDefaults.Text = "Default Settings...";
			this.btnDefaults.Click += new System.EventHandler(this.btnDefaults_Click);
			// 
			// btnExport
			// 
			this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnExport.Location = new System.Drawing.Point(344, 140);
			this.btnExport.Name = "btnExport";
			this.btnExport.Size = new System.Drawing.Size(128, 23);
			this.btnExport.TabIndex = 5;
			this.btnExport.Text = "Export...";
			this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(397, 325);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 6;
			this.btnClose.Text = "Close";
			// 
			// DialogManageSubscriptions
			// 
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(484, 360);
			this.Controls.Add(this.tvSubs);
			this.Controls.Add(this.btnSettings);
			this.Controls.Add(this.btnProperties);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnDefaults);
			this.Controls.Add(this.btnExport);
			this.Controls.Add(this.btnClose);
			this.MinimizeBox = false;
			this.Name = "DialogManageSubscriptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Manage Subscriptions";
			this.Load += new System.EventHandler(this.DialogManageSubscriptions_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
