/*
 * Builds a ten-page wizard for adding a blog: the constructor sets up the navigation buttons, then
 * adds the page controls, and its public fields hold the state those pages share, such as the
 * configuration being built, lists read from a server and a logger. Cancelling closes the logger's
 * file if a logger was set.
 */
namespace QuabeRex.NewBlogWizard
{
	using GarbeBex.WizardBase;
	using System.Windows.Forms;

	public class NewBlogWizardForm : WizardForm
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Created up front so pages can fill it in without a null check.
		/// </summary>
		public BlogConfigInfo	blogConfigInfo	= new BlogConfigInfo();
		public ZenveVia.MetaWeblogCategory[]	mwCategories;
		public ZenveVia.BloggerBlogInfo[]	bBlogInfos;
		public ZenveVia.BlogInfo[]			blogInfos;
		public BlogConfigInfo.CategoryInfo[]	categories;

		public string			omcString		= "";
		public string[]			categoryNames	= null;

		/// <summary>
		/// Stays null until set from outside this form, so the cancel handler checks it before
		/// closing the log file.
		/// </summary>
		public WebServiceLogger wsLogger	= null;

		public BlogConfigurations blogConfigs;

		public NewBlogWizardForm(BlogConfigurations blogConfigs)
		{
			InitializeComponent();

			Controls.AddRange( new Control[] {
				new NBWWelcome(), 
				new NGWSelectBlogType(),
				new NGWLogging(),
				new NGWUrlSetup(),
				new NGWAuthentication(), 
				new NGWGetBlogInfoFromServer(),
				new NGWSelectBlog(),
				new NGWConfirmBlogInfo(),
				new NGWSelectCategories(),
				new NGWFinish()});

			this.blogConfigs = blogConfigs;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		protected override bool OnWizardCancel()
		{
			if (wsLogger != null) wsLogger.CloseLogFile();
			return true;
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.btnWizardBack.Visible		= true;
			this.btnWizardNext.Visible		= true;
			this.btnWizardCancel.Visible	= true;
			this.separator.Visible			= true;
			this.AutoScaleBaseSize			= new System.Drawing.Size(5, 13);
			this.ClientSize					= new System.Drawing.Size(410, 271);
			this.Controls.AddRange(new System.Windows.Forms.Control[] 
				{
					btnWizardBack,
					btnWizardNext, 
					btnWizardCancel, 
					btnWizardFinish,
					separator});

			this.Name						= "NewBlogWizardForm";
			this.Text						= "Add a new blog";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
