/*
 * Modal dialog listing the post's invalid category names and the valid ones it would be filed
 * under. Both come in as ArrayLists of strings. The caller reads DialogResult: OK from Post,
 * Cancel from Skip blog.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QuabeRex
{
	/// <summary>
	/// Tells which categories of the post the blog does not have: OK posts with the valid ones,
	/// Cancel skips this blog.
	/// </summary>
	public class CategoryErrors : Form
	{
		public CategoryErrors(string blogAlias, ArrayList invalidCats, ArrayList validCats)
		{
			Label lblMessage = new Label();
			lblMessage.SetBounds(8, 8, 344, 120);
			// Both lists must hold only strings, since ToArray(typeof(string)) throws otherwise;
			// with invalid {"a","b"} and no valid ones, the text reads "a, b" and then "no
			// category".
			lblMessage.Text = "The blog '" + blogAlias + "' does not have these categories:\r\n\r\n    "
				+ string.Join(", ", (string[])invalidCats.ToArray(typeof(string)))
				+ "\r\n\r\nThe post will be filed under: "
				+ (validCats.Count > 0 ? string.Join(", ", (string[])validCats.ToArray(typeof(string))) : "no category")
				+ "\r\n\r\nPost it anyway?";

			Button btnPost = new Button();
			btnPost.Text = "Post";
			btnPost.DialogResult = DialogResult.OK;
			btnPost.SetBounds(196, 136, 75, 23);
			Button btnSkip = new Button();
			btnSkip.Text = "Skip blog";
			btnSkip.DialogResult = DialogResult.Cancel;
			btnSkip.SetBounds(277, 136, 75, 23);

			// Enter chooses Post and Esc chooses Skip blog; both buttons carry their own
			// DialogResult, so either one closes the modal dialog.
			this.AcceptButton = btnPost;
			this.CancelButton = btnSkip;
			this.ClientSize = new Size(360, 168);
			this.Controls.AddRange(new Control[] { lblMessage, btnPost, btnSkip });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Unknown Categories";
		}
	}
}
