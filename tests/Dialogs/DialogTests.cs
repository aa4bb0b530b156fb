using System.Windows.Forms;
using SelreLix.Dialogs;
using SelreLix.Dialogs.Alerts;
using Xunit;

namespace SelreLix.Tests.Dialogs
{
	public class DialogTests
	{
		internal static T Find<T>(Form f, string name) where T : Control { return (T)f.Controls.Find(name, true)[0]; }

		[Fact]
		public void AlertOptions_OkWritesTheChosenBitsOnly()
		{
			int saved = ConfigInfo.AlertOptions;
			try
			{
				ConfigInfo.AlertOptions = 1023;
				using (DialogAlertOptions dlg = new DialogAlertOptions())
				{
					dlg.Show();
					CheckedListBox list = Find<CheckedListBox>(dlg, "clbAlerts");
					list.SetItemChecked(1, false);
					list.SetItemChecked(8, false);
					Find<Button>(dlg, "btnOk").PerformClick();
				}
				// Folder removed (2) and update available (256) are off; bit 512 is not the dialog's.
				Assert.Equal(1023 & ~ConfigInfo.ALERT_FOLDER_REMOVED & ~ConfigInfo.ALERT_UPDATE_AVAILABLE, ConfigInfo.AlertOptions);
			}
			finally
			{
				ConfigInfo.AlertOptions = saved;
			}
		}

		[Fact]
		public void Confirmation_ShowsTheKeysButtonsAndReportsDontShowAgain()
		{
			using (DialogConfirmation dlg = new DialogConfirmation())
			{
				dlg.SetConfirmationDialog("ApplyAll", "AlertsApplyAll", MessageBoxButtons.YesNo, MessageBoxIcon.Question, 3);
				dlg.Show();
				Assert.Equal("Apply to All", dlg.Text);
				Assert.Contains("3 more alerts", Find<Label>(dlg, "lblMessage").Text);
				Assert.False(dlg.DontShowAgain);
				Find<CheckBox>(dlg, "chkDontShowAgain").Checked = true;
				Find<Button>(dlg, "btnNo").PerformClick();
				Assert.Equal(DialogResult.No, dlg.DialogResult);
				Assert.True(dlg.DontShowAgain);
			}
		}
	}
}
