/*
 * Final wizard page: it shows a completion message, leaves only the Finish button enabled, and
 * closes the web-service log.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuabeRex.NewBlogWizard
{
	public class NGWFinish : NewBlogWizardInitPage
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public NGWFinish() : base()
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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Text = "Configuration Complete!";
			// 
			// subtitleLabel
			// 
			this.subtitleLabel.Text = "Your blog is now ready to post to";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(376, 32);
			this.label1.TabIndex = 5;
			this.label1.Text = "Congratulations!  Your blog is now configured and ready to post to using NewsGato" +
				"r Publisher!";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 112);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(376, 24);
			this.label2.TabIndex = 6;
			this.label2.Text = "To close the wizard and add your new blog, click Finish";
			// 
			// NGWFinish
			// 
			this.Controls.Add(this.label2);
			this.Controls.Add(this.headerPicture);
			this.Controls.Add(this.subtitleLabel);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.headerSeparator);
			this.Controls.Add(this.headerPanel);
			this.Controls.Add(this.label1);
			this.Name = "NGWFinish";
			this.ResumeLayout(false);

		}
		#endregion

		#region Overridables

		protected internal override bool OnSetActive()
		{
			// Only Finish is enabled, so the user can't move Back or Next from here. The log is
			// closed when this page activates, so calls logged by earlier pages are already
			// written.
			Wizard.SetWizardButtons(GarbeBex.WizardBase.WizardButton.Finish);
			if(this.WSLogger != null)
				WSLogger.CloseLogFile();

			return true;
		}

		#endregion
	}
}
