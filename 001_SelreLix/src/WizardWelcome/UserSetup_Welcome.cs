/*
 * Sets up a welcome wizard window. The constructor creates one WelcomeWizardOptions holding the
 * given subscription manager, applies the form's size and title, then adds five page controls in a
 * fixed order. WelcomeWizardOptions is a plain bag of fields for account details, an OPML document
 * and subscription flags.
 */
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.Net.Sockets;
using SelreLix.WizardBase;

namespace SelreLix.WizardWelcome
{
	public class WizardFormWelcome : WizardForm
	{
		public WelcomeWizardOptions welcomeWizardOptions;
		private System.ComponentModel.IContainer components = null;

		public WizardFormWelcome(SelreLix.Aggregator.SubscriptionManager inboxSubs)
		{
			// The options object and its subscription manager are filled in before any page
			// control is built or added.
			welcomeWizardOptions = new WelcomeWizardOptions();
			welcomeWizardOptions.inboxSubs = inboxSubs;

			InitializeComponent();
			// The array order decides the order in which the pages join Controls.
			this.Controls.AddRange(new Control[] {
													 new wpWelcomeStart(),
													 new wpWelcomeContactInfo(),
													 new wpWelcomeAddSubscriptions(),
													 new wpWelcomeExistingUserConfigure(),
													 new wpWelcomeFinish()
												 });
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Nothing here assigns components, so it stays null and this check skips disposal.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// WizardFormWelcome
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(498, 354);
			this.Name = "WizardFormWelcome";
			this.ShowInTaskbar = false;
			this.Text = "Welcome to GarbeBex Inbox!";
			this.ResumeLayout(false);
		}
		#endregion
	}

	public class WelcomeWizardOptions
	{
		public bool CreateAccount;
		/// <summary>
		/// UserId starts as an empty string, while the other strings start as null.
		/// </summary>
		public string UserId = "";
		public string Username;
		public string Password;
		public string EmailAddress;

		public XmlDocument MergeOpml;
		public bool SendEmailUpdates;
		public bool HasExistingSubs = false;

		public SelreLix.Aggregator.SubscriptionManager inboxSubs;
	}
}
