/*
 * Page that asks for the blog's interface address. BlogType decides whether the box edits Url
 * (Atom) or PostingUrl (XML-RPC). The page shows the stored value, writes the trimmed text back on
 * Next, and then moves to NGWAuthentication.
 */
using System;
using System.Windows.Forms;

namespace QuabeRex.NewBlogWizard
{
	/// <summary>
	/// Asks for the blog's interface address: the XML-RPC endpoint (PostingUrl) of Blogger and
	/// MetaWeblog types, the Atom service address (Url) of Atom types.
	/// </summary>
	public class NGWUrlSetup : NewBlogWizardInitPage
	{
		private Label label1;
		private TextBox txtUrl;

		public NGWUrlSetup()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.txtUrl = new TextBox();
			this.SuspendLayout();
			this.titleLabel.Text = "Blog address";
			this.subtitleLabel.Text = "Where your blogging software takes posts";
			this.label1.Location = new System.Drawing.Point(16, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(384, 40);
			this.txtUrl.Location = new System.Drawing.Point(24, 120);
			this.txtUrl.Name = "txtUrl";
			this.txtUrl.Size = new System.Drawing.Size(336, 20);
			this.Controls.AddRange(new Control[] {
				this.headerPicture,
				this.subtitleLabel,
				this.titleLabel,
				this.headerSeparator,
				this.headerPanel,
				this.txtUrl,
				this.label1});
			this.Name = "NGWUrlSetup";
			this.ResumeLayout(false);
		}

		private bool IsAtom
		{
			get
			{
				// Only these three types count as Atom here; every other type is treated as
				// XML-RPC.
				return NBWBlogConfigInfo.BlogType == BlogTypeEnum.MoveableType || NBWBlogConfigInfo.BlogType == BlogTypeEnum.AtomApi
					|| NBWBlogConfigInfo.BlogType == BlogTypeEnum.AtomApiWsse;
			}
		}

		/// <summary>
		/// The label and box are set again on each activation, so they follow the BlogType chosen
		/// at the time the page is shown.
		/// </summary>
		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;
			if (IsAtom)
			{
				label1.Text = "Please enter the address of your blog's Atom API service (for example http://www.example.com/atom):";
				txtUrl.Text = NBWBlogConfigInfo.Url;
			}
			else
			{
				label1.Text = "Please enter the address of your blog's XML-RPC interface (for example http://www.example.com/xmlrpc.php):";
				txtUrl.Text = NBWBlogConfigInfo.PostingUrl;
			}
			return true;
		}

		protected internal override string OnWizardNext()
		{
			// Trimmed before the check, so an all-space entry is rejected and the stored address
			// has no surrounding spaces; the format itself is not checked.
			string url = txtUrl.Text.Trim();
			if (url.Length == 0)
			{
				MessageBox.Show("Please enter the address of your blog", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
			if (IsAtom)
				NBWBlogConfigInfo.Url = url;
			else
				NBWBlogConfigInfo.PostingUrl = url;
			return "NGWAuthentication";
		}
	}
}
