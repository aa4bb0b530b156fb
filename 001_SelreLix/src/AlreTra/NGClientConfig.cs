/*
 * Holds one client configuration as typed fields, and moves it to and from an XML file whose root
 * element is NGClientConfig. Load reads each setting through an XPath constant and falls back to a
 * DEFAULT_ value when the element is missing; bool and int readers also fall back on text they
 * cannot parse. Save writes every setting back as an element preceded by its explanatory XML
 * comment, using the last step of the same XPath constant as the element name, so one path
 * constant ties reading and writing together. Three include flags, set by Load from whether a
 * section element exists, decide which client-specific sections Save emits.
 */
using System;
using System.Xml;
using System.IO;
using AlreTra;

namespace AlreTra
{
	/// <summary>
	/// A new instance starts with every setting at its DEFAULT_ value and with all three include
	/// flags false, so Save on a fresh instance writes only the common elements and an empty
	/// ClientSpecificSettings element. Load replaces every field, and a failed Load leaves the
	/// fields untouched because the file is parsed before any field is assigned.
	/// </summary>
	public class NGClientConfig
	{
		#region defaults
		/// <summary>
		/// Used by the constructor and as the Load fallback when InstallationType is absent. Load
		/// accepts any text for this element; nothing compares it with the values listed in
		/// InstallationTypeComment.
		/// </summary>
		public static readonly string DEFAULT_INSTALL_TYPE = "NGOS";
		/// <summary>
		/// As with the install type, Load keeps whatever text the AuthenticationMethod element
		/// holds; the listed values in AuthenticationMethodComment are not checked here.
		/// </summary>
		public static readonly string DEFAULT_AUTH_METHOD = "NTLM";
		/// <summary>
		/// The fallback applies only when the BaseServicesUrl element is missing; an element that
		/// is present but empty loads as an empty string, because GetStringValue returns InnerText
		/// whenever the node exists.
		/// </summary>
		public static readonly string DEFAULT_BASE_SERVICES_URL = "http://services.feedhub.example/";
		public static readonly string DEFAULT_DOMAIN = "";
		public static readonly string DEFAULT_ORG_CODE = "";
		public static readonly string DEFAULT_SUPPORT_EMAIL="support@feedhub.example";
		
		public static readonly bool DEFAULT_ALLOW_DOMAIN_EDIT = true;
		public static readonly bool DEFAULT_ALLOW_NON_SYNC_FEEDS = true;
		/// <summary>
		/// Despite its name this default backs UseLoginCredentials, the top-level login setting,
		/// not the proxy credential setting, which has its own
		/// DEFAULT_INBOX_PROXY_USE_DEFAULT_CREDS.
		/// </summary>
		public static readonly bool DEFAULT_USE_DEFAULT_CREDS = false;
		public static readonly bool DEFAULT_REQUIRES_ACTIVATION = true;
		/// <summary>
		/// The three include defaults only matter for a newly constructed instance; Load replaces
		/// all of them with whether the matching section element exists in the file.
		/// </summary>
		public static readonly bool DEFAULT_INCLUDE_INBOX_SETTINGS = false;
		public static readonly bool DEFAULT_INCLUDE_SCREENSAVER_SETTINGS = false;
		public static readonly bool DEFAULT_INCLUDE_DESKTOP_SETTINGS = false;

		/// <summary>
		/// Declared const so DEFAULT_INBOX_RETRIEVE_INTERVAL below reads 60 from it at compile
		/// time, with no dependence on the order in which static readonly fields are initialized.
		/// </summary>
		public const int DEFAULT_POLL_INTERVAL = 60;

		/// <summary>
		/// The ALERT_ values are distinct powers of two, so they combine with bitwise OR into the
		/// InboxAlertOptions integer and are tested with AND. For example ALERT_FEED_REMOVED |
		/// ALERT_FEED_RETRIEVAL_FAILED is 1 | 8 = 9, and 9 &amp; ALERT_FEED_REDIRECTED is 0, so
		/// that bit is clear.
		/// </summary>
		public const int ALERT_FEED_REMOVED = 1;
		public const int ALERT_FOLDER_REMOVED = 2;
		public const int ALERT_FEED_REDIRECTED = 4;
		public const int ALERT_FEED_RETRIEVAL_FAILED = 8;
		public const int ALERT_FEED_REMOVED_NO_UPDATES = 16;
		public const int ALERT_TEST_DRIVE_WARNING = 32;
		public const int ALERT_TEST_DRIVE_REMOVED = 64;
		public const int ALERT_INTERNET_CONN_FAILED = 128;

		/// <summary>
		/// PST is also what ParseInboxFolderLocation returns for any text other than exactly
		/// DEFAULT, so a missing or misspelled FolderLocation element both end up here.
		/// </summary>
		public static readonly InboxFolderLocationType DEFAULT_INBOX_FOLDER_LOCATION = InboxFolderLocationType.PST;
		public static readonly string DEFAULT_INBOX_PST_PATH = "";
		public static readonly string DEFAULT_INBOX_PST_NAME = "";
		public static readonly string DEFAULT_INBOX_BASE_NEWS_FOLDER_NAME = "NGESNews";
		public static readonly string DEFAULT_INBOX_BASE_CLIP_FOLDER_NAME = "NGESClippings";		
		public static readonly string DEFAULT_INBOX_LOCATION_NAME = "NGInbox";		
		public static readonly bool DEFAULT_INBOX_AUTO_RETRIEVE = true;
		/// <summary>
		/// Same value as DEFAULT_POLL_INTERVAL, 60; the text written with the RetrieveInterval
		/// element describes it as minutes between retrievals.
		/// </summary>
		public static readonly int DEFAULT_INBOX_RETRIEVE_INTERVAL = DEFAULT_POLL_INTERVAL;
		public static readonly bool DEFAULT_INBOX_RETRIEVE_ON_STARTUP = false;
		public static readonly int DEFAULT_INBOX_RETRIEVE_ON_STARTUP_DELAY = 0;
		public static readonly bool DEFAULT_INBOX_RETRIEVE_TASKBAR_ICON = true;
		public static readonly bool DEFAULT_INBOX_NEW_POST_NOTIFICATION = true;
		public static readonly bool DEFAULT_INBOX_RETRIEVE_STATUS_DIALOG = true;
		/// <summary>
		/// Loaded and saved as a plain integer; the class puts no lower or upper bound on it.
		/// </summary>
		public static readonly int DEFAULT_INBOX_THREAD_SETTING = 3;
		/// <summary>
		/// Kept as one semicolon-terminated string and written back unchanged; nothing in this
		/// class splits it into separate entries.
		/// </summary>
		public static readonly string DEFAULT_INBOX_PODCAST_FILETYPE = "mp3;aac;mb4;wma;";
		public static readonly bool DEFAULT_INBOX_PROMPT_FEED_HANDLER = true;
		public static readonly bool DEFAULT_INBOX_SHOW_SEARCHBAR = true;
		public static readonly bool DEFAULT_INBOX_SYNC_ON_CLOSE = true;
		public static readonly string DEFAULT_INBOX_PROXY_ADDRESS = "";
		public static readonly bool DEFAULT_INBOX_PROXY_USE_DEFAULT_CREDS = true;
		/// <summary>
		/// DefaultProxy is the first member of ProxyType, so its integer value is 0, which is what
		/// Save writes into the ProxyServerType element when this default is in effect.
		/// </summary>
		public static readonly ProxyType DEFAULT_INBOX_PROXY_SERVER_TYPE = ProxyType.DefaultProxy;
		public static readonly bool DEFAULT_INBOX_PROXY_USE_DEFAULT = true;
		public static readonly bool DEFAULT_INBOX_BYPASS_ON_LOCAL = true;
		public static readonly bool DEFAULT_INBOX_PROXY_REFRESH_ON_RETRIEVE = true;
		public static readonly bool DEFAULT_INBOX_GLOBAL_SUB_INCLUDE_IN_NEWSPAGE = true;
		public static readonly bool DEFAULT_INBOX_GLOBAL_SUB_RETRIEVE_WEBPAGE = false;
		public static readonly bool DEFAULT_INBOX_GLOBAL_SUB_DOWNLOAD_ENCLOSURES = false;
		public static readonly bool DEFAULT_INBOX_GLOBAL_SUB_QUEUE_PODCASTS_IN_FEEDSTATION = false;
		public static readonly bool DEFAULT_INBOX_GLOBAL_SUB_AUTOCLIP_PODCASTS = false;
		public static readonly bool DEFAULT_INBOX_GLOBAL_SUB_UNSUBSCRIBE = false;
		/// <summary>
		/// Used as the Load fallback for GlobalSubUnsubscribeDays when the element is missing or
		/// holds text int.Parse rejects.
		/// </summary>
		public static readonly int DEFAULT_INBOX_GLOBAL_SUB_UNSUBSCRIBE_DAYS = 60;
		public static readonly bool DEFAULT_INBOX_GLOBAL_SUB_TESTDRIVE = false;
		public static readonly int DEFAULT_INBOX_GLOBAL_SUB_TESTDRIVE_DAYS = 5;
		/// <summary>
		/// 255 is 1+2+4+8+16+32+64+128, so every one of the eight ALERT_ bit values defined above
		/// is set in this default.
		/// </summary>
		public static readonly int DEFAULT_INBOX_ALERTS = 255;

		public static readonly bool DEFAULT_DESKTOP_ENABLE_WINDOWS_SYNC = false;
		public static readonly bool DEFAULT_DESKTOP_ENABLE_NOTIFIER = true;

