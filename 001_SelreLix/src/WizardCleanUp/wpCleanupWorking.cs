/*
 * Runs the cleanup chosen on earlier pages once this page appears. OnSetActive locks the buttons
 * and starts a one-shot timer. The tick copies the options into the saved settings, then walks
 * each chosen root folder recursively, and unlocks Finish whether the run succeeded or failed.
 * When archiving, the archive store is opened once for the whole run and removed again in a
 * finally block. Each folder's posts are sorted newest first, so a post's index equals the number
 * of newer posts, which the keep-newest-N rule uses.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using SelreLix.WizardBase;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix.WizardCleanUp
{
	/// <summary>
	/// Does the cleanup the earlier pages chose, walking the news and/or clippings folder trees:
	/// posts older than the chosen age, or beyond the newest N of a folder, are deleted or moved
	/// into the archive .pst (same folder tree). Unread and flagged posts are kept when asked.
	/// </summary>
	public class wpCleanupWorking : wpCleanupBase
	{
		private Connect inboxConnect;
		/// <summary>
		/// Posts moved or deleted in the current run. It is reset before each run and shown in the
		/// status even when the run fails partway.
		/// </summary>
		private int numCleaned;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Timer tmrStart;

		public wpCleanupWorking(Connect inboxConnect)
		{
			this.inboxConnect = inboxConnect;
			InitializeComponent();
		}

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			// Finish is shown in place of Next but disabled, and Cancel is disabled, so the wizard
			// cannot be left mid-run; the tick enables Finish at the end.
			Wizard.SetWizardButtons(WizardButton.DisabledFinish | WizardButton.DisabledCancel);
			lblStatus.Text = _S("Working");
			// The work starts once the page is on screen.
			tmrStart.Start();

			return true;
		}

		private void tmrStart_Tick(object sender, EventArgs e)
		{
			// The timer is stopped first so the work runs once per activation; its interval is 100
			// ms.
			tmrStart.Stop();
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				SaveSettings();
				numCleaned = 0;
				DoCleanup();
				ConfigInfo.LastCleanupRun = DateTime.Now;
				lblStatus.Text = _S("Done", numCleaned);
			}
			catch (Exception ex)
			{
				SelreLix.Util.Logger.Error("wpCleanupWorking.DoCleanup: ", ex);
				lblStatus.Text = _S("Failed", numCleaned, ex.Message);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
			// This sits outside the try, so Finish is enabled after success and failure alike.
			Wizard.SetWizardButtons(WizardButton.Finish);
		}

		private void SaveSettings()
		{
			ConfigInfo.CleanupRemoveOlderPosts = CleanupOptions.RemoveOlderPosts;
			ConfigInfo.CleanupOlderPostsDays = CleanupOptions.OlderPostsDays;
			ConfigInfo.CleanupKeepTotalPosts = CleanupOptions.KeepTotalPosts;
			ConfigInfo.CleanupKeepTotalPostsNum = CleanupOptions.KeepTotalPostsNum;
			ConfigInfo.CleanupIgnoreUnreadPosts = CleanupOptions.IgnoreUnreadPosts;
			ConfigInfo.CleanupIgnoreFlaggedPosts = CleanupOptions.IgnoreFlaggedPosts;
			ConfigInfo.CleanupArchivePosts = CleanupOptions.ArchivePosts;
			ConfigInfo.CleanupArchiveFile = CleanupOptions.ArchiveFile;
		}

		private void DoCleanup()
		{
			FolderMonitor folderMonitor = inboxConnect.folderMonitor;
			ArrayList roots = new ArrayList();
			if (CleanupOptions.CleanNews && folderMonitor.newsFolder != null)
				roots.Add(folderMonitor.newsFolder);
			if (CleanupOptions.CleanClippings && folderMonitor.clipFolder != null)
				roots.Add(folderMonitor.clipFolder);

			Outlook.NameSpace session = null;
			Outlook.MAPIFolder archiveRoot = null;
			// The store is opened only when there is a folder to clean, since roots[0] supplies
			// the session.
			if (CleanupOptions.ArchivePosts && roots.Count > 0)
			{
				// A store added by AddStore comes last among the session's top folders.
				session = ((Outlook.MAPIFolder)roots[0]).Session;
				session.AddStore(CleanupOptions.ArchiveFile);
				archiveRoot = session.Folders.GetLast();
			}
			try
			{
				foreach (Outlook.MAPIFolder root in roots)
					CleanFolder(root, archiveRoot);
			}
			finally
			{
				// Removing the store here detaches the archive even if cleaning a folder throws.
				if (archiveRoot != null)
					session.RemoveStore(archiveRoot);
			}
		}

		private void CleanFolder(Outlook.MAPIFolder folder, Outlook.MAPIFolder archiveParent)
		{
			lblStatus.Text = _S("CleaningFolder", folder.Name);
			lblStatus.Refresh();

			// The archive mirrors the source tree: each folder gets a same-named child under the
			// archive parent, and its subfolders recurse with that child as their parent. Without
			// archiving, null is passed all the way down and posts are deleted.
			Outlook.MAPIFolder archiveFolder = archiveParent == null ? null : GetOrAddFolder(archiveParent, folder.Name);

			ArrayList posts = new ArrayList();
			// Only PostItems are collected, into a list so they can be sorted; other item kinds
			// are never touched.
			foreach (object item in folder.Items)
			{
				if (item is Outlook.PostItem)
					posts.Add(item);
			}
			posts.Sort(new NewestFirst());

			// Example: with OlderPostsDays 30, a run at noon sets the cutoff to noon 30 days
			// earlier, and any post whose feed date is before that counts as old.
			DateTime cutoff = DateTime.Now.AddDays(-CleanupOptions.OlderPostsDays);
			for (int i = 0; i < posts.Count; i++)
			{
				Outlook.PostItem post = (Outlook.PostItem)posts[i];
				bool old = CleanupOptions.RemoveOlderPosts && FeedDate(post) < cutoff;
				// Newest first means i posts are newer than this one. With KeepTotalPostsNum 50,
				// indexes 0 to 49 are kept and index 50 onward is over the limit.
				bool overLimit = CleanupOptions.KeepTotalPosts && i >= CleanupOptions.KeepTotalPostsNum;
				// Either rule marks a post, after which the unread and flagged checks can still
				// spare it. A spared post keeps its index, so it still uses a slot in the limit.
				if (!old && !overLimit)
					continue;
				if (CleanupOptions.IgnoreUnreadPosts && post.UnRead)
					continue;
				if (CleanupOptions.IgnoreFlaggedPosts && post.IsMarkedAsTask)
					continue;
				if (archiveFolder != null)
					post.Move(archiveFolder);
				else
					post.Delete();
				numCleaned++;
			}

			// Subfolders are cleaned after this folder's posts, each with this folder's archive
			// counterpart as its parent.
			foreach (Outlook.MAPIFolder child in folder.Folders)
				CleanFolder(child, archiveFolder);
		}

		/// <summary>
		/// Names are matched with exact, case-sensitive string equality, and the first match wins.
		/// A missing folder is created as a post folder.
		/// </summary>
		private static Outlook.MAPIFolder GetOrAddFolder(Outlook.MAPIFolder parent, string name)
		{
			foreach (Outlook.MAPIFolder child in parent.Folders)
			{
				if (child.Name == name)
					return child;
			}
			return parent.Folders.Add(name, Outlook.OlItemType.olPostItem);
		}

		/// <summary>The post's date in its feed (PostManager's "Publish Date"), else the day it was filed.</summary>
		private static DateTime FeedDate(Outlook.PostItem post)
		{
			object date = PostManager.PostProperty(post, "PublishDate");
			return date == null ? post.CreationTime : (DateTime)date;
		}

		private class NewestFirst : IComparer
		{
			public int Compare(object x, object y)
			{
				// Comparing y to x reverses the usual order, so the later date sorts first.
				return FeedDate((Outlook.PostItem)y).CompareTo(FeedDate((Outlook.PostItem)x));
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblStatus = new System.Windows.Forms.Label();
			this.tmrStart = new System.Windows.Forms.Timer();
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Size = new System.Drawing.Size(390, 23);
			this.titleLabel.Text = "Cleaning up";
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(88, 50);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(380, 100);
			this.lblStatus.TabIndex = 2;
			// 
			// tmrStart
			// 
			this.tmrStart.Interval = 100;
			this.tmrStart.Tick += new System.EventHandler(this.tmrStart_Tick);
			// 
			// wpCleanupWorking
			// 
			this.Controls.Add(this.lblStatus);
			this.Name = "wpCleanupWorking";
			((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
