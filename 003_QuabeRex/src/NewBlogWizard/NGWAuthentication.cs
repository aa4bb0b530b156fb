/*
 * Page that fills the username and password boxes from the shared BlogConfigInfo each time it is
 * shown, and writes them back on Next. For the listed hosted blog types, it then sets the
 * service's fixed interface address; other types keep the address entered on NGWUrlSetup. It
 * always moves on to NGWGetBlogInfoFromServer.
 */
using System;
using System.Windows.Forms;

namespace QuabeRex.NewBlogWizard
{
	/// <summary>
	/// Asks for the user name and password; for the hosted services, which skip NGWUrlSetup, it
	/// also fills in the service's known interface address.
	/// </summary>
	public class NGWAuthentication : NewBlogWizardInitPage
	{
		private Label label1;
		private Label label2;
		private TextBox txtUsername;
		private TextBox txtPassword;

		public NGWAuthentication()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.label2 = new Label();
			this.txtUsername = new TextBox();
			this.txtPassword = new TextBox();
			this.SuspendLayout();
			this.titleLabel.Text = "Sign in";
			this.subtitleLabel.Text = "Your user name and password at your blogging service";
			this.label1.Location = new System.Drawing.Point(16, 84);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.Text = "Username:";
			this.txtUsername.Location = new System.Drawing.Point(104, 80);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(200, 20);
			this.label2.Location = new System.Drawing.Point(16, 116);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.Text = "Password:";
			this.txtPassword.Location = new System.Drawing.Point(104, 112);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(200, 20);
			this.Controls.AddRange(new Control[] {
				this.headerPicture,
				this.subtitleLabel,
				this.titleLabel,
				this.headerSeparator,
				this.headerPanel,
				this.label1,
				this.txtUsername,
				this.label2,
				this.txtPassword});
			this.Name = "NGWAuthentication";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// If the base refuses activation, the page is not shown; otherwise the boxes are refilled
		/// so that going Back and then forward shows the stored values.
		/// </summary>
		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;
			txtUsername.Text = NBWBlogConfigInfo.Username;
			txtPassword.Text = NBWBlogConfigInfo.Password;
			return true;
		}

		protected internal override string OnWizardNext()
		{
			// Returning null keeps the wizard on this page; only the username is required, and an
			// empty password is accepted.
			if (txtUsername.Text.Length == 0)
			{
				MessageBox.Show("Please enter your username", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
			NBWBlogConfigInfo.Username = txtUsername.Text;
			NBWBlogConfigInfo.Password = txtPassword.Text;

			// XML-RPC services are reached through PostingUrl, Atom services through Url.
			switch (NBWBlogConfigInfo.BlogType)
			{
				// Types not listed in the switch change nothing here.
				case BlogTypeEnum.WordPress:
					NBWBlogConfigInfo.PostingUrl = "https://wordpress.com/xmlrpc.php";
					break;
				case BlogTypeEnum.MSNSpaces:
					NBWBlogConfigInfo.PostingUrl = "https://storage.msn.com/storageservice/MetaWeblog.rpc";
					break;
				case BlogTypeEnum.LiveJournal:
					NBWBlogConfigInfo.PostingUrl = "http://www.livejournal.com/interface/blogger/";
					break;
				case BlogTypeEnum.BlogHarbor:
					NBWBlogConfigInfo.PostingUrl = "http://www.blogharbor.com/xmlrpc.php";
					break;
				case BlogTypeEnum.Blogger:
					NBWBlogConfigInfo.Url = "https://www.blogger.com/atom";
					break;
				case BlogTypeEnum.TypePad:
					NBWBlogConfigInfo.Url = "https://www.typepad.com/t/atom/weblog";
					break;
			}
			// The next page is named by string.
			return "NGWGetBlogInfoFromServer";
		}
	}
}