		public static readonly string DEFAULT_SCREENSAVER_USERNAME = "";
		public static readonly string DEFAULT_SCREENSAVER_PASSWORD_ENC = "";
		public static readonly string DEFAULT_SCREENSAVER_NAME = "";
		public static readonly string DEFAULT_SCREENSAVER_LOAD_COLOR = "";
		/// <summary>
		/// Integer fallback for DefaultHoldCount, applied by GetIntValue on a missing or
		/// unparseable element.
		/// </summary>
		public static readonly int DEFAULT_SCREENSAVER_HOLD_COUNT = 3;
		public static readonly bool DEFAULT_SCREENSAVER_STATIC_LOGO = false;
		#endregion

		#region Comment Constants
		/// <summary>
		/// Save appends the current local time, formatted month first on a 12-hour clock with an AM
		/// or PM designator, and a CRLF, then writes the whole string as the first XML comment of
		/// the file.
		/// </summary>
		private static readonly string NGClientConfigHeaderComment = @"
NGClientConfig.xml
Copyright GarbeBex Technologies Inc. 2007

This file is used by GarbeBex Client products to configure settings programatically.

GENERATED BY AlreTra.dll on
";
		
		/// <summary>
		/// Each of these comment strings is written verbatim as an XML comment immediately before
		/// the element it describes, so its embedded newlines and tabs appear in the saved file.
		/// Load never reads these comments back.
		/// </summary>
		private static readonly string InstallationTypeComment = @"
		Name: InstallationType
		Description: Tells the client what type of installation this is
		Values (string): NGES, NGOS, NGHS
	";

		private static readonly string RequiresActivationComment = @"
		Name: RequiresActivation
		Description: Tells the client if it needs to be activated
		Values (string): true/false
	";

		private static readonly string AuthenticationMethodComment = @"
		Name: AuthenticationMethod
		Description: Tells the client how to authenticate webservice calls
		Values (string): NTLM, Digest, Basic
	";

		private static readonly string BaseServicesUrlComment = @"
		Name: BaseServicesUrl
		Description: The base URL the client should use when making webservice calls
		Value Type: string.  This is the FQDN (host name) of the NGES server
	";

		private static readonly string UseLoginCredentialsComment = @"
		Name: UseLoginCredentials
		Description: Use the credentials the user logged into the machine with.
		This setting can be used to determine if the client needs to
		ask the user for a username/password during the inital setup
		Values (string): true/false
	";

		private static readonly string DefaultDomainNameComment = @"
		Name: DefaultDomainName
		Description: Can be used when the AuthenticationMethod = NTLM and
		UseLoginCredentials = false.  When client prompts for 
		username, password, domain it can prepopulate the
		domain field.  If UseLoginCredentials = true, this
		setting should be ignored.
		Value Type: string
	";

		private static readonly string AllowDomainEditComment = @"
		Name: AllowDomainEdit
		Description: Tells the client if the domain can be changed by the user
		Values (string): true/false
	";

		private static readonly string AllowNonSyncFeedsComment = @"
		Name: AllowNonSyncFeeds
		Description: Tells the client if non-synced feeds are allowed
		Values (string): true/false
	";

		private static readonly string OrgCodeComment = @"
		Name: OrgCode
		Description: Tells the client to prepend this org code to the username when making authenticated web service calls
		Value Type: string
	";

		/// <summary>
		/// Written once, just before the ClientSpecificSettings element, whether or not any section
		/// inside it is included.
		/// </summary>
		private static readonly string ClientSpecificSettingsComment = @"
		These settings are used by specific GarbeBex Clients
	";

		private static readonly string SupportEmailComment = @"
		Name: SupportEmail
		Description: the email address suport requests should be sent to
		Value Type: string
	";

		/// <summary>
		/// The defaults rule in this text matches the code: every inbox reader in Load falls back
		/// to its DEFAULT_ value when the element is absent, so a section holding only PstPath
		/// loads defaults for everything else.
		/// </summary>
		private static readonly string InboxSettingsComment = @"
			Name: InboxSettings
			Description: Settings specific to Inbox.

			If the only tag is <PstPath/> ALL defaults are used
			";

		private static readonly string InboxFolderLocationComment = @"
				 where the GarbeBex folders should be created - valid settings are DEFAULT or PST - where DEFAULT represents the users default mail store 
			";
		
		private static readonly string InboxPstPathComment= @"
				PstPath is the file path that Outlook will use to create the PST file.
			";

		private static readonly string InboxPstNameComment = @"
				PstName will set the display name in the Outllook UI for the PST file specified above
			";

		private static readonly string InboxBaseNewsFolderNameComment = @"
				BaseNewsFolderName is the folder name that appears in Outlook to store Inbox feeds.
			";

		private static readonly string InboxBaseClipFolderNameComment = @"
				BaseClipFolderName is the folder name that appears in Outlook to store Inbox feed clippings.
			";

		private static readonly string InboxLocationNameComment = @"
				LocationName is the NGES feed location that Inbox will sync with.
			";

		private static readonly string InboxRetrieveAutomaticallyComment = @"
				 If true, Inbox will automatically retrieve news every x minutes 
			";

		private static readonly string InboxRetrieveIntervalComment = @"
				 When automatically retrieving news, this is the number of minutes between retrievals 
			";

		private static readonly string InboxRetrieveOnStartupComment = @"
				 If true, when Outlook starts, Inbox will start a retrieval 
			";

		private static readonly string InboxRetrieveStartupDelayComment = @"
				 If retrieve on startup is true, this is the number of minutes Inbox waits before starting a retrieval 
			";

		private static readonly string InboxShowTaskbarRetrieveIconComment = @"
				 If true, an icon will be shown in the taskbar during retrievals 
			";

		private static readonly string InboxShowNewPostNotificationComment = @"
				 If true, a notification balloon will display how many new posts were retrieved 
			";
		
		private static readonly string InboxShowRetrieveStatusComment = @"
				 If true, a status dialog will show 
			";

		private static readonly string InboxThreadSettingComment = @"
				 The number of threads Inbox should use during retrieval 
			";

		private static readonly string InboxPodcastFileTypesComment = @"
				 The file types that should be considered podcasts 
			";
		private static readonly string InboxPromptDefaultFeedHandlerComment = @"
				 If true, Inbox will prompt if it is not the default feed handler 
			";

		private static readonly string InboxShowSearchBarComment = @"
				 If true, Inbox will show the RSS Search bar 
			";

		private static readonly string InboxSyncOnOutlookCloseComment = @"
				 If true, Inbox will synchronize read states when Outlook is closing 
			";

		private static readonly string InboxProxyAddressComment = @"
				 The address of a proxy server Inbox should use 
			";

		private static readonly string InboxProxyUseDefaultCredentialsComment = @"
				 If true, Inbox will use system credentials when connecting to the proxy server 
			";

		/// <summary>
		/// The numbers listed match the declaration order of ProxyType, which gives 0, 1 and 2 to
		/// its three members, and Save writes the integer rather than the name.
		/// </summary>
		private static readonly string InboxProxyServerTypeComment = @"
				 Can be 0=DefaultProxy, 1=CustomProxy or 2=NoProxy 
			";

		private static readonly string InboxProxyUseDefaultComment = @"
				 If true, Inbox will use the default system proxy (Internet Explorer Proxy Settings) 
			";

		private static readonly string InboxProxyBypassOnLocalComment = @"
				 If true, Inbox will not use the proxy settings when retrieving local content 
			";

		private static readonly string InboxRefreshProxyOnRetrieveComment = @"
				 If true, Inbox will refresh the proxy settings before each retrieval 
			";

		private static readonly string InboxGlobalSubIncludeInNewspageComment = @"
				 If true, each new feed will have the NewsPage setting enabled 
			";

		private static readonly string InboxGlobalSubRetrieveWebPageComment = @"
				 If true, each new feed will have the Retrieve and Display Webpage setting enabled 
			";

		private static readonly string InboxGlobalSubDownloadEnclosuresComment = @"
				 If true, any post item with an enclosure will automatically be downloaded and added as an attachment to the post in Outlook 
			";

		private static readonly string InboxGlobalSubQueuePodcastInFeedStationComment = @"
				 If true, any post item with a podcast will have the enclosure automatically queued in FeedStation 
			";

		private static readonly string InboxGlobalSubAutoClipPodcastPostsComment = @"
				 If true, any post item with a podcast will automatically be clipped 
			";

		private static readonly string InboxGlobalSubUnsubscribeComment = @"
				 If true, any feed that does not update in X days will automatically be 
			";


		private static readonly string InboxGlobalSubUnsubscribeDaysComment = @"
				 Number of days that must pass without a feed updating before it gets unsubscribed 
			";
    
		private static readonly string InboxGlobalSubTestDriveComment = @"
				 If true, any new feed will be added with the Test Drive option enabled 
			";

		private static readonly string InboxGlobalSubTestDriveDaysComment = @"
				 Number of days to test drive a feed 
			";

		/// <summary>
		/// The AlertOptions element holds the ALERT_ bit values combined into one integer, written
		/// and read as a plain decimal number.
		/// </summary>
		private static readonly string InboxAlertOptionsComment = @"
				 PLEASE USE THE CIA TOOL TO SET THIS OPTION - UNLESS YOU KNOW WHAT EACH BIT STANDS FOR 
			";

		/// <summary>
		/// Load and Save store EnableNotifier and EnableWindowsSync as given; neither method checks
		/// the pairing rule stated in this text.
		/// </summary>
		private static readonly string DesktopComment = @"
			Name: NGDesktop
			Description: Settings specific to NGDesktop.
			EnableNotifier and EnableWindowsSync cannot both be false
			";

		private static readonly string DesktopEnableNotifierComment = @"
				EnableNotifier turns the desktop notifier off or on.
			";

		private static readonly string DesktopEnableWindowsSyncComment = @"
				EnableWindowsSync turns syncing with the Windows RSS Platform on or off.
			";

