/*
 * Lets the user edit a namespace prefix and URI; the caller sets both properties, shows the dialog
 * and reads them back after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.Dialogs
{
	/// <summary>
	/// Edits one XML namespace of the column mappings: its prefix and URI.
	/// </summary>
	public class EditNamespace : GlobalizedForm
	{
		private System.Windows.Forms.Label lblPrefix;
		private System.Windows.Forms.TextBox txtPrefix;
		private System.Windows.Forms.Label lblURI;
		private System.Windows.Forms.TextBox txtURI;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public EditNamespace()
		{
			InitializeComponent();
		}

		public string Prefix
		{
			get { return txtPrefix.Text; }
			set { txtPrefix.Text = value; }
		}

		public string URI
		{
			get { return txtURI.Text; }
			set { txtURI.Text = value; }
		}

		private void txt_TextChanged(object sender, System.EventArgs e)
		{
			// Both fields must hold non-blank text for OK to work. A prefix of only spaces counts
			// as empty, although the property returns it untrimmed.
			btnOk.Enabled = txtPrefix.Text.Trim().Length > 0 && txtURI.Text.Trim().Length > 0;
		}

		private void InitializeComponent()
		{
			this.lblPrefix = new System.Windows.Forms.Label();
			this.txtPrefix = new System.Windows.Forms.TextBox();
			this.lblURI = new System.Windows.Forms.Label();
			this.txtURI = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblPrefix.Location = new System.Drawing.Point(12, 15);
			this.lblPrefix.Name = "lblPrefix";
			this.lblPrefix.Size = new System.Drawing.Size(60, 20);
			this.lblPrefix.Text = "Prefix:";
			this.txtPrefix.Location = new System.Drawing.Point(76, 12);
			this.txtPrefix.Name = "txtPrefix";
			this.txtPrefix.Size = new System.Drawing.Size(296, 20);
			this.txtPrefix.TextChanged += new System.EventHandler(this.txt_TextChanged);
			this.lblURI.Location = new System.Drawing.Point(12, 43);
			this.lblURI.Name = "lblURI";
			this.lblURI.Size = new System.Drawing.Size(60, 20);
			this.lblURI.Text = "URI:";
			this.txtURI.Location = new System.Drawing.Point(76, 40);
			this.txtURI.Name = "txtURI";
			this.txtURI.Size = new System.Drawing.Size(296, 20);
			this.txtURI.TextChanged += new System.EventHandler(this.txt_TextChanged);
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Enabled = false;
			this.btnOk.Location = new System.Drawing.Point(216, 72);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.Text = "OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(297, 72);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 107);
			this.Controls.Add(this.lblPrefix);
			this.Controls.Add(this.txtPrefix);
			this.Controls.Add(this.lblURI);
			this.Controls.Add(this.txtURI);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditNamespace";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Namespace";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
