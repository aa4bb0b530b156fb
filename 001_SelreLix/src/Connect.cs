using System;
using System.Threading;
using System.Collections;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;
using SelreLix.OutlookWrappers;
using SelreLix.Util;
using Microsoft.Office.Interop.Outlook;
using SelreLix.Alerts;
using ThreadTimer = System.Threading.Timer;

namespace SelreLix {
	public class PostItemAttachment {
		public string Filename;
		public string DisplayName;
		public PostItemAttachment(string filename, string displayName) {
			Filename = filename;
			DisplayName = displayName;
		}
	}
	/// <summary>
	/// One custom property for a post: its name, its Outlook property type and the value to store.
	/// </summary>
	public class PostItemCustomField {
		public string FieldName;
		public OlUserPropertyType PropType;
		public object Data;
		public PostItemCustomField(string fieldName, OlUserPropertyType propType, object data) {
			FieldName = fieldName;
			PropType = propType;
			Data = data;
		}

		/// <summary>
		/// Two fields are equal when name and type match; Data is ignored, so fields with different
		/// values still count as duplicates. FieldName must not be null here or in GetHashCode.
		/// </summary>
		public override bool Equals(object obj) {
			PostItemCustomField other = obj as PostItemCustomField;
			if (other == null) return false;
			return FieldName.Equals(other.FieldName) && (PropType == other.PropType); 
		}

		/// <summary>
		/// Uses the same two members as Equals, so equal fields hash alike.
		/// </summary>
		public override int GetHashCode() {
			return FieldName.GetHashCode() ^ PropType.GetHashCode();
		}
	}
	/// <summary>
	/// Container to tunnel information about a post to 
	/// be added to the Outlook folder.
	/// </summary>
	public class PostItemInfo {
		public string Title;
		public string Description;
		public string FeedName;
		public DateTime PubDate;
		public string Author;
		public string Categories;
		public string FromAddr;
		public string Conversation;
		public int ExtMessageId;
		public string Link;
		public string Id;
		public bool CreatePost;
		public bool IsRead;
		public int FlagState;
		public string EntryID;
		public bool HasPodcast;
		public bool DownloadPodcast;
		public bool ClipPodcast;
		public string PodcastLink;
		public string GuidHash;
		public string XmlUrlHash;

		public PostItemAttachment[] Attachments;
		public PostItemCustomField[] CustomFields;
		public bool IsHtml;
		public PostItemInfo(string title, string description,
		                    string feedName, DateTime pubDate,
		                    string author, string categories,
		                    string fromAddr, string conversation,
		                    int extensionMsgId, string link,
		                    string id, bool createPost, bool isRead, 
			PostItemAttachment[] attachments, PostItemCustomField[] customFields,
		                    bool hasPodcast, bool downloadPodcast, bool clipPodcast, string podcastLink,
		                    string postGuid, string xmlUrlHash,
		                    int flagState, bool isHtml) {
			Title = title;
			Description = description;
			FeedName = feedName;
			PubDate = pubDate;
			Author = author;
			Categories = categories;
			FromAddr = fromAddr;
			Conversation = conversation;
			ExtMessageId = extensionMsgId;
			Link = link;
			CreatePost = createPost;
			Attachments = attachments;
			CustomFields = customFields;
			Id = id;
			IsRead = isRead;
			HasPodcast = hasPodcast;
			DownloadPodcast = downloadPodcast;
			ClipPodcast = clipPodcast;
			PodcastLink = podcastLink;
			GuidHash = postGuid;
			XmlUrlHash = xmlUrlHash;
			FlagState = flagState;
			IsHtml = isHtml;
		}
	}
	
	public class PostManagerFastAddException: ApplicationException {
		public PostManagerFastAddException():base() {}
	}

	/// <summary>
	/// Runs the periodic update check on a thread-pool timer for the given Connect object.
	/// </summary>
	public class GUIScheduler: IDisposable {
		ThreadTimer timer;
		Connect connectObj;
		public GUIScheduler(Connect connectObj) {
			this.connectObj = connectObj;
		}

