/*
 * Base for interior wizard pages. The constructor creates the header controls at fixed positions
 * for a 410x231 page but does not add them to Controls; each subclass adds them in its own
 * InitializeComponent. The panel and separator stretch with the page's width, while the picture
 * stays pinned to the right.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GarbeBex.WizardBase
{
	/// <summary>
	/// Interior page: a white header with title, subtitle and picture above a separator line.
	/// The pages add these controls to Controls themselves.
	/// </summary>
	public class IntWizardPage : WizardPage
	{
		protected Label titleLabel;
		protected Label subtitleLabel;
		protected PictureBox headerPicture;
		protected Panel headerPanel;
		protected Label headerSeparator;

		public IntWizardPage()
		{
			// All header bounds assume this 410 width: the header is 58 px high and the 2 px
			// separator starts at y 58, just below it.
			this.Size = new Size(410, 231);
			headerPanel = new Panel();
			headerPanel.Name = "headerPanel";
			headerPanel.BackColor = Color.White;
			headerPanel.SetBounds(0, 0, 410, 58);
			headerPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			titleLabel = new Label();
			titleLabel.Name = "titleLabel";
			titleLabel.BackColor = Color.White;
			// A bold copy of the page's font as it is when the constructor runs.
			titleLabel.Font = new Font(this.Font, FontStyle.Bold);
			titleLabel.SetBounds(16, 8, 320, 16);
			subtitleLabel = new Label();
			subtitleLabel.Name = "subtitleLabel";
			subtitleLabel.BackColor = Color.White;
			subtitleLabel.SetBounds(32, 26, 304, 28);
			headerPicture = new PictureBox();
			headerPicture.Name = "headerPicture";
			headerPicture.BackColor = Color.White;
			// 354 + 48 = 402, which leaves an 8 px margin to the 410 edge; the Right anchor keeps
			// that gap when the page widens.
			headerPicture.SetBounds(354, 5, 48, 48);
			headerPicture.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			headerSeparator = new Label();
			headerSeparator.Name = "headerSeparator";
			headerSeparator.BorderStyle = BorderStyle.Fixed3D;
			headerSeparator.SetBounds(0, 58, 410, 2);
			headerSeparator.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		}
	}
}
