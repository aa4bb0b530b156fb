/*
 * Lists every blog alias in a check list and returns the checked blog configs when asked, using
 * Post and Cancel buttons that close the form with the OK or Cancel result. Rows are added in the
 * same order as blogConfigs, so SelectedBlogs can match row i to blogConfigs[i]. The window size
 * is read from ConfigInfo when the form is built and written back to it when the form closes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QuabeRex
{
	/// <summary>
	/// Asks which blogs to post to; the blogs marked PostByDefault start checked, so SelectedBlogs
	/// holds them even when the dialog is not shown. Its size is kept between uses.
	/// </summary>
	public class SelectBlogsToPostToDialog : Form
	{
		private ArrayList blogConfigs;
		private CheckedListBox lstBlogs;

		public SelectBlogsToPostToDialog(ArrayList allBlogConfigs)
		{
			blogConfigs = allBlogConfigs;

			lstBlogs = new CheckedListBox();
			lstBlogs.CheckOnClick = true;
			// With IntegralHeight off, the list can take any height as its four-side anchor
			// stretches it, instead of snapping to whole rows and leaving a gap above the buttons.
			lstBlogs.IntegralHeight = false;
			lstBlogs.SetBounds(8, 8, 320, 82);
			lstBlogs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			foreach (BlogConfigInfo blogConfig in blogConfigs)
				lstBlogs.Items.Add(blogConfig.BlogAlias, blogConfig.PostByDefault);

			Button btnOK = NewButton("Post", DialogResult.OK, 172);
			Button btnCancel = NewButton("Cancel", DialogResult.Cancel, 253);
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			// ClientSize comes before the stored Size, so the anchored controls are laid out
			// against the 336x128 design area and then follow the resize; MinimumSize is set first
			// so a stored size below 250x140 is raised to it.
			this.ClientSize = new Size(336, 128);
			this.Controls.AddRange(new Control[] { lstBlogs, btnOK, btnCancel });
			this.MinimumSize = new Size(250, 140);
			this.Size = new Size(ConfigInfo.SelectBlogsToPostToDialogWidth, ConfigInfo.SelectBlogsToPostToDialogHeight);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Select the blogs to post to";
		}

		private Button NewButton(string text, DialogResult result, int x)
		{
			Button b = new Button();
			b.Text = text;
			b.DialogResult = result;
			// At y 98 with height 23, the buttons sit 7 pixels above the bottom of the 128-high
			// client area, and the bottom-right anchor keeps that margin when the form is resized.
			b.SetBounds(x, 98, 75, 23);
			b.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			return b;
		}

		public IEnumerable SelectedBlogs
		{
			get
			{
				ArrayList selected = new ArrayList();
				// Row i was filled from blogConfigs[i] in the constructor, so the checked state at
				// index i selects that config.
				for (int i = 0; i < blogConfigs.Count; i++)
					if (lstBlogs.GetItemChecked(i))
						selected.Add(blogConfigs[i]);
				return selected;
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			// Width and Height are the outer size, which is what the constructor sets through
			// Size, so reopening the form gives the same size back.
			ConfigInfo.SelectBlogsToPostToDialogWidth = this.Width;
			ConfigInfo.SelectBlogsToPostToDialogHeight = this.Height;
			base.OnClosed(e);
		}
	}
}