		~GUIScheduler() {
			Dispose(false);
		}

		/// <summary>
		/// Stops further timer firings before releasing the timer. A callback already running may
		/// still finish.
		/// </summary>
		public void Dispose() {
			if (timer != null)
				timer.Change(Timeout.Infinite, Timeout.Infinite);
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The timer is touched only when disposing is true, because from the finalizer it may
		/// already have been finalized.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing && timer != null) {
				timer.Dispose();
			}
		}

		public void Init() {

			Util.Logger.Log(Util.Logger.Level.DEBUG, "GUIScheduler.Init called");

			TimerCallback callback = new TimerCallback(OnTimer);
			// First tick 30 s after Init, then every 1,200,000 ms (20 minutes).
			timer = new ThreadTimer(callback, null, 30000, 1200000);
		}

		/// <summary>
		/// Runs on a thread-pool thread, not on the UI thread.
		/// </summary>
		private void OnTimer(Object state) {
			Util.Logger.Log(Util.Logger.Level.DEBUG, "GUIScheduler.OnTimer called");

			// If the stored date is missing or fails to parse, this minimum value stays, so the
			// elapsed time is huge and the check runs.
			DateTime lastCheckDate = DateTime.MinValue.ToUniversalTime(); /* Make sure we check if we didn't have a last checked date */ 
			try {
				lastCheckDate = DateTime.Parse(ConfigInfo.LastCheckDate);
			} catch { }

			TimeSpan timeSinceLastAutoCheck = DateTime.UtcNow - lastCheckDate;
			Util.Logger.Log(Util.Logger.Level.DEBUG, "{0} hours elapsed since last activation", timeSinceLastAutoCheck.TotalHours);

			// Checks only when more than 24 hours have passed, auto-check is enabled, and the
			// installation type is not "NGES". Between checks the 20-minute ticks do nothing.
			if ((timeSinceLastAutoCheck.TotalHours > 24) && ConfigInfo.AutoCheckForUpdates && ConfigInfo.InstallationType != InstallType.NGES) {
				CheckForUpdates();
			}
		}

		/// <summary>
		/// Asks the service; a newer version raises the update-available alert with its link. Also
		/// run by the menu's Check for Updates.
		/// </summary>
		internal bool CheckForUpdates() {
			string updateVersion = "";
			string updateMessage = "";

			if (WebServiceManager.CheckForUpdates(out updateVersion, out updateMessage) == true) {
				GlobalizedObject localizer = new GlobalizedObject();
				// The description is formatted with the new version.
				connectObj.NGAlerts.CreateNewAlert(NGAlertType.UpdateAvailable, NGAlertIcon.infoIcon, localizer._S("UpdatesAvailableDescription", updateVersion),localizer._S("UpdatesAvailableMessage"),
					DateTime.Now, updateMessage, null, null, null, false);
				
				Connect.SyncForm.ShowAlertsIcon(true);
				return true;
			}
			return false;
		}

	}
}

namespace SelreLix
{
	/// <summary>
	/// The add-in class the host creates: wires the stores, folders, retrieval and toolbars at start and
	/// saves them at shut-down; also the scripting interface of the news pages.
	/// </summary>
	[ComVisible(true)]
	[Guid("5C1E6B0A-3E3B-4C1C-9D3E-2B7A9F0C4D11")]
	[ProgId("SelreLix.Connect")]
	[ClassInterface(ClassInterfaceType.None)]
	public class Connect : Extensibility.IDTExtensibility2, IGarbeBex
	{
		internal static Dialogs.SearchDialog SyncForm;
		public FolderMonitor folderMonitor;
		public PostManager postManager;

		private Outlook.Application application;
		private NGAlerts ngAlerts;
		private MapiHelp.Class1 mapiHelp;
		private Aggregator.SubscriptionManager inboxSubs;
		private Aggregator.SyncData syncData;
		private NewsProcessor newsProcessor;
		private GUIScheduler scheduler;
		private System.Windows.Forms.Timer retrieveTimer;
		private int minutesSinceRetrieve;
		private ArrayList explorers = new ArrayList();
		private ArrayList inspectors = new ArrayList();
		private Outlook.Explorers olExplorers;
		private Outlook.Inspectors olInspectors;

