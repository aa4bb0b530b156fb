using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace SelreLix.WizardCleanUp
{
	/// <summary>
	/// Dialog box, wizard style. 
	/// </summary>
	public class WizardFormCleanUp : WizardBase.WizardForm
	{
		#region class data
		private System.ComponentModel.IContainer components=null;
		public CleanupOptionsObj CleanupOptions;
		#endregion class data
		#region constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public WizardFormCleanUp(Connect inboxConnect)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// local data
			CleanupOptions = new CleanupOptionsObj();

			// add the pages
			this.Controls.AddRange(
				new Control[] { new wpCleanupStart(),
								new wpCleanupOptions(),
								new wpCleanupWorking(inboxConnect)
				});
		}
		#endregion constructor

		#region Dispose stuff

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components!=null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion Dispose stuff
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// WizardFormCleanUp
			//
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(498, 354);
			this.Name = "WizardFormCleanUp";
			this.ShowInTaskbar = false;
			this.Text = "Brightfeed Inbox Cleanup Wizard";
			this.ResumeLayout(false);

		}
		#endregion Windows Form Designer generated code
	}

	/// <summary>
	/// Plain option bag the wizard pages share through the form; the day and post counts mean
	/// something only when their matching flag is set.
	/// </summary>
	public class CleanupOptionsObj
	{
		public bool CleanClippings;
		public bool CleanNews;
		public bool RemoveOlderPosts;
		/// <summary>
		/// Read only when RemoveOlderPosts is true.
		/// </summary>
		public int OlderPostsDays;
		public bool KeepTotalPosts;
		/// <summary>
		/// Read only when KeepTotalPosts is true.
		/// </summary>
		public int KeepTotalPostsNum;
		public bool IgnoreUnreadPosts;
		public bool IgnoreFlaggedPosts;
		public bool ArchivePosts;
		/// <summary>
		/// Read only when ArchivePosts is true.
		/// </summary>
		public string ArchiveFile;

		public CleanupOptionsObj()
		{
		}
	}
}