		private static readonly string ScreenSaverComment = @"
			Name: ScreenSaverSettings
			Description: Settings specific to GarbeBex Screen Saver.
			";

		private static readonly string ScreenSaverUserNameComment = @"
				Intalls the screen saver with a default user.
			";

		private static readonly string ScreenSaverPasswordComment = @"
				Password for the default user.
			";

		private static readonly string ScreenSaverNameComment = @"
				Offical name of the screen saver.
			";

		private static readonly string ScreenSaverLoadBarColorComment = @"
				Color of the load bar shown while screen saver is loading.
			";

		private static readonly string ScreenSaverStaticLogoComment = @"
				If true, the logo stays center of the screen.
			";



		private static readonly string ScreenSaverDefaultHoldCountComment = @"
				How long a post should show before fading.
			";

		#endregion

		#region Environment Variables
		/// <summary>
		/// Backing fields for the public properties. Every one of the settings fields below is
		/// reassigned by Load, so no value set before a Load call survives it.
		/// </summary>
		private string _installType;
		private string _authenticationMethod;
		private string _baseServicesUrl;
		private string _defaultDomain;
		private string _orgCode;
		private string _supportEmail;

		/// <summary>
		/// Stored as the nested enum; it is written by name with ToString and read back through
		/// ParseInboxFolderLocation.
		/// </summary>
		private InboxFolderLocationType _inboxFolderLocation;
		private string _inboxPstPath;
		private string _inboxPstName;
		private string _inboxBaseNewsFolderName;
		private string _inboxBaseClipFolderName;
		private string _inboxLocationName;
		private bool _inboxRetrieveAutomatically;
		private int _inboxRetrieveInterval;
		private bool _inboxRetrieveOnStartup;
		private int _inboxRetrieveStartupDelay;
		private bool _inboxShowTaskbarRetrieveIcon;
		private bool _inboxShowNewPostNotification;
		private bool _inboxShowRetrieveStatus;
		private int _inboxThreadSetting;
		private string _inboxPodcastFileTypes;
		private bool _inboxPromptDefaultFeedHandler;
		private bool _inboxShowSearchBar;
		private bool _inboxSyncOnOutlookClose;
		private string _inboxProxyAddress;
		private bool _inboxProxyUseDefaultCredentials;
		/// <summary>
		/// Held as the enum but serialized as its integer value; Load casts the parsed integer
		/// straight back to ProxyType.
		/// </summary>
		private ProxyType _inboxProxyServerType;
		private bool _inboxProxyUseDefault;
		private bool _inboxProxyBypassOnLocal;
		private bool _inboxRefreshProxyOnRetrieve;
		private bool _inboxGlobalSubIncludeInNewspage;
		private bool _inboxGlobalSubRetrieveWebPage;
		private bool _inboxGlobalSubDownloadEnclosures;
		private bool _inboxGlobalSubQueuePodcastInFeedStation;
		private bool _inboxGlobalSubAutoClipPodcastPosts;
		private bool _inboxGlobalSubUnsubscribe;
		private int _inboxGlobalSubUnsubscribeDays;
		private bool _inboxGlobalSubTestDrive;
		private int _inboxGlobalSubTestDriveDays;
		/// <summary>
		/// Bit set built from the ALERT_ constants; the class reads and writes it as one integer
		/// without inspecting individual bits.
		/// </summary>
		private int _inboxAlertOptions;

		private string _screenSaverUsername;
		/// <summary>
		/// Loaded and saved as plain element text; neither Load nor Save transforms this value on
		/// the way in or out.
		/// </summary>
		private string _screenSaverPasswordEnc;
		private string _screenSaverName;
		private string _screenSaverLoadBarColor;
		private bool _screenSaverStaticLogo;
		private int _screenSaverDefaultHoldCount;

		private bool _allowNonSyncFeeds;
		private bool _desktopEnableNotifier;
		private bool _desktopEnableWindowsSync;
		private bool _allowDomainEdit;
		private bool _useLoginCredentials;
		private bool _requiresActivation;

		/// <summary>
		/// Set by Load from whether the InboxSettings, NGDesktop and ScreenSaverSettings elements
		/// exist, and read by Save to decide which of those sections to write. The settings fields
		/// themselves are loaded either way.
		/// </summary>
		private bool _includeInboxSettings;
		private bool _includeDesktopSettings;
		private bool _includeScreenSaverSettings;

		public readonly string DEFAULT_UNKNOWN_STRING = "UNKNOWN";
		#endregion

		#region Serialization Variables
		/// <summary>
		/// Each path is evaluated from the document node, so its first step only matches when the
		/// root element is NGClientConfig. Save uses the final step as the element name, so
		/// renaming the last step changes both what Load looks for and what Save writes.
		/// </summary>
		private readonly string XPathInstallationType = "NGClientConfig/InstallationType";
		private readonly string XPathRequiresActivation = "NGClientConfig/RequiresActivation";
		private readonly string XPathAuthenticationMethod = "NGClientConfig/AuthenticationMethod";
		private readonly string XPathBaseServicesUrl = "NGClientConfig/BaseServicesUrl";
		private readonly string XPathUseLoginCredentials = "NGClientConfig/UseLoginCredentials";
		private readonly string XPathDefaultDomainName = "NGClientConfig/DefaultDomainName";
		private readonly string XPathAllowDomainEdit = "NGClientConfig/AllowDomainEdit";
		private readonly string XPathAllowNonSyncFeeds = "NGClientConfig/AllowNonSyncFeeds";
		private readonly string XPathOrgCode = "NGClientConfig/OrgCode";
		private readonly string XPathSupportEmail = "NGClientConfig/SupportEmail";
		/// <summary>
		/// The three section paths are used only for the presence tests that set the include flags,
		/// not to read a value.
		/// </summary>
		private readonly string XPathInboxSettings = "NGClientConfig/ClientSpecificSettings/InboxSettings";
		private readonly string XPathInboxFolderLocation = "NGClientConfig/ClientSpecificSettings/InboxSettings/FolderLocation";
		private readonly string XPathInboxPstPath="NGClientConfig/ClientSpecificSettings/InboxSettings/PstPath";
		private readonly string XPathInboxPstName = "NGClientConfig/ClientSpecificSettings/InboxSettings/PstName";
		private readonly string XPathInboxBaseNewsFolderName="NGClientConfig/ClientSpecificSettings/InboxSettings/BaseNewsFolderName";
		private readonly string XPathInboxBaseClipFolderName="NGClientConfig/ClientSpecificSettings/InboxSettings/BaseClipFolderName";
		/// <summary>
		/// The element name here is InboxLocation, which differs from the field and property name
		/// InboxLocationName; files must use the element name this path ends with.
		/// </summary>
		private readonly string XPathInboxLocationName="NGClientConfig/ClientSpecificSettings/InboxSettings/InboxLocation";
		private readonly string XPathInboxRetrieveAutomatically="NGClientConfig/ClientSpecificSettings/InboxSettings/RetrieveAutomatically";
		private readonly string XPathInboxRetrieveInterval="NGClientConfig/ClientSpecificSettings/InboxSettings/RetrieveInterval";
		private readonly string XPathInboxRetrieveOnStartup="NGClientConfig/ClientSpecificSettings/InboxSettings/RetrieveOnStartup";
		private readonly string XPathInboxRetrieveStartupDelay="NGClientConfig/ClientSpecificSettings/InboxSettings/RetrieveStartupDelay";
		private readonly string XPathInboxShowTaskbarRetrieveIcon="NGClientConfig/ClientSpecificSettings/InboxSettings/ShowTaskbarRetrieveIcon";
		private readonly string XPathInboxShowNewPostNotification="NGClientConfig/ClientSpecificSettings/InboxSettings/ShowNewPostNotification";
		private readonly string XPathInboxShowRetrieveStatus="NGClientConfig/ClientSpecificSettings/InboxSettings/ShowRetrieveStatus";
		private readonly string XPathInboxThreadSetting="NGClientConfig/ClientSpecificSettings/InboxSettings/ThreadSetting";
		private readonly string XPathInboxPodcastFileTypes="NGClientConfig/ClientSpecificSettings/InboxSettings/PodcastFileTypes";
		private readonly string XPathInboxPromptDefaultFeedHandler="NGClientConfig/ClientSpecificSettings/InboxSettings/PromptDefaultFeedHandler";
		private readonly string XPathInboxShowSearchBar="NGClientConfig/ClientSpecificSettings/InboxSettings/ShowSearchBar";
		private readonly string XPathInboxSyncOnOutlookClose="NGClientConfig/ClientSpecificSettings/InboxSettings/SyncOnOutlookClose";
		private readonly string XPathInboxProxyAddress="NGClientConfig/ClientSpecificSettings/InboxSettings/ProxyAddress";
		private readonly string XPathInboxProxyUseDefaultCredentials="NGClientConfig/ClientSpecificSettings/InboxSettings/ProxyUseDefaultCredentials";
		private readonly string XPathInboxProxyServerType="NGClientConfig/ClientSpecificSettings/InboxSettings/ProxyServerType";
		private readonly string XPathInboxProxyUseDefault="NGClientConfig/ClientSpecificSettings/InboxSettings/ProxyUseDefault";
		private readonly string XPathInboxProxyBypassOnLocal="NGClientConfig/ClientSpecificSettings/InboxSettings/ProxyBypassOnLocal";
		private readonly string XPathInboxRefreshProxyOnRetrieve="NGClientConfig/ClientSpecificSettings/InboxSettings/RefreshProxyOnRetrieve";
		private readonly string XPathInboxGlobalSubIncludeInNewspage="NGClientConfig/ClientSpecificSettings/InboxSettings/GlobalSubIncludeInNewspage";
		private readonly string XPathInboxGlobalSubRetrieveWebPage="NGClientConfig/ClientSpecificSettings/InboxSettings/GlobalSubRetrieveWebPage";
		private readonly string XPathInboxGlobalSubDownloadEnclosures="NGClientConfig/ClientSpecificSettings/InboxSettings/GlobalSubDownloadEnclosures";
		private readonly string XPathInboxGlobalSubQueuePodcastInFeedStation="NGClientConfig/ClientSpecificSettings/InboxSettings/GlobalSubQueuePodcastInFeedStation";
		private readonly string XPathInboxGlobalSubAutoClipPodcastPosts="NGClientConfig/ClientSpecificSettings/InboxSettings/GlobalSubAutoClipPodcastPosts";
		private readonly string XPathInboxGlobalSubUnsubscribe="NGClientConfig/ClientSpecificSettings/InboxSettings/GlobalSubUnsubscribe";
		private readonly string XPathInboxGlobalSubUnsubscribeDays="NGClientConfig/ClientSpecificSettings/InboxSettings/GlobalSubUnsubscribeDays";
		private readonly string XPathInboxGlobalSubTestDrive="NGClientConfig/ClientSpecificSettings/InboxSettings/GlobalSubTestDrive";
		private readonly string XPathInboxGlobalSubTestDriveDays="NGClientConfig/ClientSpecificSettings/InboxSettings/GlobalSubTestDriveDays";
		private readonly string XPathInboxAlertOptions = "NGClientConfig/ClientSpecificSettings/InboxSettings/AlertOptions";

