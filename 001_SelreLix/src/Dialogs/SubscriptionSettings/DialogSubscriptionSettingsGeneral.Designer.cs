namespace SelreLix.Dialogs.SubscriptionSettings {
	partial class DialogSubscriptionSettingsGeneral {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.chkDisplayWebpage = new System.Windows.Forms.CheckBox();
            this.chkIncludeInNewsPage = new System.Windows.Forms.CheckBox();
            this.lblMinutes = new System.Windows.Forms.Label();
            this.numUpdateInterval = new System.Windows.Forms.NumericUpDown();
            this.chkOverrideInterval = new System.Windows.Forms.CheckBox();
            this.chkTreatModifiedAsNew = new System.Windows.Forms.CheckBox();
            this.chkSynchronize = new System.Windows.Forms.CheckBox();
            this.chkCollectAttentionData = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numUpdateInterval)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(213, 153);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(132, 153);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // chkDisplayWebpage
            // 
            this.chkDisplayWebpage.AutoSize = true;
            this.chkDisplayWebpage.Location = new System.Drawing.Point(12, 104);
            this.chkDisplayWebpage.Name = "chkDisplayWebpage";
            this.chkDisplayWebpage.Size = new System.Drawing.Size(156, 17);
            this.chkDisplayWebpage.TabIndex = 13;
            this.chkDisplayWebpage.Text = "Display web page snapshot";
            this.chkDisplayWebpage.UseVisualStyleBackColor = true;
            // 
            // chkIncludeInNewsPage
            // 
            this.chkIncludeInNewsPage.AutoSize = true;
            this.chkIncludeInNewsPage.Location = new System.Drawing.Point(12, 81);
            this.chkIncludeInNewsPage.Name = "chkIncludeInNewsPage";
            this.chkIncludeInNewsPage.Size = new System.Drawing.Size(145, 17);
            this.chkIncludeInNewsPage.TabIndex = 12;
            this.chkIncludeInNewsPage.Text = "Include in the NewsPage";
            this.chkIncludeInNewsPage.UseVisualStyleBackColor = true;
            // 
            // lblMinutes
            // 
            this.lblMinutes.AutoSize = true;
            this.lblMinutes.Location = new System.Drawing.Point(223, 59);
            this.lblMinutes.Name = "lblMinutes";
            this.lblMinutes.Size = new System.Drawing.Size(43, 13);
            this.lblMinutes.TabIndex = 11;
            this.lblMinutes.Text = "minutes";
            // 
            // numUpdateInterval
            // 
            this.numUpdateInterval.Location = new System.Drawing.Point(171, 57);
            this.numUpdateInterval.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numUpdateInterval.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numUpdateInterval.Name = "numUpdateInterval";
            this.numUpdateInterval.Size = new System.Drawing.Size(46, 20);
            this.numUpdateInterval.TabIndex = 10;
            this.numUpdateInterval.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // chkOverrideInterval
            // 
            this.chkOverrideInterval.AutoSize = true;
            this.chkOverrideInterval.Location = new System.Drawing.Point(12, 58);
            this.chkOverrideInterval.Name = "chkOverrideInterval";
            this.chkOverrideInterval.Size = new System.Drawing.Size(162, 17);
            this.chkOverrideInterval.TabIndex = 9;
            this.chkOverrideInterval.Text = "Update independantly every ";
            this.chkOverrideInterval.UseVisualStyleBackColor = true;
            this.chkOverrideInterval.CheckedChanged += new System.EventHandler(this.chkOverrideInterval_CheckedChanged);
            // 
            // chkTreatModifiedAsNew
            // 
            this.chkTreatModifiedAsNew.AutoSize = true;
            this.chkTreatModifiedAsNew.Location = new System.Drawing.Point(12, 35);
            this.chkTreatModifiedAsNew.Name = "chkTreatModifiedAsNew";
            this.chkTreatModifiedAsNew.Size = new System.Drawing.Size(153, 17);
            this.chkTreatModifiedAsNew.TabIndex = 8;
            this.chkTreatModifiedAsNew.Text = "Treat modified post as new";
            this.chkTreatModifiedAsNew.UseVisualStyleBackColor = true;
            // 
            // chkSynchronize
            // 
            this.chkSynchronize.AutoSize = true;
            this.chkSynchronize.Location = new System.Drawing.Point(12, 12);
            this.chkSynchronize.Name = "chkSynchronize";
            this.chkSynchronize.Size = new System.Drawing.Size(195, 17);
            this.chkSynchronize.TabIndex = 7;
            this.chkSynchronize.Text = "Synchronize with GarbeBex Online";
            this.chkSynchronize.UseVisualStyleBackColor = true;
            this.chkSynchronize.CheckedChanged += new System.EventHandler(this.chkSynchronize_CheckedChanged);
            // 
            // chkCollectAttentionData
            // 
            this.chkCollectAttentionData.AutoSize = true;
            this.chkCollectAttentionData.Location = new System.Drawing.Point(12, 127);
            this.chkCollectAttentionData.Name = "chkCollectAttentionData";
            this.chkCollectAttentionData.Size = new System.Drawing.Size(126, 17);
            this.chkCollectAttentionData.TabIndex = 14;
            this.chkCollectAttentionData.Text = "Collect attention data";
            this.chkCollectAttentionData.UseVisualStyleBackColor = true;
            // 
            // DialogSubscriptionSettingsGeneral
            // 
            this.ClientSize = new System.Drawing.Size(300, 188);
            this.Controls.Add(this.chkCollectAttentionData);
            this.Controls.Add(this.chkDisplayWebpage);
            this.Controls.Add(this.chkIncludeInNewsPage);
            this.Controls.Add(this.lblMinutes);
            this.Controls.Add(this.numUpdateInterval);
            this.Controls.Add(this.chkOverrideInterval);
            this.Controls.Add(this.chkTreatModifiedAsNew);
            this.Controls.Add(this.chkSynchronize);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogSubscriptionSettingsGeneral";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Default Subscription Settings - General";
            this.Load += new System.EventHandler(this.DialogSubscriptionSettingsGeneral_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numUpdateInterval)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.CheckBox chkDisplayWebpage;
        private System.Windows.Forms.CheckBox chkIncludeInNewsPage;
        private System.Windows.Forms.Label lblMinutes;
        private System.Windows.Forms.NumericUpDown numUpdateInterval;
        private System.Windows.Forms.CheckBox chkOverrideInterval;
        private System.Windows.Forms.CheckBox chkTreatModifiedAsNew;
        private System.Windows.Forms.CheckBox chkSynchronize;
        private System.Windows.Forms.CheckBox chkCollectAttentionData;
	}
}
