/*
 * Creates three posts in a new folder with feed dates 1, 40 and 50 days back. It then runs the
 * cleanup wizard set to remove posts older than 30 days and to keep two, by deleting. It pumps
 * messages until the wizard's Finish button is enabled, then checks which posts are left.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using SelreLix.Aggregator;
using SelreLix.WizardCleanUp;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix.Tests.Wizard
{
	public class CleanupWizardTests
	{
		/// <summary>Posts filed today are aged by the date their feed gave them (PostManager's "Publish Date").</summary>
		[Fact]
		public void OlderPostsAreTheOnesWithOldFeedDates()
		{
			Connect connect = new Connect();
			SubscriptionManager subs = SubscriptionManager.CreateFromInitFile();
			// The wizard takes the Connect object and reaches the news folder through
			// folderMonitor, so the monitor is set here first.
			connect.folderMonitor = new FolderMonitor(subs, new SyncData(subs));
			Outlook.MAPIFolder inbox = new Outlook.Application().Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
			// The chained assignment makes the new folder the one the cleanup works on.
			Outlook.MAPIFolder news = connect.folderMonitor.newsFolder = inbox.Folders.Add("Cleanup", Outlook.OlItemType.olPostItem);
			foreach (int days in new int[] { 1, 40, 50 })
			{
				Outlook.PostItem post = (Outlook.PostItem)news.Items.Add(Outlook.OlItemType.olPostItem);
				post.Subject = days + " days";
				// The true argument also adds the property to the folder's fields. The value is a
				// date that many days in the past.
				post.UserProperties.Add("Publish Date", Outlook.OlUserPropertyType.olDateTime, true, null).Value = DateTime.Now.AddDays(-days);
				post.Post();
			}
			ConfigInfo.ShowCleanupWarning = false;
			using (WizardFormCleanUp wizard = new WizardFormCleanUp(connect))
			{
				wizard.Show();
				// The first Next leaves the opening page for the options page.
				Assert.Equal("wpCleanupOptions", WizardNavigationTests.Click(wizard, "Next"));
				WizardNavigationTests.Find<CheckBox>(wizard, "chkCleanupOldPosts").Checked = true;
				WizardNavigationTests.Find<NumericUpDown>(wizard, "numDaysOld").Value = 30;
				// The newest two by feed date are kept, less the one older than 30 days.
				WizardNavigationTests.Find<CheckBox>(wizard, "chkKeepTotalPosts").Checked = true;
				WizardNavigationTests.Find<NumericUpDown>(wizard, "numKeepItems").Value = 2;
				// Unread posts are not spared, so read state plays no part in the result.
				WizardNavigationTests.Find<CheckBox>(wizard, "chkDontCleanupUnreadPosts").Checked = false;
				WizardNavigationTests.Find<RadioButton>(wizard, "rbDeletePosts").Checked = true;
				// Reaching the working page starts the cleanup.
				Assert.Equal("wpCleanupWorking", WizardNavigationTests.Click(wizard, "Next"));
				DateTime end = DateTime.Now.AddSeconds(30);
				// This waits up to 30 seconds for Finish to be enabled, pumping messages so the
				// wizard can progress. If time runs out, the count check below shows it.
				while (!wizard.Controls["btnWizardFinish"].Enabled && DateTime.Now < end)
				{
					Application.DoEvents();
					Thread.Sleep(20);
				}
			}
			// Worked example: the 50-day and 40-day posts are older than 30 days and are deleted.
			// Keep-two would spare the 1-day and 40-day posts, but age removes the 40-day one, so
			// only the 1-day post remains. Items is one-based.
			Assert.Equal(1, news.Items.Count);
			Assert.Equal("1 days", ((Outlook.PostItem)news.Items[1]).Subject);
		}
	}
}
