/*
 * A hidden form that background code goes through to reach the tray icon, the progress window and
 * the post manager. The constructor creates a window handle so calls can be marshalled at once.
 * Most public methods pass themselves and their arguments to Marshalled, or call Invoke directly,
 * and do their work only once they run on the form's thread. InitGUIElements must run first,
 * because it fills connect, progress and notifyIcon, which later calls dereference. The numAlerts
 * field links ShowAlertsIcon, ShowBusyIcon and tray clicks: pending alerts keep the icon visible
 * and make a click open the alerts instead of the progress window.
 */
using System;
using System.Windows.Forms;
using System.Web.Services.Protocols;
using System.Net.Sockets;


using SelreLix.FeedWebService;

using SelreLix.FindFeedsService;
using System.Xml.XPath;

#pragma warning disable 1591

namespace SelreLix.Dialogs
{
    /// <summary>
    /// Several delegates below match the signature of the method that hands them to Invoke, so that
    /// call can be replayed on the form's thread with the same arguments.
    /// </summary>
    internal delegate void SearchForFeedsDelegate(string[] searchTerms,
       Microsoft.Office.Core.CommandBarComboBox cbcmb, bool startSearch);

    internal delegate void UpdateAvailableDelegate(string currentVersion, string downloadUrl);

    internal delegate void ShowAlertsIconDelegate(bool show, int numAlerts, string message);
    internal delegate void ConnectionFailedAlertDeletage(string message);

    internal delegate void ShowBusyIconDelegate(bool show, int numNewPosts);

    internal delegate void ShowSyncServiceAvailableDelegate();

    internal delegate void ShowMachineIdErrorDelegate();

    internal delegate void ShowCredentialsErrorDelegate();

    internal delegate void SetFeedDispositionDelegate(int index, string disposition, bool feedComplete);
    internal delegate string DoAddItemsDelegate(string folderName, string folderEID, PostItemInfo[] items,
        ExtensionManager extManager, int siteIndex, string disposition, int subscriptionID, bool folderType,
        FolderInfo.FolderType ftype, string podcastFolderID, out int numNewItems, out bool itemsAddComplete);

    internal delegate void DoAddItemDelegate(string folderName, string title, string description,
        string feedName, DateTime pubDate);

    internal delegate void ShowSubscriptionOverloadDelegate();

    internal delegate void MarkAllPostsReadDelegate();

    internal delegate void ShowTestConnectionDelegate();

    internal delegate void AddFeedsDelegate(string[] feeds);

    public delegate void SetStatusDialogDelegate(string statusTitle, string statusMessage, params object[] args);

    public delegate void CloseStatusDialogDelegate();

    internal delegate void ManualFolderDoesNotExistDelegate(string folderName);
    internal delegate void ShowFetchFromSourceDelegate();

    internal delegate void DoSetTaskTrayTextDelegate(string text);
    internal delegate bool DoIsOnlineDelegate();

    internal delegate void InitGUIElementsDelegate(Connect connectObj);
    internal delegate void AddOutlookComboBox(Microsoft.Office.Core.CommandBarComboBox cbcmb, Connect connObj);

    /// <summary>
    /// The add-in's hidden form (Connect.SyncForm), created on the host's UI thread. Worker threads
    /// call it; each call is marshalled to that thread. It owns the tray icon and the progress window.
    /// </summary>
    internal class SearchDialog : GlobalizedForm
    {
        /// <summary>
        /// Set by InitGUIElements or AddOutlookComboBox and null before then; tray clicks, alert
        /// counts and every post-manager call go through it.
        /// </summary>
        private Connect connect;
        private NGNotifyIcon notifyIcon;
        private DialogProgress progress;
        /// <summary>
        /// Unread alert count from the last ShowAlertsIcon call, and 0 whenever the alert icon is
        /// hidden; a nonzero value keeps ShowBusyIcon from hiding the icon and sends tray clicks to
        /// the alerts.
        /// </summary>
        private int numAlerts;

        /// <summary>
        /// CreateHandle gives the form a window without showing it; without a handle,
        /// InvokeRequired returns false on every thread, so worker calls would run unmarshalled.
        /// </summary>
        public SearchDialog()
        {
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.None;
            // A borderless 1x1 form kept out of the taskbar stays effectively invisible even if it
            // is ever shown.
            Size = new System.Drawing.Size(1, 1);
            Title = _S("Title");
            CreateHandle();
        }

