/*
 * Shows a question built from one subscription's title. Delete answers Yes and Remove answers No,
 * and Enter and Escape both choose Remove. The apply-to-all box is shown only when the caller says
 * several subscriptions are being handled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.Dialogs.Questions
{
	/// <summary>
	/// Asked when a synchronized subscription stops being synchronized: Yes deletes it from the
	/// GarbeBex Online account, No only removes it from this computer's location. With several
	/// subscriptions, ApplyToAllSubscriptions tells the caller to reuse the answer.
	/// </summary>
	public class DialogAskDeleteOrRemoveSub : GlobalizedForm
	{
		private System.Windows.Forms.Label lblQuestion;
		private System.Windows.Forms.CheckBox chkApplyToAll;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnRemove;
		private string subTitle;
		private bool multiple;

		public DialogAskDeleteOrRemoveSub(string subTitle, bool multiple)
		{
			InitializeComponent();
			this.subTitle = subTitle;
			this.multiple = multiple;
			chkApplyToAll.Visible = multiple;
		}

		public bool ApplyToAllSubscriptions
		{
			// With a single subscription the box is hidden, so a checked state is never reported.
			get { return multiple && chkApplyToAll.Checked; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The question text comes from the "AskDeleteOrRemove" string, filled with the title
			// given to the constructor.
			lblQuestion.Text = _S("AskDeleteOrRemove", subTitle);
		}

		private void InitializeComponent()
		{
			this.lblQuestion = new System.Windows.Forms.Label();
			this.chkApplyToAll = new System.Windows.Forms.CheckBox();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblQuestion.Location = new System.Drawing.Point(12, 12);
			this.lblQuestion.Name = "lblQuestion";
			this.lblQuestion.Size = new System.Drawing.Size(400, 64);
			this.chkApplyToAll.Location = new System.Drawing.Point(12, 84);
			this.chkApplyToAll.Name = "chkApplyToAll";
			this.chkApplyToAll.Size = new System.Drawing.Size(400, 20);
			this.chkApplyToAll.Text = "Do the same for the other subscriptions";
			this.btnDelete.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnDelete.Location = new System.Drawing.Point(92, 112);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(156, 23);
			this.btnDelete.Text = "Delete from my account";
			this.btnRemove.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnRemove.Location = new System.Drawing.Point(256, 112);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(156, 23);
			this.btnRemove.Text = "Remove from this computer";
			this.AcceptButton = this.btnRemove;
			this.CancelButton = this.btnRemove;
			this.ClientSize = new System.Drawing.Size(424, 147);
			this.Controls.Add(this.lblQuestion);
			this.Controls.Add(this.chkApplyToAll);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnRemove);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogAskDeleteOrRemoveSub";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Stop Synchronizing";
			this.ResumeLayout(false);
		}
	}
}
