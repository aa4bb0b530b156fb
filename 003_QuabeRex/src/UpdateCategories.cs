/*
 * Shows the given CategoryInfo objects in a fixed-size check list, each box starting from its
 * InMasterList flag, with OK and Cancel buttons that close the form with those results. Reading
 * Categories copies each box's state back into the same objects and returns the caller's own list,
 * so the changes land in that list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QuabeRex
{
	/// <summary>
	/// Shows the blog's categories; the checked ones are kept in Outlook's master category list.
	/// </summary>
	public class UpdateCategories : Form
	{
		private ArrayList categories;
		private CheckedListBox lstCategories;

		public UpdateCategories(ArrayList categories)
		{
			this.categories = categories;

			Label lblCategories = new Label();
			lblCategories.SetBounds(8, 8, 264, 32);
			lblCategories.Text = "Check the categories to keep in the Outlook master category list:";
			lstCategories = new CheckedListBox();
			lstCategories.CheckOnClick = true;
			// IntegralHeight is off so the list stays exactly 160 pixels high and ends above the
			// buttons at y 212, rather than shrinking to a whole number of rows.
			lstCategories.IntegralHeight = false;
			lstCategories.SetBounds(8, 44, 264, 160);
			foreach (BlogConfigInfo.CategoryInfo categoryInfo in categories)
				lstCategories.Items.Add(categoryInfo.CategoryName, categoryInfo.InMasterList);

			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.SetBounds(116, 212, 75, 23);
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(197, 212, 75, 23);

			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new Size(280, 244);
			this.Controls.AddRange(new Control[] { lblCategories, lstCategories, btnOK, btnCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Update Categories";
		}

		/// <summary>
		/// The categories given, with InMasterList set from the check boxes.
		/// </summary>
		public ArrayList Categories
		{
			get
			{
				// This writes into the caller's objects on every read, whichever button closed the
				// form, so reading the property after Cancel still applies the boxes' states.
				for (int i = 0; i < categories.Count; i++)
					((BlogConfigInfo.CategoryInfo)categories[i]).InMasterList = lstCategories.GetItemChecked(i);
				return categories;
			}
		}
	}
}
