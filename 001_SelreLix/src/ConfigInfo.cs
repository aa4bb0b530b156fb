using System;
using System.IO;
using System.Globalization;
using System.Text;
using System.Reflection;
using Microsoft.Win32;

namespace SelreLix
{
	public class ConfigInfo
	{
		/// <summary>
		/// The numbers are persisted as ints under ProxyServerType, so they must stay fixed;
		/// renumbering or reordering would change what settings users already stored mean.
		/// </summary>
		public enum ProxyType
		{
			DefaultProxy = 0,
			CustomProxy = 1,
			NoProxy = 2
		};

		public const int DEFAULT_STARTUP_RETRIEVE	= 0;
		public const int DEFAULT_STARTUP_DELAY		= 0;
		public const int DEFAULT_POLL_INTERVAL		= 60;

		/// <summary>
		/// Each alert is a distinct power of two, so several combine into one int by OR, as
		/// AlertOptions stores them; test one with (AlertOptions &amp; ALERT_X) != 0. A new alert
		/// must take the next unused bit.
		/// </summary>
		public const int ALERT_FEED_REMOVED				= 1;
		public const int ALERT_FOLDER_REMOVED			= 2;
		public const int ALERT_FEED_REDIRECTED			= 4;
		public const int ALERT_FEED_RETRIEVAL_FAILED	= 8;
		public const int ALERT_FEED_REMOVED_NO_UPDATES	= 16;
		public const int ALERT_TEST_DRIVE_WARNING		= 32;
		public const int ALERT_TEST_DRIVE_REMOVED		= 64;
		public const int ALERT_INTERNET_CONN_FAILED		= 128;
		public const int ALERT_UPDATE_AVAILABLE			= 256;

		/// <summary>
		/// Kept only in memory, never in the registry, so it starts false in every process and is
		/// shared by all threads without locking.
		/// </summary>
		private static bool neverRedirect_ = false;

		public static readonly string NG_OPML_URL = "http://garbebex.com/schema/opml";
		public static readonly string NG_EXT_NAMESPACE = "http://garbebex.com/schema/extensions";
		public static readonly string NG_EXT_NAMESPACE_PREFIX = "ng";

		public static readonly string PRODUCT_NAME = "OutlookEdition";

		/// <summary>
		/// ffff keeps ten-thousandths of a second, and the colon before it is part of the pattern;
		/// text written with this pattern parses back, but text in any other layout makes
		/// ParseExact throw.
		/// </summary>
		public static readonly string DATE_TIME_FORMAT_FULL = "yyyy-MM-ddTHH:mm:ss:ffff";
		public static readonly string DEFAULT_NEWSFOLDERNAME = "-- My News";
		public static readonly string DEFAULT_CLIPFOLDERNAME = "-- My Clippings";

		public static readonly string NGINBOX_FORUMS_URL = "http://forum.feedvendor.example/Forum1-1.aspx";
		public static readonly string NGINBOX_PRODUCT_NEWS_FEED_XMLURL = "http://blogs.feedvendor.example/product_news/inbox.rss";

		public static readonly string GARBEBEX_TERMS_OF_SERVICE_URL = "http://www.feedvendor.example/ngs/termsOfService.aspx";
		public static readonly string OUTLOOK_SECURITY_INFORMATION_URL = "http://support.microsoft.com/kb/923933";

		/// <summary>
		/// Root for every helper read and write; the Profiles and Extensions subkeys sit under it,
		/// and LicenseKey also looks up the same path under HKEY_LOCAL_MACHINE.
		/// </summary>
		public static readonly string KEY_NAME = @"Software\GarbeBex\Inbox";
		public static readonly string NG_KEY_NAME = @"Software\NG";
		/// <summary>
		/// Read from HKEY_LOCAL_MACHINE by FeedStationExePath.
		/// </summary>
		public static readonly string FS_APP_PATH = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\FeedStation.exe";
		
		/// <summary>
		/// Returns one of two fixed tokens, chosen by the ActivationRequired setting at each read.
		/// </summary>
		public static string PRODUCT_TOKEN 
		{
			get {return ActivationRequired ? "PRODUCT_TOKEN_PLACEHOLDER" : "XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX";}
		}

		/// <summary>
		/// Computed from the local application-data folder on each read; nothing is stored in the
		/// registry for it.
		/// </summary>
		public static string DEFAULT_PST_LOCATION
		{
			get
			{
				string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				return localAppData + @"\Microsoft\Outlook\SelreLix.pst";
			}
		}

		public ConfigInfo()
		{
		}

		/// <summary>
		/// Most properties below follow this pattern: the string is the registry value name under
		/// KEY_NAME and the second argument is what comes back when the key or the value is
		/// missing. Renaming a value name orphans whatever users already stored under it.
		/// </summary>
		public static bool AutoAddInboxProductNewsFeed
		{
			get { return ReadCurrentUserBool("AutoAddInboxProductNewsFeed", true); }
			set { WriteCurrentUser("AutoAddInboxProductNewsFeed", value); }
		}

		public static bool ShowWelcomeWizard
		{
			get { return ReadCurrentUserBool("ShowWelcomeWizard", true); }
			set { WriteCurrentUser("ShowWelcomeWizard", value); }
		}

