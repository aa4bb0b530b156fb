/*
 * Modal options dialog for the news page. On load it copies the ConfigInfo settings into two
 * checkboxes, a post-count spinner and three radio buttons. It writes them back only from the OK
 * button's Click handler, so Cancel closes the dialog without saving anything.
 */
namespace SelreLix.Dialogs.Options
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class DialogNewsPageOptions : GlobalizedForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.PictureBox pictureBox10;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.Label lblNewsPage;
		private System.Windows.Forms.NumericUpDown numPosts;
		private System.Windows.Forms.Label lblNumPosts;
		private System.Windows.Forms.CheckBox chkAutoRefresh;
		private System.Windows.Forms.CheckBox chkShowSideBar;
		private System.Windows.Forms.RadioButton rbHeadlines;
		private System.Windows.Forms.RadioButton rbSummaries;
		private System.Windows.Forms.RadioButton rbFullPosts;
		private System.Windows.Forms.GroupBox gbPostOptions;
		private System.Windows.Forms.GroupBox gbGeneral;

		private Connect inboxConnect;


		#region Dispose()
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null ) 
				components.Dispose();
				
			base.Dispose( disposing );
		}
		#endregion
		#region InitializeComponent()
		private void InitializeComponent() 
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogNewsPageOptions));
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.gbPostOptions = new System.Windows.Forms.GroupBox();
			this.lblNumPosts = new System.Windows.Forms.Label();
			this.numPosts = new System.Windows.Forms.NumericUpDown();
			this.rbHeadlines = new System.Windows.Forms.RadioButton();
			this.rbFullPosts = new System.Windows.Forms.RadioButton();
			this.rbSummaries = new System.Windows.Forms.RadioButton();
			this.gbGeneral = new System.Windows.Forms.GroupBox();
			this.chkShowSideBar = new System.Windows.Forms.CheckBox();
			this.chkAutoRefresh = new System.Windows.Forms.CheckBox();
			this.pictureBox10 = new System.Windows.Forms.PictureBox();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.lblNewsPage = new System.Windows.Forms.Label();
			this.panel2.SuspendLayout();
			this.gbPostOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numPosts)).BeginInit();
			this.gbGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox10)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(252, 217);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(333, 217);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.gbPostOptions);
			this.panel2.Controls.Add(this.gbGeneral);
			this.panel2.Controls.Add(this.pictureBox10);
			this.panel2.Controls.Add(this.pictureBox4);
			this.panel2.Controls.Add(this.lblNewsPage);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(420, 213);
			this.panel2.TabIndex = 15;
			// 
			// gbPostOptions
			// 
			this.gbPostOptions.Controls.Add(this.lblNumPosts);
			this.gbPostOptions.Controls.Add(this.numPosts);
			this.gbPostOptions.Controls.Add(this.rbHeadlines);
			this.gbPostOptions.Controls.Add(this.rbFullPosts);
			this.gbPostOptions.Controls.Add(this.rbSummaries);
			this.gbPostOptions.Location = new System.Drawing.Point(59, 93);
			this.gbPostOptions.Name = "gbPostOptions";
			this.gbPostOptions.Size = new System.Drawing.Size(354, 114);
			this.gbPostOptions.TabIndex = 16;
			this.gbPostOptions.TabStop = false;
			this.gbPostOptions.Text = "Post Options";
			// 
			// lblNumPosts
			// 
			this.lblNumPosts.AutoSize = true;
			this.lblNumPosts.Location = new System.Drawing.Point(7, 21);
			this.lblNumPosts.Name = "lblNumPosts";
			this.lblNumPosts.Size = new System.Drawing.Size(137, 13);
			this.lblNumPosts.TabIndex = 11;
			this.lblNumPosts.Text = "Number of posts to display: ";
			// 
			// numPosts
			// 
			this.numPosts.Location = new System.Drawing.Point(155, 19);
			this.numPosts.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.numPosts.Name = "numPosts";
			this.numPosts.Size = new System.Drawing.Size(43, 20);
			this.numPosts.TabIndex = 8;
			this.numPosts.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			// 
			// rbHeadlines
			// 
			this.rbHeadlines.AutoSize = true;
			this.rbHeadlines.Location = new System.Drawing.Point(10, 89);
			this.rbHeadlines.Name = "rbHeadlines";
			this.rbHeadlines.Size = new System.Drawing.Size(102, 17);
			this.rbHeadlines.TabIndex = 14;
			this.rbHeadlines.TabStop = true;
			this.rbHeadlines.Text = "Show Headlines";
			this.rbHeadlines.UseVisualStyleBackColor = true;
			// 
			// rbFullPosts
			// 
			this.rbFullPosts.AutoSize = true;
			this.rbFullPosts.Location = new System.Drawing.Point(10, 43);
			this.rbFullPosts.Name = "rbFullPosts";
			this.rbFullPosts.Size = new System.Drawing.Size(100, 17);
			this.rbFullPosts.TabIndex = 12;
			this.rbFullPosts.TabStop = true;
			this.rbFullPosts.Text = "Show Full Posts";
			this.rbFullPosts.UseVisualStyleBackColor = true;
			// 
			// rbSummaries
			// 
			this.rbSummaries.AutoSize = true;
			this.rbSummaries.Location = new System.Drawing.Point(10, 66);
			this.rbSummaries.Name = "rbSummaries";
			this.rbSummaries.Size = new System.Drawing.Size(106, 17);
			this.rbSummaries.TabIndex = 13;
			this.rbSummaries.TabStop = true;
			this.rbSummaries.Text = "Show Summaries";
			this.rbSummaries.UseVisualStyleBackColor = true;
			// 
			// gbGeneral
			// 
			this.gbGeneral.Controls.Add(this.chkShowSideBar);
			this.gbGeneral.Controls.Add(this.chkAutoRefresh);
			this.gbGeneral.Location = new System.Drawing.Point(59, 18);
			this.gbGeneral.Name = "gbGeneral";
			this.gbGeneral.Size = new System.Drawing.Size(354, 69);
			this.gbGeneral.TabIndex = 15;
			this.gbGeneral.TabStop = false;
			this.gbGeneral.Text = "General Options";
			// 
			// chkShowSideBar
			// 
			this.chkShowSideBar.AutoSize = true;
			this.chkShowSideBar.Location = new System.Drawing.Point(10, 20);
			this.chkShowSideBar.Name = "chkShowSideBar";
			this.chkShowSideBar.Size = new System.Drawing.Size(90, 17);
			this.chkShowSideBar.TabIndex = 9;
			this.chkShowSideBar.Text = "Show sidebar";
			this.chkShowSideBar.UseVisualStyleBackColor = true;
			// 
			// chkAutoRefresh
			// 
			this.chkAutoRefresh.AutoSize = true;
			this.chkAutoRefresh.Location = new System.Drawing.Point(10, 43);
			this.chkAutoRefresh.Name = "chkAutoRefresh";
			this.chkAutoRefresh.Size = new System.Drawing.Size(321, 17);
			this.chkAutoRefresh.TabIndex = 10;
			this.chkAutoRefresh.Text = "Automatically refresh when marking all posts as read or deleted";
			this.chkAutoRefresh.UseVisualStyleBackColor = true;
			// 
			// pictureBox10
			// 
			this.pictureBox10.BackColor = System.Drawing.Color.DarkGray;
			this.pictureBox10.Location = new System.Drawing.Point(69, 12);
			this.pictureBox10.Name = "pictureBox10";
			this.pictureBox10.Size = new System.Drawing.Size(344, 1);
			this.pictureBox10.TabIndex = 6;
			this.pictureBox10.TabStop = false;
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
			this.pictureBox4.Location = new System.Drawing.Point(18, 25);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(32, 32);
			this.pictureBox4.TabIndex = 5;
			this.pictureBox4.TabStop = false;
			// 
			// lblNewsPage
			// 
			this.lblNewsPage.AutoSize = true;
			this.lblNewsPage.Location = new System.Drawing.Point(5, 5);
			this.lblNewsPage.Name = "lblNewsPage";
			this.lblNewsPage.Size = new System.Drawing.Size(59, 13);
			this.lblNewsPage.TabIndex = 4;
			this.lblNewsPage.Text = "NewsPage";
			// 
			// DialogNewsPageOptions
			// 
			this.ClientSize = new System.Drawing.Size(420, 252);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogNewsPageOptions";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "NewsPage Options";
			this.Load += new System.EventHandler(this.DialogNewsPageOptions_Load);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.gbPostOptions.ResumeLayout(false);
			this.gbPostOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numPosts)).EndInit();
			this.gbGeneral.ResumeLayout(false);
			this.gbGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox10)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="inboxConnect">Outlook Plugin Integration</param>
		public DialogNewsPageOptions(Connect inboxConnect)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.inboxConnect = inboxConnect;
		}

		private void DialogNewsPageOptions_Load(object sender, System.EventArgs e)
		{
			chkAutoRefresh.Checked = ConfigInfo.AutoRefreshNewsPage;
			chkShowSideBar.Checked = ConfigInfo.NewsPageShowSidebar;
			// NumericUpDown throws ArgumentOutOfRangeException when the stored count is below its
			// Minimum of 2 or above its Maximum, which is left at the default of 100.
			numPosts.Value = ConfigInfo.NewsPagePosts;

			// Any stored value other than 1 or 2 selects headlines, including 0 and out-of-range
			// values such as 5.
			switch (ConfigInfo.NewsPageExcerpts)
			{
				default:
					rbHeadlines.Checked = true;
					break;
				case 1:
					rbSummaries.Checked = true;
					break;
				case 2:
					rbFullPosts.Checked = true;
					break;
			}
		}

		/// <summary>
		/// Runs before the form closes, because btnOk's DialogResult is OK.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			ConfigInfo.AutoRefreshNewsPage = chkAutoRefresh.Checked;
			ConfigInfo.NewsPageShowSidebar = chkShowSideBar.Checked;
			// The spinner shows no decimal places, so rounding only converts the decimal to a
			// whole number before the int cast.
			ConfigInfo.NewsPagePosts = (int)Math.Round(numPosts.Value);

			// Uses the same 0/1/2 mapping as the load switch. If no radio button is checked,
			// NewsPageExcerpts keeps its old value.
			if (rbHeadlines.Checked)
			{
				ConfigInfo.NewsPageExcerpts = 0;
			}
			else
					if (rbSummaries.Checked)
			{
				ConfigInfo.NewsPageExcerpts = 1;
			}
			else
					if (rbFullPosts.Checked)
			{
				ConfigInfo.NewsPageExcerpts = 2;
			}
		}
	}
}
