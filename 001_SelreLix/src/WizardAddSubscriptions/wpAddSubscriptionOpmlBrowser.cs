/*
 * Builds a check-box tree from the OPML the import page left in the wizard, with every node ticked
 * at first. On Next, it gathers the ticked feed nodes into NewFeeds for the folder page. Ticking a
 * folder carries down to all its descendants, and selecting a feed shows its details below the
 * tree.
 */
using System;
using System.Windows.Forms;
using SelreLix.UtilOpml;
using SelreLix.WizardBase;

namespace SelreLix.WizardAddSubscriptions
{
	/// <summary>
	/// Shows the feeds of the OPML the import page chose as a tree; the ticked feeds go on to the
	/// folder page.
	/// </summary>
	public class wpAddSubscriptionOpmlBrowser : ExtWizardPage
	{
		private System.Windows.Forms.Label lblSelectFeeds;
		private System.Windows.Forms.TreeView tvFeeds;
		private System.Windows.Forms.Label lblFeedInfo;

		public wpAddSubscriptionOpmlBrowser()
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

			// The tree is rebuilt on each visit, so going back and choosing another source does
			// not mix in old nodes.
			tvFeeds.Nodes.Clear();
			lblFeedInfo.Text = "";
			try
			{
				OpmlToTreeView opmlToTree = new OpmlToTreeView();
				// Every node the converter makes passes through AddTreeNode, which ticks it and
				// adds it to its parent collection.
				opmlToTree.OnAddTreeNode += new AddTreeNodeDelegate(AddTreeNode);
				opmlToTree.TransformOpmlToTreeView(tvFeeds, Form.OpmlFile, Form.OpmlIsFile);
				tvFeeds.ExpandAll();
			}
			catch (Exception ex)
			{
				SelreLix.Util.Logger.Error("wpAddSubscriptionOpmlBrowser.OnSetActive: ", ex);
				MsgBox("InvalidOpml", MessageBoxButtons.OK, MessageBoxIcon.Warning, ex.Message);
				// Unreadable OPML shows the parse error and refuses to show the page.
				return false;
			}

			Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Next);

			return true;
		}

		private void AddTreeNode(TreeNodeCollection parent, TreeNode node)
		{
			node.Checked = true;
			parent.Add(node);
		}

		protected internal override string OnWizardNext()
		{
			// Cleared first, so going back and forward again does not list a feed twice.
			Form.NewFeeds.Clear();
			AddChecked(tvFeeds.Nodes);
			if (Form.NewFeeds.Count == 0)
			{
				MsgBox("NoFeedsSelected", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}
			return "wpAddSubscriptionSelectFolders";
		}

		private void AddChecked(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				// Only nodes tagged with feed info are taken. Folder nodes are walked whether
				// ticked or not, so a ticked feed under an unticked folder is still included.
				if (node.Checked && node.Tag is TreeViewFeedInfo)
					Form.NewFeeds.Add(node.Tag);
				AddChecked(node.Nodes);
			}
		}

		/// <summary>
		/// A folder's tick goes to everything under it; the Manage Subscriptions tree ticks so too.
		/// </summary>
		internal static void tvFeeds_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Checked set from code raises AfterCheck with the Unknown action, so only the user's
			// own tick spreads. The changes CheckChildren makes do not start the spread again for
			// each child.
			if (e.Action != TreeViewAction.Unknown)
				CheckChildren(e.Node.Nodes, e.Node.Checked);
		}

		private static void CheckChildren(TreeNodeCollection nodes, bool check)
		{
			foreach (TreeNode node in nodes)
			{
				node.Checked = check;
				CheckChildren(node.Nodes, check);
			}
		}

		private void tvFeeds_AfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeViewFeedInfo fi = e.Node.Tag as TreeViewFeedInfo;
			// For a feed this shows its description, then its home page, then a subscriber line
			// only when the count is above zero. Folders clear the label.
			lblFeedInfo.Text = fi == null ? "" : fi.Description + "\r\n" + fi.HtmlUrl
				+ (fi.SubscriberCount > 0 ? "\r\n" + _S("Subscribers", fi.SubscriberCount) : "");
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblSelectFeeds = new System.Windows.Forms.Label();
			this.tvFeeds = new System.Windows.Forms.TreeView();
			this.lblFeedInfo = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(292, 23);
			this.titleLabel.Text = "Select feeds to import";
			// 
			// lblSelectFeeds
			// 
			this.lblSelectFeeds.Location = new System.Drawing.Point(88, 40);
			this.lblSelectFeeds.Name = "lblSelectFeeds";
			this.lblSelectFeeds.Size = new System.Drawing.Size(390, 18);
			this.lblSelectFeeds.TabIndex = 2;
			this.lblSelectFeeds.Text = "Tick the feeds you would like to subscribe to:";
			// 
			// tvFeeds
			// 
			this.tvFeeds.CheckBoxes = true;
			this.tvFeeds.HideSelection = false;
			this.tvFeeds.Location = new System.Drawing.Point(91, 61);
			this.tvFeeds.Name = "tvFeeds";
			this.tvFeeds.Size = new System.Drawing.Size(387, 190);
			this.tvFeeds.TabIndex = 3;
			this.tvFeeds.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(tvFeeds_AfterCheck);
			this.tvFeeds.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvFeeds_AfterSelect);
			// 
			// lblFeedInfo
			// 
			this.lblFeedInfo.Location = new System.Drawing.Point(88, 256);
			this.lblFeedInfo.Name = "lblFeedInfo";
			this.lblFeedInfo.Size = new System.Drawing.Size(390, 54);
			this.lblFeedInfo.TabIndex = 4;
			// 
			// wpAddSubscriptionOpmlBrowser
			// 
			this.Controls.Add(this.lblFeedInfo);
			this.Controls.Add(this.tvFeeds);
			this.Controls.Add(this.lblSelectFeeds);
			this.Name = "wpAddSubscriptionOpmlBrowser";
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