		public NGAlerts NGAlerts
		{
			get { return ngAlerts; }
		}

		public Aggregator.SubscriptionManager InboxSubs
		{
			get { return inboxSubs; }
		}

		public MapiHelp.Class1 GetMapiHelp()
		{
			return mapiHelp;
		}

		#region IDTExtensibility2
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			this.application = (Outlook.Application)application;
			// As an Outlook COM add-in does: the news pages' script reaches this object through
			// Application.COMAddIns.Item("SelreLix.Connect").Object.
			((Microsoft.Office.Core.COMAddIn)addInInst).Object = this;
		}

		public void OnStartupComplete(ref Array custom)
		{
			try
			{
				Startup();
			}
			catch (System.Exception ex)
			{
				Logger.Error("Connect.OnStartupComplete", ex);
			}
		}

		private void Startup()
		{
			SilentInstallOptions silentOptions = null;
			if (NGClientConfigReader.ConfigFileExists && NGClientConfigReader.ConfigIsNewer)
				silentOptions = NGClientConfigReader.ReadConfigFile();

			ngAlerts = new NGAlerts();
			ngAlerts.LoadAlerts();
			mapiHelp = new MapiHelp.Class1();
			postManager = new PostManager(application, this);

			inboxSubs = Aggregator.SubscriptionManager.CreateFromInitFile();
			inboxSubs.SetConnect(this);
			syncData = new Aggregator.SyncData(inboxSubs);
			inboxSubs.SetSyncData(syncData);

			folderMonitor = new FolderMonitor(inboxSubs, syncData);
			folderMonitor.FolderMoved += new FolderEventHandler(inboxSubs.OnFolderMoved);
			folderMonitor.FolderCreated += new FolderAddEventHandler(inboxSubs.OnFolderCreated);
			folderMonitor.FolderDeleted += new FolderEventHandler(inboxSubs.OnFolderDeleted);
			folderMonitor.FolderRenamed += new FolderEventHandler(inboxSubs.OnFolderRenamed);
			folderMonitor.FolderInfoChanged += new FolderInfoChangedEventHandler(inboxSubs.OnFolderInfoChanged);

			if (!postManager.Init(folderMonitor, syncData, inboxSubs))
			{
				if (ConfigInfo.ShowWelcomeWizard)
				{
					using (WizardWelcome.WizardFormWelcome welcome = new WizardWelcome.WizardFormWelcome(inboxSubs))
						welcome.ShowDialog();
				}
				CreateStore(silentOptions);
				postManager.Init(folderMonitor, syncData, inboxSubs);
			}

			newsProcessor = new NewsProcessor(postManager, inboxSubs);

			SyncForm = new Dialogs.SearchDialog();
			SyncForm.InitGUIElements(this);

			olExplorers = application.Explorers;
			olExplorers.NewExplorer += new Outlook.ExplorersEvents_NewExplorerEventHandler(OnNewExplorer);
			olInspectors = application.Inspectors;
			olInspectors.NewInspector += new Outlook.InspectorsEvents_NewInspectorEventHandler(OnNewInspector);
			Outlook.Explorer active = application.ActiveExplorer();
			if (active != null)
				OnNewExplorer(active);

			scheduler = new GUIScheduler(this);
			scheduler.Init();

			retrieveTimer = new System.Windows.Forms.Timer();
			retrieveTimer.Tick += new EventHandler(OnRetrieveTimer);
			if (ConfigInfo.RetrieveAtStartup)
			{
				retrieveTimer.Interval = Math.Max(1, ConfigInfo.RetrieveStartupWait * 60000);
				minutesSinceRetrieve = -1;
			}
			else
				retrieveTimer.Interval = 60000;
			retrieveTimer.Start();
		}