		/// <summary>
		/// Save writes NGDesktop inside ClientSpecificSettings, matching this prefix; any path
		/// whose prefix differs from the nesting Save produces would not find its own saved element
		/// on the next Load.
		/// </summary>
		private readonly string XPathDesktopSettings = "NGClientConfig/ClientSpecificSettings/NGDesktop";
		private readonly string XPathDesktopEnableNotifier= "NGClientConfig/ClientSpecificSettings/NGDesktop/EnableNotifier";
		private readonly string XPathDesktopEnableWindowsSync = "NGClientConfig/ClientSpecificSettings/NGDesktop/EnableWindowsSync";

		/// <summary>
		/// Save nests ScreenSaverSettings inside ClientSpecificSettings, matching this prefix.
		/// </summary>
		private readonly string XPathScreenSaverSettings = "NGClientConfig/ClientSpecificSettings/ScreenSaverSettings";
		private readonly string XPathScreenSaverUserName = "NGClientConfig/ClientSpecificSettings/ScreenSaverSettings/UserName";
		private readonly string XPathScreenSaverPasswordEnc = "NGClientConfig/ClientSpecificSettings/ScreenSaverSettings/PasswordEnc";
		private readonly string XPathScreenSaverName = "NGClientConfig/ClientSpecificSettings/ScreenSaverSettings/ScreenSaverName";
		private readonly string XPathScreenSaverLoadBarColor= "NGClientConfig/ClientSpecificSettings/ScreenSaverSettings/LoadBarColor";
		private readonly string XPathScreenSaverStaticLogo="NGClientConfig/ClientSpecificSettings/ScreenSaverSettings/StaticLogo";
		private readonly string XPathScreenSaverDefaultHoldCount="NGClientConfig/ClientSpecificSettings/ScreenSaverSettings/DefaultHoldCount";
		#endregion

		/// <summary>
		/// Sets every field from its DEFAULT_ counterpart, giving the same values Load would
		/// produce from a file whose root holds no setting elements, except that the include flags
		/// start false.
		/// </summary>
		public NGClientConfig()
		{
			_installType = DEFAULT_INSTALL_TYPE;
			_authenticationMethod = DEFAULT_AUTH_METHOD;
			_baseServicesUrl = DEFAULT_BASE_SERVICES_URL;
			_defaultDomain = DEFAULT_DOMAIN;
			_orgCode = DEFAULT_ORG_CODE;
			_supportEmail = DEFAULT_SUPPORT_EMAIL;

			_inboxFolderLocation = DEFAULT_INBOX_FOLDER_LOCATION;
			_inboxPstPath = DEFAULT_INBOX_PST_PATH;
			_inboxPstName = DEFAULT_INBOX_PST_NAME;
			_inboxBaseNewsFolderName = DEFAULT_INBOX_BASE_NEWS_FOLDER_NAME;
			_inboxBaseClipFolderName = DEFAULT_INBOX_BASE_CLIP_FOLDER_NAME;
			_inboxLocationName = DEFAULT_INBOX_LOCATION_NAME;			

			_inboxRetrieveAutomatically = DEFAULT_INBOX_AUTO_RETRIEVE;
			_inboxRetrieveInterval = DEFAULT_INBOX_RETRIEVE_INTERVAL;
			_inboxRetrieveOnStartup = DEFAULT_INBOX_RETRIEVE_ON_STARTUP;
			_inboxRetrieveStartupDelay = DEFAULT_INBOX_RETRIEVE_ON_STARTUP_DELAY;
			_inboxShowTaskbarRetrieveIcon = DEFAULT_INBOX_RETRIEVE_TASKBAR_ICON;
			_inboxShowNewPostNotification = DEFAULT_INBOX_NEW_POST_NOTIFICATION;
			_inboxShowRetrieveStatus = DEFAULT_INBOX_RETRIEVE_STATUS_DIALOG;
			_inboxThreadSetting = DEFAULT_INBOX_THREAD_SETTING;

			_inboxPodcastFileTypes = DEFAULT_INBOX_PODCAST_FILETYPE;
			_inboxPromptDefaultFeedHandler = DEFAULT_INBOX_PROMPT_FEED_HANDLER;
			_inboxShowSearchBar = DEFAULT_INBOX_SHOW_SEARCHBAR;
			_inboxSyncOnOutlookClose = DEFAULT_INBOX_SYNC_ON_CLOSE;

			_inboxProxyAddress = DEFAULT_INBOX_PROXY_ADDRESS;
			_inboxProxyUseDefaultCredentials = DEFAULT_INBOX_PROXY_USE_DEFAULT_CREDS;	
			_inboxProxyServerType = DEFAULT_INBOX_PROXY_SERVER_TYPE;
			_inboxProxyUseDefault = DEFAULT_INBOX_PROXY_USE_DEFAULT;
			_inboxProxyBypassOnLocal = DEFAULT_INBOX_BYPASS_ON_LOCAL;
			_inboxRefreshProxyOnRetrieve = DEFAULT_INBOX_PROXY_REFRESH_ON_RETRIEVE;

			_inboxGlobalSubIncludeInNewspage = DEFAULT_INBOX_GLOBAL_SUB_INCLUDE_IN_NEWSPAGE;
			_inboxGlobalSubRetrieveWebPage = DEFAULT_INBOX_GLOBAL_SUB_RETRIEVE_WEBPAGE;
			_inboxGlobalSubDownloadEnclosures = DEFAULT_INBOX_GLOBAL_SUB_DOWNLOAD_ENCLOSURES;
			_inboxGlobalSubQueuePodcastInFeedStation = DEFAULT_INBOX_GLOBAL_SUB_QUEUE_PODCASTS_IN_FEEDSTATION;
			_inboxGlobalSubAutoClipPodcastPosts = DEFAULT_INBOX_GLOBAL_SUB_AUTOCLIP_PODCASTS;
			_inboxGlobalSubUnsubscribe = DEFAULT_INBOX_GLOBAL_SUB_UNSUBSCRIBE;
			_inboxGlobalSubUnsubscribeDays = DEFAULT_INBOX_GLOBAL_SUB_UNSUBSCRIBE_DAYS;
			_inboxGlobalSubTestDrive = DEFAULT_INBOX_GLOBAL_SUB_TESTDRIVE;
			_inboxGlobalSubTestDriveDays = DEFAULT_INBOX_GLOBAL_SUB_TESTDRIVE_DAYS;

			_inboxAlertOptions = DEFAULT_INBOX_ALERTS;

			_screenSaverUsername = DEFAULT_SCREENSAVER_USERNAME;
			_screenSaverPasswordEnc = DEFAULT_SCREENSAVER_PASSWORD_ENC;
			_screenSaverName = DEFAULT_SCREENSAVER_NAME;
			_screenSaverLoadBarColor = DEFAULT_SCREENSAVER_LOAD_COLOR;
			_screenSaverDefaultHoldCount = DEFAULT_SCREENSAVER_HOLD_COUNT;
			_screenSaverStaticLogo = DEFAULT_SCREENSAVER_STATIC_LOGO;
				
			_desktopEnableNotifier = DEFAULT_DESKTOP_ENABLE_NOTIFIER;
			_desktopEnableWindowsSync = DEFAULT_DESKTOP_ENABLE_WINDOWS_SYNC;

			_allowDomainEdit  = DEFAULT_ALLOW_DOMAIN_EDIT;
			_allowNonSyncFeeds  = DEFAULT_ALLOW_NON_SYNC_FEEDS;
			_useLoginCredentials = DEFAULT_USE_DEFAULT_CREDS;
			_requiresActivation = DEFAULT_REQUIRES_ACTIVATION;

			// All three start false, so a Save before any Load or explicit set omits every
			// client-specific section.
			_includeInboxSettings = DEFAULT_INCLUDE_INBOX_SETTINGS;
			_includeDesktopSettings = DEFAULT_INCLUDE_DESKTOP_SETTINGS;
			_includeScreenSaverSettings = DEFAULT_INCLUDE_SCREENSAVER_SETTINGS;
		}

