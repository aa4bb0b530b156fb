/*
 * Small fixed-size dialog built in code. It holds a label showing a product line plus
 * ZenveViaBlogExt's DisplayName, and one OK button.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace QuabeRex
{
	/// <summary>
	/// Name and version of the plug-in.
	/// </summary>
	public class AboutDialog : Form
	{
		public AboutDialog()
		{
			Label lblAbout = new Label();
			lblAbout.SetBounds(8, 8, 264, 48);
			// A fresh ZenveViaBlogExt is created only to read its DisplayName.
			lblAbout.Text = "GarbeBex Publisher\r\n" + new ZenveViaBlogExt().DisplayName;

			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.SetBounds(197, 64, 75, 23);

			// OK is both the accept and cancel button, so Enter and Esc both close the dialog with
			// DialogResult.OK.
			this.AcceptButton = btnOK;
			this.CancelButton = btnOK;
			this.ClientSize = new Size(280, 96);
			this.Controls.AddRange(new Control[] { lblAbout, btnOK });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About GarbeBex Publisher";
		}
	}
}
