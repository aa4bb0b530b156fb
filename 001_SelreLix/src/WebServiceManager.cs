using System;
using System.Collections;
using System.Net;
using System.Web.Services.Protocols;
using System.Xml;

using SelreLix.Aggregator;
using GarbeBex.RestApiLibrary.AccountManagmentWebService;

namespace SelreLix
{
	/// <summary>
	/// The add-in's one way to the online service. Each call builds its proxy on the address
	/// ConfigInfo.NGOSBaseURL gives, with the user's credentials; the proxies carry the
	/// ClientInfoHeader themselves. Failures are thrown to the caller.
	/// </summary>
	public static class WebServiceManager
	{
		#region PROXIES
		private static T Prepare<T>(T proxy) where T : SoapHttpClientProtocol
		{
			return Prepare(proxy, ConfigInfo.NGOSUsername, ConfigInfo.NGOSPassword);
		}

		/// <summary>
		/// The proxy's default address keeps its path; scheme, host, port and base path are
		/// NGOSBaseURL's. A null user sends no credentials (a new account has none yet).
		/// </summary>
		private static T Prepare<T>(T proxy, string user, string password) where T : SoapHttpClientProtocol
		{
			proxy.Url = ConfigInfo.NGOSBaseURL.TrimEnd('/') + new Uri(proxy.Url).PathAndQuery;
			if (ConfigInfo.UseLoginCredentials)
			{
				proxy.Credentials = CredentialCache.DefaultCredentials;
			}
			else if (user != null)
			{
				CredentialCache credentials = new CredentialCache();
				credentials.Add(new Uri(proxy.Url), ConfigInfo.AuthenticationMethod, new NetworkCredential(user, password, ConfigInfo.DefaultDomainName));
				proxy.Credentials = credentials;
			}
			return proxy;
		}

		private static SubscriptionService.SubscriptionSvc Subscriptions()
		{
			return Prepare(new SubscriptionService.SubscriptionSvc());
		}

		private static FolderService.FolderSvc Folders()
		{
			return Prepare(new FolderService.FolderSvc());
		}

		private static PostService.PostSvc Posts()
		{
			return Prepare(new PostService.PostSvc());
		}

		private static LocationService.LocationSvc Locations()
		{
			return Prepare(new LocationService.LocationSvc());
		}

		/// <summary>
		/// An element result is the element itself or, by SOAP stack, its &lt;...Result&gt;
		/// wrapper. The OPML is returned as the root of a document of its own, so absolute paths
		/// and OwnerDocument work on it.
		/// </summary>
		private static XmlElement Opml(XmlNode result)
		{
			if (result == null)
				return null;
			XmlNode opml = result.LocalName == "opml" ? result : result.SelectSingleNode("*[local-name()='opml']");
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.ImportNode(opml, true));
			return doc.DocumentElement;
		}

		/// <summary>
		/// A copy of the outline without the private feeds, which never leave this machine.
		/// </summary>
		private static XmlElement PublicOutlines(XmlDocument outline)
		{
			XmlDocument copy = (XmlDocument)outline.CloneNode(true);
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(copy.NameTable);
			nsmgr.AddNamespace("ng", ConfigInfo.NG_OPML_URL);
			ArrayList privateOutlines = new ArrayList();
			foreach (XmlNode node in copy.SelectNodes("//outline[translate(@ng:private,'TRUE','true')='true']", nsmgr))
				privateOutlines.Add(node);
			foreach (XmlNode node in privateOutlines)
				node.ParentNode.RemoveChild(node);
			return copy.DocumentElement;
		}

		private static bool Synced(Subscription s)
		{
			return ConfigInfo.NGOSSyncSubscriptions && !s.IsPrivate;
		}
		#endregion PROXIES

		#region PRODUCT_AND_ACCOUNT
		/// <summary>
		/// The service answers "" when this version is current, else "version|page URL".
		/// </summary>
		public static bool CheckForUpdates(out string version, out string message)
		{
			version = "";
			message = "";
			string result;
			try
			{
				result = Prepare(new ClientProductInfoService.ClientProductInfo()).CheckForUpdates(ConfigInfo.PRODUCT_NAME, ConfigInfo.VersionNameWithoutBuild, ConfigInfo.CheckForBetaReleases.ToString());
			}
			catch (Exception ex)
			{
				// the daily check runs on a timer thread, where a failure has no one to go to
				Util.Logger.Error("WebServiceManager.CheckForUpdates", ex);
				return false;
			}
			ConfigInfo.LastCheckDate = DateTime.UtcNow.ToString("s");
			if (result == null || result.Length == 0)
				return false;

			int bar = result.IndexOf('|');
			version = bar < 0 ? result : result.Substring(0, bar);
			message = bar < 0 ? "" : result.Substring(bar + 1);
			return true;
		}

