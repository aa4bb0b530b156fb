/*
 * Builds an exterior wizard page from code: a 75-pixel coloured strip down the left edge and a
 * bold 12-point title at x 88, so content placed beside the strip never overlaps it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SelreLix.WizardBase
{
	/// <summary>
	/// Exterior page: a watermark strip on the left and a title; page content starts at x 88.
	/// </summary>
	public class ExtWizardPage : WizardPage
	{
		protected Label titleLabel;
		protected PictureBox watermarkPicture;

		public ExtWizardPage()
		{
			this.Size = new Size(498, 314);
			watermarkPicture = new PictureBox();
			watermarkPicture.Name = "watermarkPicture";
			watermarkPicture.Location = new Point(0, 0);
			// The strip starts as tall as the page and is anchored top and bottom, so it keeps
			// filling the page height when WizardForm.PlacePage resizes the page.
			watermarkPicture.Size = new Size(75, 314);
			watermarkPicture.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			watermarkPicture.BackColor = SystemColors.ActiveCaption;
			titleLabel = new Label();
			titleLabel.Name = "titleLabel";
			titleLabel.Location = new Point(88, 12);
			titleLabel.Size = new Size(292, 23);
			titleLabel.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
			this.Controls.Add(titleLabel);
			this.Controls.Add(watermarkPicture);
		}
	}
}
