/*
 * Provides the wizard page that asks for a search keyword. On activation it fills the box from the
 * wizard's SearchTerm. On Next it stores the trimmed keyword and replaces the wizard's FeedInfos
 * with whatever WebServiceManager.SearchForFeeds returns. It then always names the results page as
 * the next page.
 */
using System.Windows.Forms;

namespace SelreLix.WizardAddSubscriptions
{
	public class wpAddSubscriptionSearchForFeeds : SelreLix.WizardBase.ExtWizardPage
	{
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblEnterKeyword;
        private System.Windows.Forms.TextBox txtKeyword;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The container is disposed only when disposing is true and the container exists.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing ); 
        }

		private void InitializeComponent()
		{
            this.lblEnterKeyword = new System.Windows.Forms.Label();
            this.txtKeyword = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Size = new System.Drawing.Size(292, 24);
            this.titleLabel.Text = "Search for Feeds";
            // 
            // lblEnterKeyword
            // 
            this.lblEnterKeyword.AutoSize = true;
            this.lblEnterKeyword.Location = new System.Drawing.Point(88, 56);
            this.lblEnterKeyword.Name = "lblEnterKeyword";
            this.lblEnterKeyword.Size = new System.Drawing.Size(228, 13);
            this.lblEnterKeyword.TabIndex = 2;
            this.lblEnterKeyword.Text = "Enter the keyword you would like to search on:";
            // 
            // txtKeyword
            // 
            this.txtKeyword.Location = new System.Drawing.Point(91, 75);
            this.txtKeyword.Name = "txtKeyword";
            this.txtKeyword.Size = new System.Drawing.Size(289, 20);
            this.txtKeyword.TabIndex = 3;
            // 
            // wpAddSubscriptionSearchForFeeds
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.txtKeyword);
            this.Controls.Add(this.lblEnterKeyword);
            this.Name = "wpAddSubscriptionSearchForFeeds";
            this.Controls.SetChildIndex(this.lblEnterKeyword, 0);
            this.Controls.SetChildIndex(this.watermarkPicture, 0);
            this.Controls.SetChildIndex(this.titleLabel, 0);
            this.Controls.SetChildIndex(this.txtKeyword, 0);
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        #endregion

        }
        public wpAddSubscriptionSearchForFeeds()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The box is filled only when it is empty, so text the user has already typed is kept when
		/// the page is shown again.
		/// </summary>
		protected internal override bool OnSetActive()
		{
			// Call the base implementation		
			if (!base.OnSetActive()) return false;			
			// terms typed in the toolbar's search box
			if (txtKeyword.Text.Length == 0 && ((WizardFormAddSubscriptions)Wizard).SearchTerm != null)
				txtKeyword.Text = ((WizardFormAddSubscriptions)Wizard).SearchTerm;

			// Set the wizard buttons
			Wizard.SetWizardButtons(SelreLix.WizardBase.WizardButton.Back | SelreLix.WizardBase.WizardButton.Next);

			return true;
		}

		/// <summary>
		/// Stores the keyword and fills the results with the feeds the search service finds. When
		/// the search fails the results page still opens, where a search feed can be made.
		/// </summary>
		protected internal override string OnWizardNext()
		{
			WizardFormAddSubscriptions form = (WizardFormAddSubscriptions)Wizard;
			// A keyword made only of spaces counts as empty. The page returns null instead of a
			// page name.
			if (txtKeyword.Text.Trim().Length == 0)
			{
				MsgBox("EnterKeyword", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}
			form.SearchTerm = txtKeyword.Text.Trim();
			// The list is cleared before the search, so a failure or a null result leaves it empty
			// rather than holding old results.
			form.FeedInfos.Clear();

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				SelreLix.FindFeedsService.FeedInfo[] found = WebServiceManager.SearchForFeeds(form.SearchTerm);
				if (found != null)
					form.FeedInfos.AddRange(found);
			}
			catch (System.Exception ex)
			{
				SelreLix.Util.Logger.Error("wpAddSubscriptionSearchForFeeds.OnWizardNext: ", ex);
				// The trimmed keyword is passed as a format argument to the warning text, and then
				// control continues to the results page.
				MsgBox("SearchFailed", MessageBoxButtons.OK, MessageBoxIcon.Warning, form.SearchTerm);
			}
			finally
			{
				// The cursor is reset in finally, so it comes back even when the search throws.
				Cursor.Current = Cursors.Default;
			}

			return "wpAddSubscriptionSearchResults";
		}
    }
}
