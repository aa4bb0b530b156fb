/*
 * Shows one checkbox for each alert bit and writes the choices back into ConfigInfo.AlertOptions
 * when OK is pressed. List position i stands for alertBits[i], and the dialog works with the
 * current options value, so only these nine bits change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.Dialogs.Alerts
{
	/// <summary>
	/// Chooses which kinds of alert are shown: one box per ConfigInfo.ALERT_ bit. OK writes the
	/// nine bits into ConfigInfo.AlertOptions and leaves any other bits as they were.
	/// </summary>
	public class DialogAlertOptions : GlobalizedForm
	{
		/// <summary>
		/// The order must match the item order in InitializeComponent, since index i pairs a bit
		/// with the ith checkbox.
		/// </summary>
		private static readonly int[] alertBits = {
			ConfigInfo.ALERT_FEED_REMOVED, ConfigInfo.ALERT_FOLDER_REMOVED, ConfigInfo.ALERT_FEED_REDIRECTED,
			ConfigInfo.ALERT_FEED_RETRIEVAL_FAILED, ConfigInfo.ALERT_FEED_REMOVED_NO_UPDATES, ConfigInfo.ALERT_TEST_DRIVE_WARNING,
			ConfigInfo.ALERT_TEST_DRIVE_REMOVED, ConfigInfo.ALERT_INTERNET_CONN_FAILED, ConfigInfo.ALERT_UPDATE_AVAILABLE };

		private System.Windows.Forms.Label lblShowAlerts;
		private System.Windows.Forms.CheckedListBox clbAlerts;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public DialogAlertOptions()
		{
			InitializeComponent();
			int options = ConfigInfo.AlertOptions;
			for (int i = 0; i < alertBits.Length; i++)
				clbAlerts.SetItemChecked(i, (options & alertBits[i]) != 0);
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// Starts from the stored value so bits outside alertBits keep their state; Cancel
			// never reaches this handler and leaves the options untouched.
			int options = ConfigInfo.AlertOptions;
			for (int i = 0; i < alertBits.Length; i++)
			{
				// OR sets the bit for a checked box and AND with the complement clears it, so for
				// each bit the box state alone decides the result.
				if (clbAlerts.GetItemChecked(i))
					options |= alertBits[i];
				else
					options &= ~alertBits[i];
			}
			ConfigInfo.AlertOptions = options;
		}

		private void InitializeComponent()
		{
			this.lblShowAlerts = new System.Windows.Forms.Label();
			this.clbAlerts = new System.Windows.Forms.CheckedListBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblShowAlerts.Location = new System.Drawing.Point(12, 12);
			this.lblShowAlerts.Name = "lblShowAlerts";
			this.lblShowAlerts.Size = new System.Drawing.Size(300, 20);
			this.lblShowAlerts.Text = "Show an alert when:";
			this.clbAlerts.CheckOnClick = true;
			this.clbAlerts.Items.AddRange(new object[] {
				"A subscription is removed online",
				"A folder is removed online",
				"A feed moves to a new address",
				"A feed update fails",
				"A subscription is removed for no updates",
				"A test drive is ending soon",
				"A test drive has ended",
				"There is no Internet connection",
				"An update of GarbeBex Inbox is available"});
			this.clbAlerts.Location = new System.Drawing.Point(12, 36);
			this.clbAlerts.Name = "clbAlerts";
			this.clbAlerts.Size = new System.Drawing.Size(300, 154);
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(156, 200);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(237, 200);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(324, 235);
			this.Controls.Add(this.lblShowAlerts);
			this.Controls.Add(this.clbAlerts);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogAlertOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Alert Options";
			this.ResumeLayout(false);
		}
	}
}