		/// <summary>
		/// First run: the .pst store with the news and clippings folders (names from the admin file when it has them).
		/// </summary>
		private void CreateStore(SilentInstallOptions options)
		{
			string pst = ConfigInfo.DEFAULT_PST_LOCATION;
			string newsName = ConfigInfo.DEFAULT_NEWSFOLDERNAME, clipName = ConfigInfo.DEFAULT_CLIPFOLDERNAME;
			if (options != null)
			{
				if (!String.IsNullOrEmpty(options.PstPath)) pst = Path.Combine(options.PstPath, options.PstName);
				if (!String.IsNullOrEmpty(options.BaseNewsFolderName)) newsName = options.BaseNewsFolderName;
				if (!String.IsNullOrEmpty(options.BaseClipFolderName)) clipName = options.BaseClipFolderName;
			}
			Outlook.NameSpace ns = application.GetNamespace("MAPI");
			ns.AddStore(pst);
			Outlook.MAPIFolder root = ns.Folders[ns.Folders.Count];
			// Base folders chosen on the Welcome wizard's Configure Sync page are kept.
			if (postManager.NewsFolder == null)
				postManager.NewsFolder = FindOrAddFolder(root, newsName);
			if (postManager.ClipFolder == null)
				postManager.ClipFolder = FindOrAddFolder(root, clipName);
			ConfigInfo.ShowWelcomeWizard = false;
		}

		private static Outlook.MAPIFolder FindOrAddFolder(Outlook.MAPIFolder parent, string name)
		{
			foreach (Outlook.MAPIFolder f in parent.Folders)
				if (f.Name == name)
					return f;
			return parent.Folders.Add(name, Outlook.OlDefaultFolders.olFolderInbox);
		}

		private void OnRetrieveTimer(object sender, EventArgs e)
		{
			retrieveTimer.Interval = 60000;
			minutesSinceRetrieve++;
			if (!ConfigInfo.RetrieveWhenOffline && !postManager.IsOnline())
				return;
			if (minutesSinceRetrieve == 0)
				newsProcessor.StartRetrieve(RetrieveMode.All);
			else if (ConfigInfo.Interval > 0 && minutesSinceRetrieve >= ConfigInfo.Interval)
			{
				minutesSinceRetrieve = 0;
				newsProcessor.StartRetrieve(RetrieveMode.Global);
			}
			else
				newsProcessor.StartRetrieve(RetrieveMode.Interval);
		}

		private void OnNewExplorer(Outlook.Explorer explorer)
		{
			ExplorerWrapper wrapper = new ExplorerWrapper(this, explorer);
			wrapper.Closed += new EventHandler(OnExplorerClosed);
			explorers.Add(wrapper);
		}

		private void OnExplorerClosed(object sender, EventArgs e)
		{
			explorers.Remove(sender);
		}

		private void OnNewInspector(Outlook.Inspector inspector)
		{
			InspectorWrapper wrapper = new InspectorWrapper(this, inspector);
			wrapper.Closed += new EventHandler(OnInspectorClosed);
			inspectors.Add(wrapper);
		}

		private void OnInspectorClosed(object sender, EventArgs e)
		{
			inspectors.Remove(sender);
			((InspectorWrapper)sender).Dispose();
		}

		/// <summary>
		/// Passes a change of the sync state on to every toolbar.
		/// </summary>
		internal void OnSyncChanged()
		{
			foreach (ExplorerWrapper wrapper in explorers)
				wrapper.OnSyncChanged();
		}

		public void OnBeginShutdown(ref Array custom)
		{
			NewsProcessor.CancelRetrieveForShutdown();
			if (retrieveTimer != null)
				retrieveTimer.Stop();
		}

