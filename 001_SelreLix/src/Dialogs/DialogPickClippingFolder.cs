/*
 * Shows a dialog that lists an Outlook folder and its whole subfolder tree, preselects the folder
 * whose IDs match those last stored in ConfigInfo, and exposes the entry and store IDs of the node
 * the user selects. On load it restores the window bounds from a per-user registry key, then walks
 * the folder hierarchy recursively, tagging each tree node with its MAPIFolder COM object. On
 * closing it writes the bounds back and releases the COM objects held by the nodes below the root;
 * the root's folder, passed in by the caller, is not released here.
 */
namespace SelreLix.Dialogs
{
    using System;
    using System.Windows.Forms;

    using Outlook = Microsoft.Office.Interop.Outlook;

	/// <summary>
	/// Lets the user pick the folder in which clippings are saved.
	/// </summary>
	public class DialogPickClippingFolder : GlobalizedForm
	{
		/// <summary>
		/// Subkey under HKEY_CURRENT_USER that SizeForm reads on load and the FormClosing handler
		/// writes.
		/// </summary>
		private static string DIALOG_PICK_CLIP_FOLDER_REG_KEY = ConfigInfo.KEY_NAME + "\\DialogPickClippingFolder";

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private TreeView tvClipFolders;
        private System.Windows.Forms.ImageList ilMain;
        private Microsoft.Office.Interop.Outlook.MAPIFolder baseClipFolder;
        /// <summary>
        /// Filled by tvClipFolders_AfterSelect, which also fires when the Load handler sets
        /// SelectedNode, so after loading it holds at least the root folder's ID.
        /// </summary>
        private string selectFolderEntryId;
        private string selectFolderStoreId;
        /// <summary>
        /// Starts as the root node; AddTreeNode replaces it with any subfolder matching the saved
        /// IDs, and if several match, the last one added wins.
        /// </summary>
        private System.Windows.Forms.TreeNode selectedTreeNode;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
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
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogPickClippingFolder));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.tvClipFolders = new System.Windows.Forms.TreeView();
            this.ilMain = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(180, 196);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(99, 196);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // tvClipFolders
            // 
            this.tvClipFolders.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvClipFolders.HideSelection = false;
            this.tvClipFolders.ImageIndex = 0;
            this.tvClipFolders.ImageList = this.ilMain;
            this.tvClipFolders.Location = new System.Drawing.Point(12, 12);
            this.tvClipFolders.Name = "tvClipFolders";
            this.tvClipFolders.SelectedImageIndex = 0;
            this.tvClipFolders.Size = new System.Drawing.Size(243, 175);
            this.tvClipFolders.TabIndex = 0;
            this.tvClipFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvClipFolders_AfterSelect);
            // 
            // ilMain
            // 
            this.ilMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilMain.ImageStream")));
            this.ilMain.TransparentColor = System.Drawing.Color.Fuchsia;
            this.ilMain.Images.SetKeyName(0, "VSFolder_closed.bmp");
            // 
            // DialogPickClippingFolder
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(267, 228);
            this.Controls.Add(this.tvClipFolders);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "DialogPickClippingFolder";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select Clipping Folder";
            this.Load += new System.EventHandler(this.DialogPickClippingFolder_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DialogPickClippingFolder_FormClosing);
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Read after the dialog closes; reflects the last node selected, whichever button closed
        /// the dialog.
        /// </summary>
        public string SelectedFolderEntryId
        {
            get
            {
                return selectFolderEntryId;
            }
        }
        public string SelectedFolderStoreId
        {
            get
            {
                return selectFolderStoreId;
            }
        }

        public DialogPickClippingFolder(Outlook.MAPIFolder baseClipFolder)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.baseClipFolder = baseClipFolder;
        }

		private void SizeForm()
		{
			try
			{
                Microsoft.Win32.RegistryKey rkGetFrmSize = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(DIALOG_PICK_CLIP_FOLDER_REG_KEY);
                if (rkGetFrmSize == null)
                    return;
				
                // Manual positioning is switched on only when saved bounds exist; otherwise the
                // designer's CenterScreen start position stays in effect.
                this.StartPosition = FormStartPosition.Manual;
                System.Drawing.Rectangle rectScreenSize = SystemInformation.VirtualScreen;

                // A missing value arrives as null, which Convert.ToInt32 turns into 0.
                int newTop = Convert.ToInt32(rkGetFrmSize.GetValue("Top"));
                int newLeft = Convert.ToInt32(rkGetFrmSize.GetValue("Left"));
                int newHeight = Convert.ToInt32(rkGetFrmSize.GetValue("Height"));
                int newWidth = Convert.ToInt32(rkGetFrmSize.GetValue("Width"));
				string strWindowState = Convert.ToString(rkGetFrmSize.GetValue("WindowState"));
				// Worked example: a virtual screen 1080 high with saved Top 900 and Height 300
				// gives 1200 > 1080, so Top becomes 75 and Height stays 300 because it does not
				// exceed 1080 - 150 = 930.
				if (newTop + newHeight > rectScreenSize.Height)
				{
					newTop = 75;
					if (newHeight > rectScreenSize.Height - 150)
						newHeight = rectScreenSize.Height - 150;
				}

				if (newLeft + newWidth > rectScreenSize.Width)
				{
					newLeft = 75;
					if (newWidth > rectScreenSize.Width - 150)
						newWidth = rectScreenSize.Width - 150;
				}

                this.Top = newTop;
                this.Left = newLeft;
                this.Height = newHeight;
                this.Width = newWidth;
				// The state was saved as the enum's text, so a maximized window reads back as
				// "Maximized"; upper-casing makes the match case-insensitive.
				if (strWindowState.ToUpper().Equals("MAXIMIZED"))
					this.WindowState = FormWindowState.Maximized;
			}
			catch(Exception exc)
			{
				SelreLix.Util.Logger.Error("Could not size Pick Clipping Folder dialog: ", exc);
			}
		}

		#region Events

        private void DialogPickClippingFolder_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                Microsoft.Win32.RegistryKey rkSaveFrmSize = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(DIALOG_PICK_CLIP_FOLDER_REG_KEY);
                rkSaveFrmSize.SetValue("WindowState", this.WindowState);
                // Bounds are stored only in the Normal state, so closing while maximized or
                // minimized keeps the last restored size.
                if (this.WindowState == FormWindowState.Normal)
                {
                    rkSaveFrmSize.SetValue("Top", this.Top);
                    rkSaveFrmSize.SetValue("Left", this.Left);
                    rkSaveFrmSize.SetValue("Height", this.Height);
                    rkSaveFrmSize.SetValue("Width", this.Width);
                }
            }
            catch (Exception exc)
            {
                SelreLix.Util.Logger.Error("Error saving Pick Clippings dialog sizes: ", exc);
            }
            // Runs even if saving the bounds failed, and relies on the Load handler having added
            // the root node.
            ReleaseFolders(tvClipFolders.Nodes[0]);
        }

        private void ReleaseFolders(TreeNode parentNode)
        {
            // Depth-first: each node's descendants are released before its own folder. Only child
            // nodes are visited, so the root's folder is left alone.
            foreach (TreeNode node in parentNode.Nodes)
            {
                ReleaseFolders(node);
                Microsoft.Office.Interop.Outlook.MAPIFolder oMAPIFolder = (Microsoft.Office.Interop.Outlook.MAPIFolder)node.Tag;
                if (oMAPIFolder != null)
                {
                    NGUtils.ReleaseComObject(oMAPIFolder);
                } 
            }
        }

        private void DialogPickClippingFolder_Load(object sender, System.EventArgs e)
        {
            SizeForm();
            // Create the root node
            TreeNode tnRoot = new TreeNode(baseClipFolder.Name);
            selectedTreeNode = tnRoot;
            tnRoot.Tag = baseClipFolder;
            AddFolders(baseClipFolder, tnRoot);
            tvClipFolders.Nodes.Add(tnRoot);
            // Sorting after the whole tree is built orders every level by folder name.
            tvClipFolders.Sort();
            tvClipFolders.ExpandAll();
            if (tvClipFolders.Nodes.Count > 0)
            {
                tvClipFolders.Nodes[0].EnsureVisible();
            }
            if (selectedTreeNode != null)
            {
                tvClipFolders.SelectedNode = selectedTreeNode;
            }
            tvClipFolders.Focus();
        }
        #endregion

        /// <summary>
        /// Recursively add the folders of a parent folder
        /// </summary>
        /// <param name="parentFolder"></param>
        /// <param name="tnParentFolder"></param>
        private void AddFolders(Outlook.MAPIFolder parentFolder, TreeNode tnParentFolder)
        {
            // The Folders collection is released in the finally block even if enumeration throws;
            // each subFolder is kept alive in its node's Tag until the dialog closes.
            Outlook.Folders subFolders = parentFolder.Folders;
            try
            {
                foreach (Outlook.MAPIFolder subFolder in subFolders)
                {
                    TreeNode tnSubFolder = new TreeNode(subFolder.Name);
                    tnSubFolder.Tag = subFolder;
                    AddFolders(subFolder, tnSubFolder);
                    AddTreeNode(tnParentFolder.Nodes, tnSubFolder, subFolder);
                } // foreach
            }
            finally
            {
                if (subFolders != null)
                {
                    NGUtils.ReleaseComObject(subFolders);
                } 
            }
        }

        /// <summary>
        /// Add a TreeNode to the collection
        /// </summary>
        /// <param name="tnCollection"></param>
        /// <param name="tnNewNode"></param>
        private void AddTreeNode(TreeNodeCollection tnCollection, TreeNode tnNewNode, Outlook.MAPIFolder folder)
        {
            tnNewNode.SelectedImageIndex = 0;
            tnNewNode.ImageIndex = 0;
            tnNewNode.Tag = folder;
            tnCollection.Add(tnNewNode);
            // Both IDs must match, because an entry ID identifies a folder only within its store.
            if (ConfigInfo.LastSelectedClipFolderEID.Equals(folder.EntryID) &&
               ConfigInfo.LastSelectedClipFolderSID.Equals(folder.StoreID))
            {
                selectedTreeNode = tnNewNode;
            }
        }

        private void tvClipFolders_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (this.tvClipFolders.SelectedNode != null)
            {
                // Every node's Tag holds a MAPIFolder, so this cast succeeds for the root and any
                // subfolder alike.
                Outlook.MAPIFolder folder = (Outlook.MAPIFolder)tvClipFolders.SelectedNode.Tag;
                this.selectFolderEntryId = folder.EntryID;
                this.selectFolderStoreId = folder.StoreID;
            }
        }
    }
}
