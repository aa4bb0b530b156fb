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
					try { inboxSubs.ReadSynchronize(); }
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
		public string AddSubscription(string url)
		{
			ShowAddSubscriptions(RssUtils.GetFeedInfo(url));
			return url;
		}

		public string AddSubscription2(string feedUrl, bool defaultCredentials, bool NGOSCredentials,
			string user, string password, string domain, ref int statusCode)
		{
			FindFeedsService.FeedInfo info = RssUtils.GetFeedInfo(feedUrl);
			ShowAddSubscriptions(info);
			return feedUrl;
		}

		public string RenderSummary(string entryId, string storeId, ref string summary, ref string stylesheetName)
		{
			return RenderSummaryForFolder(entryId, storeId, "");
		}

		public string RenderSummaryForFolder(string entryId, string storeId, string prefix)
		{
			ArrayList folders = new ArrayList();
			folders.Add(entryId);
			StringBuilder sb = new StringBuilder(prefix);
			foreach (Aggregator.PostSyncRecord row in inboxSubs.GetUnreadForRender(DateTime.MinValue, folders))
				sb.Append(row.ToString());
			return sb.ToString();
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

		public string RenderRelatedLinks(string entryId, string storeId)
		{
			return "";
		}

		public void ShowFeedWizard()
		{
			ShowAddSubscriptions();
		}

		public void MarkPostRead(string storeId, string entryId)
		{
			postManager.MarkPostRead(storeId, entryId, true);
		}

		public void DeletePost(string storeId, string entryId)
		{
			postManager.DeletePost(storeId, entryId);
		}

		public void SyncReadStates()
		{
			inboxSubs.ReadSynchronize();
		}

		public void GetNews()
		{
			UpdateAllFeeds();
		}

		public void ClipPost(string entryId, string storeId)
		{
			using (Dialogs.DialogPickClippingFolder dialog = new Dialogs.DialogPickClippingFolder(postManager.ClipFolder))
				dialog.ShowDialog();
		}
		#endregion
	}
}
