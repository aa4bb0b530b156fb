/*
 * Drives the add-in's toolbar in an opened explorer: the check-for-updates button and the search
 * box. Each test gets a connected add-in and a folder from ConnectTests.WithThreePosts. It finds
 * the control on the "GarbeBex Inbox" command bar and runs it inside
 * OnlineServiceTests.WithService, then closes the explorer. OnlineServiceTests.Offered is set
 * before each service run, and the outcome is checked against it. Timers close message boxes and
 * the modal wizard, so the control actions, which wait on them, can return.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using SelreLix.Alerts;
using SelreLix.Tests.Core;
using SelreLix.Tests.Wizard;
using SelreLix.WizardAddSubscriptions;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix.Tests.Services
{
	// The add-in's toolbar in the host's window, against the online service stand-in.
	[Collection("ServiceSettings")]
	public class ToolbarTests
	{
		[Fact]
		public void CheckForUpdates_ANewerVersionRaisesTheUpdateAlertWithItsLink_TheSameVersionNone()
		{
			ConnectTests.WithThreePosts("Updates", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				Outlook.Explorer explorer = Outlook.Application.AllExplorers.Open(folder);
				// FindControl takes (type, id, tag, visible, recursive), so this finds the button
				// by its tag and also searches nested menus.
				CommandBarButton check = (CommandBarButton)explorer.CommandBars["GarbeBex Inbox"].FindControl(null, null, "CheckForUpdates", null, true);
				// The running version: "no updates" is said, and no alert raised.
				OnlineServiceTests.Offered = ConfigInfo.VersionNameWithoutBuild;
				// One message box is counted and closed: the "no updates" message.
				OnlineServiceTests.WithService(url => Assert.Equal(1, WizardNavigationTests.AnsweringMessages(check.Execute)));
				Assert.DoesNotContain(connect.NGAlerts.GetAllAlerts(), a => a.AlertType == NGAlertType.UpdateAvailable);
				// The test expects this version to count as newer than the running one.
				OnlineServiceTests.Offered = "9.0";
				OnlineServiceTests.WithService(url =>
				{
					// A newer version shows no message box; an alert is raised instead.
					Assert.Equal(0, WizardNavigationTests.AnsweringMessages(check.Execute));
					NGAlertInfo alert = connect.NGAlerts.GetAllAlerts().Single(a => a.AlertType == NGAlertType.UpdateAvailable);
					// The alert's AuxData1 is the service base URL with the download page
					// appended.
					Assert.Equal(url + "ngws/Download.aspx", alert.AuxData1);
				});
				explorer.OnClose();
			});
		}

		[Fact]
		public void SearchBox_OpensTheWizardOnTheFeedsTheServiceFindsForTheTerms()
		{
			ConnectTests.WithThreePosts("Search", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				Outlook.Explorer explorer = Outlook.Application.AllExplorers.Open(folder);
				// This takes the first edit control on the bar, searching only its top level.
				CommandBarComboBox search = (CommandBarComboBox)explorer.CommandBars["GarbeBex Inbox"].FindControl(MsoControlType.msoControlEdit, null, null, null, false);
				OnlineServiceTests.WithService(url =>
				{
					// Feeds the service knows, from an account's subscriptions.
					WebServiceManager.SubscriptionAdded(OnlineServiceTests.Feed("http://127.0.0.1:1/roses.xml", "Rose garden"));
					WebServiceManager.SubscriptionAdded(OnlineServiceTests.Feed("http://127.0.0.1:1/cars.xml", "Cars"));
					string[] shown = null;
					// The timer ticks on the UI thread every 50 ms while Commit sits in the
					// wizard's modal loop, so it can read the results and close the wizard.
					using (Timer timer = new Timer { Interval = 50 })
					{
						timer.Tick += delegate
						{
							// The wizard (and any message box) is closed once it shows.
							foreach (Form f in Application.OpenForms.Cast<Form>().Where(m => m.Modal).ToArray())
							{
								WizardFormAddSubscriptions w = f as WizardFormAddSubscriptions;
								if (w != null && w.CurrentPage.Name == "wpAddSubscriptionSearchResults")
									shown = WizardNavigationTests.Find<ListView>(w, "lvFeeds").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
								// Every modal form is closed, the wizard included, so Commit can
								// return.
								f.Close();
							}
						};
						timer.Start();
						search.Commit("rose");
					}
					// Of the two registered feeds, only "Rose garden" matches "rose". The value
					// stays null if the results page never showed.
					Assert.Equal(new[] { "Rose garden" }, shown);
				});
				explorer.OnClose();
			});
		}
	}
}
