/*
 * Shared wizard test helpers (Find, Click, AnsweringMessages) plus tests that walk the welcome and
 * add-subscriptions wizards page by page. After each click the current page is identified by its
 * Name. Message boxes opened during a click are counted and closed by a WinForms timer, so modal
 * loops don't block the test. Some tests use OnlineServiceTests.WithService or a FeedHost as
 * sources.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SelreLix.Aggregator;
using SelreLix.Dialogs;
using SelreLix.Tests.Aggregator;
using SelreLix.Tests.Services;
using SelreLix.UtilOpml;
using SelreLix.WizardAddSubscriptions;
using SelreLix.WizardBase;
using SelreLix.WizardWelcome;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix.Tests.Wizard
{
	public class WizardNavigationTests
	{
		/// <summary>
		/// The search covers only the current page, recursively, and takes the first match. It
		/// throws IndexOutOfRangeException when nothing matches.
		/// </summary>
		internal static T Find<T>(WizardForm w, string name) where T : Control { return (T)w.CurrentPage.Controls.Find(name, true)[0]; }

		/// <summary>
		/// The button lives on the form rather than the page, and is named "btnWizard" plus the
		/// word, for example "Next" gives btnWizardNext. The page name is returned after the click.
		/// </summary>
		internal static string Click(WizardForm w, string button)
		{
			((Button)w.Controls["btnWizard" + button]).PerformClick();
			return w.CurrentPage.Name;
		}

		/// <summary>Runs act, closing (and counting) the message boxes it opens.</summary>
		internal static int AnsweringMessages(Action act)
		{
			// Ticks run on the UI thread, so they only fire while act pumps messages, as a modal
			// loop does. A timer raised while act has no modal loop would not count.
			int shown = 0;
			using (Timer t = new Timer { Interval = 100 })
			{
				t.Tick += delegate
				{
					// At most one modal form is closed per tick: return leaves after the first.
					foreach (Form f in Application.OpenForms)
						if (f.Modal) { shown++; f.Close(); return; }
				};
				t.Start();
				act();
			}
			return shown;
		}

		[Fact]
		public void WelcomeWizard_NextToNeighbourNullAndName_BackThroughHistory()
		{
			using (WizardFormWelcome wizard = new WizardFormWelcome(SubscriptionManager.CreateFromInitFile()))
			{
				wizard.Show();
				Assert.Equal("wpWelcomeStart", wizard.CurrentPage.Name);
				Assert.Equal("wpWelcomeContactInfo", Click(wizard, "Next"));
				// No user name: a message, and the page stays.
				Assert.Equal(1, AnsweringMessages(() => Click(wizard, "Next")));
				Assert.Equal("wpWelcomeContactInfo", wizard.CurrentPage.Name);
				Find<RadioButton>(wizard, "rbExistingAccount").Checked = true;
				Find<TextBox>(wizard, "txtUsername").Text = "ann";
				Find<TextBox>(wizard, "txtPassword").Text = "pw";
				Assert.Equal("wpWelcomeAddSubscriptions", Click(wizard, "Next"));
				// Back retraces the visited pages in reverse.
				Assert.Equal("wpWelcomeContactInfo", Click(wizard, "Back"));
				Assert.Equal("wpWelcomeStart", Click(wizard, "Back"));
			}
		}

		[Fact]
		public void AddSubscriptions_UrlToFinishAddsTheFeedInTheChosenFolderAndTheAccount()
		{
			OnlineServiceTests.WithService(baseUrl =>
			{
				SubscriptionManager subs = SubscriptionManager.CreateFromInitFile();
				FolderMonitor monitor = new FolderMonitor(subs, new SyncData(subs));
				// With the inbox as the news folder, the new "Tech" subfolder can be chosen by
				// name below.
				monitor.newsFolder = new Outlook.Application().Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
				Outlook.MAPIFolder tech = monitor.newsFolder.Folders.Add("Tech", Outlook.OlItemType.olPostItem);
				using (FeedHost host = new FeedHost())
				using (WizardFormAddSubscriptions wizard = new WizardFormAddSubscriptions(monitor, subs))
				{
					// The whole flow must open no message box.
					Assert.Equal(0, AnsweringMessages(delegate
					{
						wizard.Show();
						Find<RadioButton>(wizard, "rbAdvanced").Checked = true;
						Assert.Equal("wpAddSubscriptionAdvancedStart", Click(wizard, "Next"));
						Assert.Equal("wpAddSubscriptionEnterUrl", Click(wizard, "Next"));
						Find<TextBox>(wizard, "txtUrl").Text = host.Base + "feed.xml";
						Assert.Equal("wpAddSubscriptionSelectFolders", Click(wizard, "Next"));
						// Back goes to the page visited before, not to the one before it in order.
						Assert.Equal("wpAddSubscriptionEnterUrl", Click(wizard, "Back"));
						Assert.Equal("wpAddSubscriptionSelectFolders", Click(wizard, "Next"));
						Find<RadioButton>(wizard, "rbOneFolder").Checked = true;
						// The folder is chosen by typing its name into the combo box.
						Find<ComboBox>(wizard, "cmbFolder").Text = "Tech";
						Assert.Equal("wpAddSubscriptionFinish", Click(wizard, "Next"));
						Click(wizard, "Finish");
						Assert.Equal(DialogResult.OK, wizard.DialogResult);
					}));
					// The subscription is looked up by the feed URL entered on the URL page.
					Subscription sub = subs.GetSubscription(host.Base + "feed.xml");
					Assert.Equal("F", sub.title);
					Assert.Equal(tech.EntryID, sub.LocalFolderEID);
					// "Get the new feeds' posts now" retrieves these.
					Assert.True(wizard.NewSubscriptions.Contains(sub));
					// A feed without credentials is not private: it goes to the online account.
					Assert.False(sub.IsPrivate);
					// A positive Id is expected once the feed is on the online account. The
					// service's global list must map the same URL to that Id.
					Assert.True(sub.Id > 0);
					Assert.Equal(sub.Id, OpmlHelper.GetGarbeBexFeedId(WebServiceManager.GetGlobalSubscriptionList(), sub.url));
				}
			});
		}

		/// <summary>The smart-feed page on an empty clipboard (Mono gives no data object): it opens with its boxes empty.</summary>
		[Fact]
		public void AddSubscriptions_SmartFeedPageOpensOnAnEmptyClipboard()
		{
			SubscriptionManager subs = SubscriptionManager.CreateFromInitFile();
			using (WizardFormAddSubscriptions wizard = new WizardFormAddSubscriptions(new FolderMonitor(subs, new SyncData(subs)), subs))
			{
				// The clipboard is cleared before the wizard shows, so the smart-feed page finds
				// nothing to prefill.
				Clipboard.Clear();
				wizard.Show();
				Find<RadioButton>(wizard, "rbAdvanced").Checked = true;
				Click(wizard, "Next");
				Find<RadioButton>(wizard, "rbNGSmartFeed").Checked = true;
				Assert.Equal("wpAddSubscriptionNGSmartFeed", Click(wizard, "Next"));
				Assert.Equal("", Find<TextBox>(wizard, "txtKeyword").Text);
			}
		}

		/// <summary>Clicks Next on a page that downloads first, and waits until its status window is gone.</summary>
		static string NextAfterDownload(WizardForm w)
		{
			Click(w, "Next");
			// This waits up to 3000 × 10 ms, about 30 seconds, while any status window is open,
			// pumping messages so the download can finish.
			for (int i = 0; i < 3000 && Application.OpenForms.OfType<DialogStatus>().Any(); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return w.CurrentPage.Name;
		}

		/// <summary>The NNTP pages against the news server: a server that can't be reached keeps its page; Back, then Next with a filter typed, lists each group once.</summary>
		[Fact]
		public void AddSubscriptions_NntpUnreachableServerKeepsItsPage_GroupsListedOnceAfterBack()
		{
			SubscriptionManager subs = SubscriptionManager.CreateFromInitFile();
			using (WizardFormAddSubscriptions wizard = new WizardFormAddSubscriptions(new FolderMonitor(subs, new SyncData(subs)), subs))
			{
				wizard.Show();
				Find<RadioButton>(wizard, "rbAdvanced").Checked = true;
				Click(wizard, "Next");
				Find<RadioButton>(wizard, "rbNNTPFeed").Checked = true;
				Assert.Equal("wpAddSubscriptionNNTPServer", Click(wizard, "Next"));
				Find<TextBox>(wizard, "txtNNTPServer").Text = "no.such.host.invalid";
				// The unreachable host raises one message box, and the server page stays.
				Assert.Equal(1, AnsweringMessages(() => Assert.Equal("wpAddSubscriptionNNTPServer", NextAfterDownload(wizard))));

				Find<TextBox>(wizard, "txtNNTPServer").Text = "127.0.0.1";
				// The local news server lists its groups, and their count is kept for the
				// comparison below.
				Assert.Equal("wpAddSubscriptionNNTPChooseGroups", NextAfterDownload(wizard));
				int groups = Find<CheckedListBox>(wizard, "cklbNewsGroups").Items.Count;
				// A filter is typed, then Back and Next download again. The list must then hold
				// the same count as the first listing, not the groups twice.
				Find<TextBox>(wizard, "txtFilter").Text = "local";
				Click(wizard, "Back");
				Assert.Equal("wpAddSubscriptionNNTPChooseGroups", NextAfterDownload(wizard));
				Assert.Equal(groups, Find<CheckedListBox>(wizard, "cklbNewsGroups").Items.Count);
			}
		}

		/// <summary>The address of a web page: the feed it names is read, and added under its own title.</summary>
		[Fact]
		public void AddSubscriptions_PageUrlFindsTheFeedItNames()
		{
			SubscriptionManager subs = SubscriptionManager.CreateFromInitFile();
			FolderMonitor monitor = new FolderMonitor(subs, new SyncData(subs));
			using (FeedHost host = new FeedHost())
			using (WizardFormAddSubscriptions wizard = new WizardFormAddSubscriptions(monitor, subs))
			{
				Assert.Equal(0, AnsweringMessages(delegate
				{
					wizard.Show();
					Find<RadioButton>(wizard, "rbAdvanced").Checked = true;
					Click(wizard, "Next");
					Click(wizard, "Next");
					Find<TextBox>(wizard, "txtUrl").Text = host.Base + "page";
					Assert.Equal("wpAddSubscriptionSelectFolders", Click(wizard, "Next"));
				}));
				// The first new feed comes from the page's URL. Its XmlUrl is the feed address the
				// page named, and its title is the feed's own.
				FindFeedsService.FeedInfo feed = (FindFeedsService.FeedInfo)wizard.NewFeeds[0];
				Assert.Equal(host.Base + "feed.xml", feed.XmlUrl);
				Assert.Equal("F", feed.Title);
			}
		}
	}
}
