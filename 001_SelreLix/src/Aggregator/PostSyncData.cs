/*
 * Keeps an in-memory table of per-post sync records keyed by post id, plus two side indexes: mail
 * entry id to post id, and feed URL hash to that feed's records. Load fills these maps either from
 * a legacy DataView, whose rows are then deleted, or from an XML file, and Save writes them back
 * in the same attribute format. Callers then mark posts read, deleted, flagged or locked. Each
 * change stamps lastUpdated, so GetSyncStates and the Get*Items filters can return what changed
 * after a given time. FindPostEntryID matches incoming posts against a feed's stored records and
 * queues state corrections in three force lists. Most methods lock on the instance, and nested
 * calls re-enter that same monitor.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using System.Globalization;

using SelreLix;
using SelreLix.Util;

namespace SelreLix.Aggregator
{
	/// <summary>
	/// PostSyncData is used for handling the data sync for posts
	/// across Synchronous data sources (web service accessible, etc), 
	/// it handles data syncing at the local and remote levels.
	/// </summary>
	public class PostSyncData : IDisposable
    {

        #region Class Data

        /// <summary>
        /// Names of the columns read from the legacy DataView in Load and of the XML attributes
        /// that Save writes and Load reads back. Renaming one stops Load from reading that value
        /// out of files written with the old name.
        /// </summary>
        public static string POST_STATE_TABLE_NAME = "PostStates";
        public static string POST_STATE_COL = "state";
        public static string POST_FLAG_STATE_COL = "flagState";
		public static string POST_ID_COL = "postId";	
		public static string POST_LAST_UPDATED_COL = "lastUpdated";
		public static string POST_ENTRY_ID_COL = "entryID";
		public static string POST_LOCKED_FOR_SYNC_COL = "locked";
        public static string POST_PUBLISH_DATE_COL = "pubDate";
        public static string POST_FOLDER_EID_COL = "folderEID";
        public static string POST_GUID_HASH_COL = "gh";
        public static string POST_TITLE_HASH_COL = "th";
        public static string POST_LINK_HASH_COL = "lh";
        public static string POST_DESCRIPTION_HASH_COL = "dh";
        public static string POST_XML_URL_HASH_COL = "xh";
        public static string POST_USER_ACTIONS = "userActions";

        /// <summary>
        /// Ordinal positions that line up with the first five column names above; the methods shown
        /// here read columns by name.
        /// </summary>
        public static int POST_ID_COL_ORD = 0;
        public static int POST_STATE_COL_ORD = 1;
        public static int POST_LAST_UPDATED_COL_ORD = 2;
        public static int POST_ENTRY_ID_COL_ORD = 3;
        public static int POST_LOCKED_FOR_SYNC_COL_ORD = 4;

        /// <summary>
        /// Maps a feed's XML URL hash to an ArrayList of that feed's records. AddPostToXmlUrlList
        /// fills it, and FindPostEntryID and ClearDeletedPosts search and trim it.
        /// </summary>
        private Hashtable _xmlUrlMap;
        /// <summary>
        /// The primary table, from post id string to PostSyncRecord; the other two maps point back
        /// into it.
        /// </summary>
        private Hashtable _pidMap;
		/// <summary>
		/// Maps entry id to post id. StringDictionary stores keys in lower case, so lookups here
		/// ignore case, and it throws on a null key.
		/// </summary>
		private StringDictionary _eidMap;
        /// <summary>
        /// Load reads this view's table when it has rows and then deletes them through the view.
        /// </summary>
        private DataView _dv;       //Needed only for migration

        /// <summary>
        /// Post ids queued by FindPostEntryID according to the stored state it found. They stay
        /// until ClearForceData and are read through the GetForce* methods.
        /// </summary>
        private ArrayList alForceReadPosts;
        private ArrayList alForceDeletedPosts;
        private ArrayList alForceUnreadPosts;

        /// <summary>
        /// Set only by Load. UpdateUserActions calls into it, so that method needs Load to have run
        /// first.
        /// </summary>
        private SubscriptionManager inboxSubs;

        /// <summary>
        /// Tags stored in a record's userActions string, each followed by a decimal count, as in
        /// "F2V1". GetUserActionString maps UserActions values to them.
        /// </summary>
        static private string UA_FLAGGED = "F";
        static private string UA_CLIPPED = "C";
        static private string UA_UNCLIP = "D";
        static private string UA_EMAILED = "E";
        static private string UA_POST_TO_BLOG = "PW";
        static private string UA_TAGGED = "T";
        static private string UA_VIEWED = "V";

        #endregion

        /// <summary>
        /// Bits of a record's state: 0 is unread and not deleted, 1 is read, 2 is deleted, and 3 is
        /// read and deleted.
        /// </summary>
        [Flags]
        public enum MaskStates
        {
            Read = 0x01,
            Deleted = 0x02
        }

        /// <summary>
        /// Returns the live table rather than a copy, so callers that change it bypass the instance
        /// lock.
        /// </summary>
        public Hashtable XmlUrlMap
        {
            get { return _xmlUrlMap; }
        }

        public Hashtable PostIdMap
        {
            get { return _pidMap; }
        }

        /// <summary>
        /// Drops the record from the post id and entry id maps but leaves it in its feed list in
        /// _xmlUrlMap, so callers iterating a feed list remove it there themselves, as
        /// ClearDeletedPosts does. It takes no lock.
        /// </summary>
        public void RemovePost(PostSyncRecord postSyncRec)
        {
            string entryId = postSyncRec.entryId;
            _pidMap.Remove(postSyncRec.postId);
            if (entryId != null) _eidMap.Remove(entryId);
        }

		/// <summary>
		/// Constructor - uses the data given as a backing to
		/// create new rows, backs changes to the data source
		/// </summary>
		/// <param name="postData">Syncronization Data</param>
        public PostSyncData(DataView postData, bool updateDataFields)
		{
            // All maps start empty. Records arrive through Load, InsertPostData, or the setters
            // that create missing posts.
            _pidMap = new Hashtable(101);
            _xmlUrlMap = new Hashtable(100);
			_eidMap = new StringDictionary();

            alForceReadPosts = new ArrayList();
            alForceUnreadPosts = new ArrayList();
            alForceDeletedPosts = new ArrayList();

            // Kept for Load, which migrates and then drains it.
            _dv = postData;

            if (updateDataFields) CheckLastUpdateFields();
		}

        public void Dispose()
        {
        }

        /// <summary>
        /// Takes no lock and leaves the force lists and inboxSubs as they are.
        /// </summary>
        public void ClearPostData()
        {
            _pidMap.Clear();
            _eidMap.Clear();
            _xmlUrlMap.Clear();
        }

        public int RowCount
        {
            get
            {
                lock (this)
                {
                    return _pidMap.Count;
                }
            }
        }

        public void ClearDeletedPosts()
        {
            lock (this)
            {
                // First pass: every deleted post whose id parses as a number and whose lastUpdated
                // is later than DateTime.MinValue gets entry id "0". _eidMap keeps its old key for
                // that entry id.
                string[] deletePostIds = GetDeletedItems(DateTime.MinValue);
                foreach (string postId in deletePostIds)
                {
                    PostSyncRecord postSyncRecord = GetPostDataRow(postId);
                    if (postSyncRecord != null) postSyncRecord.entryId = "0";
                }

                foreach (ArrayList postsInFeed in _xmlUrlMap.Values)
                {
                    // Second pass, on a feed with over 200 records. For 250 records the loop runs
                    // at most 50 times, each time removing index 0 of the list as sorted by
                    // PublishDateComparer. It stops at the first such record published less than
                    // 14 days ago, which can leave the list above 200.
                    if (postsInFeed.Count > 200)
                    {
                        IComparer comparer = new PostSyncRecord.PublishDateComparer();
                        postsInFeed.Sort(comparer);

                        for (int i = postsInFeed.Count; i > 200; i--)
                        {
                            PostSyncRecord psr = (PostSyncRecord)postsInFeed[0];
                            TimeSpan ts = DateTime.Now - psr.publishDate;
                            // TimeSpan.Days counts whole days only, so a post 13 days and 23 hours
                            // old still stops the trim.
                            if (ts.Days < 14) break;

                            Logger.Debug("OVER 200 - Removing post " + psr.postId + ", " + psr.entryId + " from the post.db");

                            RemovePost(psr);
                            // RemovePost leaves the feed list alone, so the record is taken out
                            // here. That also makes the next record the new index 0 for the
                            // following pass.
                            postsInFeed.Remove(psr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Locks the specified post and ensures that nothing will modify that
        /// post during sync
        /// </summary>
        /// <param name="postId">Post being locked</param>
        public void LockPost(string postId)
        {
            // SetModifiedTime, SetFlagState and the read/deleted masking methods skip a locked
            // record. An unknown post id is ignored here.
            lock (this)
            {
                if (HasPostId(postId))
                {
                    PostSyncRecord row = GetPostDataRow(postId);
                    row.locked = true;
                }
            }
        }

        /// <summary>
        /// Unlocks the specified post
        /// </summary>
        /// <param name="postId">Post being unlocked</param>
        public void UnlockPost(string postId)
        {
            lock (this)
            {
                if (HasPostId(postId))
                {
                    PostSyncRecord row = GetPostDataRow(postId);
                    row.locked = false;
                }
            }
        }

        /// <summary>
		/// Unlocks all the posts
		/// </summary>
        public void UnlockAll()
        {
            lock (this)
            {
                // UnlockPost changes only the record, not the map, so enumerating _pidMap.Keys
                // stays valid, and its nested lock re-enters the monitor already held.
                foreach (string postId in _pidMap.Keys) UnlockPost(postId);
            }
        }

        /// <summary>
        /// Returns true this post is locked for sync
        /// </summary>
        /// <param name="postId">Post being checked</param>
        public bool IsPostLocked(string postId)
        {
            bool isLocked = false;
            lock (this)
            {
                if (HasPostId(postId))
                {
                    // If reading the flag throws, the record's lock is cleared and the method
                    // returns false.
                    try
                    {
                        isLocked = GetPostDataRow(postId).locked;
                    }
                    catch
                    {
                        PostSyncRecord row = GetPostDataRow(postId);
                        row.locked = false;
                    }
                }
            }
            return isLocked;
        }
        
		/// <summary>
        /// Gets the mail entryId for the given post id
        /// </summary>
        /// <param name="postId">The post id to look up</param>
        /// <returns>The entry id for the post</returns>
        public string GetEntryId(string postId)
        {
            // Returns null both for an unknown post and for a known post that has no entry id.
            string result;
            lock (this)
            {
                if (HasPostId(postId))
                {
                    result = GetPostDataRow(postId).entryId;
                }
                else
                {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Unknown or null entry ids give "" rather than null. MarkEntryIDRead tests for "", while
        /// SetParentFolderForItem and MarkEntryIDDeleted pass it on unchecked.
        /// </summary>
        public string GetPostId(string entryID)
        {
            string postId;
            lock (this)
            {
                if (HasEntryId(entryID))
                {
                    postId = _eidMap[entryID];
                }
                else
                {
                    postId = "";
                }
            }
            return postId;
        }

        public void InsertPostData(string postId, bool read, bool deleted, int flagState, string entryId, 
                                DateTime pubDate, DateTime when, string folderEID, 
                                string guidHash, string titleHash, string linkHash, string descriptionHash, string xmlUrlHash, string userActions)
        {
            lock (this)
            {
                // Both flags true gives 1 | 2 = 3; read alone gives 1, deleted alone gives 2.
                int state = 0;

                if (read) state = (int)MaskStates.Read;

                if (deleted) state = state | (int)MaskStates.Deleted;

                PostSyncRecord row = NewPostDataRow(postId, state, flagState, entryId, pubDate, when, folderEID,
                                       guidHash, titleHash, linkHash, descriptionHash, xmlUrlHash, userActions);
                // Hashtable.Add throws ArgumentException for a post id already present. A repeated
                // entry id throws on the next line, after the record is already in _pidMap.
                _pidMap.Add(postId, row);
                // "0" is the value ClearDeletedPosts writes for cleared posts, so neither it nor
                // an empty id is indexed.
                if (entryId != null && entryId.Length > 0 && !entryId.Equals("0")) _eidMap.Add(entryId, postId);

                // A record without a feed hash is never in any feed list, so FindPostEntryID
                // cannot match it by content.
                if (xmlUrlHash != null && xmlUrlHash.Length > 0) AddPostToXmlUrlList(row);
            }
        }

        #region Post Archive Methods

        /// <summary>
        /// Fills in the hash fields of an existing record and files it under its feed. An unknown
        /// post id is logged and ignored.
        /// </summary>
        public void UpdateArchivePostData(string postId, string guidHash, string titleHash, string linkHash, string descriptionHash, string feedXmlUrlHash)
        {
            lock (this)
            {
                PostSyncRecord row = (PostSyncRecord)_pidMap[postId];
                if (row == null) 
                {
                    Logger.Error("POST THAT SHOULD EXISTS DOES NOT");
                    return;
                }

                row.guidHash = guidHash;
                row.titleHash = titleHash;
                row.linkHash = linkHash;
                row.descriptionHash = descriptionHash;
                row.feedXmlUrlHash = feedXmlUrlHash;

                if (feedXmlUrlHash != null && feedXmlUrlHash.Length > 0)
                    AddPostToXmlUrlList(row);
            }
        }
        #endregion

        public void RemovePostByXmlUrl(string xmlUrl)
        {
            // The map's keys are hashes, so the URL goes through PostManager.CreateHash to find
            // its list.
            string xmlUrlHash = PostManager.CreateHash(xmlUrl);
            ArrayList dataRows = (ArrayList)_xmlUrlMap[xmlUrlHash];
            if (dataRows != null)
            {
                // Each record leaves the post and entry id maps, and then the whole feed list is
                // dropped. This method takes no lock.
                foreach (PostSyncRecord psr in dataRows) RemovePost(psr);
            }
            _xmlUrlMap.Remove(xmlUrlHash);
        }

        public void AddPostToXmlUrlList(PostSyncRecord postSyncRec)
        {
            // Hashtable returns null for a missing key, which starts a new list. The write back is
            // what stores that new list; an existing list is changed in place.
            ArrayList dataRows = (ArrayList)_xmlUrlMap[postSyncRec.feedXmlUrlHash];
            if (dataRows == null)
            {
                dataRows = new ArrayList();
            }
                
            dataRows.Add(postSyncRec);
            _xmlUrlMap[postSyncRec.feedXmlUrlHash] = dataRows;
        }

        /// <summary>
        /// Callers already holding the lock re-enter it here.
        /// </summary>
        public bool HasPostId(string postId)
        {
            bool hasPostId;
            lock (this)
            {
                hasPostId = _pidMap.ContainsKey(postId);
            }
            return hasPostId;
        }

        public bool HasEntryId(string eid)
        {
            bool hasEntryId;
            lock (this)
            {
                // A null id returns false after a debug log, without reaching the
                // StringDictionary, which would throw on it.
                if (eid != null)
                {
                    hasEntryId = _eidMap.ContainsKey(eid);
                }
                else
                {
                    Logger.Debug("HasEntryId called with a null eid");
                    hasEntryId = false;
                }
            }
            return hasEntryId;
        }

        public void SetEntryId(string postId, string entryId)
        {
            lock (this)
            {
                // An unknown post id leaves row null, and the next line throws
                // NullReferenceException. Any entry id the post had before stays in _eidMap, still
                // pointing at this post.
                PostSyncRecord row = GetPostDataRow(postId);
                row.entryId = entryId;
                _eidMap[entryId] = postId;
            }
        }

        public void SetFolderId(string postId, string folderEID)
        {
            lock (this)
            {
                PostSyncRecord row = GetPostDataRow(postId);
                if (row == null) throw new ArgumentOutOfRangeException("postId", postId, "Post ID not found");
                row.folderEntryId = folderEID;
            }
        }

        public void SetParentFolderForItem(string entryID, string folderEID)
        {
            // An unknown entry id makes GetPostId return "". That finds no record, so SetFolderId
            // throws ArgumentOutOfRangeException.
            SetFolderId(GetPostId(entryID), folderEID);
        }

        public void SetPublishDate(string postId, DateTime pubDate)
        {
            lock (this)
            {
                if (HasPostId(postId))
                {
                    PostSyncRecord row = GetPostDataRow(postId);
                    row.publishDate = pubDate;
                }
            }
        }

		public bool HasFolderEID(string postID)
		{
			// A missing record or a null folderEntryId makes the access throw, and the empty catch
			// turns that into false. Only a non-empty folder id returns true. This method takes no
			// lock.
			bool hasFolderEID = false;
			PostSyncRecord row = GetPostDataRow(postID);
			try 
			{
				Logger.Debug("HasFolderEID - {0}", row.folderEntryId);
				hasFolderEID = row.folderEntryId.Length != 0;
			}
			catch 
			{}

			return hasFolderEID;
		}

        public void SetModifiedTime(string postId, DateTime when)
        {
            lock (this)
            {
                // For an unknown post, the short NewPostDataRow overload passes when as the
                // pubDate argument and DateTime.Now as the time argument, with state 0, no entry
                // id and a null folder id.
                if (!HasPostId(postId))
                    _pidMap.Add(postId, NewPostDataRow(postId, 0, 0, null, when, null, "", "", "", "", "", ""));
                else if (!IsPostLocked(postId))
                {
                    // Reached only for known, unlocked posts; a locked record keeps its old
                    // timestamp.
                    PostSyncRecord row = GetPostDataRow(postId);
                    row.lastUpdated = when;
                }
            }
        }

        /// <summary>
        /// Thin switch onto the mask helpers, which handle null ids, unknown posts, locks and
        /// timestamps.
        /// </summary>
        public void MarkDeleted(string postId, bool deleted)
        {
            if (deleted)
                MaskItemStateOn(postId, (int)MaskStates.Deleted);
            else
                MaskItemStateOff(postId, (int)MaskStates.Deleted);
        }

        public void MarkEntryIDDeleted(string entryID, bool deleted)
        {
            string postID = GetPostId(entryID);
            // An unknown entry id gives postID "". MaskItemStateOn then tries to create a record
            // for "", and NewPostDataRow throws ArgumentException. MarkEntryIDRead checks for ""
            // instead.
            MarkDeleted(postID, deleted);
            if (deleted) 
            {
                // A deleted post loses its folder. SetFolderId throws if the post id has no
                // record.
                SetFolderId(postID, null);
            }
        }

        public void MarkRead(string postId, bool readState)
        {
            // Turning read off clears both bits, so marking unread also undeletes. State 3 becomes
            // 0, subject to the folder check in MaskItemStateOff.
            if (readState)
                MaskItemStateOn(postId, (int)MaskStates.Read);
            else
                MaskItemStateOff(postId, (int)MaskStates.Deleted | (int)MaskStates.Read);
        }

        public void SetFlagState(string postId, int flagState)
        {
            // A null id is ignored before Hashtable.ContainsKey could throw on it.
            if (postId == null) return;

            lock (this)
            {
                // An unknown post gets a new record with flag state 0, so this call does not store
                // the flag passed in.
                if (!HasPostId(postId))
                    _pidMap.Add(postId, NewPostDataRow(postId, 0, 0, null, DateTime.Now, null, "", "", "", "", "", ""));
                else if (!IsPostLocked(postId))
                {
                    PostSyncRecord row = GetPostDataRow(postId);

                    // Only a real change stamps lastUpdated. Each change to a positive flag adds 1
                    // to the F count in userActions: going 0 to 2 and then 2 to 1 adds 2 in total,
                    // and clearing to 0 adds nothing.
                    if (row.flagState!=flagState)
                    {
                        row.flagState = flagState;
                        if (row.flagState>0)
                        {
                            UpdateUserActions(row, UserActions.FLAGGED, 1);
                        }
                        row.lastUpdated = DateTime.Now;
                    }
                }
            }
        }

        public void MarkEntryIDRead(string entryID, bool readState)
        {
            string postID = GetPostId(entryID);
            if (postID != "")
            {
                MarkRead(postID, readState);
            }
        }

        /// <summary>
        /// Pulls timestamps that lie ahead of the current time back to now. Otherwise GetSyncStates
        /// would keep returning those records for every since value until that time passes.
        /// </summary>
        public void CheckLastUpdateFields()
        {
            DateTime now;
            lock (this)
            {
                now = DateTime.Now;
                foreach (PostSyncRecord row in _pidMap.Values)
                {
                    if (row.lastUpdated.CompareTo(now) > 0) row.lastUpdated = now;
                }
            }
        }

        /// <summary>
        /// Only state 0 records change, so deleted or already read records keep their state and
        /// timestamp. Locks are not checked here.
        /// </summary>
        public void MarkAllPostsRead()
        {
            lock (this)
            {
                foreach (PostSyncRecord row in _pidMap.Values)
                {
                    if (row.state == 0)
                    {
                        row.lastUpdated = DateTime.Now;
                        row.state = (int)MaskStates.Read;
                    }
                }
            }
        }

        /// <summary>
        /// Returns records changed strictly after since whose post id parses as a long. Ids such as
        /// "abc", "" or null fail the parse and are skipped. The list is new but holds the live
        /// records.
        /// </summary>
        public ArrayList GetSyncStates(DateTime since)
        {
            lock (this)
            {
                ArrayList updatedRows = new ArrayList();
                foreach (PostSyncRecord row in _pidMap.Values)
                {
                    if (row.lastUpdated.CompareTo(since) > 0)
                    {
                        try
                        {
                            long.Parse(row.postId);
                            updatedRows.Add(row);
                        }
                        catch
                        {
                        }
                    }
                }
                return updatedRows;
            }
        }

        /// <summary>
        /// Uses &gt;= on since, unlike the strict filters, and requires state 0 and a folder in the
        /// list. A null folderEIDs throws.
        /// </summary>
        public ArrayList GetUnreadForRender(DateTime since, ArrayList folderEIDs)
        {
            lock (this)
            {
                ArrayList updatedRows = new ArrayList();
                foreach (PostSyncRecord row in _pidMap.Values)
                {
                    if (row.lastUpdated.CompareTo(since) >= 0 && 
                        row.state == 0 && folderEIDs.Contains(row.folderEntryId))
                    {
                        updatedRows.Add(row);
                    }
                }
                return updatedRows;
            }
        }

        /// <summary>
        /// Any record with the read bit counts, whatever its deleted bit, so state 3 is included.
        /// </summary>
        public string[] GetReadItems(DateTime since)
        {
            return FilterMaskStateOn((int)MaskStates.Read, since);
        }

        /// <summary>
        /// Passes only records with neither bit set, which is state 0.
        /// </summary>
        public string[] GetUnreadItems(DateTime since)
        {
            return FilterMaskStateOff((int)MaskStates.Read | (int)MaskStates.Deleted, since);
        }

        /// <summary>
        /// Any record with the deleted bit counts, read or not. ClearDeletedPosts calls this with
        /// DateTime.MinValue.
        /// </summary>
        public string[] GetDeletedItems(DateTime since)
        {
            return FilterMaskStateOn((int)MaskStates.Deleted, since);
        }

        /// <summary>
        /// Returns entry ids, not post ids, of the records in that folder. A record without an
        /// entry id contributes null. No time or numeric-id filter applies.
        /// </summary>
        public string[] GetItemsInFolder(string entryId)
        {
            StringCollection sc = new StringCollection();
            lock (this)
            {
                foreach (PostSyncRecord row in _pidMap.Values)
                {
                    if (row.folderEntryId!=null && row.folderEntryId.Equals(entryId))
                    {
                        sc.Add(row.entryId);
                    }
                }
            }
            string[] sa = new string[sc.Count];
            sc.CopyTo(sa, 0);
            return sa;
        }

        internal void Save(string fileName)
        {
            lock (this)
            {
                // Dates are written with SyncData.DATE_TIME_FORMAT_FULL in the invariant culture
                // so that Load's ParseExact reads them back. FileMode.Create replaces an existing
                // file. Only IOException is caught and logged; other exceptions reach the caller.
                try 
                {
                    using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        XmlTextWriter xml = new XmlTextWriter(fs, Encoding.UTF8);
                        xml.WriteStartElement("postData");
                        foreach (string postId in _pidMap.Keys)
                        {
                            xml.WriteStartElement("post");
                            xml.WriteAttributeString(POST_ID_COL, postId);
                            PostSyncRecord row = GetPostDataRow(postId);
                            // A null entry id is left out, and Load then keeps entryId null for
                            // that post.
                            if(row.entryId != null) {
                                xml.WriteAttributeString(POST_ENTRY_ID_COL, row.entryId);
                            }
                            xml.WriteAttributeString(POST_LAST_UPDATED_COL, row.lastUpdated.ToString(SyncData.DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo));
                            xml.WriteAttributeString(POST_STATE_COL, row.state.ToString());
                            xml.WriteAttributeString(POST_FLAG_STATE_COL, row.flagState.ToString());
                            xml.WriteAttributeString(POST_PUBLISH_DATE_COL, row.publishDate.ToString(SyncData.DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo));
                            xml.WriteAttributeString(POST_FOLDER_EID_COL, row.folderEntryId);
                            xml.WriteAttributeString(POST_GUID_HASH_COL, row.guidHash);
                            xml.WriteAttributeString(POST_TITLE_HASH_COL, row.titleHash);
                            xml.WriteAttributeString(POST_LINK_HASH_COL, row.linkHash);
                            xml.WriteAttributeString(POST_DESCRIPTION_HASH_COL, row.descriptionHash);
                            xml.WriteAttributeString(POST_XML_URL_HASH_COL, row.feedXmlUrlHash);
                            xml.WriteAttributeString(POST_USER_ACTIONS, row.userActions);
                            xml.WriteEndElement();
                        }
                        xml.WriteEndElement();
                        xml.Close();
                        fs.Close();
                    }
                }
                catch(IOException ioEx) 
                {
                    Logger.Log(Logger.Level.ERROR, "Unable to open data set", ioEx);
                }
            }
       }

        internal void Load(string fileName, SubscriptionManager inboxSubs)
        {
            lock (this)
            {
                // Starting from empty maps means a second Load does not duplicate records.
                ClearPostData();

                // Clearing the filter lets the delete loop below see every row through the view.
                _dv.RowFilter="";

                this.inboxSubs = inboxSubs;

                // A legacy table with rows takes precedence, and the XML file is not read at all
                // in that case.
                if (_dv.Table.Rows.Count > 0)
                {
                    foreach (DataRow dr in _dv.Table.Rows)
                    {
                        string postId = (string)dr[POST_ID_COL];

                        int state = 0;
                        if (!System.Convert.IsDBNull(dr[POST_STATE_COL]))
                            state = System.Convert.ToInt32(dr[POST_STATE_COL]);

                        int flagState = 0;
                        if (!System.Convert.IsDBNull(dr[POST_FLAG_STATE_COL]))
                            flagState = System.Convert.ToInt32(dr[POST_FLAG_STATE_COL]);

                        DateTime lastUpdated = DateTime.MinValue;
                        if (!System.Convert.IsDBNull(dr[POST_LAST_UPDATED_COL]))
                            lastUpdated = System.Convert.ToDateTime(dr[POST_LAST_UPDATED_COL]);

                        string entryId = null;
                        if (!System.Convert.IsDBNull(dr[POST_ENTRY_ID_COL]))
                            entryId = (string)dr[POST_ENTRY_ID_COL];

                        string guidHash = "";
                        if (!System.Convert.IsDBNull(dr[POST_GUID_HASH_COL]))
                            guidHash = (string)dr[POST_GUID_HASH_COL];

                        string titleHash = "";
                        if (!System.Convert.IsDBNull(dr[POST_TITLE_HASH_COL]))
                            titleHash = (string)dr[POST_TITLE_HASH_COL];

                        string linkHash = "";
                        if (!System.Convert.IsDBNull(dr[POST_LINK_HASH_COL]))
                            linkHash = (string)dr[POST_LINK_HASH_COL];

                        string descriptionHash = "";
                        if (!System.Convert.IsDBNull(dr[POST_DESCRIPTION_HASH_COL]))
                            descriptionHash = (string)dr[POST_DESCRIPTION_HASH_COL];

                        // Legacy rows carry no feed hash, folder or user actions, so these records
                        // are not filed under a feed. lastUpdated is passed for both date
                        // arguments.
                        string xmlUrlHash = "";

                        // The indexer replaces a repeated post id instead of throwing.
                        _pidMap[postId] = new PostSyncRecord(postId, state, flagState, lastUpdated, lastUpdated, entryId, false, null, guidHash, titleHash, linkHash, descriptionHash, xmlUrlHash, "");
                    }

                    // Delete(0) shifts the remaining rows down, so the loop runs until the view is
                    // empty.
                    while (_dv.Count>0)
                        _dv.Delete(0);
                }
                else
                {
                    try
                    {
                        // load the codes
                        using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                        {
                            // create a eader to read
                            XmlTextReader xml = new XmlTextReader(fs);
                            // With no resolver, the reader does not load external entities or
                            // DTDs. ReadStartElement throws if the root is not postData, and the
                            // catch below logs that.
                            xml.XmlResolver = null;

                            // advance to the root level
                            xml.ReadStartElement("postData");

                            // read until we get back to the root
                            do
                            {
                                // Other elements are skipped. Attribute order does not matter, and
                                // unknown attributes are ignored.
                                if (xml.IsStartElement("post"))
                                {
                                    // read the attributes
                                    bool attrAvail = xml.MoveToFirstAttribute();
                                    string postId = null;
                                    string entryId = null;
                                    string folderEID = null;
                                    string guidHash = "";
                                    string titleHash = "";
                                    string linkHash = "";
                                    string descriptionHash = "";
                                    string xmlUrlHash = "";
                                    int state = 0;
                                    int flagState = 0;
                                    DateTime lastUpdated = DateTime.MinValue;
                                    DateTime pubDate = DateTime.MinValue;
                                    string userActions = "";
                                    while (attrAvail)
                                    {
                                        if (xml.Name == POST_ID_COL)
                                        {
                                            postId = xml.Value;
                                        }
                                        else if (xml.Name == POST_ENTRY_ID_COL)
                                        {
                                            entryId = xml.Value;
                                        }
                                        else if (xml.Name == POST_LAST_UPDATED_COL)
                                        {
                                            // A malformed date or number throws, which ends the
                                            // read at that post; records read before it stay
                                            // loaded.
                                            lastUpdated = DateTime.ParseExact(xml.Value, SyncData.DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo);
                                        }
                                        else if (xml.Name == POST_STATE_COL)
                                        {
                                            state = Int32.Parse(xml.Value);
                                        }
                                        else if (xml.Name == POST_FLAG_STATE_COL)
                                        {
                                            flagState = Int32.Parse(xml.Value);
                                        }
                                        else if (xml.Name == POST_PUBLISH_DATE_COL)
                                        {
                                            pubDate = DateTime.ParseExact(xml.Value, SyncData.DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo);
                                        }  
                                        else if (xml.Name == POST_FOLDER_EID_COL)
                                        {
                                            folderEID = xml.Value;
                                        }  
                                        else if (xml.Name == POST_GUID_HASH_COL)
                                        {
                                            guidHash = xml.Value;
                                        }  
                                        else if (xml.Name == POST_TITLE_HASH_COL)
                                        {
                                            titleHash = xml.Value;
                                        }
                                        else if (xml.Name == POST_LINK_HASH_COL)
                                        {
                                            linkHash = xml.Value;
                                        }     
                                        else if (xml.Name == POST_DESCRIPTION_HASH_COL)
                                        {
                                            descriptionHash = xml.Value;
                                        }     
                                        else if (xml.Name == POST_XML_URL_HASH_COL)
                                        {
                                            xmlUrlHash = xml.Value;
                                        }     
                                        else if (xml.Name == POST_USER_ACTIONS)
                                        {
                                            userActions = xml.Value;
                                        }     

                                        attrAvail = xml.MoveToNextAttribute();
                                    }
                                    // A post element with no postId attribute is skipped.
                                    if (postId != null)
                                    {
                                        PostSyncRecord row = NewPostDataRow(postId, state, flagState, entryId, pubDate, lastUpdated, folderEID,
                                                                            guidHash, titleHash, linkHash, descriptionHash, xmlUrlHash, userActions);
                                        // A repeated post id makes Add throw. The catch below logs
                                        // it, and the posts read so far are kept.
                                        _pidMap.Add(postId, row);
                                        if (entryId != null && entryId.Length > 0 && !entryId.Equals("0")) _eidMap.Add(entryId, postId);

                                        if (xmlUrlHash != null && xmlUrlHash.Length > 0)
                                            AddPostToXmlUrlList(row);
                                    }
                                }
                            } while (xml.Read());
                            fs.Close();
                        }
                    }
                    catch(Exception ex) 
                    {
                        // Catches everything, including a missing file or bad XML. The maps keep
                        // whatever was read before the failure.
                        Logger.Log(Logger.Level.ERROR, "Unable to open data set", ex);
                    }
                }

                // build up the eidMap
                foreach (string postId in _pidMap.Keys)
                {
                    // This rebuild indexes records from both paths. Unlike InsertPostData, it also
                    // maps the entry ids "0" and "". When two records share an entry id, the one
                    // enumerated last wins.
                    object o = GetPostDataRow(postId).entryId;
                    if (!System.Convert.IsDBNull(o))
                    {
                        string entryId = System.Convert.ToString(o);
                        if (entryId!=null) _eidMap[entryId] = postId;
                    }
                }
            }
        }

        /// <summary>
        /// Collects numeric post ids changed strictly after since with any bit of the mask set.
        /// With mask 1, states 1 and 3 match, and states 0 and 2 do not.
        /// </summary>
        private string[] FilterMaskStateOn(int maskState, DateTime since)
        {
            StringCollection sc = new StringCollection();
            lock (this)
            {
                foreach (PostSyncRecord row in _pidMap.Values)
                {
                    if (row.lastUpdated.CompareTo(since) > 0)
                    {
                        if ((row.state & maskState) != 0)
                        {
                            try
                            {
                                long.Parse(row.postId);
                                sc.Add(row.postId);
                            }
                            catch
                            {}
                        }
                    }
                }
            }

            string[] sa = new string[sc.Count];
            sc.CopyTo(sa, 0);
            return sa;
        }

        /// <summary>
        /// Keeps numeric post ids changed after since where no bit of the mask is set. With mask 3,
        /// only state 0 passes.
        /// </summary>
        private string[] FilterMaskStateOff(int maskState, DateTime since)
        {
            StringCollection sc = new StringCollection();
            lock (this)
            {
                foreach (PostSyncRecord row in _pidMap.Values)
                {
                    if (row.lastUpdated.CompareTo(since) > 0)
                    {
                        if ((row.state & maskState) == 0)
                        {
                            try
                            {
                                long.Parse(row.postId);
                                sc.Add(row.postId);
                            }
                            catch
                            {}
                        }
                    }
                }
            }
            string[] sa = new string[sc.Count];
            sc.CopyTo(sa, 0);
            return sa;
        }

        /// <summary>
        /// Unlike GetUnreadItems, this applies no time or numeric-id filter.
        /// </summary>
        public PostSyncRecord[] GetUnreadPostSyncRecords()
        {
            ArrayList unreadRows = new ArrayList();
            lock (this)
            {
                foreach (PostSyncRecord row in _pidMap.Values)
                {
                    if (row.state == 0)
                    {
                        unreadRows.Add(row);
                    }
                }
            }

            return ((PostSyncRecord[])(unreadRows.ToArray(typeof(PostSyncRecord))));
        }

        private void MaskItemStateOn(string postId, int mask)
        {
            // Null is ignored. An unknown post is created with the mask as its state, and a locked
            // post is left alone. A post that already has any mask bit set is left unchanged.
            if (postId == null) return;

            lock (this)
            {
                if (!HasPostId(postId))
                    _pidMap.Add(postId, NewPostDataRow(postId, mask, 0, null, DateTime.Now, null, "", "", "", "", "", ""));
                else if (!IsPostLocked(postId))
                {
                    PostSyncRecord row = GetPostDataRow(postId);
                    if ((mask & row.state) == 0)
                    {
                        int state = row.state | mask;
                        // With a non-zero mask the OR result cannot be 0, so this folder check
                        // matters only for a zero mask.
                        if (state == 0) 
                        {
                            if (HasFolderEID(row.postId)) return;
                        }
                        row.state = state;
                        row.lastUpdated = DateTime.Now;
                        Logger.Debug("Marking state - {0}={1}", postId, row.state);
                    }
                }
            }
        }

        private void MaskItemStateOff(string postId, int mask)
        {
            // Unlike MaskItemStateOn there is no null check, and Hashtable.ContainsKey throws
            // ArgumentNullException on a null id.
            lock (this)
            {
                if (!HasPostId(postId))
                {
                    Logger.Warn("MaskItemStateOff called on post not in posts.db: " + postId);
                    _pidMap.Add(postId, NewPostDataRow(postId, mask, 0, null, DateTime.Now, null, "", "", "", "", "", ""));
                }
                else if (!IsPostLocked(postId))
                {
                    PostSyncRecord row = GetPostDataRow(postId);
                    // Clears the mask bits if any is set. If that would leave state 0 and the post
                    // has no folder id, the method returns without change. For example, state 1
                    // with mask 3 and no folder stays 1, while with a folder it becomes 0.
                    if ((mask & row.state) != 0)
                    {
                        int state = row.state & ~mask;
                        if (state == 0) 
                        {
                            if (!HasFolderEID(row.postId)) return;
                        }
                        row.state = state;
                        row.lastUpdated = DateTime.Now;
                        Logger.Debug("Marking state - {0}={1}", postId, row.state);
                    }
                }
            }
        }

        #region Utility Methods

        /// <summary>
        /// Returns null for an unknown id; the callers here check HasPostId first or handle null
        /// themselves.
        /// </summary>
        private PostSyncRecord GetPostDataRow(string postId)
        {
            return (PostSyncRecord)_pidMap[postId];
        }

        /// <summary>
        /// The only way records are built outside the legacy path of Load, so every such record has
        /// a non-empty post id and starts unlocked.
        /// </summary>
        private PostSyncRecord NewPostDataRow(string postId, int state, int flagState, string entryId, DateTime pubDate,
                DateTime when, string folderEID, 
                string guidHash, string titleHash, string linkHash, string descriptionHash, string xmlUrlHash, string userActions)
        {
            if (postId == null || postId == "") throw new ArgumentException("postID not specified", "postId");
            return new PostSyncRecord(postId, state, flagState, pubDate, when, entryId, false, folderEID, 
                                        guidHash, titleHash, linkHash, descriptionHash, xmlUrlHash, userActions);
        }

        /// <summary>
        /// Uses DateTime.Now for the time argument, so new records count as changed for the sync
        /// filters.
        /// </summary>
        private PostSyncRecord NewPostDataRow(string postId, int state, int flagState, string entryId, DateTime pubDate, string folderEID,
                string guidHash, string titleHash, string linkHash, string descriptionHash, string xmlUrlHash, string userActions)
        {
            return NewPostDataRow(postId, state, flagState, entryId, pubDate, DateTime.Now, folderEID, guidHash, titleHash, linkHash, descriptionHash, xmlUrlHash, userActions);
        }

        public string FindPostEntryID(string postId, string guidHash, string titleHash, string linkHash, string descriptionHash, string xmlUrlHash)
        {
            // Scans only the given feed's list and takes the first stored record that
            // PostsAreEqual accepts. The scan runs outside the lock, which is taken only to update
            // the matched record.
            ArrayList postsInFeed = (ArrayList)_xmlUrlMap[xmlUrlHash];

            string entryId = "";
            bool noMatch = true;

            if (postsInFeed != null)
            {
                foreach (PostSyncRecord storedRecord in postsInFeed)
                {                    
                    if (PostsAreEqual(postId, guidHash, titleHash, linkHash, descriptionHash, storedRecord))
                    {
                        lock (this)
                        {
                            noMatch = false;
                            entryId = storedRecord.entryId;
                            // The stored record takes the new post id when one is given, while its
                            // key in _pidMap stays the old id.
                            if (postId != null && postId.Length > 0) storedRecord.postId = postId;

                            try
                            {
                                // Only numeric post ids queue corrections. State 0 goes to the
                                // unread list, 1 to the read list, 2 to the deleted list, and 3 to
                                // both the read and deleted lists.
                                long.Parse(postId);
                                if (storedRecord.state == 0) alForceUnreadPosts.Add(postId);
                                if ((storedRecord.state & (int)MaskStates.Read) != 0) alForceReadPosts.Add(postId);
                                if ((storedRecord.state & (int)MaskStates.Deleted) != 0) alForceDeletedPosts.Add(postId);
                            }
                            catch
                            { }

                            break;
                        }
                    }
                }
            }

            // When nothing matched, the entry id comes from the direct postId lookup, and a
            // missing one becomes "".
            if (noMatch) 
            {
                entryId = GetEntryId(postId);
                if (entryId == null) entryId = "";
            }

            return entryId;
        }

        /// <summary>
        /// Takes no lock. Call it once the queued states have been handled, or
        /// NeedToForcePostStates stays true.
        /// </summary>
        public void ClearForceData()
        {
            alForceUnreadPosts.Clear();
            alForceReadPosts.Clear();
            alForceDeletedPosts.Clear();
        }

        public bool NeedToForcePostStates()
        {
            return (alForceUnreadPosts.Count > 0 || alForceReadPosts.Count > 0 || alForceDeletedPosts.Count > 0);
        }

        /// <summary>
        /// Each getter returns a new array, so later changes to the list do not affect it.
        /// </summary>
        public string[] GetForceUnreadPosts()
        {
            return (string[])alForceUnreadPosts.ToArray(typeof(string));
        }

        public string[] GetForceReadPosts()
        {
            return (string[])alForceReadPosts.ToArray(typeof(string));
        }

        public string[] GetForceDeletedPosts()
        {
            return (string[])alForceDeletedPosts.ToArray(typeof(string));
        }

        public bool PostsAreEqual(string newPostId, string newGuidHash, string newTitleHash, string newLinkHash, string newDescriptionHash, PostSyncRecord storedRecord)
        {
            bool postMatch = false;
            bool strongPostMatch = false;

            // When both ids parse as long, their equality alone decides. "100" vs "100" matches,
            // "100" vs "101" does not, and no hash is compared in either case.
            try
            {
                long newId = long.Parse(newPostId);
                long oldId = long.Parse(storedRecord.postId);

                //we don't need to continue comparing - found a match for us!
                postMatch = (newId == oldId);
                strongPostMatch = true;
            }
            catch
            {
            }

            // Otherwise, non-empty guid hashes on both sides settle the result only when they are
            // equal; differing guids fall through to title and link. A null hash argument throws
            // NullReferenceException, since nothing here catches it.
            if (!strongPostMatch && newGuidHash.Length>0 && storedRecord.guidHash.Length>0) 
            {
                postMatch = newGuidHash.Equals(storedRecord.guidHash);
                strongPostMatch = postMatch;
            }

            if (!strongPostMatch) 
            {
                //if the title and link are equal, that means they can't be unique without being the
                // same thing, so they're definitely matches
                if (newTitleHash.Equals(storedRecord.titleHash) && newLinkHash.Equals(storedRecord.linkHash))
                {
                    postMatch = true;
                    strongPostMatch = true;
                }
                //if the title and link are unequal, that means we can't be the same post
                else if (!newTitleHash.Equals(storedRecord.titleHash) && !newLinkHash.Equals(storedRecord.linkHash))
                {
                    strongPostMatch = true;
                }
            }

            // Exactly one of title or link matched. For example, the same title with a new link
            // and the same description counts as the same post.
            if (!strongPostMatch)
            {
                //if we've made it this far, then at least one of titleHash or linkHash is equal
                // we're going to just compare the description to see if we match
                postMatch = newDescriptionHash.Equals(storedRecord.descriptionHash);
            }

            return postMatch;
        }

        public void UpdateUserActions(string postIdOrEid, UserActions userAction, int value)
        {
            PostSyncRecord psr=null;
            string postId = null;
            lock(this)
            {
                // Looks the key up as a post id first and then as an entry id. The lock is
                // released between the two lookups and before the update.
                psr = (PostSyncRecord)_pidMap[postIdOrEid];
            }

            if (psr == null) 
            {
                lock (this)
                {
                    // An unknown entry id gives a null postId, which is skipped without a lookup.
                    postId = _eidMap[postIdOrEid];
                    if (postId != null) psr = (PostSyncRecord)_pidMap[postId];
                }
            }
            if (psr!=null) UpdateUserActions(psr, userAction, value);
        }

        /// <summary>
        /// Counts only for feeds where inboxSubs reports attention data collection, and needs Load
        /// to have set inboxSubs. An action with no tag changes nothing.
        /// </summary>
        public void UpdateUserActions(PostSyncRecord postSyncRec, UserActions userAction, int value)
        {
            lock (this)
            {
                if (postSyncRec != null && inboxSubs.GetCollectAttentionDataByXmlUrlHash(postSyncRec.feedXmlUrlHash)) 
                {
                    string tag = GetUserActionString(userAction);
                    if (tag.Length == 0) return;
                    // For "F2V1" and FLAGGED +1: the tag "F" is at index 0, and the digits end at
                    // 1. "F2" is cut out, leaving "V1", and the count becomes 3, giving "V1F3".
                    // The updated pair always moves to the end.
                    int index = postSyncRec.userActions.IndexOf(tag);
                    if (index >= 0) 
                    {
                        int endIndex = GetEndIndexOfUserAction(postSyncRec.userActions, index+tag.Length);
                        string toReplace = postSyncRec.userActions.Substring(index, endIndex-index+1);
                        postSyncRec.userActions = postSyncRec.userActions.Remove(index, endIndex-index+1);
                        toReplace = toReplace.Substring(tag.Length, toReplace.Length-tag.Length);
                        int cnt = int.Parse(toReplace);
                        cnt = cnt + value;
                        postSyncRec.userActions = postSyncRec.userActions + tag + cnt.ToString();
                    }
                    else 
                    {
                        // The first occurrence appends the tag and the value, so FLAGGED +1 on ""
                        // gives "F1".
                        postSyncRec.userActions = postSyncRec.userActions + tag + value.ToString();
                    }

                    // The timestamp puts the record in the next GetSyncStates result, and the feed
                    // score gets the same delta.
                    postSyncRec.lastUpdated = DateTime.Now;

                    inboxSubs.UpdateFeedScoreDataByXmlUrlHash(postSyncRec.feedXmlUrlHash, userAction, value);
                }

            }
        }

        /// <summary>
        /// Returns the index of the last digit in the run that begins at start. For "F12V1" and
        /// start 1, it returns 2.
        /// </summary>
        private int GetEndIndexOfUserAction(string userActions, int start)
        {
            int ndx = start;
            for (; ndx < userActions.Length-1; ndx++)
            {
                if (!IsNumeric(userActions[ndx + 1])) break;
            }
            return ndx;
        }

        private bool IsNumeric(char ch)
        {
            if (ch >= '0' && ch <= '9') return true;
            return false;
        }

        /// <summary>
        /// UserActions values without a case here give "", which UpdateUserActions treats as
        /// nothing to record.
        /// </summary>
        static public string GetUserActionString(UserActions userAction)
        {
            string tag = "";
            switch(userAction) 
            {
                case UserActions.CLIPPED:
                    tag = UA_CLIPPED;
                    break;
                case UserActions.EMAILED:
                    tag = UA_EMAILED;
                    break;
                case UserActions.FLAGGED:
                    tag = UA_FLAGGED;
                    break;
                case UserActions.POST_TO_WEBLOG:
                    tag = UA_POST_TO_BLOG;
                    break;
                case UserActions.TAG:
                    tag = UA_TAGGED;
                    break;
                case UserActions.UNCLIPPED:
                    tag = UA_UNCLIP;
                    break;
                case UserActions.VIEW:
                    tag = UA_VIEWED;
                    break;
            }
            return tag;
           
        }

        #endregion
    }
}