		#region Common
		/// <summary>
		/// These properties read and write the fields directly with no validation, so any string,
		/// including null, can be stored and later written by Save.
		/// </summary>
		public string InstallType{ get { return _installType; } set { _installType = value; } }
		public string AuthenticationMethod{ get { return _authenticationMethod; } set { _authenticationMethod = value; } }
		public string BaseServicesUrl{ get { return _baseServicesUrl; } set { _baseServicesUrl = value; } }
		public string DefaultDomain{ get { return _defaultDomain; } set { _defaultDomain = value; } }
		public string SupportEmail{ get { return _supportEmail; } set { _supportEmail = value; } }

		#endregion

		#region Inbox
		/// <summary>
		/// Setting this changes the text Save writes: the enum name PST or DEFAULT.
		/// </summary>
		public InboxFolderLocationType InboxFolderLocation{ get { return _inboxFolderLocation; } set { _inboxFolderLocation = value; } }
		public string InboxPstPath{ get { return _inboxPstPath; } set { _inboxPstPath= value; } }
		public string InboxPstName{ get { return _inboxPstName; } set { _inboxPstName= value; } }
		public string InboxBaseNewsFolderName{ get { return _inboxBaseNewsFolderName; } set { _inboxBaseNewsFolderName = value; } }
		public string InboxBaseClipFolderName{ get { return _inboxBaseClipFolderName; } set { _inboxBaseClipFolderName = value; } }
		public bool InboxRetrieveAutomatically{ get { return _inboxRetrieveAutomatically; } set { _inboxRetrieveAutomatically= value; } }
		public int InboxRetrieveInterval{ get { return _inboxRetrieveInterval; } set { _inboxRetrieveInterval= value; } }
		public bool InboxRetrieveOnStartup{ get { return _inboxRetrieveOnStartup; } set { _inboxRetrieveOnStartup= value; } }
		public int InboxRetrieveStartupDelay{ get { return _inboxRetrieveStartupDelay; } set { _inboxRetrieveStartupDelay= value; } }
		public bool InboxShowTaskbarRetrieveIcon{ get { return _inboxShowTaskbarRetrieveIcon; } set { _inboxShowTaskbarRetrieveIcon= value; } }
		public bool InboxShowNewPostNotification{ get { return _inboxShowNewPostNotification; } set { _inboxShowNewPostNotification= value; } }
		public bool InboxShowRetrieveStatus{ get { return _inboxShowRetrieveStatus; } set { _inboxShowRetrieveStatus= value; } }
		public int InboxThreadSetting{ get { return _inboxThreadSetting; } set { _inboxThreadSetting= value; } }
		public string InboxPodcastFileTypes{ get { return _inboxPodcastFileTypes; } set { _inboxPodcastFileTypes = value; } }
		public bool InboxPromptDefaultFeedHandler{ get { return _inboxPromptDefaultFeedHandler; } set { _inboxPromptDefaultFeedHandler = value; } }
		public bool InboxShowSearchBar{ get { return _inboxShowSearchBar; } set { _inboxShowSearchBar= value; } }
		public bool InboxSyncOnOutlookClose{ get { return _inboxSyncOnOutlookClose; } set { _inboxSyncOnOutlookClose= value; } }
		public string InboxProxyAddress{ get { return _inboxProxyAddress; } set { _inboxProxyAddress= value; } }
		public bool InboxProxyUseDefaultCredentials{ get { return _inboxProxyUseDefaultCredentials; } set { _inboxProxyUseDefaultCredentials= value; } }
		/// <summary>
		/// Save writes the integer value of this enum into ProxyServerType.
		/// </summary>
		public ProxyType InboxProxyServerType{ get { return _inboxProxyServerType; } set { _inboxProxyServerType= value; } }
		public bool InboxProxyUseDefault{ get { return _inboxProxyUseDefault; } set { _inboxProxyUseDefault= value; } }
		public bool InboxProxyBypassOnLocal{ get { return _inboxProxyBypassOnLocal; } set { _inboxProxyBypassOnLocal= value; } }
		public bool InboxRefreshProxyOnRetrieve{ get { return _inboxRefreshProxyOnRetrieve; } set { _inboxRefreshProxyOnRetrieve= value; } }
		public bool InboxGlobalSubIncludeInNewspage{ get { return _inboxGlobalSubIncludeInNewspage; } set { _inboxGlobalSubIncludeInNewspage= value; } }
		public bool InboxGlobalSubRetrieveWebPage{ get { return _inboxGlobalSubRetrieveWebPage; } set { _inboxGlobalSubRetrieveWebPage= value; } }
		public bool InboxGlobalSubDownloadEnclosures{ get { return _inboxGlobalSubDownloadEnclosures; } set { _inboxGlobalSubDownloadEnclosures= value; } }
		public bool InboxGlobalSubQueuePodcastInFeedStation{ get { return _inboxGlobalSubQueuePodcastInFeedStation; } set { _inboxGlobalSubQueuePodcastInFeedStation= value; } }
		public bool InboxGlobalSubAutoClipPodcastPosts{ get { return _inboxGlobalSubAutoClipPodcastPosts; } set { _inboxGlobalSubAutoClipPodcastPosts= value; } }
		public bool InboxGlobalSubUnsubscribe{ get { return _inboxGlobalSubUnsubscribe; } set { _inboxGlobalSubUnsubscribe= value; } }
		public int InboxGlobalSubUnsubscribeDays{ get { return _inboxGlobalSubUnsubscribeDays; } set { _inboxGlobalSubUnsubscribeDays= value; } }
		public bool InboxGlobalSubTestDrive{ get { return _inboxGlobalSubTestDrive; } set { _inboxGlobalSubTestDrive= value; } }
		public int InboxGlobalSubTestDriveDays{ get { return _inboxGlobalSubTestDriveDays; } set { _inboxGlobalSubTestDriveDays= value; } }
		/// <summary>
		/// Combine ALERT_ constants with bitwise OR to build a value for this property.
		/// </summary>
		public int InboxAlertOptions{ get { return _inboxAlertOptions; } set { _inboxAlertOptions = value; } }
		public string InboxLocationName{ get { return _inboxLocationName; } set { _inboxLocationName = value; } }
		
		#endregion

		#region Desktop Notifier
		public bool DesktopEnableNotifier{ get { return _desktopEnableNotifier; } set { _desktopEnableNotifier= value; } }
		public bool DesktopEnableWindowsSync{ get { return _desktopEnableWindowsSync; } set { _desktopEnableWindowsSync= value; } }
	
		#endregion

		#region ScreenSaver
		public string ScreenSaverUserName{ get { return _screenSaverUsername; } set { _screenSaverUsername= value; } }
		public string ScreenSaverPasswordEnc{ get { return _screenSaverPasswordEnc; } set { _screenSaverPasswordEnc= value; } }
		public string ScreenSaverName{ get { return _screenSaverName; } set { _screenSaverName= value; } }
		public string ScreenSaverLoadBarColor{ get { return _screenSaverLoadBarColor; } set { _screenSaverLoadBarColor= value; } }
		public bool ScreenSaverStaticLogo{ get { return _screenSaverStaticLogo; } set { _screenSaverStaticLogo= value; } }
		public int ScreenSaverDefaultHoldCount{ get { return _screenSaverDefaultHoldCount; } set { _screenSaverDefaultHoldCount= value; } }

		#endregion

		#region Clients
		public string OrgCode { get { return _orgCode; } set { _orgCode = value; } }
		public bool AllowDomainEdit { get { return _allowDomainEdit; } set { _allowDomainEdit= value; } }
		public bool AllowNonSyncFeeds { get { return _allowNonSyncFeeds; } set { _allowNonSyncFeeds= value; } }
		public bool UseLoginCredentials { get { return _useLoginCredentials; } set { _useLoginCredentials= value; } }
		public bool RequiresActivation { get { return _requiresActivation; } set { _requiresActivation= value; } }

		#endregion

		#region Included Sections
		/// <summary>
		/// These decide only what Save emits; turning one off does not reset the settings of that
		/// section, and they are still written if the flag is turned back on.
		/// </summary>
		public bool IncludeInboxSettings { get { return _includeInboxSettings; } set { _includeInboxSettings = value; } }
		public bool IncludeDesktopSettings { get { return _includeDesktopSettings; } set { _includeDesktopSettings = value; } }
		public bool IncludeScreenSaverSettings { get { return _includeScreenSaverSettings; } set { _includeScreenSaverSettings = value; } }

		#endregion

		/// <summary>
		/// Parses the whole file first and only then assigns fields, each from its XPath with a
		/// DEFAULT_ fallback. Top-level, inbox, screen saver and desktop values are read in that
		/// order, and the include flags are set last from section presence.
		/// </summary>
		public void Load(string filePath)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, the document does not fetch external resources that the file
			// refers to, such as an external DTD.
			doc.XmlResolver = null;
			// Throws when the file is missing or is not well-formed XML; since no field has been
			// assigned yet, the instance keeps its previous values in that case.
			doc.Load(filePath);
			// String settings: a missing element gives the default, but an empty element gives an
			// empty string, and any child markup inside the element contributes its text through
			// InnerText.
			_installType= GetStringValue(doc, XPathInstallationType, DEFAULT_INSTALL_TYPE);
			_authenticationMethod = GetStringValue(doc, XPathAuthenticationMethod, DEFAULT_AUTH_METHOD);
			_baseServicesUrl = GetStringValue(doc, XPathBaseServicesUrl, DEFAULT_BASE_SERVICES_URL);
			_defaultDomain = GetStringValue(doc, XPathDefaultDomainName, DEFAULT_DOMAIN);
			_orgCode= GetStringValue(doc, XPathOrgCode, DEFAULT_ORG_CODE);
			_supportEmail = GetStringValue(doc, XPathSupportEmail, DEFAULT_SUPPORT_EMAIL);

