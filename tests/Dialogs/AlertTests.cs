/*
 * Raises a feed-redirect alert for the first subscription and opens it in the alert browser, then
 * in its details dialog. The details' first action link is then invoked through reflection, and
 * its confirmation is answered. Afterwards the live subscription and the saved subscription file
 * must both carry the new address.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SelreLix.Aggregator;
using SelreLix.Alerts;
using SelreLix.Dialogs;
using SelreLix.Dialogs.Alerts;
using SelreLix.Tests.Core;
using SelreLix.Tests.Wizard;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix.Tests.Dialogs
{
	public class AlertTests
	{
		[Fact]
		public void RedirectAlert_ApplyInItsDetailsGivesTheSubscriptionTheNewAddress()
		{
			ConnectTests.WithThreePosts("Redirected", delegate(Connect connect, Outlook.MAPIFolder folder)
			{
				Subscription sub = connect.InboxSubs.GetCompleteSubscriptionList()[0];
				// Builds the redirect target by swapping the file name, so …/feed.xml becomes
				// …/moved.xml.
				string moved = sub.url.Replace("feed.xml", "moved.xml");
				connect.postManager.CreateSubRedirectAlert(sub.title, sub.url, moved);
				using (DialogAlertBrowser browser = new DialogAlertBrowser(connect.NGAlerts, connect.InboxSubs, connect.postManager))
				{
					browser.Show();
					// Single fails the test unless exactly one row in the browser is a redirect
					// alert.
					NGAlertInfo alert = DialogTests.Find<ListView>(browser, "lvAlerts").Items.Cast<ListViewItem>().Select(i => (NGAlertInfo)i.Tag).Single(a => a.AlertType == NGAlertType.FeedRedirect);
					// As a double-click on its row does: marked read, then its details.
					browser.MarkAlertAsRead(alert);
					using (DialogAlertInfo details = new DialogAlertInfo(alert, connect.InboxSubs, connect.postManager, browser))
					{
						details.Show();
						LinkLabel apply = DialogTests.Find<LinkLabel>(details, "lnkAction1");
						Assert.True(apply.Visible);
						// The link clicked; its confirmation answered.
						Assert.Equal(1, WizardNavigationTests.AnsweringMessages(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
							.Invoke(apply, new object[] { new LinkLabelLinkClickedEventArgs(apply.Links[0]) })));
					}
				}
				// Checked after both dialogs are disposed, so the new URL must be applied to the
				// object and written to the file on disk.
				Assert.Equal(moved, sub.url);
				Assert.Contains(moved, File.ReadAllText(connect.InboxSubs.GetSubscriptionFilePath()));
			});
		}
	}
}
