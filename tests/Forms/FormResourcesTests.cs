using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Xunit;

namespace SelreLix.Tests.Forms
{
	// No form that reads its .resx is in the build yet: the alert browser's resources are read by
	// the name its ComponentResourceManager(typeof(DialogAlertBrowser)) asks for.
	public class FormResourcesTests
	{
		[Fact]
		public void AlertBrowserResources_IconImageAndImageList_LoadIntoAShownForm()
		{
			ResourceManager resources = new ResourceManager("SelreLix.Dialogs.DialogAlertBrowser", typeof(StringResourceTable).Assembly);
			using (Form form = new Form())
			using (ImageList ilMain = new ImageList())
			{
				ilMain.ImageStream = (ImageListStreamer)resources.GetObject("ilMain.ImageStream");
				ilMain.Images.SetKeyName(2, "info16.png");
				form.Controls.Add(new PictureBox { Image = (Image)resources.GetObject("pictureBox1.Image") });
				form.Icon = (Icon)resources.GetObject("$this.Icon");
				form.Show();
				Assert.Equal(3, ilMain.Images.Count);
				Assert.Equal(16, form.Icon.Width);
			}
		}
	}
}