			InboxFolderLocationType inboxType = DEFAULT_INBOX_FOLDER_LOCATION;
			// A missing FolderLocation element yields the default's name, PST, which
			// ParseInboxFolderLocation maps back to PST, so the absent and default cases agree.
			string folderLocationText =  GetStringValue(doc, XPathInboxFolderLocation, DEFAULT_INBOX_FOLDER_LOCATION.ToString());
			// Any text other than exactly DEFAULT, such as default in lower case, becomes PST
			// here.
			inboxType = ParseInboxFolderLocation(folderLocationText);
				
			_inboxFolderLocation = inboxType;
			_inboxPstPath = GetStringValue(doc, XPathInboxPstPath, DEFAULT_INBOX_PST_PATH);
			_inboxPstName = GetStringValue(doc, XPathInboxPstName, DEFAULT_INBOX_PST_NAME);
			_inboxBaseNewsFolderName = GetStringValue(doc, XPathInboxBaseNewsFolderName, DEFAULT_INBOX_BASE_NEWS_FOLDER_NAME);
			_inboxBaseClipFolderName = GetStringValue(doc, XPathInboxBaseClipFolderName, DEFAULT_INBOX_BASE_CLIP_FOLDER_NAME);
			_inboxLocationName = GetStringValue(doc, XPathInboxLocationName, DEFAULT_INBOX_LOCATION_NAME);				

			_inboxRetrieveAutomatically = GetBoolValue(doc, XPathInboxRetrieveAutomatically, DEFAULT_INBOX_AUTO_RETRIEVE);
			// Int settings: surrounding whitespace is accepted by int.Parse, while non-numeric
			// text or a number beyond the int range falls back to the default. For example " 30 "
			// loads as 30, and "thirty" loads as 60.
			_inboxRetrieveInterval = GetIntValue(doc, XPathInboxRetrieveInterval, DEFAULT_INBOX_RETRIEVE_INTERVAL);
			_inboxRetrieveOnStartup = GetBoolValue(doc, XPathInboxRetrieveOnStartup, DEFAULT_INBOX_RETRIEVE_ON_STARTUP);
			_inboxRetrieveStartupDelay = GetIntValue(doc, XPathInboxRetrieveStartupDelay, DEFAULT_INBOX_RETRIEVE_ON_STARTUP_DELAY);
			_inboxShowTaskbarRetrieveIcon = GetBoolValue(doc, XPathInboxShowTaskbarRetrieveIcon, DEFAULT_INBOX_RETRIEVE_TASKBAR_ICON);
			_inboxShowNewPostNotification = GetBoolValue(doc, XPathInboxShowNewPostNotification, DEFAULT_INBOX_NEW_POST_NOTIFICATION);
			_inboxShowRetrieveStatus = GetBoolValue(doc, XPathInboxShowRetrieveStatus, DEFAULT_INBOX_RETRIEVE_STATUS_DIALOG);
			_inboxThreadSetting = GetIntValue(doc, XPathInboxThreadSetting, DEFAULT_INBOX_THREAD_SETTING);
			
			_inboxPodcastFileTypes = GetStringValue(doc, XPathInboxPodcastFileTypes, DEFAULT_INBOX_PODCAST_FILETYPE);
			_inboxPromptDefaultFeedHandler = GetBoolValue(doc, XPathInboxPromptDefaultFeedHandler, DEFAULT_INBOX_PROMPT_FEED_HANDLER);
			_inboxShowSearchBar = GetBoolValue(doc, XPathInboxShowSearchBar, DEFAULT_INBOX_SHOW_SEARCHBAR);
			_inboxSyncOnOutlookClose = GetBoolValue(doc, XPathInboxSyncOnOutlookClose, DEFAULT_INBOX_SYNC_ON_CLOSE);
			_inboxProxyAddress = GetStringValue(doc, XPathInboxProxyAddress, DEFAULT_INBOX_PROXY_ADDRESS);
			_inboxProxyUseDefaultCredentials = GetBoolValue(doc, XPathInboxProxyUseDefaultCredentials, DEFAULT_INBOX_PROXY_USE_DEFAULT_CREDS);	
			// The default enum is cast to int for the fallback and the result cast back, so a
			// missing element gives DefaultProxy; a number outside 0 to 2 is kept as an unnamed
			// value of the enum.
			_inboxProxyServerType = (ProxyType)GetIntValue(doc, XPathInboxProxyServerType, (int)DEFAULT_INBOX_PROXY_SERVER_TYPE);
			_inboxProxyUseDefault = GetBoolValue(doc, XPathInboxProxyUseDefault, DEFAULT_INBOX_PROXY_USE_DEFAULT);
			_inboxProxyBypassOnLocal = GetBoolValue(doc, XPathInboxProxyBypassOnLocal, DEFAULT_INBOX_BYPASS_ON_LOCAL);
			_inboxRefreshProxyOnRetrieve = GetBoolValue(doc, XPathInboxRefreshProxyOnRetrieve, DEFAULT_INBOX_PROXY_REFRESH_ON_RETRIEVE);
			_inboxGlobalSubIncludeInNewspage = GetBoolValue(doc, XPathInboxGlobalSubIncludeInNewspage, DEFAULT_INBOX_GLOBAL_SUB_INCLUDE_IN_NEWSPAGE);
			_inboxGlobalSubRetrieveWebPage = GetBoolValue(doc, XPathInboxGlobalSubRetrieveWebPage, DEFAULT_INBOX_GLOBAL_SUB_RETRIEVE_WEBPAGE);
			_inboxGlobalSubDownloadEnclosures = GetBoolValue(doc, XPathInboxGlobalSubDownloadEnclosures, DEFAULT_INBOX_GLOBAL_SUB_DOWNLOAD_ENCLOSURES);
			_inboxGlobalSubQueuePodcastInFeedStation = GetBoolValue(doc, XPathInboxGlobalSubQueuePodcastInFeedStation, DEFAULT_INBOX_GLOBAL_SUB_QUEUE_PODCASTS_IN_FEEDSTATION);
			_inboxGlobalSubAutoClipPodcastPosts = GetBoolValue(doc, XPathInboxGlobalSubAutoClipPodcastPosts, DEFAULT_INBOX_GLOBAL_SUB_AUTOCLIP_PODCASTS);
			_inboxGlobalSubUnsubscribe = GetBoolValue(doc, XPathInboxGlobalSubUnsubscribe, DEFAULT_INBOX_GLOBAL_SUB_UNSUBSCRIBE);
			_inboxGlobalSubUnsubscribeDays = GetIntValue(doc, XPathInboxGlobalSubUnsubscribeDays, DEFAULT_INBOX_GLOBAL_SUB_UNSUBSCRIBE_DAYS);
			_inboxGlobalSubTestDrive = GetBoolValue(doc, XPathInboxGlobalSubTestDrive, DEFAULT_INBOX_GLOBAL_SUB_TESTDRIVE);
			_inboxGlobalSubTestDriveDays = GetIntValue(doc, XPathInboxGlobalSubTestDriveDays, DEFAULT_INBOX_GLOBAL_SUB_TESTDRIVE_DAYS);

			// Any integer is accepted here, including values with bits set beyond the eight ALERT_
			// constants.
			_inboxAlertOptions = GetIntValue(doc, XPathInboxAlertOptions, DEFAULT_INBOX_ALERTS);

			//screen saver
			_screenSaverUsername = GetStringValue(doc, XPathScreenSaverUserName, DEFAULT_SCREENSAVER_USERNAME);
			// Read even when the ScreenSaverSettings section is absent, in which case every screen
			// saver field takes its default.
			_screenSaverPasswordEnc = GetStringValue(doc, XPathScreenSaverPasswordEnc, DEFAULT_SCREENSAVER_PASSWORD_ENC);
			_screenSaverName = GetStringValue(doc, XPathScreenSaverName, DEFAULT_SCREENSAVER_NAME);
			_screenSaverLoadBarColor = GetStringValue(doc, XPathScreenSaverLoadBarColor, DEFAULT_SCREENSAVER_LOAD_COLOR);
			_screenSaverStaticLogo = GetBoolValue(doc, XPathScreenSaverStaticLogo, DEFAULT_SCREENSAVER_STATIC_LOGO);
			_screenSaverDefaultHoldCount = GetIntValue(doc, XPathScreenSaverDefaultHoldCount, DEFAULT_SCREENSAVER_HOLD_COUNT);
			
			// These top-level and desktop values are read regardless of the include flags, so a
			// file without NGDesktop still loads the desktop defaults.
			_allowNonSyncFeeds = GetBoolValue(doc, XPathAllowNonSyncFeeds, DEFAULT_ALLOW_NON_SYNC_FEEDS);
			_desktopEnableNotifier = GetBoolValue(doc, XPathDesktopEnableNotifier, DEFAULT_DESKTOP_ENABLE_NOTIFIER);
			_desktopEnableWindowsSync = GetBoolValue(doc, XPathDesktopEnableWindowsSync, DEFAULT_DESKTOP_ENABLE_WINDOWS_SYNC);
			_allowDomainEdit = GetBoolValue(doc, XPathAllowDomainEdit, DEFAULT_ALLOW_DOMAIN_EDIT);
			// Bool settings go through bool.Parse, which accepts true or false in any letter case
			// with surrounding whitespace; other text such as 1 or yes falls back to the default.
			_useLoginCredentials = GetBoolValue(doc, XPathUseLoginCredentials, DEFAULT_USE_DEFAULT_CREDS);
			_requiresActivation = GetBoolValue(doc, XPathRequiresActivation, DEFAULT_REQUIRES_ACTIVATION);
		
			// Only existence counts: an empty InboxSettings element sets the flag to true, and
			// Save will then write the full inbox section with whatever values were loaded or
			// defaulted.
			_includeInboxSettings = (doc.SelectSingleNode(XPathInboxSettings)!=null);
			_includeDesktopSettings = (doc.SelectSingleNode(XPathDesktopSettings)!=null);
			_includeScreenSaverSettings = (doc.SelectSingleNode(XPathScreenSaverSettings)!=null);
		}

