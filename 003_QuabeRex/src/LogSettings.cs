/*
 * Modal dialog for a blog's log file path and for whether posts append to the log or start it
 * anew. The constructor keeps the incoming values so ChangesMade can tell whether the user altered
 * either one. OK closes only when a path is entered, while Cancel closes through its DialogResult.
 * LogFile and AlwaysAppend read the live controls, so the caller reads them after the dialog
 * closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuabeRex
{
	/// <summary>
	/// The log file of a blog and whether each post appends to it or starts it anew.
	/// </summary>
	public class LogSettings : Form
	{
		private TextBox txtLogFile;
		private RadioButton rbCreateNewLog;
		private RadioButton rbAlwaysAppend;
		/// <summary>
		/// The values passed in, kept so ChangesMade can compare against them.
		/// </summary>
		private string startLogFile;
		private bool startAlwaysAppend;

		public LogSettings(string logFile, bool alwaysAppend)
		{
			startLogFile = logFile;
			startAlwaysAppend = alwaysAppend;

			Label lblLogFile = new Label();
			lblLogFile.SetBounds(8, 12, 56, 16);
			lblLogFile.Text = "Log File:";
			txtLogFile = new TextBox();
			txtLogFile.SetBounds(64, 8, 248, 20);
			txtLogFile.Text = logFile;
			Button btnBrowse = new Button();
			btnBrowse.Text = "Browse";
			btnBrowse.SetBounds(320, 6, 75, 23);
			btnBrowse.Click += new EventHandler(btnBrowse_Click);
			rbCreateNewLog = new RadioButton();
			rbCreateNewLog.SetBounds(8, 36, 192, 24);
			rbCreateNewLog.Text = "Always create new log";
			// The two radio buttons share one container, so checking one clears the other;
			// AlwaysAppend reads only rbAlwaysAppend.
			rbCreateNewLog.Checked = !alwaysAppend;
			rbAlwaysAppend = new RadioButton();
			rbAlwaysAppend.SetBounds(8, 60, 192, 24);
			rbAlwaysAppend.Text = "Always append to log";
			rbAlwaysAppend.Checked = alwaysAppend;

			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.SetBounds(239, 92, 75, 23);
			// OK has no DialogResult, so a click alone does not close the dialog; btnOK_Click sets
			// it only after the path check. Because OK is the AcceptButton, Enter goes through the
			// same check.
			btnOK.Click += new EventHandler(btnOK_Click);
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(320, 92, 75, 23);

			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new Size(403, 124);
			this.Controls.AddRange(new Control[] { lblLogFile, txtLogFile, btnBrowse, rbCreateNewLog, rbAlwaysAppend, btnOK, btnCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Log Settings";
		}

		public bool ChangesMade
		{
			// Compares the exact text, so starting with "log.xml" and leaving "log.xml " counts as
			// a change.
			get { return LogFile != startLogFile || AlwaysAppend != startAlwaysAppend; }
		}

		public bool AlwaysAppend
		{
			get { return rbAlwaysAppend.Checked; }
		}

		public string LogFile
		{
			get { return txtLogFile.Text; }
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlgSave = new SaveFileDialog();
			// No overwrite warning, since an existing file may be chosen to append to. The dialog
			// starts at the current path, and Cancel leaves the text as it was.
			dlgSave.OverwritePrompt = false;
			dlgSave.Filter = "XML (xml) | *.xml";
			dlgSave.FileName = txtLogFile.Text;
			if (dlgSave.ShowDialog(this) == DialogResult.OK)
				txtLogFile.Text = dlgSave.FileName;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Only an empty box is rejected; whitespace passes. Returning without setting
			// DialogResult keeps the dialog open.
			if (txtLogFile.Text.Length == 0)
			{
				MessageBox.Show("Please choose a log file", "Choose Log File", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Setting DialogResult on the modal form closes it.
			this.DialogResult = DialogResult.OK;
		}
	}
}
