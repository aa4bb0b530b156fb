/*
 * Drives the add-in's dialogs in code: each test shows a form, finds its controls by name, sets
 * them and clicks buttons, then checks what the form wrote back. Tests that change shared
 * ConfigInfo values put them back in finally. The last test starts the add-in against Outlook and
 * fills the subscription list. It then sends the Manage Subscriptions tree through OPML export and
 * back through the wizard's reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using SelreLix.Aggregator;
using SelreLix.Dialogs;
using SelreLix.Dialogs.Alerts;
using SelreLix.UtilOpml;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix.Tests.Dialogs
{
	public class DialogTests
	{
		/// <summary>
		/// Searches the whole control tree, nested containers included, and takes the first match.
		/// A missing name throws IndexOutOfRangeException; a control of another type throws
		/// InvalidCastException.
		/// </summary>
		internal static T Find<T>(Form f, string name) where T : Control { return (T)f.Controls.Find(name, true)[0]; }

		[Fact]
		public void AlertOptions_OkWritesTheChosenBitsOnly()
		{
			int saved = ConfigInfo.AlertOptions;
			try
			{
				// 1023 sets the low ten bits, so every bit the dialog maps starts checked.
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
				// Restored even when an assertion fails, because ConfigInfo is shared by all
				// tests.
				ConfigInfo.AlertOptions = saved;
			}
		}

		[Fact]
		public void Confirmation_ShowsTheKeysButtonsAndReportsDontShowAgain()
		{
			using (DialogConfirmation dlg = new DialogConfirmation())
			{
				// The last argument is a count that the dialog puts into its message, which is
				// checked below as "3 more alerts".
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

		/// <summary>A status window shown while a modal dialog runs (Mono ignores Close on it then).</summary>
		[Fact]
		public void Status_ClosesWhileAModalDialogRuns()
		{
			DialogStatus status = null;
			using (Form modal = new Form())
			{
				// The status window is created inside Shown so that it opens while ShowDialog's
				// modal loop is running. Setting DialogResult afterwards ends that loop.
				modal.Shown += delegate
				{
					status = new DialogStatus(modal, "UpdatingGarbeBexOnline", "UpdatingGarbeBexOnline");
					status.Show();
					status.CloseStatusDialog();
					modal.DialogResult = DialogResult.OK;
				};
				modal.ShowDialog();
			}
			// status is assigned only by the Shown handler, so it stays null if the modal form was
			// never shown.
			Assert.False(status.Visible);
		}

		/// <summary>Settings of two feeds with logins of their own: OK keeps each feed's login.</summary>
		[Fact]
		public void SubscriptionSettings_OkKeepsEachFeedsOwnLogin()
		{
			Subscription a = Subscription.CreateSubscription("http://127.0.0.1:1/a.xml", Subscription.CredentialMode.Custom, "ann", "pa", "");
			Subscription b = Subscription.CreateSubscription("http://127.0.0.1:1/b.xml", Subscription.CredentialMode.Custom, "bob", "pb", "");
			// OK is pressed without edits; each subscription must come back with the user name and
			// password it was created with.
			using (DialogSubscriptionSettings dlg = new DialogSubscriptionSettings(new ArrayList { a, b }))
			{
				dlg.Show();
				Find<Button>(dlg, "btnOk").PerformClick();
			}
			Assert.Equal(new[] { "ann", "pa", "bob", "pb" }, new[] { a.UserName, a.Password, b.UserName, b.Password });
		}

		static Subscription Feed(SubscriptionManager subs, string name, string folderEID, bool ownFolder)
		{
			Subscription s = Subscription.CreateSubscription("http://127.0.0.1:1/" + name + ".xml", Subscription.CredentialMode.None, "", "", "");
			s.title = name;
			s.LocalFolderEID = folderEID;
			s.AutoFolderName = ownFolder;
			subs.AddSubLocal(s);
			return s;
		}

		static void Paths(TreeNodeCollection nodes, string path, List<string> paths)
		{
			foreach (TreeNode node in nodes)
			{
				TreeViewFeedInfo fi = node.Tag as TreeViewFeedInfo;
				paths.Add(path + node.Text + (fi == null ? "" : " " + fi.XmlUrl));
				Paths(node.Nodes, path + node.Text + "/", paths);
			}
		}

		/// <summary>Manage Subscriptions' tree through TreeViewToOPML, back through the Add Subscriptions wizard's OPML reader.</summary>
		[Fact]
		public void ManageSubscriptions_TreeExportsToOpmlAndImportsBackInItsFolders()
		{
			// Set before OnConnection so that startup runs without the welcome wizard.
			ConfigInfo.ShowWelcomeWizard = false;
			Connect connect = new Connect();
			Array custom = new object[0];
			connect.OnConnection(new Outlook.Application(), Extensibility.ext_ConnectMode.ext_cm_Startup, new Microsoft.Office.Core.COMAddIn(), ref custom);
			connect.OnStartupComplete(ref custom);
			try
			{
				// A feed in a folder of its own under Tech, one filed into Tech itself, one with no folder yet.
				Outlook.MAPIFolder tech = connect.postManager.NewsFolder.Folders.Add("Tech", Outlook.OlItemType.olPostItem);
				// Emptied so that only the three feeds below appear in the tree.
				connect.InboxSubs.ClearSubscriptionList();
				Feed(connect.InboxSubs, "own", tech.Folders.Add("own", Outlook.OlItemType.olPostItem).EntryID, true);
				Feed(connect.InboxSubs, "filed", tech.EntryID, false);
				Feed(connect.InboxSubs, "loose", "", true);

				XmlDocument opml;
				using (DialogManageSubscriptions dlg = new DialogManageSubscriptions(connect))
				{
					dlg.Show();
					opml = new TreeViewToOPML(Find<TreeView>(dlg, "tvSubs"), false).CreateOPML(true, TreeViewToOPML.TAG_TYPE.SUBSCRIPTION);
				}
				TreeView back = new TreeView();
				OpmlToTreeView reader = new OpmlToTreeView();
				// Each node the reader raises is added to its parent collection here; this is what
				// builds the tree named back.
				reader.OnAddTreeNode += delegate(TreeNodeCollection parent, TreeNode node) { parent.Add(node); };
				reader.TransformOpmlToTreeView(back, opml.OuterXml, false);

				List<string> paths = new List<string>();
				Paths(back.Nodes, "", paths);
				// Expected order: the folder, then its own-folder feed and its filed feed beneath
				// it, then the loose feed at top level.
				Assert.Equal(new string[] { "Tech", "Tech/own http://127.0.0.1:1/own.xml", "Tech/filed http://127.0.0.1:1/filed.xml", "loose http://127.0.0.1:1/loose.xml" }, paths);
			}
			finally
			{
				// No OnBeginShutdown: it ends retrieval for the whole process (a static flag), and a later test retrieves.
				connect.OnDisconnection(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			}
		}
	}
}
