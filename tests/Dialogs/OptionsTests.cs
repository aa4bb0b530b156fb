/*
 * Opens the update-feeds options dialog, sets the startup wait and the unread-only box, then
 * clicks OK. Both values must reach ConfigInfo, and the old values are restored afterwards.
 */
using System.Windows.Forms;
using SelreLix.Dialogs.Options;
using Xunit;

namespace SelreLix.Tests.Dialogs
{
	public class OptionsTests
	{
		/// <summary>Other Options, as the menu opens it.</summary>
		[Fact]
		public void UpdateFeedsOptions_OkStoresTheStartupWaitAndUnreadOnly()
		{
			int oldWait = ConfigInfo.RetrieveStartupWait;
			bool oldShowOld = ConfigInfo.ShowOldItems;
			try
			{
				ConfigInfo.ShowOldItems = true;
				using (DialogUpdateFeedsOptions dlg = new DialogUpdateFeedsOptions())
				{
					dlg.Show();
					CheckBox unreadOnly = DialogTests.Find<CheckBox>(dlg, "chkRetrieveUnreadOnly");
					// The box starts unchecked because ShowOldItems was set to true just above.
					Assert.False(unreadOnly.Checked);
					unreadOnly.Checked = true;
					DialogTests.Find<NumericUpDown>(dlg, "numStartupWait").Value = 7;
					DialogTests.Find<Button>(dlg, "btnOk").PerformClick();
				}
				Assert.Equal(7, ConfigInfo.RetrieveStartupWait);
				// Checking unread-only stores ShowOldItems as false, the inverse of the box.
				Assert.False(ConfigInfo.ShowOldItems);
			}
			finally
			{
				ConfigInfo.RetrieveStartupWait = oldWait;
				ConfigInfo.ShowOldItems = oldShowOld;
			}
		}
	}
}
