/*
 * Shows every supported search engine in a checked list, ticking those already chosen, and hands
 * back the ticked ones. OK stays disabled while nothing is ticked: the constructor sets it from
 * the first count, and the ItemCheck handler keeps it right afterwards.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using SelreLix.Data.Search;

namespace SelreLix.WizardAddSubscriptions
{
	/// <summary>
	/// Picks the search engines to make search feeds from: every supported engine is listed and
	/// those already selected start ticked. SelectedSearchEngines holds the ticked ones.
	/// </summary>
	public class DialogSelectSearchEngines : GlobalizedForm
	{
		private System.Windows.Forms.Label lblSelect;
		private System.Windows.Forms.CheckedListBox clbEngines;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public DialogSelectSearchEngines(ArrayList supportedSearchEngines, ArrayList selectedSearchEngines)
		{
			InitializeComponent();
			foreach (SearchEngineInfo engine in supportedSearchEngines)
				clbEngines.Items.Add(engine, selectedSearchEngines.Contains(engine));
			btnOk.Enabled = clbEngines.CheckedItems.Count > 0;
		}

		public IEnumerable SelectedSearchEngines
		{
			// A new list is copied from the checked items, so ticking afterwards does not change a
			// list already handed out.
			get { return new ArrayList(clbEngines.CheckedItems); }
		}

		private void clbEngines_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// The check state changes after this event, so the count is corrected by hand.
			int count = clbEngines.CheckedItems.Count + (e.NewValue == CheckState.Checked ? 1 : 0) - (e.CurrentValue == CheckState.Checked ? 1 : 0);
			// For example, with two ticked and one being unticked the count is 2 + 0 - 1 = 1, so
			// OK stays on.
			btnOk.Enabled = count > 0;
		}

		private void InitializeComponent()
		{
			this.lblSelect = new System.Windows.Forms.Label();
			this.clbEngines = new System.Windows.Forms.CheckedListBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblSelect.Location = new System.Drawing.Point(12, 12);
			this.lblSelect.Name = "lblSelect";
			this.lblSelect.Size = new System.Drawing.Size(260, 20);
			this.lblSelect.Text = "Create search feeds from these search engines:";
			this.clbEngines.CheckOnClick = true;
			this.clbEngines.DisplayMember = "ShortName";
			this.clbEngines.Location = new System.Drawing.Point(12, 36);
			this.clbEngines.Name = "clbEngines";
			this.clbEngines.Size = new System.Drawing.Size(260, 154);
			this.clbEngines.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbEngines_ItemCheck);
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(116, 200);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.Text = "OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(197, 200);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(284, 235);
			this.Controls.Add(this.lblSelect);
			this.Controls.Add(this.clbEngines);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogSelectSearchEngines";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Search Engines";
			this.ResumeLayout(false);
		}
	}
}
