/*
 * Lets the user enter a column's name, choose its type from a drop-down the user cannot type into,
 * and enter its XPath. The caller fills the properties before showing the dialog and reads them
 * back after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.Dialogs
{
	/// <summary>
	/// Edits one custom Outlook column of the column mappings: its name, its type (one of
	/// ColumnTypeStrings) and the XPath that fills it.
	/// </summary>
	public class EditColumnDlg : GlobalizedForm
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.ComboBox cmbType;
		private System.Windows.Forms.Label lblXPath;
		private System.Windows.Forms.TextBox txtXPath;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// The last type asked for, kept so it can be selected once the type strings arrive.
		/// </summary>
		private string columnType;

		public EditColumnDlg()
		{
			InitializeComponent();
		}

		public string ColumnName
		{
			get { return txtName.Text; }
			set { txtName.Text = value; }
		}

		/// <summary>
		/// May be set before ColumnTypeStrings; the type is selected once the list is filled.
		/// </summary>
		public string ColumnType
		{
			// Until a list entry is selected, the getter returns the stored request, so a type set
			// before the list is filled is not lost.
			get { return cmbType.SelectedItem != null ? (string)cmbType.SelectedItem : columnType; }
			set { columnType = value; cmbType.SelectedItem = value; }
		}

		public string XPath
		{
			get { return txtXPath.Text; }
			set { txtXPath.Text = value; }
		}

		public string[] ColumnTypeStrings
		{
			set
			{
				cmbType.Items.Clear();
				cmbType.Items.AddRange(value);
				if (columnType != null)
					cmbType.SelectedItem = columnType;
				// Clearing the list drops any selection. If the stored type is not among the new
				// strings, nothing gets selected, so the first string is chosen: with "Text" and
				// "Number" and a stored "Date", "Text" is selected.
				if (cmbType.SelectedIndex < 0 && cmbType.Items.Count > 0)
					cmbType.SelectedIndex = 0;
			}
		}

		private void txt_TextChanged(object sender, System.EventArgs e)
		{
			// OK starts disabled. It is enabled only while both name and XPath hold non-blank
			// text; setting these properties from code also fires this handler.
			btnOk.Enabled = txtName.Text.Trim().Length > 0 && txtXPath.Text.Trim().Length > 0;
		}

		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblType = new System.Windows.Forms.Label();
			this.cmbType = new System.Windows.Forms.ComboBox();
			this.lblXPath = new System.Windows.Forms.Label();
			this.txtXPath = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblName.Location = new System.Drawing.Point(12, 15);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(60, 20);
			this.lblName.Text = "Name:";
			this.txtName.Location = new System.Drawing.Point(76, 12);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(296, 20);
			this.txtName.TextChanged += new System.EventHandler(this.txt_TextChanged);
			this.lblType.Location = new System.Drawing.Point(12, 43);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(60, 20);
			this.lblType.Text = "Type:";
			this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType.Location = new System.Drawing.Point(76, 40);
			this.cmbType.Name = "cmbType";
			this.cmbType.Size = new System.Drawing.Size(150, 21);
			this.lblXPath.Location = new System.Drawing.Point(12, 71);
			this.lblXPath.Name = "lblXPath";
			this.lblXPath.Size = new System.Drawing.Size(60, 20);
			this.lblXPath.Text = "XPath:";
			this.txtXPath.Location = new System.Drawing.Point(76, 68);
			this.txtXPath.Name = "txtXPath";
			this.txtXPath.Size = new System.Drawing.Size(296, 20);
			this.txtXPath.TextChanged += new System.EventHandler(this.txt_TextChanged);
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Enabled = false;
			this.btnOk.Location = new System.Drawing.Point(216, 100);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.Text = "OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(297, 100);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 135);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.cmbType);
			this.Controls.Add(this.lblXPath);
			this.Controls.Add(this.txtXPath);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditColumnDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Column";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