        /// <summary>
        /// Returns false on the form's thread so the caller carries on; otherwise it runs d
        /// synchronously on that thread and returns true, and the caller must return at once
        /// because the replayed call has already done the work. Invoke blocks until the call
        /// finishes and rethrows its exceptions on the calling thread.
        /// </summary>
        private bool Marshalled(Delegate d, params object[] args)
        {
            if (!InvokeRequired)
                return false;
            Invoke(d, args);
            return true;
        }

        /// <summary>
        /// Must come before any method that touches progress, notifyIcon or connect, since these
        /// stay null until this runs.
        /// </summary>
        public void InitGUIElements(Connect connectObj)
        {
            if (Marshalled(new InitGUIElementsDelegate(InitGUIElements), connectObj)) return;
            connect = connectObj;
            progress = new DialogProgress();
            progress.SizeForm();
            // Not shown here: it stays hidden until a caller shows it.
            progress.ClearAll();
            notifyIcon = new NGNotifyIcon();
            // Tray icon setup failures are logged and not rethrown, so the add-in keeps loading;
            // notifyIcon stays assigned either way and later calls still use it.
            try
            {
                notifyIcon.Init();
                notifyIcon.InitStatusCallback(new EventHandler(OnShowStatus));
                notifyIcon.InitUserClickCallback(new EventHandler(OnTrayClick));
                notifyIcon.PostInit();
                notifyIcon.Text = Title;
            }
            catch (Exception ex)
            {
                SelreLix.Util.Logger.Error("SearchDialog.InitGUIElements: tray icon", ex);
            }
        }

        /// <summary>
        /// Called back from the tray icon's status action; Activate after Show brings an already
        /// open progress window to the front.
        /// </summary>
        private void OnShowStatus(object sender, EventArgs e)
        {
            progress.Show();
            progress.Activate();
        }

        /// <summary>
        /// With alerts pending (numAlerts &gt; 0) a click opens the alerts; otherwise it opens the
        /// progress window.
        /// </summary>
        private void OnTrayClick(object sender, EventArgs e)
        {
            if (numAlerts > 0)
                connect.postManager.ShowAlerts();
            else
                OnShowStatus(sender, e);
        }

        /// <summary>
        /// Clears the progress rows at the start of a retrieve, and shows the window only when the
        /// ShowProgress setting is on.
        /// </summary>
        public void ResetStats()
        {
            if (Marshalled(new MethodInvoker(ResetStats))) return;
            progress.ClearAll();
            if (ConfigInfo.ShowProgress)
            {
                progress.Show();
                // the designer's place is off every screen until a position is saved
                if (!SystemInformation.VirtualScreen.Contains(progress.Location))
                    progress.Location = new System.Drawing.Point(100, 100);
                progress.Activate();
            }
        }

        public void ManualFolderDoesNotExist(string folderName)
        {
            if (Marshalled(new ManualFolderDoesNotExistDelegate(ManualFolderDoesNotExist), folderName)) return;
            MsgBox("ManualFolderDoesNotExist", MessageBoxIcon.Warning, folderName);
        }

        /// <summary>
        /// Passing zero new posts means that hiding never shows a balloon; the icon is hidden only
        /// if no alerts are pending.
        /// </summary>
        public void ShowBusyIcon(bool show)
        {
            ShowBusyIcon(show, 0);
        }

        /// <summary>
        /// Example: show false with 3 new posts and notifications on shows the icon with a 5000 ms
        /// balloon for 3 posts; show false with 0 posts hides the icon only when numAlerts is 0, so
        /// an alert icon survives the end of a retrieve.
        /// </summary>
        public void ShowBusyIcon(bool show, int numNewPosts)
        {
            if (Marshalled(new ShowBusyIconDelegate(ShowBusyIcon), show, numNewPosts)) return;
            if (show)
            {
                notifyIcon.Text = _S("Retrieving");
                notifyIcon.Visible = true;
            }
            else if (numNewPosts > 0 && ConfigInfo.ShowNewMessageNotification)
            {
                notifyIcon.Visible = true;
                notifyIcon.Text = _S("NewPosts", numNewPosts);
                notifyIcon.ShowBalloon(NGNotifyIcon.BalloonIcon.Info, notifyIcon.Text, Title, 5000);
            }
            else if (numAlerts == 0)
                notifyIcon.Visible = false;
        }

