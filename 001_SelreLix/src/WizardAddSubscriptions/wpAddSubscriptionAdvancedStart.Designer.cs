namespace SelreLix.WizardAddSubscriptions
{
	partial class wpAddSubscriptionAdvancedStart
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
		#region Component
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblAddSubsStart = new System.Windows.Forms.Label();
            this.rbEnterAddress = new System.Windows.Forms.RadioButton();
            this.rbImport = new System.Windows.Forms.RadioButton();
            this.rbNNTPFeed = new System.Windows.Forms.RadioButton();
            this.rbNGSmartFeed = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Size = new System.Drawing.Size(292, 23);
            this.titleLabel.Text = "Add Subscriptions - Advanced";
            // 
            // lblAddSubsStart
            // 
            this.lblAddSubsStart.Location = new System.Drawing.Point(88, 50);
            this.lblAddSubsStart.Name = "lblAddSubsStart";
            this.lblAddSubsStart.Size = new System.Drawing.Size(292, 51);
            this.lblAddSubsStart.TabIndex = 2;
            this.lblAddSubsStart.Text = "This wizard will help you add subscriptions to feeds.  There are a few different" +
                " ways to do this - which way would you like to use?";
            // 
            // rbEnterAddress
            // 
            this.rbEnterAddress.AccessibleDescription = "";
            this.rbEnterAddress.AutoSize = true;
            this.rbEnterAddress.Checked = true;
            this.rbEnterAddress.Location = new System.Drawing.Point(91, 104);
            this.rbEnterAddress.Name = "rbEnterAddress";
            this.rbEnterAddress.Size = new System.Drawing.Size(227, 17);
            this.rbEnterAddress.TabIndex = 3;
            this.rbEnterAddress.Text = "I\'ll enter the address of the website or feed.";
            this.rbEnterAddress.UseVisualStyleBackColor = true;
            // 
            // rbImport
            // 
            this.rbImport.AutoSize = true;
            this.rbImport.Location = new System.Drawing.Point(91, 173);
            this.rbImport.Name = "rbImport";
            this.rbImport.Size = new System.Drawing.Size(126, 17);
            this.rbImport.TabIndex = 7;
            this.rbImport.Text = "I want to import feeds";
            this.rbImport.UseVisualStyleBackColor = true;
            // 
            // rbNNTPFeed
            // 
            this.rbNNTPFeed.AutoSize = true;
            this.rbNNTPFeed.Location = new System.Drawing.Point(91, 150);
            this.rbNNTPFeed.Name = "rbNNTPFeed";
            this.rbNNTPFeed.Size = new System.Drawing.Size(260, 17);
            this.rbNNTPFeed.TabIndex = 8;
            this.rbNNTPFeed.Text = "I want to create a feed from an NNTP Newsgroup";
            this.rbNNTPFeed.UseVisualStyleBackColor = true;
            // 
            // rbNGSmartFeed
            // 
            this.rbNGSmartFeed.AccessibleDescription = "";
            this.rbNGSmartFeed.AutoSize = true;
            this.rbNGSmartFeed.Location = new System.Drawing.Point(91, 127);
            this.rbNGSmartFeed.Name = "rbNGSmartFeed";
            this.rbNGSmartFeed.Size = new System.Drawing.Size(218, 17);
            this.rbNGSmartFeed.TabIndex = 9;
            this.rbNGSmartFeed.Text = "I want to create a GarbeBex Smart feed";
            this.rbNGSmartFeed.UseVisualStyleBackColor = true;
            // 
            // wpAddSubscriptionAdvancedStart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.rbNGSmartFeed);
            this.Controls.Add(this.rbImport);
            this.Controls.Add(this.rbEnterAddress);
            this.Controls.Add(this.rbNNTPFeed);
            this.Controls.Add(this.lblAddSubsStart);
            this.Name = "wpAddSubscriptionAdvancedStart";
            this.Controls.SetChildIndex(this.lblAddSubsStart, 0);
            this.Controls.SetChildIndex(this.watermarkPicture, 0);
            this.Controls.SetChildIndex(this.titleLabel, 0);
            this.Controls.SetChildIndex(this.rbNNTPFeed, 0);
            this.Controls.SetChildIndex(this.rbEnterAddress, 0);
            this.Controls.SetChildIndex(this.rbImport, 0);
            this.Controls.SetChildIndex(this.rbNGSmartFeed, 0);
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.Label lblAddSubsStart;
        private System.Windows.Forms.RadioButton rbEnterAddress;
        private System.Windows.Forms.RadioButton rbImport;
        private System.Windows.Forms.RadioButton rbNNTPFeed;
        private System.Windows.Forms.RadioButton rbNGSmartFeed;
	}
}
