/*
 * Opens the wizard with a choice of two paths. Next goes to the keyword search page or to the
 * advanced page, depending on which radio button is ticked.
 */
using System.Windows.Forms;
using SelreLix.WizardBase;

namespace SelreLix.WizardAddSubscriptions
{
	/// <summary>
	/// First page of the Add Subscriptions wizard: search for feeds, or the advanced ways.
	/// </summary>
	public class wpAddSubscriptionStart : ExtWizardPage
	{
		private System.Windows.Forms.Label lblAddSubsStart;
		private System.Windows.Forms.RadioButton rbSearch;
		private System.Windows.Forms.RadioButton rbAdvanced;

		public wpAddSubscriptionStart()
		{
			InitializeComponent();
		}

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			Wizard.SetWizardButtons(WizardButton.Next);

			return true;
		}

		protected internal override string OnWizardNext()
		{
			// Search is ticked at first, so Next goes to the search page unless the user changes
			// it.
			return rbSearch.Checked ? "wpAddSubscriptionSearchForFeeds" : "wpAddSubscriptionAdvancedStart";
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblAddSubsStart = new System.Windows.Forms.Label();
			this.rbSearch = new System.Windows.Forms.RadioButton();
			this.rbAdvanced = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(292, 23);
			this.titleLabel.Text = "Add Subscriptions";
			// 
			// lblAddSubsStart
			// 
			this.lblAddSubsStart.Location = new System.Drawing.Point(88, 50);
			this.lblAddSubsStart.Name = "lblAddSubsStart";
			this.lblAddSubsStart.Size = new System.Drawing.Size(292, 40);
			this.lblAddSubsStart.TabIndex = 2;
			this.lblAddSubsStart.Text = "This wizard will help you add subscriptions to feeds. How would you like to find them?";
			// 
			// rbSearch
			// 
			this.rbSearch.AutoSize = true;
			this.rbSearch.Checked = true;
			this.rbSearch.Location = new System.Drawing.Point(91, 100);
			this.rbSearch.Name = "rbSearch";
			this.rbSearch.TabIndex = 3;
			this.rbSearch.TabStop = true;
			this.rbSearch.Text = "Search for feeds by keyword";
			// 
			// rbAdvanced
			// 
			this.rbAdvanced.AutoSize = true;
			this.rbAdvanced.Location = new System.Drawing.Point(91, 125);
			this.rbAdvanced.Name = "rbAdvanced";
			this.rbAdvanced.TabIndex = 4;
			this.rbAdvanced.Text = "Other ways (address, OPML import, smart feed, newsgroup)";
			// 
			// wpAddSubscriptionStart
			// 
			this.Controls.Add(this.rbAdvanced);
			this.Controls.Add(this.rbSearch);
			this.Controls.Add(this.lblAddSubsStart);
			this.Name = "wpAddSubscriptionStart";
			this.Controls.SetChildIndex(this.lblAddSubsStart, 0);
			this.Controls.SetChildIndex(this.rbSearch, 0);
			this.Controls.SetChildIndex(this.rbAdvanced, 0);
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
