/*
 * Bridges Outlook's MAPI store and the feed aggregator's sync data for news posts, clippings and
 * their folder trees. The constructor records version flags and gets the MAPI helper and alert
 * store from Connect. Init must run next: it takes the sync stores and folder monitor and resolves
 * the news and clip roots from ConfigInfo IDs. AddItems writes feed items into Outlook as posts
 * and records them in post or clip sync data, SyncFolders reshapes the local folder trees to match
 * folder sync data merged from the online outline, and SyncClippings uploads local clip changes
 * and feeds downloaded clippings back through AddItems. Folder events are detached, or
 * CurrentSyncFolderEID is set, while the code edits folders, and structural folder changes run
 * under the folder sync data lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Office.Interop.Outlook;
using MapiHelp;
using SelreLix.Util;
using SelreLix.Aggregator;
using SelreLix.Dialogs;
using SelreLix.Alerts;

namespace SelreLix
{
    /// <summary>
    /// Holds the Outlook application object and two cached root folders, newsFolder and clipFolder.
    /// Most COM objects it fetches for its own use are released through NGUtils.ReleaseComObject.
    /// The cached roots are compared by reference and skipped when AddItems, SyncFolders and
    /// MoveFolder release folders, because other members keep using them.
    /// </summary>
    public class PostManager : GlobalizedObject, IDisposable
    {
        /// <summary>
        /// EntryIDs of local folders that GetFolderEID renamed by appending "1" to make room for a
        /// new subscription folder. The list is cleared at the start of each SyncFolders() run and
        /// replayed to the folder monitor by ForceFolderRenames.
        /// </summary>
        private ArrayList RenamedFolders = new ArrayList();

        /// <summary>
        /// Any exception during setup is logged and swallowed, so the object is still constructed;
        /// fields set after the failing step keep their defaults (false version flags, null
        /// _connect, _mapiHelp or ngAlerts).
        /// </summary>
        public PostManager(Microsoft.Office.Interop.Outlook.Application app, Connect connect)
        {
            Logger.Debug("********************************** NEW PostManager - start");
            try
            {

            AlternateResourceClassNames.Add("SelectFolder");

            if (app == null)
                Logger.Debug("APP IS NULL");

            outlookApp = app;

            // Version strings begin with the major number. "10" sets only isOutlookXP, "11" also
            // sets isOutlook2003, and "12" sets all three, so each flag means "this version or a
            // later one of these three". Any other major, such as "9" or "14", leaves all three
            // false, which sends those versions down the non-XP paths.
            string version = app.Version;
            isOutlookXP = version.StartsWith("10") || version.StartsWith("11") || version.StartsWith("12");
            isOutlook2003 = version.StartsWith("11") || version.StartsWith("12");
            isOutlook2007 = version.StartsWith("12");

            _connect = connect;
            // _mapiHelp is used later for work done on the raw MAPI object: FixPost when posts are
            // written, SetFlag in SyncItemStates, and GetWasteBasketID in
            // WalkCurrentOutlookFolders.
            _mapiHelp = _connect.GetMapiHelp();

            ngAlerts = _connect.NGAlerts;

            }
            catch (System.Exception ex)
            {
                Logger.Error("Error creating PostManager: ", ex);
            }
            Logger.Debug("********************************** NEW PostManager - complete");
        }

        /// <summary>
        /// Runs when the object is collected without Dispose having been called. Dispose(bool) does
        /// not branch on disposing, so this path also saves the post store and releases the COM
        /// objects.
        /// </summary>
        ~PostManager()
        {
            Dispose(false);
        }

        // Implement IDisposable.
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after an explicit Dispose keeps the finalizer from saving
            // the store and releasing the objects a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Saves the post sync store first, while syncData is still set, then releases the two
        /// cached roots and the application object. Each is nulled after release, so a second call
        /// only saves again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (syncData != null)
                syncData.Save(Aggregator.SyncData.POST_SYNC_STORE);

            if (newsFolder != null)
            {
                NGUtils.ReleaseComObject(newsFolder);
                newsFolder = null;
            }

            if (clipFolder != null)
            {
                NGUtils.ReleaseComObject(clipFolder);
                clipFolder = null;
            }

            if (outlookApp != null)
            {
                NGUtils.ReleaseComObject(outlookApp);
                outlookApp = null;
            }
        }

        /// <summary>
        /// True only when both the news store ID and entry ID are non-empty. It checks that IDs are
        /// configured, not that Outlook can still open the folder; IsNewsFolderValid does that.
        /// </summary>
        public static bool IsNewsFolderSet()
        {
            return (ConfigInfo.NewsFolderStoreID.Length > 0 && ConfigInfo.NewsFolderEntryID.Length > 0);
        }

        /// <summary>
        /// Same presence-only test as IsNewsFolderSet, for the clippings root IDs.
        /// </summary>
        public static bool IsClipFolderSet()
        {
            return (ConfigInfo.ClippingsFolderEntryID.Length > 0 &&
                ConfigInfo.ClippingsFolderStoreID.Length > 0);
        }

        /// <summary>
        /// Reports the flag the constructor sets for major version 12.
        /// </summary>
        public bool IsOutlook2007
        {
            get
            {
                return isOutlook2007;
            }
        }

        /// <summary>
        /// Must run after construction and before any member that uses the sync stores or the
        /// cached roots. It stores the folder monitor and the three sync stores, opens both roots
        /// from ConfigInfo, and passes each to the monitor, null or not. It returns true only when
        /// the news root opened; a missing or unopenable clip root does not affect the result.
        /// </summary>
        public bool Init( FolderMonitor folderMonitor, SyncData syncData, Aggregator.SubscriptionManager inboxSubs)
        {
            this.folderMonitor = folderMonitor;

            folderSyncData = syncData.folderSyncData;
            postSyncData = syncData.postSyncData;
            clipSyncData = syncData.clipSyncData;
            this.syncData = syncData;
            this.inboxSubs = inboxSubs;

            string newsFolderStoreId = ConfigInfo.NewsFolderStoreID;
            string newsFolderEntryId = ConfigInfo.NewsFolderEntryID;

            // The namespace is released in the finally block even when a lookup throws. The
            // folders it returned stay referenced in newsFolder and clipFolder.
            Microsoft.Office.Interop.Outlook.NameSpace ns = outlookApp.GetNamespace("MAPI");

            try
            {
                // NewsFolderIsValid is written only when news IDs are configured. With no IDs set,
                // the flag keeps whatever value folder sync data already held and newsFolder stays
                // null.
                if (IsNewsFolderSet())
                {
                    try
                    {
                        newsFolder = ns.GetFolderFromID(newsFolderEntryId, newsFolderStoreId);
                        syncData.folderSyncData.NewsFolderIsValid = true;
                    }
                    catch (System.Exception e)
                    {
                        newsFolder = null;
                        syncData.folderSyncData.NewsFolderIsValid = false;
                    }
                }

                // A failing clip lookup is swallowed without logging or any validity flag;
                // clipFolder is simply null.
                if( IsClipFolderSet() )
                {
                    try
                    {
                        clipFolder = ns.GetFolderFromID(ConfigInfo.ClippingsFolderEntryID,
                            ConfigInfo.ClippingsFolderStoreID);
                    }
                    catch
                    {
                        clipFolder = null;
                    }
                }
            }
            finally
            {
                NGUtils.ReleaseComObject(ns);
                ns = null;
            }
            
            folderMonitor.InitNewsFolder(newsFolder);
            folderMonitor.InitClipFolder(clipFolder);
            
            return (newsFolder != null);
        }
        /// <summary>
        /// Returns the profile's default Drafts folder. The namespace is released before the value
        /// is handed back, and the caller owns the returned folder.
        /// </summary>
        public MAPIFolder GetDraftsFolder()
        {            
            Microsoft.Office.Interop.Outlook.NameSpace outlookNamespace = outlookApp.GetNamespace("MAPI");
            try
            {
                return outlookNamespace.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderDrafts);
            }
            finally
            {
                NGUtils.ReleaseComObject(outlookNamespace);
            }            
        }
        /// <summary>
        /// Lets the user pick a new news or clip root. Events on the old root are detached before
        /// the picker opens and attached again when the root stays: on cancel, on a folder of
        /// the wrong item type, and when an exception leaves the method, which includes the
        /// deliberate throw for a folder from the opposite tree.
        /// </summary>
        public void UserChangeFolder( FolderInfo.FolderType folderType )
        {
            // The FolderInfo of the currently configured root is looked up by ConfigInfo IDs of
            // the requested type. Its events are removed before the picker opens so the monitor
            // does not react while the root is being swapped.
            FolderInfo currentFolderInfo = null;

            if (folderType == FolderInfo.FolderType.NewsFolder)
                currentFolderInfo = folderMonitor.FindFolderInfo(ConfigInfo.NewsFolderStoreID, ConfigInfo.NewsFolderEntryID);
            else
                currentFolderInfo = folderMonitor.FindFolderInfo(ConfigInfo.ClippingsFolderStoreID, ConfigInfo.ClippingsFolderEntryID);

            if (currentFolderInfo != null)
                currentFolderInfo.RemoveFolderEvents();

            try 
            {
   
                Microsoft.Office.Interop.Outlook.NameSpace outlookNamespace = outlookApp.GetNamespace("MAPI");

                Microsoft.Office.Interop.Outlook.MAPIFolder pickedFolder = null;
      
                try
                {
                    // PickFolder shows Outlook's folder dialog and returns null on cancel. An
                    // exception is logged and handled like a cancel, because pickedFolder stays
                    // null.
                    pickedFolder = outlookNamespace.PickFolder();
		        }
                catch( System.Exception ex )
                {
                    Logger.Log(Logger.Level.ERROR, "Exception picking folder", ex);
                    // nothing to do - just eat the excepetion.
                }
                finally
                {
                    NGUtils.ReleaseComObject(outlookNamespace);
                    outlookNamespace = null;
                }

                if (pickedFolder != null)
                {
                    // A picked folder the monitor already tracks under the other type is refused
                    // with a stop message. For example, a subfolder of the clip tree chosen as
                    // news root shows "NewsFolderUnderClip". The throw lands in the outer catch,
                    // which restores events on the old root.
                    FolderInfo selectedFolderInfo = folderMonitor.FindFolderInfo(pickedFolder.StoreID, pickedFolder.EntryID);

                    if (selectedFolderInfo != null && selectedFolderInfo.Foldertype != folderType)
                    {
                        if (folderType == FolderInfo.FolderType.ClipFolder)
                        {
                            MsgBox( MessageBoxIcon.Stop, "ClipFolderUnderNews");
                        }
                        else
                        {
                            MsgBox( MessageBoxIcon.Stop, "NewsFolderUnderClip" );
                        }

                        throw (new System.Exception("UserChangeFolder - Folder choosen already part of opposite tree"));
                    }
                    else
                    {
                        //we found a folder.  Make sure it's a post folder and not a mail folder before setting it
                        switch (pickedFolder.DefaultItemType)
                        {
                            // Only mail and post folders are accepted. Any other default item
                            // type, such as contacts or calendar, releases the picked folder,
                            // shows a warning, restores the old root's events and returns without
                            // touching ConfigInfo.
                            case OlItemType.olMailItem:
                            case OlItemType.olPostItem:
                                //do nothing - this is our proper path
                                break;
                            default:
                                NGUtils.ReleaseComObject(pickedFolder);
                                MsgBox(MessageBoxIcon.Warning, "MailOrPost");
                                if (currentFolderInfo != null)
                                    currentFolderInfo.AddFolderEvents();
                                return;
                        }

                        // For a news root the folder's web view is pointed at
                        // ConfigInfo.GetNewsPageUrl and switched on. A null WebViewURL is turned
                        // into "" first so the comparison cannot throw.
                        if (folderType == FolderInfo.FolderType.NewsFolder)
                        {
                            string currentWebViewUrl = pickedFolder.WebViewURL;
                            if (currentWebViewUrl == null)
                                currentWebViewUrl = "";

                            string desiredWebViewUrl = ConfigInfo.GetNewsPageUrl(this);

                            if (currentWebViewUrl.Length > 0 && currentWebViewUrl != desiredWebViewUrl)
                            {
                                pickedFolder.WebViewURL = desiredWebViewUrl;
                                pickedFolder.WebViewOn = true;
                            }
                            else
                            {
                                pickedFolder.WebViewURL = desiredWebViewUrl;
                                pickedFolder.WebViewOn = true;
                            }

                            // The new IDs are stored before InitNewsFolder runs. Folder sync data
                            // is then cleared because its records describe the old news tree. The
                            // old root's events are not re-added on this path.
                            ConfigInfo.NewsFolderStoreID = pickedFolder.StoreID;
                            ConfigInfo.NewsFolderEntryID = pickedFolder.EntryID;
                            folderMonitor.InitNewsFolder(pickedFolder);
                            folderSyncData.ClearFolderData();
                        }
                        else
                        {
                            // A new clip root stores its IDs and reinitializes the monitor, but it
                            // keeps folder sync data.
                            ConfigInfo.ClippingsFolderStoreID = pickedFolder.StoreID;
                            ConfigInfo.ClippingsFolderEntryID = pickedFolder.EntryID;
                            folderMonitor.InitClipFolder(pickedFolder);
                        }
                    }
                }
                else if (currentFolderInfo != null)
                {
                    currentFolderInfo.AddFolderEvents();
                }
            }
            catch
            {
                if (currentFolderInfo != null)
                    currentFolderInfo.AddFolderEvents();
            }
        }

        /// <summary>
        /// Initialized means Init has supplied sync data and the configured news root opens right
        /// now.
        /// </summary>
        public bool IsInitialized()
        {
            return IsNewsFolderValid();
        }

        /// <summary>
        /// Runs the same lookup as IsNewsFolderValid without needing syncData, so it can be used
        /// before Init. On success the cached newsFolder is replaced by the fresh object. On
        /// failure the field is left as it was, whereas IsNewsFolderValid nulls it.
        /// </summary>
        public bool IsNewsFolderValidNoSyncData()
        {
            bool valid = false;

            try
            {
                Microsoft.Office.Interop.Outlook.NameSpace session = Application.Session;
                newsFolder = session.GetFolderFromID(ConfigInfo.NewsFolderEntryID, ConfigInfo.NewsFolderStoreID);
                NGUtils.ReleaseComObject(session);
                valid = true;
            }
            catch
            { }

            return valid;
        }

        /// <summary>
        /// Returns false with no lookup while syncData is null. Otherwise it reopens the news root
        /// from ConfigInfo on every call and stores the result in newsFolder, so the NewsFolder
        /// getter, GetNewsFolderPath and the sync methods work on a freshly fetched object. A
        /// failed lookup is logged at debug level and nulls the field.
        /// </summary>
        public bool IsNewsFolderValid()
        {
            bool valid = true;

            try
            {
                if (syncData == null)
                    return false;

                Microsoft.Office.Interop.Outlook.NameSpace session = Application.Session;
                newsFolder = session.GetFolderFromID(ConfigInfo.NewsFolderEntryID, ConfigInfo.NewsFolderStoreID);
                NGUtils.ReleaseComObject(session);
            }
            catch(System.Exception ex)
            {
                Logger.Log(Logger.Level.DEBUG, "IsNewsFolderValid EXCEPTION - {0}", ex.Message);
                newsFolder = null;
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Reopens the clip root on every call and stores it in clipFolder. A failure returns false
        /// but leaves the previous clipFolder value in place.
        /// </summary>
        public bool IsClipFolderValid()
        {
            try
            {
                Microsoft.Office.Interop.Outlook.NameSpace session = Application.Session;
                clipFolder = session.GetFolderFromID(ConfigInfo.ClippingsFolderEntryID,
                    ConfigInfo.ClippingsFolderStoreID);
                NGUtils.ReleaseComObject(session);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The getter revalidates on each read, so it costs a MAPI lookup and returns null once the
        /// configured folder can no longer be opened. The setter writes both IDs to ConfigInfo.
        /// Setting null clears them, which makes IsNewsFolderSet false from then on.
        /// </summary>
        public MAPIFolder NewsFolder
        {
            get { return IsNewsFolderValid() ? newsFolder : null; }
            set
            {
                newsFolder = value;
                
                if( value == null )
                {
                    ConfigInfo.NewsFolderStoreID = "";
                    ConfigInfo.NewsFolderEntryID = "";
                }
                else
                {
                    ConfigInfo.NewsFolderStoreID = value.StoreID;
                    ConfigInfo.NewsFolderEntryID = value.EntryID;
                }
                        
            }
        }

        /// <summary>
        /// Same pattern as NewsFolder for the clippings root. A null value clears both clip IDs.
        /// </summary>
        public MAPIFolder ClipFolder
        {
            get { return IsClipFolderValid() ? clipFolder : null; }
            set
            {
                clipFolder = value;

                if (value == null)
                {
                    ConfigInfo.ClippingsFolderEntryID = "";
                    ConfigInfo.ClippingsFolderStoreID = "";
                }
                else
                {
                    ConfigInfo.ClippingsFolderStoreID = value.StoreID;
                    ConfigInfo.ClippingsFolderEntryID = value.EntryID;
                }

            }
        }

        /// <summary>
        /// Finds the "Posted Items" subfolder of the cached news root by name. If the indexer
        /// throws or returns nothing, the subfolder is created. Returns null without a lookup when
        /// newsFolder is null, and the caller owns the returned folder.
        /// </summary>
        public MAPIFolder GetSentPostsFolder()
        {
            if (newsFolder == null)
                return null;

            Microsoft.Office.Interop.Outlook.MAPIFolder sentFolder = null;
            Microsoft.Office.Interop.Outlook.Folders subfolders = newsFolder.Folders;
            if (subfolders != null)
            {
                try
                {
                    sentFolder = subfolders["Posted Items"];
                }
                catch (System.Exception) { }

                if (sentFolder == null)
                    sentFolder = subfolders.Add("Posted Items", Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox);

                NGUtils.ReleaseComObject(subfolders);
                subfolders = null;
            }

            return sentFolder;
        }
       
        /// <summary>
        /// Returns the localized "NotSet" text when the root cannot be opened or reading it throws.
        /// With the isOutlookXP flag the full FolderPath is shown; older versions show only the
        /// folder Name.
        /// </summary>
        public string GetNewsFolderPath()
        {
            if (!IsNewsFolderValid())
                return this._S("NotSet");

            try
            {
                // The FolderPath branch is chosen by the isOutlookXP flag set in the constructor.
                if (isOutlookXP)
                {
                    return newsFolder.FolderPath;
                }
                else
                {
                    return newsFolder.Name;
                }
            }
            catch (System.Exception)
            {
                return this._S("NotSet");
            }
        }

        /// <summary>
        /// Clip-root counterpart of GetNewsFolderPath, with the same "NotSet" fallback. A read
        /// failure here is also logged.
        /// </summary>
        public string GetClipFolderPath()
        {
            if (!IsClipFolderValid())
                return this._S("NotSet");

            try
            {
                if (isOutlookXP)
                {
                    return clipFolder.FolderPath;
                }
                else
                {
                    return clipFolder.Name;
                }
            }
            catch(System.Exception ex)
            {
                Logger.Debug("GetClipFolderPath", ex);
                return this._S("NotSet");
            }
        }

        /// <summary>
        /// True for major versions 10 through 12, as decided in the constructor.
        /// </summary>
        public bool IsOutlookXP()
        {
            return isOutlookXP;
        }

        public bool IsOutlook2003
        {
            get
            {
                return isOutlook2003;
            }
        }

        /// <summary>
        /// Versions without the isOutlookXP flag are reported online without asking Outlook.
        /// Otherwise the method returns false when no application is held, and else the inverse of
        /// NameSpace.Offline. The namespace is released in finally on every return path.
        /// </summary>
        public bool IsOnline()
        {
            if( isOutlookXP == false )
                return true;

            Microsoft.Office.Interop.Outlook.NameSpace outlookNamespace = null;
            
            try
            {
                if( outlookApp == null )
                    return false;

                outlookNamespace = outlookApp.GetNamespace("MAPI");

                return outlookNamespace.Offline == false;
            }
            finally
            {
                if(outlookNamespace != null)
                    NGUtils.ReleaseComObject(outlookNamespace);
            }
        }

        /// <summary>
        /// Releases the post locks that AddItems takes with LockPost.
        /// </summary>
        public void UnlockNewPosts()
        {
            postSyncData.UnlockAll();
        }

        /// <summary>
        /// Writes one batch of feed items into a single folder of the news or clip store. The
        /// folder's events are detached and CurrentSyncFolderEID names the folder for the whole
        /// run, and finally undoes both. numNewItems counts created posts only, not updated ones.
        /// itemsAddComplete is true only when the loop ended without a cancel or a caught
        /// exception.
        /// </summary>
        public void AddItems(string folderEID, PostItemInfo[] postItemInfo, ExtensionManager extManager, FolderInfo.FolderType ftype, 
            string podcastFolderID, out int numNewItems, out bool itemsAddComplete)
        {
            itemsAddComplete = false;
            numNewItems = 0;

            Microsoft.Office.Interop.Outlook.MAPIFolder currentFolder = null;
            Microsoft.Office.Interop.Outlook.NameSpace ns = null;
            bool cleanUp = false;

            FolderInfo folderInfo = folderMonitor.FindFolderInfo(ConfigInfo.NewsFolderStoreID, folderEID);
            if (folderInfo != null)
                folderInfo.RemoveFolderEvents();
            else
                Logger.Warn("PostManager.AddItems: FolderMonitor couldn't find FolderInfo with EID {0}", folderEID);

            folderMonitor.CurrentSyncFolderEID = folderEID;
            try
            {
                // A null folder ends the method early. Finally still clears the sync marker and
                // restores events, and because neither cancel nor cleanUp is set, itemsAddComplete
                // comes out true.
                currentFolder = GetFolderFromEID(folderEID, true, ftype);      
                if (currentFolder == null)
                {
                    Logger.Log(Logger.Level.ERROR, "PostManager.AddItems called with a folderEID that no longer exists.  CANNOT PROCESS FEED");
                    return;
                }

                ns = Application.GetNamespace("MAPI");

                Microsoft.Office.Interop.Outlook.Items items = currentFolder.Items;
                // Taken once before the loop, so posts added in this batch do not change it. The
                // duplicate search below only applies to folders that held posts when the batch
                // started.
                bool isFolderEmpty = (items.Count == 0);

                for (int i = 0; i < postItemInfo.Length; i++)
                {
                    // Cancel is checked before each item. Items written before the cancel stay in
                    // Outlook, and itemsAddComplete ends false.
                    if (NewsProcessor.RetrieveCanceled)
                        break;

                    PostItemInfo postItem = postItemInfo[i];

                    // Only news items with a non-empty id that post sync data does not know yet
                    // are registered here. Clip items and ids already on record go straight to
                    // locking.
                    if ((postItem.Id != "") && (postSyncData.HasPostId(postItem.Id) == false) && ftype == FolderInfo.FolderType.NewsFolder)
                    {
                        Logger.Debug("AddItems called on post not in posts.db: " + postItem.Id);

                        //if the post is an old post, don't insert until you verify it doesn't exist in the news folder under another post id
                        TimeSpan span = (DateTime.Now - postItem.PubDate);
                        // span.Days counts whole days. A post published 13 days 23 hours ago gives
                        // 13 and is registered directly, while one 14 days old first triggers the
                        // folder search below.
                        if (span.Days >= 14 && items.Count > 0 && !isFolderEmpty)
                        {
                            Logger.Debug("Post is older the 2 weeks - Searching the folder for a post with linkUrl " + postItem.Link);
                            //Search for a post in the folder with the same title and link.
                            try
                            {
                                PostItem post = null;
                                // The filter matches the PostLink user property, under its
                                // localized name, and the subject. In the link, single quotes are
                                // doubled as the Find syntax needs. In the title they are removed,
                                // so a title "It's Here" is searched as "Its Here". A null link is
                                // searched as an empty string.
                                string findFilter = "[" + this._S("PostLink") + "] = '" + (postItem.Link ?? "").Replace("'", "''") + "' and [Subject] = '" + postItem.Title.Replace("'", "") + "'";
                                DateTime startTime = DateTime.Now;
                                post = (PostItem)items.Find(findFilter);
                                TimeSpan retrieveduration = DateTime.Now - startTime;

                                Logger.Debug("DURATION: " + retrieveduration.TotalMilliseconds);

                                // A match means the post already sits in the folder under another
                                // id. The item is skipped entirely: it is not registered, locked
                                // or written.
                                if (post != null)
                                {
                                    Logger.Debug("Post with the same title and link exists - not adding this post");
                                    continue;
                                }
                                else
                                {
                                    Logger.Debug("No post found - adding the post");
                                }
                                // Records the id with default read and flag values, the current
                                // sync time, the folder and the hashes FindPostEntryID uses to
                                // recognize the same post later. The title hash ignores spaces and
                                // case.
                                postSyncData.InsertPostData(postItem.Id, postItem.IsRead, false, 0, null, postItem.PubDate, syncData.LastUpdate, folderEID,
                                    postItem.GuidHash, CreateTitleHash(postItem.Title), CreateHash(postItem.Link),
                                    CreateHash(postItem.Description), postItem.XmlUrlHash, "");
                            }
                            catch (System.Exception e)
                            {
                                // A failing Find is logged, and the item then goes on to locking
                                // and writing without having been registered.
                                Logger.Error("AddItems - Items.Find: ", e);
                                //do nothing
                            }
                        }
                        else
                        {
                            postSyncData.InsertPostData(postItem.Id, postItem.IsRead, false, 0, null, postItem.PubDate, syncData.LastUpdate, folderEID, 
                                postItem.GuidHash, CreateTitleHash(postItem.Title), CreateHash(postItem.Link),
                                CreateHash(postItem.Description), postItem.XmlUrlHash, "");
                        }
                    }

                    // Every item that reaches this point is locked, including quick-add items that
                    // are never written to Outlook.
                    postSyncData.LockPost(postItem.Id);

                    // CreatePost false marks a quick-add entry. Nothing is written to Outlook for
                    // it, and only the extension manager sees the item.
                    if (postItem.CreatePost)
                    {
                        string desc = postItem.Description;
                        Microsoft.Office.Interop.Outlook.PostItem post = null;
                        
                        try
                        {
                            // An item that already has an EntryID is reopened from the news store
                            // and updated in place. If that lookup throws, the item falls through
                            // to creation as a new post.
                            if (postItem.EntryID != null && postItem.EntryID != "")
                            {
                                post = (PostItem)ns.GetItemFromID(postItem.EntryID, ConfigInfo.NewsFolderStoreID);
                                Logger.Log(Logger.Level.DEBUG, "Modifying post ID {0}", postItem.Id);
                            }
                        }
                        catch (System.Exception caught)
                        {
                            Logger.Log(Logger.Level.DEBUG, "error finding post by id '{0}' : {1}", postItem.EntryID, caught.Message);
                        }

                        if (post == null)
                        {
                            // Only posts created here are counted; updates of existing posts are
                            // not.
                            numNewItems++;
                            post = (PostItem)items.Add(Microsoft.Office.Interop.Outlook.OlItemType.olPostItem);
                            Logger.Log(Logger.Level.DEBUG, "Creating post ID {0}", postItem.Id);
                        }

                        post.Subject = postItem.Title;

                        // On XP-and-later versions the body format is set explicitly before any
                        // body is assigned. For HTML, the plain Body is cleared first.
                        if (isOutlookXP && postItem.IsHtml == true)
                        {
                            post.Body = null;
                            post.BodyFormat = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatHTML;
                        }

                        if (isOutlookXP && postItem.IsHtml == false)
                        {
                            post.BodyFormat = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatPlain;
                        }

                        if (postItem.IsHtml)
                        {
                            // HTML bodies get a hidden input holding the feed post id appended
                            // after the description, so the id is carried in the body as well as
                            // in the PostID property.
                            post.HTMLBody = desc + "<input type=\"hidden\" id=\"NGInboxHiddenPostID\" value=\"" + postItem.Id + "\" />";
                        }
                        else
                            post.Body = desc;

                        // Each AddUserProperty call also adds the field to the folder, through the
                        // third argument of UserProperties.Add. Property names come from the
                        // localized string table, so PostProperty must translate the same keys to
                        // read them back. HasPodcast is stored as the text "True" or "False".
                        Microsoft.Office.Interop.Outlook.UserProperties userProps = post.UserProperties;
                        AddUserProperty(userProps, this._S("FeedName"), postItem.FeedName, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText);
                        AddUserProperty(userProps, this._S("PublishDate"), postItem.PubDate, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olDateTime);
                        AddUserProperty(userProps, this._S("PostAuthor"), postItem.Author, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText);
                        AddUserProperty(userProps, this._S("PostLink"), postItem.Link, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText);
                        AddUserProperty(userProps, this._S("PostID"), postItem.Id, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText);

                        AddUserProperty(userProps, this._S("HasPodcast"), postItem.HasPodcast.ToString(),Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText);
                        
                        //Add all custom fields
                        if (postItem.CustomFields != null)
                        {
                            // A custom field that fails to write is logged and skipped; the
                            // remaining fields and the post itself still go through.
                            foreach (PostItemCustomField cf in postItem.CustomFields)
                            {
                                try
                                {
                                    AddUserProperty(userProps, cf.FieldName, cf.Data, cf.PropType);
                                }
                                catch (System.Exception ex)
                                {
                                    Logger.Log(Logger.Level.WARN, "Unable to write property {0}: {1}", cf.FieldName, ex.Message);
                                }
                            }
                        }

                        NGUtils.ReleaseComObject(userProps);
                        NGUtils.ReleaseComObject(userProps);
                        userProps = null;

                        // Post() commits the item to the folder. The unread state is applied
                        // afterwards and made permanent by the Save further down.
                        post.Categories = postItem.Categories;
                        post.Post();
                        post.UnRead = !postItem.IsRead;

                        // Each attachment is added by file path and the post is saved after each
                        // one, so a failing attachment loses only itself. Errors are logged, and
                        // shown in a message box only in debug mode.
                        if (postItem.Attachments != null)
                        {
                            Attachments attachments = post.Attachments;
                            if (attachments != null)
                            {

                                foreach (PostItemAttachment pia in postItem.Attachments)
                                {
                                    try
                                    {
                                        Attachment addedAttachment = attachments.Add(pia.Filename, 1, 1, pia.DisplayName);
                                        post.Save();
                                        NGUtils.ReleaseComObject(addedAttachment);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        Logger.Log(Logger.Level.ERROR, "Error saving attachments: {0}", ex.ToString());
                                        if (ConfigInfo.DebugMode)
                                        {
                                            MessageBox.Show("Error saving attachments: " + ex.Message + "\r\n" + ex.StackTrace);
                                        }
                                    }
                                }
                                NGUtils.ReleaseComObject(attachments);
                            }
                        }

                        // An empty author falls back to the feed name as the sender display name
                        // passed to FixPost.
                        string senderDisplayName = postItem.Author;
                        if (senderDisplayName.Length == 0)
                            senderDisplayName = postItem.FeedName;

                        bool isSentOnBehalfOfFlag = false;
                        int requestFlag = 0;
                        int flagValue = 0;

                        try
                        {
                            // The flag arguments are filled only on 2003 or later; older versions
                            // pass false, 0 and 0.
                            if (IsOutlook2003)
                            {
                                // FlagState from 1 to 999 asks for requestFlag 2 with that value,
                                // and exactly 1000 asks for requestFlag 1 with value 0. Zero or
                                // anything above 1000 requests no flag. Example: FlagState 6 gives
                                // requestFlag 2 and flagValue 6.
                                if (postItem.FlagState > 0 && postItem.FlagState < 1000)
                                {
                                    isSentOnBehalfOfFlag = true;
                                    requestFlag = 2;
                                    flagValue = postItem.FlagState;
                                }
                                else if (postItem.FlagState == 1000)
                                {
                                    isSentOnBehalfOfFlag = true;
                                    requestFlag = 1;
                                }
                            }
                            // FixPost gets the raw MAPI object plus sender, address, date,
                            // conversation, read state and flag request. The catch repeats the
                            // identical call once, and a second failure escapes to the outer
                            // catch, which ends the batch.
                            _mapiHelp.FixPost(post.MAPIOBJECT, senderDisplayName, postItem.FromAddr, postItem.PubDate, postItem.Conversation,
                                postItem.IsRead, ConfigInfo.NewsFolderStoreID, isSentOnBehalfOfFlag, requestFlag, flagValue);
                        }
                        catch 
                        {
                            _mapiHelp.FixPost(post.MAPIOBJECT, senderDisplayName, postItem.FromAddr, postItem.PubDate, postItem.Conversation, 
                            postItem.IsRead, ConfigInfo.NewsFolderStoreID, isSentOnBehalfOfFlag, requestFlag, flagValue);
                        }

                       
                        // The extension manager sees the post before the final Save, so anything
                        // it changes is saved with the post.
                        if (extManager != null)
                            extManager.PostProcessItem(postItem.ExtMessageId, post, outlookApp);               

                        // EntryID is read only after Save. The post is then released and a full
                        // collection with pending finalizers is forced, so the COM wrappers are
                        // freed item by item instead of piling up over a large batch.
                        post.Save();
                        postItem.EntryID = post.EntryID;
                        NGUtils.ReleaseComObject(post);
                        post = null;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        // For news items, the entry ID, folder and publish date are written back
                        // against the feed post id so later syncs and SyncItemStates can find the
                        // Outlook item.
                        if (ftype == FolderInfo.FolderType.NewsFolder)
                        {
                            if (postItem.Id != "")
                            {
                                syncData.postSyncData.SetEntryId(postItem.Id, postItem.EntryID);
                                syncData.postSyncData.SetFolderId(postItem.Id, folderEID);
                                syncData.postSyncData.SetPublishDate(postItem.Id, postItem.PubDate);
                            }
                            else
                            {
                                //new hack - dino subs are about to get a synthesized post ID
                                //so we need to insert un-para'd entries if the podster can't provide one.

                                if (postSyncData.HasPostId(postItem.EntryID) == false)
                                {
                                    Logger.Warn("AddItems (2) called with post not in posts.db: " + postItem.Id);
                                    // An item with no post id is registered under its own EntryID
                                    // when that key is not on record yet, so the EntryID serves as
                                    // its post id.
                                    postSyncData.InsertPostData(postItem.EntryID, postItem.IsRead, false, 0, null, postItem.PubDate, syncData.LastUpdate, folderEID,
                                        postItem.GuidHash, CreateHash(postItem.Title), CreateHash(postItem.Link),
                                        CreateHash(postItem.Description), postItem.XmlUrlHash, "");
                                }

                                // The same three updates as the branch above, keyed by the
                                // EntryID.
                                syncData.postSyncData.SetEntryId(postItem.EntryID, postItem.EntryID);
                                syncData.postSyncData.SetFolderId(postItem.EntryID, folderEID);
                                syncData.postSyncData.SetPublishDate(postItem.EntryID, postItem.PubDate);
 
                            }
                        }
                        else
                        {
                            // Clip items only record the new entry ID against the clipping id.
                            // DownloadClippings created that record beforehand with no entry ID.
                            clipSyncData.SetPostEID(postItem.Id,postItem.EntryID);
                        }

                        // ClipPodcast copies the post into a podcast clip folder only when the
                        // caller passed a folder id. DownloadClippings passes "", so clippings are
                        // never copied again.
                        if (postItem.ClipPodcast && podcastFolderID.Length > 0)
                        {
                            CopyPostToPodcastFolder(postItem.Id,podcastFolderID);
                        }

                        // The external downloader is launched with the podcast link and title only
                        // when it is installed.
                        if (postItem.DownloadPodcast && FeedStation.IsInstalled)
                        {
                            FeedStation.Launch(postItem.PodcastLink, postItem.Title);
                        }
                    }
                    else //this post is part of a quick-add.
                    {
                        if (extManager != null)
                            extManager.PostProcessItem(postItem.ExtMessageId, null, outlookApp); 
                    }
                }
            }
            catch (System.Exception e)
            {
                // cleanUp marks the batch incomplete. A message starting with "QueryInterface"
                // while fast add mode is on is rethrown as PostManagerFastAddException, after
                // finally has restored events. Any other error is logged, and the rest of the
                // batch is dropped.
                cleanUp = true;
                //if we get one of these errors, we are likely running on a pre-SP2 machine
                //and we need to re-run in slow mode
                if (e.Message.StartsWith("QueryInterface") && ConfigInfo.UseFastAddMode == true)
                    throw new PostManagerFastAddException();

                Logger.Log(Logger.Level.WARN, "Error in AddItems: {0}", e.ToString());
            }
            finally
            {
                if (NewsProcessor.RetrieveCanceled || cleanUp)
                {
                    itemsAddComplete = false;
                }
                else
                {
                    itemsAddComplete = true;
                }
                
                folderMonitor.CurrentSyncFolderEID = "";

                if (ns != null)
			    {
                    NGUtils.ReleaseComObject(ns);
                    ns = null;
			    }

                // The comparison is by reference against the cached roots, so only a folder object
                // distinct from both is released.
                if (currentFolder != null)
                {
                    //this was a temporary object created by GetFolderFromEID - if we got the real
                    //folder, it's managed by views - we can't release local copies
                    if (currentFolder != newsFolder && currentFolder != clipFolder)
                    {
                        NGUtils.ReleaseComObject(currentFolder);
                        currentFolder = null;
                    }
                }

                if (folderInfo != null)
                    folderInfo.AddFolderEvents();
            }
        }

        /// <summary>
        /// Only numeric ids are handled. int.Parse throws for anything else, and the empty catch
        /// turns the call into a no-op, which also swallows any sync-data error. Known ids get
        /// their hashes refreshed. Unknown ones are inserted with the item's FlagState, the id
        /// itself in the slot AddItems fills with null, and an empty folder id.
        /// </summary>
        public void UpdateArchivePostData(PostItemInfo postItem)
        {
            try
            {
                int.Parse(postItem.Id);

                if (postSyncData.HasPostId(postItem.Id) == false)
                {
                    Logger.Warn("UpdateArchivePostData called on post not in posts.db: " + postItem.Id);

                    postSyncData.InsertPostData(postItem.Id, postItem.IsRead, false, postItem.FlagState, postItem.Id, postItem.PubDate, syncData.LastUpdate, "",
                        postItem.GuidHash, CreateTitleHash(postItem.Title), CreateHash(postItem.Link),
                        CreateHash(postItem.Description), postItem.XmlUrlHash, "");
                }
                else
                {
                    postSyncData.UpdateArchivePostData(postItem.Id, postItem.GuidHash, CreateTitleHash(postItem.Title), CreateHash(postItem.Link),
                        CreateHash(postItem.Description), postItem.XmlUrlHash);
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies a news post into a podcast clip folder, at most once per clipping id. If clip
        /// sync data holds an EID for the id and that item still opens, nothing is done. Otherwise
        /// the news post is copied, saved, reopened by its new EntryID and moved to the
        /// destination. Errors are logged, and shown in debug mode, but never thrown.
        /// </summary>
        private void CopyPostToPodcastFolder(string postID, string folderID)
        {
            NameSpace ns = null;
            PostItem post = null;
            MAPIFolder destFolder = null;
            PostItem destPost = null;

            try
            {
                // The namespace comes from clipFolder.Session, so a null clip root throws straight
                // into the catch and nothing is copied.
                ns = clipFolder.Session;

                // A stored clip EID that no longer opens falls through to making a fresh copy.
                if (clipSyncData.doesPostIDExist(postID))
                {
                    try
                    {
                        string postEID = clipSyncData.GetPostEID(postID);
                        post = (PostItem)ns.GetItemFromID(postEID,ConfigInfo.ClippingsFolderStoreID);
                        if (post != null)
                            return;
                    }
                    catch
                    {
                        //this shouldn't really happen.  But we are going to make a new copy anyway.
                        //just eat all the exceptions and carry on.
                    }
                    
                }

                // The source post is located through post sync data's EntryID for the feed id, in
                // the news store.
                string eid = postSyncData.GetEntryId(postID);
                post = (PostItem)ns.GetItemFromID(eid, ConfigInfo.NewsFolderStoreID);

                string destFolderEID;
                // Folder id "0" means the configured My Podcasts folder. Any other id is resolved
                // through folder sync data to a clip folder EID.
                if (!folderID.Equals("0"))
                {
                    destFolderEID = folderSyncData.GetClipFolderEidFromId(folderID);
                }
                else
                {
                    destFolderEID = ConfigInfo.MyPodcastFolderEntryID;
                }

                destFolder = ns.GetFolderFromID(destFolderEID, ConfigInfo.ClippingsFolderStoreID);


                // Copy places the duplicate in the same folder as the original. It is saved and
                // released, and a collection is forced, before the copy is reopened by EntryID for
                // the move.
                destPost = (PostItem)post.Copy();
                NGUtils.ReleaseComObject(post);

                GC.Collect();
                GC.WaitForPendingFinalizers();

                destPost.Save();
                string destPostEID = destPost.EntryID;
                NGUtils.ReleaseComObject(destPost);
                destPost = null;

                GC.Collect();
                GC.WaitForPendingFinalizers();

                // Until Move runs, the copy lives in the news store, so it is reopened with the
                // news store ID.
                post = (PostItem)ns.GetItemFromID(destPostEID, ConfigInfo.NewsFolderStoreID);
                post.Move(destFolder);
            }
            catch (System.Exception fail)
            {
                if (ConfigInfo.DebugMode) 
                    MessageBox.Show(fail.Message);
                Logger.Error("CopyPostToPodcastFolder", fail);
            }
            finally
            {
                // Every object still held is released whichever way the method left. The
                // destination folder goes through the folder monitor's release helper rather than
                // NGUtils.
                if (ns != null)
                    NGUtils.ReleaseComObject(ns);
                if (post != null)
                    NGUtils.ReleaseComObject(post);
                if (destFolder != null)
                    folderMonitor.ReleaseComFolder(destFolder);
                if (destPost != null)
                    NGUtils.ReleaseComObject(destPost);
            }

        }

        /// <summary>
        /// Adds the field to the item and to the folder's fields, assigns the value and releases
        /// the property object at once.
        /// </summary>
        private void AddUserProperty( UserProperties props, string propName, object propValue, OlUserPropertyType propType )
        {
            UserProperty prop = props.Add(propName, propType, true, 1);
            prop.Value = propValue;
            NGUtils.ReleaseComObject(prop);
            prop = null;
        }

        /// <summary>
        /// A user property the post was filed with, under its name in these strings; null when missing.
        /// </summary>
        internal static object PostProperty(PostItem post, string name)
        {
            // The key is translated with the static _S before indexing, so callers pass the same
            // key AddItems used when writing the property, such as "PostLink".
            UserProperty property = post.UserProperties[_S(typeof(PostManager), name)];
            return property == null ? null : property.Value;
        }

        /// <summary>
        /// Applies read, flag and delete states from post sync records to Outlook items in the news
        /// store. A null table returns at once. Records with an empty entry ID, or whose item
        /// cannot be opened, are logged and skipped, and any other per-record exception is logged
        /// while the loop goes on.
        /// </summary>
        public void SyncItemStates( ArrayList stateTable )
        {
            if (stateTable == null)
            {
                return;
            }

            Logger.Debug("PostManager: Updating states for {0} items", stateTable.Count);

            Microsoft.Office.Interop.Outlook.NameSpace outlookNamespace = Application.GetNamespace("MAPI");

            // Setting skipFolderEvents tells the folder monitor to ignore folder events while
            // these edits are made; it is cleared after the loop.
            folderMonitor.skipFolderEvents = true;

            foreach (Aggregator.PostSyncRecord record in stateTable)
            {
                try
                {
                    Logger.Log(Logger.Level.DEBUG, "PostManager.SyncItemStates: Marking read state {1} on postId {2} entryid {0}",
                        record.entryId, record.state, record.postId);

                    if (record.entryId != "")
                    {
                        Microsoft.Office.Interop.Outlook.PostItem item = null;

                        try
                        {
                            item = (PostItem)outlookNamespace.GetItemFromID(record.entryId, ConfigInfo.NewsFolderStoreID);
                        }
                        catch
                        {
                            Logger.Warn("Could not find post for EntryID {0}", record.entryId);
                            continue;
                        }

                        // State 0 means unread and 1 means read; for example, state 1 sets UnRead
                        // false. Values of 2 and up take the delete branch, which keeps any item
                        // whose EntryID clip sync data knows.
                        if (record.state < 2)
                        {
                            //set the unread state
                            item.UnRead = (record.state == 0);

                            int requestFlag = 0;
                            int flagValue = 0;

                            // Same flag mapping as AddItems: 1 to 999 gives requestFlag 2 with
                            // that value, 1000 gives requestFlag 1, and anything else gives 0 and
                            // 0.
                            if (record.flagState > 0 && record.flagState < 1000)
                            {
                                requestFlag = 2;
                                flagValue = record.flagState;
                            }
                            else if (record.flagState == 1000)
                            {
                                requestFlag = 1;
                            }

                            // The flag is written only on 2003 or later, but the read state is
                            // saved on every version.
                            if (IsOutlook2003)
                            {
                                _mapiHelp.SetFlag(item.MAPIOBJECT, requestFlag, flagValue);
                            }

                            // Each item is saved, released and collected before the next record,
                            // which keeps COM wrappers from building up over a long table.
                            item.Save();
                            NGUtils.ReleaseComObject(item);
                            item = null;
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                        }
                        else if ((record.state | 2) != 0 && clipSyncData.doesPostEIDExist(item.EntryID) == false)
                        {
                            //set the deleted state
                            DeletePost(ConfigInfo.NewsFolderStoreID, item.EntryID);
                            NGUtils.ReleaseComObject(item);
                        }
                    }
                    else
                    {
                        Logger.Log(Logger.Level.DEBUG, "PostManager.SyncItemStates: No entryid for post id {0}", record.postId);
                    }
                }
                catch (System.Exception e)
                {
                    Logger.Log(Logger.Level.ERROR, "Exception synchronizing post state", e);
                }
            }

            folderMonitor.skipFolderEvents = false;

            NGUtils.ReleaseComObject(outlookNamespace);
            outlookNamespace = null;
        }

        /// <summary>
        /// Opens a namespace for this one call and releases it afterwards. The private overload
        /// does the work and swallows a missing item.
        /// </summary>
        public void MarkPostRead(string storeId, string entryId, bool read)
        {
            Microsoft.Office.Interop.Outlook.NameSpace outlookNamespace = Application.GetNamespace("MAPI");

            MarkPostRead(outlookNamespace, storeId, entryId, read);

            NGUtils.ReleaseComObject(outlookNamespace);
            outlookNamespace = null;
        }

        /// <summary>
        /// Maps an Outlook EntryID back to its feed post id and marks that id deleted in post sync
        /// data. An empty post id, meaning an unknown EntryID, changes nothing.
        /// </summary>
        public void SetPostDeleted(string entryId)
        {
            string postId = postSyncData.GetPostId(entryId);

            if (postId.Length > 0)
            {
                postSyncData.MarkDeleted(postId, true);
            }
        }

        /// <summary>
        /// Removes the item unless it already sits in the Deleted Items folder the folder monitor
        /// tracks. Deleting an item that is already there would remove it permanently. A missing
        /// item is logged as a warning.
        /// </summary>
        public void DeletePost(string storeId, string entryId)
        {
            if (entryId != null)
            {
                try
                {
                    Microsoft.Office.Interop.Outlook.NameSpace outlookNamespace = Application.GetNamespace("MAPI");
                    PostItem post = (PostItem)outlookNamespace.GetItemFromID(entryId, storeId);
                    MAPIFolder currentFolder = (MAPIFolder)post.Parent;

                    // The parent's EntryID is compared with the monitor's Deleted Items folder;
                    // only an item outside it is deleted.
                    if (!currentFolder.EntryID.Equals(folderMonitor.delItemsFolder.EntryID))
                        post.Delete();

                    NGUtils.ReleaseComObject(post);
                    post = null;

                    NGUtils.ReleaseComObject(outlookNamespace);
                    outlookNamespace = null;
                }
                catch (System.Exception e)
                {
                    Logger.Log(Logger.Level.WARN, "Missing post with entryid {0}", e, entryId);
                }
            }
        }

        /// <summary>
        /// read true clears UnRead. The item is saved, released and collected, and a missing item
        /// is logged and otherwise ignored.
        /// </summary>
        private void MarkPostRead(Microsoft.Office.Interop.Outlook.NameSpace ns, string storeId, string entryId, bool read)
        {
            if (entryId != null)
            {
                try
                {
                    Microsoft.Office.Interop.Outlook.PostItem post = (PostItem)ns.GetItemFromID(entryId, storeId);
                    post.UnRead = !read;
                    post.Save();
                    NGUtils.ReleaseComObject(post);
                    post = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                catch (System.Exception e)
                {
                    Logger.Log(Logger.Level.WARN, "Missing post  with entryid {0}", e, entryId);
                }
            }
        }

        /// <summary>
        /// Sets the folder's record to type 2, which UpdateFolder and CreateDeletedFolderAlerts
        /// handle like the news-folder type. An EID with no record changes nothing.
        /// </summary>
        public void MarkFolderAsManual(string folderEID)
        {
            int folderType = folderSyncData.GetFolderTypeFromEid(folderEID);
            InboxFolderInfo subFolder = folderSyncData.GetFolderByEid(folderEID, folderType);

            if (subFolder != null)
            {
                subFolder.FolderType = 2;
            }
        }

        /// <summary>
        /// Tries the news store first and the clip store second, so an EID that opens in the news
        /// store never reaches the clip lookup.
        /// </summary>
        public MAPIFolder GetFolderFromEID(string folderEID, bool deleteIfNotFound)
        {
            MAPIFolder folder = GetFolderFromEID(folderEID, deleteIfNotFound, FolderInfo.FolderType.NewsFolder);

            if (folder == null)
                folder = GetFolderFromEID(folderEID, deleteIfNotFound, FolderInfo.FolderType.ClipFolder);

            return folder;
        }

        public MAPIFolder GetFolderFromEID( string folderEID, bool deleteIfNotFound, FolderInfo.FolderType ftype )
        {
            // The store is chosen by tree type. Any type other than NewsFolder, the podcasts type
            // included, uses the clippings store.
            string storeEID = (ftype == FolderInfo.FolderType.NewsFolder) ? ConfigInfo.NewsFolderStoreID : ConfigInfo.ClippingsFolderStoreID;
            return GetFolderFromEID(folderEID, storeEID, deleteIfNotFound);
        }

        /// <summary>
        /// Returns null for an empty EID or any failed lookup instead of throwing. The session is
        /// reached through newsFolder.Application, so while newsFolder is null the call throws, is
        /// caught, and null comes back for every EID. The app and session are released in finally,
        /// and the caller owns the returned folder.
        /// </summary>
        public MAPIFolder GetFolderFromEID(string folderEID, string storeEID, bool deleteIfNotFound)
        {
            Microsoft.Office.Interop.Outlook.MAPIFolder folderFound = null;

            try
            {
                if( folderEID.Equals("") == false )
                {
                    Microsoft.Office.Interop.Outlook.Application app = newsFolder.Application;
                    Microsoft.Office.Interop.Outlook.NameSpace session = app.Session;

                    try 
                    {
                        try
                        {
                            // A failed lookup logs the EID, the store asked and the news store ID
                            // so a mismatched store can be spotted in the log.
                            folderFound = session.GetFolderFromID(folderEID, storeEID);
                        }
                        catch (System.Exception e)
                        {
                            Logger.Log(Logger.Level.WARN, "Folder for EID {0} caused an exception while performing Session.GetFolderFromID: {1}", folderEID, e.Message);
                            Logger.Log(Logger.Level.WARN, "{0}", storeEID);
                            Logger.Log(Logger.Level.WARN, "{0}", ConfigInfo.NewsFolderStoreID);
                            folderFound = null;
                        }
                    }
                    finally
                    {
                        if (app != null)
                            NGUtils.ReleaseComObject(app);
                        if (session != null)
                            NGUtils.ReleaseComObject(session);
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.Error("GetFolderFromEID: ", e);
            }

            return folderFound;
        }

        /// <summary>
        /// Rebuilds folder sync data from the local tree under the given news root. It creates
        /// SyncData on first use, clears the folder records, finds the store's wastebasket so the
        /// walk can skip it, and then walks the tree recursively from the root.
        /// </summary>
        public void WalkCurrentOutlookFolders(ArrayList subNames, string newsFolderEID, string newsFolderSID, Microsoft.Office.Interop.Outlook.Application app)
        {
            if (syncData == null)
                syncData = new SyncData(inboxSubs);

            syncData.folderSyncData.ClearFolderData();
            // folderSyncData is pointed again at the store's folder records, because syncData may
            // have just been created.
            folderSyncData = syncData.folderSyncData;

            NameSpace session = app.Session;
            MAPIFolder folder = null;

            try
            {
                folder = session.GetFolderFromID(newsFolderEID, newsFolderSID);

                string wasteBasketEID = "";
                try
                {
                    // The wastebasket comes from the MAPI helper for this store and falls back to
                    // the profile's default Deleted Items folder. If both fail, the EID stays
                    // empty or null and no folder is skipped.
                    wasteBasketEID = _mapiHelp.GetWasteBasketID(newsFolderSID);

                    if( wasteBasketEID == null || wasteBasketEID.Length == 0 )
                    {
                        MAPIFolder deletedFolder = session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
                        wasteBasketEID = deletedFolder.EntryID;
                        NGUtils.ReleaseComObject(deletedFolder);
                    }
                }
                catch (System.Exception e)
                {
                    Logger.Log(Logger.Level.ERROR, "Error getting wasteBasket: {0}", e);
                }

                // "0" is the parent id the walk gives the root's direct children.
                WalkOutlookFolder(folder, "0", subNames, newsFolderEID, wasteBasketEID);
            }

            finally
            {
                if (folder != null)
                    NGUtils.ReleaseComObject(folder);
                if (session != null)
                    NGUtils.ReleaseComObject(session);
            }    
        }

        //this is the version of walking the Outlook folders this is  synchronized
        public void WalkOutlookFolder(Microsoft.Office.Interop.Outlook.MAPIFolder currentFolder, 
            string parentEID, ArrayList subNames, string newsFolderEID, string delItemsEID)
        {
            // Records one folder and descends into its subfolders depth first. A folder whose name
            // is in subNames is recorded as a subscription folder. Any other folder is recorded as
            // a news folder and also marked found locally. The news root itself is not recorded,
            // and the wastebasket with everything under it is skipped.
            try
            {
                int updateReason = 3;

                if (currentFolder != null)
                {
                    if (currentFolder.EntryID.Equals(delItemsEID))
                    {
                        return;
                    }

                    if (subNames.Contains(currentFolder.Name))
                    {
                        updateReason = 1;
                    }

                    // updateReason only picks between the two cases: 1 for a name in subNames, 3
                    // for everything else.
                    int type = (updateReason == 1) ? EFolderType.SubscriptionFolderType : EFolderType.NewsFolderType;
                    if (!currentFolder.EntryID.Equals(newsFolderEID))
                        folderSyncData.AddNewFolder(currentFolder.EntryID, currentFolder.Name, currentFolder.EntryID, type, parentEID, "", false);

                    if (updateReason == 3)
                    {
                        folderSyncData.SetFolderFoundLocalByEid(currentFolder.EntryID, true);
                    }

                    Microsoft.Office.Interop.Outlook.Folders subFolders = currentFolder.Folders;

                    // Children of the news root get parent "0", and every deeper folder gets its
                    // parent's EntryID.
                    if (!currentFolder.EntryID.Equals(newsFolderEID))
                    {
                        parentEID = currentFolder.EntryID;
                    }
                    else
                    {
                        parentEID = "0";
                    }

                    NGUtils.ReleaseComObject(currentFolder);
                    // currentFolder is released once its Folders collection is held, and the
                    // variable is reused for the child enumeration.
                    currentFolder = subFolders.GetFirst();

                    while (currentFolder != null)
                    {
                        WalkOutlookFolder(currentFolder, parentEID, subNames, newsFolderEID, delItemsEID);
                        NGUtils.ReleaseComObject(currentFolder);
                        currentFolder = subFolders.GetNext();
                    }

                    if (subFolders != null)
                        NGUtils.ReleaseComObject(subFolders);
                }
            }
            catch (System.Exception e)
            {
                Logger.Log(Logger.Level.ERROR, "WalkOutlookFolder - Exception: {0}", e);
            }

        }

        /// <summary>
        /// Fetches the online folder outline and merges it into folder sync data. The two subtrees
        /// are found by their ng:id attribute in the ConfigInfo.NG_OPML_URL namespace: MYC for clip
        /// folders and MYF for news folders. A null tree leaves the data untouched.
        /// </summary>
        public void GetCurrentOnlineFolders(bool markOnlineFoldersForMerge)
        {
            XmlNode foldersTree = WebServiceManager.GetOnlineFolders();

            if (foldersTree != null)
            {
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(foldersTree.OwnerDocument.NameTable);
                nsmgr.AddNamespace("ng", ConfigInfo.NG_OPML_URL);

                XmlNode clipTree = foldersTree.SelectSingleNode("//outline[@ng:id='MYC']", nsmgr);
                XmlNode syncTree = foldersTree.SelectSingleNode("//outline[@ng:id='MYF']", nsmgr);

                // News folders are merged only on request; clip folders are merged on every call.
                if (markOnlineFoldersForMerge)
                {
                    ParseFolders(syncTree, "0", FolderInfo.FolderType.NewsFolder);
                }

                ParseFolders(clipTree, "0", FolderInfo.FolderType.ClipFolder);
            }
        }

        /// <summary>
        /// Merges the online clip tree, which sets MyPodcastNGFolderID when a clip folder titled
        /// "My Podcasts" is seen. It then syncs the clip tree locally, holding the folder sync lock
        /// until finally.
        /// </summary>
        public void FindMyPodcastFolderOnline()
        {
            ArrayList syncedFolderIDs = new ArrayList();
            GetCurrentOnlineFolders(false);
            folderSyncData.LockFolderSyncData();
            try
            {
                if (IsClipFolderValid())
                    SyncFolders("0", EFolderType.ClippedFolderType, syncedFolderIDs, FolderInfo.FolderType.ClipFolder);
            }
            finally
            {
                folderSyncData.UnlockFolderSyncData();
            }
        }

        /// <summary>
        /// Creates a "My Podcasts" post folder directly under the clip root and stores its EntryID
        /// in ConfigInfo. Returns false without creating anything when the clip root cannot be
        /// opened.
        /// </summary>
        public bool CreateMyPodcastFolder()
        {
            bool results = false;

            if (IsClipFolderValid())
            {
                Microsoft.Office.Interop.Outlook.Folders subFolders = clipFolder.Folders;
                MAPIFolder newFolder = subFolders.Add("My Podcasts",OlItemType.olPostItem);
                ConfigInfo.MyPodcastFolderEntryID = newFolder.EntryID;
                results = true;
            }

            return results;
        }

        /// <summary>
        /// Streams the outline subtree and keeps a stack of parent ids: the base id starts it, each
        /// non-empty ordinary outline pushes its own id, and each closing outline pops one. Example
        /// with base "0": MYF is read but not pushed, 12 gets parent "0" and is pushed, and an
        /// empty outline 34 inside 12 gets parent "12" without a push. The end of 12 pops back to
        /// "0", and the end of MYF empties the stack.
        /// </summary>
        public void ParseFolders(XmlNode baseFolder, string baseFolderId, FolderInfo.FolderType ftype)
        {
            Stack idStack = new Stack();
            string title = "";
            string folderId = "";

            idStack.Push(baseFolderId);

            XmlNodeReader nodeReader = new XmlNodeReader(baseFolder);

            while (nodeReader.Read()) 
            {
                // Empty elements produce no EndElement, so a push for one would never be popped.
                // That is why the push depends on isEmptyElem.
                bool isEmptyElem = false;

                if (nodeReader.NodeType == System.Xml.XmlNodeType.Element && nodeReader.Name == "outline") 
                {
                    string clippingUrl = "";
                    bool isPublic = false;

                    // title and folderId are declared outside the loop, so an outline missing
                    // either attribute reuses the previous element's value. clippingUrl and
                    // isPublic reset for every element.
                    isEmptyElem = nodeReader.IsEmptyElement;
                    if (nodeReader.MoveToAttribute("title"))
                        title = nodeReader.Value;
                    if (nodeReader.MoveToAttribute("ng:id"))
                        folderId = nodeReader.Value;
                    if (nodeReader.MoveToAttribute("ng:clippingUrl"))
                        clippingUrl = nodeReader.Value;
                    // bool.Parse accepts "true" or "false" in any case and throws on anything
                    // else, which ends the whole parse.
                    if (nodeReader.MoveToAttribute("ng:isPublic"))
                    {
                        isPublic = bool.Parse(nodeReader.Value);
                    }

                    // ignore AllClipped
                    if (folderId.Equals("MYC"))
                    {
                        // The MYC outline itself updates the clip root record, id "0", with the
                        // clipping URL and public flag.
                        folderSyncData.UpdateClipFolderById("0", "", "0", clippingUrl, isPublic);                        
                    }
                    // ignore AllItems
                    else if (!folderId.Equals("MYC") && !folderId.Equals("MYF"))
                    {
                        Logger.Debug("Parsed folder '{0}' with ID {1}", title, folderId);

                        // News folders are updated in place or added with an empty EID under the
                        // current stack top, and then marked as found online.
                        if (ftype == FolderInfo.FolderType.NewsFolder)
                        {                            
                            if (folderSyncData.WebFolderIdExists(folderId))                            
                                folderSyncData.UpdateWebFolderById(folderId, title, (string)idStack.Peek());
                            else
                                folderSyncData.AddNewFolder(folderId, title, "", EFolderType.NewsFolderType, (string)idStack.Peek(), "", false);

                            folderSyncData.SetFolderFoundOnlineById(folderId, true);
                        }
                        else
                        {
                            // Clip folders are updated or added with their URL and public flag.
                            // They get no found-online mark.
                            if (folderSyncData.ClipFolderIdExists(folderId))
                                folderSyncData.UpdateClipFolderById(folderId, title, (string)idStack.Peek(), clippingUrl, isPublic);
                            else
                                folderSyncData.AddNewFolder(folderId, title, "", EFolderType.ClippedFolderType, (string)idStack.Peek(), clippingUrl, isPublic);
                        }
                      
                        if (!isEmptyElem)
                            idStack.Push(folderId);

                        // A clip folder titled exactly "My Podcasts", case-sensitive, becomes the
                        // podcast folder id. A later match overrides an earlier one.
                        if (ftype == FolderInfo.FolderType.ClipFolder && title == "My Podcasts")
                        {
                            ConfigInfo.MyPodcastNGFolderID = folderId;
                            Logger.Debug("Setting MyPodcasting folder {0}", ConfigInfo.MyPodcastNGFolderID);
                        }
                    }
                }
                else if (nodeReader.NodeType == System.Xml.XmlNodeType.EndElement && nodeReader.Name == "outline") 
                {
                    // The Count check keeps the closing tags of the MYC or MYF wrapper from
                    // popping an empty stack.
                    if (idStack.Count > 0) {
                        idStack.Pop();
                    }
                }
            }
        }

        /// <summary>
        /// Replacing syncData here does not re-point folderSyncData, postSyncData or clipSyncData;
        /// only Init and WalkCurrentOutlookFolders set those.
        /// </summary>
        public SyncData SyncData
        {
            get { return syncData; }
            set { syncData = value;}
        }
        
        /// <summary>
        /// Delegates to the folder monitor only while the news root opens.
        /// </summary>
        public void FindLostFolders()
        {
            if( IsNewsFolderValid() )
                folderMonitor.FindLostFolders();
            
        }

        /// <summary>
        /// The full folder sync run. It clears the rename list, notifies the monitor, and holds the
        /// folder sync lock throughout, releasing it in finally. Only the online clip tree is
        /// merged here. Everything else runs only when subscription syncing is on, so with it off
        /// the run stops after that merge.
        /// </summary>
        public void SyncFolders()
        {
            RenamedFolders.Clear();
            folderMonitor.OnFolderInfoChanged();                       
            folderSyncData.LockFolderSyncData();

            try
            {
                GetCurrentOnlineFolders(false);

                // One list is shared by both tree walks, so a folder id reached in the news tree
                // is not descended into again from the clip tree.
                ArrayList syncedFolderIDs = new ArrayList();

                if (ConfigInfo.NGOSSyncSubscriptions)
                {
                    FindLostFolders();

                    // AlertOptions is a bit mask; any nonzero AND with ALERT_FOLDER_REMOVED turns
                    // these alerts on.
                    if ((ConfigInfo.AlertOptions & ConfigInfo.ALERT_FOLDER_REMOVED) > 0)
                        CreateDeletedFolderAlerts();

                    //note we're sychronizing web folders and clip folders separately - they have separate EID's but they are
                    //stored in the same data structure (folderSyncData) with seperate indexes
                    folderSyncData.SetFolderDeletedById("0", EFolderType.NewsFolderType, false);
                    folderSyncData.SetFolderDeletedById("0", EFolderType.ClippedFolderType, false);

                    // Both root records were un-deleted just above, so this purge cannot remove
                    // the roots.
                    folderSyncData.RemoveDeletedFolders();

                    // Each tree is synced from its root id "0" only when its root opens, and the
                    // folder records are saved afterwards.
                    if (IsNewsFolderValid())
                        SyncFolders("0", EFolderType.NewsFolderType, syncedFolderIDs, FolderInfo.FolderType.NewsFolder);

                    if (IsClipFolderValid())
                        SyncFolders("0", EFolderType.ClippedFolderType, syncedFolderIDs, FolderInfo.FolderType.ClipFolder);

                    folderSyncData.Save();
                }
            }
            finally
            {
                folderSyncData.UnlockFolderSyncData();
            }
        }

        /// <summary>
        /// For each folder marked deleted online whose local folder still opens, raises an alert.
        /// Folders that no longer open locally get nothing.
        /// </summary>
        public void CreateDeletedFolderAlerts()
        {
            InboxFolderInfo[] deletedFolders= folderSyncData.GetDeletedFolders();
            for(int i=0; i < deletedFolders.Length; i++)
            {
                bool noNgId = false;
                InboxFolderInfo folderInfo = deletedFolders[i];

                // A FolderID that is not an integer means the folder was never given an online id.
                // Example: "57" is treated as an online folder, while an EntryID string sets
                // noNgId.
                try
                {
                    int.Parse(folderInfo.FolderID);
                }
                catch
                {
                    noNgId = true; 
                }

                MAPIFolder mFolder = GetFolderFromEID(folderInfo.FolderEID, false);
                if (mFolder != null)
                {
                    //If we didn't have the item in Posts.mdb then we can't figure out if it has
                    //been deleted or not
                    if (noNgId == false)
                    {
                        // Type 2 and the news type share the news message with "0" as the alert's
                        // extra value. The clipped type uses the clip message with "1".
                        if( folderInfo.FolderType == 2 ||
                            folderInfo.FolderType == EFolderType.NewsFolderType )
                        {
                            ngAlerts.CreateNewAlert(NGAlertType.OnlineFolderRemoved, NGAlertIcon.warnIcon,
                                this._S("OnlineFolderDeletedDescription", folderInfo.FolderName),
                                this._S("OnlineFolderDeletedDescription", folderInfo.FolderName),
                                DateTime.Now, folderInfo.FolderName, folderInfo.FolderEID, "0", "", false);
                        }
                        else if (folderInfo.FolderType == EFolderType.ClippedFolderType )
                        {
                            ngAlerts.CreateNewAlert(NGAlertType.OnlineFolderRemoved, NGAlertIcon.warnIcon,
                                this._S("ClipFolderDeletedDescription", folderInfo.FolderName),
                                this._S("ClipFolderDeletedDescription", folderInfo.FolderName),
                                DateTime.Now, folderInfo.FolderName, folderInfo.FolderEID, "1", "", false);
                        }
                    }
                    else
                    {
                        //mark this folder - we've sync'd it down but we haven't sync'd it up
                        //we need to keep it around    
                        folderSyncData.SetFolderDeletedByEid(folderInfo.FolderEID, folderInfo.FolderType, false);
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the folder is the news root or lies anywhere below it.
        /// </summary>
        public bool IsFolderUnderNewsFolder(MAPIFolder aFolder)
        {
            return IsFolderUnderSpecialFolder(aFolder, FolderInfo.FolderType.NewsFolder);
        }

        public bool IsFolderUnderClipFolder(MAPIFolder aFolder)
        {
            return IsFolderUnderSpecialFolder(aFolder, FolderInfo.FolderType.ClipFolder);
        }

        /// <summary>
        /// A failed lookup yields null, the walk does not run, and the result is false.
        /// </summary>
        public bool IsFolderUnderMyPodcastsFolder(string folderEID)
        {
            MAPIFolder aFolder = GetFolderFromEID(folderEID, false);
            return IsFolderUnderMyPodcastsFolder(aFolder);
        }

        public bool IsFolderUnderMyPodcastsFolder(MAPIFolder aFolder)
        {
            return IsFolderUnderSpecialFolder(aFolder, FolderInfo.FolderType.PodcastsFolder);
        }

        /// <summary>
        /// Walks up the parent chain from aFolder, comparing each EntryID with the configured root
        /// of the given type. The folder itself counts, so a root is under itself.
        /// </summary>
        private bool IsFolderUnderSpecialFolder(MAPIFolder aFolder, FolderInfo.FolderType ftype)
        {
            string folderEID = "";

            if (ftype == FolderInfo.FolderType.NewsFolder)
                folderEID = ConfigInfo.NewsFolderEntryID;
            else if (ftype == FolderInfo.FolderType.ClipFolder)
                folderEID = ConfigInfo.ClippingsFolderEntryID;
            else if (ftype == FolderInfo.FolderType.PodcastsFolder)
                folderEID = ConfigInfo.MyPodcastFolderEntryID;

            bool isUnderFolder = false;

            while (aFolder != null)
            {
                try
                {
                    if (aFolder.EntryID.Equals(folderEID))
                    {
                        isUnderFolder = true;
                        break;
                    }

                    // At the top of the store Parent is the namespace, not a folder, so the cast
                    // throws and the catch ends the walk with false.
                    aFolder = (MAPIFolder)aFolder.Parent;
                }
                catch
                {
                    break;
                }
            }

            return isUnderFolder;
        }

        /// <summary>
        /// True only when the stored My Podcasts EID opens in the clip store and the folder still
        /// lies under the clip root, so a podcast folder moved out of the clip tree counts as
        /// absent.
        /// </summary>
        public bool IsMyPodcastFolderPresent()
        {
            bool results = false;

            MAPIFolder folder = GetFolderFromEID(ConfigInfo.MyPodcastFolderEntryID, false, FolderInfo.FolderType.ClipFolder);
            
            if( folder != null)
                results = IsFolderUnderClipFolder(folder);

            return results;
        }
        
        /// <summary>
        /// Chooses what SyncFolders does for one child record: 0 for nothing, 1 to move or rename
        /// the existing local folder, and 2 to merge with or create a local folder. The root id "0"
        /// always gives 0. A record flagged renamed, or found under another parent, gives 1 when
        /// its local folder exists. With no local folder, a clip record always gives 2 and a news
        /// record gives 2 only when it has children.
        /// </summary>
        private int UpdateFolder(InboxFolderInfo ibFolderInfo, MAPIFolder childFolder, MAPIFolder parentFolder)
        {
            bool folderRenamed = ibFolderInfo.Renamed;
            bool isWebFolder = ibFolderInfo.FolderType == EFolderType.NewsFolderType || ibFolderInfo.FolderType == 2;
            bool isClipFolder = ibFolderInfo.FolderType == EFolderType.ClippedFolderType;

            bool childFolderExists = (childFolder != null);
            bool hasChildren = folderSyncData.HasChildren(ibFolderInfo.FolderID, ibFolderInfo.FolderType);

            // isFolderMoved stays false unless both folders exist and folder sync data reports the
            // child as private. Failing to read the current parent is ignored.
            bool isFolderMoved = false;

            //check to see if this folder needs to me moved locally.
            if (childFolder != null && parentFolder != null && folderSyncData.IsPrivateFolder(childFolder.EntryID))
            {
                string tmpFolder = childFolder.Name;
                string tmpParent = parentFolder.Name;

                try
                {
                    MAPIFolder currentParent = (MAPIFolder)childFolder.Parent;
                    isFolderMoved = currentParent.EntryID.Equals(parentFolder.EntryID) == false;

                    if (isFolderMoved)
                        Logger.Debug("ChildFolder.Parent.EntryID: " + currentParent.EntryID + " | parentFolder.EntryID: " + parentFolder.EntryID);

                    ibFolderInfo.Moved = true;
                }
                catch { }
            }

            // Example: a clip record whose EID no longer opens gives 2, while a childless news
            // record in the same state gives 0.
            int reason = 0;

            if (ibFolderInfo.FolderID.Equals("0"))
            {
                reason = 0;
            }
            else if ((folderRenamed || isFolderMoved) && childFolderExists)
            {
                reason = 1;
            }
            else if (!childFolderExists)
            {      
                if (((isWebFolder) && (hasChildren == true)) || (isClipFolder == true))    
                {
                    reason = 2;
                }
            }

            return reason;
        }

        /// <summary>
        /// Resolves the local folder for an online folder id. "0" maps to the cached root of that
        /// tree type, and other ids go through folder sync data to an EID. The podcasts type
        /// matches no branch here.
        /// </summary>
        private MAPIFolder GetParentFolder( string ngFolderID, FolderInfo.FolderType ftype )
        {
            MAPIFolder mFolder = null;

            if (ngFolderID == "0" && ftype == FolderInfo.FolderType.NewsFolder)
            {
                mFolder = newsFolder;
            }
            else if (ngFolderID == "0" && ftype == FolderInfo.FolderType.ClipFolder)
            {
                mFolder = clipFolder;
            }
            else if (ftype == FolderInfo.FolderType.NewsFolder)
            {
                mFolder = GetFolderFromEID(folderSyncData.GetWebFolderEidFromId(ngFolderID), false, ftype);
            }
            else if (ftype == FolderInfo.FolderType.ClipFolder)
            {
                mFolder = GetFolderFromEID(folderSyncData.GetClipFolderEidFromId(ngFolderID), false, ftype);
            }

            // If nothing opened and the id is not a subscription folder id, a same-named folder is
            // found or made in Deleted Items, so the children still get a parent to sync under.
            if (mFolder == null && folderSyncData.SubFolderIdExists(ngFolderID) == false)
            {
                mFolder = CreateDeletedParentFolder(ngFolderID, ftype);
            }

            return mFolder;
        }

        /// <summary>
        /// Makes the local subtree for one online folder id match folder sync data, then recurses
        /// into each child record.
        /// </summary>
        public void SyncFolders(string ngFolderID, int syncFolderType,
            ArrayList syncedFolderIDs, FolderInfo.FolderType ftype)
        {
            // An id other than "0" with no children returns before anything is opened.
            if (ngFolderID != "0" && folderSyncData.HasChildren(ngFolderID, syncFolderType) == false)
                return;

            MAPIFolder parent = null;
            MAPIFolder child = null;
            // Each visited id is added before its children are handled, so the Contains check
            // further down stops both repeats and cycles.
            syncedFolderIDs.Add(ngFolderID);

            parent = GetParentFolder(ngFolderID, ftype);

            if (parent != null)
            {
                Logger.Debug("SyncFolders - current parent = '{0}'", parent.Name);

                Microsoft.Office.Interop.Outlook.Folders subFolders = parent.Folders;
                // A null child list ends the call here.
                InboxFolderInfo[] subFolderInfos = folderSyncData.GetChildrenById(ngFolderID, syncFolderType);

                if (subFolderInfos == null)
                    return;

                for (int i = 0; i < subFolderInfos.Length; i++)
                {
                    string currentFolderName = folderSyncData.GetFolderNameById(subFolderInfos[i].FolderID, subFolderInfos[i].FolderType);


                    string currentChildEid = folderSyncData.GetFolderEid(subFolderInfos[i].FolderID, subFolderInfos[i].FolderType);

                    // The child's local folder is looked up in the store of this tree type; null
                    // when it is missing.
                    child = GetFolderFromEID(currentChildEid, false, ftype);

                    //0 -> do nothing, nothing has changed
                    //1 -> Folder renamed or moved - we need to update the name and location locally
                    //2 -> merge the folder with a local folder of the same name, or create it

                    int updateReason = UpdateFolder(subFolderInfos[i], child, parent);
                    Logger.Debug("SyncFolders - current folder = '{0}' | Update reason {1}", currentFolderName, updateReason);
                    // A reason of 0 falls through the switch, and the loop goes straight on to
                    // recursion.
                    switch (updateReason)
                    {
                        case 1:
                            Logger.Debug("SyncFolders - FOLDER RENAMED OR MOVED - current folder = '{0}'", currentFolderName);
                            // Locked marks the record while Outlook is changed, and
                            // CurrentSyncFolderEID tells the monitor which folder the sync is
                            // editing. All three are reset in finally even when the move or rename
                            // throws.
                            folderSyncData.LockFolderSyncData();
                            subFolderInfos[i].Locked = true;

                            folderMonitor.CurrentSyncFolderEID = child.EntryID;
                            try
                            {
                                //renamed folders can also be moved -> handle this
                                if (subFolderInfos[i].Moved)
                                {
                                    // The move runs before the rename, so a record flagged for
                                    // both is first placed under its new parent and then renamed
                                    // there.
                                    MoveFolder(child, subFolderInfos[i].FolderType);
                                }

                                if (subFolderInfos[i].Renamed)
                                {
                                    RenameFolder(child, subFolderInfos[i].FolderType);//possible exception
                                }
                            }
                            catch (System.Exception e)
                            {
                                Logger.Debug("SyncFolders - UpdateReason=1 - current folder = '{0}' - Exception {1}", currentFolderName, e);
                            }
                            finally
                            {
                                subFolderInfos[i].Locked = false;
                                folderMonitor.CurrentSyncFolderEID = "";
                                folderSyncData.UnlockFolderSyncData();
                            }

                            break;
                        // Case 2 takes the same lock and Locked mark as case 1 and releases both
                        // in finally.
                        case 2:
                            folderSyncData.LockFolderSyncData();
                            subFolderInfos[i].Locked = true;

                            InboxFolderInfo[] children = null;
                            InboxFolderInfo foundParent = null;
                            try
                            {
                                try
                                {
                                    MAPIFolder folder = subFolders.GetFirst();
                                    while (folder != null)
                                    {
                                        // Looks for an existing local subfolder whose name exactly
                                        // matches the record's name, case-sensitive.
                                        if (folder.Name.Equals(folderSyncData.GetFolderNameById(subFolderInfos[i].FolderID, subFolderInfos[i].FolderType)))
                                        {
                                            Logger.Debug("SyncFolders - UpdateReason=2 - current folder = '{0}' FOUND: {1}",
                                                currentFolderName, folder.EntryID);

                                            // Before the matching local folder's own record is
                                            // removed, its children and its parent record are
                                            // captured so they can be attached to the online
                                            // record.
                                            children = folderSyncData.GetChildrenById(folder.EntryID, subFolderInfos[i].FolderType);

                                            string parentID = folderSyncData.GetFolderParentIdFromEid(folder.EntryID, subFolderInfos[i].FolderType);
                                            foundParent = folderSyncData.GetFolderById(parentID, subFolderInfos[i].FolderType);

                                            folderSyncData.RemoveFolderByEid(folder.EntryID, subFolderInfos[i].FolderType);
                                            break;
                                        }

                                        folder = subFolders.GetNext();
                                    }

                                    if (folder != null)
                                    {
                                        child = folder;
                                    }
                                    else
                                    {
                                        // With no same-named folder, a new post folder is created
                                        // under the parent.
                                        child = subFolders.Add(folderSyncData.GetFolderNameById(subFolderInfos[i].FolderID, subFolderInfos[i].FolderType),
                                            OlItemType.olPostItem);
                                    }

                                    // The online record now points at the merged or created
                                    // folder's EntryID.
                                    folderSyncData.SetFolderEid(subFolderInfos[i].FolderID, subFolderInfos[i].FolderType, child.EntryID);
                                    InboxFolderInfo mergedSubFolder = folderSyncData.GetFolderById(subFolderInfos[i].FolderID, subFolderInfos[i].FolderType);

                                    //pull up evey child we just discovered underneath the locally deleted 
                                    //folder and make it a child of the folder we just merged with
                                    if (children != null)
                                    {
                                        // Children found under the removed local record are given
                                        // the online id as parent and added to the merged record.
                                        // The old record's parent, if there was one, gains the
                                        // merged record as a child.
                                        foreach (InboxFolderInfo ifi in children)
                                        {
                                            ifi.ParentFolderID = mergedSubFolder.FolderID;
                                            mergedSubFolder.AddChildFolder(ifi);
                                        }
                                    }

                                    if (foundParent != null)
                                    {
                                        foundParent.AddChildFolder(mergedSubFolder);
                                    }

                                    //if we just merged the podcast folder, we've got to update the global value
                                    if (subFolderInfos[i].FolderID == ConfigInfo.MyPodcastNGFolderID)
                                    {
                                        // When the merged record is the podcast folder, the My
                                        // Podcasts EntryID in ConfigInfo follows the newly linked
                                        // folder.
                                        ConfigInfo.MyPodcastFolderEntryID = child.EntryID;
                                        Logger.Debug("Setting MyPodcasting folder {0} to EID {1}",
                                            ConfigInfo.MyPodcastNGFolderID, ConfigInfo.MyPodcastFolderEntryID);
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    Logger.Debug("SyncFolders - UpdateReason=2 - current folder = '{0}' - Exception {1}", currentFolderName, e);
                                }
                            }
                            finally
                            {
                                folderSyncData.UnlockFolderSyncData();
                                subFolderInfos[i].Locked = false;
                            }
                            break;
                    }

                    // Each child is descended into unless its id was already visited in this run.
                    if (!syncedFolderIDs.Contains(subFolderInfos[i].FolderID))
                        SyncFolders(subFolderInfos[i].FolderID, subFolderInfos[i].FolderType, syncedFolderIDs, ftype);
                }

                if (subFolders != null)
                {
                    NGUtils.ReleaseComObject(subFolders);
                    subFolders = null;
                }
            }

            // The parent and the last child held are released unless either is one of the cached
            // roots, which stay in use.
            if (parent != null && parent != newsFolder && parent != clipFolder)
            {
                Logger.Debug("CLEARING FOLDER - {0}", parent.Name);
                NGUtils.ReleaseComObject(parent);
            }

            if (child != null && child != newsFolder && child != clipFolder)
            {
                NGUtils.ReleaseComObject(child);
            }

            parent = null;
            child = null;
        }

        /// <summary>
        /// The stored EID is cleared first. A folder with the old name is then looked for in the
        /// Deleted Items folder, or created there, and its EID is stored again for this id.
        /// </summary>
        private MAPIFolder CreateDeletedParentFolder(string ngFolderID, FolderInfo.FolderType ftype)
        {
            MAPIFolder currentFolder = null;

            //if we are in here, unforunately, the old parent folder has been deleted in outlook
            //we clear the EID and EIDtoID cache to indicate this.

            string oldParentName = "";

            // The tree type picks which EID table is cleared and which name table supplies the old
            // name. For any other type the name stays "" and nothing is cleared.
            if (ftype == FolderInfo.FolderType.NewsFolder)
            {
                folderSyncData.SetWebFolderEid(ngFolderID, "");
                oldParentName = folderSyncData.GetWebFolderNameFromId(ngFolderID);
            }

            if (ftype == FolderInfo.FolderType.ClipFolder)
            {
                folderSyncData.SetClipFolderEid(ngFolderID, "");
                oldParentName = folderSyncData.GetClipFolderNameFromId(ngFolderID);
            }

            // The Deleted Items folder is the one the folder monitor tracks, opened through the
            // store of this tree type.
            string deletedItemsEID = folderMonitor.delItemsFolder.EntryID;

            currentFolder = GetFolderFromEID(deletedItemsEID, false, ftype);

            if (currentFolder != null)
            {
                MAPIFolder subFolder;
                MAPIFolder foundFolder = null;
                Microsoft.Office.Interop.Outlook.Folders subFolders = currentFolder.Folders;
                subFolder = subFolders.GetFirst();

                while (subFolder != null)
                {
                    // The old name is matched exactly, case-sensitive.
                    if (subFolder.Name.Equals(oldParentName))
                    {
                        foundFolder = subFolder;
                        break;
                    }

                    subFolder = subFolders.GetNext();
                }

                // An existing same-named folder in Deleted Items is reused so that repeated runs
                // do not add copies; otherwise a post folder is created.
                currentFolder = (foundFolder != null) ? foundFolder : subFolders.Add(oldParentName, OlItemType.olPostItem);

                if (ftype == FolderInfo.FolderType.NewsFolder)
                {
                    folderSyncData.SetWebFolderEid(ngFolderID, currentFolder.EntryID);
                }

                if (ftype == FolderInfo.FolderType.ClipFolder)
                {
                    folderSyncData.SetClipFolderEid(ngFolderID, currentFolder.EntryID);
                }

            }

            // Returns null when Deleted Items cannot be opened in that store, and the EID for the
            // id then stays cleared.
            return currentFolder;
        }

        /// <summary>
        /// Checks only the news store, so an EID that exists only in the clip store reports false.
        /// </summary>
        public bool DoesFolderExistByEID(string folderEID)
        {
            bool folderExists = false;
            try
            {
                MAPIFolder folder = GetFolderFromEID(folderEID, false, FolderInfo.FolderType.NewsFolder);

                if (folder != null)
                    folderExists = true;

            }
            catch (System.Exception e)
            {
                Logger.Error("DoesFolderExistByEID: ", e);
            }

            return folderExists;
        }

        /// <summary>
        /// Moves a local folder under the parent its sync record names. Parent id "0" means the
        /// cached root of the tree type, and other ids are resolved through folder sync data to an
        /// EID. After a successful MoveTo the record's moved flag is cleared; on any failure the
        /// flag stays set and the next sync tries again.
        /// </summary>
        public void MoveFolder(MAPIFolder currentFolder, int syncFolderType)
        {
            // Any type other than the clipped type is handled as the news tree.
            FolderInfo.FolderType ftype = syncFolderType == EFolderType.ClippedFolderType ? FolderInfo.FolderType.ClipFolder : FolderInfo.FolderType.NewsFolder;

            MAPIFolder newParent = null;
            try
            {
                string parentId = folderSyncData.GetFolderParentIdFromEid(currentFolder.EntryID, syncFolderType);
                string name = currentFolder.Name;

                if (parentId.Equals("0") && ftype == FolderInfo.FolderType.NewsFolder)
                {
                    newParent = newsFolder;
                }
                else if (parentId.Equals("0") && ftype == FolderInfo.FolderType.ClipFolder)
                {
                    newParent = clipFolder;
                }
                else
                {
                    int fType = (syncFolderType == EFolderType.ClippedFolderType) ? EFolderType.ClippedFolderType : EFolderType.NewsFolderType;
                    string parentEid = folderSyncData.GetFolderEid(parentId, fType);
                    newParent = GetFolderFromEID(parentEid, false, ftype);
                }

                string parentName = newParent.Name;

                currentFolder.MoveTo(newParent);

                //reset the moved to false
                folderSyncData.SetFolderMovedByEid(currentFolder.EntryID, syncFolderType, false);
            }
            catch (System.Exception e)
            {
                Logger.Log(Logger.Level.WARN, "MoveFolderFailed!!: {0} - {1}", currentFolder.Name, e.Message);
            }

            // The resolved parent is released unless it is a cached root.
            if (newParent != null && newParent != newsFolder && newParent != clipFolder)
            {
                NGUtils.ReleaseComObject(newParent);
            }

            newParent = null;
        }

        /// <summary>
        /// Gives the local folder the name stored in its sync record, found by its EntryID. An
        /// empty stored name leaves the folder as it is but still clears the renamed flag. An EID
        /// with no record does nothing. A failure logs both names and leaves the flag set for a
        /// later try.
        /// </summary>
        public void RenameFolder(MAPIFolder currentFolder, int syncFolderType)
        {
            string name = currentFolder.Name;

            try
            {
                if (folderSyncData.FolderEidExists(currentFolder.EntryID, syncFolderType))
                {
                    //outlook rename folder
                    string folderName = folderSyncData.GetFolderNameFromEid(currentFolder.EntryID, syncFolderType);
                    if (folderName.Length > 0)
                        currentFolder.Name = folderName;

                    //reset the renamed flag
                    folderSyncData.SetFolderRenamedByEid(currentFolder.EntryID, syncFolderType, false);
                }
            }
            catch (System.Exception e)
            {
                Logger.Log(Logger.Level.WARN, "RenameFolderFailed!!: '{0}'->'{1}' - {2}", name,
                    folderSyncData.GetFolderNameFromEid(currentFolder.EntryID, syncFolderType),
                    e.Message);
            }
        }

        /// <summary>
        /// Keeps a local folder's name in line with the last component of a subscription folder
        /// path. Example: if GetFolderComponents returns ["Tech","Blogs"], the folder becomes
        /// "Blogs" unless it already has that exact name. All errors, including a mapiFolder that
        /// is not a MAPIFolder, are logged and swallowed.
        /// </summary>
        public void CheckFolderName(object mapiFolder, string newName)
        {
            try
            {
                if (newName == "")
                    return;

                MAPIFolder f = (MAPIFolder)mapiFolder;
                // The news root is never renamed by this method.
                if (f != null && newsFolder != null)
                {
                    //The only folder where we use a fullpath is under news folder and
                    //mapiFolder may be the news folder - don't look.

                    if (f.EntryID.Equals(newsFolder.EntryID))
                        return;
                }

                string[] subComponents = Aggregator.Subscription.GetFolderComponents(newName);

                newName = subComponents[subComponents.Length - 1];

                if (!f.Name.Equals(newName))
                {
                    //rename current folder
                    f.Name = newName;
                }
            }
            catch (System.Exception e)
            {
                Logger.Debug("PostManager.CheckFolderName: ",e);
            }
            
        }

        /// <summary>
        /// Registers a local folder with the web service under its parent's online id and returns
        /// the new id as text, or "" on any failure. The parent's recorded id must parse as an
        /// integer, so a parent known only by EntryID ends in "".
        /// </summary>
        public string CreateFolderOnline(MAPIFolder mFolder, FolderInfo.FolderType ftype)
        {
            string newFolderId = "";

            try
            {
                MAPIFolder parentFolder = (MAPIFolder)mFolder.Parent;
                int fType = folderSyncData.GetFolderTypeFromEid(mFolder.EntryID);
                int parentId = int.Parse(folderSyncData.GetFolderId(parentFolder.EntryID, fType));
                newFolderId = WebServiceManager.GetOrCreateFolder(mFolder.Name, parentId, ftype).ToString();
            }
            catch (System.Exception e)
            {
                Logger.Error("CreateFolderOnline", e);
            }

            return newFolderId;
        }
 
        /// <summary>
        /// Asks the folder monitor to push to the server each folder GetFolderEID renamed locally
        /// since the last SyncFolders() run.
        /// </summary>
        public void ForceFolderRenames()
        {
            foreach (string folderEID in RenamedFolders)
            {
                folderMonitor.ForceOnlineRename(folderEID);
            }
        }

        /// <summary>
        /// Returns the EntryID of a subscription's local folder, finding or creating it, all under
        /// the folder sync lock. A known subscription whose recorded folder still opens returns at
        /// once. Otherwise the parent comes from the subscription's parent web folder, falling back
        /// to the news root. Zero or negative subscription ids end with the folder's EntryID set as
        /// the record's folder id.
        /// </summary>
        public string GetFolderEID( string folderName, int subscriptionID, bool AutoFolder )
        {
            MAPIFolder folder = null;
            MAPIFolder parentFolder = null;
            Microsoft.Office.Interop.Outlook.Folders subFolders = null;
            string folderEID = "";
            string ngFolderID = subscriptionID.ToString();

            folderSyncData.LockFolderSyncData();
            try
            {
                if (folderSyncData.SubFolderIdExists(ngFolderID))
                {
                    InboxFolderInfo info = folderSyncData.GetSubFolderById(ngFolderID);

                    if (info.FolderEID.Length > 0)
                    {
                        folder = GetFolderFromEID(info.FolderEID, false, FolderInfo.FolderType.NewsFolder);

                        if (folder != null)
                        {
                            // Returning here still runs finally, so the lock is always released.
                            return info.FolderEID;
                        }
                    }

                    folderEID = folderSyncData.GetWebFolderEidFromId(info.ParentFolderID);
                    parentFolder = GetFolderFromEID(folderEID, false, FolderInfo.FolderType.NewsFolder);

                }

                // A missing parent is logged as an error and the news root is used instead.
                if (parentFolder == null)
                {
                    Logger.Error("Could not find a parent using EID '{0}' for folder '{1}' - using base news folder, subscription ID = {2}, autoFolder = {3}",
                        folderEID, folderName, subscriptionID, AutoFolder);

                    parentFolder = newsFolder;
                }

                if (parentFolder != null)
                {
                    subFolders = parentFolder.Folders;
                    folder = subFolders.GetFirst();

                    while (folder != null)
                    {
                        // A same-named child that belongs to a synced web folder is renamed out of
                        // the way instead of reused. Example: an existing web folder "Tech"
                        // becomes "Tech1", the scan continues, and with no other match a new
                        // "Tech" is created. A same-named folder that is not a web folder is
                        // reused.
                        if (folder.Name.Equals(folderName))
                        {
                            if (folderSyncData.WebFolderEidExists(folder.EntryID))
                            {
                                Logger.Debug("Web Folder '{0}' found under '{1}' - Folder being renamed to '{2}' - FolderEID: {3}",
                                    folder.Name, parentFolder.Name, folder.Name + "1", folder.EntryID);

                                folder.Name = folder.Name + "1";
                                //keep track of the folder we renamed - we'll need to force an online rename later on
                                RenamedFolders.Add(folder.EntryID);
                            }
                            else
                            {
                                Logger.Debug("Folder '{0}' found under '{1}' - FolderEID: {2}",
                                    folder.Name, parentFolder.Name, folder.EntryID);
                                break;
                            }
                        }

                        NGUtils.ReleaseComObject(folder);
                        folder = subFolders.GetNext();
                    }

                }

                if (folder == null)
                {
                    // Id 0 is keyed as "-1" so the new folder has a record before it gets a real
                    // id.
                    if (ngFolderID == "0" || ngFolderID == "")
                        ngFolderID = "-1";

                    // A subscription record that does not exist yet is added at the top level,
                    // parent "0".
                    if (!folderSyncData.SubFolderIdExists(ngFolderID))
                        folderSyncData.AddNewFolder(ngFolderID, folderName, "", EFolderType.SubscriptionFolderType, "0", "", false);

                    folder = CreateFolder(parentFolder, folderName);

                    // The new folder is named to the monitor as the one currently being synced.
                    folderMonitor.CurrentSyncFolderEID = folder.EntryID;

                    //This is a brand new folder - so set the custom WebView URL if the option is set
                    if (ConfigInfo.AutoEnableNewsPage)
                    {
                        // Only newly created folders get the single-folder news page; reused
                        // folders keep their web view.
                        folder.WebViewURL = ConfigInfo.SingleFolderNewsPagePath;
                        folder.WebViewOn = true;                        
                    }

                }

                // The record's EID is set whether the folder was reused or created.
                folderSyncData.SetSubFolderEid(ngFolderID, folder.EntryID);

                // The log line states the intent: for these cases the record's folder id becomes
                // the folder's EntryID.
                if (ngFolderID.Equals("-1") || subscriptionID < 0)
                {
                    Logger.Debug("Folder created with space holder - set folder ID to EID");
                    folderSyncData.SetSubFolderId(folder.EntryID, folder.EntryID);
                }

                // The view is applied to reused and new folders alike, and only on versions with
                // the isOutlookXP flag.
                ApplyView(folder);
            }
            finally
            {
                folderSyncData.UnlockFolderSyncData();
            }

            if (folder == null)
                return "";
            else
                return folder.EntryID;
        }

        /// <summary>
        /// Applies the folder view named "GarbeBexView" when the isOutlookXP flag is set. A failing
        /// Apply is ignored, and the view and views objects are released in finally.
        /// </summary>
        private void ApplyView(MAPIFolder folder)
        {
            // The view is a workaround to an Outlook 2002 bug and causes a compiler warning
            // under Outlook 2003. However, Outlook XP still needs it.
            // The Appy() method will throw an exception under Outlook 2003 who can tell us
            // what version we're using
#pragma warning disable 0618
            if (isOutlookXP)
            {
                Microsoft.Office.Interop.Outlook.Views views = null;
#pragma warning restore 0618
                Microsoft.Office.Interop.Outlook.View view = null;

                try
                {
                    views = folder.Views;
                    view = views["GarbeBexView"];

                    if (view != null)
                    {
                        try
                        {
                            view.Apply();
                        }
                        catch (System.Exception) { }
                    }
                }
                finally
                {
                    if (view != null)
                        NGUtils.ReleaseComObject(view);
                    if (views != null)
                        NGUtils.ReleaseComObject(views);
                }
            }
        }

        /// <summary>
        /// Joins the first pathDepth parts with newline separators and no trailing newline.
        /// Example: ["A","B","C"] with depth 2 gives "A\nB". A depth of 0 gives "".
        /// </summary>
        private string CreateFullPathFromParts(string[] folderParts, int pathDepth)
        {
            string fullPath = "";

            for (int i = 0; i < pathDepth; i++)
            {
                if (i == 0)
                    fullPath = folderParts[i];
                else
                    fullPath += folderParts[i];

                if (i < pathDepth - 1)
                    fullPath += "\n";
            }

            return fullPath;
        }

        /// <summary>
        /// Makes sure the path from GetFolderComponents exists under parentFolder and returns its
        /// last folder. Existing levels are matched case-insensitively in the current UI culture.
        /// From the first missing level on, post folders are created with ApplyView. An empty name
        /// returns the news root without creating anything.
        /// </summary>
        private MAPIFolder CreateFolder(MAPIFolder parentFolder, string folderName)
        {
            Microsoft.Office.Interop.Outlook.Folders subFolders = null;
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = null;

            if (folderName == "")
                return newsFolder;

            try
            {
                string[] folderParts = Aggregator.Subscription.GetFolderComponents(folderName);

                subFolders = parentFolder.Folders;
                folder = subFolders.GetFirst();

                int pathDepth = 0;

                // Example: parts ["Tech","Blogs"] where Tech exists and Blogs does not. Tech
                // matches, its children are scanned, none matches, and the loop ends with folder
                // null and pathDepth 1, so only Blogs is added under Tech.
                while (folder != null && pathDepth < folderParts.Length)
                {
                    if (String.Compare(folder.Name, folderParts[pathDepth], true, System.Globalization.CultureInfo.CurrentUICulture) == 0)
                    {
                        pathDepth++;

                        if (pathDepth < folderParts.Length)
                        {
                            subFolders = folder.Folders;
                            folder = subFolders.GetFirst();
                        }
                    }
                    else
                    {
                        folder = subFolders.GetNext();
                    }
                }

                // When every level matched, folder is the last match and nothing is created.
                if (folder == null)
                {
                    while (pathDepth < folderParts.Length)
                    {
                        folder = subFolders.Add(folderParts[pathDepth], OlItemType.olPostItem);
                        ApplyView(folder);

                        // Each created level becomes the parent of the next. The last one's
                        // Folders is not read because nothing goes below it.
                        if (pathDepth < folderParts.Length - 1)
                            subFolders = folder.Folders;

                        pathDepth++;
                    }
                }
            }
            finally
            {
                subFolders = null;
            }

            return folder;
        }

        /// <summary>
        /// The same case-insensitive path walk as CreateFolder, but read-only. It returns the
        /// folder at the end of the path, or null when a level is missing or the start folder's
        /// subfolders cannot be read.
        /// </summary>
        private MAPIFolder FindFolder(MAPIFolder startFolder, string folderName)
        {
            Microsoft.Office.Interop.Outlook.Folders subFolders = null;

            try
            {
                subFolders = startFolder.Folders;
            }
            catch (System.Exception e)
            {
                Logger.Log(Logger.Level.ERROR, "Error in FindFolder: {0}", e.ToString());
                return null;
            }

            try
            {
                string[] folderParts = Aggregator.Subscription.GetFolderComponents(folderName);

                Microsoft.Office.Interop.Outlook.MAPIFolder folder = subFolders.GetFirst();

                int pathDepth = 0;

                // Example: a first part that matches no child makes GetNext run out, so null is
                // returned.
                while (folder != null && pathDepth < folderParts.Length)
                {
                    if (String.Compare(folder.Name, folderParts[pathDepth], true, System.Globalization.CultureInfo.CurrentUICulture) == 0)
                    {
                        pathDepth++;

                        if (pathDepth < folderParts.Length)
                        {
                            subFolders = folder.Folders;
                            folder = subFolders.GetFirst();
                        }
                    }
                    else
                    {
                        folder = subFolders.GetNext();
                    }
                }

                return folder;
            }
            finally
            {
                subFolders = null;
            }
        }

        /// <summary>
        /// While the news root opens, asks the folder monitor to refresh the folder shown in the
        /// active Outlook window and then the news root, passing -1 for both numeric arguments.
        /// </summary>
        public void UpdateItemsInCurrentFolder()
        {
            if (IsNewsFolderValid())
            {
                Microsoft.Office.Interop.Outlook.Application app = newsFolder.Application;
                MAPIFolder currentFolder = app.ActiveExplorer().CurrentFolder;

                if (currentFolder != null)
                    folderMonitor.UpdateFolderItems(currentFolder.EntryID, -1, -1);

                folderMonitor.UpdateFolderItems(ConfigInfo.NewsFolderEntryID, -1, -1);

                NGUtils.ReleaseComObject(app);
                NGUtils.ReleaseComObject(currentFolder);
            }
        }

        /// <summary>
        /// Path lookup relative to the cached news root. The found folder is released at once,
        /// since only its presence matters.
        /// </summary>
        public bool FolderExists(string folderName)
        {
            MAPIFolder folder = FindFolder(newsFolder, folderName);

            if (folder != null)
            {
                NGUtils.ReleaseComObject(folder);
                folder = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The record type is looked up from the EID first, because the name lookup needs both.
        /// </summary>
        public string GetFolderName(string folderEID)
        {
            int folderType = folderSyncData.GetFolderTypeFromEid(folderEID);
            return folderSyncData.GetFolderNameFromEid(folderEID, folderType);
        }
        
        /// <summary>
        /// Deletes the folder with that EID from the store of the given tree type. A folder that
        /// cannot be opened is a no-op, and a failed Delete is logged.
        /// </summary>
        public void DeleteFolderByEID(string folderEID, FolderInfo.FolderType ftype)
        {
            MAPIFolder folderToDelete = GetFolderFromEID(folderEID, true, ftype);
            if (folderToDelete != null)
            {
                try
                {
                    folderToDelete.Delete();
                    NGUtils.ReleaseComObject(folderToDelete);
                    folderToDelete = null;
                }
                catch (System.Exception e)
                {
                    Logger.Log(Logger.Level.ERROR, "Could not delete folder with EID {0} - {1}", folderEID, e);
                }
            }
        }

        /// <summary>
        /// Deletes a folder found by path under the news root. Unlike DeleteFolderByEID, a failing
        /// Delete is not caught here.
        /// </summary>
        public void DeleteFolder(string folderName)
        {
            MAPIFolder folder = FindFolder(newsFolder, folderName);
            if (folder != null)
            {
                folder.Delete();
                NGUtils.ReleaseComObject(folder);
                folder = null;
            }
        }

        /// <summary>
        /// Clippings whose state is already 2 are left alone. Otherwise the clip record is marked
        /// deleted and the Outlook item removed; DeletePost leaves it in place if it already sits
        /// in Deleted Items.
        /// </summary>
        public void DeleteClipPost(string postID)
        {
            ClipPostInfo postInfo = clipSyncData.GetClipPostInfo(postID);

            if (postInfo.state != 2)
            {
                clipSyncData.MarkPostDeleted(postInfo.postEID);
                DeletePost(ConfigInfo.ClippingsFolderStoreID, postInfo.postEID);
            }
        }

        /// <summary>
        /// Moves a clipped post to another clip folder and updates its record with the new EntryID,
        /// folder id and folder EID, the current time and the read state. Folder id "0" means the
        /// clip root. Failures are only logged.
        /// </summary>
        public void MoveClipPost(string postID, string folderID)
        {
            Logger.Debug("Moving post {0} to folder {1}", postID, folderID);

            string entryID = clipSyncData.GetPostEID(postID);
            string destFolderEID = (folderID == "0") ? ConfigInfo.ClippingsFolderEntryID : folderSyncData.GetFolderEid(folderID, EFolderType.ClippedFolderType);

            try
            {
                Microsoft.Office.Interop.Outlook.NameSpace ns = Application.GetNamespace("MAPI");

                PostItem post = (PostItem)ns.GetItemFromID(entryID, ConfigInfo.ClippingsFolderStoreID);
                MAPIFolder toFolder = ns.GetFolderFromID(destFolderEID, ConfigInfo.ClippingsFolderStoreID);

                if (post != null && toFolder != null)
                {
                    // Read state is taken before the move: 1 for read, 0 for unread.
                    int state = (post.UnRead == false) ? 1 : 0;
                    // Move returns the moved item, whose EntryID can differ from the original, so
                    // that result replaces post before the record is updated.
                    post = (PostItem)post.Move(toFolder);

                    clipSyncData.UpdatePost(postID, post.EntryID, folderID, toFolder.EntryID, DateTime.Now, state);

                    // The destination folder is released through the folder monitor's helper
                    // rather than NGUtils.
                    folderMonitor.ReleaseComFolder(toFolder);
                    NGUtils.ReleaseComObject(post);
                    post = null;
                    NGUtils.ReleaseComObject(ns);
                    ns = null;
                }
            }
            catch (System.Exception fail)
            {
                Logger.Error("MoveClipPost", fail);
            }
        }

        /// <summary>
        /// Runs the clipping sync only when the folder monitor has a clip folder. It checks the
        /// base clip folder, uploads local changes, downloads server changes and purges deleted
        /// posts, in that order. LastUpdate is set to the time taken before the run only when every
        /// step returned; any exception is swallowed and leaves LastUpdate unchanged.
        /// </summary>
        public void SyncClippings(ExtensionManager extManager)
        {
            if (folderMonitor.clipFolder != null)
            {
                DateTime createTimeStamp = DateTime.Now;
                bool success = false;
                try
                {
                    folderMonitor.CheckBaseClipFolderForChanges();
                    UpdateClippingsOnline();
                    DownloadClippings(extManager, createTimeStamp);
                    clipSyncData.RemoveDeletedPosts();
                    success = true;
                }
                catch
                {
                }

                if (success)
                {
                    clipSyncData.LastUpdate = createTimeStamp;
                }
            }
        }

        
        /// <summary>
        /// Uploads new local clippings as one ClipPosts batch, then removed ones as one UnclipPosts
        /// call. A failing batch is logged and does not stop the unclip step, and neither call is
        /// made for an empty list.
        /// </summary>
        private void UpdateClippingsOnline()
        {
            ArrayList localClippings = new ArrayList();
            // added clipping
            clipSyncData.GetNewClippedPosts(localClippings);

            if (localClippings.Count > 0)
            {
                try
                {
                    ArrayList clipServiceObject = new ArrayList();

                    foreach (ClipPostInfo cpi in localClippings)
                    {
                        try
                        {
                            PostService.ClippedPost clippedPost = new PostService.ClippedPost();
                            clippedPost.Deleted = false;
                            // A folder id that is not an integer throws here, so that clipping is
                            // logged and left out of the batch.
                            clippedPost.FolderId = int.Parse(cpi.folderID);
                            clippedPost.PostId = cpi.postID;
                            clippedPost.LastModified = cpi.lastModified;

                            clipServiceObject.Add(clippedPost);
                        }
                        catch( System.Exception e )
                        {
                            Logger.Error("SyncClippings-NewClippings",e);
                        }
                    }
                    // On the server this basically amounts to a RSS clip post add
                    WebServiceManager.ClipPosts((PostService.ClippedPost[])clipServiceObject.ToArray(typeof(PostService.ClippedPost)));
                }
                catch (System.Exception e)
                {
                    Logger.Error("Error Clipping Posts", e);
                }
            }

            ArrayList deletedClippings = new ArrayList();

            clipSyncData.GetDeletedClippedPosts(deletedClippings);

            {
                string[] removePostIDs = (string[])deletedClippings.ToArray(typeof(string));

                // An empty list makes no service call.
                if (removePostIDs.Length > 0)
                    WebServiceManager.UnclipPosts(removePostIDs);
            }
        }
        
        /// <summary>
        /// Pulls clipping changes made since the stored sync token. A known clipping is deleted or
        /// moved when the server says so. An unknown, non-deleted one becomes a PostItemInfo and a
        /// clip record, grouped by destination folder EID, and each group is then written with
        /// AddItems in clip mode. The token is stored only after all groups were written, so any
        /// exception keeps the old token for the next call.
        /// </summary>
        private void DownloadClippings(ExtensionManager extManager, DateTime createTimeStamp)
        {
            try
            {
                Hashtable clippingsToAdd = new Hashtable();


                FolderService.rss feed = WebServiceManager.GetClippings(clipSyncData.SyncToken);
                string token = feed.channel.token;
                if ( feed != null && feed.channel != null && feed.channel.item != null )
                {
			            for (int y = 0; y < feed.channel.item.Length; y++)
                        {
                    FolderService.rssChannelItem channelItem = feed.channel.item[y];
                    try
                    {
                        // Folder ids are compared as strings, and only a changed id triggers a
                        // move.
                        if (clipSyncData.doesPostIDExist(channelItem.postId))
                        {
                            if (channelItem.deleted)
                            {
                                DeleteClipPost(channelItem.postId);
                            }
                            else if (!channelItem.folderId.Equals(clipSyncData.GetFolderID(channelItem.postId)))
                            {
                                MoveClipPost(channelItem.postId, channelItem.folderId);
                            }
                        }
                        else if( !channelItem.deleted )  //don't add a clipping that's marked for deletion
                        {
                            // Clippings are created with an empty attachment array.
                            System.Collections.ArrayList attachmentList = new System.Collections.ArrayList();
                            PostItemAttachment[] attachments = (PostItemAttachment[])attachmentList.ToArray(typeof(PostItemAttachment));

                            // The description goes through the XSL render with a node holding only
                            // the link, and the comments and related placeholders are then
                            // replaced with localized strings.
                            string description = channelItem.description.ToString();

                            XmlNode xmlData = BuildNodeFromChannelItem(channelItem);

                            description = RenderUtil.GetDescriptionFromXslTransform(xmlData, "", channelItem.link.ToString(), description);
							//the calling app isn't parsing localization meta data - we need to do this here
                            description = description.Replace("$ng:comments$", this._S("Comments"));
                            description = description.Replace("$ng:related$", this._S("Releated"));
                            // the Right way to do this *probably* involves saving off the inbox subs to a special place
                            string subName = "My Clippings";
                            try
                            {
                                string name = inboxSubs.GetSubscriptionNameByID(int.Parse(channelItem.feedId.ToString()));
                                if (name != null) subName = name;
                            }
                            catch { }

                            // DateTime.Parse uses the current culture, and a pubDate it cannot
                            // read throws into the per-item catch, which skips that clipping.
                            PostItemInfo clippingItem = new PostItemInfo(
                                channelItem.title.ToString(),
                                description,
                                subName,
                                DateTime.Parse(channelItem.pubDate.ToString()),
                                channelItem.author,
                                "",
                                channelItem.author,
                                "",
                                0,
                                channelItem.link,
                                channelItem.postId,
                                true,
                                false,
                                attachments,
                                null,
                                false,
                                false,
                                false,
                                "",
                                "",
                                "",
                                0,
                                true);

                            // Folder id "0" means the clip root; any other id is resolved to its
                            // clip folder EID.
                            string mapiFolderEID = "";
                            if (channelItem.folderId == "0")
                            {
                                mapiFolderEID = ConfigInfo.ClippingsFolderEntryID;
                            }
                            else
                            {
                                mapiFolderEID = folderSyncData.GetFolderEid(channelItem.folderId, EFolderType.ClippedFolderType);

                            }

                            // The record is created with no entry ID and as unread before the post
                            // exists. AddItems fills in the EntryID through SetPostEID once the
                            // post is saved.
                            clipSyncData.AddPost(
                                channelItem.postId,
                                null,
                                channelItem.folderId,
                                mapiFolderEID,
                                createTimeStamp,
                                0);//unread state

                            // Items are grouped per folder EID so that AddItems runs once per
                            // folder.
                            ArrayList currentItemsToAdd = (ArrayList)clippingsToAdd[mapiFolderEID];
                            if (currentItemsToAdd == null)
                            {
                                currentItemsToAdd = new ArrayList();
                            }

                            currentItemsToAdd.Add(clippingItem);
                            clippingsToAdd[mapiFolderEID] = currentItemsToAdd;
                        }
                    }
                    catch (System.Exception e)
                    {
                        Logger.Error("Error trying to add clipping {0} - {1}: {2}", channelItem.title, channelItem.postId, e);
                    }


			            }

                    ArrayList eidList = new ArrayList();
                    eidList.AddRange(clippingsToAdd.Keys);

                    foreach (string eid in eidList)
                    {
                        ArrayList itemsToAdd = (ArrayList)clippingsToAdd[eid];

                        if (itemsToAdd != null)
                        {
                            PostItemInfo[] clips = (PostItemInfo[])itemsToAdd.ToArray(typeof(PostItemInfo));

                            int numNewItems;
                            bool itemsAddComplete;

                            // An empty podcast folder id keeps AddItems from copying clippings
                            // into the podcast folder. The out values are not used.
                            AddItems(eid, clips, extManager, FolderInfo.FolderType.ClipFolder, 
                                "", out numNewItems, out itemsAddComplete);
                        }
                    }
                }

                clipSyncData.SyncToken = token;

            }
            catch (System.Exception e)
            {
                Logger.Debug("DownloadClippings: ", e);
            }

        }

        /// <summary>
        /// Raises a warning alert with the subscription name and day count in both texts. The extra
        /// fields carry the feed URL, folder EID and name.
        /// </summary>
        public void CreateDinoSubRemovedAlert(string subName, string subFolderEID, string subXmlUrl, string daysPast)
        {
            ngAlerts.CreateNewAlert(NGAlertType.DinoFeedRemoved, NGAlertIcon.warnIcon,
                this._S("DinoSubRemovedDescriptions", subName, daysPast),
                this._S("DinoSubRemovedMessage", subName, daysPast),
                DateTime.Now, subXmlUrl, subFolderEID, subName, "", false);
        }

        /// <summary>
        /// Raises an information alert carrying the subscription name and both URLs.
        /// </summary>
        public void CreateSubRedirectAlert(string subName, string oldUrl, string newUrl)
        {
            ngAlerts.CreateNewAlert(NGAlertType.FeedRedirect, NGAlertIcon.infoIcon,
                this._S("SubRedirectDescription", subName, oldUrl, newUrl),
                this._S("SubRedirectMessage", subName),
                DateTime.Now, subName, oldUrl, newUrl, "", false);

        }

        /// <summary>
        /// Raises an error alert naming the subscription and the failure reason.
        /// </summary>
        public void CreateSubRetrievalFailedAlert(string subName, string reason)
        {
            ngAlerts.CreateNewAlert(NGAlertType.SyncFailed, NGAlertIcon.errorIcon,
                this._S("SubRetrievalFailedDescription", subName, reason),
                this._S("SubRetrievalFailedMessage", subName),
                DateTime.Now, subName, "", "", "", false);
        }

        /// <summary>
        /// Warns as a trial subscription nears its end, at most once per stage, and records the
        /// stage in TestDriveWarnings.
        /// </summary>
        public void CreateSubTestDriveWarningAlert(Aggregator.Subscription s)
        {
            // The end is TestDriveStarted plus TestDriveDays plus one day, and Days counts whole
            // days, truncated toward zero. Example: started 10 days ago with TestDriveDays 10, the
            // end is about one day away, so Days is 1, or 0 once slightly less than a full day
            // remains.
            TimeSpan remaining = s.TestDriveStarted.AddDays(s.TestDriveDays + 1) - DateTime.Now;

            // Days above 2 raise nothing. Negative days match none of the stages, so no alert
            // follows after the end.
            if (remaining.Days <= 2)
            {
                // The URL, user name, password and domain are joined with newlines into one value
                // passed with the alert.
                string subscribeUrl = s.url + "\n" + s.UserName + "\n" + s.Password + "\n" + s.Domain;

                // Stages: 2 days with no warning yet gives the "Multi" text and stage 1, 1 day
                // with at most one warning gives "Single" and stage 2, and 0 days with at most two
                // gives "Zero" and stage 3.
                if (remaining.Days > 1 && s.TestDriveWarnings == 0)
                {
                    ngAlerts.CreateNewAlert(NGAlertType.TestDriveWarning, NGAlertIcon.infoIcon,
                        this._S("TestDriveWarnDescriptionMulti", s.title, remaining.Days),
                        this._S("TestDriveWarnDescriptionMulti", s.title, remaining.Days),
                        DateTime.Now, subscribeUrl, s.LocalFolderEID, s.title, "", false);

                    s.TestDriveWarnings = 1;
                }
                else if (remaining.Days == 1 && s.TestDriveWarnings <= 1)
                {
                    ngAlerts.CreateNewAlert(NGAlertType.TestDriveWarning, NGAlertIcon.infoIcon,
                        this._S("TestDriveWarnDescriptionSingle", s.title, remaining.Days),
                        this._S("TestDriveWarnDescriptionSingle", s.title, remaining.Days),
                        DateTime.Now, subscribeUrl, s.LocalFolderEID, s.title, "", false);

                    s.TestDriveWarnings = 2;
                }
                else if (remaining.Days == 0 && s.TestDriveWarnings <= 2)
                {
                    ngAlerts.CreateNewAlert(NGAlertType.TestDriveWarning, NGAlertIcon.infoIcon,
                        this._S("TestDriveWarnDescriptionZero", s.title, remaining.Days),
                        this._S("TestDriveWarnDescriptionZero", s.title, remaining.Days),
                        DateTime.Now, subscribeUrl, s.LocalFolderEID, s.title, "", false);

                    s.TestDriveWarnings = 3;
                }
            }
        }

        /// <summary>
        /// Raises a warning alert with the feed URL, folder EID and name. The credentials and
        /// removal date are accepted but not placed in the alert.
        /// </summary>
        public void CreateSubTestDriveRemovedAlert(string subName, string xmlUrl,
            string userName, string password, string domain, DateTime removalDate, string folderEID)
        {
            ngAlerts.CreateNewAlert(NGAlertType.TestDriveRemoved, NGAlertIcon.warnIcon,
                this._S("TestDriveSubRemovedDescription", subName),
                this._S("TestDriveSubRemovedMessage", subName),
                DateTime.Now, xmlUrl, folderEID, subName, "", false);
        }

        /// <summary>
        /// Passes straight through to the alert store's flag.
        /// </summary>
        public bool NewAlerts
        {
            get { return ngAlerts.NewAlerts; }
            set { ngAlerts.NewAlerts = value; }
        }

        public int NumberOfUnreadAlerts
        {
            get { return ngAlerts.NumberOfUnreadAlerts; }
        }

        public string LastAlertMessage
        {
            get { return ngAlerts.LastMessage; }
        }

        /// <summary>
        /// Shows the alert browser modally and clears the new-alerts flag once it closes.
        /// </summary>
        public void ShowAlerts()
        {
            DialogAlertBrowser alerts = new DialogAlertBrowser(ngAlerts, inboxSubs, this);
            alerts.ShowDialog();
            NewAlerts = false;
        }

        /// <summary>
        /// Returns Base64 of the MD5 of the UTF-8 bytes, so every non-empty input gives a
        /// 24-character string. Null or empty input gives "" instead of a hash.
        /// </summary>
        public static string CreateHash(string strToHash)
        {
            if (strToHash == null || strToHash.Length == 0)
                return "";

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(strToHash);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(bytes);
            return Convert.ToBase64String(hash);
        }

        /// <summary>
        /// Removes spaces only, then lowercases in the current culture before hashing, so "Hello
        /// World" and "helloworld" give the same hash while tabs and other whitespace still count.
        /// A null title throws.
        /// </summary>
        public string CreateTitleHash(string title)
        {
            //if we don't have a guid, we will hash up the title to see if we
            //have edited this post before
            title = title.Replace(" ", "");
            title = title.ToLower();
            title = CreateHash(title);
            return title;
        }

        /// <summary>
        /// Delegates to post sync data, which matches a post by its id or by any of the stored
        /// hashes.
        /// </summary>
        public string FindPostEntryID(string postId, string guidHash, string titleHash, string linkHash, 
            string descriptionHash, string xmlUrlHash)
        {
			return postSyncData.FindPostEntryID( postId, guidHash, titleHash, linkHash, 
				                                          descriptionHash, xmlUrlHash);
        }

        /// <summary>
        /// The application object held since construction; Dispose releases it and sets the field
        /// to null.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.Application Application
        {
            get { return outlookApp; }
        }

        /// <summary>
        /// Builds an &lt;item&gt; element with a single &lt;link&gt; child holding the item's link
        /// text. The element is created by a new document but not appended to it.
        /// </summary>
        private XmlNode BuildNodeFromChannelItem(FolderService.rssChannelItem channelItem)
        {
            XmlDocument xdoc = new XmlDocument();

            XmlNode itemNode = xdoc.CreateElement("item");

            XmlNode linkNode = xdoc.CreateElement("link");
            XmlNode linkTextNode = xdoc.CreateTextNode(channelItem.link.ToString());
            linkNode.AppendChild(linkTextNode);
            itemNode.AppendChild(linkNode);



            return itemNode;
        }

        /// <summary>
        /// isOutlookXP gates FolderPath display, explicit body formats, the view workaround and the
        /// offline check. isOutlook2003 gates flag handling.
        /// </summary>
        private bool isOutlookXP;
        private bool isOutlook2003;
        private bool isOutlook2007;
		/// <summary>
		/// Released and nulled by Dispose; members that go through Application use it directly.
		/// </summary>
		private Microsoft.Office.Interop.Outlook.Application outlookApp;
		/// <summary>
		/// newsFolder and clipFolder are overwritten by the validity checks on almost every use and
		/// compared by reference before releases, so code outside Dispose must not release them.
		/// </summary>
		private Microsoft.Office.Interop.Outlook.MAPIFolder newsFolder;
        private Microsoft.Office.Interop.Outlook.MAPIFolder clipFolder;
        /// <summary>
        /// Set by Init, which must run before AddItems, SyncFolders or UserChangeFolder.
        /// </summary>
        private FolderMonitor folderMonitor;

        /// <summary>
        /// The three stores are taken from syncData in Init; WalkCurrentOutlookFolders can point
        /// folderSyncData at a newly created SyncData.
        /// </summary>
        private FolderSyncData folderSyncData;
        private PostSyncData postSyncData;
        private ClipSyncData clipSyncData;
        private Aggregator.SubscriptionManager inboxSubs;
        /// <summary>
        /// Saved to the post sync store by Dispose whenever it is set.
        /// </summary>
        private Aggregator.SyncData syncData;

        /// <summary>
        /// Supplies _mapiHelp and ngAlerts in the constructor.
        /// </summary>
        public Connect _connect;
        /// <summary>
        /// Used for the raw MAPI work: FixPost, SetFlag and GetWasteBasketID.
        /// </summary>
        private MapiHelp.Class1 _mapiHelp;

        /// <summary>
        /// Receives every alert this class raises and backs the NewAlerts, NumberOfUnreadAlerts and
        /// LastAlertMessage properties.
        /// </summary>
        private NGAlerts ngAlerts;
    }
}