		/// <summary>
		/// Builds the document in memory with an indented XmlTextWriter, reparses the text into an
		/// XmlDocument and only then writes the file. The element order is fixed by the calls
		/// below: common settings, then ClientSpecificSettings with inbox, desktop and screen saver
		/// sections as their include flags allow.
		/// </summary>
		public void Save(string filePath)
		{
			XmlDocument tmpDoc = new XmlDocument();
			// Writing to a StringWriter first means the file on disk is not opened until the full
			// text has been produced and parsed.
			StringWriter tmpSW = new StringWriter();
			XmlTextWriter xmltwNGCC = new XmlTextWriter(tmpSW);
			xmltwNGCC.Formatting = Formatting.Indented;

			xmltwNGCC.WriteStartDocument();

			// The CRLF after the timestamp puts the comment's closing marker on its own line in
			// the saved file.
			xmltwNGCC.WriteComment(NGClientConfigHeaderComment + System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt")+"\r\n");

			// Every element written below is nested by the writer's current open element, not by
			// the XPath prefix, so the start and end calls must mirror the paths Load uses.
			xmltwNGCC.WriteStartElement("NGClientConfig");

			WriteConfigElement(xmltwNGCC, InstallationTypeComment, GetElementNameFromXPathQuery(XPathInstallationType), _installType);
			// The bool overload writes True or False, which bool.Parse reads back unchanged on the
			// next Load.
			WriteConfigElement(xmltwNGCC, RequiresActivationComment, GetElementNameFromXPathQuery(XPathRequiresActivation), _requiresActivation); 
			
			WriteConfigElement(xmltwNGCC, AuthenticationMethodComment, GetElementNameFromXPathQuery(XPathAuthenticationMethod), _authenticationMethod);
			WriteConfigElement(xmltwNGCC, BaseServicesUrlComment, GetElementNameFromXPathQuery(XPathBaseServicesUrl), _baseServicesUrl);
			WriteConfigElement(xmltwNGCC, UseLoginCredentialsComment, GetElementNameFromXPathQuery(XPathUseLoginCredentials), _useLoginCredentials);
			WriteConfigElement(xmltwNGCC, DefaultDomainNameComment, GetElementNameFromXPathQuery(XPathDefaultDomainName), _defaultDomain);
			WriteConfigElement(xmltwNGCC, AllowDomainEditComment, GetElementNameFromXPathQuery(XPathAllowDomainEdit), _allowDomainEdit);
			WriteConfigElement(xmltwNGCC, AllowNonSyncFeedsComment, GetElementNameFromXPathQuery(XPathAllowNonSyncFeeds), _allowNonSyncFeeds);
			WriteConfigElement(xmltwNGCC, OrgCodeComment, GetElementNameFromXPathQuery(XPathOrgCode), _orgCode);
			WriteConfigElement(xmltwNGCC, SupportEmailComment, GetElementNameFromXPathQuery(XPathSupportEmail), _supportEmail);

			// ClientSpecificSettings is always written, even when all three include flags are
			// false, so the saved file always contains that element.
			xmltwNGCC.WriteComment(ClientSpecificSettingsComment);
			xmltwNGCC.WriteStartElement("ClientSpecificSettings");

			// Inbox elements go through a separate method; they land inside ClientSpecificSettings
			// because that element is still open here.
			if (_includeInboxSettings)
			{
				WriteInboxSettings(xmltwNGCC);
			}

			if (_includeDesktopSettings)
			{
				// The section comment goes before the NGDesktop start tag, so it sits as a sibling
				// of the section rather than inside it.
				xmltwNGCC.WriteComment(DesktopComment);
				xmltwNGCC.WriteStartElement("NGDesktop");

				WriteConfigElement(xmltwNGCC, DesktopEnableNotifierComment, GetElementNameFromXPathQuery(XPathDesktopEnableNotifier), _desktopEnableNotifier);
				WriteConfigElement(xmltwNGCC, DesktopEnableWindowsSyncComment, GetElementNameFromXPathQuery(XPathDesktopEnableWindowsSync), _desktopEnableWindowsSync);

				// Closes NGDesktop; without it the screen saver section would nest inside the
				// desktop section and its paths would no longer match.
				xmltwNGCC.WriteEndElement();
			}

			if (_includeScreenSaverSettings)
			{
				xmltwNGCC.WriteComment(ScreenSaverComment);
				xmltwNGCC.WriteStartElement("ScreenSaverSettings");

				WriteConfigElement(xmltwNGCC, ScreenSaverUserNameComment, GetElementNameFromXPathQuery(XPathScreenSaverUserName), _screenSaverUsername);
				WriteConfigElement(xmltwNGCC, ScreenSaverPasswordComment, GetElementNameFromXPathQuery(XPathScreenSaverPasswordEnc), _screenSaverPasswordEnc);
				WriteConfigElement(xmltwNGCC, ScreenSaverNameComment, GetElementNameFromXPathQuery(XPathScreenSaverName), _screenSaverName);
				WriteConfigElement(xmltwNGCC, ScreenSaverLoadBarColorComment, GetElementNameFromXPathQuery(XPathScreenSaverLoadBarColor), _screenSaverLoadBarColor);
				WriteConfigElement(xmltwNGCC, ScreenSaverStaticLogoComment, GetElementNameFromXPathQuery(XPathScreenSaverStaticLogo), _screenSaverStaticLogo);
				WriteConfigElement(xmltwNGCC, ScreenSaverDefaultHoldCountComment, GetElementNameFromXPathQuery(XPathScreenSaverDefaultHoldCount), _screenSaverDefaultHoldCount);
				// Closes ScreenSaverSettings, returning the writer to ClientSpecificSettings.
				xmltwNGCC.WriteEndElement();
			}

			//close it out
			xmltwNGCC.WriteEndElement();
			// The first of these two closing calls ends ClientSpecificSettings and this one ends
			// the NGClientConfig root; dropping either leaves the root unclosed before
			// WriteEndDocument.
			xmltwNGCC.WriteEndElement();

			xmltwNGCC.WriteEndDocument();
			// Flush and Close must run before reading tmpSW, or buffered output could be missing
			// from the string parsed below.
			xmltwNGCC.Flush();
			xmltwNGCC.Close();

			// Reparsing throws if the generated text is not well-formed, and in that case nothing
			// is written to filePath.
			tmpDoc.LoadXml(tmpSW.ToString());
			tmpSW.Close();		
			// Overwrites any existing file at filePath in a single save of the parsed document.
			tmpDoc.Save(filePath);
		}

		/// <summary>
		/// Writes the InboxSettings element and its children into whatever element is currently
		/// open, which Save arranges to be ClientSpecificSettings; the caller must not call it with
		/// the root still being the only open element or the paths Load uses will not match.
		/// </summary>
		private void WriteInboxSettings(XmlTextWriter xmltwNGCC)
		{
			xmltwNGCC.WriteComment(InboxSettingsComment);
			xmltwNGCC.WriteStartElement("InboxSettings");
			
			// The folder location is written by enum name, PST or DEFAULT, the two strings
			// ParseInboxFolderLocation distinguishes.
			WriteConfigElement(xmltwNGCC, InboxFolderLocationComment, GetElementNameFromXPathQuery(XPathInboxFolderLocation), _inboxFolderLocation.ToString());
			WriteConfigElement(xmltwNGCC, InboxPstPathComment, GetElementNameFromXPathQuery(XPathInboxPstPath), _inboxPstPath);
			WriteConfigElement(xmltwNGCC, InboxPstNameComment, GetElementNameFromXPathQuery(XPathInboxPstName), _inboxPstName);
			WriteConfigElement(xmltwNGCC, InboxBaseNewsFolderNameComment, GetElementNameFromXPathQuery(XPathInboxBaseNewsFolderName), _inboxBaseNewsFolderName);
			WriteConfigElement(xmltwNGCC, InboxBaseClipFolderNameComment, GetElementNameFromXPathQuery(XPathInboxBaseClipFolderName), _inboxBaseClipFolderName);
			WriteConfigElement(xmltwNGCC, InboxLocationNameComment, GetElementNameFromXPathQuery(XPathInboxLocationName), _inboxLocationName);
		
			// From here the values come through the public properties, which return the same
			// fields used elsewhere, so the output matches what direct field access would give.
			WriteConfigElement(xmltwNGCC, InboxRetrieveAutomaticallyComment, GetElementNameFromXPathQuery(XPathInboxRetrieveAutomatically), InboxRetrieveAutomatically);
			WriteConfigElement(xmltwNGCC, InboxRetrieveIntervalComment, GetElementNameFromXPathQuery(XPathInboxRetrieveInterval), InboxRetrieveInterval);
			WriteConfigElement(xmltwNGCC, InboxRetrieveOnStartupComment, GetElementNameFromXPathQuery(XPathInboxRetrieveOnStartup), InboxRetrieveOnStartup);
			WriteConfigElement(xmltwNGCC, InboxRetrieveStartupDelayComment, GetElementNameFromXPathQuery(XPathInboxRetrieveStartupDelay), InboxRetrieveStartupDelay);
			WriteConfigElement(xmltwNGCC, InboxShowTaskbarRetrieveIconComment, GetElementNameFromXPathQuery(XPathInboxShowTaskbarRetrieveIcon), InboxShowTaskbarRetrieveIcon);
			WriteConfigElement(xmltwNGCC, InboxShowNewPostNotificationComment, GetElementNameFromXPathQuery(XPathInboxShowNewPostNotification), InboxShowNewPostNotification);
			WriteConfigElement(xmltwNGCC, InboxShowRetrieveStatusComment, GetElementNameFromXPathQuery(XPathInboxShowRetrieveStatus), InboxShowRetrieveStatus);
			WriteConfigElement(xmltwNGCC, InboxThreadSettingComment, GetElementNameFromXPathQuery(XPathInboxThreadSetting), InboxThreadSetting);

			WriteConfigElement(xmltwNGCC, InboxPodcastFileTypesComment, GetElementNameFromXPathQuery(XPathInboxPodcastFileTypes), InboxPodcastFileTypes);
			WriteConfigElement(xmltwNGCC, InboxPromptDefaultFeedHandlerComment, GetElementNameFromXPathQuery(XPathInboxPromptDefaultFeedHandler), InboxPromptDefaultFeedHandler);
			WriteConfigElement(xmltwNGCC, InboxShowSearchBarComment, GetElementNameFromXPathQuery(XPathInboxShowSearchBar), InboxShowSearchBar);
			WriteConfigElement(xmltwNGCC, InboxSyncOnOutlookCloseComment, GetElementNameFromXPathQuery(XPathInboxSyncOnOutlookClose), InboxSyncOnOutlookClose);

			WriteConfigElement(xmltwNGCC, InboxProxyAddressComment, GetElementNameFromXPathQuery(XPathInboxProxyAddress), InboxProxyAddress);
			WriteConfigElement(xmltwNGCC, InboxProxyUseDefaultCredentialsComment, GetElementNameFromXPathQuery(XPathInboxProxyUseDefaultCredentials), InboxProxyUseDefaultCredentials);
			// Cast to int so the int overload writes 0, 1 or 2 rather than the enum name, which is
			// the form GetIntValue reads back.
			WriteConfigElement(xmltwNGCC, InboxProxyServerTypeComment, GetElementNameFromXPathQuery(XPathInboxProxyServerType), (int)InboxProxyServerType);
			WriteConfigElement(xmltwNGCC, InboxProxyUseDefaultComment, GetElementNameFromXPathQuery(XPathInboxProxyUseDefault), InboxProxyUseDefault);
			WriteConfigElement(xmltwNGCC, InboxProxyBypassOnLocalComment, GetElementNameFromXPathQuery(XPathInboxProxyBypassOnLocal), InboxProxyBypassOnLocal);
			WriteConfigElement(xmltwNGCC, InboxRefreshProxyOnRetrieveComment, GetElementNameFromXPathQuery(XPathInboxRefreshProxyOnRetrieve), InboxRefreshProxyOnRetrieve);

			WriteConfigElement(xmltwNGCC, InboxGlobalSubIncludeInNewspageComment, GetElementNameFromXPathQuery(XPathInboxGlobalSubIncludeInNewspage), InboxGlobalSubIncludeInNewspage);
			WriteConfigElement(xmltwNGCC, InboxGlobalSubRetrieveWebPageComment, GetElementNameFromXPathQuery(XPathInboxGlobalSubRetrieveWebPage), InboxGlobalSubRetrieveWebPage);
			WriteConfigElement(xmltwNGCC, InboxGlobalSubDownloadEnclosuresComment, GetElementNameFromXPathQuery(XPathInboxGlobalSubDownloadEnclosures), InboxGlobalSubDownloadEnclosures);
			WriteConfigElement(xmltwNGCC, InboxGlobalSubQueuePodcastInFeedStationComment, GetElementNameFromXPathQuery(XPathInboxGlobalSubQueuePodcastInFeedStation), InboxGlobalSubQueuePodcastInFeedStation);
			WriteConfigElement(xmltwNGCC, InboxGlobalSubAutoClipPodcastPostsComment, GetElementNameFromXPathQuery(XPathInboxGlobalSubAutoClipPodcastPosts), InboxGlobalSubAutoClipPodcastPosts);
			WriteConfigElement(xmltwNGCC, InboxGlobalSubUnsubscribeComment, GetElementNameFromXPathQuery(XPathInboxGlobalSubUnsubscribe), InboxGlobalSubUnsubscribe);
			WriteConfigElement(xmltwNGCC, InboxGlobalSubUnsubscribeDaysComment, GetElementNameFromXPathQuery(XPathInboxGlobalSubUnsubscribeDays), InboxGlobalSubUnsubscribeDays);		
			WriteConfigElement(xmltwNGCC, InboxGlobalSubTestDriveComment, GetElementNameFromXPathQuery(XPathInboxGlobalSubTestDrive), InboxGlobalSubTestDrive);
			WriteConfigElement(xmltwNGCC, InboxGlobalSubTestDriveDaysComment, GetElementNameFromXPathQuery(XPathInboxGlobalSubTestDriveDays), InboxGlobalSubTestDriveDays);		
			
			// Written as one decimal integer, for example 9 when only the ALERT_FEED_REMOVED and
			// ALERT_FEED_RETRIEVAL_FAILED bits are set.
			WriteConfigElement(xmltwNGCC, InboxAlertOptionsComment, GetElementNameFromXPathQuery(XPathInboxAlertOptions), InboxAlertOptions);

	
			xmltwNGCC.WriteEndElement();
		}

		#region XML Serialization Helpers
		/// <summary>
		/// Converts through bool.ToString, giving True or False, and delegates to the string
		/// overload.
		/// </summary>
		private void WriteConfigElement(XmlTextWriter xmltwNGCC, string comment, string elementName, bool elementValue)
		{
			WriteConfigElement(xmltwNGCC, comment, elementName, elementValue.ToString());
		}

		/// <summary>
		/// Converts through int.ToString and delegates to the string overload.
		/// </summary>
		private void WriteConfigElement(XmlTextWriter xmltwNGCC, string comment, string elementName, int elementValue)
		{
			WriteConfigElement(xmltwNGCC, comment, elementName, elementValue.ToString());
		}

		/// <summary>
		/// Emits the comment, then the element with its value as escaped text, so characters such
		/// as &lt; or &amp; in a value are stored safely as text and return unchanged through
		/// InnerText on Load.
		/// </summary>
		private void WriteConfigElement(XmlTextWriter xmltwNGCC, string comment, string elementName, string elementValue)
		{
			xmltwNGCC.WriteComment(comment);
			xmltwNGCC.WriteStartElement(elementName);
			xmltwNGCC.WriteString(elementValue);
			xmltwNGCC.WriteEndElement();
		}
		
		/// <summary>
		/// Returns the node's InnerText when the XPath finds a node and the default only when it
		/// finds none, so empty text is a real value here, not a trigger for the default.
		/// </summary>
		private string GetStringValue(XmlDocument xmlDoc, string xPath, string defaultValue)
		{
			string val = "";
			XmlNode node = xmlDoc.SelectSingleNode(xPath);
			if (node != null)
			{
				val = node.InnerText;
			}
			else
			{
				val = defaultValue;
			}
			return val;
		}

		/// <summary>
		/// Starts from the default and replaces it only when a node exists and its text parses; any
		/// exception inside the try, including a parse failure, leaves the default in place.
		/// </summary>
		private bool GetBoolValue(XmlDocument xmlDoc, string xPath, bool defaultVal)
		{
			bool val = defaultVal;
			try
			{
				XmlNode node = xmlDoc.SelectSingleNode(xPath);
				if (node != null)
				{
					// bool.Parse throws on text it does not recognise, which the empty catch turns
					// into a silent fallback to defaultVal.
					val = bool.Parse(node.InnerText);
				}
			}
			catch 
			{
				//ignore
			}
			return val;
		}

		/// <summary>
		/// Same pattern as GetBoolValue: the default survives a missing node, a format failure or
		/// an overflow.
		/// </summary>
		private int GetIntValue(XmlDocument xmlDoc, string xPath, int defaultVal)
		{
			int val = defaultVal;
			try
			{
				XmlNode node = xmlDoc.SelectSingleNode(xPath);
				if (node != null)
				{
					// A value such as 3000000000 exceeds the int range, so int.Parse throws and
					// the caught exception leaves defaultVal.
					val = int.Parse(node.InnerText);
				}
			}
			catch 
			{
				//ignore
			}
			return val;
		}

		/// <summary>
		/// Takes everything after the last slash. For
		/// NGClientConfig/ClientSpecificSettings/InboxSettings/PstPath the last slash is followed
		/// by PstPath, which becomes the element name; a path with no slash gives LastIndexOf of
		/// -1, so the whole string is returned.
		/// </summary>
		private string GetElementNameFromXPathQuery(string xPath)
		{
			return xPath.Substring(xPath.LastIndexOf('/')+1, xPath.Length-xPath.LastIndexOf('/')-1);
		}
		#endregion
		#region Enums/Helpers
		/// <summary>
		/// Nested inside the class, so outside code names it as
		/// NGClientConfig.InboxFolderLocationType; PST is 0 and DEFAULT is 1 by declaration order.
		/// </summary>
		public enum InboxFolderLocationType
		{
			PST,DEFAULT
		}

		/// <summary>
		/// Maps the FolderLocation text to the enum, treating DEFAULT as the only recognised
		/// alternative to PST.
		/// </summary>
		private InboxFolderLocationType ParseInboxFolderLocation(string inboxFolderLocationString)
		{
			switch (inboxFolderLocationString)
			{
				// The comparison is exact and case-sensitive, so only the string DEFAULT selects
				// this member.
				case "DEFAULT":
					return InboxFolderLocationType.DEFAULT;
				default:
					return InboxFolderLocationType.PST;
			}
		}

		/// <summary>
		/// Members take 0, 1 and 2 in declaration order, the integers Save writes and Load casts
		/// back; reordering them would change the meaning of existing files.
		/// </summary>
		public enum ProxyType
		{
			DefaultProxy, CustomProxy, NoProxy
		}

		#endregion


	}

}