		public static string AppDataPath
		{
			get
			{
				String path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				// The trailing backslash makes the result end in a separator, so callers can
				// append a file name directly.
				return Path.Combine(path, @"GarbeBex\Inbox\");
			}
		}

		/// <summary>
		/// Uses CodeBase rather than Location, so it names the folder the assembly was loaded from
		/// by URI, which can differ from Location when the runtime shadow-copies assemblies; the
		/// other path properties here use Location.
		/// </summary>
		public static string InstallPath
		{
			get 
			{
				string path = Assembly.GetExecutingAssembly().CodeBase;
				path = new Uri(path).LocalPath; // the file path of the "file:///" URI
				path = path.Replace('/', '\\');
				path = Path.GetDirectoryName(path);
				return path;
			}
		}

		public static string InstallConfigTimeStamp
		{
			get { return ReadCurrentUserString("InstallConfigTimeStamp", ""); }
			set { WriteCurrentUser("InstallConfigTimeStamp", value); }
		}

		public static string SingleFolderNewsPagePath
		{
			get
			{
				string path = Assembly.GetExecutingAssembly().Location;
				string dir = Path.GetDirectoryName(path);
				// GetDirectoryName drops the trailing backslash except at a drive root such as
				// C:\, so this adds one only when it is missing, keeping exactly one separator
				// before the appended name.
				if(!dir.EndsWith("\\"))
					dir += "\\";
				string url = "file:///" + dir + "NewsPage\\NewsPgSF.htm";
				return url;
			}
		}

		/// <summary>
		/// Returns the path of the executable beside the assembly; whether the file exists is not
		/// checked.
		/// </summary>
		public static string RestartOutlookExe
		{
			get
			{
				string path = Assembly.GetExecutingAssembly().Location;
				string dir = Path.GetDirectoryName(path);
				if(!dir.EndsWith("\\"))
					dir += "\\";
				dir += "RestartOutlook.exe";
				return dir;
			}
		}

		/// <summary>
		/// Same folder logic as SingleFolderNewsPagePath; only the page file name depends on
		/// postManager, which must not be null.
		/// </summary>
		public static string GetNewsPageUrl(PostManager postManager)
		{
			string path = Assembly.GetExecutingAssembly().Location;
			string dir = Path.GetDirectoryName(path);
			if(!dir.EndsWith("\\"))
				dir += "\\";

			// Use the Outlook XP/2003 version if we're on XP or 2003. 
			// Otherwise, use the Outlook 2000 version. The 2000 version is
			// less scriptable on some security profiles.
			string url = "file:///" + dir;
			if(postManager.IsOutlookXP()) 
				url += "NewsPage\\NewsPage.htm";
			else
				url += "NewsPage\\NewsPg2K.htm";

			return url;
		}

		public static string GarbeBexFeedbackUrl 
		{
			get
			{
				// The user id is appended as a query parameter only when one is stored; with none
				// the URL ends at product=inbox.
				string url = GarbeBexOnlineBaseSslUrl + "/Feedback.aspx?product=inbox";
				if(UserNGID.Length > 0)
					url += "&userid=" + UserNGID;
				return url;
			}
		}

		public static DateTime FirstRunDate
		{
			get
			{
				// With no stored date the default is DateTime.MinValue formatted with the same
				// pattern, so ParseExact returns DateTime.MinValue, which callers can treat as
				// never.
				string dateStr = ReadCurrentUserString("FirstRunDate", DateTime.MinValue.ToString(DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo));
				return DateTime.ParseExact(dateStr, DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo);
			}
			// Invariant-culture text means a date written under one locale reads back under any
			// other.
			set { WriteCurrentUser("FirstRunDate", value.ToString(DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo)); }
		}

		public static bool ShowFeedbackMessage
		{
			get { return ReadCurrentUserBool("ShowFeedbackMessage", true); }
			set { WriteCurrentUser("ShowFeedbackMessage", value); }
		}

		public static string CurrentReport
		{
			get { return ReadCurrentUserString("CurrentReport", "ATTENTION"); }
			set { WriteCurrentUser("CurrentReport", value); }
		}

		public static int CurrentReportDinoDays
		{
			get { return ReadCurrentUserInt("CurrentReportDinoDays", 10); }
			set { WriteCurrentUser("CurrentReportDinoDays", value); }
		}

		public static bool IsWindowsVista
		{
			get 
			{
				var os = Environment.OSVersion;
				// Only Major is compared, so every 6.x version passes, not just 6.0.
				return os.Version.Major == 6;
			}
		}

		public static int TempSubscriptionId
		{
			// Reads as -2 until a value has been saved.
			get { return ReadCurrentUserInt("TempSubscriptionId", -2); }
			set { WriteCurrentUser("TempSubscriptionId", value); }
		}

		public static int PostStateUpdateInterval
		{
			get { return ReadCurrentUserInt("PostStateUpdateInterval", 5); }
			set { WriteCurrentUser("PostStateUpdateInterval", value); }
		}

		public static bool FixNewsPageUrls
		{
			get { return ReadCurrentUserBool("FixNewsPageUrls", true); }
			set { WriteCurrentUser("FixNewsPageUrls", value); }
		}

		public static bool PromptDeleteSubWithFolder
		{
			get { return ReadCurrentUserBool("PromptDeleteSubWithFolder", true); }
			set { WriteCurrentUser("PromptDeleteSubWithFolder", value); }
		}

		public static bool AutoDeleteSubWithFolder
		{
			get { return ReadCurrentUserBool("AutoDeleteSubWithFolder", true); }
			set { WriteCurrentUser("AutoDeleteSubWithFolder", value); }
		}

		public static bool ShowNewsPageWarning
		{
			get { return ReadCurrentUserBool("ShowNewsPageWarning", true); }
			set { WriteCurrentUser("ShowNewsPageWarning", value); }
		}

		public static bool SetNewsPageOnStartup
		{
			get { return ReadCurrentUserBool("SetNewsPageOnStartup", false); }
			set { WriteCurrentUser("SetNewsPageOnStartup", value); }
		}

		public static bool ShowFeedsFailedAddOnline
		{
			get { return ReadCurrentUserBool("ShowFeedsFailedAddOnline", true); }
			set { WriteCurrentUser("ShowFeedsFailedAddOnline", value); }
		}

		/// <summary>
		/// Empty string stands for no id; GarbeBexFeedbackUrl checks the length to decide whether
		/// to add it.
		/// </summary>
		public static string UserNGID
		{
			get { return ReadCurrentUserString("UserNGID", ""); }
			set { WriteCurrentUser("UserNGID", value); }
		}
		
		public static string UserNGEmailAddress
		{
			get 
			{
				string email = ReadCurrentUserString("UserNGEmailAddress", "");
				// Unlike most string settings, an empty stored value comes back as null, so
				// callers test for null rather than length.
				return email.Length > 0 ? email : null;
			}
			set { WriteCurrentUser("UserNGEmailAddress", value); }
		}

		public static bool UserAllowEmailUpdates
		{
			get { return ReadCurrentUserBool("UserAllowEmailUpdates", false); }
			set { WriteCurrentUser("UserAllowEmailUpdates", value); }
		}

		public static bool ShowSubscriptionOverload
		{
			get { return ReadCurrentUserBool("ShowSubscriptionOverload", true); }
			set { WriteCurrentUser("ShowSubscriptionOverload", value); }
		}

		public static int SubscriptionOverloadCount
		{
			get { return ReadCurrentUserInt("SubscriptionOverloadCount", 500); }
			set { WriteCurrentUser("SubscriptionOverloadCount", value); }
		}

		public static int SubOverloadMarkReadHoursPast
		{
			get { return ReadCurrentUserInt("SubOverloadMarkReadHoursPast", 24); }
			set { WriteCurrentUser("SubOverloadMarkReadHoursPast", value); }
		}
		
		public static bool ShowCleanupWarning
		{
			get { return ReadCurrentUserBool("ShowCleanupWarning", true); }
			set { WriteCurrentUser("ShowCleanupWarning", value); }
		}

		public static bool CleanupRemoveOlderPosts
		{
			get { return ReadCurrentUserBool("CleanupRemoveOlderPosts", true); }
			set { WriteCurrentUser("CleanupRemoveOlderPosts", value); }
		}

		public static int CleanupOlderPostsDays
		{
			// The default reuses DEFAULT_POLL_INTERVAL, so changing that constant also changes
			// this day count, Interval and GlobalSubUnsubscribeDays.
			get { return ReadCurrentUserInt("CleanupOlderPostsDays", DEFAULT_POLL_INTERVAL); }
			set { WriteCurrentUser("CleanupOlderPostsDays", value);	}
		}

		public static bool CleanupKeepTotalPosts
		{
			get { return ReadCurrentUserBool("CleanupKeepTotalPosts", true); }
			set { WriteCurrentUser("CleanupKeepTotalPosts", value); }
		}

		public static int CleanupKeepTotalPostsNum
		{
			get { return ReadCurrentUserInt("CleanupKeepTotalPostsNum", 200); }
			set { WriteCurrentUser("CleanupKeepTotalPostsNum", value); }
		}

		public static bool CleanupIgnoreFlaggedPosts
		{
			get { return ReadCurrentUserBool("CleanupIgnoreFlaggedPosts", true); }
			set { WriteCurrentUser("CleanupIgnoreFlaggedPosts", value); }
		}

		public static bool CleanupIgnoreUnreadPosts
		{
			get { return ReadCurrentUserBool("CleanupIgnoreUnreadPosts", true); }
			set { WriteCurrentUser("CleanupIgnoreUnreadPosts", value); }
		}

		public static bool CleanupArchivePosts
		{
			get { return ReadCurrentUserBool("CleanupArchivePosts", true); }
			set { WriteCurrentUser("CleanupArchivePosts", value); }
		}

		public static string CleanupArchiveFile
		{
			get 
			{
				String appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				// The default path is rebuilt from local application data on each read; any stored
				// value replaces it.
				return ReadCurrentUserString("CleanupArchiveFile", appData + @"\Microsoft\Outlook\SelreLixArchive.pst");
			}
			set { WriteCurrentUser("CleanupArchiveFile", value); }
		}

		public static string LastSelectedClipFolderEID
		{
			get { return ReadCurrentUserString("LastSelectedClipFolderEID", ""); }
			set { WriteCurrentUser("LastSelectedClipFolderEID", value); }
		}

		public static string LastSelectedClipFolderSID
		{
			get { return ReadCurrentUserString("LastSelectedClipFolderSID", ""); }
			set { WriteCurrentUser("LastSelectedClipFolderSID", value); }
		}


		public static DateTime LastSubOverloadWarning
		{
			get
			{
				// Same MinValue default and parse as FirstRunDate; LastCleanupRun below works the
				// same way.
				string dateStr = ReadCurrentUserString("LastSubOverloadWarning", DateTime.MinValue.ToString(DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo));
				return DateTime.ParseExact(dateStr, DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo);
			}
			set { WriteCurrentUser("LastSubOverloadWarning", value.ToString(DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo)); }
		}

		public static DateTime LastCleanupRun
		{
			get
			{
				string dateStr = ReadCurrentUserString("LastCleanupRun", DateTime.MinValue.ToString(DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo));
				return DateTime.ParseExact(dateStr, DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo);
			}
			set { WriteCurrentUser("LastCleanupRun", value.ToString(DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo)); }
		}


		public static InstallType InstallationType
		{
			get 
			{
				String val = ReadCurrentUserString("InstallationType", "NGOS");
				// ToUpper makes the match case-insensitive, so "nges" maps to NGES; any other
				// text, or no value, gives NGOS. The setter stores the enum name, which this test
				// accepts back.
				return val.ToUpper().Equals("NGES") ? InstallType.NGES : InstallType.NGOS;
			} 
			set { WriteCurrentUser("InstallationType", value.ToString()); } 
		}

		public static string DefaultDomainName 
		{
			get
			{
				return ReadCurrentUserString("DefaultDomainName", "");
			}
			set
			{
				WriteCurrentUser("DefaultDomainName", value);
			}
		}

		public static string NGOSBaseURL
		{
			get 
			{
				return ReadCurrentUserString("NGOSBaseURL", "http://services.feedvendor.example/");
			}
			set
			{
				if(value[value.Length-1] != '/')
					value += "/";

				if(value.Length < 7 || (!value.Substring(0,7).Equals("http://") && !value.Substring(0,8).Equals("https://")))
					value = "http://" + value;

				WriteCurrentUser("NGOSBaseURL", value);
			}
		}

		public static bool ActivationRequired
		{
			// Also chooses which token PRODUCT_TOKEN returns.
			get { return ReadCurrentUserBool("ActivationRequired", true); }
			set { WriteCurrentUser("ActivationRequired", value); }
		}

		public static string AuthenticationMethod
		{
			get { return ReadCurrentUserString("AuthenticationMethod", "Digest"); }
			set { WriteCurrentUser("AuthenticationMethod", value); }
		}

		public static bool UseLoginCredentials
		{
			get { return ReadCurrentUserBool("UseLoginCredentials", false); }
			set { WriteCurrentUser("UseLoginCredentials", value); }
		}

		public static bool AllowEditDomain
		{
			get { return ReadCurrentUserBool("AllowEditDomain", true); }
			set { WriteCurrentUser("AllowEditDomain", value); }
		}

		public static bool AllowNonSyncFeeds
		{
			get { return ReadCurrentUserBool("AllowNonSyncFeeds", true); }
			set { WriteCurrentUser("AllowNonSyncFeeds", value); }
		}

		public static bool ManageSubsShowList
		{
			get { return ReadCurrentUserBool("ManageSubsShowList", false); }
			set { WriteCurrentUser("ManageSubsShowList", value); }
		}

		public static string OrgCode
		{
			get { return ReadCurrentUserString("OrgCode", ""); }
			set { WriteCurrentUser("OrgCode", value); }
		}

		public static bool AskApplyAlertOptionToAll
		{
			get { return ReadCurrentUserBool("AskApplyAlertOptionToAll", true); }
			set { WriteCurrentUser("AskApplyAlertOptionToAll", value); }
		}

		public static bool AutoRefreshNewsPage
		{
			get { return ReadCurrentUserBool("AutoRefreshNewsPage", true); }
			set { WriteCurrentUser("AutoRefreshNewsPage", value); }
		}

		public static bool AutoEnableNewsPage
		{
			get { return ReadCurrentUserBool("AutoEnableNewsPage", false); }
			set { WriteCurrentUser("AutoEnableNewsPage", value); }
		}

		public static int SyncFailCount
		{
			get { return ReadCurrentUserInt("SyncFailCount", 0); }
			set { WriteCurrentUser("SyncFailCount", value); }
		}

		public static bool GetArchiveData
		{
			get { return ReadCurrentUserBool("GetArchiveData", true); }
			set { WriteCurrentUser("GetArchiveData", value); }
		}

		public static bool FetchFromSource
		{
			get { return ReadCurrentUserBool("FetchFromSource", false); }
			set { WriteCurrentUser("FetchFromSource", value); }
		}

		public static bool SyncServiceUnavailable
		{
			get { return ReadCurrentUserBool("SyncServiceUnavailable", false); }
			set { WriteCurrentUser("SyncServiceUnavailable", value); }
		}

		public static bool ShowFetchFromSourceMessage
		{
			get { return ReadCurrentUserBool("ShowFetchFromSourceMessage", true); }
			set { WriteCurrentUser("ShowFetchFromSourceMessage", value); }
		}

		public static string VersionNameWithoutBuild
		{
			get 
			{
				var ass = Assembly.GetExecutingAssembly();
				return ass.GetName().Version.Major + "." + ass.GetName().Version.Minor;
			}
		}

		public static bool NeverRedirect
		{
			get { return ConfigInfo.neverRedirect_; }
			set { ConfigInfo.neverRedirect_ = value; }
		}
		
		public static int Interval 
		{
			// Shares its default with CleanupOlderPostsDays and GlobalSubUnsubscribeDays through
			// DEFAULT_POLL_INTERVAL.
			get { return ReadCurrentUserInt("Interval", DEFAULT_POLL_INTERVAL); }
			set { WriteCurrentUser("Interval", value); }
		}

		public static string NewsFolderStoreID
		{
			// The stored value names carry a suffix the property names lack; code reading the
			// registry directly must use the suffixed names.
			get { return ReadCurrentUserString("NewsFolderStoreIDv10", ""); }
			set { WriteCurrentUser("NewsFolderStoreIDv10", value); }
		}
		
		public static string NewsFolderEntryID 
		{
			get { return ReadCurrentUserString("NewsFolderEntryIDv10", ""); }
			set { WriteCurrentUser("NewsFolderEntryIDv10", value); }
		}

		public static bool DebugMode
		{
			get 
			{
				// Debug mode stays on until a 0 is written.
				bool defvalue = true;
				
				return ReadCurrentUserBool("DebugMode", defvalue);
			}
			set { WriteCurrentUser("DebugMode", value); }
		}

		public static bool ShowBusyIcon
		{
			get { return ReadCurrentUserBool("ShowBusyIcon", true); }
			set { WriteCurrentUser("ShowBusyIcon", value); }
		}

		public static bool ShowProgress
		{
			get { return ReadCurrentUserBool("ShowProgress", true); }
			set { WriteCurrentUser("ShowProgress", value); }
		}
		
		public static int CBRowIndex
		{
			// Each of the CB position settings reads as -1 until a value has been saved, so
			// callers can tell an unsaved position from a saved one.
			get { return ReadCurrentUserInt("CBRowIndex", -1); }
			set { WriteCurrentUser("CBRowIndex", value); }
		}

		public static int CBLeft
		{
			get { return ReadCurrentUserInt("CBLeft", -1); }
			set { WriteCurrentUser("CBLeft", value); }
		}

		public static int CBTop
		{
			get { return ReadCurrentUserInt("CBTop", -1); }
			set { WriteCurrentUser("CBTop", value); }
		}

		public static int CBPos
		{
			get { return ReadCurrentUserInt("CBPos", -1); }
			set { WriteCurrentUser("CBPos", value); }
		}

		public static bool CBVisible
		{
			get { return ReadCurrentUserBool("CBVisible", true); }
			set { WriteCurrentUser("CBVisible", value); }
		}

		public static string ProxyAddress
		{
			get { return ReadCurrentUserString("ProxyAddress", ""); }
			set { WriteCurrentUser("ProxyAddress", value); }
		}

		public static string ProxyUser
		{
			get { return ReadCurrentUserString("ProxyUser", ""); }
			set { WriteCurrentUser("ProxyUser", value); }
		}

		public static string ProxyPassword
		{
			get
			{ 
				// The encrypted value wins; the plain-text ProxyPassword value is read only while
				// the encrypted one is empty. The setter writes only the encrypted name and leaves
				// any plain value in place.
				string encryptPassword = ReadCurrentUserString("ProxyPasswordEnc", "");
				if(encryptPassword.Length > 0)
					return NGUtils.DecryptString(encryptPassword);
				else
					return ReadCurrentUserString("ProxyPassword", "");
			}
			set 
			{
				WriteCurrentUser("ProxyPasswordEnc", NGUtils.EncryptString(value));
			}
		}

		public static string ProxyDomain
		{
			get { return ReadCurrentUserString("ProxyDomain", ""); }
			set { WriteCurrentUser("ProxyDomain", value); }
		}

		public static bool ProxyUseDefaultCredentials
		{
			get { return ReadCurrentUserBool("ProxyUseDefaultCredentials", true); }
			set { WriteCurrentUser("ProxyUseDefaultCredentials", value); }
		}

		public static bool BypassProxyOnLocal
		{
			get { return ReadCurrentUserBool("BypassProxyOnLocal", true); }
			set { WriteCurrentUser("BypassProxyOnLocal", value); }
		}

		public static bool ShowOldItems
		{
			get { return ReadCurrentUserBool("ShowOldItems", false); }
			set { WriteCurrentUser("ShowOldItems", value); }
		}

		public static bool RetrieveAtStartup
		{
			get { return ReadCurrentUserBool("RetrieveAtStartup", false); }
			set { WriteCurrentUser("RetrieveAtStartup", value); }
		}

		public static int RetrieveStartupWait
		{
			get { return ReadCurrentUserInt("RetrieveStartupWait", DEFAULT_STARTUP_DELAY); }
			set { WriteCurrentUser("RetrieveStartupWait", value); }
		}
				
		public static int ThreadCount
		{
			get { return ReadCurrentUserInt("ThreadCount", 3); }
			set { WriteCurrentUser("ThreadCount", value); }
		}
		
		public static int NewsPagePosts
		{
			get { return ReadCurrentUserInt("NewsPagePosts", 10); }
			set { WriteCurrentUser("NewsPagePosts", value); }
		}

		public static int NewsPageExcerpts
		{
			get { return ReadCurrentUserInt("NewsPageExcerpts", 1); }
			set { WriteCurrentUser("NewsPageExcerpts", value); }
		}

		public static bool NewsPageShowSidebar
		{
			get { return ReadCurrentUserBool("NewsPageShowSidebar", true); }
			set { WriteCurrentUser("NewsPageShowSidebar", value); }
		}
		
		public static string DefaultFolderEntryID 
		{
			get { return ReadCurrentUserString("DefaultFolderEntryID", ""); }
			set { WriteCurrentUser("DefaultFolderEntryID", value); }
		}

		public static string DefaultFolderName
		{
			get { return ReadCurrentUserString("DefaultFolderName", ""); }
			set { WriteCurrentUser("DefaultFolderName", value); }
		}

		public static bool DefaultFolderTypeAuto
		{
			get { return ReadCurrentUserBool("DefaultFolderTypeAuto", true); }
			set { WriteCurrentUser("DefaultFolderTypeAuto", value); }
		}

		public static bool RetrieveWhenOffline
		{
			get { return ReadCurrentUserBool("RetrieveWhenOffline", false); }
			set { WriteCurrentUser("RetrieveWhenOffline", value); }
		}

		public static string LicenseKey
		{
			get 
			{
				// Per-user value first; when that is empty the same key path under
				// HKEY_LOCAL_MACHINE is tried. The setter writes only per-user, so once a
				// non-empty key is set the machine-wide one is hidden.
				string retVal = ReadCurrentUserString("LicenseKey", "");

				// check the old location
				if(retVal.Equals(""))
				{
					// This read opens HKEY_LOCAL_MACHINE directly and does not take registryLock.
					RegistryKey r = Registry.LocalMachine.OpenSubKey(KEY_NAME);
					if(r != null)
					{
						retVal = r.GetValue("LicenseKey", "").ToString();
						r.Close();
					}
				}

				return retVal;
			}
			set { WriteCurrentUser("LicenseKey", value); }
		}

		public static string ExpInfo
		{
			// Returns the stored stamp as-is; nothing here checks it against the hash.
			get { return ReadCurrentUserString("ExpInfo20", ""); }
			set 
			{
				// The assigned value is not used: every assignment stores a fresh stamp 30 days
				// ahead of now, which is how SetTrialExpirationDate works. The stamp is base64 of
				// the ASCII yyyyMMdd date, an underscore, then base64 of the MD5 of that base64
				// text followed by a fixed suffix. The 8 date bytes give 12 base64 characters and
				// the 16-byte hash gives 24, so the stored text is 37 characters.
				DateTime dt = DateTime.Now.AddDays(30);
				
				ASCIIEncoding encode = new ASCIIEncoding();
				byte[] expBytes = encode.GetBytes(dt.ToString("yyyyMMdd"));
				String base64ExpString = Convert.ToBase64String(expBytes);
				
				String combinedString = base64ExpString + "GarbebexTrial";
				byte[] combinedBytes = encode.GetBytes(combinedString);

				System.Security.Cryptography.MD5CryptoServiceProvider csp = 
					new System.Security.Cryptography.MD5CryptoServiceProvider();

				byte[] md5hash = csp.ComputeHash(combinedBytes);
				String base64md5hash = Convert.ToBase64String(md5hash);

				WriteCurrentUser("ExpInfo20", base64ExpString + "_" + base64md5hash);
			}
		}

		public static ActivationStateEnum ActivationState
		{
			get
			{ 
				// With no stored state the default depends on NGOSSyncSubscriptions: 0 when sync
				// is on, 1 when off. Any stored int is cast without a range check.
				return (ActivationStateEnum)ReadCurrentUserInt("ActivationState", NGOSSyncSubscriptions ? 0 : 1); 
			}
			set
			{ 
				WriteCurrentUser("ActivationState", (int)value);
			}
		}

		public static int MaxSearchForFeedsResults
		{
			get 
			{ 
				return ReadCurrentUserInt("MaxSearchForFeedsResults", 10);
			}
			set
			{
				WriteCurrentUser ("MaxSearchForFeedsResults", value);
			}
		}

		public static void SetTrialExpirationDate()
		{
			// Any assignment to ExpInfo stamps the 30-day expiry; the empty string here is never
			// stored.
			ExpInfo = "";
		}
		
		public static bool ShowIEContextMenu
		{
			get
			{
				// The existence of the subkey is the whole state; the values inside it are not
				// checked.
				RegistryKey keyIE = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\MenuExt\Subscribe in GarbeBex Inbox");
				bool showIE = keyIE != null;
				if(keyIE != null) 
					keyIE.Close();
				return showIE;
			}
			set
			{
				if(value)
				{
					// set up context menu
					RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\MenuExt\Subscribe in GarbeBex Inbox");

					if(key != null)
					{
						string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
						string dir = Path.GetDirectoryName(path);
						if(!dir.EndsWith(@"\"))
							dir += @"\";
						
						string addref = dir + "addref.htm";
						
						// The Contexts value and the key's default value (null name) define the
						// menu entry; the default points at addref.htm beside the assembly.
						key.SetValue("Contexts", 34);
						key.SetValue(null, addref);

						key.Close();
					}
				}
				else
				{
					// CreateSubKey opens or creates the parent, and passing false to DeleteSubKey
					// means a missing entry is not an error, so turning the menu off twice is
					// harmless.
					RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\MenuExt");
					if(key != null)
						key.DeleteSubKey("Subscribe in GarbeBex Inbox", false);
				}
			}
		}

		public static string HelpPath
		{
			get
			{
				string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
				return Path.Combine(Path.GetDirectoryName(path), "SelreLix.chm");
			}
		}

		public static bool ShowNewMessageNotification
		{
			get { return ReadCurrentUserBool("ShowNewMessageNotification", true); }
			set { WriteCurrentUser("ShowNewMessageNotification", value); }
		}

		public static string PostingPlugInPath
		{
			get { return ReadCurrentUserString("PostingPlugInPath", "QuabeRex.dll"); }
			set { WriteCurrentUser("PostingPlugInPath", value); }
		}

		public static bool PostRemoveFontTags
		{
			get { return ReadCurrentUserBool("PostRemoveFontTags", false); }
			set { WriteCurrentUser("PostRemoveFontTags", value); }
		}

		public static bool PostCleanHtml
		{
			get { return ReadCurrentUserBool("PostCleanHtml", true); }
			set { WriteCurrentUser("PostCleanHtml", value); }
		}

		public static bool PostCleanRemovePrefixes
		{
			get { return ReadCurrentUserBool("PostCleanRemovePrefixes", true); }
		}
		
		public static bool PostCleanRemoveSpans
		{
			get { return ReadCurrentUserBool("PostCleanRemoveSpans", true); }
		}

		public static bool PostCleanRemoveXmlns
		{
			get { return ReadCurrentUserBool("PostCleanRemoveXmlns", true); }
		}

		public static bool PostCleanUseTidy
		{
			get { return ReadCurrentUserBool("PostCleanUseTidy", true); }
		}

		public static bool PostAlwaysEdit
		{
			get { return ReadCurrentUserBool("PostAlwaysEdit", false); }
			set { WriteCurrentUser("PostAlwaysEdit", value); }
		}

		public static bool PostPromptSave
		{
			get { return ReadCurrentUserBool("PostPromptSave", true); }
			set { WriteCurrentUser("PostPromptSave", value); }
		}

		public static bool PostPromptSaveOfflineOnly
		{
			get { return ReadCurrentUserBool("PostPromptSaveOfflineOnly", true); }
			set { WriteCurrentUser("PostPromptSaveOfflineOnly", value); }
		}

		public static bool ShowLinksAtBottom
		{
			get { return ReadCurrentUserBool("ShowLinksAtBottom", false); }
			set { WriteCurrentUser("ShowLinksAtBottom", value); }
		}

		public static bool QuoteWithFeedName
		{
			get { return ReadCurrentUserBool("QuoteWithFeedName", true); }
			set { WriteCurrentUser("QuoteWithFeedName", value); }
		}

		public static ProxyType ProxyServerType
		{
			get {
				// A stored value wins; -1 stands for none stored, which sends the read into the
				// legacy derivation below.
				int proxyType = ReadCurrentUserInt("ProxyServerType", -1);
				
				// are we in default proxy false; custom proxy true; no proxy notset? 
				if(proxyType == -1)
				{
					// Example: no stored type, UseDefaultProxy stored as 0 and ProxyAddress "  "
					// trims to empty, giving NoProxy; with a non-blank address it gives
					// CustomProxy. Nothing is written back, so this derivation repeats on every
					// read until the setter stores a type.
					bool useDefaultProxy = ConfigInfo.UseDefaultProxy;

					if(useDefaultProxy)
					{
						proxyType = (int)ProxyType.DefaultProxy;
					}
					else
					{
						// not default... custom or no proxy
						if(ConfigInfo.ProxyAddress.Trim().Length > 0)
							proxyType = (int)ProxyType.CustomProxy;
						else
							proxyType = (int)ProxyType.NoProxy;
					}
				}

				if(proxyType == -1)
					proxyType = (int)ProxyType.DefaultProxy;

				// A stored int outside 0..2 casts to an unnamed ProxyType value without error.
				return (ProxyType)proxyType;
			}
			set 
			{
				WriteCurrentUser("ProxyServerType", (int)value);
			}
		}
		
		// this is extra wacky because this is for legacy users upgrading that had a radio button configuration.
		//  We used to use default proxy false->notset; custom proxy true->true; no proxy false->false;
		//   we need to keep that info in case we switch back to false within this version.
		protected static bool UseDefaultProxy
		{
			get { return ReadCurrentUserBool("UseDefaultProxy", true); }
		}

		public static bool ProfileConfigExists()
		{
			// True when the Profiles subkey exists, even if no profile is under it.
			RegistryKey r = Registry.CurrentUser.OpenSubKey(ConfigInfo.KEY_NAME + @"\Profiles");
			bool found = false;

			if(r != null)
			{
				found = true;
				r.Close();
			}
			
			return found;
		}

		public static bool ProfileConfigExists(string profileName)
		{
			RegistryKey r = Registry.CurrentUser.OpenSubKey(ConfigInfo.KEY_NAME + @"\Profiles\" + profileName);
			bool found = false;

			if(r != null)
			{
				found = true;
				r.Close();
			}
			
			return found;
		}

		public static bool GetProfileConfigEnabled(string profileName)
		{
			RegistryKey r = Registry.CurrentUser.OpenSubKey(ConfigInfo.KEY_NAME + @"\Profiles\" + profileName);
			int enabled = 0;

			if(r != null)
			{
				// A missing profile key or Enabled value leaves 0, giving false; any nonzero value
				// gives true, and a non-integer string throws FormatException.
				enabled = int.Parse(r.GetValue("Enabled", 0).ToString());
				r.Close();
			}

			return (enabled == 0) ? false : true;
		}

		public static void SetProfileConfigEnabled(string profileName, bool enabled)
		{
			// CreateSubKey means setting an unknown profile creates its key; these profile methods
			// open keys directly, outside registryLock.
			RegistryKey r = Registry.CurrentUser.CreateSubKey(ConfigInfo.KEY_NAME + @"\Profiles\" + profileName);
			r.SetValue("Enabled", (enabled ? 1 : 0));
			r.Close();
		}

		public static bool MsgShowSavePostInfo
		{
			get { return ReadCurrentUserBool("MsgShowSavePostInfo", true); }
			set { WriteCurrentUser("MsgShowSavePostInfo", value); }
		}

		public static bool StartedThisVersion
		{
			// The value name embeds the full assembly version, so each new build reads false until
			// it is set; the setter writes 1 or 0 directly.
			get { return ReadCurrentUserBool(GetVersionStartedKeyName(), false); } 
			set { WriteCurrentUser(GetVersionStartedKeyName(), value ? 1 : 0); }
		}
		
		private static string GetVersionStartedKeyName()
		{
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			return "Started" + string.Format("_{0}_{1}_{2}_{3}", version.Major, version.Minor, version.Build, version.Revision);
		}

		public static bool SuppressStylesheet
		{
			get { return ReadCurrentUserBool("SuppressStylesheet", true); }
			set { WriteCurrentUser("SuppressStylesheet", value); }
		}
		
		/// <summary>
		/// The stylesheet names below are fixed file names, not read from the registry.
		/// </summary>
		public static string GetFullContentErrorStylesheet
		{
			// This is really computed, but we're non-customizable so leave it as get only
            get { return @"getFullContentError.xslt"; }
		}

		public static string GetFullContentFrameStylesheet
		{
			// This is really computed, but we're non-customizable so leave it as get only
            get { return @"getFullContentFrame.xslt"; }
		}

		public static string GetFullContentStylesheet
		{
			// This is really computed, but we're non-customizable so leave it as get only
			get { return "FullContent.xslt"; }
		}

		public static string DefaultRenderStylesheet
		{
			get
			{
				// A missing or empty stored name lets ShowLinksAtBottom pick the file at read
				// time; once a name is stored that option no longer affects the result.
				string defStyleSheet = ReadCurrentUserString("DefaultStylesheet", "");

				if(defStyleSheet.Length == 0)
				{
					if(ShowLinksAtBottom)
						defStyleSheet = "default (links at bottom).xslt";
					else
						defStyleSheet = "default.xslt";
				}

				return defStyleSheet;
			}
			set { WriteCurrentUser("DefaultStylesheet", value); }
		}

		public static int MaxNNTPMessages
		{
			get { return ReadCurrentUserInt("MaxNNTPMessages", 35); }
			set { WriteCurrentUser("MaxNNTPMessages", value); }
		}

		public static ExtensionConfig[] Extensions
		{
			get	
			{ 
				RegistryKey r = Registry.CurrentUser.OpenSubKey(KEY_NAME + @"\Extensions");
				// Returns null both when the Extensions key is missing and when it has no subkeys,
				// so callers test for null rather than an empty array.
				if(r != null)
				{
					string[] keys = r.GetSubKeyNames();
					if(keys.Length == 0)
						return null;
	
					ExtensionConfig[] extensionConfigs = new ExtensionConfig[keys.Length];
					for(int i = 0; i < keys.Length; i++)
					{					
						RegistryKey extKey = Registry.CurrentUser.OpenSubKey(KEY_NAME + @"\Extensions\" + keys[i]);
						// A slot stays null if its subkey cannot be opened between listing and
						// reading; missing Assembly or Type values come through as empty strings.
						if(extKey != null)
						{
							string assemblyPath = extKey.GetValue("Assembly", "").ToString();
							string type = extKey.GetValue("Type", "").ToString();
							extKey.Close();
							
							extensionConfigs[i] = new ExtensionConfig(assemblyPath, type);
						}
					}
					return extensionConfigs;
				}
				return null;
			} 
		}

		public static bool NGOSSyncSubscriptions
		{
			// Also decides the default of ActivationState.
			get { return ReadCurrentUserBool("NGOSSyncSubscriptions", false); } 
			set { WriteCurrentUser("NGOSSyncSubscriptions", value); }
		}

		public static string LocationName
		{
			// The stored value name differs from the property name; the default is built from the
			// machine name, e.g. PC1 gives Inbox-PC1.
			get { return ReadCurrentUserString("NGOSSyncMachineID", "Inbox-" + System.Environment.MachineName); }
			set { WriteCurrentUser("NGOSSyncMachineID", value); }
		}

		public static int LocationID
		{
			get { return ReadCurrentUserInt("LocationID", -1); }
			set { WriteCurrentUser("LocationID", value); }
		}

		public static string NGOSUsername
		{
			get { return ReadCurrentUserString("NGOSUsername", ""); }
			set { WriteCurrentUser("NGOSUsername", value); }
		}

		public static string NGOSPassword
		{
			get 
			{ 
				// Decryption runs only on non-empty text, so nothing stored gives an empty string.
				string encPassword = ReadCurrentUserString("NGOSPasswordEnc", "");
				if(encPassword.Length > 0)
					encPassword = NGUtils.DecryptString(encPassword);
				return encPassword;
			}
			set { WriteCurrentUser("NGOSPasswordEnc", NGUtils.EncryptString(value)); }
		}

		public static string InstallDir
		{
			// A null value name writes the key's default (unnamed) value; there is no getter.
			set { WriteCurrentUser(null, value); }
		}

		public static string NGOSSyncURL
		{
			// Read-only here; only a value already present in the registry overrides the built-in
			// address. The two base URLs below work the same way.
			get { return ReadCurrentUserString("NGOSSyncURL", "https://services.feedvendor.example/ngws/svc/Subscription.asmx"); } 
		}

		public static string GarbeBexOnlineBaseUrl
		{
			get { return ConfigInfo.ReadCurrentUserString("GarbeBexOnlineBaseUrl", "http://www.feedvendor.example"); }
		}
		
		public static string GarbeBexOnlineBaseSslUrl
		{
			get { return ConfigInfo.ReadCurrentUserString("GarbeBexOnlineBaseSslUrl", "https://www.feedvendor.example"); }
		}

		public static bool AlwaysCheckFeedPrefix
		{
			get { return ReadCurrentUserBool("AlwaysCheckFeedPrefix", true); }
			set { WriteCurrentUser("AlwaysCheckFeedPrefix", value); }
		}

		public static bool RefreshProxyOnRetrieve
		{
			get { return ReadCurrentUserBool("RefreshProxyOnRetrieve", true); }
		}

		public static bool UseSlowSort
		{
			// Parsed as an int and compared with zero, the same rule ReadCurrentUserBool applies;
			// with the default 1 the result is true.
			get { return ReadCurrentUserInt("UseSlowSort", 1) == 0 ? false : true; }
		}
		
		public static bool UseFastAddMode
		{
			get { return ReadCurrentUserBool("UseFastAddMode", true); }
			set { WriteCurrentUser("UseFastAddMode", value); }
		}

		public static bool UpdateNOGSOnShutdown
		{
			get { return ReadCurrentUserBool("UpdateNOGSOnShutdown", true); }
			set { WriteCurrentUser("UpdateNOGSOnShutdown", value); }
		}
		
		public static string ExpirationDate
		{
			get { return ReadCurrentUserString("ExpirationDate", ""); }
			set { WriteCurrentUser("ExpirationDate", value); }
		}

		public static string LastCheckDate
		{
			get { return ReadCurrentUserString("LastCheckDate", ""); }
			set { WriteCurrentUser("LastCheckDate", value); }
		}

		public static string LastTaxonomyRetrieval
		{
			get { return ReadCurrentUserString("LastTaxonomyRetrieval", ""); }
			set { WriteCurrentUser("LastTaxonomyRetrieval", value); }
		}

		public static bool CleanupWizardPrompt
		{
			get { return ReadCurrentUserBool("CleanupWizardPrompt", true); }
			set { WriteCurrentUser("CleanupWizardPrompt", value); }
		}

		public static bool ShowInvalidClipWarning
		{
			get { return ReadCurrentUserBool("ShowInvalidClipWarning", true); }
			set { WriteCurrentUser("ShowInvalidClipWarning", value); }
		}

		public static string SubscriptionsDialogBounds
		{
			get { return ReadCurrentUserString("SubscriptionsDialogBounds", ""); }
			set { WriteCurrentUser("SubscriptionsDialogBounds", value); }
		}
		
		public static string ClippingsFolderStoreID
		{
			get { return ReadCurrentUserString("ClippingsFolderStoreID", ""); }
			set { WriteCurrentUser("ClippingsFolderStoreID", value); }
		}
		
		public static string ClippingsFolderEntryID 
		{
			get { return ReadCurrentUserString("ClippingsFolderEntryID", ""); }
			set { WriteCurrentUser("ClippingsFolderEntryID", value); }
		}

		public static string MyPodcastFolderEntryID
		{
			get { return ReadCurrentUserString("MyPodcastFolderEntryID", ""); }
			set { WriteCurrentUser("MyPodcastFolderEntryID", value); }
		}

		public static string MyPodcastNGFolderID
		{
			get { return ReadCurrentUserString("MyPodcastNGFolderID", ""); }
			set { WriteCurrentUser("MyPodcastNGFolderID", value); }
		}

		public static bool ShowClipCopyWarning
		{
			get { return ReadCurrentUserBool("ShowClipCopyWarning", true); }
			set { WriteCurrentUser("ShowClipCopyWarning", value); }
		}

		public static bool DeleteClipCopies
		{
			get { return ReadCurrentUserBool("DeleteClipCopies", true); }
			set { WriteCurrentUser("DeleteClipCopies", value); }
		}
		
		public static string FeedStationExePath
		{
			get 
			{
				string keyVal = "";
				// Reads the default value of the App Paths entry under HKEY_LOCAL_MACHINE; an
				// absent key gives an empty string, and finally closes the key even if GetValue
				// throws.
				RegistryKey key = Registry.LocalMachine.OpenSubKey(ConfigInfo.FS_APP_PATH);
				if (key != null) 
				{
					try 
					{
						keyVal = key.GetValue("", "").ToString();
					} 
					finally 
					{
						key.Close();
					}
				}
				return keyVal;
			} 
		}
		
		public static string PodcastFileExtenstions
		{
			get 
			{ 
				// Semicolon-separated list; the trailing semicolon leaves an empty last entry,
				// which IsPodcastExtension never matches against a non-empty extension.
				return ReadCurrentUserString("PodcastFileExtensions", "mp3;aac;mb4;wma;"); 
			} 
			set 
			{ 
				WriteCurrentUser("PodcastFileExtensions", value); 
			}
		}

		public static bool ShowPodcastNotUnderMyPodcastWarning
		{
			get { return ReadCurrentUserBool("ShowPodcastNotUnderMyPodcastWarning", true); }
			set { WriteCurrentUser("ShowPodcastNotUnderMyPodcastWarning", value); }
		}

		public static string NGOELicenseKey 
		{
			get { return ReadCurrentUserString("NGOELicenseKey", ""); }
			set { WriteCurrentUser("NGOELicenseKey", value); }
		}

		public static string NGOELKEncrypt
		{
			get 
			{ 
				// Stored only through encryption here; with nothing stored the result is an empty
				// string.
				string encKey = ReadCurrentUserString("NGOELKEncrypt", "");

				if(encKey.Length > 0)
					return NGUtils.DecryptString(encKey);
				
				// fall back and use the non encrypted key
				return ReadCurrentUserString("NGOELKEncrypt", "");
			}
			set 
			{ 
				WriteCurrentUser("NGOELKEncrypt", NGUtils.EncryptString(value));
			}
		}		

		public static bool GlobalSubNGOSSync
		{
			get { return ReadCurrentUserBool("GlobalSubNGOSSync", true); }
			set { WriteCurrentUser("GlobalSubNGOSSync", value); }
		}

		public static bool GlobalSubTreatModAsNew
		{
			get { return ReadCurrentUserBool("GlobalSubTreatModAsNew", false); }
			set { WriteCurrentUser("GlobalSubTreatModAsNew", value); }
		}

		public static bool GlobalSubOverrideRetrieval
		{
			get { return ReadCurrentUserBool("GlobalSubOverrideRetrieval", false); }
			set { WriteCurrentUser("GlobalSubOverrideRetrieval", value); }
		}

		public static int GlobalSubOverridInterval
		{
			get { return ReadCurrentUserInt("GlobalSubOverridInterval", 30); }
			set { WriteCurrentUser("GlobalSubOverridInterval", value); }
		}

		public static bool GlobalSubIncludeInNewsPage
		{
			get { return ReadCurrentUserBool("GlobalSubIncludeInNewsPage", true); }
			set { WriteCurrentUser("GlobalSubIncludeInNewsPage", value); }
		}

		public static bool GlobalSubRetrieveWebPage
		{
			get { return ReadCurrentUserBool("GlobalSubRetrieveWebPage", false); }
			set { WriteCurrentUser("GlobalSubRetrieveWebPage", value); }
		}

		public static bool GlobalSubDownloadEnclosure
		{
			get { return ReadCurrentUserBool("GlobalSubDownloadEnclosure", false); }
			set { WriteCurrentUser("GlobalSubDownloadEnclosure", value); }
		}

		public static bool GlobalSubDefaultRender
		{
			get { return ReadCurrentUserBool("GlobalSubDefaultRender", true); }
			set { WriteCurrentUser("GlobalSubDefaultRender", value); }
		}

		public static bool GlobalSubSpecificRender
		{
			get { return ReadCurrentUserBool("GlobalSubSpecificRender", false); }
			set { WriteCurrentUser("GlobalSubSpecificRender", value); }
		}

		public static bool GlobalSubAutoClipPodcast
		{
			get { return ReadCurrentUserBool("GlobalSubAutoClipPodcast", false); }
			set { WriteCurrentUser("GlobalSubAutoClipPodcast", value); }
		}

		public static bool GlobalSubAutoFSPodcast
		{
			get { return ReadCurrentUserBool("GlobalSubAutoFSPodcast", false); }
			set { WriteCurrentUser("GlobalSubAutoFSPodcast", value); }
		}
		
		public static int GlobalSubPodcastFolderID
		{
			get { return ReadCurrentUserInt("GlobalSubPodcastFolderID", 0); }
			set { WriteCurrentUser("GlobalSubPodcastFolderID", value); }
		}

		public static bool GlobalSubUnsubscribe
		{
			get { return ReadCurrentUserBool("GlobalSubUnsubscribe", false); }
			set { WriteCurrentUser("GlobalSubUnsubscribe", value); }
		}

		public static int GlobalSubUnsubscribeDays
		{
			get { return ReadCurrentUserInt("GlobalSubUnsubscribeDays", DEFAULT_POLL_INTERVAL); }
			set { WriteCurrentUser("GlobalSubUnsubscribeDays", value);	}
		}

		public static bool GlobalSubTestDrive
		{
			get { return ReadCurrentUserBool("GlobalSubTestDrive", false); }
			set { WriteCurrentUser("GlobalSubTestDrive", value); }
		}

		public static int GlobalSubTestDriveDays
		{
			get { return ReadCurrentUserInt("GlobalSubTestDriveDays", 5); }
			set { WriteCurrentUser("GlobalSubTestDriveDays", value);	}
		}

		public static bool GlobalSubCollectAttention
		{
			get { return ReadCurrentUserBool("GlobalSubCollectAttention", true); }
			set { WriteCurrentUser("GlobalSubCollectAttention", value); }
		}

		public static bool ShowSearchBar
		{
			get { return ReadCurrentUserBool("ShowSearchBar", true); }
			set { WriteCurrentUser("ShowSearchBar", value); }
		}

		public static bool AutoCheckForUpdates
		{
			get { return ReadCurrentUserBool("AutoCheckForUpdates", true); }
			set { WriteCurrentUser("AutoCheckForUpdates", value); }
		}

		public static bool CheckForBetaReleases
		{
			get { return ReadCurrentUserBool("CheckForBetaReleases", false); }
			set { WriteCurrentUser("CheckForBetaReleases", value); }
		}

		public static int AlertOptions
		{
			// 1023 has its ten low bits set, so all nine ALERT_ flags (1 through 256) start on,
			// plus the 512 bit.
			get { return ReadCurrentUserInt("AlertOptions", 1023); }
			set { WriteCurrentUser("AlertOptions", value); }
		}
		public static bool ScrollDownloadProgress
		{
			get { return ReadCurrentUserBool("ScrollDownloadProgress", true); }
			set { WriteCurrentUser("ScrollDownloadProgress", value); }
		}
		
		/// <summary>
		/// Expects a leading dot and compares case-sensitively: ".mp3" becomes "mp3" and matches
		/// the first default entry; "mp3" without a dot returns false at once; ".MP3" finds no
		/// match. A null ext throws inside the try, is logged and gives false.
		/// </summary>
		public static bool IsPodcastExtension(string ext)
		{
			bool found = false;

			try
			{
				// strip off the dot
				if (ext.Length > 0 && ext[0] == '.')
				{
					ext = ext.Substring(1, ext.Length - 1);
				}
				else
					return false;

				// loop through podcast file extensions to check for a match
				String[] podcastExtensions = ConfigInfo.PodcastFileExtenstions.Split(';');
				for(int i = 0; i < podcastExtensions.Length; i++)
				{
					if(podcastExtensions[i].Length > 0 && podcastExtensions[i][0] == '.')
					{
						podcastExtensions[i] = podcastExtensions[i].Substring(1, podcastExtensions[i].Length - 1);
					}
					if(podcastExtensions[i].Equals(ext))
					{
						found = true;
						break;
					}
				}
			}
			catch(Exception ex) 
			{ 
				SelreLix.Util.Logger.Debug("IsPodcastExtension", ex);
			} 

			return found;
		}

		public static bool ShowGettingStartedDialog
		{
			get { return ReadCurrentUserBool("ShowGettingStartedDialog", true); }
			set { WriteCurrentUser("ShowGettingStartedDialog", value); }
		}
		
		#region GarbeBexOnline Subscription & Notice keys

		public static bool ShowAskSync
		{
			get { return ReadCurrentUserBool("ShowAskSync", true); }
			set { WriteCurrentUser("ShowAskSync", value); }
		}

		public static bool ShowAskResetAttention
		{
			get { return ReadCurrentUserBool("ShowAskResetAttention", true); }
			set { WriteCurrentUser("ShowAskResetAttention", value); }
		}

		public static bool ShowAskResetTotalBlogCount
		{
			get { return ReadCurrentUserBool("ShowAskResetTotalBlogCount", true); }
			set { WriteCurrentUser("ShowAskResetTotalBlogCount", value); }
		}

		public static bool ShowAskResetTotalClipCount
		{
			get { return ReadCurrentUserBool("ShowAskResetTotalClipCount", true); }
			set { WriteCurrentUser("ShowAskResetTotalClipCount", value); }
		}

		public static bool ShowAskResetTotalFlagCount
		{
			get { return ReadCurrentUserBool("ShowAskResetTotalFlagCount", true); }
			set { WriteCurrentUser("ShowAskResetTotalFlagCount", value); }
		}

		public static bool ShowAskResetTotalForwardCount
		{
			get { return ReadCurrentUserBool("ShowAskResetTotalForwardCount", true); }
			set { WriteCurrentUser("ShowAskResetTotalForwardCount", value); }
		}

		public static bool ShowAskDeleteSubscription
		{
			get { return ReadCurrentUserBool("ShowAskDeleteSubscription", true); }
			set { WriteCurrentUser("ShowAskDeleteSubscription", value); }
		}

		#endregion

		public static string ImagePath
		{
			get
			{
				string path = Assembly.GetExecutingAssembly().Location;
				string dir = "";

				//did we install to turn off image link translation
				OperatingSystem os = Environment.OSVersion;
				// Only NT-family platforms get a path; everywhere else the result is an empty
				// string.
				if( os.Platform == PlatformID.Win32NT) //appears to be good enough
				{
					dir = Path.GetDirectoryName(path);
					if(!dir.EndsWith(@"\"))
						dir += @"\";

					// Every backslash is doubled, e.g. C:\Prog\ becomes C:\\Prog\\.
					dir = dir.Replace(@"\", @"\\");
				}
				return dir;
			}
		}

		public static int SubscriptionWarnings
		{
			get { return ReadCurrentUserInt("SubscriptionWarnings", 0); }
			set { WriteCurrentUser("SubscriptionWarnings", value); }
		}

		public static int SubscritionDaysRemaining
		{
			get { return ReadCurrentUserInt("SubscritionDaysRemaining", 0); }
			set { WriteCurrentUser("SubscritionDaysRemaining", value); }
		}
			
		public static bool ShowConnectionFailedOnStartup 
		{
			get { return ReadCurrentUserBool("ShowConnectionFailedOnStartup", true); }
			set { WriteCurrentUser("ShowConnectionFailedOnStartup", value); }
		}

		public static string SupportEmail 
		{
			get { return ReadCurrentUserString("SupportEmail", "beta@feedvendor.example"); }
			set { WriteCurrentUser("SupportEmail", value); }
		}
		
		// Update threads read and write settings at once; Mono's registry is not safe for that.
		private static readonly object registryLock = new object();

		/// <summary>
		/// CreateSubKey opens the key or creates it, so the first write for a new user creates
		/// Software\GarbeBex\Inbox under HKCU.
		/// </summary>
		private static void WriteCurrentUser(string valueName, int newVal)
		{
			lock(registryLock)
			{
				RegistryKey r = Registry.CurrentUser.CreateSubKey(KEY_NAME);
				try
				{
					// An int is written as a DWORD; bool settings arrive here as 1 or 0 and the
					// readers parse them back.
					r.SetValue(valueName, newVal);
				}
				finally
				{
					r.Close();
				}
			}
		}

		private static void WriteCurrentUser(string valueName, bool newVal)
		{
			// Booleans are stored as 1 or 0 so ReadCurrentUserBool can read them through the int
			// path.
			WriteCurrentUser(valueName, newVal ? 1 : 0);
		}

		private static void WriteCurrentUser(string valueName, String newVal)
		{
			lock(registryLock)
			{
				RegistryKey r = Registry.CurrentUser.CreateSubKey(KEY_NAME);
				// Written as a string value; ReadCurrentUserInt parses strings too, so a digit
				// string written here still reads back as an int.
				r.SetValue(valueName, newVal);
				r.Close();
			}
		}

		private static bool ReadCurrentUserBool(string valueName, bool defValue)
		{
			// The default is mapped to 1 or 0 first, so a missing value returns defValue; any
			// nonzero stored value, e.g. 2, is true.
			return ReadCurrentUserInt(valueName, defValue ? 1 : 0) == 0 ? false : true;
		}

		private static int ReadCurrentUserInt(string valueName, int defValue)
		{
			int retVal = defValue;

			lock(registryLock)
			{
				RegistryKey r = Registry.CurrentUser.OpenSubKey(KEY_NAME);
				if(r != null)
				{
					try
					{
						// Passing defValue to GetValue makes a missing value behave like a missing
						// key. The result goes through ToString and int.Parse, so a DWORD and a
						// numeric string both work, while text such as "True" throws
						// FormatException out to the property's caller.
						object val = r.GetValue(valueName, defValue);
						if(val != null)
							retVal = int.Parse(val.ToString());
					}
					finally
					{
						r.Close();
					}
				}
			}
			return retVal;
		}

		private static string ReadCurrentUserString(string valueName, string defaultValue)
		{
			string retVal = defaultValue;
			lock(registryLock)
			{
				RegistryKey r = Registry.CurrentUser.OpenSubKey(KEY_NAME);
				if(r != null)
				{
					try
					{
						// Non-string values come back through ToString, e.g. a DWORD 5 reads as
						// "5".
						object val = r.GetValue(valueName, defaultValue);
						if(val != null)
							retVal = val.ToString();
					}
					finally
					{
						r.Close();
					}
				}
			}

			return retVal; 
		}
		
		// Outlook 2007 Specific DWORD keys
		public static readonly string OUTLOOK_07_SECURITY_KEY = "SOFTWARE\\Policies\\Microsoft\\Office\\12.0\\Outlook\\Security";

		public static bool OutlookSecurityNonDefaultStoreScript
		{
			get
			{
				// True only when NonDefaultStoreScript parses as exactly 1; an absent key or value
				// gives false. The key is opened directly, outside registryLock.
				bool retVal = false;

				RegistryKey r = Registry.CurrentUser.OpenSubKey(OUTLOOK_07_SECURITY_KEY);

				if(r != null)
				{
					try
					{
						int nds = int.Parse(r.GetValue("NonDefaultStoreScript", "0").ToString());
						retVal = (nds == 1) ? true : false;
					}
					finally
					{
						r.Close();
					}
				}

				return retVal;
			}
			set
			{
				RegistryKey r = Registry.CurrentUser.CreateSubKey(OUTLOOK_07_SECURITY_KEY);

				if(r != null)
				{
					try
					{
						r.SetValue("NonDefaultStoreScript", 1);
					}
					finally
					{
						r.Close();
					}
				}
			}
		}

		public static string DumpRegistry()
		{
			// CreateSubKey means dumping creates the product key if it is absent. The output has
			// each key's full name in brackets, then one "name: value" line per value, going
			// depth-first into subkeys.
			RegistryKey r = Registry.CurrentUser.CreateSubKey(KEY_NAME);
			StringBuilder regValues = new StringBuilder();
			PrintRegistryInfo(r, regValues);
			return regValues.ToString();
		}

		public static void PrintRegistryInfo(RegistryKey regKey, StringBuilder sbRegDump)
		{
			sbRegDump.Append("\r\n[" + regKey.Name + "]\r\n");

			string[] values = regKey.GetValueNames();
			foreach (string valueName in values)
			{
				// The key's default value prints with an empty name before the colon; array values
				// print as their type name, since that is what ToString returns for an array.
				sbRegDump.Append(valueName + ": " + regKey.GetValue(valueName).ToString() + "\r\n");
			}

			string[] subKeys = regKey.GetSubKeyNames();
			foreach (string subKeyName in subKeys)
			{
				// Recursion visits every subkey in turn, so sections such as Profiles and
				// Extensions and their children follow the root's values.
				PrintRegistryInfo(regKey.OpenSubKey(subKeyName), sbRegDump);
			}
		}		
	}
}
