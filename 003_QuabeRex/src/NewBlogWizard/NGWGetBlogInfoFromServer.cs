using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuabeRex.NewBlogWizard
{
	/// <summary>
	/// Shows a waiting message while it logs in and fetches the user's blogs. Login runs from a
	/// timer after the page is shown, and the next page is decided there.
	/// </summary>
	public class NGWGetBlogInfoFromServer : NewBlogWizardInitPage
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer tmrLogin;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Stays empty until a login succeeds, so OnWizardNext returns an empty page name before
		/// that.
		/// </summary>
		private string sNextPage = "";

		public NGWGetBlogInfoFromServer() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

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
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.tmrLogin = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Text = "Logging into blog service";
			// 
			// subtitleLabel
			// 
			this.subtitleLabel.Visible = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(368, 23);
			this.label1.TabIndex = 5;
			this.label1.Text = "Attempting to log into your blog service...";
			// 
			// tmrLogin
			// 
			this.tmrLogin.Tick += new System.EventHandler(this.tmrLogin_Tick);
			// 
			// NGWGetBlogInfoFromServer
			// 
			this.Controls.Add(this.headerPicture);
			this.Controls.Add(this.subtitleLabel);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.headerSeparator);
			this.Controls.Add(this.headerPanel);
			this.Controls.Add(this.label1);
			this.Name = "NGWGetBlogInfoFromServer";
			this.ResumeLayout(false);

		}
		#endregion

		#region Overridables

		/// <summary>
		/// sNextPage is set by the login helpers before tmrLogin_Tick calls OnClickNext.
		/// </summary>
		protected internal override string OnWizardNext()
		{
			// We can determine what page to go to next when this page is activated,
			// but we only know if we have to retrieve more information when this page
			// is deactivated.
			return sNextPage;
		}

		protected internal override bool OnSetActive()
		{
			// Start the timer that will actually attempt to log into the blog engine
			this.tmrLogin.Enabled = true;
			return true;
		}

		#endregion

		#region Logging in

		/// <summary>
		/// Gets the blog information from the server using the Blogger API and adds it to the temporary
		/// NBWBlogConfigInfo structure
		/// </summary>
		private void GetBlogsUsingBloggerAPI()
		{
			// Attempt to get the blogs back using the API
			System.IO.StringWriter oLogOut = new System.IO.StringWriter();
			System.IO.StringWriter oLogIn = new System.IO.StringWriter();
			// The BlogID is taken from the server's reply. The URL used is the posting URL entered
			// on the earlier page.
			ZenveVia.BloggerBlogInfo[] oBlogInfos = ZenveVia.BloggerAPI.GetUserBlogs(NBWBlogConfigInfo.PostingUrl, NBWBlogConfigInfo.Username, NBWBlogConfigInfo.Password, oLogOut, oLogIn);

			if(this.WSLogger != null)
				WSLogger.AddWSCallToLog(NBWBlogConfigInfo.PostingUrl, oLogOut.ToString(), oLogIn.ToString());

			// If they don't have any blogs, throw an exception
			if(oBlogInfos.Length == 0)
			{
				// An empty list goes to the generic catch in tmrLogin_Tick, which shows this
				// message and returns to the previous page.
				throw new Exception("No blogs were found");
			}
				// If it's only one blog, don't bother with the select blog page and keep the information
			else if(oBlogInfos.Length == 1)
			{
				// Add this to the configuration
				this.BloggerBlogInfos = oBlogInfos;
				// Only the single-blog path fills NBWBlogConfigInfo here. With several blogs,
				// NGWSelectBlog is left to fill the chosen one.
				NBWBlogConfigInfo.BlogID = oBlogInfos[0].BlogID;
				NBWBlogConfigInfo.BlogName = oBlogInfos[0].BlogName;
				NBWBlogConfigInfo.Url = oBlogInfos[0].Url;
				this.sNextPage = "NGWConfirmBlogInfo";
			}
				// If we have more than one blog, allow the user to select the one they want
			else
			{
				this.BloggerBlogInfos = oBlogInfos;
				this.sNextPage = "NGWSelectBlog";
			}
		}

		/// <summary>
		/// useWSSE is true for TypePad, MoveableType and AtomApiWsse, and false for Blogger and
		/// AtomApi.
		/// </summary>
		private void GetAtomInfo(bool useWSSE)
		{
			// Attempt to get the blogs back using the API
			System.IO.StringWriter oLogOut = new System.IO.StringWriter();
			ZenveVia.BlogInfo[] oBlogInfos;
			// The blog list is read from Url. The single-blog path then overwrites Url with the
			// blog's PostUrl.
			oBlogInfos = ZenveVia.AtomAPI.GetBlogs(NBWBlogConfigInfo.Url, NBWBlogConfigInfo.Username, NBWBlogConfigInfo.Password, useWSSE);

			// oLogOut is never written to, so the logged entry holds empty request and response
			// text.
			if(this.WSLogger  != null)
				WSLogger.AddWSCallToLog(NBWBlogConfigInfo.Url, "", oLogOut.ToString());

			// If they don't have any blogs, throw an exception
			if(oBlogInfos.Length == 0)
			{
				throw new Exception("No blogs were found");
			}
				// If it's only one blog, don't bother with the select blog page and keep the information
			else if(oBlogInfos.Length == 1)
			{
				// Add this to the configuration
				this.BlogInfos = oBlogInfos;
				NBWBlogConfigInfo.BlogName = oBlogInfos[0].Name;
				NBWBlogConfigInfo.PostingUrl = oBlogInfos[0].PostUrl;
				NBWBlogConfigInfo.FeedUrl = oBlogInfos[0].FeedUrl;
				NBWBlogConfigInfo.UploadUrl = oBlogInfos[0].UploadUrl;
				NBWBlogConfigInfo.CategoryUrl = oBlogInfos[0].CategoryUrl;
				// Url is set to the post URL as well, so the confirm page shows the post URL as
				// the blog URL.
				NBWBlogConfigInfo.Url = oBlogInfos[0].PostUrl;
				this.sNextPage = "NGWConfirmBlogInfo";
			}
				// If we have more than one blog, allow the user to select the one they want
			else
			{
				this.BlogInfos = oBlogInfos;
				this.sNextPage = "NGWSelectBlog";
			}
		}

		#endregion

		/// <summary>
		/// Called when the login timer triggers.  We want to wait to start logging
		/// into the server so we can display a message box.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void tmrLogin_Tick(object sender, System.EventArgs e)
		{
			// Stop the timer from firing again, and disable the Wizard buttons so the user
			// doesn't change things while this is taking place
			this.tmrLogin.Enabled = false;
			// Buttons stay disabled during the blocking calls. The finally block restores Back and
			// Next on every path, including errors.
			Wizard.SetWizardButtons(GarbeBex.WizardBase.WizardButton.None);

			// Set the cursor
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				// Based on the blog type, call the appropriate functions
				// Switch statement checks blog type
				switch(NBWBlogConfigInfo.BlogType)
				{
			// If this is the Blogger API, use the aggregate method to add the blogs 
			case BlogTypeEnum.WordPress:
			case BlogTypeEnum.MSNSpaces:
			case BlogTypeEnum.LiveJournal:
			case BlogTypeEnum.BlogHarbor:
			case BlogTypeEnum.CommunityServer:
			case BlogTypeEnum.BloggerAPI:
			case BlogTypeEnum.MetaWeblogAPI:
			case BlogTypeEnum.MetaWeblogAPIIntBool:
				GetBlogsUsingBloggerAPI();
				break;
			case BlogTypeEnum.Blogger:
			case BlogTypeEnum.AtomApi:
				GetAtomInfo(false);
				break;
			case BlogTypeEnum.TypePad:
			case BlogTypeEnum.MoveableType:
			case BlogTypeEnum.AtomApiWsse:
				GetAtomInfo(true);
				break;
			case BlogTypeEnum.Unknown:
				break;
			default:
				// A type missing from this switch fails here and lands in the generic catch, which
				// sends the user back.
				throw new Exception("NGWGetBlogInfoFromServer.tmrLogin_Tick(): Switch statement does not contain all possible cases (" + NBWBlogConfigInfo.BlogType.ToString () + ")");
				}
			}
			catch(ZenveVia.XmlRpcFaultException oEx)
			{
				// Show an error message
				MessageBox.Show("Your blogging service has returned an error:\r\n\r\n" + oEx.Message + "\r\n\r\nPlease verify that you have entered your username and password correctly", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);

				// Send them back to the login page
				Wizard.ActivatePage(Wizard.GetPreviousPageName());
				return;
			}
			catch(Exception oEx)
			{
				// Show an error message
				MessageBox.Show(oEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);

				// Send them back to the login page
				Wizard.ActivatePage(Wizard.GetPreviousPageName());
				return;
			}
			finally
			{
				// Reset the cursor and put the Wizard buttons back
				Wizard.SetWizardButtons(GarbeBex.WizardBase.WizardButton.Back | GarbeBex.WizardBase.WizardButton.Next);
				Cursor.Current = Cursors.Default;
			}

			// Able to successfully get info, send the wizard to the next page
			Wizard.OnClickNext(sender, e);
		}
	}
}
