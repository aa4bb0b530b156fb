/*
 * Welcome page of the add-blog wizard: it only sets the header text and one explanatory label.
 */
using System;

namespace QuabeRex.NewBlogWizard
{
	/// <summary>
	/// First page of the Add-a-blog wizard.
	/// </summary>
	public class NBWWelcome : NewBlogWizardInitPage
	{
		private System.Windows.Forms.Label label1;

		public NBWWelcome()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			this.titleLabel.Text = "Add a new blog";
			this.subtitleLabel.Text = "This wizard sets up GarbeBex Publisher to post to your blog";
			this.label1.Location = new System.Drawing.Point(8, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(392, 96);
			this.label1.Text = "You will choose your blogging service, give the address of its posting interface where "
				+ "it needs one, and sign in. The wizard then reads your blogs and their categories from the service.\r\n\r\n"
				+ "Click Next to continue.";
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.headerPicture,
				this.subtitleLabel,
				this.titleLabel,
				this.headerSeparator,
				this.headerPanel,
				this.label1});
			this.Name = "NBWWelcome";
			this.ResumeLayout(false);
		}
	}
}