		public void OnDisconnection(Extensibility.ext_DisconnectMode removeMode, ref Array custom)
		{
			try
			{
				if (inboxSubs == null)
					return;
				if (ConfigInfo.UpdateNOGSOnShutdown && ConfigInfo.NGOSSyncSubscriptions)
				{
					try { postManager.SyncItemStates(inboxSubs.ReadSynchronize()); }
					catch (System.Exception ex) { Logger.Error("Connect: sync on close", ex); }
				}
				ngAlerts.SaveAlerts();
				inboxSubs.WriteToOPML();
				if (scheduler != null)
					scheduler.Dispose();
				foreach (ExplorerWrapper wrapper in explorers)
					wrapper.Dispose();
				explorers.Clear();
				foreach (InspectorWrapper wrapper in inspectors)
					wrapper.Dispose();
				inspectors.Clear();
				folderMonitor.Release();
				postManager.Dispose();
				if (SyncForm != null)
					SyncForm.Dispose();
				olExplorers.NewExplorer -= new Outlook.ExplorersEvents_NewExplorerEventHandler(OnNewExplorer);
				olInspectors.NewInspector -= new Outlook.InspectorsEvents_NewInspectorEventHandler(OnNewInspector);
			}
			catch (System.Exception ex)
			{
				Logger.Error("Connect.OnDisconnection", ex);
			}
		}

		public void OnAddInsUpdate(ref Array custom)
		{
		}
		#endregion

		#region Commands
		public void UpdateAllFeeds()
		{
			newsProcessor.StartRetrieve(RetrieveMode.All);
		}

		public void ShowAddSubscriptions(params FindFeedsService.FeedInfo[] feeds)
		{
			using (WizardAddSubscriptions.WizardFormAddSubscriptions wizard = new WizardAddSubscriptions.WizardFormAddSubscriptions(folderMonitor, inboxSubs, feeds))
				ShowAddSubscriptions(wizard);
		}

		/// <summary>Every opening of the Add Subscriptions wizard: "get the new feeds' posts now" retrieves them.</summary>
		internal void ShowAddSubscriptions(WizardAddSubscriptions.WizardFormAddSubscriptions wizard)
		{
			if (wizard.ShowDialog() == System.Windows.Forms.DialogResult.OK && wizard.StartDownload)
				newsProcessor.StartSpecificRetrieve((Aggregator.Subscription[])wizard.NewSubscriptions.ToArray(typeof(Aggregator.Subscription)));
		}

		internal bool CheckForUpdates()
		{
			return scheduler.CheckForUpdates();
		}

		/// <summary>
		/// Offered while nothing is synchronized: the Welcome wizard signs in to (or creates) the online
		/// account and merges the subscriptions with it.
		/// </summary>
		public void Synchronize()
		{
			using (WizardWelcome.WizardFormWelcome welcome = new WizardWelcome.WizardFormWelcome(inboxSubs))
				welcome.ShowDialog();
			OnSyncChanged();
			if (ConfigInfo.NGOSSyncSubscriptions)
				newsProcessor.StartRetrieve(RetrieveMode.All);
		}
		#endregion

		#region IGarbeBex
		/// <summary>
		/// Characters of a post's text that a news page summary shows.
		/// </summary>
		private const int NEWS_PAGE_EXCERPT_LENGTH = 300;

		public string AddSubscription(string url)
		{
			int statusCode = 0;
			return AddSubscription2(url, false, false, "", "", "", ref statusCode);
		}

		/// <summary>
		/// The feed is fetched with the credentials given (the default ones, the online account's, or
		/// user, password and domain) and statusCode is the Subscription.State that fetch left. A feed
		/// that loads and is not subscribed yet with them is added and its posts are retrieved; its
		/// title is returned, "" when nothing was added.
		/// </summary>
		public string AddSubscription2(string feedUrl, bool defaultCredentials, bool NGOSCredentials,
			string user, string password, string domain, ref int statusCode)
		{
			Aggregator.Subscription.CredentialMode mode = defaultCredentials ? Aggregator.Subscription.CredentialMode.Default
				: NGOSCredentials ? Aggregator.Subscription.CredentialMode.NGOS
				: user.Length > 0 ? Aggregator.Subscription.CredentialMode.Custom : Aggregator.Subscription.CredentialMode.None;
			Aggregator.Subscription sub = null;
			try
			{
				sub = Aggregator.Subscription.CreateSubscription(feedUrl, mode, user, password, domain);
				// Not checked against the posts seen, the parse keeps no document: only the status and the feed's title.
				sub.RetrieveAndParse(DateTime.Now, true, true, false, sub, false);
			}
			catch (System.Exception ex)
			{
				Logger.Error("Connect.AddSubscription2", ex);
			}
			statusCode = (int)(sub == null ? Aggregator.Subscription.State.Failed : sub.Status);
			if (statusCode != (int)Aggregator.Subscription.State.Succeeded || inboxSubs.duplicateSubscriptionURL(feedUrl, mode, user, password, domain))
				return "";
			inboxSubs.Add(sub);
			inboxSubs.WriteToOPML();
			newsProcessor.StartSpecificRetrieve(new Aggregator.Subscription[] { sub }, true, false);
			return sub.title;
		}

