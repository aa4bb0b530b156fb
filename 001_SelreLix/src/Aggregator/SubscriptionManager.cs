/*
 * Keeps the in-memory list of feed subscriptions, loads it from an OPML file and writes it back,
 * and synchronises subscriptions, folders and per-post read, flag and delete states with a web
 * service through WebServiceManager and a SyncData store. Instances come from CreateFromInitFile,
 * which runs the private constructor (this sets the process-wide web proxy and creates a SyncData
 * bound to the manager) and then Init, which parses the OPML. siteList_ is the shared state and
 * most members lock on it. Two hash tables index the list by hash of feed URL and by local folder
 * EID, and ReadFromOPML(XmlNode) recreates both. A read sync pushes changed post states first and
 * then pulls subscription changes; SyncComplete then either saves the result or rolls the sync
 * token back to the value saved before the sync.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using SelreLix.Util;
using GarbeBex.Syndication;
using Microsoft.Win32;

namespace SelreLix.Aggregator
{
	/// <summary>Manages a subscription list and determines when to update subscriptions.</summary>
	public class SubscriptionManager : SelreLix.GlobalizedObject
	{
		#region VARIABLES
		/// <summary>
		/// Supplies the install directory and the file names for the subscription list and its
		/// backup; siteListFileName writes through to it, so GetSubscriptionFilePath follows a
		/// rename at once.
		/// </summary>
		private AggregatorConfig config_;

		/// <summary>
		/// Volatile so that a CancelDownloads call from another thread is seen by the read loop in
		/// DownloadUrlToFile; each download resets it to false, so a cancel only affects the
		/// transfer in progress.
		/// </summary>
		private volatile bool cancelDownloads = false;

		/// <summary>
		/// Created in the constructor with this manager and replaced through SetSyncData; all post,
		/// clip and folder state calls go through whichever instance is current.
		/// </summary>
		private SyncData syncData = null;

		/// <summary>
		/// Read from the opml element's token attribute, sent with UpdatePostMetaData and
		/// DoReadSync, and written back by OPMLWriter when NG tags are written; an empty value is
		/// set before a full re-pull.
		/// </summary>
		private string syncToken_;
		/// <summary>
		/// Copy of syncToken_ taken by ReadSynchronize before the service call; SyncComplete puts
		/// it back when the sync failed or was cancelled.
		/// </summary>
		private string backupSyncToken_;
		/// <summary>
		/// SyncComplete clears it; while it is true, the folder handlers log service failures
		/// without showing a message box.
		/// </summary>
		private bool isSyncing = false;

		/// <summary>
		/// Snapshot of siteList_ taken at the start of ReadFromOPML(XmlNode); ProcessOutline looks
		/// up local copies in it, MergeSubscriptions reconciles it with the parsed list, and it is
		/// restored if parsing throws.
		/// </summary>
		private System.Collections.ArrayList localSubs;

		private System.Collections.ArrayList siteList_;

		/// <summary>
		/// True only while Init runs ReadFromOPML, so MergeSubscriptions does not flag feeds read
		/// at startup as newly arrived from the service.
		/// </summary>
		private bool isInit = false;

		/// <summary>
		/// Recomputed by SetMaxFeedScore before each DoWriteToOPML and handed to every
		/// Subscription.WriteToOPML call.
		/// </summary>
		private int maxFeedScore = 0;

		// Stores the message associated with an exception thrown while initializing the
		// subscription manager.
		private string InitErrorMessage_ = "";

		/// <summary>
		/// Used by MergeSubscriptions to raise an alert when a synced feed disappears; set through
		/// SetConnect.
		/// </summary>
		public Connect connect = null;
		#endregion VARIABLES

		#region TABLE_DECLARATIONS
		// Maps a feed URL hash to its subscription.
		System.Collections.Hashtable htXmlUrlTable = new System.Collections.Hashtable();
		/// <summary>
		/// Maps a local folder EID to an ArrayList of the subscriptions filed under it; filled by
		/// UpdateFolderEidHashTable. AddSubLocal indexes only by URL hash, not here.
		/// </summary>
		System.Collections.Hashtable htEidTable = new System.Collections.Hashtable();
		#endregion TABLE_DECLARATIONS

		#region PROPERTIES
		/// <summary>
		/// Gives the number of subscriptions that this manager maintains.
		/// </summary>
		public int SubscriptionCount
		{
			// Reads Count without taking the lock on siteList_.
			get { return siteList_.Count; }
		}

		/// <summary>
		/// Returns the max score of all the feeds we have
		/// </summary>
		public int MaxFeedScore
		{
			get { return maxFeedScore; }
		}

		/// <summary>
		/// indicates whether the subscription manager is currently syning or not
		/// </summary>
		public bool IsSyncing
		{
			get { return isSyncing; }
			set { isSyncing = value; }
		}

		public string SyncStoreFileName
		{
			// The same store that WriteToOPML and the folder handlers save sync data to.
			get { return SyncData.SYNC_STORE; }
		}

		public string GlobalSyncToken
		{
			// The value sent with post-state and read syncs; setting it changes the token written
			// to the next OPML file.
			get { return this.syncToken_; }
			set { this.syncToken_ = value; }
		}
		#endregion PROPERTIES

		#region PUBLIC_METHODS
		
		/// <summary>
		/// Initializes the system proxy or a custom proxy
		/// </summary>
		public static void InitProxy()
		{			
			// Sets WebRequest.DefaultWebProxy, which every later WebRequest in the process uses
			// unless it sets its own proxy; because the constructor calls this, creating a manager
			// re-applies the configured proxy.
			IWebProxy proxy = null;

			// Three cases: the system proxy, a configured address, or no proxy at all.
			ConfigInfo.ProxyType proxyType = ConfigInfo.ProxyServerType;
			if (proxyType == ConfigInfo.ProxyType.DefaultProxy)
			{
				proxy = WebRequest.GetSystemWebProxy();
			}
			else if (proxyType == ConfigInfo.ProxyType.CustomProxy)
			{
				// User specified a custom proxy, trying to instantiate it - if it fails, we'll default to IE instead.
				try
				{
					string cp = ConfigInfo.ProxyAddress.Trim();
					WebProxy p = new WebProxy(cp);
					p.BypassProxyOnLocal = ConfigInfo.BypassProxyOnLocal;
					proxy = p;
				}
				catch(Exception ex)
				{
					Logger.Error("Error initializing custom proxy (defaulting to IE): ", ex);
					// The fallback is stored in ConfigInfo, so later calls go straight to the
					// system proxy instead of trying the bad address again.
					ConfigInfo.ProxyServerType = ConfigInfo.ProxyType.DefaultProxy;
					proxy = WebRequest.GetSystemWebProxy();
				}
			}
			else
			{
				// No proxy 
				WebRequest.DefaultWebProxy = null;
				// Returns before the credential step, which would otherwise dereference the null
				// proxy.
				return;
			}

			// Setting credentials
			if (ConfigInfo.ProxyUseDefaultCredentials)
			{
				// Default credentials take precedence; a configured user name is used only when
				// they are off, and an empty user name leaves the proxy's credentials unset.
				proxy.Credentials = CredentialCache.DefaultCredentials;
			}
			else if (ConfigInfo.ProxyUser.Length > 0)
			{
				string pu = ConfigInfo.ProxyUser;
				string pp = ConfigInfo.ProxyPassword;
				string pd = ConfigInfo.ProxyDomain;
				// With user "u" and an empty domain the two-argument NetworkCredential is used; a
				// non-empty domain selects the three-argument form.
				if (pd.Length > 0)
				{
					proxy.Credentials = new NetworkCredential(pu, pp, pd);
				}
				else
				{
					proxy.Credentials = new NetworkCredential(pu, pp);
				}
			}

			// Sets the default web proxy used for web requests through out the program
			WebRequest.DefaultWebProxy = proxy;
		}
		#endregion PUBLIC_METHODS

		#region INTERNAL_METHODS
		/// <summary>
		/// Instantiates SubscriptionManager
		/// </summary>
		/// <param name="config">CacheConfig specifying the location of the cache.</param>
		private SubscriptionManager(AggregatorConfig config)
		{
			// The tables are assigned here again; SyncData receives this manager before Init has
			// loaded anything, so it first sees an empty list.
			config_ = config;
			siteList_ = new System.Collections.ArrayList();
			htXmlUrlTable = new System.Collections.Hashtable();
			htEidTable = new System.Collections.Hashtable();
			InitProxy();
			InitErrorMessage_ = "";
			syncData = new SyncData(this);
		}

		/// <summary>
		/// Stores the message associated with an exception thrown while initializing the
		/// subscription manager.
		/// </summary>
		public string InitErrorMessage
		{
			get { return InitErrorMessage_; }
		}

		#region MEMBER_VARIABLES
		public string siteListFileName
		{
			get { return config_.subscriptionListFileName_; }
			set { config_.subscriptionListFileName_ = value; }
		}
		#endregion MEMBER_VARIABLES

		#region PROPERTIES
		/// <summary>
		/// Pass-through to the global ConfigInfo setting, so changing it affects every other reader
		/// of ShowOldItems.
		/// </summary>
		public bool showOldItems
		{
			get { return ConfigInfo.ShowOldItems; }
			set { ConfigInfo.ShowOldItems = value; }
		}

		/// <summary>
		/// List of the subscriptions.
		/// </summary>
		/// <remarks>
		/// The list returned is not a deep copy of the subscriptions.
		/// SubscriptionManager.siteList is a sorted list but the sort is not guarenteed
		/// between different reads.
		/// </remarks>
		/// <value>A list of the subscriptions.</value>
		private System.Collections.ArrayList siteList
		{
			// Used by MergeSubscriptions for Insert and Add; returns the live list, not a copy.
			get { return siteList_; }
		}

		/// <summary>
		/// Subscription list
		/// </summary>
		public Subscription[] localSubscriptionList
		{
			get 
			{ 
				// Copies the list under the lock, so the caller gets a stable array, though the
				// Subscription objects in it are shared with the manager.
				lock(siteList_)
				{
					return (Subscription[])siteList_.ToArray(typeof(Subscription)); 
				}
			}
		}

		/// <summary>
		/// An Interval of 0 marks a subscription that follows the global interval; an empty list
		/// gives false.
		/// </summary>
		public bool AreSubscriptionsOnGlobalInterval()
		{
			lock(siteList_)
			{
				foreach(Subscription sub in siteList_)
				{
					if (sub.Interval == 0)
						return true; 
				}
			}
			return false; 			
		}

		/// <summary>
		/// A custom-interval feed is due once the minutes since LastChecked reach its Interval:
		/// with Interval 30 and 30 minutes elapsed it is due, with 29.9 it is not; a LastChecked of
		/// DateTime.MinValue makes it due at once.
		/// </summary>
		public bool AreSubscriptionsOnCustomInterval(DateTime now) 
		{
			lock(siteList_)
			{
				foreach(Subscription sub in siteList_)
				{
					if (sub.Interval > 0)
					{
						TimeSpan diff = now - sub.LastChecked;
						if (diff.TotalMinutes >= sub.Interval)
							return true; 
					}
				}
			}
			return false; 
		}

		/// <summary>
		/// Returns every global-interval feed plus custom-interval feeds within one minute of being
		/// due; with Interval 30, a feed checked 29.5 minutes ago passes because 29.5 &gt;= 29, so
		/// it is fetched with the global pass instead of just after it.
		/// </summary>
		public Subscription[] GetGlobalIntervalSubscriptionList(DateTime now)
		{
			ArrayList subs = new ArrayList();
			lock(siteList_)
			{
				foreach(Subscription sub in siteList_)
				{
					if(sub.Interval == 0)//global interval
					{
						subs.Add(sub);
					}
					else
					{
						TimeSpan diff = now - sub.LastChecked;
						if(diff.TotalMinutes >= (sub.Interval - 1))
						{
							subs.Add(sub);
						}
					}
				}
			}
			return (Subscription[])subs.ToArray(typeof(Subscription));
		}

		/// <summary>
		/// Uses the same full-interval test as AreSubscriptionsOnCustomInterval, so it returns
		/// exactly the feeds that made that method return true.
		/// </summary>
		public Subscription[] GetCustomIntervalSubscriptionList(DateTime now)
		{
			ArrayList subs = new ArrayList();
			lock(siteList_)
			{
				foreach(Subscription sub in siteList_)
				{
					if(sub.Interval > 0)//non-global interval
					{
						TimeSpan diff = now - sub.LastChecked;
						if(diff.TotalMinutes >= sub.Interval)
						{
							subs.Add(sub); 
						}
					}
				}
			}

			return (Subscription[])subs.ToArray(typeof(Subscription));
		}
		#endregion PROPERTIES

		#region GET_SUBSCRIPTION_METHODS

		/// <summary>
		/// Snapshot copy taken under the lock; the array does not change when the list does later.
		/// </summary>
		public Subscription[] GetCompleteSubscriptionList()
		{
			ArrayList subs = new ArrayList();
			lock(siteList_)
			{
				foreach(Subscription sub in siteList_)
				{
					subs.Add(sub); 
				}
			}
			return (Subscription[])subs.ToArray(typeof(Subscription)); 
		}

		/// <summary>
		/// Selects feeds with a non-positive Id that are not private.
		/// </summary>
		public Subscription[] GetNewImportedSubscriptions()
		{
			ArrayList subs = new ArrayList();
			lock(siteList_)
			{
				foreach(Subscription sub in siteList_)
				{
					if ((sub.Id <= 0) && !sub.IsPrivate)
						subs.Add(sub);
				}
			}

			return (Subscription[])subs.ToArray(typeof(Subscription));
		}

		/// <summary>
		/// Case-sensitive match on URL and all three credentials, first match wins, null if none;
		/// the list is read without the lock.
		/// </summary>
		public Subscription GetSubscription(string xmlUrl, string userName, string password, string domain)
		{
			Subscription s = null;

			foreach(Subscription sub in siteList_)
			{
				if(sub.url.Equals(xmlUrl) && sub.UserName.Equals(userName) && sub.Password.Equals(password) && sub.Domain.Equals(domain))
				{
					s = sub;
					break;					
				}
			}

			return s;
		}

		/// <summary>
		/// Case-sensitive URL match, unlike duplicateSubscriptionURL, which lowercases both sides.
		/// </summary>
		public Subscription GetSubscription(string xmlUrl)
		{
			Subscription s = null;

			foreach(Subscription sub in siteList_)
			{
				if(sub.url.Equals(xmlUrl))
				{
					s = sub;
					break;					
				}
			}

			return s;
		}

		/// <summary>
		/// Returns the first feed with the Id, so when several share an Id such as 0, only the
		/// earliest in list order is found.
		/// </summary>
		public Subscription GetSubscription(int feedId)
		{
			Subscription s = null;

			foreach(Subscription sub in siteList_)
			{
				if(sub.Id == feedId)
				{
					s = sub;
					break;					
				}
			}

			return s;
		}

		public XmlNode GetOnlineFolders()
		{
			return WebServiceManager.GetOnlineFolders();
		}
		#endregion GET_SUBSCRIPTION_METHODS

		#region BACKUP
		/// <summary>
		/// Clone is shallow: restoring brings back the set and order of subscriptions but not
		/// changes made to the Subscription objects themselves, and the URL and EID tables are left
		/// as they are.
		/// </summary>
		private System.Collections.ArrayList backupSubs;
		public void BackupSubscriptions()
		{
			backupSubs = (ArrayList)siteList_.Clone();
		}

		public void RestoreSubscriptionBackup()
		{
			siteList_ = backupSubs;
		}
		#endregion BACKUP

		/// <summary>
		/// Returns -1 when the hash is not indexed.
		/// </summary>
		public int GetFeedIdFromXmlUrlHash( string xmlUrlHash )
		{                        
			int nFeedId = -1;

			Subscription s = (Subscription) htXmlUrlTable[xmlUrlHash];
			
			if (s != null)
			{
				nFeedId = s.Id;
			}

			return nFeedId;
		}

		/// <summary>
		/// Returns false when the hash is not indexed.
		/// </summary>
		public bool GetCollectAttentionDataByXmlUrlHash( string xmlUrlHash )
		{                        
			bool bCollectAttentionData = false;

			Subscription s = (Subscription) htXmlUrlTable[xmlUrlHash];
			if (s != null)
			{
				bCollectAttentionData = s.CollectAttentionData;
			}

			return bCollectAttentionData;
		}

		/// <summary>
		/// Hashtable's indexer returns null for a missing key, so an unknown hash gives null.
		/// </summary>
		public Subscription GetSubscriptionByXmlUrlHash( string xmlUrlHash )
		{                        
			return (Subscription) htXmlUrlTable[xmlUrlHash];
		}

		/// <summary>
		/// Returns null, not an empty list, when no subscription is filed under the EID.
		/// </summary>
		public ArrayList GetSubsUsingEid(string eid)
		{
			return (ArrayList) htEidTable[eid];
		}

		/// <summary>
		/// UserActions is a string of action tags each followed by a decimal count; for every
		/// attention-collecting feed under the EID this bumps NumVisits and the view count. If the
		/// string is the view tag followed by "3", that entry is cut out, 3 becomes 4, and the tag
		/// plus "4" is appended.
		/// </summary>
		public void UpdateNumVisitsByEid(string eid)
		{
			ArrayList subsWithEid = (ArrayList) htEidTable[eid];

			if (subsWithEid != null)
			{
				foreach(Subscription s in subsWithEid )
				{
					if (s.CollectAttentionData)
					{
						s.NumVisits++;

						string viewAction = PostSyncData.GetUserActionString(UserActions.VIEW);
	
						// An empty view tag leaves the whole method, so the remaining feeds under
						// the EID are not counted either.
						if (viewAction.Length == 0)
						{
							return;
						}

						// Only the first occurrence of the view tag is considered.
						int nViewPos = s.UserActions.IndexOf(viewAction);

						if (nViewPos >= 0)
						{
							int nEndIpos = GetEndIndexOfUserAction(s.UserActions, nViewPos+viewAction.Length);

							string aViewAction = s.UserActions.Substring(nViewPos, nEndIpos-nViewPos+1); 

							// remove view action from s.UserActions
							s.UserActions = s.UserActions.Remove(nViewPos, nEndIpos-nViewPos+1);

							// strip out only the the count of view action
							aViewAction = aViewAction.Substring(viewAction.Length, aViewAction.Length - viewAction.Length);

							int nViewActionCount = int.Parse(aViewAction);

							nViewActionCount++;


							// The updated entry is appended, so the view entry moves to the end of
							// the string.
							s.UserActions += (viewAction + nViewActionCount.ToString());
							
						}
						else
						{
							// A feed with no view entry yet starts its count at 1.
							s.UserActions += (viewAction + "1");
						}
					}
				}
			}
		}

		/// <summary>
		/// Scans forward from start while characters are digits and stops at the first non-digit or
		/// at the last character of the string, returning that index.
		/// </summary>
		private int GetEndIndexOfUserAction(string userActions, int start)
		{
			int nEnd = start;

			for (; nEnd < userActions.Length-1; nEnd++)
			{
				if (IsNumeric(userActions[nEnd]) == false)
				{
					break;
				}
			}

			return nEnd;
		}

		/// <summary>
		/// Accepts only the ASCII digits '0' to '9'.
		/// </summary>
		private bool IsNumeric(char ch)
		{
			if ( ch >= '0' && ch <= '9')
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Adds value to the counter matching the action; UNCLIPPED and unlisted actions change
		/// nothing, and an unknown hash is ignored.
		/// </summary>
		public void UpdateFeedScoreDataByXmlUrlHash( string xmlUrlHash, UserActions userAction, int value )
		{
			Subscription s = (Subscription) htXmlUrlTable[xmlUrlHash];
                        
			if (s != null)
			{
				switch (userAction)
				{
					case UserActions.UNCLIPPED:
						break;

					case UserActions.CLIPPED:
						s.NumPostsEverClipped += value;
						break;

					case UserActions.EMAILED:
						s.NumPostsEverEmailedTo += value;
						break;

					case UserActions.FLAGGED:
						s.NumPostsEverFlagged += value;
						break;

					case UserActions.POST_TO_WEBLOG:
						s.NumPostsEverBlogged += value;
						break;

					default:
						break;
				}	
			}		
		}

		/// <summary>
		/// Translates a folder EID into its service folder ID for the given folder type through
		/// folderSyncData; GetFolderEID does the reverse.
		/// </summary>
		public string GetNGFolderID(string folderEID, int folderType)
		{
			return syncData.folderSyncData.GetFolderId(folderEID, folderType);
		}

		public string GetFolderEID(string folderID, int folderType)
		{
			return syncData.folderSyncData.GetFolderEid(folderID, folderType);
		}

		/// <summary>
		/// Clears the EID on every feed without taking the lock; htEidTable keeps its old entries.
		/// </summary>
		public void ClearLocalFolderEIDFromSubs()
		{
			foreach(Subscription sub in siteList_)
			{
				sub.LocalFolderEID = "";
			}
		}
		#region REMOVE_SUBSCRIPTION_METHODS
		/// <summary>
		/// The URL-hash and EID tables are not cleared here; ReadFromOPML(XmlNode) recreates them.
		/// </summary>
		public void ClearSubscriptionList()
		{
			lock(siteList_)
			{
				siteList_.Clear();
			}

			//Clear the sync token -- The next sync (either ms or ng) will pull all the subscriptions.
			syncToken_ = "";
			syncData.LastUpdate = DateTime.MinValue;
		}


		/// <summary>
		/// Flags every subscription as shut down, then writes the OPML file with NG tags and, when
		/// syncing is on, the sync store.
		/// </summary>
		public void Shutdown()
		{        
			foreach(Subscription s in siteList_) 
			{
				s.shutdown = true;
			}

			// Need to write out all the einstein data so don't lose it...
			WriteToOPML(true, true);
		}
		#endregion REMOVE_SUBSCRIPTION_METHODS

		#region ADD_SUBSCRIPTION
		/// <summary>
		/// Contains compares with Subscription.Equals, so what counts as the same subscription is
		/// decided there.
		/// </summary>
		public bool HasSubscription(Subscription sub)
		{
			bool toReturn;
			lock(siteList_)
			{
				toReturn = siteList_.Contains(sub);
			}
			return toReturn;
		}
		
		/// <summary>
		/// returns if the xmlUrl allready subscribed
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public bool duplicateSubscriptionURL(string url)
		{
			// Treats a plain URL check as a Custom-mode feed with empty credentials.
			return duplicateSubscriptionURL(url, Subscription.CredentialMode.Custom, "", "", "");
		}
		/// <summary>
		/// returns if the xmlUrl allready subscribed
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public bool duplicateSubscriptionURL(string url, Subscription.CredentialMode credentialMode, string username, string password, string domain)
		{
			bool bRetVal = false;
			string tempURL = url.ToLower();
			lock(siteList_)
			{
				foreach(Subscription s in siteList_)
				{
					if(s.url.ToLower() == tempURL && s.SubscriptionCredentialMode == credentialMode)
						if(s.UserName.Equals(username) && s.Password.Equals(password) && s.Domain.Equals(domain))
						{
							bRetVal = true;
							break;
						}
				}
			}

			return bRetVal;
		}

		public void Add(Subscription s)
		{
			Add(s, true);
		}

		/// <summary>
		/// The service is told first; if SubscriptionAdded throws, the exception propagates and the
		/// feed is not added locally.
		/// </summary>
		public void Add(Subscription s, bool flushCache)
		{
			if(!HasSubscription(s))
			{
				// NGOS WEB SERVICE - SUBSCRIPTION ADDED
				WebServiceManager.SubscriptionAdded(s, flushCache);
				AddSubLocal(s);
			}
		}

		/// <summary>
		/// Gives an untitled feed a localized default title built from its Id, appends it and
		/// indexes it by URL hash; no duplicate check is made here.
		/// </summary>
		public void AddSubLocal(Subscription s)
		{
			if (s.title == "")
			{
				s.title = _S("UnknownFeedTitle", s.Id);
			}


			// need to lock sitelist_
			lock (siteList_)
			{
				siteList_.Add(s);
				htXmlUrlTable[PostManager.CreateHash(s.url)] = s;
			}
		}
		#endregion ADD_SUBSCRIPTION

		#region REMOVE_SUBSCRIPTION
		/// <summary>
		/// The product news feed needs confirmation: Yes also turns off its automatic re-adding, No
		/// leaves the feed in place.
		/// </summary>
		public void Remove(Subscription s)
		{
			if(s.url == ConfigInfo.NGINBOX_PRODUCT_NEWS_FEED_XMLURL)
			{
				if(MsgBox(MessageBoxButtons.YesNo, MessageBoxIcon.Question, "DeleteProductNewsFeedConfirm") == DialogResult.Yes)
					ConfigInfo.AutoAddInboxProductNewsFeed = false;
				else
				return;
			}
			Remove(s, true);
		}
        
		/// <summary>
		/// Each feed is handled under the list lock, so the confirmation box for the product news
		/// feed is shown while other threads that lock siteList_ wait.
		/// </summary>
		public void RemoveBulk(ArrayList subs)
		{
			ArrayList removed = new ArrayList();
			foreach(Subscription s in subs)
			{
				lock(siteList_)
				{
					if(s.url == ConfigInfo.NGINBOX_PRODUCT_NEWS_FEED_XMLURL)
					{
						if(MsgBox(MessageBoxButtons.YesNo, MessageBoxIcon.Question, "DeleteProductNewsFeedConfirm") == DialogResult.Yes)
							ConfigInfo.AutoAddInboxProductNewsFeed = false;
						else
							continue;
					}
					// The subscription may already be gone from the list. Its post records go too;
					// the service is told once, in bulk, below.
					HttpCacheManager.Current.Delete(s.url); 
					siteList_.Remove(s);
					syncData.postSyncData.RemovePostByXmlUrl(s.url);
					removed.Add(s);
				}
			}

			// The service receives one bulk delete call for the subscriptions removed.
			WebServiceManager.DeleteSubscriptions(removed);
		}

		/// <summary>
		/// Local removal, cache deletion and post cleanup happen before the service call, so they
		/// stand even if SubscriptionDeleted throws.
		/// </summary>
		public void Remove(Subscription s, bool flushCache)
		{
			Util.Logger.Log(Util.Logger.Level.INFO, "Removing subscription to {0}", s.url);
			lock(siteList_)
			{
				siteList_.Remove(s);
			}

			// Wipe out the managers cache of this sub, along with the feed object itself
			HttpCacheManager.Current.Delete(s.url);

			syncData.postSyncData.RemovePostByXmlUrl(s.url); 

			// Delete it from the web service
			WebServiceManager.SubscriptionDeleted(s, flushCache);
		}
		#endregion REMOVE_SUBSCRIPTION

		public System.Collections.ArrayList GetSyncStates(DateTime fromWhen)
		{
			return syncData.postSyncData.GetSyncStates(fromWhen);
		}

		public System.Collections.ArrayList GetUnreadForRender(DateTime fromWhen, System.Collections.ArrayList folderEIDs)
		{
			return syncData.postSyncData.GetUnreadForRender(fromWhen, folderEIDs);
		}

		/// <summary>
		/// Returns null when subscription sync is off and a list otherwise. Post states are pushed
		/// before the subscription read, the current token is saved for SyncComplete's rollback,
		/// and LastUpdate advances only when DoReadSync reports success.
		/// </summary>
		public ArrayList ReadSynchronize() 
		{
			if (ConfigInfo.NGOSSyncSubscriptions)
			{
				ArrayList changes = SynchronizePostStates();
				backupSyncToken_ = this.syncToken_;
				if (WebServiceManager.DoReadSync(this, this.syncToken_))
				{
					syncData.LastUpdate = DateTime.Now;
				}
				return changes;
				
			}
			return null;
		}

		/// <summary>
		/// Sends the forced read, deleted and unread lists in one call and clears them afterwards;
		/// if the call throws, the clear is skipped and the data is sent again next time.
		/// </summary>
		public void ForceSynchronizePostStates()
		{
			if ( syncData.postSyncData.NeedToForcePostStates() )
			{
				Logger.Debug("FORCING A READ STATE SYNC");
				WebServiceManager.SetItemsState(syncData.postSyncData.GetForceReadPosts(),
												syncData.postSyncData.GetForceDeletedPosts(),
												syncData.postSyncData.GetForceUnreadPosts());
				syncData.postSyncData.ClearForceData();
			}
		}

		/// <summary>
		/// Groups changed post records by feed, sends them in one batch with the sync token, clears
		/// the sent user actions, applies the states the service returns and returns the resulting
		/// sync states. With no records it returns an empty list and makes no service call.
		/// </summary>
		public System.Collections.ArrayList SynchronizePostStates()
		{
			System.Collections.ArrayList syncStates = null;
			if (syncData.postSyncData.RowCount > 0 )
			{
				// Need to send read flags to the service
				System.Collections.Hashtable updatesPerSub = new System.Collections.Hashtable();

				System.Collections.ArrayList changed = syncData.postSyncData.GetSyncStates(syncData.LastUpdate);

				foreach(PostSyncRecord post in changed)
				{
					Subscription s = null;
					try
					{
						// A missing entry and an entry of the wrong type both mean the feed is
						// gone, so its records are skipped.
						s = (Subscription)htXmlUrlTable[post.feedXmlUrlHash];

						if ( s == null )
						{
							// Subscription was deleted...
							continue;
						}
					}
					catch
					{
						// Subscription was deleted...
						continue;
					}

					// Updates are grouped per Subscription object; a feed with several changed
					// posts gets one FeedMetadata holding all of them.
					System.Collections.ArrayList updates = (System.Collections.ArrayList)updatesPerSub[s];
					if (updates == null)
					{
						updates = new System.Collections.ArrayList();
					}

					// The Specified flags are set so that the XML serializer emits State and
					// FlagState.
					SelreLix.PostService.PostMetadata pm = new SelreLix.PostService.PostMetadata();
					pm.FlagState = post.flagState;
					pm.FlagStateSpecified = true;
					pm.PostID = post.postId;
					pm.State = post.state;
					pm.StateSpecified = true;
					pm.UserActions = post.userActions;

					updates.Add(pm);

					updatesPerSub[s] = updates;
				}

		
				System.Collections.ArrayList syncUpdates = new System.Collections.ArrayList();

				// Build the array of updates all at once				
				foreach(Subscription s in updatesPerSub.Keys)
				{					
					System.Collections.ArrayList updates = (System.Collections.ArrayList)updatesPerSub[s];
					SelreLix.PostService.FeedMetadata fm = new SelreLix.PostService.FeedMetadata();
					// The feed is sent by its numeric Id together with its feed-level user
					// actions.
					fm.FeedID = s.Id.ToString();
					fm.UserActions = s.UserActions;
					fm.PostMetadata = (SelreLix.PostService.PostMetadata[])updates.ToArray(typeof(SelreLix.PostService.PostMetadata) );

					syncUpdates.Add(fm);
				}

				SelreLix.PostService.FeedMetadata[] updated = WebServiceManager.UpdatePostMetaData(this.syncToken_, 
																					(SelreLix.PostService.FeedMetadata[])syncUpdates.ToArray(typeof(SelreLix.PostService.FeedMetadata)));
				
				// The user actions have been sent - clear them out of our sync DB
				foreach(PostSyncRecord post in changed)
				{
					// Cleared only after UpdatePostMetaData returns; if it throws, the actions
					// remain and are sent with the next sync.
					post.userActions = "";
				}				

				// Also clear them out of our subs
				foreach(Subscription s in updatesPerSub.Keys)
				{					
					s.UserActions = "";
				}

				foreach(SelreLix.PostService.FeedMetadata fm in updated)
				{
					foreach(SelreLix.PostService.PostMetadata pm in fm.PostMetadata)
					{
						// Need to check to see if we just sent it
						if ( !syncData.postSyncData.HasPostId(pm.PostID) )
						{
							continue; 
						}

						if(pm.StateSpecified)
						{
							// State 0 marks the post unread; the Read and Deleted bits are applied
							// independently, so a state with both bits set marks the post read and
							// deleted.
							if(pm.State == 0)
							{
								syncData.postSyncData.MarkRead(pm.PostID, false); 
							}
							if ((pm.State & (int)PostSyncData.MaskStates.Read) != 0)
							{
								syncData.postSyncData.MarkRead(pm.PostID, true); 
							}
							if ((pm.State & (int)PostSyncData.MaskStates.Deleted) != 0)
							{
								syncData.postSyncData.MarkDeleted(pm.PostID, true); 
							}
						}

						if(pm.FlagStateSpecified)
						{
							syncData.postSyncData.SetFlagState(pm.PostID, pm.FlagState); 
						}
					}
				}

				// Re-read after the service's states are applied, so the caller sees the merged
				// result.
				syncStates = syncData.postSyncData.GetSyncStates(syncData.LastUpdate); 
			}
			else
			{
				syncStates = new System.Collections.ArrayList();
				Logger.Debug("syncData has no rows, not attempting a read sync");
			}

			return syncStates;
		}

		/// <summary>
		/// A sync counts as successful when it was not cancelled and, for RetrieveMode.All, when
		/// every synchronized feed ended in Succeeded; one failed synchronized feed makes the whole
		/// sync fail and restores the token. isSyncing is cleared in both cases.
		/// </summary>
		public void SyncComplete(RetrieveMode retrieveMode, bool canceled)
		{
			bool status = !canceled;

			if (status && retrieveMode == RetrieveMode.All)
			{
				lock(siteList_)
				{
					foreach(Subscription s in siteList_)
					{
						if(s.Status != Subscription.State.Succeeded && s.IsSynchronized)
						{
							status = false;
						}
					}
				}
			}

			if(status)
			{
				BackupOPML();
				// Calls DoWriteToOPML directly, so unlike WriteToOPML there is no retry and the
				// sync store is not saved here.
				DoWriteToOPML(GetSubscriptionFilePath(), true);
				syncData.postSyncData.ClearDeletedPosts();
			}
			else
			{
				Logger.Warn("Subscription manager detected failed sync, falling back the sync token");
				this.syncToken_ = this.backupSyncToken_;
			}

			isSyncing = false;
		}

		public void MergeNewSubscriptions(XmlDocument newSubs)
		{
			WebServiceManager.ImportSync(newSubs, this);
		}

		/// <summary>
		/// After the service's manual sync the global token and LastUpdate are reset. With
		/// ClearSyncData every feed also loses its token and gets LastChecked of DateTime.MinValue,
		/// which makes all custom-interval feeds due at once; folder data is cleared only when both
		/// flags are set.
		/// </summary>
		public void DoManualSync(ManualSyncMode mode, bool ClearSyncData, bool ClearFolderData)
		{
			WebServiceManager.ManualSync(mode, this);
			syncToken_ = "";
			syncData.LastUpdate = DateTime.MinValue;
			if (ClearSyncData)
			{
				//clear out folder Data
				if (ClearFolderData)
				{
					syncData.folderSyncData.ClearFolderData();
				}
				lock(siteList_)
				{
					foreach(Subscription sub in siteList_)
					{
						sub.SyncToken = "";
						sub.LastChecked = DateTime.MinValue;
					}
				}
			}
			this.WriteToOPML();
		}

		/// <summary>
		/// LastChecked is stamped after RetrieveAndParse returns, whatever the document holds; if
		/// it throws, LastChecked is not updated and the feed stays due.
		/// </summary>
		public XmlDocument RetrieveAndParseSubscription(Subscription site, DateTime retrieveTime, bool showOldItems, bool forceDownload, bool checkMD5, Object lockObj, bool updateRetrieveTime)
		{
			string url = site.url; 
			Subscription.CredentialMode credentialMode = site.SubscriptionCredentialMode; 
			string username = site.UserName; 
			string password = site.Password; 
			string domain = site.Domain; 
			XmlDocument doc = null; 

			doc = site.RetrieveAndParse(retrieveTime, showOldItems, forceDownload, checkMD5, lockObj, updateRetrieveTime); 
			site.LastChecked = DateTime.Now;
			return doc;
		}

		#region CONFIG_METHODS
		private static SubscriptionManager CreateFromInitFileImpl(AggregatorConfig config)
		{
			// Any exception from Init propagates, so no manager is returned for an unreadable
			// subscription file.
			SubscriptionManager manager = new SubscriptionManager(config);
			// the subscription file might be broken
			manager.Init();

			return manager;
		}
		/// <summary>Instantiates SubscriptionManager from config file.</summary>
		/// <returns>A new SubscriptionManager.</returns>
		public static SubscriptionManager CreateFromInitFile()
		{
			AggregatorConfig config = AggregatorConfig.Create();
			return CreateFromInitFileImpl(config);
		}
		
		/// <summary>
		/// Sets this instance to use the syncData, maintaining the lastUpdate value if necessary.
		/// </summary>
		/// <param name="syncData">The new SyncData to use</param>
		public void SetSyncData(SyncData syncData)
		{
			// Carries LastUpdate over to the incoming SyncData, so replacing the store does not
			// restart the incremental sync window.
			if (this.syncData != null)
			{
				syncData.LastUpdate = this.syncData.LastUpdate;
			}
			this.syncData = syncData;
		}

		public void SetConnect(Connect con)
		{
			connect = con;
		}
		#endregion CONFIG_METHODS

		#region OPML 
		/// <summary>
		/// load the subscriptions from GarbeBex's OPML file.
		/// </summary>
		/// <remarks>If the file does not exist, it will look for and load a
		/// sample subscription file supplied with the application.
		/// </remarks>
		public bool Init()
		{        
			// Loads the main file, or the shipped original when there is no main file. A corrupt
			// main file falls back to the backup, which then replaces it through
			// RestoreBackupOPML; if the backup also fails, the first exception is rethrown, and
			// without a backup the error propagates.
			XmlDocument doc;
			
			lock(siteList_)
			{
				siteList_.Clear();
			}

			doc = null;

			// ensure directory exists
			Directory.CreateDirectory(config_.InstallDir);

			if(!File.Exists(GetSubscriptionFilePath())) 
			{
				// file doesn't exist, so look for file supplied with app ...
				if(File.Exists(config_.OriginalSubscriptionPath)) 
				{
					// load that file
					doc = LoadSubscriptionFile(config_.OriginalSubscriptionPath);
				}
			}
			else 
			{
				try
				{
					doc = LoadSubscriptionFile(GetSubscriptionFilePath());
				}
				catch (Exception e)
				{
					// the original subscription file was corrupted
					// We will get the subscription file from the backup
					if( File.Exists(GetBackupSubscriptionFilePath()))
					{
						try
						{			
							doc = LoadSubscriptionFile(GetBackupSubscriptionFilePath());
						}
						catch (Exception)
						{
							// if the backup file failed too, throw the exception
							// to be caught later so we can pop up info
							throw e;
						}
						//
						// Overwrite the current opml file with the backup one.
						//
						RestoreBackupOPML();
					}
					else
					{
						throw;
					}
				}
			}

			// The finally resets the flag even when parsing throws, so later merges mark new
			// remote feeds for MoveOnline.
			isInit = true;
			try
			{
				ReadFromOPML(doc);
			}
			finally
			{
				isInit = false;
			}

			return true;
		}
		
		/// <summary>
		/// The IsPrivate values set here decide later whether CreatePublicOPML writes a feed and
		/// whether MergeSubscriptions keeps a feed the service did not return.
		/// </summary>
		public void ToggleSyncOn()
		{
			lock(siteList_)
			{
				foreach(Subscription s in siteList_)
				{
					// Feeds with their own credentials cannot be shared through the service, and NGOS
					// feeds always are. Any other feed is judged from its URL alone.
					if (s.SubscriptionCredentialMode == Subscription.CredentialMode.Custom)
					{
						// We can't sync this subscription via the web service because
						// it is using its own credentials.  Mark it as private
						s.IsPrivate = true; 
					}	
					else if (s.SubscriptionCredentialMode == Subscription.CredentialMode.NGOS)
					{
						s.IsPrivate = false; 
					}
					else
					{
						// Private or not is judged from the URL's host.
						s.IsPrivate = Subscription.SubscriptionIsPrivate(s.url); 
					}
				}
			}
		}

		/// <summary>
		/// Only top-level outlines are considered. Those with a private attribute of false go to
		/// the service for merging, those with true are appended afterwards without merging, and
		/// outlines without the attribute go to neither. Convert.ToBoolean throws on text other
		/// than true or false, and the method returns the document it was given.
		/// </summary>
		private XmlDocument SynchronizeSubscriptions(XmlDocument doc)
		{
			if (ConfigInfo.NGOSSyncSubscriptions)
			{
                    
				XmlDocument syncDoc = new XmlDocument();

				XmlElement syncElm = syncDoc.CreateElement("opml");
				syncDoc.AppendChild(syncElm);

				XmlElement syncBodyElm = syncDoc.CreateElement("body");
				syncElm.AppendChild(syncBodyElm);

				ArrayList privateSubs = new ArrayList(); 

				XmlNodeList nl = doc.SelectNodes("/opml/body/outline");
                
				foreach(XmlElement elm in nl)
				{
					if(elm.GetAttribute("private", Subscription.NG_OPML_URL) != "")
					{
						if(Convert.ToBoolean(elm.GetAttribute("private", Subscription.NG_OPML_URL)))
						{
							privateSubs.Add(elm); 
						}
						else
						{
							syncBodyElm.AppendChild(syncDoc.ImportNode(elm, true));
						}
					}
				}

				XmlNode node = WebServiceManager.MergeSubscriptions(syncDoc);

				syncBodyElm = (XmlElement)node.SelectSingleNode("/opml/body");

				foreach(XmlElement elm in privateSubs)
				{
					syncBodyElm.AppendChild(doc.ImportNode(elm, true)); // add the node but do not merge it...
				}				
			}

			return doc;
		}

		/// <summary>
		/// Reads the file from disk, not the in-memory list, so unsaved changes are not included.
		/// </summary>
		public XmlDocument GetOutline()
		{
			return LoadSubscriptionFile();
		}

		/// <summary>
		/// Replaces the whole list from an outline. It snapshots the current list, marks every
		/// folder deleted in the folder sync data, clears the list and both tables, parses, and
		/// lets MergeSubscriptions reconcile the snapshot with the parsed feeds. If anything
		/// throws, siteList_ is refilled from the snapshot.
		/// </summary>
		public bool ReadFromOPML(XmlNode doc)
		{
			bool retval = true;
			XmlNodeReader reader = null;
			//SHOULD make a local order so that we can save
			localSubs = (ArrayList)siteList_.Clone();

			lock(siteList_)
			{
				try
				{					
					syncData.folderSyncData.SetAllFoldersDeleted();

					// Note that we don't want to set SyncToken or LastUpdate to "" 
					// or null here. 
					siteList_.Clear(); 
					htXmlUrlTable = new System.Collections.Hashtable();
					htEidTable = new System.Collections.Hashtable();
					
					reader = new XmlNodeReader(doc);
					// Becomes the return value: true once at least one subscription was added.
					retval = ReadFromOPML(reader);

					MergeSubscriptions();
				}
				catch(Exception e)
				{
					SelreLix.Util.Logger.Log(Util.Logger.Level.ERROR, "Exception reading subscription outline", e);
					siteList_.Clear();
					siteList_.AddRange(localSubs);
				}
				finally
				{
					if(reader != null)
						reader.Close(); 
				}
			} 
		
			return retval;
		}

		/// <summary>
		/// folderName is a stack of folder titles joined by '\n', starting at the default folder
		/// name. Each outline start is passed to ProcessOutline and each outline end drops one
		/// level from the name and from folderIDs.
		/// </summary>
		private bool ReadFromOPML(XmlNodeReader reader)
		{
			bool retval = false;

			string folderName = ConfigInfo.DefaultFolderName;

			System.Collections.ArrayList folderIDs = new System.Collections.ArrayList(); 

			System.DateTime now = System.DateTime.Now;
			bool retrieveAtStartup = ConfigInfo.RetrieveAtStartup;

			while(reader.Read())
			{
				if(reader.NodeType == XmlNodeType.Element)
				{
					if (reader.Name == "opml")
					{
						// When the attribute is absent the reader stays on the element, whose
						// Value is empty, so the token becomes empty.
						reader.MoveToAttribute("token", Subscription.NG_OPML_URL);
						syncToken_ = reader.Value;
						reader.MoveToElement();
						reader.MoveToAttribute("lastSync", Subscription.NG_OPML_URL);
						try
						{
							// Uses the same format string that OPMLWriter writes; an unparsable
							// value is logged and LastUpdate keeps its previous value.
							syncData.LastUpdate = DateTime.ParseExact(reader.Value,"yyyy-MM-dd HH:mm:ss:fffffffz",System.Globalization.DateTimeFormatInfo.InvariantInfo);
						}
						catch (Exception e)
						{
							Logger.Log(Logger.Level.DEBUG, "Invalid date for lastUpdate: {0} - {1}", reader.Value, e.Message);
						}
					}

					if(reader.Name == "outline")
					{
						// OR keeps the result true once any outline adds a subscription.
						retval |= ProcessOutline(reader, ref folderName, retrieveAtStartup, now, folderIDs);
					}
				}
				else if(reader.NodeType == XmlNodeType.EndElement) 
				{
					if(reader.Name == "outline") 
					{
						// Need to update folderName to new level of depth                            
						string[] folderSplit = folderName.Split('\n');
						
						if ( folderSplit.Length > 0 )
						{
							// Drops the last segment: "News\nTech" becomes "News", and a single
							// segment becomes empty. Empty elements produce no EndElement, which
							// is why ReadFolderFromOutline pops empty folders itself.
							folderName = String.Join('\n' + "", folderSplit, 0, folderSplit.Length-1);

							if (folderIDs.Count > 0) 
							{
								folderIDs.RemoveAt(folderIDs.Count-1);
							}
						}
					}
				}
			}

			return retval;

		}

		/// <summary>
		/// Adds outlines to the current list without clearing it or merging, so existing feeds are
		/// skipped as duplicates in ProcessOutline; any exception is logged and the result stays
		/// false.
		/// </summary>
		public bool AddFromOPML(XmlDocument doc)
		{
			bool retval = false;
			XmlNodeReader reader = null;

			lock(siteList_)
			{
				try
				{
					reader = new XmlNodeReader(doc);
					retval = ReadFromOPML(reader);
				}
				catch(Exception e)
				{
					SelreLix.Util.Logger.Log(Util.Logger.Level.ERROR, "Exception reading subscription outline", e);
				}
				finally
				{
					if(reader != null)
						reader.Close(); 
				}
			} 

			return retval;
		}

		/// <summary>
		/// WriteToOPML 
		/// </summary>
		/// <remarks>
		/// forceSync is for export OPML, cancel import Opml, and closing NG
		/// </remarks>
		public void WriteToOPML(bool forceWriteSync, bool writeNGTags)
		{
			//
			//	Keep a .bak file
			//
			BackupOPML();				
			
			try
			{
				DoWriteToOPML(GetSubscriptionFilePath(), writeNGTags);
			}
			catch(Exception)
			{
				// if it failed because there might be another process handling it
				// we sleep for 2 seconds and try again
				// background sync thread and when the user might trigger something
				// that is calling WriteToOPML at the same time
				System.Threading.Thread.Sleep(2000);
				DoWriteToOPML(GetSubscriptionFilePath(), writeNGTags);
			}

			if (ConfigInfo.NGOSSyncSubscriptions)
			{
				syncData.Save(SyncData.SYNC_STORE);
			}
		}

		/// <summary>
		/// The default call writes NG tags.
		/// </summary>
		public void WriteToOPML()
		{
			WriteToOPML(false,true);
		}
		

		/// <summary>
		/// Writes a time-stamped copy without rotating the backup or saving the sync store.
		/// </summary>
		public void WriteTimeStampedBackupOPML()
		{
			//
			// Always write a time stamped item.
			//
			DoWriteToOPML(config_.GetSubListFilenameWithTimestamp, true);
		}

		/// <summary>
		/// Builds a Subscription from the current outline. A null result means a folder outline, an
		/// equal existing feed means a duplicate, and otherwise the feed's folder is resolved, its
		/// folder records in the sync data are added or updated, and it is appended and indexed.
		/// Callers hold the lock on siteList_.
		/// </summary>
		private bool ProcessOutline(XmlNodeReader reader, ref string folderName, bool retrieveAtStartup, DateTime now, ArrayList folderIDs)
		{
			bool bRtVal = false;
			//
			//	Construct a new subscription reading its properties from
			//	the reader
			//
			Subscription subscription = null; 
			try
			{
				subscription = Subscription.CreateFromOPML(ref reader);
			}
			catch(Exception e)
			{
				Util.Logger.Error("GarbeBex.Aggregator.Subscription.CreateFromOPML: Unable to read subscription outline", e);
				return false;
			}

			// if subscription has a duplicate url, you can only have one copy of it
			if((subscription != null) && !HasSubscription(subscription))
			{                
				// An outline with an empty URL is not added and returns false.
				if(subscription.url == "")
					return bRtVal;

				if(subscription.title == "")
				{
					subscription.title = _S("UnknownFeedTitle", subscription.Id);
				}

				String folderEID = "";
				String folder_ID = "";

				String nodeName = _S("UnknownFeedTitle", subscription.Id);

				// The folder ID comes from the ng:id attribute, or else from a positive
				// subscription Id, or stays empty. MoveToAttribute(string) matches the qualified
				// name, so the file must use the "ng" prefix.
				if(reader.MoveToAttribute("ng:id"))
					folder_ID = reader.Value; 
				else if (subscription.Id > 0)
					folder_ID = subscription.Id.ToString();
				// Both spellings of the folder attribute are accepted.
				if(reader.MoveToAttribute("ng:folderID") || reader.MoveToAttribute("ng:folderId"))
				{
					folderEID = reader.Value;
				}
				// Set the subscription's folder name based on the local store
				if(reader.MoveToAttribute("ng:folderName"))
				{
					// An explicit folder name attribute takes precedence over the folder nesting
					// in the file.
					subscription.FolderName = reader.Value;
				}
				else
				{
					subscription.FolderName = folderName;
				}


				// An auto-folder feed gets its own folder named after its title, and its
				// FolderName is cleared.
				if (subscription.AutoFolderName)
				{
					nodeName = subscription.title;
					// the read state of this feed maybe doesnt match with the read state of the folder she is in
					// we do this to preserve backwards compatability
					// table getMetaData online will test autofoldername first, and use the folder read state
					subscription.FolderName = "";
				}

				// Without retrieval at startup, LastChecked is set to the load time, so interval
				// feeds wait a full interval before their first fetch.
				if (!retrieveAtStartup)
				{
					subscription.LastChecked = now;
				}

				Subscription localSub = null;
				// Finds the local copy by Equals so that its LocalFolderEID can be reused for a
				// new subscription folder record.
				int localIndex = localSubs.IndexOf(subscription);
				if (localIndex >= 0)
				{
					localSub = (Subscription) localSubs[localIndex];
				}

				String localFeedFolderEID = localSub != null ? localSub.LocalFolderEID : "";

				if (subscription.AutoFolderName)
				{
					if (!syncData.folderSyncData.SubFolderIdExists(folder_ID))
					{
						syncData.folderSyncData.AddNewFolder(folder_ID, nodeName, localFeedFolderEID, EFolderType.SubscriptionFolderType, folderEID, "", false); 
					}
					else
					{
						syncData.folderSyncData.UpdateSubFolderById(folder_ID, nodeName, folderEID);
					}
				}

				// An EID read from the OPML is pushed onto the folder record with the same ID.
				if (!subscription.LocalFolderEID.Equals(""))
				{
					Util.Logger.Debug("Setting folder EID for subscription " + subscription.title);
					syncData.folderSyncData.SetSubFolderEid(folder_ID, subscription.LocalFolderEID);
				}

				siteList_.Add(subscription);
				htXmlUrlTable[PostManager.CreateHash(subscription.url)] = subscription;

				// Files the feed in htEidTable under its LocalFolderEID.
				UpdateFolderEidHashTable(subscription);

				bRtVal = true;
			}
			else if(subscription == null)
			{
				//	Was not a subscription xmlUrl so let's place it
				//	as our currentFolder
				ReadFolderFromOutline(reader, ref folderName, folderIDs);
			}
			else
				//
				//	Found a duplicate entry - for debugging
				//
				Util.Logger.Info("Found duplicate subscription: " + subscription.url);

			return bRtVal;
		}

		/// <summary>
		/// Pushes the outline's title onto the folder path ("News" with title "Tech" becomes
		/// "News\nTech"; an empty path becomes just "Tech"). An ng:id adds or updates a web folder
		/// whose parent is the top of folderIDs, or "0" at top level.
		/// </summary>
		private void ReadFolderFromOutline(XmlNodeReader reader, ref string folderName, System.Collections.ArrayList folderIDs)
		{
			string currentNode = "";
			string folder_ID = "";
			string parentFolder_ID = "";
			// Read before moving to attributes, because once the reader is on an attribute
			// IsEmptyElement reports false.
			bool isEmptyElement = reader.IsEmptyElement; 
				
			//
			// Note: we can only come here if we are not at an outline
			//       with an xmlUrl attribute.
			//
			if(reader.MoveToAttribute("title"))
			{
				currentNode = reader.Value; 
				if (folderName == "")
				{
					folderName = reader.Value;
				}
				else
				{	
					folderName =  folderName + '\n' +  reader.Value;
				}
			}
			if(reader.MoveToAttribute("ng:id"))
			{
				folder_ID = reader.Value; 
				if (folderIDs.Count > 0) 
				{
					parentFolder_ID = ((string)folderIDs[folderIDs.Count-1]);
				} 
				else 
				{
					parentFolder_ID = "0";
				}
				if(syncData.folderSyncData.WebFolderIdExists(folder_ID))
				{
					syncData.folderSyncData.UpdateWebFolderById(folder_ID, currentNode, parentFolder_ID); 
				}
				else
				{
					syncData.folderSyncData.AddNewFolder(folder_ID, currentNode, "", EFolderType.NewsFolderType, parentFolder_ID, "", false); 
				}
				// Only non-empty folders are pushed, since only they produce the EndElement that
				// pops folderIDs.
				if (!folderIDs.Contains(folder_ID) && !isEmptyElement)
				{
					folderIDs.Add(folder_ID); 
				}

				// An empty folder produces no EndElement, so its name is popped here straight
				// away.
				if(isEmptyElement)
				{
					string[] folderSplit = folderName.Split('\n');
						
					if ( folderSplit.Length > 0 )
					{
						folderName = String.Join('\n' + "", folderSplit, 0, folderSplit.Length-1);
					}
				}
			}
		}

		/// <summary>
		/// The main file is moved, not copied, so until DoWriteToOPML recreates it only the backup
		/// exists. An exception from the delete is not caught here and reaches the caller.
		/// </summary>
		private void BackupOPML()
		{
			// if the sub list xml file is broken, then we better not make a copy
			// otherwise, the broken one will replace a good backup
			try
			{
				LoadSubscriptionFile();
			}
			catch(Exception)
			{
				// XML file is broken
				return;
			}

			// delete the back up file first, especially if the file move fails
			// this way, future OPML loading attempt will not take it
			File.Delete(GetBackupSubscriptionFilePath());
			try
			{
				File.Move(GetSubscriptionFilePath(), GetBackupSubscriptionFilePath());
			}
			catch(Exception e)
			{
				Logger.Log(Logger.Level.WARN, "Exception making subscription backup: ", e);
			}
		}

		/// <summary>
		/// Deletes the main file and moves the backup into its place; a failed move is ignored.
		/// </summary>
		private void RestoreBackupOPML()
		{
			File.Delete(GetSubscriptionFilePath());
			try
			{
				File.Move(GetBackupSubscriptionFilePath(), GetSubscriptionFilePath());
			}
			catch(Exception)
			{
				// don't care
			}
		}

		/// <summary>
		/// Produces an outline without private feeds and without NG tags by writing a temporary
		/// file next to the subscription file, loading it back and deleting it.
		/// </summary>
		public System.Xml.XmlDocument CreatePublicOPML()
		{
			System.Xml.XmlDocument opmlNode = null; 
			string publicSubscriptionFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(GetSubscriptionFilePath()), "GarbeBexPublicSubs.opml");

			try
			{
				System.IO.File.Delete(publicSubscriptionFilePath);
			}
			catch(Exception)
			{
			}

			FileStream fs = System.IO.File.Create(publicSubscriptionFilePath); 

			try
			{
				// OPMLWriter closes the writer; the finally closes the stream as well in case
				// writing throws.
				XmlTextWriter writer = new XmlTextWriter(fs, new System.Text.UTF8Encoding());
				OPMLWriter(writer, true, false);					
			}
			finally
			{
				//
				//	Be nice and close the file
				//
				fs.Close(); 
			}

			opmlNode = LoadSubscriptionFile(publicSubscriptionFilePath); 

			try
			{
				File.Delete(publicSubscriptionFilePath); 
			}
			catch(Exception)
			{
			}

			return opmlNode; 
		}

		/// <summary>
		/// Writes under the list lock: feeds with neither a folder name nor an auto folder go first
		/// at body level, then the folder tree from the root folder "0", then any feeds still
		/// unplaced. tempSubs shrinks as feeds are written, so each feed is written once.
		/// </summary>
		private void OPMLWriter(System.Xml.XmlTextWriter writer, bool removePrivateSubscriptions, bool writeNGTags)
		{
			ArrayList tempSubs = new ArrayList();
			ArrayList writtenFolderInfos = new ArrayList(); 

			lock(siteList_)
			{
				writer.Formatting = Formatting.Indented; 
                
				writer.WriteStartDocument();
				writer.WriteStartElement("opml");
				writer.WriteAttributeString("version", "1.0");
				// Declares the NG namespace prefix so that later attributes can use it.
				writer.WriteAttributeString("xmlns", Subscription.NG_OPML_NS_PREFIX, null, Subscription.NG_OPML_URL);

				if(ConfigInfo.NGOSSyncSubscriptions)
				{
					if (writeNGTags)
					{
						writer.WriteAttributeString(Subscription.NG_OPML_NS_PREFIX, "token", Subscription.NG_OPML_URL, this.syncToken_);
						// Same format that ReadFromOPML parses back.
						writer.WriteAttributeString(Subscription.NG_OPML_NS_PREFIX, "lastSync", Subscription.NG_OPML_URL, syncData.LastUpdate.ToString("yyyy-MM-dd HH:mm:ss:fffffffz") );
					}
				}


				writer.WriteStartElement("body");

				foreach(Subscription s in siteList_)
				{
					tempSubs.Add(s);
				}                

				foreach(Subscription s in siteList_)
				{
					if ( !removePrivateSubscriptions || !s.IsPrivate )
					{
						if (!s.AutoFolderName && s.FolderName == "")
						{
							s.WriteToOPML(writer, writeNGTags, maxFeedScore);
							tempSubs.Remove(s);
						}
					}
				}

				// "0" is the root folder ID used throughout the folder sync data.
				InboxFolderInfo rootFolderInfo = syncData.folderSyncData.GetWebFolderById("0");

				OPMLSubFoldersAndSubscriptionWriter(writer, rootFolderInfo, removePrivateSubscriptions, tempSubs, writeNGTags, writtenFolderInfos);

				// Feeds whose parent folder was never reached in the tree are still written, at
				// body level.
				foreach(Subscription s in tempSubs)
				{
					if ( !removePrivateSubscriptions || !s.IsPrivate )
					{
						Logger.Log(Logger.Level.DEBUG, "OPMLWriter - Subscription not listed under a folder: {0}", s.title);
						s.WriteToOPML(writer, writeNGTags, maxFeedScore);
					}
				}

				writer.WriteEndElement();
				writer.WriteEndElement();
                
				writer.WriteEndDocument();
                
				writer.Flush();
				// Closing an XmlTextWriter also closes its underlying stream.
				writer.Close();
			} // lock(siteList_)
		}

		/// <summary>
		/// Writes one folder and recurses into its children. Root, subscription-type and news
		/// folders get no outline element of their own, so their feeds and children appear at the
		/// enclosing level. A feed belongs here when its parent folder ID, found through its EID,
		/// equals this folder's ID.
		/// </summary>
		private void OPMLSubFoldersAndSubscriptionWriter(System.Xml.XmlTextWriter writer,
														 InboxFolderInfo ibFolderInfo,
														 bool removePrivateSubscriptions,
														 ArrayList tempSubs,
														 bool writeNGTags,
														 ArrayList writtenFolderInfos)
		{
			if (ibFolderInfo == null)
			{
				return; 
			}

            bool hasWrittenStartOutline = false; 

			writtenFolderInfos.Add(ibFolderInfo); 

            // The NewsFolderEntryID from ConfigInfo is compared with both the folder's EID and its
            // ID.
            if (!ibFolderInfo.FolderID.Equals("0") && 
				(ibFolderInfo.FolderType != EFolderType.SubscriptionFolderType) &&		// Don't write out subscription folders
				!ibFolderInfo.FolderEID.Equals(ConfigInfo.NewsFolderEntryID) && 
                !ibFolderInfo.FolderID.Equals(ConfigInfo.NewsFolderEntryID))
			{
				writer.WriteStartElement("outline");
				writer.WriteAttributeString("title", ibFolderInfo.FolderName);
				writer.WriteAttributeString("text", ibFolderInfo.FolderName);
				if (writeNGTags)
				{
					writer.WriteAttributeString("folderEID", Subscription.NG_OPML_URL, ibFolderInfo.FolderEID);
					writer.WriteAttributeString("folderID", Subscription.NG_OPML_URL, ibFolderInfo.FolderID);
				}

                hasWrittenStartOutline = true; 
			}

			int i = 0;

			while(i < tempSubs.Count)
			{
				Subscription s = (Subscription)tempSubs[i];



				if ( !removePrivateSubscriptions || !s.IsPrivate )
				{
					string parentID = "";
                
					// Auto-folder feeds look up the parent of their own subscription folder; other
					// feeds look up the web folder their EID names.
					if (s.AutoFolderName)
					{
						parentID = syncData.folderSyncData.GetSubFolderParentIdFromEid(s.LocalFolderEID); 
					}
					else
					{
						parentID = syncData.folderSyncData.GetWebFolderIdFromEid(s.LocalFolderEID);
					}

					if (ibFolderInfo.FolderID.Equals(parentID))
					{
						s.WriteToOPML(writer, writeNGTags, maxFeedScore);
						// Removing the feed shifts later entries left, so i is not advanced.
						tempSubs.Remove(s);
					}
					else
					{
						++i;
					}
				}
				else
				{
					++i;
				}
			}
            
			InboxFolderInfo[] childFolders = ibFolderInfo.GetAllChildFolders();
			for(int j = 0; j < childFolders.Length; j++)
			{
				// writtenFolderInfos keeps a folder from being written twice, including when
				// parent IDs form a loop.
				if (!writtenFolderInfos.Contains(childFolders[j]) && //If we already go the folder then skip
					(childFolders[j].FolderType != EFolderType.SubscriptionFolderType))
				{
					OPMLSubFoldersAndSubscriptionWriter(writer, childFolders[j], removePrivateSubscriptions, tempSubs, writeNGTags, writtenFolderInfos);
				}
			}

			if (hasWrittenStartOutline)
			{
				writer.WriteEndElement();
			}
		}

		private void OPMLSubFoldersAndSubscriptionWriter(XmlTextWriter writer, 
														string parentFolderID, 
														bool removePrivateSubscriptions, 
														ArrayList tempSubs,
														bool writeNGTags,
														ArrayList folderIDs)
		{
		}

		/// <summary>
		/// Returns 0 for an empty list or when no score is positive.
		/// </summary>
		public int SetMaxFeedScore()
		{
			maxFeedScore = 0;
			foreach(Subscription s in siteList_)
			{
				if (s.FeedScore > maxFeedScore)
					maxFeedScore = s.FeedScore;
			}
			return maxFeedScore;
        }

		/// <summary>
		/// Recomputes the max score, replaces the file and saves the HTTP cache afterwards; the
		/// delete ignores errors, but a failing File.Create throws, which WriteToOPML catches for
		/// its retry.
		/// </summary>
		public void DoWriteToOPML(string fileName, bool writeNGTags)
		{
			SetMaxFeedScore();

			try
			{
				File.Delete(fileName);
			}
			catch(Exception)
			{
			}

			FileStream fs = File.Create(fileName);

			try
			{
				XmlTextWriter writer = new XmlTextWriter(fs,new System.Text.UTF8Encoding());
				OPMLWriter(writer, false, writeNGTags);
			}
			finally
			{
				//
				//	Be nice and close the file
				//
				fs.Close(); 
			}

			//If we have written out a new static opml we need to update our cache
			HttpCacheManager.Current.Save();
		}
		#endregion OPML
		#region READ_HANDLING
		/// <summary>
		/// Hack to terminate poorly behaving read thread
		/// </summary>
		public void CancelDownloads()
		{
			// The flag is checked only between chunks, so a read already waiting is not
			// interrupted.
			cancelDownloads = true;
		}

		/// <summary>
		/// Downloads to filepath in 8192-byte chunks; each read waits at most 60 seconds. It
		/// returns false on a timeout, on cancellation or on any exception, leaving whatever was
		/// written in the file, and true only after the whole stream was read.
		/// </summary>
		public bool DownloadUrlToFile(Subscription s, string url, string filepath)
		{
			cancelDownloads = false;

			WebResponse response = null;
			System.IO.FileStream fileStream = null;
			try
			{
				ICredentials credentials = null;
				Uri subUri = new Uri(s.url);
				Uri downloadUri = new Uri(url);
				
				// only pass along credentials for same host downloads...
				if (subUri.Host.Equals(downloadUri.Host))
				{
					credentials = s.GetCredentials();
				}

				WebRequest request = AggregatorRequest.CreateRequest(url, credentials, false);
				
				response = request.GetResponse();
				System.IO.Stream responseStream = response.GetResponseStream();
				
				fileStream = new System.IO.FileStream(filepath, System.IO.FileMode.Create);

				int n = 0;
				int buffersize = 8192 ; 
				byte[] buffer = new byte[buffersize];

				do
				{
					// The read blocks, so must make the read async so don't hold up app
					IAsyncResult asyncWait = responseStream.BeginRead(buffer, 0, buffersize, null, null);
  
					// 60000 ms is a per-chunk limit, not a limit on the whole download.
					bool ret = asyncWait.AsyncWaitHandle.WaitOne(60000, true);
					if(ret)
					{
						n = responseStream.EndRead(asyncWait);
					}
					else
					{
						// We timed out
						responseStream.Close(); 
						return false;
					}

					// A read of 0 bytes marks the end of the stream and ends the loop.
					if(n > 0)
					{
						fileStream.Write(buffer, 0, n);
					}                    
				}while(n > 0 && !cancelDownloads);
                
				fileStream.Flush();
				fileStream.Close();
				responseStream.Close();
				
				response.Close();
				
				if(!cancelDownloads)
					return true;
				else
					return false;
			}
			catch(Exception)
			{
				return false;
			}
			finally
			{
				if (fileStream != null)
					fileStream.Close();
				if (response != null)
					response.Close();
			}
		}

		public string GetSubscriptionFilePath()
		{
			return System.IO.Path.Combine(config_.InstallDir,
				config_.subscriptionListFileName_);
		}

		private XmlDocument LoadSubscriptionFile()
		{
			return LoadSubscriptionFile(GetSubscriptionFilePath());
		}

		/// <summary>
		/// FileShare.ReadWrite allows reading while another handle has the file open for writing; a
		/// parse failure throws, which Init and BackupOPML use as the test for a corrupt file.
		/// </summary>
		private XmlDocument LoadSubscriptionFile(string fileName)
		{
			XmlDocument doc = new XmlDocument();

			FileStream subFile = new FileStream(fileName, FileMode.Open, 
				FileAccess.Read, FileShare.ReadWrite);

			try
			{
				doc.Load(subFile);
			}
			finally
			{
				subFile.Close();
			}

			return doc;
		}
		#endregion READ_HANDLING

		#region MERGE_HANDLING
		/// <summary>
		/// For each snapshot feed: one the parse also produced is kept as the local object,
		/// refreshed from the server copy, made public and put in the server copy's slot; a private
		/// one is re-added; any other is dropped, raising an alert when no feed of that title
		/// remains and the alert option is on. Remote feeds absent locally then get MoveOnline, and
		/// with sync on, feeds flagged MoveOnline whose folder is type 2 are moved on the service.
		/// </summary>
		public void MergeSubscriptions()
		{
			foreach(Subscription sub in localSubs)
			{
				int remoteIndex = siteList_.IndexOf(sub);
				if (remoteIndex != -1)
				{
					// remote overrides local properties...
					sub.IsPrivate = false;
					sub.CopyServerProperties(((Subscription)siteList_[remoteIndex]));
					if (sub.LocalFolderEID == "")
					{
						// just in case sub was removed from folder tree somehow, need to readd it...
						InboxFolderInfo subfolder = syncData.folderSyncData.GetFolderById(sub.FolderId.ToString(), 2);
						if (subfolder != null && subfolder.FolderType == 2)
						{
							sub.LocalFolderEID = subfolder.FolderEID;
							sub.FolderName = subfolder.FolderName;
							sub.AutoFolderName = false;
						}
					}


					// Replacing at the same index keeps the order of the parsed file.
					siteList_.RemoveAt(remoteIndex);
		
					siteList.Insert(remoteIndex, sub);

					htXmlUrlTable[PostManager.CreateHash(sub.url)] = sub;

					UpdateFolderEidHashTable(sub);
				}					
				else if(sub.IsPrivate)//Local At this point due to opml parsing -- ADD to our list
				{
					siteList.Add(sub);
				
					htXmlUrlTable[PostManager.CreateHash(sub.url)] = sub;

					UpdateFolderEidHashTable(sub);
				}
				else if (!SubExistsByName(sub.title) && ((ConfigInfo.AlertOptions & (int) AlertRestrictionOptions.SyncSubscriptionRemoved) > 0))
				{
					// This return leaves the whole method, so the remaining snapshot feeds and the
					// MoveOnline passes are skipped.
					if(ConfigInfo.InstallationType == InstallType.NGES && sub.title.IndexOf("Smart Feed : ") > -1)
						return;

					// The alert carries a folder EID only for auto-folder feeds.
					String localFeedFolderEID = sub.AutoFolderName ? sub.LocalFolderEID : "";

					syncData.postSyncData.RemovePostByXmlUrl(sub.url);

					connect.NGAlerts.CreateNewAlert(SelreLix.Alerts.NGAlertType.OnlineFeedRemoved, 
													SelreLix.Alerts.NGAlertIcon.infoIcon,
													_S("SubscriptionRemovedDescription", sub.title),
													_S("SubscriptionRemovedMessage", sub.title),
													System.DateTime.Now, 
													sub.url, 
													localFeedFolderEID,
													sub.title,							
													"",
													false);					
				}
			}

			if (!isInit)
			{
                
				foreach (Subscription remoteSub in siteList_)
				{
					int index = localSubs.IndexOf(remoteSub);
					if (index < 0)
					{
						// this is a remote sub not found locally: it came from NG Online
						SelreLix.Util.Logger.Debug("Found a new feed from GarbeBex Online - set it properties based on the global subscription settings");
						remoteSub.MoveOnline = true;
					}
				}
			}

			if (ConfigInfo.NGOSSyncSubscriptions)
			{
				foreach (Subscription remoteSub in siteList_)
				{
					if (remoteSub.MoveOnline)
					{
						int folderType = syncData.folderSyncData.GetFolderTypeFromEid(remoteSub.LocalFolderEID);
						if (folderType == 2)
						{
							InboxFolderInfo folder = syncData.folderSyncData.GetFolderByEid(remoteSub.LocalFolderEID, folderType);
							try
							{
								if (folder != null)
								{
									// A non-numeric folder ID makes Parse throw; it is logged and
									// that move is skipped.
									int parentID = System.Int32.Parse(folder.FolderID);
									WebServiceManager.SubscriptionMoved(remoteSub, parentID);
								}
							}
							catch(Exception e)
							{
								SelreLix.Util.Logger.Error("MergeSubscriptions-MoveOnline: ", e);
							}
						}//end if
					}
				}
			}
		}
        
		/// <summary>
		/// Empty EIDs are not indexed and a feed is listed once per EID; entries are only added, so
		/// a feed that changes EID also stays under the old one.
		/// </summary>
		public void UpdateFolderEidHashTable(Subscription sub)
		{
			if (sub.LocalFolderEID.Length > 0)
			{
				ArrayList subsWithEid = (ArrayList) htEidTable[sub.LocalFolderEID];

				if (subsWithEid == null)
				{
					subsWithEid = new ArrayList();
				}

				if (!subsWithEid.Contains(sub))
					subsWithEid.Add(sub);

				htEidTable[sub.LocalFolderEID] = subsWithEid;

			}
		}

		/// <summary>
		/// Exact, case-sensitive title match.
		/// </summary>
		private bool SubExistsByName(String name)
		{
			bool retVal = false;

			foreach (Subscription sub in siteList_)
			{
				if (sub.title.Equals(name))
				{
					retVal = true;
					break;
				}
			}
			return retVal;
		}
		#endregion MERGE_HANDLING
		#region PATH_UTILITIES
		private string GetBackupSubscriptionFilePath()
		{
			return System.IO.Path.Combine(config_.InstallDir,
				config_.backupSubscriptionListFileName_);
		}
		#endregion PATH_UTILITIES

		#region POST_STATE_METHODS
		public void MarkItemRead(string postId, bool read)
		{
			syncData.postSyncData.MarkRead(postId, read);
		}

		public void SetItemFlagState(string postId, int flagState)
		{
			syncData.postSyncData.SetFlagState(postId, flagState);
		}

		public void MarkEntryIDRead(string entryId, bool read)
		{
			syncData.postSyncData.MarkEntryIDRead(entryId, read);
		}


		/// <summary>
		/// Blanking the entry ID means later entry-ID lookups no longer find the post.
		/// </summary>
		public void MarkItemDeleted(string postId)
		{
			syncData.postSyncData.MarkDeleted(postId, true); 
			syncData.postSyncData.SetEntryId(postId, "");
		}

		/// <summary>
		/// News folders mark the entry deleted; any other folder type is treated as a clip removal
		/// and records one UNCLIPPED action.
		/// </summary>
		public void MarkEntryIDDeleted(string entryId, bool deleted, FolderInfo.FolderType ftype)
		{
			if (ftype == FolderInfo.FolderType.NewsFolder)
			{
				syncData.postSyncData.MarkEntryIDDeleted(entryId, deleted);
			}
			else
			{
				syncData.clipSyncData.MarkPostDeleted(entryId);
				syncData.postSyncData.UpdateUserActions(entryId, UserActions.UNCLIPPED, 1);
			}
		}

		/// <summary>
		/// Entry IDs are converted to post IDs, because locking works on post IDs.
		/// </summary>
		public void MarkEntryLocked(string entryId)
		{
			string postID = syncData.postSyncData.GetPostId(entryId);
			syncData.postSyncData.LockPost(postID);
		}

		public void MarkEntryUnlocked(string entryId)
		{
			string postID = syncData.postSyncData.GetPostId(entryId);
			syncData.postSyncData.UnlockPost(postID);
		}

		public string GetEntryIdForPostId(string postId)
		{
			return syncData.postSyncData.GetEntryId(postId);
		}

		/// <summary>
		/// Returns null for folder types other than news and clip folders.
		/// </summary>
		public string[] GetItemsInFolder(String entryId, FolderInfo.FolderType ftype)
		{
            string[] rt = null;
			if (ftype == FolderInfo.FolderType.NewsFolder)
			{
				rt = syncData.postSyncData.GetItemsInFolder(entryId);
			}
			else if (ftype == FolderInfo.FolderType.ClipFolder)
			{
				rt = syncData.clipSyncData.GetItemsInFolder(entryId);
			}

			return rt;
		}

		public void MarkAllItemsReadInFolder(string entryId)
		{
			string[] itemEntryIds = syncData.postSyncData.GetItemsInFolder(entryId);

			foreach (string itemEntryId in itemEntryIds)
			{
				MarkEntryIDRead(itemEntryId, true);
                                                           
			}                                        
		}

		/// <summary>
		/// Clip folder EIDs select the clip store; every other folder type is handled as a news
		/// folder.
		/// </summary>
		public void MarkAllItemsDeletedInFolder(string entryId)
		{
			int ftype = syncData.folderSyncData.GetFolderTypeFromEid(entryId); // probably a cleaner way to to this

			FolderInfo.FolderType fTypeEnum = (ftype == EFolderType.ClippedFolderType) ? FolderInfo.FolderType.ClipFolder : FolderInfo.FolderType.NewsFolder;

			string[] itemEntryIds = GetItemsInFolder(entryId, fTypeEnum);

			foreach (string itemEntryId in itemEntryIds)
			{
				MarkEntryIDDeleted(itemEntryId, true, fTypeEnum);
			}
		}

		public void SetParentFolderForItem(string entryID, string folderEID)
		{
			syncData.postSyncData.SetParentFolderForItem(entryID, folderEID);
		}

		#endregion POST_STATE_METHODS

		#region FOLDER_HANDLING
		#region UPDATE_FOLDERS_ONLINE
		/// <summary>
		/// Resolves the parent EID to a type and ID, refuses subscription-type parents, and does
		/// nothing when the ID is empty. FolderId is set only after the service accepts the move; a
		/// parse or service failure is logged and shown unless a sync is running.
		/// </summary>
		public void MoveSusbcription(Subscription sub, string parentEID)
		{
			try
			{
				int parentFolderType = syncData.folderSyncData.GetFolderTypeFromEid(parentEID);
				string parentFolderId = syncData.folderSyncData.GetFolderId(parentEID, parentFolderType);

				if (parentFolderType == EFolderType.SubscriptionFolderType)
				{
					Logger.Log(Logger.Level.ERROR, "SubscriptionMoveFailed for NGOS - {0} - cannot move folder to another sub folder", sub.FolderName);
					return; 
				}

				if (parentFolderId != "")
				{
					int parentId = int.Parse(parentFolderId);
					WebServiceManager.SubscriptionMoved(sub, parentId);
					sub.FolderId = parentId;
				}
			}
			catch
			{
				Logger.Log(Logger.Level.ERROR, "SubscriptionMoveFailed for NGOS - {0}", sub.FolderName);
				if (!IsSyncing) MsgBox(MessageBoxIcon.Error, "SubscriptionMoveFailed");
			}
		}

		/// <summary>
		/// Saves the sync store on every folder info change.
		/// </summary>
		public void OnFolderInfoChanged(object sender, Object args)
		{
			syncData.Save(SyncData.SYNC_STORE);
		}

		/// <summary>
		/// A folder owned by a feed (an auto folder with this EID, or a feed whose Id equals the
		/// folder ID) becomes a subscription move; any other folder known to the sync data becomes
		/// a folder move. Only a successful push updates the stored parent, saves the store and
		/// rewrites the OPML file.
		/// </summary>
		public void OnFolderMoved(object sender, FolderEventArgs args)
		{
			// reorganise folder structure
			// can only move "EIDs", not "IDs"
			try
			{
				int fType = syncData.folderSyncData.GetFolderTypeFromEid(args.FolderEID);

				string folder_ID = syncData.folderSyncData.GetFolderId(args.FolderEID, fType);
				// A folder with no ID in the sync data is ignored, as is a locked one.
				if (folder_ID.Equals("")) // some imported subs are never affected b4 being moved (e.g. localFeed
					return;
				if (syncData.folderSyncData.IsFolderLockedById(folder_ID, fType))
					return;
                
				bool subFound = false;
				int subFolderID = -1;
				int folderIDParent = -1;
				int parentFType = -1;

				try
				{
					parentFType = syncData.folderSyncData.GetFolderTypeFromEid(args.ParentEID);
					folderIDParent = System.Int32.Parse(syncData.folderSyncData.GetFolderId(args.ParentEID, parentFType));
				}
				catch
				{
					// Any failure to resolve the new parent treats the move as a move to the root
					// folder 0.
					folderIDParent = 0; // ie move to the root folder
				}

				SelreLix.Util.Logger.Log(Util.Logger.Level.ERROR, "Aggregator.OnFolderMoved - Attempting to move folder '{0}'", args.FolderName);
				lock(siteList_)
				{
					for (int i=0; i < siteList_.Count; i++)
					{
						if ( ((Subscription)siteList_[i]).AutoFolderName &&  ((Subscription)siteList_[i]).LocalFolderEID == args.FolderEID
							|| ((Subscription)siteList_[i]).Id.ToString().Equals(folder_ID) /* subs that use autofoldername shouldnt have an ID but sometimes will by accident */
							)
						{
							if (((Subscription)siteList_[i]).LocalFolderEID != args.FolderEID)
							{
								syncData.folderSyncData.SetFolderEid(folder_ID, fType, args.FolderEID);
							}
							SelreLix.Util.Logger.Log(Util.Logger.Level.ERROR, "Aggregator.OnFolderMoved - Folder '{0}' is a subsciption...", args.FolderName);
							if (parentFType != EFolderType.SubscriptionFolderType)
							{
								SelreLix.Util.Logger.Log(Util.Logger.Level.ERROR, "Aggregator.OnFolderMoved - Folder '{0}' is not being moved to a subscription folder...", args.FolderName);
								if (!((Subscription)siteList_[i]).IsPrivate)
								{ // Pushing folder rename to online feeds
									SelreLix.Util.Logger.Log(Util.Logger.Level.ERROR, "Aggregator.OnFolderMoved - Folder '{0}' subscription is NOT private...", args.FolderName);
									try
									{
										subFolderID = ((Subscription)siteList_[i]).Id;
										((Subscription)siteList_[i]).title = args.FolderName;
										WebServiceManager.SubscriptionMoved((Subscription)siteList_[i], folderIDParent);
										subFound = true;
										// The break skips the return below, so only a public
										// feed's successful move reaches the folder update after
										// the loop.
										break;
									}
									catch
									{
										Logger.Log(Logger.Level.ERROR, "SubscriptionMoveFailed for NGOS - {0}", args.FolderName);
										if (!IsSyncing) MsgBox(MessageBoxIcon.Error, "SubscriptionMoveFailed");
										return;
									}
								}
								else
								{ // Update local sub info [private]
									SelreLix.Util.Logger.Log(Util.Logger.Level.ERROR, "Aggregator.OnFolderMoved - Folder '{0}' subscription IS private [not sending move to NGOS]", args.FolderName);
									// A private feed's move stays local: the folder mapping and
									// FolderId change and the method returns without rewriting the
									// OPML file.
									syncData.folderSyncData.SetFolderId(args.FolderEID, fType, args.FolderEID);
									((Subscription)siteList_[i]).FolderId = folderIDParent;
								}
							}
							else
								SelreLix.Util.Logger.Log(Util.Logger.Level.ERROR, "Aggregator.OnFolderMoved - Folder '{0}' subscription is being moved to another subscription folder [not sending move to NGOS]", args.FolderName);
							return;
						}
					}
                    
					if (subFound == false)
					{
						SelreLix.Util.Logger.Log(Util.Logger.Level.ERROR, "Aggregator.OnFolderMoved - Folder '{0}' could not be matched to a subscription...", args.FolderName);
						if (fType != -1)
						{
							SelreLix.Util.Logger.Log(Util.Logger.Level.ERROR, "Aggregator.OnFolderMoved - Folder '{0}' has an EID in folderSync...", args.FolderName);
							// A non-numeric folder ID throws here and ends in the outer catch,
							// which logs it.
							subFolderID = System.Int32.Parse(folder_ID);
							// Pushing folder move to online
							if (!subFound && !subFolderID.Equals(""))
							{
								try
								{
									SelreLix.Util.Logger.Log(Util.Logger.Level.ERROR, "Aggregator.OnFolderMoved - Sending folderMove to NGOS...", args.FolderName);
									WebServiceManager.FolderMoved(subFolderID, folderIDParent);
									subFound = true;
								}
								catch
								{
									Logger.Log(Logger.Level.ERROR, "FolderMoveFailed for NGOS - {0}", args.FolderName);
									if (!IsSyncing) MsgBox(MessageBoxIcon.Error, "FolderMoveFailed");									
								}									
							}
						}
					}
				} // end lock
                

				if (subFound == true)
				{
					// change folder structure for old folder
					int oldFType = syncData.folderSyncData.GetFolderTypeFromEid(args.OldParentEID);
					// oldParentFolderID is used only for the log line.
					string oldParentFolderID = syncData.folderSyncData.GetFolderId(args.OldParentEID, oldFType);
					// get current name for current folder.
					string updatedFolderName = syncData.folderSyncData.GetFolderNameById(subFolderID.ToString(), fType);
					Logger.Log(Logger.Level.DEBUG, "Updating folder {0}:'{1}' from parent {2} to parent {3}", subFolderID, args.FolderName, oldParentFolderID, folderIDParent);
					syncData.folderSyncData.UpdateFolderById(subFolderID.ToString(), fType, updatedFolderName, folderIDParent.ToString());
					syncData.Save(SyncData.SYNC_STORE);
					WriteToOPML();
				}        
			}
			catch (Exception e)
			{
				Logger.Log(Logger.Level.ERROR, "Error moving folder: {0}", e); 
			}
		}
        
		/// <summary>
		/// With sync on, creates the folder on the service under its parent's ID (0 when the parent
		/// has none) and records the new ID against the local EID. Folders already known as locked,
		/// as subscription folders or with an ID are skipped, as is every folder while the folder
		/// sync data is locked.
		/// </summary>
		public void OnFolderCreated(object sender, FolderEventArgs args, FolderInfo.FolderType ftype)
		{
			// Both clip and inbox folders are synced online
			if (ConfigInfo.NGOSSyncSubscriptions)
			{
				int fType = syncData.folderSyncData.GetFolderTypeFromEid(args.FolderEID);
				InboxFolderInfo folder = syncData.folderSyncData.GetFolderByEid(args.FolderEID, fType);
				if (folder != null)
				{
					if (folder.Locked || folder.FolderType == EFolderType.SubscriptionFolderType || !folder.FolderID.Equals(""))
					{
						return;
					}
				}

				if (syncData.folderSyncData.Locked)
				{
					SelreLix.Util.Logger.Log(Util.Logger.Level.DEBUG, "OnFolderCreated - FolderSyncData locked - FolderName: {0}", args.FolderName);
					return;
				}
				SelreLix.Util.Logger.Log(Util.Logger.Level.DEBUG, "SubscriptionManager.OnFolderCreated called - '{0}'", args.FolderName);

                

				fType = syncData.folderSyncData.GetFolderTypeFromEid(args.ParentEID);
				int folderIDParent;
				try
				{
					if (syncData.folderSyncData.GetFolderId(args.ParentEID, fType) != "")
					{
						folderIDParent = System.Int32.Parse(syncData.folderSyncData.GetFolderId(args.ParentEID, fType));
					}
					else
					{
						folderIDParent = 0; 
					}
				}
				catch(Exception e)
				{
					SelreLix.Util.Logger.Error("OnFolderCreated - {0}", e);
					return;
				}
				int newFolderId = -1;
				try
				{					
					newFolderId = WebServiceManager.GetOrCreateFolder(args.FolderName, folderIDParent, ftype);

					// The new ID of a folder named "My Podcasts" is also stored in ConfigInfo.
					if(args.FolderName == "My Podcasts")
						ConfigInfo.MyPodcastNGFolderID = newFolderId.ToString();
				}
				catch
				{
					Logger.Log(Logger.Level.ERROR, "FolderCreateFailed for NGOS - {0}", args.FolderName);
					if (!IsSyncing) MsgBox(MessageBoxIcon.Error, "FolderCreateFailed");			
					return;
				}

				// A returned ID of -1 leaves no local record.
				if (newFolderId != -1)
				{
					int folderType = (ftype == FolderInfo.FolderType.NewsFolder) ? EFolderType.NewsFolderType : EFolderType.ClippedFolderType;
					syncData.folderSyncData.AddNewFolder(newFolderId.ToString(), args.FolderName, args.FolderEID, folderType, folderIDParent.ToString(), "", false);
				}
			}
		}

		/// <summary>
		/// Sends the delete only with sync on, for non-subscription folders with a numeric,
		/// non-root ID; otherwise the reason is logged. The local record is removed in every case
		/// except a failed service call, which returns first.
		/// </summary>
		public void OnFolderDeleted(object sender, FolderEventArgs args)
		{
			string err = ""; 
			string folder_ID = "";
			int subFolderID = -1;
			int fType = syncData.folderSyncData.GetFolderTypeFromEid(args.FolderEID);

			if (!ConfigInfo.NGOSSyncSubscriptions)
			{
				err = "Folder '" + args.FolderName + "' deleted, but sync with online is not turned on - DELETE NOT SENT TO NGOS";
			}
			else if (fType == EFolderType.SubscriptionFolderType)
			{
				err = "Folder '" + args.FolderName + "' deleted, it is listed as a subscription folder - DELETE NOT SENT TO NGOS";
			}
			else
			{
				folder_ID = syncData.folderSyncData.GetFolderId(args.FolderEID, fType);
				if (folder_ID.Equals("") || folder_ID.Equals("0"))
				{
					err = "Folder '" + args.FolderName + "' deleted, but folder ID was not valid: '" + folder_ID + "' - DELETE NOT SENT TO NGOS";
				}
				else
				{
					try
					{
						subFolderID = int.Parse(folder_ID);
					}
					catch(Exception e)
					{
						err = "Folder '" + args.FolderName + "' deleted, but folder ID was not valid: '" + folder_ID + " / " + e.Message + "' - DELETE NOT SENT TO NGOS";
					}
				}
			}
           
			if(err == "")
			{
				try
				{
					// A service marked unavailable goes down the same failure path as a failed
					// call.
					if (ConfigInfo.SyncServiceUnavailable) throw new Exception("Sync Service Unavailable");
					WebServiceManager.FolderDeleted(subFolderID);
				}
				catch
				{
					Logger.Error("FolderDeleteFailed for NGOS - {0}", args.FolderName);
					if (!IsSyncing) MsgBox(MessageBoxIcon.Error, "FolderDeleteFailed");			
					return;
				}
			}
			else
			{
				Logger.Debug(err);
			}

			syncData.folderSyncData.RemoveFolderByEid(args.FolderEID, fType);
		}

		/// <summary>
		/// With sync on, a rename of a public feed's auto folder is pushed as a feed rename, and a
		/// private one turns the folder into a manual folder with that name. Other known
		/// non-subscription folders are renamed on the service and in the sync data, and
		/// manual-folder feeds under the EID get the new name. With sync off, only the first
		/// matching auto-folder feed is converted.
		/// </summary>
		public void OnFolderRenamed(object sender, FolderEventArgs args)
		{
			if (ConfigInfo.NGOSSyncSubscriptions)
			{
				int fType = syncData.folderSyncData.GetFolderTypeFromEid(args.FolderEID);
				InboxFolderInfo folder = syncData.folderSyncData.GetFolderByEid(args.FolderEID, fType);
				if (folder != null)
				{
					// A known folder that is locked or has no ID stops the rename; an unknown EID
					// passes on to the checks below.
					if (folder.Locked || folder.FolderID.Equals(""))
					{
						if (folder.FolderID.Equals(""))
						{
							Logger.Error("OnFolderRenamed FAILED: Could not match folder EID {0} to a folder ID", args.FolderEID);
						}
						else
						{
							Logger.Error("OnFolderRenamed FAILED: Folder is locked");
						}
						return;
					}
				}

                bool subFound = false;

				int folderId = 0;				
				lock(siteList_)
				{
					for (int i=0; i < siteList_.Count; i++)
					{
						if ( ((Subscription)siteList_[i]).AutoFolderName &&  ((Subscription)siteList_[i]).LocalFolderEID == args.FolderEID )
						{
							// Pushing subscription rename to online
							if ( !((Subscription)siteList_[i]).IsPrivate )
							{
								try
								{
									SelreLix.Util.Logger.Debug("OnFolderRenamed: Renaming a SYNC subscription folder");
									((Subscription)siteList_[i]).title = args.FolderName;
									WebServiceManager.SubscriptionRenamed((Subscription)siteList_[i]);
									subFound = true;
									break;
								}
								catch
								{
									Logger.Log(Logger.Level.ERROR, "SubscriptionRenameFailed for NGOS - {0} to {1}", args.OldFolderName, args.FolderName);
									if (!IsSyncing) MsgBox(MessageBoxIcon.Error, "SubscriptionRenameFailed");			
                                    return;
								}									
							}
							else
							{
								//Just change the folder name as it's currently set to auto with a private sub
								SelreLix.Util.Logger.Debug("OnFolderRenamed: Renaming a PRIVATE subscription folder");
								((Subscription)siteList_[i]).AutoFolderName = false;
								((Subscription)siteList_[i]).FolderName = args.FolderName;
								((Subscription)siteList_[i]).LocalFolderEID = args.FolderEID;
							}
							break;
						}
					}
					if (!subFound) // Decide whether to push folder rename to ng-web
					{
						SelreLix.Util.Logger.Debug("OnFolderRenamed: Folder does not appear to be a subscription folder");
					}

					if (folder != null && folder.FolderType != EFolderType.SubscriptionFolderType) // Pushing folder rename to online
					{
						// A non-numeric folder ID throws out of the handler, since there is no
						// catch around this Parse.
						folderId = System.Int32.Parse(folder.FolderID);
						if (!subFound && !folderId.Equals(""))  // may push if it did change subscription name but didn't find sub at ng-web
						{
							try
							{
								WebServiceManager.FolderRenamed(folderId, args.FolderName);
								subFound = true;
							}
							catch
							{
								Logger.Log(Logger.Level.ERROR, "FolderRenameFailed for NGOS - {0} to {1}", args.OldFolderName, args.FolderName);
								if (!IsSyncing) MsgBox(MessageBoxIcon.Error, "FolderRenameFailed");			
                                
							}	
						}

						// update synced folders for any subscription that is using this folder structure
						foreach (Subscription sub in siteList_)
						{
							if ( sub.LocalFolderEID.Equals(args.FolderEID) && !sub.AutoFolderName)
							{
								sub.FolderName = args.FolderName;
							}
						}

						syncData.folderSyncData.UpdateFolderById(folder.FolderID, folder.FolderType, args.FolderName, folder.ParentFolderID);
						syncData.Save(SyncData.SYNC_STORE);
					}
					else if (fType == -1) // Does not exist in sync table
					{
						SelreLix.Util.Logger.Debug("OnFolderRenamed: Folder EID does not exist in sync.db");
					}
				}
				// The OPML file is rewritten only when the service accepted a rename.
				if (subFound) WriteToOPML(); // If a subscription name (or subfolder) was changed, update OPML file
			}
			else
			{
				// just update the local subscriptions here.
				lock(siteList_)
				{
					for (int i=0; i < siteList_.Count; i++)
					{
						//Just change the folder name as it's currently set to auto with a private sub
						if ( ((Subscription)siteList_[i]).AutoFolderName && ((Subscription)siteList_[i]).LocalFolderEID == args.FolderEID)
						{
							try
							{
								((Subscription)siteList_[i]).AutoFolderName = false;
								((Subscription)siteList_[i]).FolderName = args.FolderName;
								((Subscription)siteList_[i]).LocalFolderEID = args.FolderEID;
								break;
							}
							catch
							{
								Logger.Log(Logger.Level.ERROR, "SubscriptionFolderChangeFailed for NGOE - {0} to {1}", args.OldFolderName, args.FolderName);
								break;
							}	
						}
					}
				}
			}
		}
		#endregion UPDATE_FOLDERS_ONLINE

		#region FOLDER_SYNC
		/// <summary>
		/// Matches on LocalFolderEID alone, whether or not the feed uses an auto folder.
		/// </summary>
		public bool IsSubscriptionFolder(string folderEID)
		{
			bool retVal = false;
			
			foreach(Subscription s in siteList_)
			{ 
				if (s.LocalFolderEID.Equals(folderEID))
				{
					retVal = true;
					break;
				}
			}
			
			return retVal;
		}

		/// <summary>
		/// Saves the store before and after the walk from the root folder "0", so IDs assigned to
		/// newly created folders are stored.
		/// </summary>
		public void MergeFolderStructure(string storeID, string newsFolderEID)
		{
			syncData.Save(SyncData.SYNC_STORE);

			System.Collections.ArrayList folderIDsProcessed = new ArrayList(); 

			CompareFoldersForNGOSID("0", storeID, newsFolderEID, folderIDsProcessed);

			syncData.Save(SyncData.SYNC_STORE); // since newly created folders will need id's
		}

		/// <summary>
		/// At each level, folder names in both the local and online children link the local EID to
		/// the online ID, local-only names are created online, and the walk descends into every
		/// linked or created online ID once. Online-only folders are not descended into; a failure
		/// at a level is logged and the walk continues elsewhere.
		/// </summary>
		public void CompareFoldersForNGOSID(string ngosParentID, string storeID, string newsFolderEID, System.Collections.ArrayList folderIDsProcessed)
		{
			try
			{
            
				System.Collections.Hashtable localHash = new Hashtable(); 
				System.Collections.Hashtable remoteHash = new Hashtable(); 

				System.Collections.ArrayList processedLocal = new System.Collections.ArrayList(); 
				System.Collections.ArrayList processedRemote = new System.Collections.ArrayList();

				// Both are keyed by folder name, for children of ngosParentID: localHash maps a
				// local-only folder to its EID, and remoteHash an online folder to its ID.
				syncData.folderSyncData.GetChildrenForNGOSID(ngosParentID, localHash, remoteHash); 

				foreach(System.Collections.DictionaryEntry de in localHash)
				{
					string folderName   = (string)de.Key;
					string folderID = (string)remoteHash[folderName];

					if (folderID != null)
					{
						syncData.folderSyncData.SetParentIDs(folderID, (string)de.Value);
						int fType = syncData.folderSyncData.GetFolderTypeFromEid((string)de.Value);
						syncData.folderSyncData.SetFolderId(folderID, fType, (string)de.Value);

						processedLocal.Add(folderName); 
						remoteHash.Remove(folderName); 
						processedRemote.Add(folderID); 
						Logger.Log(Logger.Level.DEBUG, "Folder exists in both places: {0}", folderName);
					}					
				}

				// Removed after the loop because removing from a Hashtable while enumerating it
				// throws.
				foreach(string folderName in processedLocal)
				{
					localHash.Remove(folderName); 
				}

				foreach(System.Collections.DictionaryEntry de in localHash)
				{
					// Create the folder online...
					try
					{
						int fType = syncData.folderSyncData.GetFolderTypeFromEid((string)de.Value);
						string folderName = syncData.folderSyncData.GetFolderNameFromEid((string)de.Value, fType);


						// int.Parse expects a numeric parent ID; a failure is logged per folder
						// and the others continue.
						int id = WebServiceManager.GetOrCreateFolder(folderName, int.Parse(ngosParentID), FolderInfo.FolderType.NewsFolder);
						syncData.folderSyncData.SetParentIDs(id.ToString(), (string)de.Value);
						syncData.folderSyncData.SetFolderId(id.ToString(), fType, (string)de.Value);

					
						processedRemote.Add(id.ToString()); 
						Logger.Log(Logger.Level.DEBUG, "Folder created online: {0}", (string)de.Key);
					}
					catch(Exception ex)
					{
						Logger.Log(Logger.Level.WARN, "CompareFoldersForNGOSID - Could not create online folder {0} with parent ID {1}: {2}", de.Value, ngosParentID, ex); 
					}
				}

				foreach(string folderID in processedRemote)
				{
					// See if we need to recurse
					if (!folderIDsProcessed.Contains(folderID))
					{
						folderIDsProcessed.Add(folderID); 
						// need to descend into the next level and create/move EIDs
						CompareFoldersForNGOSID(folderID, storeID, newsFolderEID, folderIDsProcessed);
					}
				}
			}
			catch(Exception e)
			{
				Logger.Log(Logger.Level.WARN, "CompareFoldersForNGOSID - Exception {0}", e);
			}
		}

		/// <summary>
		/// Manual-folder feeds are matched to a web folder by name and take its EID and numeric ID,
		/// and that folder's type is set to 2; auto-folder feeds are matched to a subscription
		/// folder by their title. The store is saved at the end.
		/// </summary>
		public void MatchSubscriptionsToFolders()
		{
			string folder_ID = "";
			
			foreach (Subscription sub in siteList_)
			{
				if ( !sub.AutoFolderName )  //either a local sub or subscription with manual assign folder
				{
					folder_ID = syncData.folderSyncData.GetWebFolderIdByName(sub.FolderName);
					if (folder_ID != "")
					{
						InboxFolderInfo folder = syncData.folderSyncData.GetWebFolderById(folder_ID);
						sub.LocalFolderEID = folder.FolderEID;
						try
						{
							sub.FolderId = int.Parse(folder_ID);
						}
						catch
						{
							SelreLix.Util.Logger.Warn("MatchSubscriptionsToFolders - Subscription is not AutoFolder and FolderID is not an integer: {0}", folder_ID);
						}

						folder.FolderType = 2;
					}

				}
				else  // online ng autoFolder (Subscription has not been assign to a folder yet)
				{
					folder_ID=syncData.folderSyncData.GetSubFolderIdByName(sub.title);

					if (folder_ID != "")
					{
						sub.LocalFolderEID = syncData.folderSyncData.GetSubFolderById(folder_ID).FolderEID;
					}
				}
			}

			syncData.Save(SyncData.SYNC_STORE);
		}

		/// <summary>
		/// Only news-type folders are looked up; a non-numeric folder ID is passed on as -1, and an
		/// unknown EID does nothing.
		/// </summary>
		public void MoveSubToNewWebFolder(Subscription s, string folderEID)
		{
			InboxFolderInfo info = syncData.folderSyncData.GetFolderByEid(folderEID, EFolderType.NewsFolderType);
			if (info != null)
			{
				int folderID = -1;

				
				try
				{
					folderID = int.Parse(info.FolderID);
				}
				catch
				{
					//We don't care why it wasn't an integer in this method, we just know the feed is an online feed so it won't be able to be moved
				}

				MoveSubToNewWebFolder(s, folderID);
			}
		}

		/// <summary>
		/// Service failures are logged as warnings and not shown to the user.
		/// </summary>
		public void MoveSubToNewWebFolder(Subscription s, int folderId)
		{
			try
			{
				WebServiceManager.SubscriptionMoved(s, folderId);
			}
			catch(Exception e)
			{
				Logger.Log(Logger.Level.WARN, "MoveSubToNewWebFolder - Could not move subscription {0} to folder {1}: {2}", s.title, folderId, e);
			}
		}

		public void ClearFolderMergeData()
		{
		}

		/// <summary>
		/// Any listed EID that no manual-folder feed uses has its web folder set back to
		/// NewsFolderType.
		/// </summary>
		public void ResetManualFoldersToNormal(System.Collections.ArrayList manualFolderEIDs)
		{
			foreach (String manualFolderEID in manualFolderEIDs)
			{
				bool foundInSubList = false;
				foreach (Subscription sub in siteList_)
				{
					if ( !sub.AutoFolderName && sub.LocalFolderEID.Equals(manualFolderEID) )
					{
						foundInSubList = true;
						break;
					}
				}

				if (!foundInSubList)
				{
					InboxFolderInfo fi = syncData.folderSyncData.GetWebFolderByEid(manualFolderEID);
					if (fi != null)
						fi.FolderType = EFolderType.NewsFolderType;
				}
			}
		}

		/// <summary>
		/// Returns null when no feed has the Id.
		/// </summary>
		public String GetSubscriptionNameByID(int feedId)
		{
			String title = null;

			foreach(Subscription sub in siteList_)
			{
				if(sub.Id == feedId)
				{
					title = sub.title;
					break;					
				}
			}

			return title;
		}
	#endregion FOLDER_SYNC
	#endregion FOLDER_HANDLING
	#endregion INTERNAL_METHODS
	}
}
