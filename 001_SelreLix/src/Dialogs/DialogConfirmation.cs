/*
 * Builds a confirmation dialog at run time: SetConfirmationDialog fills in the title and message
 * text, shows the matching system icon and creates one button per DialogResult for the chosen
 * MessageBoxButtons value. It must be called before the dialog is shown. Each button closes the
 * form with its own DialogResult, and DontShowAgain reads the checkbox afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.Dialogs
{
	/// <summary>
	/// A message box with a "don't show this again" box. SetConfirmationDialog picks the title,
	/// text, buttons and icon; ShowDialog returns the button pressed; read DontShowAgain after.
	/// </summary>
	public class DialogConfirmation : GlobalizedForm
	{
		private System.Windows.Forms.PictureBox pbIcon;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.CheckBox chkDontShowAgain;
		private System.Windows.Forms.FlowLayoutPanel pnlButtons;

		public DialogConfirmation()
		{
			InitializeComponent();
		}

		public bool DontShowAgain
		{
			get { return chkDontShowAgain.Checked; }
		}

		/// <summary>
		/// titleKey and msgKey are string keys of this dialog; args fill the message's {0}...
		/// </summary>
		public void SetConfirmationDialog(string titleKey, string msgKey, MessageBoxButtons buttons, MessageBoxIcon icon, params object[] args)
		{
			this.Text = _S(titleKey);
			lblMessage.Text = _S(msgKey, args);
			// MessageBoxIcon.Error and Stop share Hand's value, Warning shares Exclamation's and
			// Information shares Asterisk's, so those cases are covered too; None leaves the
			// picture box empty.
			switch (icon)
			{
				case MessageBoxIcon.Question: pbIcon.Image = SystemIcons.Question.ToBitmap(); break;
				case MessageBoxIcon.Exclamation: pbIcon.Image = SystemIcons.Exclamation.ToBitmap(); break;
				case MessageBoxIcon.Hand: pbIcon.Image = SystemIcons.Hand.ToBitmap(); break;
				case MessageBoxIcon.Asterisk: pbIcon.Image = SystemIcons.Asterisk.ToBitmap(); break;
			}

			DialogResult[] results;
			switch (buttons)
			{
				case MessageBoxButtons.OKCancel: results = new DialogResult[] { DialogResult.OK, DialogResult.Cancel }; break;
				case MessageBoxButtons.YesNo: results = new DialogResult[] { DialogResult.Yes, DialogResult.No }; break;
				case MessageBoxButtons.YesNoCancel: results = new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
				case MessageBoxButtons.RetryCancel: results = new DialogResult[] { DialogResult.Retry, DialogResult.Cancel }; break;
				case MessageBoxButtons.AbortRetryIgnore: results = new DialogResult[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
				// MessageBoxButtons.OK, and any value not listed, gives a single OK button.
				default: results = new DialogResult[] { DialogResult.OK }; break;
			}

			// The panel flows right to left, so the buttons are added last first.
			pnlButtons.Controls.Clear();
			for (int i = results.Length - 1; i >= 0; i--)
			{
				Button btn = new Button();
				btn.Name = "btn" + results[i];
				// The caption is the enum name, such as "Yes" or "Retry".
				btn.Text = results[i].ToString();
				btn.DialogResult = results[i];
				pnlButtons.Controls.Add(btn);
				// When both Cancel and No are present, No is added after Cancel and ends up as the
				// Escape button.
				if (results[i] == DialogResult.Cancel || results[i] == DialogResult.No)
					this.CancelButton = btn;
			}
			// The last button added is results[0], so Enter presses the first button. For
			// YesNoCancel the adds go Cancel, No, Yes, and Controls[2] is Yes.
			this.AcceptButton = (Button)pnlButtons.Controls[results.Length - 1];
		}

		private void InitializeComponent()
		{
			this.pbIcon = new System.Windows.Forms.PictureBox();
			this.lblMessage = new System.Windows.Forms.Label();
			this.chkDontShowAgain = new System.Windows.Forms.CheckBox();
			this.pnlButtons = new System.Windows.Forms.FlowLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
			this.SuspendLayout();
			this.pbIcon.Location = new System.Drawing.Point(12, 12);
			this.pbIcon.Name = "pbIcon";
			this.pbIcon.Size = new System.Drawing.Size(32, 32);
			this.pbIcon.TabStop = false;
			this.lblMessage.Location = new System.Drawing.Point(54, 12);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(318, 64);
			this.chkDontShowAgain.Location = new System.Drawing.Point(12, 84);
			this.chkDontShowAgain.Name = "chkDontShowAgain";
			this.chkDontShowAgain.Size = new System.Drawing.Size(360, 20);
			this.chkDontShowAgain.Text = "Don't show this message again";
			this.pnlButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.pnlButtons.Location = new System.Drawing.Point(12, 110);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(360, 30);
			this.ClientSize = new System.Drawing.Size(384, 148);
			this.Controls.Add(this.pbIcon);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.chkDontShowAgain);
			this.Controls.Add(this.pnlButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogConfirmation";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "GarbeBex Inbox";
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
