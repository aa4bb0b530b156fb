/*
 * Small modal prompt offering Post (DialogResult Yes) or Save (DialogResult No). Before closing on
 * Save, it may show a one-time explanatory message that the user can turn off through the
 * ShowAgainDialog checkbox, which clears ConfigInfo.MsgShowSavePostInfo.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace SelreLix
{
    public class PostSavePrompt : GlobalizedForm
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnPost;
        private System.Windows.Forms.Button btnSave;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public PostSavePrompt()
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
            if( disposing )
            {
                if(components != null)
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
            this.label1 = new System.Windows.Forms.Label();
            this.btnPost = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(256, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "[label1]";
            // 
            // btnPost
            // 
            this.btnPost.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnPost.Location = new System.Drawing.Point(67, 72);
            this.btnPost.Name = "btnPost";
            this.btnPost.TabIndex = 1;
            this.btnPost.Text = "[btnPost]";
            // 
            // btnSave
            // 
            this.btnSave.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnSave.Location = new System.Drawing.Point(147, 72);
            this.btnSave.Name = "btnSave";
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "[btnSave]";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // PostSavePrompt
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(288, 104);
            this.Controls.Add(this.btnPost);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PostSavePrompt";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "[Title]";
            this.Load += new System.EventHandler(this.PostSavePrompt_Load);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Brings the prompt to the foreground when it opens.
        /// </summary>
        private void PostSavePrompt_Load(object sender, System.EventArgs e)
        {
            Activate();
        }

        /// <summary>
        /// The button's DialogResult of No closes the prompt once this handler returns, so the info
        /// dialog is shown first, owned by this form. Choosing "do not show again" clears the
        /// setting, and later saves skip the message.
        /// </summary>
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            if (ConfigInfo.MsgShowSavePostInfo)
            {
                ShowAgainDialog showAgainDialog = new ShowAgainDialog();
                showAgainDialog.Message = _S("SaveInfo");
                showAgainDialog.ShowDialog(this);
                if (showAgainDialog.DoNotShowAgain)
                {
                    ConfigInfo.MsgShowSavePostInfo = false;
                }
            }
        }
    }
}
