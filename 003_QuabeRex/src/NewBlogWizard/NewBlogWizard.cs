/*
 * Two wizard pages that share the inherited NBWBlogConfigInfo: one picks the blogging service and
 * alias, the other picks one blog from the lists fetched for that service. The type page maps
 * display strings to BlogTypeEnum values, checks the alias against BlogConfigs and sends every
 * choice on to NGWLogging. The blog page fills its list from BlogInfos or BloggerBlogInfos
 * according to the stored type, keeping each source object in the item's Tag. On Next it copies
 * that object's name, IDs and URLs into the config and moves to NGWConfirmBlogInfo.
 */
using System;
using System.Windows.Forms;

namespace QuabeRex.NewBlogWizard
{
	/// <summary>
	/// Summary description for NGWSelectBlog.
	/// </summary>
	public class NGWSelectBlog : QuabeRex.NewBlogWizard.NewBlogWizardInitPage
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView lstBlogs;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public NGWSelectBlog()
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
			this.lstBlogs = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Text = "Select a blog";
			// 
			// subtitleLabel
			// 
			this.subtitleLabel.Text = "Please select a blog to configure";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(392, 32);
			this.label1.TabIndex = 5;
			this.label1.Text = "Please select which blog from this blogging service that you would like to config" +
				"ure:";
			// 
			// lstBlogs
			// 
			this.lstBlogs.Location = new System.Drawing.Point(8, 104);
			this.lstBlogs.MultiSelect = false;
			this.lstBlogs.Name = "lstBlogs";
			this.lstBlogs.Size = new System.Drawing.Size(392, 112);
			this.lstBlogs.TabIndex = 6;
			this.lstBlogs.View = System.Windows.Forms.View.List;
			// 
			// NGWSelectBlog
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.headerPicture,
				this.subtitleLabel,
				this.titleLabel,
				this.headerSeparator,
				this.headerPanel,
				this.lstBlogs,
				this.label1});
			this.Name = "NGWSelectBlog";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Rebuilds the list on each activation, so coming back to this page does not duplicate
		/// items. The grouping of types here must match OnWizardNext, which casts each Tag back to
		/// the type filled by the same group.
		/// </summary>
		protected internal override bool  OnSetActive()
		{
			if(!base.OnSetActive())
				return false;

			lstBlogs.Items.Clear();

			switch(NBWBlogConfigInfo.BlogType) 
			{
				case BlogTypeEnum.WordPress:
				case BlogTypeEnum.MSNSpaces:
				case BlogTypeEnum.LiveJournal:
				case BlogTypeEnum.BlogHarbor:
                case BlogTypeEnum.CommunityServer:
				case BlogTypeEnum.BloggerAPI:
				case BlogTypeEnum.MetaWeblogAPI:
				case BlogTypeEnum.MetaWeblogAPIIntBool:
					FillBloggerBlogInfos();
					break;
				case BlogTypeEnum.Blogger:				
				case BlogTypeEnum.TypePad:
				case BlogTypeEnum.MoveableType:
				case BlogTypeEnum.AtomApi:
				case BlogTypeEnum.AtomApiWsse:
					FillBlogInfosAtom();
					break;
				case BlogTypeEnum.Unknown:
					// do nothing!
					break;
				default:
					throw new Exception("NGWSelectBlog.OnSetActive(): Switch statement does not contain all possible cases (" + NBWBlogConfigInfo.BlogType.ToString() + ")");
			}
			return true;
		}

		/// <summary>
		/// Lists entries of the inherited BlogInfos by Name; each item keeps its BlogInfo in Tag so
		/// OnWizardNext can read its URLs.
		/// </summary>
		private void FillBlogInfosAtom()
		{			
			ListViewItem lvi;
			foreach(ZenveVia.BlogInfo bi in BlogInfos)
			{
				lvi = new ListViewItem(bi.Name);
				lvi.Tag = bi;
				lstBlogs.Items.Add(lvi);
			}
		}

		/// <summary>
		/// Same pattern over BloggerBlogInfos, labelled by BlogName, with the BloggerBlogInfo kept
		/// in Tag.
		/// </summary>
		private void FillBloggerBlogInfos()
		{
			ListViewItem lvi;
			foreach(ZenveVia.BloggerBlogInfo bi in BloggerBlogInfos)
			{
				lvi = new ListViewItem(bi.BlogName);									
				lvi.Tag = bi;
				lstBlogs.Items.Add(lvi);
			}
		}

		protected internal override string OnWizardNext()
		{
			string wizPage = null;

			// MultiSelect is off, so at most one index is selected; with none, a message is shown
			// and null is returned.
			if(lstBlogs.SelectedIndices.Count == 0)
				System.Windows.Forms.MessageBox.Show("Please select which blog you would like to configure", "Choose Blog", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			else
			{
				switch(NBWBlogConfigInfo.BlogType) 
				{
					case BlogTypeEnum.WordPress:
					case BlogTypeEnum.MSNSpaces:
					case BlogTypeEnum.LiveJournal:
					case BlogTypeEnum.BlogHarbor:
                    case BlogTypeEnum.CommunityServer:
					case BlogTypeEnum.BloggerAPI:
					case BlogTypeEnum.MetaWeblogAPI:
					case BlogTypeEnum.MetaWeblogAPIIntBool:
						// The cast holds only because OnSetActive filled these same types with
						// BloggerBlogInfo objects; moving a type between groups in just one of the
						// two switches would throw InvalidCastException here.
						ZenveVia.BloggerBlogInfo lbi = (ZenveVia.BloggerBlogInfo) lstBlogs.Items[lstBlogs.SelectedIndices[0]].Tag;
						NBWBlogConfigInfo.BlogID = lbi.BlogID;
                        NBWBlogConfigInfo.BlogName = lbi.BlogName;
						NBWBlogConfigInfo.Url = lbi.Url;

						wizPage = "NGWConfirmBlogInfo";
						break;
					case BlogTypeEnum.Blogger:				
					case BlogTypeEnum.TypePad:
					case BlogTypeEnum.MoveableType:
					case BlogTypeEnum.AtomApi:
					case BlogTypeEnum.AtomApiWsse:
						// Both Url and PostingUrl are set from PostUrl.
						ZenveVia.BlogInfo blogInfo = (ZenveVia.BlogInfo) lstBlogs.Items[lstBlogs.SelectedIndices[0]].Tag;
						NBWBlogConfigInfo.BlogName = blogInfo.Name;
						NBWBlogConfigInfo.Url = blogInfo.PostUrl;
						NBWBlogConfigInfo.PostingUrl = blogInfo.PostUrl;
						NBWBlogConfigInfo.FeedUrl = blogInfo.FeedUrl;
						NBWBlogConfigInfo.UploadUrl = blogInfo.UploadUrl;
                        NBWBlogConfigInfo.CategoryUrl = blogInfo.CategoryUrl;

						wizPage = "NGWConfirmBlogInfo";
						break;
					
					case BlogTypeEnum.Unknown:
						// do nothing!
						break;
					default:
						throw new Exception("NGWSelectBlog.OnWizardNext(): Switch statement does not contain all possible cases (" + NBWBlogConfigInfo.BlogType.ToString() + ")");
				}	
			}
			return wizPage;
		}

		/// <summary>
		/// Back always leads to NGWAuthentication, whatever the blog type.
		/// </summary>
		protected internal override string OnWizardBack()
		{
			return "NGWAuthentication" ;
		}
	}

	/// <summary>
	/// Summary description for NGWSelectBlogType.
	/// </summary>
	public class NGWSelectBlogType : QuabeRex.NewBlogWizard.NewBlogWizardInitPage
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbxBlogTypes;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtAlias;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Stays true until the user presses a key in the alias box; while true, each change of
		/// service copies the service's display text into the alias.
		/// </summary>
		bool autoName = true;

		public NGWSelectBlogType()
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
			this.cmbxBlogTypes = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtAlias = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Text = "Select your blogging service";
			// 
			// subtitleLabel
			// 
			this.subtitleLabel.Text = "Select the blog service you use";
			this.subtitleLabel.Visible = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(264, 24);
			this.label1.TabIndex = 5;
			this.label1.Text = "Please select your blogging service:";
			// 
			// cmbxBlogTypes
			// 
			this.cmbxBlogTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbxBlogTypes.Location = new System.Drawing.Point(24, 96);
			this.cmbxBlogTypes.Name = "cmbxBlogTypes";
			this.cmbxBlogTypes.Size = new System.Drawing.Size(336, 21);
			this.cmbxBlogTypes.TabIndex = 15;
			this.cmbxBlogTypes.SelectedIndexChanged += new System.EventHandler(this.cmbxBlogTypes_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 128);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(264, 24);
			this.label2.TabIndex = 16;
			this.label2.Text = "Please create an alias to apply to this blog:";
			// 
			// txtAlias
			// 
			this.txtAlias.Location = new System.Drawing.Point(24, 152);
			this.txtAlias.Name = "txtAlias";
			this.txtAlias.Size = new System.Drawing.Size(336, 20);
			this.txtAlias.TabIndex = 17;
			this.txtAlias.Text = "";
			this.txtAlias.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtAlias_KeyDown);
			// 
			// NGWSelectBlogType
			// 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.txtAlias,
                this.label2,
                this.cmbxBlogTypes,
                this.headerPicture,
                this.subtitleLabel,
                this.titleLabel,
                this.headerSeparator,
                this.headerPanel,
                this.label1});
            this.Name = "NGWSelectBlogType";
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Reloads the twelve service names each time the page is shown, then restores the earlier
		/// choice by setting Text from the stored BlogType. On this DropDownList, setting Text
		/// selects the matching item and raises SelectedIndexChanged, so the alias may be refilled.
		/// Unknown and MetaWeblogAPIIntBool have no entry and leave nothing selected, so Next will
		/// ask for a service.
		/// </summary>
		protected internal override bool OnSetActive()
		{
			if(!base.OnSetActive())
				return false;

			// These display strings must match the case labels in the switch below and in
			// OnWizardNext exactly; a mismatch leaves the choice unrestored or reaches the
			// throwing default.
			cmbxBlogTypes.Items.Clear();
			cmbxBlogTypes.Items.Add("Blogger.com");
			cmbxBlogTypes.Items.Add("BlogHarbor.com");            
			cmbxBlogTypes.Items.Add("Community Server");
			cmbxBlogTypes.Items.Add("LiveJournal.com");
			cmbxBlogTypes.Items.Add("Spaces.msn.com");
			cmbxBlogTypes.Items.Add("TypePad.com");
			cmbxBlogTypes.Items.Add("WordPress.com");
			cmbxBlogTypes.Items.Add("Moveable Type");
			cmbxBlogTypes.Items.Add("AtomAPI");
			cmbxBlogTypes.Items.Add("AtomAPI (WSSE Authentication)");
			cmbxBlogTypes.Items.Add("BloggerAPI");
			cmbxBlogTypes.Items.Add("MetaWeblogAPI");
			cmbxBlogTypes.Select(0, 1);

			switch(NBWBlogConfigInfo.BlogType) 
			{
				case BlogTypeEnum.WordPress:
					cmbxBlogTypes.Text = "WordPress.com";
					break;				
				case BlogTypeEnum.Blogger:
					cmbxBlogTypes.Text = "Blogger.com";
					break;				
				case BlogTypeEnum.MSNSpaces:
					cmbxBlogTypes.Text = "Spaces.msn.com";
					break;				
				case BlogTypeEnum.LiveJournal:
					cmbxBlogTypes.Text = "LiveJournal.com";
					break;
				case BlogTypeEnum.BlogHarbor:
					cmbxBlogTypes.Text = "BlogHarbor.com";
					break;
				case BlogTypeEnum.TypePad:
					cmbxBlogTypes.Text = "TypePad.com";
					break;
				case BlogTypeEnum.MoveableType:
					cmbxBlogTypes.Text = "Moveable Type";
					break;
				case BlogTypeEnum.BloggerAPI:
					cmbxBlogTypes.Text = "BloggerAPI";
					break;
				case BlogTypeEnum.MetaWeblogAPI:
					cmbxBlogTypes.Text = "MetaWeblogAPI";
					break;
				case BlogTypeEnum.AtomApi:
					cmbxBlogTypes.Text = "AtomAPI";
					break;
				case BlogTypeEnum.AtomApiWsse:
					cmbxBlogTypes.Text = "AtomAPI (WSSE Authentication)";
					break;
                case BlogTypeEnum.CommunityServer:
                    cmbxBlogTypes.Text = "Community Server";
                    break;
				case BlogTypeEnum.Unknown:	
				case BlogTypeEnum.MetaWeblogAPIIntBool:
					// do nothing				
					break;
				default:
					throw new Exception("NGWSelectBlogType.OnSetActive(): Switch statement does not contain all possible cases (" + NBWBlogConfigInfo.BlogType.ToString() + ")");
			}
			return true;
		}
		
		/// <summary>
		/// Sets BlogType from the selected text before the alias checks, so a rejected alias still
		/// leaves the new type stored. Every listed service leads to NGWLogging.
		/// </summary>
		protected internal override string OnWizardNext()
		{
            string wizPage = null;

			switch(cmbxBlogTypes.Text) 
			{
				case "WordPress.com":
					NBWBlogConfigInfo.BlogType = BlogTypeEnum.WordPress;
					wizPage = "NGWLogging";
					break;				
				case "Blogger.com":
					NBWBlogConfigInfo.BlogType = BlogTypeEnum.Blogger;
					wizPage = "NGWLogging";
					break;				
				case "Spaces.msn.com":
					NBWBlogConfigInfo.BlogType = BlogTypeEnum.MSNSpaces;
					wizPage = "NGWLogging";
					break;				
				case "LiveJournal.com":
					NBWBlogConfigInfo.BlogType = BlogTypeEnum.LiveJournal;
					wizPage = "NGWLogging";
					break;
				case "BlogHarbor.com":
					NBWBlogConfigInfo.BlogType = BlogTypeEnum.BlogHarbor;
					wizPage = "NGWLogging";
					break;
				case "TypePad.com":
					NBWBlogConfigInfo.BlogType = BlogTypeEnum.TypePad;
					wizPage = "NGWLogging";
					break;
				case "Moveable Type":
					NBWBlogConfigInfo.BlogType = BlogTypeEnum.MoveableType;
					wizPage = "NGWLogging";
					break;
				case "BloggerAPI":
					NBWBlogConfigInfo.BlogType = BlogTypeEnum.BloggerAPI;
					wizPage = "NGWLogging";
					break;
				case "MetaWeblogAPI":
					NBWBlogConfigInfo.BlogType = BlogTypeEnum.MetaWeblogAPI;
					wizPage = "NGWLogging";
					break;
				case "AtomAPI":
					NBWBlogConfigInfo.BlogType = BlogTypeEnum.AtomApi;
					wizPage = "NGWLogging";
					break;
				case "AtomAPI (WSSE Authentication)":
					NBWBlogConfigInfo.BlogType = BlogTypeEnum.AtomApiWsse;
					wizPage = "NGWLogging";
					break;
                case "Community Server":
                    NBWBlogConfigInfo.BlogType = BlogTypeEnum.CommunityServer;
                    wizPage = "NGWLogging";
                    break;
                // Empty Text means no item is selected in the drop-down list.
                case "":
					System.Windows.Forms.MessageBox.Show("Please select a blogging service", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					wizPage = null;
					break;					
				// The message shows the stored BlogType, not the unmatched text.
				default:
					throw new Exception("NGWSelectBlogType.OnWizardNext(): Switch statement does not contain all possible cases (" + NBWBlogConfigInfo.BlogType.ToString() + ")");
			}

			// Alias checks run only when a service was chosen; with none, both tests are false and
			// the else branch still copies the alias text into BlogAlias. If BlogConfigs already
			// holds alias Home and Home is entered, null is returned and BlogAlias keeps its old
			// value.
			if(txtAlias.Text.Length == 0 && wizPage != null)
			{				
				System.Windows.Forms.MessageBox.Show("Please create an alias for this blog", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				wizPage = null;
			}
			else if(BlogConfigs.AliasExists(txtAlias.Text) && wizPage != null)
			{
				System.Windows.Forms.MessageBox.Show("This alias alreay exists.\r\nPlease select a unique alias", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				wizPage = null;
			}
			else
				NBWBlogConfigInfo.BlogAlias = txtAlias.Text;

			return wizPage;
		}
	
		/// <summary>
		/// Mirrors the service's display text into the alias until autoName is cleared, so choosing
		/// a service before typing anything makes the alias equal that text.
		/// </summary>
		private void cmbxBlogTypes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(autoName)
				txtAlias.Text = cmbxBlogTypes.Text;
		}

		/// <summary>
		/// Any key press, even one that changes no text such as an arrow key, ends automatic naming
		/// for the life of this page object.
		/// </summary>
		private void txtAlias_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{			
			autoName = false;
		}
	}
}
