/*
 * Shows the blog name and URL gathered by earlier wizard pages for the user to confirm, and for
 * some blog types asks what posting should do by default. OnSetActive fills the read-only fields
 * and sets checkPublish, which OnWizardNext later reads to decide whether a combo choice is
 * required. OnWizardNext stores the choices into NBWBlogConfigInfo, then tries to fetch the blog's
 * categories. It routes to NGWSelectCategories only if some categories came back, and to NGWFinish
 * otherwise. OnWizardBack chooses between NGWSelectBlog and NGWAuthentication depending on how
 * many blogs the server returned.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuabeRex.NewBlogWizard
{
	public class NGWConfirmBlogInfo : NewBlogWizardInitPage
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtBlogName;
		private System.Windows.Forms.TextBox txtBlogUrl;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.CheckBox chkPostByDefault;
		/// <summary>
		/// Set by OnSetActive and read by OnWizardNext; it is true only for the blog types whose
		/// publish combo is shown, so a hidden combo is never required or read.
		/// </summary>
		private bool checkPublish = false;
		private System.Windows.Forms.Label lblAsk;
		/// <summary>
		/// A DropDownList combo, so its Text stays empty until the user picks one of its three
		/// items; OnWizardNext matches those item strings exactly.
		/// </summary>
		private System.Windows.Forms.ComboBox cbxPublishByDefault;

		public NGWConfirmBlogInfo() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Frees the designer container; components stays null on this page because
		/// InitializeComponent never assigns it.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.txtBlogName = new System.Windows.Forms.TextBox();
			this.txtBlogUrl = new System.Windows.Forms.TextBox();
			this.chkPostByDefault = new System.Windows.Forms.CheckBox();
			this.lblAsk = new System.Windows.Forms.Label();
			this.cbxPublishByDefault = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Text = "Login Successful";
			// 
			// subtitleLabel
			// 
			this.subtitleLabel.Text = "Please verify blog information";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(360, 23);
			this.label1.TabIndex = 5;
			this.label1.Text = "GarbeBex Publisher successfully logged into your blogging software!";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(360, 23);
			this.label2.TabIndex = 6;
			this.label2.Text = "Please verify the blog information retrieved is correct:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 122);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 7;
			this.label3.Text = "Blog Name:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 146);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(64, 16);
			this.label4.TabIndex = 8;
			this.label4.Text = "Blog URL:";
			// 
			// txtBlogName
			// 
			this.txtBlogName.Location = new System.Drawing.Point(96, 120);
			this.txtBlogName.Name = "txtBlogName";
			this.txtBlogName.ReadOnly = true;
			this.txtBlogName.Size = new System.Drawing.Size(232, 20);
			this.txtBlogName.TabIndex = 9;
			this.txtBlogName.Text = "";
			// 
			// txtBlogUrl
			// 
			this.txtBlogUrl.Location = new System.Drawing.Point(96, 144);
			this.txtBlogUrl.Name = "txtBlogUrl";
			this.txtBlogUrl.ReadOnly = true;
			this.txtBlogUrl.Size = new System.Drawing.Size(232, 20);
			this.txtBlogUrl.TabIndex = 10;
			this.txtBlogUrl.Text = "";
			// 
			// chkPostByDefault
			// 
			this.chkPostByDefault.Checked = true;
			this.chkPostByDefault.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkPostByDefault.Location = new System.Drawing.Point(16, 200);
			this.chkPostByDefault.Name = "chkPostByDefault";
			this.chkPostByDefault.Size = new System.Drawing.Size(336, 16);
			this.chkPostByDefault.TabIndex = 11;
			this.chkPostByDefault.Text = "Select this blog by default when posting";
			// 
			// lblAsk
			// 
			this.lblAsk.Location = new System.Drawing.Point(16, 170);
			this.lblAsk.Name = "lblAsk";
			this.lblAsk.Size = new System.Drawing.Size(80, 16);
			this.lblAsk.TabIndex = 12;
			this.lblAsk.Text = "When posting: ";
			// 
			// cbxPublishByDefault
			// 
			this.cbxPublishByDefault.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxPublishByDefault.Items.AddRange(new object[] {
																	 "Always publish",
																	 "Always post as a draft",
																	 "Always ask"});
			this.cbxPublishByDefault.Location = new System.Drawing.Point(96, 168);
			this.cbxPublishByDefault.Name = "cbxPublishByDefault";
			this.cbxPublishByDefault.Size = new System.Drawing.Size(232, 21);
			this.cbxPublishByDefault.TabIndex = 13;
			// 
			// NGWConfirmBlogInfo
			// 
			this.Controls.Add(this.cbxPublishByDefault);
			this.Controls.Add(this.lblAsk);
			this.Controls.Add(this.chkPostByDefault);
			this.Controls.Add(this.txtBlogUrl);
			this.Controls.Add(this.txtBlogName);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.headerPicture);
			this.Controls.Add(this.subtitleLabel);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.headerSeparator);
			this.Controls.Add(this.headerPanel);
			this.Controls.Add(this.label1);
			this.Name = "NGWConfirmBlogInfo";
			this.ResumeLayout(false);

		}
		#endregion

		protected internal override bool OnSetActive()
		{
			// Show the info
			this.txtBlogName.Text = NBWBlogConfigInfo.BlogName;
			this.txtBlogUrl.Text = NBWBlogConfigInfo.Url;
			// Splits blog types into those that show the publish option, which is then required,
			// and those that hide it; a type listed in neither group keeps the visibility and
			// checkPublish left by the previous activation.
			switch(NBWBlogConfigInfo.BlogType)
			{
				case BlogTypeEnum.Unknown:
				case BlogTypeEnum.LiveJournal:
				case BlogTypeEnum.TypePad:
				case BlogTypeEnum.MoveableType:
				case BlogTypeEnum.AtomApi:
				case BlogTypeEnum.AtomApiWsse:
					this.lblAsk.Visible = false;
					this.cbxPublishByDefault.Visible = false;
					this.checkPublish = false;
					break;
				case BlogTypeEnum.WordPress:
				case BlogTypeEnum.Blogger:
				case BlogTypeEnum.MSNSpaces:
				case BlogTypeEnum.BlogHarbor:
				case BlogTypeEnum.CommunityServer:
				case BlogTypeEnum.BloggerAPI:
				case BlogTypeEnum.MetaWeblogAPI:
				case BlogTypeEnum.MetaWeblogAPIIntBool:
					this.lblAsk.Visible = true;
					this.cbxPublishByDefault.Visible = true;
					this.checkPublish = true;
					break;
			}

			return true;
		}


		protected internal override string OnWizardNext()
		{
			// The default is the next page, unless we need to get additional info requiring more input
			string sNextPage = "NGWFinish";

			// Store the option for posting by default
			NBWBlogConfigInfo.PostByDefault = this.chkPostByDefault.Checked;

			// Determine what to do by default when posting - always publish, always draft, or always ask
			NBWBlogConfigInfo.PublishByDefault = PublishTypeEnum.Unknown;
			// PublishByDefault was reset to Unknown first, so types without the combo store
			// Unknown. With the combo shown, empty Text means nothing was picked yet; the method
			// warns, focuses the combo and returns null instead of a page name, with PostByDefault
			// already stored.
			if(this.checkPublish && this.cbxPublishByDefault.Text.Length == 0)
			{
				MessageBox.Show("Please select what to do when posting.", "Select Posting Option", MessageBoxButtons.OK, MessageBoxIcon.Warning); 
				cbxPublishByDefault.Focus();
				return null;
			}

			if(this.checkPublish)
			{
				// Example: picking "Always post as a draft" stores PublishTypeEnum.Never. The
				// cases must match the Items strings in InitializeComponent character for
				// character, or the default case leaves Unknown.
				switch(cbxPublishByDefault.Text)
				{
					case "Always publish":
						NBWBlogConfigInfo.PublishByDefault = PublishTypeEnum.Always;
						break;
					case "Always post as a draft":
						NBWBlogConfigInfo.PublishByDefault = PublishTypeEnum.Never;
						break;
					case "Always ask":
						NBWBlogConfigInfo.PublishByDefault = PublishTypeEnum.Ask;
						break;
					default:
						NBWBlogConfigInfo.PublishByDefault = PublishTypeEnum.Unknown;
						break;
				}
			}

			// Set the cursor
			Cursor.Current = Cursors.WaitCursor;

			// The category lookup is best-effort. Any exception here, including a failed request
			// or the unlisted-type throw below, is swallowed by the empty catch. sNextPage then
			// keeps NGWFinish, because it only changes after a call succeeds with results.
			try
			{
				// These capture request and response text for WSLogger; the Atom branches pass
				// only oLogIn, so the out-text they log is empty.
				System.IO.StringWriter oLogOut = new System.IO.StringWriter();
				System.IO.StringWriter oLogIn = new System.IO.StringWriter();

				switch(NBWBlogConfigInfo.BlogType)
				{
					case BlogTypeEnum.WordPress:
					case BlogTypeEnum.BlogHarbor:
					case BlogTypeEnum.CommunityServer:
					case BlogTypeEnum.MetaWeblogAPI:
					case BlogTypeEnum.MetaWeblogAPIIntBool:
						// Get the categories, if available
						ZenveVia.MetaWeblogCategory[] oMWCategories = null;
						oMWCategories = ZenveVia.MetaWeblogAPI.GetCategories(NBWBlogConfigInfo.PostingUrl, NBWBlogConfigInfo.BlogID, NBWBlogConfigInfo.Username, NBWBlogConfigInfo.Password, oLogOut, oLogIn);
						if(this.WSLogger != null)
							WSLogger.AddWSCallToLog(NBWBlogConfigInfo.PostingUrl, oLogOut.ToString(), oLogIn.ToString());
						
						// An empty category array leaves the route at NGWFinish; a non-empty one
						// is handed to MWCategories for the category page.
						if(oMWCategories.Length > 0)
						{
							this.MWCategories = oMWCategories;
							sNextPage = "NGWSelectCategories";
						}

						break;

					case BlogTypeEnum.MoveableType:
					case BlogTypeEnum.AtomApiWsse:
						// Without a category URL there is nothing to query, so the page goes on to
						// NGWFinish.
						if(NBWBlogConfigInfo.CategoryUrl.Length <= 0)
							break;

						// Get the categories, if available
						string[] oWsseCategoryNames;
						oWsseCategoryNames = ZenveVia.AtomAPI.GetCategories(NBWBlogConfigInfo.CategoryUrl, NBWBlogConfigInfo.Username, NBWBlogConfigInfo.Password, true, oLogIn);
						if(this.WSLogger != null)
							WSLogger.AddWSCallToLog(NBWBlogConfigInfo.PostingUrl, oLogOut.ToString(), oLogIn.ToString());
						
						if(oWsseCategoryNames.Length > 0)
						{
							this.CategoriesNames = oWsseCategoryNames;
							sNextPage = "NGWSelectCategories";
						}

						break;
					case BlogTypeEnum.AtomApi:
						if(NBWBlogConfigInfo.CategoryUrl.Length <= 0)
							break;

						// Get the categories, if available
						string[] oAtomCategoryNames;
						// This uses the same call and routing as the MoveableType and WSSE branch
						// above, including true as the fourth argument.
						oAtomCategoryNames = ZenveVia.AtomAPI.GetCategories(NBWBlogConfigInfo.CategoryUrl, NBWBlogConfigInfo.Username, NBWBlogConfigInfo.Password, true, oLogIn);
						if(this.WSLogger != null)
							WSLogger.AddWSCallToLog(NBWBlogConfigInfo.PostingUrl, oLogOut.ToString(), oLogIn.ToString());
						
						if(oAtomCategoryNames.Length > 0)
						{
							this.CategoriesNames = oAtomCategoryNames;
							sNextPage = "NGWSelectCategories";
						}
						
						break;
					// These types have no category lookup here, so they always go on to NGWFinish.
					case BlogTypeEnum.Unknown:
					case BlogTypeEnum.Blogger:
					case BlogTypeEnum.MSNSpaces:
					case BlogTypeEnum.LiveJournal:
					case BlogTypeEnum.BloggerAPI:
					case BlogTypeEnum.TypePad:
						break;
					default:
						throw new Exception("NGWConfirmBlogInfo.OnWizardNext(): Switch statement does not contain all possible cases (" + NBWBlogConfigInfo.BlogType.ToString () + ")");
				}
			}
			catch
			{
				// We'll just ignore errors, we just won't retrieve any categories
			}
			finally
			{
				// Runs on success and on swallowed errors alike, so the wait cursor is always
				// reset before the page name is returned.
				Cursor.Current = Cursors.Default;
			}

			return sNextPage;
		}

		protected internal override string OnWizardBack()
		{
			// NGWSelectBlog is skipped only when the server returned exactly one blog. The array
			// checked for each type is the one NGWGetBlogInfoFromServer fills for it:
			// BloggerBlogInfos for the Blogger-API group, BlogInfos for the Atom group. Example: a
			// WordPress login that returned one blog goes back to NGWAuthentication, and one that
			// returned three goes back to NGWSelectBlog.
			string sPreviousPage = "NGWSelectBlog";
			switch(NBWBlogConfigInfo.BlogType)
			{
				// We could have a list of picklist blogs or a single blog - if we only had one, the user never went to the
				// select blog page.  Check and make sure that that's the case; otherwise, go to the authentication page.
				case BlogTypeEnum.WordPress:
				case BlogTypeEnum.MSNSpaces:
				case BlogTypeEnum.LiveJournal:
				case BlogTypeEnum.BlogHarbor:
				case BlogTypeEnum.CommunityServer:
				case BlogTypeEnum.BloggerAPI:
				case BlogTypeEnum.MetaWeblogAPI:
				case BlogTypeEnum.MetaWeblogAPIIntBool:
					if(this.BloggerBlogInfos.Length == 1)
						sPreviousPage = "NGWAuthentication";
					break;
				// We could have a list of picklist blogs or a single blog - if we only had one, the user never went to the
				// select blog page.  Check and make sure that that's the case; otherwise, go to the authentication page.
				case BlogTypeEnum.Blogger:
				case BlogTypeEnum.TypePad:
				case BlogTypeEnum.MoveableType:
				case BlogTypeEnum.AtomApi:
				case BlogTypeEnum.AtomApiWsse:
					if(this.BlogInfos.Length == 1)
						sPreviousPage = "NGWAuthentication";
					break;
				// Unknown fetched no blogs on the login page, so it keeps the NGWSelectBlog
				// default.
				case BlogTypeEnum.Unknown:
					break;
				default:
					// Unlike the throw in OnWizardNext, this one is not caught inside the method.
					throw new Exception("NGWConfirmBlogInfo.OnWizardBack(): Switch statement does not contain all possible cases (" + NBWBlogConfigInfo.BlogType.ToString () + ")");
			}
			return sPreviousPage;
		}
	}
}