		public static FindFeedsService.FeedInfo[] SearchForFeeds(string searchTerms)
		{
			return Prepare(new FindFeedsService.FindFeeds()).SearchForFeeds(searchTerms);
		}

		public static UserAccount CreateUserAccount(string firstName, string lastName, string userName, string password, string emailAddress, bool allowEmailNews)
		{
			return Prepare(new AccountManagment(), null, null).CreateUserAccount(firstName, lastName, userName, password, emailAddress, allowEmailNews);
		}

		public static void UpdateUserAccount(UserAccount account, string userName, string password)
		{
			Prepare(new AccountManagment(), userName, password).UpdateUserAccount(account);
		}

		/// <summary>
		/// Also the credentials check: bad credentials come back as a WebException with 401.
		/// </summary>
		public static string[] GetLocations()
		{
			return Locations().GetLocations();
		}

		/// <summary>
		/// The service gives the id of the user's location of that name, making it if needed.
		/// </summary>
		public static void ConfigureLocation(string locationName)
		{
			ConfigInfo.LocationID = Locations().CreateLocation(locationName);
		}

		public static void AddSubscriptionToLocation(int feedId)
		{
			Locations().AddSubscription(ConfigInfo.LocationID, feedId);
		}

		public static void RemoveSubscriptionFromLocation(int feedId)
		{
			if (ConfigInfo.NGOSSyncSubscriptions)
				Locations().RemoveSubscription(ConfigInfo.LocationID, feedId);
		}

		/// <summary>
		/// The new smart feed's id; 0 or less when the account's limit is reached.
		/// </summary>
		public static int CreateKeywordSearchFeed(string keyword)
		{
			return Prepare(new KeywordService.KeywordSvc()).AddFeed(keyword);
		}

		public static int CreateRelatedSearchFeed(string url)
		{
			return Prepare(new KeywordService.KeywordSvc()).AddRelatedFeed(url);
		}
		#endregion PRODUCT_AND_ACCOUNT

		#region SUBSCRIPTIONS
		public static void SubscriptionAdded(Subscription s)
		{
			SubscriptionAdded(s, true);
		}

		/// <summary>
		/// Sends the feed's outline; the service's outline back gives it its id, sync URL and
		/// folder. A feed already in the account faults with APIErrorCodes.SUBSCRIPTION_ALREADY_EXISTS.
		/// </summary>
		public static void SubscriptionAdded(Subscription s, bool flushCache)
		{
			if (!Synced(s))
				return;

			XmlNode added = Subscriptions().AddSubscription(s.GetOPMLNode(new XmlDocument()), flushCache);
			if (added != null && added.LocalName != "outline")
				added = added.SelectSingleNode("*[local-name()='outline']");
			if (added == null)
				return;

			XmlNodeReader reader = new XmlNodeReader(added);
			reader.Read();
			Subscription fromServer = Subscription.CreateFromOPML(ref reader, false);
			if (fromServer != null)
				s.CopyServerProperties(fromServer);
		}

		public static void SubscriptionDeleted(Subscription s, bool flushCache)
		{
			if (Synced(s))
				Subscriptions().DeleteSubscriptions(new int[] { s.Id }, flushCache);
		}

		public static void DeleteSubscriptions(ArrayList subs)
		{
			DeleteSubscriptions(subs, true);
		}

		/// <summary>
		/// Deletes each subscription given from the account, private or not: the settings dialog
		/// turns its subscriptions private before it deletes them online.
		/// </summary>
		public static void DeleteSubscriptions(ArrayList subs, bool flushCache)
		{
			ArrayList ids = new ArrayList();
			foreach (Subscription s in subs)
				ids.Add(s.Id);
			if (ids.Count > 0 && ConfigInfo.NGOSSyncSubscriptions)
				Subscriptions().DeleteSubscriptions((int[])ids.ToArray(typeof(int)), flushCache);
		}

		public static void SubscriptionMoved(Subscription s, int folderId)
		{
			if (Synced(s))
				Subscriptions().MoveSubscription(s.Id, folderId);
		}

		public static void SubscriptionRenamed(Subscription s)
		{
			if (Synced(s))
				Subscriptions().RenameSubscription(s.Id, s.title);
		}

