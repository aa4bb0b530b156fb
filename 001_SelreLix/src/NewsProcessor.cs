/*
 * Runs feed retrieval passes in the background and turns each feed's parsed items into post
 * records, which it hands to the sync form for storage in local folders. StartRetrieve claims a
 * process-wide retrieving flag and starts one thread. That thread calls RetrieveNews, which syncs
 * subscription and read states, picks the subscription list for the mode, and then starts
 * ConfigInfo.ThreadCount workers that take subscriptions one at a time through
 * GetNextSubscription. Each worker's ProcessSubscription reads the item XML, fixes links, saves or
 * lists attachments, renders the body through BuildItem, keeps the new items and passes them to
 * Connect.SyncForm.AddItems. The static cancel and shutdown flags are shared by all threads, and
 * the new-post total is summed under its own lock.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Net;
using System.Web;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using SelreLix.Util;
using Connect = SelreLix.Connect;
using Logger = SelreLix.Util.Logger;

namespace SelreLix
{
    /// <summary>
    /// Holds the state of one retrieval at a time: the subscription array, the shared index that
    /// workers take from, the new-post total and the force flags for the pass. The static flags are
    /// shared by all instances.
    /// </summary>
    public class NewsProcessor : GlobalizedObject
    {
        /// <summary>
        /// Raised on the background retrieval thread, with null event args, just before the busy
        /// icon is shown and downloading begins.
        /// </summary>
        public event StartRetrieveEventHandler OnStartRetrieve;
        /// <summary>
        /// Raised on the background thread after RetrieveNews returns; the args carry whether the
        /// pass was canceled.
        /// </summary>
        public event EndRetrieveEventHandler OnEndRetrieve;

        /// <summary>
        /// Subscriptions for the current pass. StartSpecificRetrieve sets it for Specific mode;
        /// RetrieveNews replaces it for the other modes. It is then sorted in place before any
        /// worker reads it.
        /// </summary>
        protected SelreLix.Aggregator.Subscription[] sites;
        /// <summary>
        /// Next position in sites to hand out. It is reset to zero before the workers start and
        /// advanced only under lock(this) in GetNextSubscription.
        /// </summary>
        protected int nextSubscriptionIndex;
        private PostManager postManager;
        private SelreLix.Aggregator.SubscriptionManager news;
        /// <summary>
        /// Static, so at most one retrieval runs across all instances; it is set and cleared under
        /// lock(typeof(NewsProcessor)).
        /// </summary>
        private static volatile bool retrieving = false;
        /// <summary>
        /// Checked by workers before they take each subscription. A cancel lets subscriptions
        /// already in progress finish but starts no new ones. It is reset only when a new pass
        /// starts.
        /// </summary>
        private static volatile bool cancel = false;
        /// <summary>
        /// Once set, it is never cleared here; it suppresses UI updates, message boxes and the
        /// cleanup after a pass.
        /// </summary>
        private static volatile bool shutdown = false;
        /// <summary>
        /// Sum of new posts across all workers for this pass; zeroed in RetrieveNews and added to
        /// under numNewPostsLock.
        /// </summary>
        private int numNewPosts;
        /// <summary>
        /// Options set by the three-argument StartSpecificRetrieve and cleared in the finally of
        /// the thread body, so they apply to one pass only.
        /// </summary>
        private bool forceDownload = false;
        private bool forceDownloadOldItems = false;
        /// <summary>
        /// Read once at construction, so later config changes don't affect this instance.
        /// </summary>
        private bool showBusyIcon = ConfigInfo.ShowBusyIcon;
        private object numNewPostsLock = new Object();
        /// <summary>
        /// Mode and start time of the current pass. retrieveTime is passed to the interval checks
        /// and to every feed retrieval, so all of them use one reference time.
        /// </summary>
        private RetrieveMode retrieveMode;
        private DateTime retrieveTime;
        private bool showLinksAtBottom;

        static string stylePath = "";
        static bool suppressStylesheet = false;

        /// <summary>
        /// Column mappings and XPath namespaces, reloaded by LoadCustomFieldMappings at the start
        /// of every RetrieveNews; ProcessSubscription needs parseNamespaces to be non-null.
        /// </summary>
        private PostItemCustomFieldInternal[] customFields = null;
        private ParsingNamespace[] parseNamespaces = null;

        /// <summary>
        /// The manager being retrieved, exposed statically so that CancelRetrieve can stop its
        /// downloads from any thread; it is null while no pass is running.
        /// </summary>
        static SelreLix.Aggregator.SubscriptionManager currentNews = null;

        /// <summary>
        /// Workers for the current pass; RetrieveNews joins them all before it goes on with the
        /// steps that follow the downloads.
        /// </summary>
        private Thread[] retrieveThreads;

        static NewsProcessor()
        {
            stylePath = NGUtils.GetAssemblyDir() + "ngstyles.css";
            suppressStylesheet = ConfigInfo.SuppressStylesheet;
        }

        public NewsProcessor(PostManager postManager, SelreLix.Aggregator.SubscriptionManager news)
        {
            this.postManager = postManager;
            this.news = news;
            showLinksAtBottom = ConfigInfo.ShowLinksAtBottom;
        }

        /// <summary>
        /// Retrieves only the given subscriptions; an empty array does nothing. The array is cloned
        /// because RetrieveNews sorts sites in place, so the caller's array keeps its own order.
        /// </summary>
        public void StartSpecificRetrieve(SelreLix.Aggregator.Subscription[] sites)
        {
            if (sites.Length > 0)
            {
                this.sites = (SelreLix.Aggregator.Subscription[])sites.Clone();

                StartRetrieve(RetrieveMode.Specific);
            }
        }

        /// <summary>
        /// Same as the one-argument form, but also sets the force flags: forceDownload keeps items
        /// that are already stored, and forceDownloadOldItems asks the retriever for old items even
        /// when ShowOldItems is off.
        /// </summary>
        public void StartSpecificRetrieve(SelreLix.Aggregator.Subscription[] sites, bool forceDownload, bool forceDownloadOldItems)
        {
            if (sites.Length > 0)
            {
                this.sites = (SelreLix.Aggregator.Subscription[])sites.Clone();
                this.forceDownload = forceDownload;
                this.forceDownloadOldItems = forceDownloadOldItems;

                StartRetrieve(RetrieveMode.Specific);
            }
        }

        /// <summary>
        /// Returns at once if the post store isn't initialized or a pass is already running.
        /// Otherwise it claims the flag and starts the work on a new thread, returning before any
        /// feed is fetched.
        /// </summary>
        public void StartRetrieve(RetrieveMode mode)
        {
            if (postManager.IsInitialized() == false)
            {
                return;
            }

            // The check and the set happen under one lock, so two callers can't both start a pass.
            lock (typeof(NewsProcessor))
            {
                if (retrieving)
                {
                    return;
                }
                retrieving = true;
            }

            retrieveTime = DateTime.Now;
            retrieveMode = mode;

            // Interval and Global passes end early when no subscription is due. The flag must be
            // released here, because the finally in the thread body never runs on this path.
            if (retrieveMode == RetrieveMode.Interval)
            {
                if (news.AreSubscriptionsOnCustomInterval(retrieveTime) == false)
                {
                    lock (typeof(NewsProcessor))
                    {
                        retrieving = false;
                    }
                    return;
                }
            }
            else if (retrieveMode == RetrieveMode.Global)
            {
                if (news.AreSubscriptionsOnGlobalInterval() == false)
                {
                    lock (typeof(NewsProcessor))
                    {
                        retrieving = false;
                    }
                    return;
                }
            }

            // Cleared only here, so a cancel issued after the previous pass doesn't carry into
            // this one.
            cancel = false;

            Thread newsProcessorThread = new Thread(new ThreadStart(RetrieveAndSendToOutlook));
            newsProcessorThread.Name = "NewsProcessor.RetrieveAndSendToOutlook";
            newsProcessorThread.Start();
        }
       
        /// <summary>
        /// Reads the flag under the same lock the writers use.
        /// </summary>
        public static bool IsRetrieving()
        {
            bool result;
            lock (typeof(NewsProcessor))
            {
                result = retrieving;
            }
            return result;
        }

        /// <summary>
        /// Sets the flag the workers poll and stops the active manager's downloads. When no pass is
        /// running, currentNews is null and only the flag is set.
        /// </summary>
        public static void CancelRetrieve()
        {
            cancel = true;
            if (currentNews != null)
            {
                currentNews.CancelDownloads();
            }
        }

        public static bool RetrieveCanceled
        {
            get
            {
                return cancel;
            }
        }

        /// <summary>
        /// Like CancelRetrieve, but also sets shutdown. This keeps the retrieval away from the UI
        /// and skips the cleanup after the pass, such as removing stale subscriptions and writing
        /// the OPML file.
        /// </summary>
        public static void CancelRetrieveForShutdown()
        {
            cancel = true;
            shutdown = true;
            if (currentNews != null)
            {
                currentNews.CancelDownloads();
            }
        }

        /// <summary>
        /// Body of the background thread: it prepares the UI and proxy, raises the start event,
        /// runs RetrieveNews, then updates the busy icon and raises the end event. The finally
        /// clears the force flags and the retrieving flag even if something throws, so later passes
        /// can start.
        /// </summary>
        protected void RetrieveAndSendToOutlook()
        {
            try
            {
                // Published before any download, so a cancel from another thread can reach this
                // manager.
                currentNews = news;

                Connect.SyncForm.ResetStats();
                // Warns when a manually chosen default folder no longer exists, but doesn't stop
                // the pass.
                if (ConfigInfo.DefaultFolderTypeAuto == false && ConfigInfo.DefaultFolderEntryID.Length > 0 && postManager.DoesFolderExistByEID(ConfigInfo.DefaultFolderEntryID) == false)
                {
                        Connect.SyncForm.ManualFolderDoesNotExist(ConfigInfo.DefaultFolderName);
                }

                if (ConfigInfo.RefreshProxyOnRetrieve)
                    SelreLix.Aggregator.SubscriptionManager.InitProxy();

                if (OnStartRetrieve != null)
                {
                    OnStartRetrieve(this, null);
                }

                if (showBusyIcon)
                {
                    Connect.SyncForm.ShowBusyIcon(true);
                }

                RetrieveNews();

                if (showBusyIcon && !shutdown)
                {
                    // A canceled pass reports zero new posts instead of its partial count.
                    Connect.SyncForm.ShowBusyIcon(false, cancel ? 0 : numNewPosts);
                }

                if (OnEndRetrieve != null)
                {
                    RetrieveCompleteEventArgs e = new RetrieveCompleteEventArgs(cancel);
                    OnEndRetrieve(this, e);
                }

                currentNews = null;
            }
            finally
            {
                forceDownload = false;
                forceDownloadOldItems = false;
                lock (typeof(NewsProcessor))
                {
                    retrieving = false;
                }
            }
        }

        /// <summary>
        /// Counts consecutive sync failures. The first two calls return true and raise the count
        /// from 0 to 1 and then from 1 to 2. From the third call on, the count is above one, so the
        /// service is marked unavailable and false is returned. A successful ReadSynchronize in
        /// RetrieveNews resets the count to zero.
        /// </summary>
        private bool CheckSyncServiceAvailable()
        {
            bool result = true;
            ConnectTester.TestGoogleConnection();

            if (ConfigInfo.SyncFailCount > 1)
            {
                ConfigInfo.SyncServiceUnavailable = true;
                // The fetch-from-source dialog is shown only when both settings ask for it.
                if (ConfigInfo.ShowFetchFromSourceMessage && ConfigInfo.ActivationRequired)
                {
                        Connect.SyncForm.ShowFetchFromSourceDialog();
                }
                result = false;
            }
            else
            {
                ConfigInfo.SyncFailCount++;
            }
            return result;
        }

        /// <summary>
        /// Sorts a failure from ReadSynchronize into one of two outcomes. Rethrowing abandons the
        /// whole pass through the outer catch in RetrieveNews. Returning quietly lets retrieval go
        /// on without synced states. It returns only for an unavailable service that has passed the
        /// failure limit; every other case, including any unrecognized exception, rethrows.
        /// </summary>
        private void ExamineConnectionError(Exception ex)
        {
            const int NETWORK_ERROR = 0;
            const int WEBSVC_ERROR = 1;
            const int ACCT_EXPIRED = 2;
            const int UNAVAIL_WEBSVC = 3;

            int errorType = -1;

            // An HTTP 401 reply counts as a credentials problem. Any other web failure, including
            // one with no response at all, counts as the service being unavailable.
            if (ex is System.Net.WebException)
            {
                WebException wex = (WebException)ex;
                HttpWebResponse response = (HttpWebResponse)wex.Response;
                if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    errorType = NETWORK_ERROR;
                }
                else
                {
                    errorType = UNAVAIL_WEBSVC;
                }
            }
            else if (ex is SoapException)
            {
                // SOAP faults are matched on their message text. A message starting with the
                // lowercase prefix is a machine id error, and the exact text Account Expired means
                // the account expired. Any other message leaves errorType at -1 and falls to the
                // default case.
                SoapException sex = (SoapException)ex;
                if (sex.Message.ToLower().StartsWith("codederrorlocation"))
                {
                    errorType = WEBSVC_ERROR;
                }
                else if (sex.Message.Equals("Account Expired"))
                {
                    errorType = ACCT_EXPIRED;
                }
            }

            switch (errorType)
            {
                case NETWORK_ERROR:
                    Connect.SyncForm.RetrieveComplete();
                    Connect.SyncForm.ShowCredentialsError();
                    throw ex;
                case WEBSVC_ERROR:
                    Connect.SyncForm.RetrieveComplete();
                    Connect.SyncForm.ShowMachineIdError();
                    throw ex;
                case ACCT_EXPIRED:
                    throw ex;
                // Execution continues past this switch only when CheckSyncServiceAvailable reports
                // that the failure limit has been reached.
                case UNAVAIL_WEBSVC:
                    if (CheckSyncServiceAvailable() == true)
                    {
                        throw ex;
                    }
                    break;
                default:
                    throw ex;
            }
        }

        /// <summary>
        /// Runs one whole pass on the background thread. It syncs subscriptions and read states,
        /// chooses the subscription list, starts the workers and waits for them. It then syncs post
        /// states and clippings and records completion; unless shutting down, it removes stale
        /// subscriptions and writes the OPML file. Exceptions are logged here and not rethrown, so
        /// the alert and RetrieveComplete calls at the end still run.
        /// </summary>
        protected void RetrieveNews()
        {
            try
            {
                Logger.Log(Logger.Level.INFO, "NewsProcessor.RetrieveNews started");

                // A manager initialization error is logged but doesn't stop the pass.
                if (news.InitErrorMessage != "")
                {
                    Logger.Error("init error msg:\r\n" + news.InitErrorMessage);
                }

                //get read sync state changes
                ArrayList syncedStates;
                // Subscription and read-state sync is skipped for Specific and Interval passes,
                // and whenever subscription sync is off.
                if (retrieveMode != RetrieveMode.Specific && retrieveMode != RetrieveMode.Interval && ConfigInfo.NGOSSyncSubscriptions)
                {
                    Connect.SyncForm.SetFeedDisposition(-1, this._S("SyncingSubs"), false);
                    Connect.SyncForm.SetTaskTrayText(this._S("SyncingSubs"));
                    Connect.SyncForm.UpdateItemsInCurrentFolder();
                    // Stays null if ReadSynchronize fails and the failure is swallowed;
                    // SyncItemStates is then called with null.
                    syncedStates = null;
                    try
                    {
                        syncedStates = news.ReadSynchronize();
                        // A successful read sync after an outage restores normal mode by resetting
                        // the unavailable flag, fetch-from-source and the dialog setting.
                        if (ConfigInfo.SyncServiceUnavailable == true && ConfigInfo.NGOSSyncSubscriptions == true)
                        {
                            Connect.SyncForm.ShowSyncServiceAvailable();
                            ConfigInfo.SyncServiceUnavailable = false;
                            ConfigInfo.FetchFromSource = false;
                            ConfigInfo.ShowFetchFromSourceMessage = true;
                        }
                        ConfigInfo.SyncFailCount = 0;
                    }
                    catch (Exception ex)
                    {
                        ExamineConnectionError(ex);
                    }

                    Connect.SyncForm.SetFeedDisposition(-1, this._S("SyncingStates"), false);
                    Connect.SyncForm.SetTaskTrayText(this._S("SyncingStates"));
                    Connect.SyncForm.SyncItemStates(syncedStates);
                }

                // Specific mode keeps the array set by StartSpecificRetrieve. The other modes load
                // a fresh list, and Global and Interval filter it by retrieveTime.
                if (retrieveMode == RetrieveMode.All)
                {
                    sites = news.GetCompleteSubscriptionList();
                }
                else if (retrieveMode == RetrieveMode.Global)
                {
                    sites = news.GetGlobalIntervalSubscriptionList(retrieveTime);
                }
                else if (retrieveMode == RetrieveMode.Interval)
                {
                    sites = news.GetCustomIntervalSubscriptionList(retrieveTime);
                }

                // Sorted in place by the subscriptions' own ordering. Workers take subscriptions
                // in this order, and the form lists them in this order, so each siteIndex is a
                // position in this sorted array.
                Array.Sort(sites);
                nextSubscriptionIndex = 0;
                numNewPosts = 0;

                // Feed names shown in the form, falling back to the URL when the title is null or
                // empty. Their order matches the indices the workers report against.
                int subCount = sites.GetLength(0);
                string[] siteNames = new String[subCount];
                for (int i = 0; i < subCount; i++)
                {
                    String siteName = sites[i].title;
                    if (siteName == null || siteName.Length == 0)
                    {
                        siteName = sites[i].url;
                    }
                    siteNames[i] = siteName;
                }

                news.IsSyncing = true;
                Connect.SyncForm.AddFeeds(siteNames);

                // Folder sync is skipped while the sync service is marked unavailable.
                if (ConfigInfo.NGOSSyncSubscriptions && !ConfigInfo.SyncServiceUnavailable)
                {
                    Connect.SyncForm.SetFeedDisposition(-1, this._S("SyncingFolders"), false);
                    Connect.SyncForm.SetTaskTrayText(this._S("SyncingFolders"));
                    Connect.SyncForm.SyncFolders();
                }

                // Must run before the workers start, because ProcessSubscription iterates
                // parseNamespaces and customFields.
                LoadCustomFieldMappings();

                // This extension manager brackets the whole pass with BeginRetrieve and
                // EndRetrieve and is handed to clipping sync. Each worker creates its own manager
                // for item processing.
                ExtensionManager extManager = null;
                if (ExtensionManager.ExtensionsLoaded())
                {
                    extManager = new ExtensionManager();
                    extManager.BeginRetrieve();
                }

                //start download threads
                int threadCount = ConfigInfo.ThreadCount;
                retrieveThreads = new Thread[threadCount];
                for (int i = 0; i < threadCount; i++)
                {
                    retrieveThreads[i] = new Thread(new ThreadStart(ProcessSubscriptionProc));
                    retrieveThreads[i].Name = "NewsProcessor.ProcessSubscriptionProc" + i;
                    retrieveThreads[i].Priority = ThreadPriority.BelowNormal;
                    retrieveThreads[i].Start();
                }

                // Waits for every worker, so the steps below see all items stored and a final
                // numNewPosts.
                for (int i = 0; i < threadCount; i++)
                {
                    retrieveThreads[i].Join();
                }

                // Post-state and clipping sync is skipped when the pass was canceled or the
                // service is unavailable.
                if (ConfigInfo.NGOSSyncSubscriptions && !ConfigInfo.SyncServiceUnavailable && !cancel)
                {
                    news.ForceSynchronizePostStates();

                    Connect.SyncForm.SetFeedDisposition(-1, this._S("SyncingClippings"), false);
                    Connect.SyncForm.SetTaskTrayText(this._S("SyncingClippings"));
                    Connect.SyncForm.SyncClippings(news.GlobalSyncToken, extManager);
                }

                // Reached after the workers whether or not the pass was canceled; the manager gets
                // both the mode and the cancel flag.
                news.SyncComplete(retrieveMode, cancel);

                if (extManager != null)
                {
                    extManager.EndRetrieve();
                    extManager.Dispose();
                }

                // On shutdown, subscription removal and the OPML write are skipped.
                if (!shutdown)
                {
                    ClearAutoDeleteSubs();

                    if (retrieveMode != RetrieveMode.Specific && ConfigInfo.NGOSSyncSubscriptions)
                    {
                        Connect.SyncForm.SetFeedDisposition(-1, this._S("RetrieveComplete"), false);
                    }

                    news.WriteToOPML(true, true);

                    if (retrieveMode != RetrieveMode.Specific && ConfigInfo.NGOSSyncSubscriptions)
                    {
                        Connect.SyncForm.SetFeedDisposition(-1, this._S("SyncComplete"), false);
                    }
                }

                postManager.UnlockNewPosts();
                // Archive mode lasts one pass: the flag is cleared once the pass has used it.
                if (ConfigInfo.GetArchiveData)
                {
                    ConfigInfo.GetArchiveData = false;
                }

                Logger.Log(Logger.Level.INFO, "NewsProcessor.RetrieveNews completed");
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.Level.ERROR, "Exception in RetrieveNews", ex);
                if (ConfigInfo.DebugMode && !shutdown)
                {
                    MessageBox.Show("Exception in RetrieveNews:\r\n" + ex.Message + "\r\n" + ex.StackTrace);
                }
            }

            // Runs even after an exception above, unless shutting down. It shows the alerts icon
            // when there are new alerts, clears the new-alerts flag and tells the form the pass is
            // over.
            if (!shutdown)
            {
                if (postManager.NewAlerts)
                {
                    Connect.SyncForm.ShowAlertsIcon(true,
                        postManager.NumberOfUnreadAlerts,
                        postManager.LastAlertMessage);
                }
                postManager.NewAlerts = false;
                Connect.SyncForm.RetrieveComplete();
            }
        }

        /// <summary>
        /// Removes each subscription that has a positive UnsubscribeDays and was last updated more
        /// than that many whole days ago, creating an alert for it. With UnsubscribeDays 30, a feed
        /// last updated 31 days 2 hours ago has ts.Days 31 and is removed; one updated 30 days 23
        /// hours ago has ts.Days 30 and is kept. ProcessSubscription refreshes LastUpdate for every
        /// item a feed returns.
        /// </summary>
        protected void ClearAutoDeleteSubs()
        {
            SelreLix.Aggregator.Subscription[] subs = news.GetCompleteSubscriptionList();
            TimeSpan ts;
            foreach (SelreLix.Aggregator.Subscription sub in subs)
            {
                ts = DateTime.UtcNow - sub.LastUpdate;
                Logger.Log(Logger.Level.DEBUG, "Sub {0} - {1} days elapsed since last update", sub.title, ts.Days);
                if (sub.UnsubscribeDays > 0 && ts.Days > sub.UnsubscribeDays)
                {
                    postManager.CreateDinoSubRemovedAlert(sub.title, sub.LocalFolderEID, sub.url, sub.UnsubscribeDays.ToString());
                    Logger.Log(Logger.Level.INFO, "AutoDeleteSub '{0}' - {1} > {2} - Removing subscription", sub.title, ts.Days, sub.UnsubscribeDays);
                    news.Remove(sub);
                }
            }
        }

        /// <summary>
        /// Hands out the next unprocessed subscription and its index in sites. It returns null once
        /// the array is used up or the pass is canceled. The lock makes reading and advancing
        /// nextSubscriptionIndex atomic, so no two workers get the same subscription.
        /// </summary>
        protected SelreLix.Aggregator.Subscription GetNextSubscription(ref int siteIndex)
        {
            if (cancel)
            {
                return null;
            }

            lock (this)
            {
                if (nextSubscriptionIndex >= sites.Length)
                {
                    return null;
                }

                SelreLix.Aggregator.Subscription result = sites[nextSubscriptionIndex];
                siteIndex = nextSubscriptionIndex;
                nextSubscriptionIndex++;
                return result;
            }
        }

        /// <summary>
        /// Worker loop: it takes subscriptions until GetNextSubscription returns null. An exception
        /// escaping ProcessSubscription ends only this worker; the others keep taking from the
        /// shared index. The worker's own extension manager is disposed in the finally.
        /// </summary>
        protected void ProcessSubscriptionProc()
        {
            ExtensionManager extManager = null;
            try
            {
                Logger.Log(Logger.Level.DEBUG, "NewsProcessor.{0} starting", Thread.CurrentThread.Name);

                if (ExtensionManager.ExtensionsLoaded())
                {
                    extManager = new ExtensionManager();
                }

                int siteIndex = 0;
                SelreLix.Aggregator.Subscription subscription = GetNextSubscription(ref siteIndex);
                while (subscription != null)
                {
                    ProcessSubscription(subscription, siteIndex, extManager);
                    subscription = GetNextSubscription(ref siteIndex);
                }

                Logger.Log(Logger.Level.DEBUG, "NewsProcessor.{0} finished", Thread.CurrentThread.Name);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.Level.ERROR, "ProcessSubscription threw exception", ex);
                if (!shutdown)
                {
                    // The message shows the stack trace only in debug mode.
                    MsgBox("ExceptionMethodName", "ProcessSiteProc", ConfigInfo.DebugMode ? ex.Message + "\r\n\r\n" + ex.StackTrace : ex.Message);
                }
            }
            finally
            {
                if (extManager != null)
                {
                    extManager.Dispose();
                }
            }
        }

        /// <summary>
        /// Processes one subscription: it retrieves and parses the feed, turns each item into a
        /// PostItemInfo and keeps those that are new or forced. It passes them to the sync form,
        /// whose reply gives the folder id and the count of new posts added to numNewPosts. On an
        /// exception, the form still gets an empty item list with the error text, the sync token is
        /// restored and the subscription is marked Failed. Temp attachment directories are deleted
        /// afterwards in both cases.
        /// </summary>
        protected void ProcessSubscription(SelreLix.Aggregator.Subscription s, int siteIndex, ExtensionManager extManager)
        {
            // While the sync service is down, synchronized subscriptions are skipped unless
            // fetch-from-source is on; nothing is fetched or counted for them.
            if (s.IsSynchronized && ConfigInfo.SyncServiceUnavailable && !ConfigInfo.FetchFromSource)
            {
                string state = this._S("SyncServiceUnavialable");
                Connect.SyncForm.SetFeedDisposition(siteIndex, state, true);
                return;
            }

            bool retrieveContent = true;
            string errorMessage = "";
            bool downloadCompleted = false;
            int numberOfNewPosts = 0;
            ArrayList tempDirs = new ArrayList();

            // Trial subscriptions: once TestDriveStarted plus TestDriveDays has passed, the
            // subscription is marked Gone, no content is fetched, and it is removed after AddItems
            // below. Before that point, a warning alert may be created on every pass. For example,
            // with 7 days, a pass 7 days and one hour after the start removes it.
            if (s.TestDriveDays > 0)
            {
                DateTime now = DateTime.Now;
                if (now > s.TestDriveStarted.AddDays(s.TestDriveDays))
                {
                    s.status = SelreLix.Aggregator.Subscription.State.Gone;
                    retrieveContent = false;
                    if ((ConfigInfo.AlertOptions & (int)AlertOptions.SHOW_TEST_DRIVE_REMOVED_ALERTS) > 0)
                    {
                        postManager.CreateSubTestDriveRemovedAlert(s.title, s.url, s.UserName, s.Password, s.Domain,
                            s.TestDriveStarted.AddDays(s.TestDriveDays), s.LocalFolderEID);
                    }
                }
                else if ((ConfigInfo.AlertOptions & (int)AlertOptions.SHOW_TEST_DRIVE_WARNING_ALERTS) > 0)
                {
                    postManager.CreateSubTestDriveWarningAlert(s);
                }
            }

            Logger.Log(Logger.Level.DEBUG, "NewsProcessor.{0} starting", Thread.CurrentThread.Name);

            Connect.SyncForm.SetFeedDisposition(siteIndex, this._S("Updating"), false);
            errorMessage = "";
            numberOfNewPosts = 0;
            downloadCompleted = false;

            ArrayList postItems = new ArrayList();
            Logger.Log(Logger.Level.DEBUG, "NewsProcessor.ProcessSubscription, site={0} syncToken = {1}", s.url, s.SyncToken);

            // Saved so the token can be put back when no new folder was used or when processing
            // fails.
            string saveSyncToken = s.SyncToken;

            numberOfNewPosts = 0;

            try
            {
                if (retrieveContent)
                {
                    // Only passes other than Specific ask the retriever to update the source.
                    bool updateSource = retrieveMode != RetrieveMode.Specific;
                    s.ClearTmpData();
                    // Returns the feed as normalized XML, or null. When it is null, no items are
                    // built, but AddItems still runs with an empty list.
                    XmlDocument resultXml = news.RetrieveAndParseSubscription(s, retrieveTime, (ConfigInfo.ShowOldItems || forceDownloadOldItems), forceDownload, true, this, updateSource);

                    if (resultXml != null && !shutdown)
                    {
                        XmlNode feedNode = resultXml.DocumentElement;

                        // The prefixes from the column mappings and the extension prefix are
                        // registered here, so the custom-field XPaths and the deleted and
                        // flagState lookups can use them.
                        XmlNamespaceManager nsmgr = new XmlNamespaceManager(resultXml.NameTable);

                        foreach (ParsingNamespace ns in parseNamespaces)
                        {
                            nsmgr.AddNamespace(ns.Prefix, ns.NamespaceURI);
                        }

                        nsmgr.AddNamespace(ConfigInfo.NG_EXT_NAMESPACE_PREFIX, ConfigInfo.NG_EXT_NAMESPACE);

                        // Channel link, title and author are read by absolute path. A missing node
                        // throws, and the whole subscription goes to the failure path.
                        String baseURL = feedNode.SelectSingleNode("/channel/link").InnerText;

                        String channelTitle = feedNode.SelectSingleNode("/channel/title").InnerText.Trim();
                        String channelAuthor = feedNode.SelectSingleNode("/channel/author").InnerText.Trim();

                        XmlNodeList items = feedNode.SelectNodes("/channel/item");

                        SelreLix.Aggregator.RSSSubscription rssSubscription = s as SelreLix.Aggregator.RSSSubscription;
                        // For a redirected RSS feed: a private feed that returned no items keeps
                        // its URL and raises a redirect alert, but only when redirects are allowed
                        // and such alerts are enabled. In every other case, the subscription URL
                        // is switched to the redirect target.
                        if (rssSubscription != null && rssSubscription.IsRedirected)
                        {
                            if (ConfigInfo.NeverRedirect == false
                                && rssSubscription.IsPrivate
                                && (ConfigInfo.AlertOptions & (int)AlertOptions.SHOW_REDIRECT_ALERTS) > 0
                                && items.Count == 0)
                            {
                                postManager.CreateSubRedirectAlert(rssSubscription.title, rssSubscription.url, rssSubscription.RedirectURL);
                            }
                            else
                            {
                                s.url = rssSubscription.RedirectURL;
                            }
                        }

                        // Fallback timestamp for items without a parseable date; it is advanced by
                        // 1 ms for every item.
                        DateTime dtNow = DateTime.Now;

                        Logger.Log(Logger.Level.DEBUG, "GarbeBex.NewsProcessor.ProcessSubscription: " + items.Count + " items found");

                        // Items are processed from last to first. With three undated items, the
                        // last in the feed gets dtNow, the middle one dtNow+1ms and the first
                        // dtNow+2ms, so the first item keeps the latest time.
                        for (int i = items.Count - 1; i >= 0; i--)
                        {
                            // Set for each item, so any feed that returns at least one item counts
                            // as updated for ClearAutoDeleteSubs.
                            s.LastUpdate = DateTime.UtcNow;
                            s.LastUpdateLocal = DateTime.Now;
                            bool isPodcast = false;
                            bool downloadPodcast = false;
                            bool clipPodcast = false;
                            string podcastLink = "";

                            XmlNode item = items[i];

                            XmlNode linkNode = item.SelectSingleNode("link");
                            String postLink = linkNode.InnerText;

                            String postTitle = item.SelectSingleNode("title").InnerText;

                            // The original guid, when present, is kept only as a hash; it is one
                            // of the keys FindPostEntryID uses to find an existing post.
                            XmlNode guidNode = item.SelectSingleNode("originalItem/item/guid");
                            string postGuid = "";
                            if (guidNode != null)
                            {
                                postGuid = guidNode.InnerText;
                                postGuid = PostManager.CreateHash(postGuid);
                            }

                            XmlNode descriptionNode = item.SelectSingleNode("description");
                            String postDescription = descriptionNode.InnerText;

                            // These child nodes are expected on every item; a missing one throws
                            // and fails the whole subscription.
                            String postCommentLink = item.SelectSingleNode("commentlink").InnerText;
                            String postAuthor = item.SelectSingleNode("author").InnerText.Trim();
                            String postCategories = item.SelectSingleNode("categories").InnerText;
                            String postBaseUri = item.SelectSingleNode("baseUri").InnerText;
                            String postId = item.SelectSingleNode("id").InnerText;
                            // Convert.ToBoolean accepts only true or false text, in any case; any
                            // other value throws.
                            bool isRead = (Convert.ToBoolean(item.SelectSingleNode("isRead").InnerText));

                            // The deleted and flagState markers are optional and default to false
                            // and 0.
                            XmlNode deletedNode = item.SelectSingleNode("originalItem/item/ng:deleted", nsmgr);
                            bool deleted = false;
                            if (deletedNode != null)
                            {
                                deleted = Convert.ToBoolean(deletedNode.InnerText);
                            }

                            int flagState = 0;
                            XmlNode flagStateNode = item.SelectSingleNode("originalItem/item/ng:flagState", nsmgr);
                            if (flagStateNode != null)
                            {
                                flagState = int.Parse(flagStateNode.InnerText);
                            }

                            string transformPath = item.SelectSingleNode("transformPath").InnerText;

                            DateTime pubDate = dtNow;
                            dtNow += new TimeSpan(0, 0, 0, 0, 1);

                            // A missing or unparseable date leaves pubDate at the fallback time;
                            // the exception is ignored.
                            try 
                            {
                                String postDate = item.SelectSingleNode("date").InnerText;
                                pubDate = ParseDateTime(postDate);
                            }
                            catch (Exception) 
                            {
                            }

                            // An item without a link gets the channel link. The link is written
                            // back into the XML, so the XSL transform in BuildItem sees the same
                            // value.
                            if (postLink.Length == 0)
                            {
                                linkNode.InnerText = baseURL;
                                postLink = baseURL;
                            }

                            String fromAddr = null;

                            // The sender address comes from the item author or, when that is
                            // empty, from a copy of the channel author, so the channel value stays
                            // unchanged for later items. GetEmailAddress also strips the address
                            // out of postAuthor.
                            if (postAuthor.Length > 0)
                            {
                                fromAddr = GetEmailAddress(ref postAuthor);
                            }
                            else
                            {
                                String channelAuthor2 = channelAuthor;
                                fromAddr = GetEmailAddress(ref channelAuthor2);
                            }

                            // Relative links in the description are resolved against the item's
                            // base URI, or against its link when no base URI is given.
                            if (postBaseUri.Length == 0)
                            {
                                postBaseUri = postLink;
                            }

                            postDescription = RenderUtil.FixRelativeLinks(postBaseUri, postDescription);

                            // Each opening anchor tag, matched up to its closing angle bracket
                            // with its href captured, is rewritten by
                            // RenderUtil.LinkMatchEvaluator.
                            Regex linkRegEx = new Regex("(?<start><a.+?href=['\"](?<href>[^'^\"]*)['\"][^>]*)(?<end>>)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                            postDescription = linkRegEx.Replace(postDescription, new MatchEvaluator(RenderUtil.LinkMatchEvaluator));

                            // Inline attachments arrive as base64. Each is written to its own temp
                            // directory, which is recorded for deletion after AddItems.
                            // Attachments with an empty name or undecodable data are skipped.
                            ArrayList postAttachments = new ArrayList();
                            XmlNodeList attachments = item.SelectNodes("attachments/attachment");
                            foreach (XmlNode attachment in attachments)
                            {
                                String attachmentFilename = attachment.SelectSingleNode("filename").InnerText.Trim();
                                String attachmentBase64 = attachment.SelectSingleNode("base64data").InnerText;
                                String tmpDir = WriteAttachmentToTempFile(attachmentBase64, ref attachmentFilename);
                                if (tmpDir.Length > 0)
                                {
                                    tempDirs.Add(tmpDir);
                                    PostItemAttachment newAttachment = new PostItemAttachment(tmpDir + attachmentFilename, attachmentFilename);
                                    postAttachments.Add(newAttachment);
                                }
                            }

                            // Attachment references are either downloaded or listed as links. When
                            // not downloading, each reference appends its own block of header,
                            // link and settings hint, so two references give two blocks.
                            string dlAttachmentsHtml = "";
                            attachments = item.SelectNodes("attachments/attachmentref");
                            foreach (XmlNode attachment in attachments)
                            {
                                if (!s.DownloadAttachments)
                                {
                                    dlAttachmentsHtml += "<p><hr></p><p>" + this._S("Attachments") + "</p><p>";
                                }

                                String attachmentFilename = attachment.SelectSingleNode("filename").InnerText.Trim();
                                String attachmentUrl = attachment.SelectSingleNode("url").InnerText;
                                // A reference with a podcast extension marks the post as a
                                // podcast; if there are several, the last one wins. Clipping
                                // applies only to subscriptions that aren't private.
                                if (ConfigInfo.IsPodcastExtension(Path.GetExtension(attachmentFilename)))
                                {
                                    podcastLink = attachmentUrl;
                                    isPodcast = true;
                                    downloadPodcast = s.FeedStationPodcast;
                                    clipPodcast = s.ClipPodcast && !s.IsPrivate;
                                }

                                if (s.DownloadAttachments)
                                {
                                    String newDir = DownloadAttachmentRef(s, attachmentUrl, attachmentFilename);
                                    if (newDir.Length > 0)
                                    {
                                        tempDirs.Add(newDir);
                                        PostItemAttachment newAttachment = new PostItemAttachment(newDir + StripDirectory(attachmentFilename), attachmentFilename);
                                        postAttachments.Add(newAttachment);
                                    }
                                }
                                else
                                {
                                    dlAttachmentsHtml += String.Format("<a href=\"{0}\">{0}</a><br>", attachmentUrl);
                                }

                                if (!s.DownloadAttachments)
                                {
                                    dlAttachmentsHtml += "</p><p>" + this._S("ConfigDownload") + "</p>";
                                }
                            }
                            postDescription += dlAttachmentsHtml;

                            // Each mapped custom field whose XPath finds a node in this item gets
                            // a value; fields with no match are left out.
                            ArrayList postCustomFields = new ArrayList();
                            if (customFields != null)
                            {
                                foreach (PostItemCustomFieldInternal customField in customFields)
                                {
                                    XmlNode cfNode = item.SelectSingleNode(customField.Xpath, nsmgr);
                                    if (cfNode != null)
                                    {
                                        PostItemCustomField newCustomField = customField.GetNewCustomField(cfNode.InnerText);
                                        postCustomFields.Add(newCustomField);
                                    }
                                }
                            }

                            // An empty per-item transform means the subscription's default
                            // transform; a given one is turned into a rooted path.
                            if (transformPath.Length == 0)
                            {
                                transformPath = RenderUtil.GetTransformPathForSubscription(s);
                            }
                            else
                            {
                                transformPath = RenderUtil.GetRootedTransformPath(transformPath);
                            }

                            String conversationTopic = null;
                            // Only NNTP subscriptions get a conversation topic, which is the title
                            // without a leading reply prefix.
                            if (s.IsNNTPSubscription())
                            {
                                conversationTopic = GetConversation(postTitle);
                            }

                            // The rewritten description is stored back in the item XML before
                            // BuildItem, because the XSL transform reads from that node.
                            descriptionNode.InnerText = postDescription;

                            if (Logger.IsDebugEnabled)
                            {
                                Logger.Debug("GarbeBex.NewsProcessor.ProcessSubscription: building item {0} for Outlook", s.url);
                            }

                            PostItemInfo postItemInfo;

                            postItemInfo = BuildItem(item, nsmgr, transformPath, postTitle, postLink, postDescription,
                                postCommentLink, channelTitle, pubDate, postAuthor, postCategories, fromAddr,
                                postId, conversationTopic, isRead, flagState, extManager, postAttachments, postCustomFields, s.RetrieveFullContent,
                                isPodcast, downloadPodcast, clipPodcast, podcastLink, postGuid, PostManager.CreateHash(s.url));

                            // Looks for an already stored post by id, guid hash, the hashes of
                            // title, link and description, and the feed URL hash, replacing the
                            // id-based value BuildItem set. An empty result means the post is new.
                            postItemInfo.EntryID = postManager.FindPostEntryID(postItemInfo.Id, postItemInfo.GuidHash, 
                                PostManager.CreateHash(postItemInfo.Title), PostManager.CreateHash(postItemInfo.Link),
                                PostManager.CreateHash(postItemInfo.Description), postItemInfo.XmlUrlHash);

                            // In archive mode, only posts whose Id parses as a long have their
                            // archive data updated; the rest are skipped without error.
                            if (ConfigInfo.GetArchiveData)
                            {
                                try
                                {
                                    long.Parse(postItemInfo.Id);
                                    postManager.UpdateArchivePostData(postItemInfo);
                                }
                                catch
                                {
                                }
                            }

                            // In archive mode, only unread items that aren't deleted are kept,
                            // whether stored or not; read or deleted items are never kept.
                            // Otherwise an item is kept when it has no stored entry or
                            // forceDownload is on, so a stored read item is dropped unless
                            // forcing.
                            if (ConfigInfo.GetArchiveData && !isRead && !deleted)
                            {
                                postItems.Add(postItemInfo);
                            }
                            else if (postItemInfo.EntryID == null || postItemInfo.EntryID.Length == 0 || forceDownload)
                            {
                                if (!ConfigInfo.GetArchiveData)
                                {
                                    postItems.Add(postItemInfo);
                                }
                            }

                            // Tracks the newest pubDate this subscription has delivered.
                            if (postItemInfo.PubDate > s.LastPostPubDate)
                            {
                                s.LastPostPubDate = postItemInfo.PubDate;
                            }
                        }

                        Logger.Log(Logger.Level.DEBUG, "GarbeBex.NewsProcessor.ProcessSubscription: adding " + numberOfNewPosts + " items to Outlook for '" + s.title + "'");
                        downloadCompleted = true;

                        // A subscription with an empty title gets a localized placeholder that
                        // contains its Id.
                        if (s.title == "")
                        {
                            s.title = this._S("UnknownFeedTitle", s.Id);
                        }
                    }
                }

                // The podcast folder is passed only when podcast clipping is on.
                String podcastFolderID = s.ClipPodcast ? s.PodcastFolderID : "";

                bool UsingNewFolder = false;
                // Hands the kept items to the form. It stores them and returns the folder entry
                // id, which is saved on the subscription, along with the count of posts actually
                // added and whether a new folder was used.
                s.LocalFolderEID = Connect.SyncForm.AddItems(s.GetFolderName(), s.LocalFolderEID,
                    (PostItemInfo[])postItems.ToArray(typeof(PostItemInfo)), extManager, siteIndex, errorMessage, s.Id, s.AutoFolderName,
                    FolderInfo.FolderType.NewsFolder, podcastFolderID, out numberOfNewPosts, out UsingNewFolder);

                // Keeps the manager's folder-id lookup in step with any new folder id.
                news.UpdateFolderEidHashTable(s);

                // Unless a new folder was used, the token is put back to its value from before
                // retrieval.
                if (!UsingNewFolder)
                {
                    s.SyncToken = saveSyncToken;
                }

                downloadCompleted = true;

                // Trial subscriptions marked Gone above are removed only after AddItems has run.
                if (s.status == SelreLix.Aggregator.Subscription.State.Gone)
                {
                    news.Remove(s);
                }
            }
            catch (Exception ex)
            {
                // Failure path: it builds the message (with the stack trace in debug mode), shows
                // it through an AddItems call with no items, restores the token, marks the
                // subscription Failed, calls RemoveNewMd5Guids and may raise an alert.
                bool UsingNewFolder2 = false;
                if (ConfigInfo.DebugMode)
                {
                    errorMessage = "Error: " + ex.Message + " / " + ex.StackTrace;
                }
                else
                {
                    errorMessage = this._S("Error", ex.Message);
                }

                String podcastFolderID = s.ClipPodcast ? s.PodcastFolderID : "";

                s.LocalFolderEID = Connect.SyncForm.AddItems(s.GetFolderName(), s.LocalFolderEID, new PostItemInfo[0], extManager, siteIndex, errorMessage, s.Id, s.AutoFolderName, 
                    FolderInfo.FolderType.NewsFolder, podcastFolderID, out numberOfNewPosts, out UsingNewFolder2);
                s.SyncToken = saveSyncToken;

                s.status = SelreLix.Aggregator.Subscription.State.Failed;
                s.RemoveNewMd5Guids();
                if ((ConfigInfo.AlertOptions & (int)AlertOptions.SHOW_RETRIEVE_FAILED_ALERTS) > 0)
                {
                    postManager.CreateSubRetrievalFailedAlert(s.title, ex.Message);
                }
                Logger.Log(Logger.Level.WARN, "Exception in NewsProcessor.ProcessSubscription: {0}", ex.ToString());
                downloadCompleted = true;
            }

            // Temp attachment directories are deleted only after AddItems, because the stored
            // posts take their files from these paths. A deletion error is logged and skips the
            // remaining directories.
            try
            {
                foreach (string tempDir in tempDirs)
                {
                    Directory.Delete(tempDir, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.Level.WARN, "Exception in NewsProcessor.ProcessSubscription: {0}", ex.ToString());
                if (ConfigInfo.DebugMode)
                {
                    MessageBox.Show("Error deleting temp directory: " + ex.Message + "\r\n" + ex.StackTrace);
                }
            }

            if (!downloadCompleted)
            {
                if (errorMessage.Length == 0)
                {
                    errorMessage = (numberOfNewPosts != 1) ? this._S("NewPostsMany", numberOfNewPosts) : this._S("NewPosts1");
                }
                Connect.SyncForm.SetFeedDisposition(siteIndex, errorMessage, true);
            }

            // Each worker adds its count under the shared lock.
            lock (numNewPostsLock)
            {
                numNewPosts += numberOfNewPosts;
            }

            Logger.Log(Logger.Level.DEBUG, "NewsProcessor.{0} complete", Thread.CurrentThread.Name);
        }

        /// <summary>
        /// Strips surrounding spaces and one leading re: or aw: prefix, compared without case. For
        /// example, ' Re: Hello ' becomes 'Hello', and a title that is just 're:' becomes empty.
        /// </summary>
        private String GetConversation(String subject)
        {
            String convo = subject.Trim();
            String c = convo.ToLower();
            if (c.StartsWith("re:") || c.StartsWith("aw:"))
            {
                if (convo.Length > 3)
                {
                    convo = convo.Substring(3);
                }
                else
                {
                    convo = "";
                }
            }
            convo = convo.Trim();

            return convo;
        }

        /// <summary>
        /// Builds a unique temp directory path from the system temp path, an NG subfolder, a
        /// 32-digit hex Guid and a trailing backslash, so callers can append a file name directly.
        /// The directory isn't created here.
        /// </summary>
        private String GetTempDirName()
        {
            String dirname = Path.GetTempPath();
            if (!dirname.EndsWith("\\"))
            {
                dirname += "\\";
            }
            dirname += "NG\\";

            dirname += Guid.NewGuid().ToString("N");
            dirname += "\\";
            return dirname;
        }

        /// <summary>
        /// Keeps the part after the last backslash, slash or colon. If there is none,
        /// LastIndexOfAny gives -1 and the whole name is returned; for example, dir/sub/file.mp3
        /// becomes file.mp3.
        /// </summary>
        private static String StripDirectory(String filename)
        {
            int i = filename.LastIndexOfAny(new char[] { '\\', '/', ':' });
            return filename.Substring(i + 1);
        }

        /// <summary>
        /// Decodes the base64 data into a file in a new temp directory and returns that directory,
        /// or an empty string when the name is empty or any step fails. The ref filename is updated
        /// to the name actually used, so the caller can join it to the returned directory.
        /// </summary>
        private String WriteAttachmentToTempFile(String base64Data, ref String filename)
        {
            if (filename == null || filename.Length == 0)
            {
                return "";
            }

            try
            {
                byte[] data = Convert.FromBase64String(base64Data);

                String filePath = GetTempDirName();
                String tempDir = filePath;
                Directory.CreateDirectory(filePath);

                filename = StripDirectory(filename);
                filePath += filename;
                Stream fileStream = null;

                // If FileStream rejects the name with ArgumentException, the file is written as
                // temp plus the original extension; a rejected name ending in .pdf becomes
                // temp.pdf.
                try
                {
                    fileStream = new FileStream(filePath, FileMode.Create);
                }
                catch (ArgumentException)
                {
                    String ext = "";
                    int j = filename.LastIndexOf(".");
                    if (j >= 0)
                    {
                        ext = filename.Substring(j);
                    }
                    filename = "temp" + ext;
                    filePath = tempDir + filename;
                    fileStream = new FileStream(filePath, FileMode.Create);
                }

                fileStream.Write(data, 0, data.Length);
                fileStream.Flush();
                fileStream.Close();

                return tempDir;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.Level.WARN, "Exception in NewsProcessor.WriteAttachmentToTempFile: {0}", ex.ToString());
                if (ConfigInfo.DebugMode)
                {
                    MessageBox.Show("Error saving attachments: " + ex.Message + "\r\n" + ex.StackTrace);
                }
                return "";
            }
        }

        /// <summary>
        /// Finds the first email address in s, returns it and removes the matched text from s. The
        /// address may be wrapped in parentheses, angle or square brackets and may start with
        /// mailto:. Quotes are then trimmed from s, and a name left wholly inside parentheses is
        /// unwrapped. For a quoted name followed by an address in angle brackets, the address is
        /// returned and s becomes the bare name. Returns null and leaves s unchanged when no
        /// address is found.
        /// </summary>
        private String GetEmailAddress(ref String s)
        {
            Regex regEx = new Regex(@"[\(\<\[]?(mailto:)?(?<email>\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*)[\)\>\]]?");
            Match matchEmail = regEx.Match(s);
            if (matchEmail.Success)
            {
                String email = matchEmail.Groups["email"].Value;
                int i = s.IndexOf(matchEmail.Value);
                s = s.Remove(i, matchEmail.Value.Length).Trim();

                s = s.TrimStart(new Char[] { '"', '\'' });
                s = s.TrimEnd(new Char[] { '"', '\'' });

                regEx = new Regex(@"^\((?<author>[^\)]+)\)$");
                matchEmail = regEx.Match(s);
                if (matchEmail.Success)
                {
                    s = matchEmail.Groups["author"].Value;
                }

                return email;
            }

            return null;
        }

        /// <summary>
        /// Parses a feed date. The first listed US zone abbreviation found is replaced with GMT so
        /// that DateTime.Parse accepts it, and that zone's offset is then added in hours. For
        /// example, 10:00:00 PST is parsed as 10:00 GMT and moved 8 hours later. If parsing fails,
        /// the untouched string is tried against four day-month-year formats with a numeric zone;
        /// if those fail too, the exception reaches the caller, which keeps its fallback date.
        /// </summary>
        private DateTime ParseDateTime(String str)
        {
            int adjust = 0;
            String dateStr = str.Trim();

            if (dateStr.IndexOf("PST") >= 0)
            {
                dateStr = dateStr.Replace("PST", "GMT");
                adjust = 8;
            }
            else if (dateStr.IndexOf("PDT") >= 0)
            {
                dateStr = dateStr.Replace("PDT", "GMT");
                adjust = 7;
            }
            else if (dateStr.IndexOf("MST") >= 0)
            {
                dateStr = dateStr.Replace("MST", "GMT");
                adjust = 7;
            }
            else if (dateStr.IndexOf("MDT") >= 0)
            {
                dateStr = dateStr.Replace("MDT", "GMT");
                adjust = 6;
            }
            else if (dateStr.IndexOf("CST") >= 0)
            {
                dateStr = dateStr.Replace("CST", "GMT");
                adjust = 6;
            }
            else if (dateStr.IndexOf("CDT") >= 0)
            {
                dateStr = dateStr.Replace("CDT", "GMT");
                adjust = 5;
            }
            else if (dateStr.IndexOf("EST") >= 0)
            {
                dateStr = dateStr.Replace("EST", "GMT");
                adjust = 5;
            }
            else if (dateStr.IndexOf("EDT") >= 0)
            {
                dateStr = dateStr.Replace("EDT", "GMT");
                adjust = 4;
            }

            try
            {
                DateTime retDateTime = DateTime.Parse(dateStr, CultureInfo.InvariantCulture);
                retDateTime = retDateTime.AddHours(adjust);
                return retDateTime;
            }
            catch (Exception)
            {
                string[] dateFormats = {"ddd, d MMM yyyy HH:mm:ss zzz",
                                    "d MMM yyyy HH:mm:ss zzz",
                                    "ddd, d MMM yyyy HH:mm zzz",
                                    "d MMM yyyy HH:mm zzz"};
                return DateTime.ParseExact(str.Trim(), dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
        }

        /// <summary>
        /// Builds a PostItemInfo from the item. It cleans the title or derives one from the
        /// description and decodes HTML entities in the title and feed name. It renders the body
        /// from the fetched web page or through the XSL transform, lets extensions adjust the
        /// fields or hide the post, and sets EntryID from the manager's id lookup. Empty attachment
        /// and custom-field lists become null.
        /// </summary>
        private PostItemInfo BuildItem(
            XmlNode itemNode, XmlNamespaceManager nsmgr,
            String transformPath, String postTitle, String postLink, String postDescription,
            String postCommentLink, String feedName, DateTime pubDate, String postAuthor, String postCategories,
            String fromAddr, String id, String conversation, bool isRead, int flagState, ExtensionManager extManager, ArrayList attachments, ArrayList theCustomFields, bool showFullContent, bool hasPodcast, bool downloadPodcast, bool clipPodcast, String podcastLink, string postGuid, String xmlUrlHash)
        {
            String title = postTitle;

            // Tags are removed only where the character after '<' isn't a space, so text like 'a <
            // b' is kept.
            if (title.Length > 0)
            {
                Regex regEx = new Regex(@"<[^ ][^>]*>");
                title = regEx.Replace(title, "");
            }

            // With no title, one is made from the description: br tags become spaces, other tags
            // and nbsp entities are removed and line breaks are flattened. A result over 80
            // characters is cut to 80, then back to the last space if that is past position 0, and
            // '...' is appended. For example, 100 characters with the last space at 74 give the
            // first 74 characters plus '...'.
            if (title.Length == 0)
            {
                Regex replaceBR = new Regex(@"<br>", RegexOptions.IgnoreCase);
                title = replaceBR.Replace(postDescription, " ");

                Regex regEx = new Regex(@"<[^>]*>");
                title = regEx.Replace(title, "");

                title = title.Replace("&nbsp;", " ");
                title = title.Replace("\r", " ");
                title = title.Replace("\n", " ");
                if (title.Length > 80)
                {
                    title = title.Substring(0, 80);
                    int ix = title.LastIndexOf(' ');
                    if (ix > 0)
                    {
                        title = title.Substring(0, ix);
                    }
                    title += "...";
                }

                title = title.Trim();
            }
            else
            {
                title = title.Replace("\r", " ");
                title = title.Replace("\n", " ");
            }

            if (postAuthor.Length > 0)
            {
                Regex stripTags = new Regex(@"<[^>]*>");
                postAuthor = stripTags.Replace(postAuthor, "");
            }

            title = HttpUtility.HtmlDecode(title);
            String feedTitle = feedName;

            if (feedTitle != null)
            {
                feedTitle = HttpUtility.HtmlDecode(feedTitle).Trim();
            }

            String description = "";
            bool isHtml = true;

            // Full-content mode fetches the page at the post link. A page that uses frames, or any
            // fetch error such as a content type that isn't HTML, falls back to the error
            // stylesheet rendered from the item. Its placeholders are filled with a localized
            // message and with either the server error text or nothing.
            if (showFullContent)
            {
                try
                {
                    description = GetFullContent(postLink, ref isHtml);

                    Regex regEx = new Regex(@"<frame[^>]*>");
                    MatchCollection matches = regEx.Matches(description);
                    if (matches.Count > 0)
                    {
                        Logger.Error("Using FrameTransform for post '{0}' from '{1}'", postTitle, feedName);
                        string transform = RenderUtil.GetRootedTransformPath(ConfigInfo.GetFullContentErrorStylesheet);
                        description = RenderUtil.GetDescriptionFromXslTransform(itemNode, transform, postLink);
                        description = description.Replace("$ng:getfullcontenterror$", this._S("RetrieveFullContentFrames"));
                        description = description.Replace("$ng:servererror$", "");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("NewsProcessor.GetFullContent", ex);
                    Logger.Error("Using ErrorTransform for post '{0}' from '{1}'", postTitle, feedName);
                    string transform = RenderUtil.GetRootedTransformPath(ConfigInfo.GetFullContentErrorStylesheet);
                    description = RenderUtil.GetDescriptionFromXslTransform(itemNode, transform, postLink);
                    description = description.Replace("$ng:servererror$", ex.Message);
                    description = description.Replace("$ng:getfullcontenterror$", this._S("RetrieveFullContentError"));
                }
            }
            else
            {
                description = RenderUtil.GetDescriptionFromXslTransform(itemNode, transformPath, postLink);
            }

            description = ReplaceNGKeys(description);

            PostItemAttachment[] attachmentArr;
            if (attachments.Count > 0)
            {
                attachmentArr = (PostItemAttachment[])attachments.ToArray(typeof(PostItemAttachment));
            }
            else
            {
                attachmentArr = null;
            }

            PostItemCustomField[] customFieldsArr;
            if (theCustomFields.Count > 0)
            {
                customFieldsArr = (PostItemCustomField[])theCustomFields.ToArray(typeof(PostItemCustomField));
            }
            else
            {
                customFieldsArr = null;
            }

            // Defaults used when no extension is loaded: the post is shown, with message id 0.
            bool showPost = true;
            int extensionMsgId = 0;

            NGExtension.PostInfo postInfo = new NGExtension.PostInfo();
            postInfo.Title = title;
            postInfo.Description = description;
            postInfo.FeedName = feedTitle;
            postInfo.pubDate = pubDate;
            postInfo.Author = postAuthor;
            postInfo.Categories = postCategories;
            postInfo.FromAddr = fromAddr;
            postInfo.PostLink = postLink;

            // Extensions see the original feed item and may change the title, description and
            // other PostInfo fields. That is why the PostItemInfo is built from postInfo and not
            // from the locals.
            if (extManager != null)
            {
                XmlNode originalItemNode = itemNode.SelectSingleNode("originalItem");
                extensionMsgId = extManager.PreProcessItem(postInfo, originalItemNode, out showPost);
            }

            PostItemInfo itemInfo = new PostItemInfo(postInfo.Title, postInfo.Description, postInfo.FeedName, postInfo.pubDate,
                postInfo.Author, postInfo.Categories, postInfo.FromAddr, conversation, extensionMsgId, postInfo.PostLink, id, showPost, isRead, attachmentArr, customFieldsArr, hasPodcast, downloadPodcast, clipPodcast, podcastLink, postGuid, xmlUrlHash, flagState, isHtml);

            // This lookup uses the post id only; ProcessSubscription later replaces it with a
            // search over several hashes.
            itemInfo.EntryID = news.GetEntryIdForPostId(id);

            return itemInfo;
        }

        /// <summary>
        /// Fills the comments and related placeholders left by the transforms with localized text.
        /// </summary>
        private string ReplaceNGKeys(String desc)
        {
            desc = desc.Replace("$ng:comments$", this._S("Comments"));
            desc = desc.Replace("$ng:related$", this._S("Releated"));
            return desc;
        }

        /// <summary>
        /// Downloads the page at the post link and returns its text. isHtml is set false for
        /// plain-text replies, and an exception is thrown for other content types or network
        /// errors. HTML pages get a base tag for the final response address, taken after any
        /// redirect, so relative links in the stored copy resolve.
        /// </summary>
        private String GetFullContent(String link, ref bool isHtml)
        {
            DateTime start = DateTime.Now;

            WebRequest req = WebRequest.Create(link);
            if (req is HttpWebRequest)
            {
                HttpWebRequest httpReq = (HttpWebRequest)req;
                httpReq.UserAgent = SelreLix.Aggregator.VersionInfo.UserAgent;
                // The Referer is set to the requested link itself.
                httpReq.Referer = link;
            }

            using (WebResponse response = req.GetResponse())
            {
                string strContent = DecodeWebData(response, ref isHtml);

                // set the base URI for getting full content ...
                if (isHtml)
                {
                    strContent = SetBaseURI(strContent, response.ResponseUri.AbsoluteUri);
                }
                return strContent;
            }
        }

        /// <summary>
        /// Points the page at uri. The first self-closing base tag is replaced; if there is none,
        /// the new tag goes after the first head tag, then after the html tag, and failing both,
        /// html and head tags plus the new tag are put at the very start. The inserted text itself
        /// starts with a HEAD tag. Matching is case-sensitive, so uppercase tags aren't found.
        /// </summary>
        private string SetBaseURI(string content, string uri)
        {
            string retVal = content;

            string newBase = string.Format("<HEAD><base href=\"{0}\" />", uri);

            Regex RegEx_head = new Regex("<head[^>]*>");
            Regex RegEx_base = new Regex("<base[^>]*/>");

            MatchCollection matchesHead = RegEx_head.Matches(content);
            MatchCollection matchesBase = RegEx_base.Matches(content);

            if (matchesBase.Count > 0)
            {
                string nonEmptyBase = matchesBase[0].Value;
                retVal = retVal.Replace(nonEmptyBase, newBase);
            }
            else if (matchesHead.Count > 0)
            {
                Match m = matchesHead[0];
                retVal = retVal.Insert(m.Index + m.Length, newBase);
            }
            else
            {
                Regex RegEx_html = new Regex("<html[^>]*>");
                MatchCollection matchesHtml = RegEx_html.Matches(content);

                if (matchesHtml.Count > 0)
                {
                    Match m = matchesHtml[0];
                    retVal = retVal.Insert(m.Index + m.Length, newBase);
                }
                else
                {
                    retVal = "<html><head>" + newBase + retVal;
                }
            }
            return retVal;
        }

        private string StripLinksToExternalFiles(string html)
        {
            Regex RegEx_link = new Regex("<link[^>]*>");
            Regex RegEx_link_close = new Regex("<link[^>]*/>");

            MatchCollection matchesLink = RegEx_link.Matches(html);
            for (int i = 0; i < matchesLink.Count; i++)
            {
                string val = matchesLink[i].Value;
                html = html.Replace(val, "");
            }

            matchesLink = RegEx_link_close.Matches(html);
            for (int i = 0; i < matchesLink.Count; i++)
            {
                string val = matchesLink[i].Value;
                html = html.Replace(val, "");
            }

            return html;
        }

        /// <summary>
        /// Reads the whole response into memory and decodes it. The charset comes from the
        /// Content-Type header, taking everything after charset=, so text/html; charset=utf-8 gives
        /// utf-8. Failing that, the body is read as ASCII and the first charset= text is taken up
        /// to the next double quote, with trailing quotes and angle brackets trimmed. No charset,
        /// or an unknown one, falls back to ASCII.
        /// </summary>
        private String DecodeWebData(WebResponse w, ref bool isHtml)
        {
            String enc = null;

            String contentType = w.Headers["content-type"];
            if (contentType != null)
            {
                int i = contentType.IndexOf("charset=");
                if (i != -1)
                {
                    enc = contentType.Substring(i + 8);
                    Logger.Debug("CT: charset=" + enc);
                }
            }

            MemoryStream memStream = new MemoryStream();
            byte[] responseBuf = new byte[1024];
            Stream tmpStream = w.GetResponseStream();
            // Checked before the body is read, so a reply that isn't HTML throws without its
            // content being downloaded.
            CheckIsHTMLContent(w.ContentType, ref isHtml);
            int n = tmpStream.Read(responseBuf, 0, responseBuf.Length);
            while (n > 0)
            {
                memStream.Write(responseBuf, 0, n);
                n = tmpStream.Read(responseBuf, 0, responseBuf.Length);
            }
            tmpStream.Close();

            if (enc == null)
            {
                MemoryStream tmpMemStream = memStream;

                tmpMemStream.Seek(0, SeekOrigin.Begin);
                StreamReader r = new StreamReader(tmpMemStream, Encoding.ASCII);
                String docString = r.ReadToEnd();

                if (docString != null)
                {
                    int indexCharset = docString.IndexOf("charset=");
                    int indexQuote = -1;
                    if (indexCharset != -1)
                    {
                        indexQuote = docString.IndexOf("\"", indexCharset);
                        if (indexQuote != -1)
                        {
                            int startOfEnc = indexCharset + 8;
                            enc = docString.Substring(startOfEnc, indexQuote - startOfEnc + 1);
                            enc = enc.TrimEnd(new Char[] { '>', '"' });

                            Logger.Debug("META: charset=" + enc);
                        }
                    }
                }
            }

            Encoding encoding = null;
            if (enc == null)
            {
                encoding = Encoding.ASCII;
            }
            else
            {
                try
                {
                    encoding = Encoding.GetEncoding(enc);
                }
                catch (Exception ex)
                {
                    Logger.Warn("Exception: GetEncoding: " + enc, ex);
                    encoding = Encoding.ASCII;
                }
            }

            memStream.Seek(0, SeekOrigin.Begin);
            StreamReader resultReader = new StreamReader(memStream, encoding);

            return resultReader.ReadToEnd();
        }

        /// <summary>
        /// Accepts text/html or text/plain found anywhere in the content type. Plain text clears
        /// isHtml; anything else throws with a localized message.
        /// </summary>
        private void CheckIsHTMLContent(String contentType, ref bool isHtml)
        {
            if (contentType.IndexOf("text/html") < 0 && contentType.IndexOf("text/plain") < 0)
            {
                throw new Exception(this._S("ContentNotHtml", contentType));
            }
            else if (contentType.IndexOf("text/plain") >= 0)
            {
                isHtml = false;
            }
        }

        /// <summary>
        /// Loads the column mappings and keeps their namespaces and custom fields for this pass.
        /// </summary>
        protected void LoadCustomFieldMappings()
        {
            ColMappingInfo colMappings = new ColMappingInfo();
            colMappings.LoadMappings();
            parseNamespaces = colMappings.GetAllNamespaces();
            customFields = colMappings.GetAllCustomFields();
        }

        /// <summary>
        /// Downloads a referenced attachment through the manager into a new temp directory under
        /// its stripped file name. Returns the directory on success and an empty string when the
        /// download reports failure.
        /// </summary>
        protected String DownloadAttachmentRef(SelreLix.Aggregator.Subscription s, String url, String filename)
        {
            String attachmentDir = GetTempDirName();
            Directory.CreateDirectory(attachmentDir);

            String attachmentPath = attachmentDir + StripDirectory(filename);

            bool OK = news.DownloadUrlToFile(s, url, attachmentPath);

            if (OK)
            {
                return attachmentDir;
            }
            else
            {
                return "";
            }
        }
    }
}