        /// <summary>
        /// Stores a Yes answer as FetchFromSource and any other answer as false, then clears
        /// ShowFetchFromSourceMessage to record that the question has been asked.
        /// </summary>
        public void ShowFetchFromSourceDialog()
        {
            if (Marshalled(new ShowFetchFromSourceDelegate(ShowFetchFromSourceDialog))) return;
            ConfigInfo.FetchFromSource = MsgBox("FetchFromSource", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            ConfigInfo.ShowFetchFromSourceMessage = false;
        }

        /// <summary>
        /// Stamps the progress window with the finish time and replaces the retrieving tooltip set
        /// by ShowBusyIcon with the plain title.
        /// </summary>
        public void RetrieveComplete()
        {
            if (Marshalled(new MethodInvoker(RetrieveComplete))) return;
            progress.SetLastUpdate(DateTime.Now);
            notifyIcon.Text = Title;
        }

        public void ShowCredentialsError()
        {
            if (Marshalled(new ShowCredentialsErrorDelegate(ShowCredentialsError))) return;
            MsgBox("CredentialsError", MessageBoxIcon.Error);
        }

        public void ShowMachineIdError()
        {
            if (Marshalled(new ShowMachineIdErrorDelegate(ShowMachineIdError))) return;
            MsgBox("MachineIdError", MessageBoxIcon.Error);
        }

        public void ShowSyncServiceAvailable()
        {
            if (Marshalled(new ShowSyncServiceAvailableDelegate(ShowSyncServiceAvailable))) return;
            notifyIcon.ShowBalloonLeaveIcon(NGNotifyIcon.BalloonIcon.Info, _S("SyncServiceAvailable"), Title, 5000);
        }

        /// <summary>
        /// AddItems also calls this, already on the form's thread, so there Marshalled returns
        /// false and the row updates directly.
        /// </summary>
        public void SetFeedDisposition(int index, string disposition, bool feedComplete)
        {
            if (Marshalled(new SetFeedDispositionDelegate(SetFeedDisposition), index, disposition, feedComplete)) return;
            progress.SetFeedDisposition(index, disposition, feedComplete);
        }

        public void SetTaskTrayText(string text)
        {
            if (Marshalled(new DoSetTaskTrayTextDelegate(SetTaskTrayText), text)) return;
            notifyIcon.Text = text;
        }

        public void UpdateItemsInCurrentFolder()
        {
            if (Marshalled(new MethodInvoker(UpdateItemsInCurrentFolder))) return;
            connect.postManager.UpdateItemsInCurrentFolder();
        }

        public void SyncItemStates(System.Collections.ArrayList syncedStates)
        {
            if (Marshalled(new Action<System.Collections.ArrayList>(SyncItemStates), syncedStates)) return;
            connect.postManager.SyncItemStates(syncedStates);
        }

        public void AddFeeds(string[] feedNames)
        {
            // The array is wrapped because a string[] passed straight to params object[] would
            // itself be taken as the argument list, spreading each name into a separate argument;
            // wrapped, it arrives as one string[] argument.
            if (Marshalled(new AddFeedsDelegate(AddFeeds), new object[] { feedNames })) return;
            progress.AddFeeds(feedNames);
        }

        public void SyncFolders()
        {
            if (Marshalled(new MethodInvoker(SyncFolders))) return;
            connect.postManager.SyncFolders();
        }

        public void SyncClippings(string globalSyncToken, ExtensionManager extManager)
        {
            if (Marshalled(new Action<string, ExtensionManager>(SyncClippings), globalSyncToken, extManager)) return;
            connect.postManager.SyncClippings(extManager);
        }

        /// <summary>
        /// The alert count is read from connect on the calling thread before marshalling; passing
        /// no message means no balloon is shown.
        /// </summary>
        public void ShowAlertsIcon(bool show)
        {
            ShowAlertsIcon(show, connect.NGAlerts.NumberOfUnreadAlerts, null);
        }

        /// <summary>
        /// Hiding resets numAlerts to 0, so ShowBusyIcon may hide the icon again and tray clicks go
        /// back to the progress window; a warning balloon appears only when showing with a non-null
        /// message.
        /// </summary>
        public void ShowAlertsIcon(bool show, int numAlerts, string message)
        {
            if (Marshalled(new ShowAlertsIconDelegate(ShowAlertsIcon), show, numAlerts, message)) return;
            this.numAlerts = show ? numAlerts : 0;
            notifyIcon.Visible = show;
            if (show && message != null)
                notifyIcon.ShowBalloon(NGNotifyIcon.BalloonIcon.Warning, message, Title, 5000);
        }

        /// <summary>
        /// Invoke returns the boxed result of the replayed call, which is unboxed back to bool
        /// here.
        /// </summary>
        public bool IsOnline()
        {
            if (InvokeRequired)
                return (bool)Invoke(new DoIsOnlineDelegate(IsOnline));
            return connect.postManager.IsOnline();
        }

        /// <summary>
        /// Returns the EID of the folder that received the items, which differs from folderEID when
        /// a folder had to be looked up again.
        /// </summary>
        public string AddItems(string folderName, string folderEID, PostItemInfo[] items,
            ExtensionManager extManager, int siteIndex, string disposition, int subscriptionID, bool autoFolderName,
            FolderInfo.FolderType ftype, string podcastFolderID, out int numNewItems, out bool usingNewFolder)
        {
            if (InvokeRequired)
            {
                // An anonymous method cannot capture out parameters, so the replayed call writes
                // to these locals, which are copied out after Invoke returns.
                string eid = null;
                int added = 0;
                bool newFolder = false;
                Invoke(new MethodInvoker(delegate { eid = AddItems(folderName, folderEID, items, extManager, siteIndex, disposition, subscriptionID, autoFolderName, ftype, podcastFolderID, out added, out newFolder); }));
                numNewItems = added;
                usingNewFolder = newFolder;
                return eid;
            }
            numNewItems = 0;
            usingNewFolder = false;
            // A null, empty or no-longer-existing EID is resolved again from the folder name and
            // subscription, and usingNewFolder tells the caller to keep the returned EID.
            if (folderEID == null || folderEID.Length == 0 || !connect.postManager.DoesFolderExistByEID(folderEID))
            {
                folderEID = connect.postManager.GetFolderEID(folderName, subscriptionID, autoFolderName);
                usingNewFolder = true;
            }
            bool complete;
            try
            {
                connect.postManager.AddItems(folderEID, items, extManager, ftype, podcastFolderID, out numNewItems, out complete);
            }
            catch (PostManagerFastAddException)
            {
                ConfigInfo.UseFastAddMode = false;
                connect.postManager.AddItems(folderEID, items, extManager, ftype, podcastFolderID, out numNewItems, out complete);
            }
            // An empty disposition is replaced by the localized new-items text, for example a
            // count of 4 when numNewItems is 4, and the feed's progress row is marked complete.
            SetFeedDisposition(siteIndex, disposition.Length > 0 ? disposition : _S("NewItems", numNewItems), true);
            return folderEID;
        }

        /// <summary>
        /// Not marshalled, so it runs on the calling thread; it also sets connect, and every later
        /// text change in the combo box starts a search.
        /// </summary>
        public void AddOutlookComboBox(Microsoft.Office.Core.CommandBarComboBox cbcmb, Connect connObj)
        {
            connect = connObj;
            cbcmb.Change += new Microsoft.Office.Core._CommandBarComboBoxEvents_ChangeEventHandler(OnSearchBoxChange);
        }

        private void OnSearchBoxChange(Microsoft.Office.Core.CommandBarComboBox cbcmb)
        {
            SearchForFeeds(new string[] { cbcmb.Text }, cbcmb, true);
        }

        /// <summary>
        /// Terms are joined with spaces and trimmed: {" news ", ""} becomes "news", and a blank
        /// result returns without opening the wizard.
        /// </summary>
        public void SearchForFeeds(string[] searchTerms, Microsoft.Office.Core.CommandBarComboBox cbcmb, bool startSearch)
        {
            if (Marshalled(new SearchForFeedsDelegate(SearchForFeeds), searchTerms, cbcmb, startSearch)) return;
            string terms = string.Join(" ", searchTerms).Trim();
            if (terms.Length == 0)
                return;
            using (SelreLix.WizardAddSubscriptions.WizardFormAddSubscriptions wizard =
                new SelreLix.WizardAddSubscriptions.WizardFormAddSubscriptions(connect.folderMonitor, connect.InboxSubs))
            {
                wizard.SearchTerm = terms;
                // The handler runs once the wizard appears; it switches to the search page and,
                // when startSearch is set, presses Next so the search starts without a click.
                wizard.Shown += delegate
                {
                    wizard.ActivatePage("wpAddSubscriptionSearchForFeeds");
                    if (startSearch)
                        wizard.OnClickNext(this, EventArgs.Empty);
                };
                connect.ShowAddSubscriptions(wizard);
            }
        }

        /// <summary>
        /// The tray icon and progress window are released only on explicit disposal; the progress
        /// window is made closable before it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (notifyIcon != null)
                {
                    notifyIcon.Visible = false;
                    notifyIcon.Dispose();
                    notifyIcon = null;
                }
                if (progress != null)
                {
                    progress.AllowClose = true;
                    progress.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}

#pragma warning restore 1591
