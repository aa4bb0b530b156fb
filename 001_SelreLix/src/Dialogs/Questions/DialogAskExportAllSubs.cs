/*
 * Asks which subscriptions to export and has no logic of its own. The caller reads DialogResult:
 * OK means all subscriptions and Yes means checked ones only. Closing the window without a button
 * gives Cancel.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelreLix.Properties;

namespace SelreLix.Dialogs.Questions
{
	public class DialogAskExportAllSubs : GlobalizedForm
	{
		private IContainer components;
		private Button btnAllSubs;
		private Button btnCheckedSubs;
		private Label lblExportAll;
		private PictureBox pictureBox1;

		public DialogAskExportAllSubs()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// InitializeComponent never assigns components, so this null check is needed.
			if( disposing && components != null )
				components.Dispose();

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.btnAllSubs = new System.Windows.Forms.Button();
            this.btnCheckedSubs = new System.Windows.Forms.Button();
            this.lblExportAll = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnAllSubs
            // 
            this.btnAllSubs.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnAllSubs.Location = new System.Drawing.Point(11, 48);
            this.btnAllSubs.Name = "btnAllSubs";
            this.btnAllSubs.Size = new System.Drawing.Size(160, 23);
            this.btnAllSubs.TabIndex = 0;
            this.btnAllSubs.Text = "All Subscriptions";
            this.btnAllSubs.UseVisualStyleBackColor = true;
            // 
            // btnCheckedSubs
            // 
            this.btnCheckedSubs.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnCheckedSubs.Location = new System.Drawing.Point(177, 48);
            this.btnCheckedSubs.Name = "btnCheckedSubs";
            this.btnCheckedSubs.Size = new System.Drawing.Size(160, 23);
            this.btnCheckedSubs.TabIndex = 1;
            this.btnCheckedSubs.Text = "Checked Subscriptions Only";
            this.btnCheckedSubs.UseVisualStyleBackColor = true;
            // 
            // lblExportAll
            // 
            this.lblExportAll.Location = new System.Drawing.Point(50, 8);
            this.lblExportAll.Name = "lblExportAll";
            this.lblExportAll.Size = new System.Drawing.Size(287, 31);
            this.lblExportAll.TabIndex = 11;
            this.lblExportAll.Text = "Would you like to export all of your subscriptions or only those that are checked?";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::SelreLix.Properties.Resources.question;
            this.pictureBox1.Location = new System.Drawing.Point(12, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 12;
            this.pictureBox1.TabStop = false;
            // 
            // DialogAskExportAllSubs
            // 
            this.ClientSize = new System.Drawing.Size(348, 81);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblExportAll);
            this.Controls.Add(this.btnAllSubs);
            this.Controls.Add(this.btnCheckedSubs);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogAskExportAllSubs";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Export All Subscriptions?";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
