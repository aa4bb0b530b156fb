/*
 * Shows a blog's categories as a checkable list so the user can pick which ones join the master
 * category list, and optionally records a prefix for them. Each time the page is activated,
 * OnSetActive rebuilds the tree from one of two category sources, chosen by blog type, and seeds
 * the prefix box with the blog alias. OnWizardNext then turns the tree's check states and the
 * prefix back into NBWBlogConfigInfo and names "NGWFinish" as the next page. The prefix box is
 * editable only while the append checkbox is checked.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZenveVia;

namespace QuabeRex.NewBlogWizard {
    public class NGWSelectCategories : QuabeRex.NewBlogWizard.NewBlogWizardInitPage {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtCategoryPrefix;
        private System.Windows.Forms.Button btnUrlHelp;
        private System.Windows.Forms.CheckBox chkAppendPrefix;
        private System.Windows.Forms.TreeView tvCategories;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public NGWSelectCategories() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Clears and refills the tree on every activation, so returning to the page does not
        /// duplicate nodes but does drop earlier check marks, since added nodes start unchecked. If
        /// the base refuses activation, it returns false before touching any control.
        /// </summary>
        protected internal override bool OnSetActive() {
            if (! base.OnSetActive()) return false;

            tvCategories.Nodes.Clear();
            ArrayList arrNames = new ArrayList();
            
            // MetaWeblog-style types take names from the MWCategories objects, and Atom, TypePad
            // and MoveableType take plain strings from CategoriesNames. The listed no-category
            // types add nothing and leave the tree empty.
            switch (NBWBlogConfigInfo.BlogType) {
                case BlogTypeEnum.WordPress:
                case BlogTypeEnum.BlogHarbor:
                case BlogTypeEnum.CommunityServer:
                case BlogTypeEnum.MetaWeblogAPIIntBool:
                case BlogTypeEnum.MetaWeblogAPI:
                    
                    foreach (MetaWeblogCategory oCategory in MWCategories) {
                        arrNames.Add(oCategory.Name);
                        tvCategories.Nodes.Add(oCategory.Name);
                    }

                    break;
                   
                case BlogTypeEnum.TypePad:
                case BlogTypeEnum.AtomApiWsse:
                case BlogTypeEnum.AtomApi:
                case BlogTypeEnum.MoveableType:
                    
                    foreach(string strCategory in CategoriesNames) {
                        arrNames.Add(strCategory);
                        tvCategories.Nodes.Add(strCategory);
                    }
                    break;
                
                case BlogTypeEnum.Unknown:
                case BlogTypeEnum.MSNSpaces:
                case BlogTypeEnum.LiveJournal:
                case BlogTypeEnum.Blogger:
                case BlogTypeEnum.BloggerAPI:
                    // we know they won't have any categories
                    break;

                // Any enum value without a case throws, so a new BlogTypeEnum member needs a case
                // here before this page can show it.
                default:
                    throw new Exception("NGWSelectCategories.OnSetActive(): Switch statement does not contain all possible cases (" + NBWBlogConfigInfo.BlogType.ToString() + ")");
            }

            // Overwrites any prefix typed on an earlier visit with the alias.
            this.txtCategoryPrefix.Text = NBWBlogConfigInfo.BlogAlias;

            return true;
        }

        /// <summary>
        /// Assigns categories to master categories
        /// and adds CategoryPrefix in NBWBlogConfigInfo
        /// </summary>
        protected internal override string OnWizardNext() {
            
            string strMasterCategoriesList = ConfigInfo.MasterCategoriesList;
                        
            //remove trailing colon, if user accidentally entered one
            if (this.txtCategoryPrefix.Text.Length > 0) {
                if (this.txtCategoryPrefix.Text[this.txtCategoryPrefix.Text.Length - 1] == ':')
                    this.txtCategoryPrefix.Text = this.txtCategoryPrefix.Text.Substring(0, this.txtCategoryPrefix.Text.Length - 1);
            }

            // The prefix is stored only when it is non-empty and the box is checked. Otherwise
            // CategoryPrefix is not assigned here and keeps whatever value it already had.
            if (this.txtCategoryPrefix.Text.Length > 0 && this.chkAppendPrefix.Checked)
                this.NBWBlogConfigInfo.CategoryPrefix = this.txtCategoryPrefix.Text;

            ArrayList arrCategories = new ArrayList();

            BlogConfigInfo.CategoryInfo oCategory;
            string strCategoryName;
            // Every node yields one CategoryInfo, checked or not, so Categories matches the tree
            // in count and order. Unchecked nodes leave InMasterList unset here.
            foreach (TreeNode oNode in tvCategories.Nodes)
            {
                oCategory = new BlogConfigInfo.CategoryInfo();
                strCategoryName = "";
                oCategory.CategoryName = oNode.Text;

                if (oNode.Checked == true)
                {
                    oCategory.InMasterList = true;
                    strCategoryName = oNode.Text;
                }

                // strCategoryName stays empty for unchecked nodes, so only checked names are
                // tested. For example, a checked "A;B" shows the error and is still kept, with
                // InMasterList set to false.
                if (strCategoryName.IndexOf(';') >= 0) {
                    MessageBox.Show("The category \"" + strCategoryName + "\" contains invalid characters and cannot be added to Outlook's categories", "Invalid Category", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    oCategory.InMasterList = false;
                }

                arrCategories.Add(oCategory);
            }

            // Replaces the whole Categories array rather than merging it with earlier contents.
            NBWBlogConfigInfo.Categories = (BlogConfigInfo.CategoryInfo[]) arrCategories.ToArray(typeof(BlogConfigInfo.CategoryInfo));
            
            return "NGWFinish";
        }

        #region Event Handlers
        private void btnUrlHelp_Click(object sender, System.EventArgs e) {
            try {
                string Message = "You can add a prefix to these categories so that\r\nyou can identify which blog they were imported from.\r\n\r\n(NOTE - this will not change the name of your categories on your blog)";
                // Anchors the popup at the horizontal centre of the prefix box's top edge. With
                // the designer layout (Left 191, Width 102, Top 219), that point is (242, 219).
                // Any exception is shown to the user instead of propagating.
                PopupHelp.ShowMessage(
                    (NewBlogWizardForm) this.Wizard, 
                    (int) txtCategoryPrefix.Handle, 
                    this.txtCategoryPrefix.Left + this.txtCategoryPrefix.Width / 2, 
                    this.txtCategoryPrefix.Top,
                    Message);
            } catch (Exception exp) { MessageBox.Show(exp.Message); }
        }

        #endregion

        #region "Designer Stuff"
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NGWSelectCategories));
            this.label1 = new System.Windows.Forms.Label();
            this.txtCategoryPrefix = new System.Windows.Forms.TextBox();
            this.btnUrlHelp = new System.Windows.Forms.Button();
            this.chkAppendPrefix = new System.Windows.Forms.CheckBox();
            this.tvCategories = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(10,7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(540,67);
            this.label1.TabIndex = 1;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // txtCategoryPrefix
            // 
            this.txtCategoryPrefix.Enabled = false;
            this.txtCategoryPrefix.Location = new System.Drawing.Point(191,219);
            this.txtCategoryPrefix.Name = "txtCategoryPrefix";
            this.txtCategoryPrefix.Size = new System.Drawing.Size(102,20);
            this.txtCategoryPrefix.TabIndex = 14;
            this.txtCategoryPrefix.Text = "txtCategoryPrefix";
            // 
            // btnUrlHelp
            // 
            this.btnUrlHelp.Location = new System.Drawing.Point(299,218);
            this.btnUrlHelp.Name = "btnUrlHelp";
            this.btnUrlHelp.Size = new System.Drawing.Size(16,22);
            this.btnUrlHelp.TabIndex = 17;
            this.btnUrlHelp.Text = "?";
            this.btnUrlHelp.Click += new System.EventHandler(this.btnUrlHelp_Click);
            // 
            // chkAppendPrefix
            // 
            this.chkAppendPrefix.Location = new System.Drawing.Point(10,219);
            this.chkAppendPrefix.Name = "chkAppendPrefix";
            this.chkAppendPrefix.Size = new System.Drawing.Size(174,20);
            this.chkAppendPrefix.TabIndex = 18;
            this.chkAppendPrefix.Text = "Append this prefix to categories";
            this.chkAppendPrefix.CheckedChanged += new System.EventHandler(this.chkAppendPrefix_CheckedChanged);
            // 
            // tvCategories
            // 
            this.tvCategories.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvCategories.CheckBoxes = true;
            this.tvCategories.ImageIndex = -1;
            this.tvCategories.Location = new System.Drawing.Point(10,77);
            this.tvCategories.Name = "tvCategories";
            this.tvCategories.SelectedImageIndex = -1;
            this.tvCategories.ShowLines = false;
            this.tvCategories.ShowPlusMinus = false;
            this.tvCategories.ShowRootLines = false;
            this.tvCategories.Size = new System.Drawing.Size(540,105);
            this.tvCategories.TabIndex = 19;
            // 
            // NGWSelectCategories
            // 
            this.Controls.Add(this.tvCategories);
            this.Controls.Add(this.chkAppendPrefix);
            this.Controls.Add(this.btnUrlHelp);
            this.Controls.Add(this.txtCategoryPrefix);
            this.Controls.Add(this.label1);
            this.Name = "NGWSelectCategories";
            this.Load += new System.EventHandler(this.NGWSelectCategories_Load);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The designer creates the prefix box disabled, so this handler is the only thing that
        /// makes it editable.
        /// </summary>
        private void chkAppendPrefix_CheckedChanged(object sender, System.EventArgs e) {
            txtCategoryPrefix.Enabled = chkAppendPrefix.Checked;
        }

        private void NGWSelectCategories_Load(object sender, System.EventArgs e) {
            
        }
    }
}