		/// <summary>
		/// The post through the stylesheet named (its feed's when none is), as posts are rendered when
		/// they are filed. The rendering is given back in summary and returned too, as a page's script
		/// gets only the return value.
		/// </summary>
		public string RenderSummary(string entryId, string storeId, ref string summary, ref string stylesheetName)
		{
			Outlook.PostItem post = (Outlook.PostItem)application.GetNamespace("MAPI").GetItemFromID(entryId, storeId);
			string transformPath = String.IsNullOrEmpty(stylesheetName)
				? TransformPathForFolder(((Outlook.MAPIFolder)post.Parent).EntryID) : RenderUtil.GetRootedTransformPath(stylesheetName);
			summary = RenderArticle(GetArticle(post, storeId, 2), transformPath);
			return summary;
		}

		/// <summary>
		/// The news page of a folder: its unread posts, or for the news folder those of every folder
		/// whose feeds are in the news page. Each folder shows its newest NewsPagePosts posts through
		/// its feed's stylesheet, as headlines, summaries or full posts (NewsPageExcerpts 0, 1, 2),
		/// each in a div of class ngpost whose id and storeid name the post, the folders by name after
		/// prefix; a sidebar lists them when NewsPageShowSidebar is set, and the hidden field
		/// ngAutoRefresh tells the page's script whether to refresh once all are read or deleted.
		/// </summary>
		public string RenderSummaryForFolder(string entryId, string storeId, string prefix)
		{
			ArrayList folderEIDs = new ArrayList();
			if (entryId == ConfigInfo.NewsFolderEntryID)
			{
				foreach (Aggregator.Subscription s in inboxSubs.GetCompleteSubscriptionList())
					if (s.IncludeInNewsPage && s.LocalFolderEID != null && !folderEIDs.Contains(s.LocalFolderEID))
						folderEIDs.Add(s.LocalFolderEID);
			}
			else
				folderEIDs.Add(entryId);

			Outlook.NameSpace ns = application.GetNamespace("MAPI");
			ArrayList folders = new ArrayList();
			foreach (string folderEID in folderEIDs)
			{
				ArrayList articles = new ArrayList();
				foreach (Aggregator.PostSyncRecord row in inboxSubs.GetUnreadForRender(DateTime.MinValue, new ArrayList(new string[] { folderEID })))
					articles.Add(GetArticle((Outlook.PostItem)ns.GetItemFromID(row.entryId, storeId), storeId, ConfigInfo.NewsPageExcerpts));
				if (articles.Count == 0)
					continue;
				articles.Sort(new ArticleInfoComparer());
				articles.Reverse();
				string transformPath = TransformPathForFolder(folderEID);
				StringBuilder posts = new StringBuilder();
				for (int i = 0; i < articles.Count && i < ConfigInfo.NewsPagePosts; i++)
				{
					ArticleInfo article = (ArticleInfo)articles[i];
					posts.AppendFormat("<div class=\"ngpost\" id=\"{0}\" storeid=\"{1}\">{2}</div>\n", article.EntryId, article.StoreId, RenderArticle(article, transformPath));
				}
				SummaryPageFolderInfo folder = new SummaryPageFolderInfo(ns.GetFolderFromID(folderEID, storeId).Name, posts.ToString());
				folder.FolderEID = folderEID;
				folders.Add(folder);
			}
			folders.Sort(new SummaryPageFolderInfoComparer());

			StringBuilder sb = new StringBuilder(prefix);
			if (ConfigInfo.NewsPageShowSidebar)
			{
				sb.Append("<div class=\"ngsidebar\">");
				foreach (SummaryPageFolderInfo folder in folders)
					sb.AppendFormat("<a href=\"#f{0}\">{1}</a><br>", folder.FolderEID, System.Web.HttpUtility.HtmlEncode(folder.FolderName));
				sb.Append("</div>\n");
			}
			foreach (SummaryPageFolderInfo folder in folders)
				sb.AppendFormat("<h2 class=\"ngfolder\" id=\"f{0}\">{1}</h2>\n{2}", folder.FolderEID, System.Web.HttpUtility.HtmlEncode(folder.FolderName), folder.RenderStr);
			sb.AppendFormat("<input type=\"hidden\" id=\"ngAutoRefresh\" value=\"{0}\">", ConfigInfo.AutoRefreshNewsPage);
			return sb.ToString();
		}

