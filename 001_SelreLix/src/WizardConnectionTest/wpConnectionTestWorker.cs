/*
 * Shows the connection test running and its outcome. OnSetActive clears earlier output, locks
 * every button and starts the suite on a worker thread. The suite passes each line to
 * UpdateTestResults and ends with TestingComplete. That method shows pass or fail, logs any
 * exception the suite caught, and enables Back and Finish. A new suite is built on each
 * activation, so going Back and returning runs the tests again.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace SelreLix.WizardConnectionTest {
	/// <summary>
	/// Runs the connection test suite on a worker thread and shows each result line as it comes;
	/// failure lines are shown in red.
	/// </summary>
	public class wpConnectionTestWorker : SelreLix.WizardBase.ExtWizardPage {
		private Connect inboxConnect;
		private ConnectionTestSuite testSuite;
		private System.Windows.Forms.RichTextBox rtbResults;
		private System.Windows.Forms.Label lblResult;

		public wpConnectionTestWorker(Connect inboxConnect) {
			this.inboxConnect = inboxConnect;
			InitializeComponent();
		}

		protected internal override bool OnSetActive() {
			if (!base.OnSetActive()) {
				return false;
			}

			// Nothing can be pressed while the tests run; completion enables Back and Finish.
			Wizard.SetWizardButtons(SelreLix.WizardBase.WizardButton.DisabledFinish | SelreLix.WizardBase.WizardButton.DisabledCancel);
			rtbResults.Clear();
			lblResult.Text = "";

			// The wizard form, whose window exists already: this page gets its own only when shown.
			testSuite = new ConnectionTestSuite(Wizard,
				new UpdateConnectionTestResultsDelegate(UpdateTestResults),
				new ConnectionTestingCompleteDelegate(TestingComplete));
			// IsBackground lets the process exit even if a test is still running.
			Thread worker = new Thread(new ThreadStart(testSuite.RunTests));
			worker.IsBackground = true;
			worker.Start();

			return true;
		}

		private void UpdateTestResults(string results, bool logAsError) {
			// Moving the caret to the end first makes the colour apply only to the text appended
			// next.
			rtbResults.SelectionStart = rtbResults.TextLength;
			rtbResults.SelectionColor = logAsError ? Color.Red : rtbResults.ForeColor;
			rtbResults.AppendText(results);
		}

		private void TestingComplete(bool success) {
			lblResult.Text = success ? _S("TestsPassed") : _S("TestsFailed");
			if (testSuite.ExceptionCaught != null) {
				SelreLix.Util.Logger.Error("wpConnectionTestWorker: ", testSuite.ExceptionCaught);
			}
			Wizard.SetWizardButtons(SelreLix.WizardBase.WizardButton.Back | SelreLix.WizardBase.WizardButton.Finish);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.rtbResults = new System.Windows.Forms.RichTextBox();
			this.lblResult = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(327, 23);
			this.titleLabel.Text = "Testing your connection";
			// 
			// rtbResults
			// 
			this.rtbResults.Location = new System.Drawing.Point(91, 45);
			this.rtbResults.Name = "rtbResults";
			this.rtbResults.ReadOnly = true;
			this.rtbResults.Size = new System.Drawing.Size(387, 210);
			this.rtbResults.TabIndex = 2;
			this.rtbResults.Text = "";
			// 
			// lblResult
			// 
			this.lblResult.Location = new System.Drawing.Point(88, 262);
			this.lblResult.Name = "lblResult";
			this.lblResult.Size = new System.Drawing.Size(390, 45);
			this.lblResult.TabIndex = 3;
			// 
			// wpConnectionTestWorker
			// 
			this.Controls.Add(this.lblResult);
			this.Controls.Add(this.rtbResults);
			this.Name = "wpConnectionTestWorker";
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