		/// <summary>
		/// Reads the account's list (with its new ng:token) into the manager; false when nothing
		/// was read.
		/// </summary>
		public static bool DoReadSync(SubscriptionManager manager, string syncToken)
		{
			XmlElement opml = Opml(Subscriptions().GetSubscriptions(syncToken == null ? "" : syncToken));
			return opml != null && manager.ReadFromOPML(opml);
		}

		public static void ImportSync(XmlDocument newSubs, SubscriptionManager manager)
		{
			manager.ReadFromOPML(Opml(Subscriptions().MergeSubscriptions(PublicOutlines(newSubs))));
		}

		public static void ManualSync(ManualSyncMode mode, SubscriptionManager manager)
		{
			SubscriptionService.SubscriptionSvc svc = Subscriptions();
			XmlNode result;
			if (mode == ManualSyncMode.ReplaceLocalWithOnline)
				result = svc.GetSubscriptions("");
			else if (mode == ManualSyncMode.ReplaceOnlineWithLocal)
				result = svc.ReplaceSubscriptions(PublicOutlines(manager.GetOutline()));
			else
				result = svc.MergeSubscriptions(PublicOutlines(manager.GetOutline()));
			manager.ReadFromOPML(Opml(result));
		}

		public static XmlNode MergeSubscriptions(XmlDocument syncDoc)
		{
			return Opml(Subscriptions().MergeSubscriptions(syncDoc.DocumentElement));
		}

		/// <summary>
		/// Starts the merge on the service; the handle is polled with GetAsyncStatus.
		/// </summary>
		public static int MergeSubscriptionsAsyc(XmlElement opml, int folderId)
		{
			return Subscriptions().MergeSubscriptionsAsync(opml, folderId);
		}

		/// <summary>
		/// "SUCCESS", "FAIL" or any other text while the job runs.
		/// </summary>
		public static string GetAsyncStatus(int handle)
		{
			return Prepare(new AsyncResultService.AsyncResultSvc()).GetStatus(handle);
		}

		/// <summary>
		/// Holds an ng:Result element whose text is the merged OPML.
		/// </summary>
		public static XmlElement GetAsyncResults(int handle)
		{
			return (XmlElement)Prepare(new AsyncResultService.AsyncResultSvc()).GetResults(handle);
		}

		public static XmlElement GetGlobalSubscriptionList()
		{
			return Opml(Subscriptions().GetGlobalSubscriptionList());
		}
		#endregion SUBSCRIPTIONS

		#region FOLDERS_AND_CLIPPINGS
		/// <summary>
		/// OPML whose outlines ng:id MYF and MYC hold the feed and the clippings folder trees.
		/// </summary>
		public static XmlNode GetOnlineFolders()
		{
			return Opml(Folders().GetFolders());
		}

		public static int GetOrCreateFolder(string name, int parentId, FolderInfo.FolderType folderType)
		{
			return Folders().GetOrCreateFolder(name, parentId, (int)folderType);
		}

		public static void FolderDeleted(int folderId)
		{
			Folders().DeleteFolder(folderId);
		}

		public static void FolderMoved(int folderId, int parentId)
		{
			Folders().MoveFolder(folderId, parentId);
		}

		public static void FolderRenamed(int folderId, string name)
		{
			Folders().RenameFolder(folderId, name);
		}

		/// <summary>
		/// Shares or unshares a clippings folder; the folder's feed URL comes back.
		/// </summary>
		public static string SetClippingFolderPublic(bool isPublic, string folderId)
		{
			return Folders().SetClippingsFolderPublic(int.Parse(folderId), isPublic);
		}

		/// <summary>
		/// The clippings changed since the token, with the new token in channel.token.
		/// </summary>
		public static FolderService.rss GetClippings(string syncToken)
		{
			return Folders().GetClippingsFolderContentsv2(syncToken);
		}

		public static void ClipPosts(PostService.ClippedPost[] posts)
		{
			Posts().ClipPosts(posts);
		}

		public static void UnclipPosts(string[] postIds)
		{
			Posts().UnClipPosts(postIds);
		}

		/// <summary>
		/// Sends the changed read/flag states and user actions; the service's states of the same
		/// posts come back.
		/// </summary>
		public static PostService.FeedMetadata[] UpdatePostMetaData(string syncToken, PostService.FeedMetadata[] feeds)
		{
			return Posts().UpdatePostMetadatav2(syncToken, feeds);
		}

		public static void SetItemsState(string[] readPostIds, string[] deletedPostIds, string[] unreadPostIds)
		{
			Posts().SetState(readPostIds, deletedPostIds, unreadPostIds);
		}
		#endregion FOLDERS_AND_CLIPPINGS
	}
}