		/// <summary>
		/// A filed post's fields; its excerpt is empty for headlines (0), the start of its text for
		/// summaries (1) and the whole post for full posts (2).
		/// </summary>
		private ArticleInfo GetArticle(Outlook.PostItem post, string storeId, int excerpts)
		{
			string excerpt = "";
			if (excerpts == 2)
				excerpt = post.BodyFormat == Outlook.OlBodyFormat.olFormatHTML ? post.HTMLBody : System.Web.HttpUtility.HtmlEncode(post.Body);
			else if (excerpts == 1)
				excerpt = System.Web.HttpUtility.HtmlEncode(post.Body.Length > NEWS_PAGE_EXCERPT_LENGTH ? post.Body.Substring(0, NEWS_PAGE_EXCERPT_LENGTH) + "..." : post.Body);
			return new ArticleInfo(post.Subject, ((Outlook.MAPIFolder)post.Parent).FolderPath, Convert.ToString(PostManager.PostProperty(post, "FeedName")),
				Convert.ToDateTime(PostManager.PostProperty(post, "PublishDate")), post.EntryID, storeId, excerpt,
				Convert.ToString(PostManager.PostProperty(post, "PostLink")), Convert.ToString(PostManager.PostProperty(post, "PostAuthor")));
		}

		/// <summary>
		/// The article as an item, with its excerpt as the description, through RenderUtil.
		/// </summary>
		private static string RenderArticle(ArticleInfo article, string transformPath)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			System.Xml.XmlElement item = doc.CreateElement("item");
			item.AppendChild(doc.CreateElement("title")).InnerText = article.Subject;
			item.AppendChild(doc.CreateElement("link")).InnerText = article.Link;
			item.AppendChild(doc.CreateElement("author")).InnerText = article.Author;
			item.AppendChild(doc.CreateElement("date")).InnerText = RssUtils.GetDateTimeString(article.PublishDateTime);
			return RenderUtil.GetDescriptionFromXslTransform(item, transformPath, article.Link, article.Excerpt);
		}

		/// <summary>
		/// The stylesheet of the folder's first feed, the default one when no feed files there.
		/// </summary>
		private string TransformPathForFolder(string folderEID)
		{
			ArrayList subs = inboxSubs.GetSubsUsingEid(folderEID);
			return RenderUtil.GetTransformPathForSubscription(subs != null && subs.Count > 0 ? (Aggregator.Subscription)subs[0] : null);
		}

		/// <summary>
		/// The news page's options; Outlook 2007 runs the page's script from a store other than the
		/// default one only when its security policy allows it, so that is asked first.
		/// </summary>
		public void ShowOptions()
		{
			if (postManager.IsOutlook2007 && !ConfigInfo.OutlookSecurityNonDefaultStoreScript && ConfigInfo.ShowNewsPageWarning)
			{
				using (Dialogs.Questions.DialogAskOverrideOutlookSecurity question = new Dialogs.Questions.DialogAskOverrideOutlookSecurity())
				{
					question.ShowDialog();
					if (question.DontShowAgain)
						ConfigInfo.ShowNewsPageWarning = false;
				}
			}
			using (Dialogs.Options.DialogNewsPageOptions options = new Dialogs.Options.DialogNewsPageOptions(this))
				options.ShowDialog();
		}

		public void PostEntryToWeblog(string entryId, string storeId)
		{
			// Not disposed here: a post opened for editing lives on until its window closes.
			PostToWeblog post = new PostToWeblog(postManager, this);
			if (post.Init())
				post.PostThisItem(application.GetNamespace("MAPI").GetItemFromID(entryId, storeId));
		}

		/// <summary>
		/// Links to the posts of the online service's related feed for the post's link, the feed made
		/// and addressed as the smart-feed page makes its related feeds; "" when the service makes none
		/// or its call fails.
		/// </summary>
		public string RenderRelatedLinks(string entryId, string storeId)
		{
			Outlook.PostItem post = (Outlook.PostItem)application.GetNamespace("MAPI").GetItemFromID(entryId, storeId);
			int feedId = 0;
			try { feedId = WebServiceManager.CreateRelatedSearchFeed(Convert.ToString(PostManager.PostProperty(post, "PostLink"))); }
			catch (System.Exception ex) { Logger.Error("Connect.RenderRelatedLinks", ex); }
			if (feedId <= 0)
				return "";
			Aggregator.Subscription related = Aggregator.Subscription.CreateSubscription(
				WizardAddSubscriptions.wpAddSubscriptionNGSmartFeed.RelatedFeedUrl(feedId), Aggregator.Subscription.CredentialMode.NGOS, "", "", "");
			// The parse keeps a document only when the feed has posts.
			System.Xml.XmlDocument feed = related.RetrieveAndParse(DateTime.Now, true, true, true, related, false);
			StringBuilder sb = new StringBuilder();
			if (feed != null)
				foreach (System.Xml.XmlNode item in feed.SelectNodes("/channel/item"))
					sb.AppendFormat("<a href=\"{0}\">{1}</a><br>", System.Web.HttpUtility.HtmlAttributeEncode(item.SelectSingleNode("link").InnerText),
						System.Web.HttpUtility.HtmlEncode(item.SelectSingleNode("title").InnerText));
			return sb.ToString();
		}

		public void ShowFeedWizard()
		{
			ShowAddSubscriptions();
		}

		/// <summary>
		/// The post store records it too: the folder watch takes read states only from the Explorer's
		/// selection, and the news page renders what the post store holds unread.
		/// </summary>
		public void MarkPostRead(string storeId, string entryId)
		{
			postManager.MarkPostRead(storeId, entryId, true);
			inboxSubs.MarkEntryIDRead(entryId, true);
		}

		public void DeletePost(string storeId, string entryId)
		{
			postManager.DeletePost(storeId, entryId);
		}

		public void SyncReadStates()
		{
			ArrayList syncedStates = null;
			try { syncedStates = inboxSubs.ReadSynchronize(); }
			catch (System.Exception ex) { Logger.Error("Connect.SyncReadStates", ex); }
			SyncForm.SyncItemStates(syncedStates);
		}

		public void GetNews()
		{
			UpdateAllFeeds();
		}

		/// <summary>
		/// Copies the post into the clippings folder picked, as Copy to Folder does: the clippings
		/// folder's watch takes the copy up as a clipping, and it syncs with the others.
		/// </summary>
		public void ClipPost(string entryId, string storeId)
		{
			using (Dialogs.DialogPickClippingFolder dialog = new Dialogs.DialogPickClippingFolder(postManager.ClipFolder))
			{
				if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;
				Outlook.NameSpace ns = application.GetNamespace("MAPI");
				Outlook.PostItem copy = (Outlook.PostItem)((Outlook.PostItem)ns.GetItemFromID(entryId, storeId)).Copy();
				copy.Move(ns.GetFolderFromID(dialog.SelectedFolderEntryId, dialog.SelectedFolderStoreId));
				ConfigInfo.LastSelectedClipFolderEID = dialog.SelectedFolderEntryId;
				ConfigInfo.LastSelectedClipFolderSID = dialog.SelectedFolderStoreId;
			}
		}
		#endregion
	}
}
