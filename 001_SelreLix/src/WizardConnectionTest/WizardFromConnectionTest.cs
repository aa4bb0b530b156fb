/*
 * Builds a two-page connection test wizard: a start page followed by a worker page that receives
 * the caller's Connect object. The form only sets its size and hosts these pages.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelreLix.WizardBase;

namespace SelreLix.WizardConnectionTest
{
	public class WizardFromConnectionTest : WizardForm
	{
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Only the worker page gets inboxConnect; the start page is created without it.
        /// </summary>
        public WizardFromConnectionTest(Connect inboxConnect)
		{
			InitializeComponent();

			Controls.AddRange(new Control[]{
												new wpConnectionTestStart(),
												new wpConnectionTestWorker(inboxConnect)
											});	
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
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
			// WizardFromConnectionTest
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(498, 354);
			this.Name = "WizardFromConnectionTest";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
