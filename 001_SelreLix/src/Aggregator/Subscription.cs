/*
 * Models one feed subscription: it reads and writes the subscription as OPML outline elements,
 * decides whether it is private, builds credentials and the sync URL, and turns a downloaded RSS
 * stream into an aggregate XmlDocument. CreateSubscription picks NNTPSubscription for news and
 * nntp URLs and RSSSubscription for all other URLs. CreateFromOPML and Discover both build through
 * it. CreateFromOPML reads credentials, creates the instance, calls ReadFromOPML, and only then
 * decides privacy if no private attribute was read. RetrieveAndParse gets a stream from the
 * abstract Go, checks Status, and parses under the caller's lock. That parse runs between the
 * PrepareParse and FinishParse hooks and calls IsItemNew for each item.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Collections;
using System.Text.RegularExpressions;
using System.Web;
using SelreLix.Util;

using GarbeBex.Syndication;

namespace SelreLix.Aggregator

	{
	/// <summary>
	/// Instances sort by title through CompareTo. Equality and hashing use the URL and credential
	/// fields instead, so two subscriptions can sort as equal without being Equal.
	/// </summary>
	public abstract class Subscription : IComparable
	{	
		/// <summary>
		/// Joins folder levels in GetFolderName and splits them in GetFolderComponents. For
		/// example, "News" and "Tech" become "News\nTech", and that splits back into two parts.
		/// </summary>
		internal const char FOLDER_SEPARATOR = '\n';
		
		/// <summary>
		/// Set by the constructor, Reset, SetStatus and the parse paths. RetrieveAndParse parses
		/// only when Go leaves it at Succeeded.
		/// </summary>
		public enum State {Idle, Working, Succeeded, InvalidXml, Failed, Gone };
		/// <summary>
		/// The numbers are fixed. GetCredentialModeString turns Default into "true", NGOS into
		/// "ngos", and both Custom and None into "false" for OPML.
		/// </summary>
		public enum CredentialMode {Default=0, NGOS=1, Custom=2, None=3 };

		/// <summary>
		/// Namespace URI for all extension attributes this class reads and writes. The ng prefix
		/// below matches the qualified names that ReadCredentialsFromOPML looks up.
		/// </summary>
		public static readonly String NG_OPML_URL = ConfigInfo.NG_OPML_URL;
		public static readonly String NG_OPML_NS_PREFIX = "ng";

		// Holds important variables such as status of download and user info.
		//
		private State status_;

		private String url_;
		private String title_;
		private String link_;
		private String description_;
		/// <summary>
		/// Empty means no sync URL, and IsSynchronized is then false. A relative value read from
		/// OPML is made absolute with the configured base URL.
		/// </summary>
		String syncXmlUrl_;
		private String errorMessage_;


		private String folderName_ = ConfigInfo.DefaultFolderName;
		private bool autoFolderName_ = ConfigInfo.DefaultFolderTypeAuto;
		
		private CredentialMode credentialMode_ = CredentialMode.None;
		private String userName_ = "";
		private String password_ = "";
		private String domain_ = "";

		// Extended properties:

		private bool useGuid_; 
		private int interval_;
		private DateTime lastChecked_;
		private bool downloadAttachments_;
		private int id_;
		private int folderId_;
		private bool isPrivate_;
		
		private bool includeInNewsPage_ = true;
		private String renderTransformPath_ = "";
		
		/// <summary>
		/// Appended as the tok query value in SyncUrl. It is overwritten by the channel token on
		/// every parse.
		/// </summary>
		String syncToken_ = "";				// user supplied

		private String localFolderEID_ = "";
		/// <summary>
		/// Set only by ReadFromOPML when a private attribute is present. CreateFromOPML then keeps
		/// that value instead of working out privacy itself.
		/// </summary>
		private bool isPrivateRecorded = false; // tells whether we've explicitly marked this subscription as private

		/// <summary>
		/// Filled only from OPML or CopyServerProperties. This class only exposes them read-only.
		/// </summary>
		private bool unseen_ = true;		// hot & cold from aggregator
		private bool unread_ = true;		// hot & cold from aggregator

		/// <summary>
		/// When GetArchiveData is off, the unread flag in SyncUrl is the negation of this value.
		/// RetrieveAndParse overwrites it on each call.
		/// </summary>
		bool showReadItems_ = ConfigInfo.ShowOldItems;

		private bool retrieveFullContent;

		private bool clipPodcast;
		private bool feedStationPodcast;
		private string ngpodcastFolderID = ConfigInfo.MyPodcastNGFolderID; 

		// additional properties added for trial subscriptions
		private int unsubscribeDays;
		/// <summary>
		/// These initializers capture the clock when the object is built. ReadFromOPML replaces
		/// them when the matching attributes exist.
		/// </summary>
		private DateTime lastUpdate = DateTime.UtcNow;
		private DateTime lastUpdateLocal = DateTime.Now;
		private DateTime testDriveStarted = DateTime.UtcNow;
		/// <summary>
		/// MinValue means no post date has been recorded. LastPostPubDateSortableString then yields
		/// "00010101000000".
		/// </summary>
		private DateTime lastPostPubDate = DateTime.MinValue;
		private int testDriveDays;
		private int testDriveWarnings;

		// offline mode
		private bool moveOnline = false;
	
		private bool collectAttentionData = ConfigInfo.GlobalSubCollectAttention;
		private string userActions = "";
		private int feedScore;
		private int numPostsEverClipped;
		private int numPostsEverFlagged;
		private int numPostsEverEmailedTo;
		private int numPostsEverBlogged;
		private int numVisits;

		/// <summary>
		/// Created empty by the uri constructor for derived types. This class does not read them.
		/// </summary>
		protected ArrayList tmpMD5Sigs_;
		protected ArrayList tmpGuidSigs_;
		/// <summary>
		/// Set in the finally block of ParseIntoAggregateForm, so it holds the count from the last
		/// parse even if that parse threw.
		/// </summary>
		protected int iNumItemsInFeed = 0;
		public bool shutdown = false;

		/// <summary>
		/// Null titles compare as empty strings, so they sort before every non-empty title. Any
		/// argument that is not a Subscription, null included, throws ArgumentException.
		/// </summary>
		public int CompareTo(Object obj)
		{
			Subscription another = obj as Subscription;
			if (another != null) 
			{
				String str1 = this.title_ == null ? "" : this.title_;
				String str2 = another.title_ == null ? "" : another.title_;
				return str1.CompareTo(str2);
			} 
			else 
			{
				throw new ArgumentException("Must be of type Subscription");
			}
		}

		public State Status 
		{
			get { return status_; }
		}

		public String url 
		{
			get { return url_; }
			set { this.url_ = value; }
		}

		public String title 
		{
			get { return title_; }
			set { title_ = value; title_.Trim(); }
		}

		public String link 
		{
			get { return this.link_; }
		}

		/// <summary>
		/// Same field as Status, but writable. Status is the read-only view.
		/// </summary>
		public State status 
		{
			get { return this.status_; }
			set { this.status_ = value; }
		}

		public String errorMessage
		{
			get { return errorMessage_; }
		} 

		protected void SetErrorMessage(String newValue)
		{ 
			errorMessage_ = newValue;
		}

		public String FolderName
		{
            get { return folderName_; }
            set { folderName_ = value; }
		}

		public bool AutoFolderName
		{
            get { return autoFolderName_; }
            set { autoFolderName_ = value; }
		}


		public String description 
		{
			get { return this.description_; }
		}
		
		public CredentialMode SubscriptionCredentialMode
		{
            get {return this.credentialMode_; }
            set { this.credentialMode_ = value; }
		}

		public String UserName
		{
			get { return this.userName_;}
			set { this.userName_ = value; }
		}

		public String Password
		{
			get { return this.password_;}
			set { this.password_ = value;} 
		}

		/// <summary>
		/// Logs every write at debug level together with the current title.
		/// </summary>
		public int Id 
		{
			set
			{
				Logger.Log(Logger.Level.DEBUG, "Writing new ID: {0} for {1}", value, this.title_);
				this.id_ = value;

			}
			get 
			{
				return this.id_;
			}
		}

		public bool IsPrivate 
		{
			// When ActivationRequired is false, any value is stored as false, so a subscription
			// can only be private when activation is required.
			set 
			{
				if (ConfigInfo.ActivationRequired==false)
                {
                	this.isPrivate_ = false; 
				}
				else
				{
					this.isPrivate_ = value; 
				}
				
			}
			get 
			{
				return this.isPrivate_;
			}
		}

		public int FolderId 
		{
			set 
			{
				this.folderId_ = value;
			
			}
			get 
			{
				return this.folderId_;
			}
		}
		
		public String Domain 
		{
			set 
			{
				this.domain_ = value;
			}
			get 
			{
				return this.domain_;
			}
		}
		
		public bool UseGuid
		{
			set { this.useGuid_ = value; }
			get { return this.useGuid_; }
		}

		public int Interval
		{
			set { this.interval_ = value; }
			get { return this.interval_; }
		}

		public DateTime LastChecked
		{
			set { this.lastChecked_ = value; }
			get { return this.lastChecked_; }
		}

		public bool IncludeInNewsPage
		{
			set { this.includeInNewsPage_ = value; }
			get { return this.includeInNewsPage_; }
		}
		
		public String RenderTransformPath
		{
			set { this.renderTransformPath_ = value; }
			get { return this.renderTransformPath_; }
		}

		/// <summary>
		/// In auto mode the title becomes the last level under FolderName, and the whole path is
		/// HTML-decoded. For example, "News" and "A &amp;amp; B" give "News\nA &amp; B". With an
		/// empty FolderName there is no leading separator. In manual mode FolderName is returned
		/// unchanged and the title is ignored.
		/// </summary>
		public String GetFolderName()
		{
			String folderPath = "";
			if (this.AutoFolderName == true)
			{
				folderPath = FolderName; 

				if (folderPath != "")
					folderPath = folderPath + FOLDER_SEPARATOR;
			
				folderPath = folderPath + title;
				folderPath = HttpUtility.HtmlDecode(folderPath);
			}
			else
			{
				folderPath = FolderName;
			}

			return folderPath;
		}

		public bool DownloadAttachments
		{
			set { this.downloadAttachments_ = value; }
			get { return this.downloadAttachments_; }
		}

		public bool IsSynchronized
		{
			// All three must hold. A private subscription, a disabled sync setting or an empty
			// sync URL each makes it false.
			get { return !this.isPrivate_ && ConfigInfo.NGOSSyncSubscriptions && this.syncXmlUrl_.Length > 0; }
		}

		/// <summary>
		/// The setter stores the raw sync URL, but the getter returns a built query URL only while
		/// IsSynchronized; otherwise it returns the feed URL. For example, sync URL "S", token "T"
		/// and ShowReadItems false give "S?tok=T&amp;unread=True". With GetArchiveData on, unread
		/// is always "false".
		/// </summary>
		public String SyncUrl
		{
			set { this.syncXmlUrl_ = value; }
			get 
            {
				if ( IsSynchronized )
				{
                    if (ConfigInfo.GetArchiveData==false)
                    {
						return syncXmlUrl_ + "?tok=" + syncToken_ + "&unread=" + (!this.showReadItems_).ToString();
					}
					else
					{
						return syncXmlUrl_ + "?tok=" + syncToken_ + "&unread=" + "false";
					}
				}
				return url_;
            }
		}

		public bool ShowReadItems
		{
			set { this.showReadItems_ = value; }
			get { return this.showReadItems_; }
		}

		public String SyncToken
		{
			set { this.syncToken_ = value; }
			get { return this.syncToken_; }
		}

		public String LocalFolderEID
		{
			get { return localFolderEID_;  }
			set { localFolderEID_ = value; }
		}

		public bool Unseen
		{
			get { return unseen_; }
		}

		public bool Unread
		{
			get { return unread_; }
		}

		public bool RetrieveFullContent
		{
			set { this.retrieveFullContent = value; }
			get { return this.retrieveFullContent; }
		}


		public bool ClipPodcast
		{
			set { this.clipPodcast = value; }
			get { return this.clipPodcast; }
		}

		public bool FeedStationPodcast
		{
			set { this.feedStationPodcast = value; }
			get { return this.feedStationPodcast; }
		}

		public string PodcastFolderID
		{
			set { this.ngpodcastFolderID = value; }
			get { return this.ngpodcastFolderID; }
		}


		public int UnsubscribeDays
		{
			set { this.unsubscribeDays = value; }
			get { return this.unsubscribeDays; }
		}

		public DateTime LastUpdate
		{
			set { this.lastUpdate = value; }
			get { return this.lastUpdate; }
		}

		public DateTime LastUpdateLocal
		{
			set { this.lastUpdateLocal = value; }
			get { return this.lastUpdateLocal; }
		}

		public DateTime LastPostPubDate
		{
			set { this.lastPostPubDate = value; }
			get { return this.lastPostPubDate; }
		}

		/// <summary>
		/// The year-to-second format sorts as text in date order. WriteToOPML writes it next to the
		/// full date.
		/// </summary>
		public string LastPostPubDateSortableString
		{
			get
			{
				return this.lastPostPubDate.ToString("yyyyMMddHHmmss");
			}
		}

		public DateTime TestDriveStarted
		{
			set { this.testDriveStarted = value; }
			get { return this.testDriveStarted; }
		}

		public int TestDriveDays
		{
			set { this.testDriveDays = value; }
			get { return this.testDriveDays; }
		}
		
		public int TestDriveWarnings
		{
			set { this.testDriveWarnings = value; }
			get { return this.testDriveWarnings; }
		}

		public bool MoveOnline
		{
			set { this.moveOnline = value; }
			get { return this.moveOnline; }
		}
		public string UserActions
		{
			set { userActions = value; }
			get { return userActions; }
		}
		/// <summary>
		/// Recomputed and cached on every read, which replaces any feedScore read from OPML. Visits
		/// count one point per three, using integer division. Each clip, flag, email or blog counts
		/// two points. For example, 10 visits, 1 clip and 2 emails give 3 + 2 + 4 = 9.
		/// </summary>
		public int FeedScore
		{
			get { 
				feedScore = numVisits/3 + numPostsEverClipped*2 + numPostsEverFlagged*2 + numPostsEverEmailedTo*2 + numPostsEverBlogged*2; 
				return feedScore; 
			}
		}
		public int NumPostsEverClipped
		{
			set { numPostsEverClipped = value; }
			get { return numPostsEverClipped; }
		}
		public int NumPostsEverFlagged
		{
			set { numPostsEverFlagged = value; }
			get { return numPostsEverFlagged; }
		}
		public int NumPostsEverEmailedTo
		{
			set { numPostsEverEmailedTo = value; }
			get { return numPostsEverEmailedTo; }
		}
		public int NumPostsEverBlogged
		{
			set { numPostsEverBlogged = value; }
			get { return numPostsEverBlogged; }
		}
		public int NumVisits
		{
			set { numVisits = value; }
			get { return numVisits; }
		}
		public bool CollectAttentionData
		{
			set { collectAttentionData = value; }
			get { return collectAttentionData; }
		}

		/// <summary>
		/// Uses an empty URL. IsNNTPSubscription and Equals need a parseable URL, so one should be
		/// assigned before they are called.
		/// </summary>
		public Subscription():this("")
		{ 
		}

		/// <summary>
		/// Sets the base state and then applies the global subscription defaults. Credentials stay
		/// at None with empty strings until the protected constructor or ReadFromOPML changes them.
		/// </summary>
		public Subscription(string uri)
		{
			url_ = uri;
			status_ = State.Idle;
			errorMessage_ = "";
			folderName_ = ConfigInfo.DefaultFolderName;
			autoFolderName_ = ConfigInfo.DefaultFolderTypeAuto;
			syncXmlUrl_ = "";
			tmpMD5Sigs_ = new ArrayList();
			tmpGuidSigs_ = new ArrayList();
			iNumItemsInFeed = 0;
			this.SetDefaultGlobalSettings();
		}

		/// <summary>
		/// Copies global subscription settings from ConfigInfo. Optional settings such as interval,
		/// render stylesheet, test-drive days and unsubscribe days are only set when their global
		/// switch is on; otherwise they keep their current values. useGuid is the inverse of the
		/// setting that treats modified items as new.
		/// </summary>
		protected void SetDefaultGlobalSettings()
		{
            this.AutoFolderName = ConfigInfo.DefaultFolderTypeAuto;
			// A manual folder default also takes the default local folder entry ID. Auto mode
			// leaves the folder to be built from the title.
			if (this.AutoFolderName == false)
			{
				this.LocalFolderEID = ConfigInfo.DefaultFolderEntryID;
                this.FolderName = ConfigInfo.DefaultFolderName;
			}

			this.ClipPodcast = ConfigInfo.GlobalSubAutoClipPodcast;
			this.ngpodcastFolderID = ConfigInfo.GlobalSubPodcastFolderID.ToString();

			this.DownloadAttachments= ConfigInfo.GlobalSubDownloadEnclosure;
			
			this.FeedStationPodcast = ConfigInfo.GlobalSubAutoFSPodcast;
			this.IncludeInNewsPage = ConfigInfo.GlobalSubIncludeInNewsPage;
			if (ConfigInfo.GlobalSubOverrideRetrieval==true)
				this.Interval = ConfigInfo.GlobalSubOverridInterval;	
			
			this.PodcastFolderID = ConfigInfo.GlobalSubPodcastFolderID.ToString();
			this.RetrieveFullContent = ConfigInfo.GlobalSubRetrieveWebPage;
			
			if (ConfigInfo.GlobalSubDefaultRender == false)
				this.RenderTransformPath = ConfigInfo.DefaultRenderStylesheet;

			if (ConfigInfo.GlobalSubTestDrive)
				this.TestDriveDays = ConfigInfo.GlobalSubTestDriveDays;

			if (ConfigInfo.GlobalSubUnsubscribe)
				this.UnsubscribeDays = ConfigInfo.GlobalSubUnsubscribeDays;

			this.useGuid_ = !ConfigInfo.GlobalSubTreatModAsNew;			
		}

		/// <summary>
		/// Chains to the uri constructor, which already applied the global defaults, then sets the
		/// credentials and reapplies most of the same settings directly on the fields. Unlike
		/// SetDefaultGlobalSettings, it resets testDriveDays to 0 when test drive is off.
		/// </summary>
		protected Subscription(String uri, 
			CredentialMode credentialMode, 
			String username, 
			String password, 
			String domain):this(uri)
		{
			this.credentialMode_ = credentialMode;
			this.userName_ = username;
			this.password_ = password;
			this.domain_ = domain;
			this.clipPodcast = ConfigInfo.GlobalSubAutoClipPodcast;
			this.feedStationPodcast = ConfigInfo.GlobalSubAutoFSPodcast;
			if (ConfigInfo.GlobalSubDefaultRender == false)
				this.renderTransformPath_ = ConfigInfo.DefaultRenderStylesheet;

			this.downloadAttachments_ = ConfigInfo.GlobalSubDownloadEnclosure;
			this.includeInNewsPage_ = ConfigInfo.GlobalSubIncludeInNewsPage;
			
			// Private by default when global sync is off. Default or Custom credentials make it
			// private regardless.
			this.isPrivate_ = !(ConfigInfo.GlobalSubNGOSSync);
			if ((this.credentialMode_ == CredentialMode.Custom) || (this.credentialMode_ == CredentialMode.Default))
				this.isPrivate_ = true;

			if (ConfigInfo.GlobalSubOverrideRetrieval==true)
				this.interval_ = ConfigInfo.GlobalSubOverridInterval;
			
			this.ngpodcastFolderID = ConfigInfo.GlobalSubPodcastFolderID.ToString();
			this.retrieveFullContent = ConfigInfo.GlobalSubRetrieveWebPage;

			if (ConfigInfo.GlobalSubTestDrive)
				this.testDriveDays = ConfigInfo.GlobalSubTestDriveDays;
			else
				this.testDriveDays = 0;
			this.useGuid_ = !ConfigInfo.GlobalSubTreatModAsNew;

			if (ConfigInfo.GlobalSubUnsubscribe )
			    this.unsubscribeDays = ConfigInfo.GlobalSubUnsubscribeDays;	
			
		}


		/// <summary>
		/// ORs the hashes of the credential mode and any non-null user name, password and domain
		/// together, then XORs the result with the URL hash. Equal subscriptions by Equals share
		/// these fields and so share the hash.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = this.SubscriptionCredentialMode.GetHashCode();

			if (this.UserName != null)
				hash = hash | this.UserName.GetHashCode();
			if (this.Password != null)
				hash = hash | this.Password.GetHashCode();
			if (this.Domain != null)
				hash = hash | this.Domain.GetHashCode();

			int subHash = this.url.GetHashCode();
			int extraHash = hash;
			return subHash ^ extraHash;
		}

		/// <summary>
		/// Both objects must have the same runtime type. URLs are compared as Uri values, and their
		/// query strings are compared separately. The credential mode, user name, password and
		/// domain must also match exactly. Any exception, such as an unparseable URL or a null user
		/// name, is logged and the result is false.
		/// </summary>
		public override bool Equals(Object another)
		{
			if (another == null)
				return false;
			bool result = false;

			if( this.GetType() != another.GetType() ) {
				return false; }

			Subscription anothersub = (Subscription)another;
			
			try
			{
				Uri thisUrl = new Uri(this.url);
				Uri anotherUrl = new Uri(anothersub.url);
				result = thisUrl.Equals( anotherUrl ) && thisUrl.Query.Equals( anotherUrl.Query ) &&
					anothersub.SubscriptionCredentialMode == credentialMode_ && 
					anothersub.UserName.Equals(userName_) &&
					anothersub.Password.Equals(password_) &&
					anothersub.Domain.Equals(domain_);
			}
			catch (Exception e)
			{
				Logger.Log(Logger.Level.ERROR, "Subscriptions.Equals: {0}", e);
			}

			return result;
		}

		/// <summary>
		/// Writes the OPML useDefaultCredentials value. ReadCredentialsFromOPML maps "false" back
		/// to Custom when a user name exists and to None when it does not.
		/// </summary>
		public static string GetCredentialModeString(CredentialMode mode)
		{
			switch(mode)
			{
				case CredentialMode.Default:
					return "true";
				case CredentialMode.NGOS:
					return "ngos";
				case CredentialMode.Custom:
				default:
					return "false";
			}
		}

		/// <summary>
		/// Decided only by the URI scheme being news or nntp. A relative or malformed string makes
		/// the Uri constructor throw, and the exception reaches the caller.
		/// </summary>
		public static bool IsNNTPSubscription(String url) 
		{
			Uri subUri = new Uri(url);
			return subUri.Scheme == Uri.UriSchemeNews ||
                subUri.Scheme == Uri.UriSchemeNntp;
		}

		public bool IsNNTPSubscription()
		{
            return IsNNTPSubscription(this.url_);
		}

		/// <summary>
		/// Reads the last-read information by default.
		/// </summary>
		public static Subscription CreateFromOPML( ref XmlNodeReader reader )
		{
			return CreateFromOPML( ref reader, true );
		}

		//==========================
		public static Subscription CreateFromOPML( ref XmlNodeReader reader, bool readLastReadInfo )
		{
			// The reader must be positioned on an outline element. The ng syncXmlUrl attribute is
			// checked first, then xmlUrl, then xmlurl. An element with none of them yields null. A
			// relative sync URL gets the configured base URL prefixed, and the resulting URL
			// decides between the NNTP and RSS types.
			Subscription sub = null;
			String url, userName, password, domain;
			Subscription.CredentialMode credentialMode;

			if( reader.MoveToAttribute( "syncXmlUrl", NG_OPML_URL ))
			{
				url = reader.Value;

				if( !url.StartsWith("http") )
				{
					url = ConfigInfo.NGOSBaseURL + url;
				}

				// Credentials must be read before construction because CreateSubscription passes
				// them to the protected constructor, which derives the initial privacy from the
				// credential mode.
				ReadCredentialsFromOPML( ref reader, out userName, out password, out domain, out credentialMode );
				sub = Subscription.CreateSubscription( url, credentialMode, userName, password, domain );				
			}
			else if( reader.MoveToAttribute( "xmlUrl" ))
			{
				url = reader.Value;
				ReadCredentialsFromOPML( ref reader, out userName, out password, out domain, out credentialMode );
				sub = Subscription.CreateSubscription( url, credentialMode, userName, password, domain );				
			}
			else if (reader.MoveToAttribute("xmlurl"))
			{
				url = reader.Value;
				ReadCredentialsFromOPML(ref reader, out userName, out password, out domain, out credentialMode);
				sub = Subscription.CreateSubscription(url, credentialMode, userName, password, domain);
			}


			if( sub == null )
			{
				return null;
			}

			// Returns the reader from the matched attribute to the element, so ReadFromOPML can
			// walk all attributes. ReadFromOPML then overwrites the URL with any xmlUrl it finds.
			reader.MoveToElement();
			sub.ReadFromOPML( reader, readLastReadInfo );
			
			// Runs only when the outline had no private attribute. With activation not required,
			// the result is always public. With sync off and activation required, it is always
			// private.
			if (!sub.isPrivateRecorded)
			{
				if (ConfigInfo.NGOSSyncSubscriptions == true)
				{

					if ( ConfigInfo.ActivationRequired==false)
					{
						sub.isPrivate_ = false;
					}
					else 
					{
						// Checked in order: NNTP and Default credentials are private, NGOS
						// credentials are public, and global sync off is private. Only the
						// remaining cases fall back to looking at the host.
						if (true == sub.IsNNTPSubscription())
						{
							sub.isPrivate_ = true;
						}
						else if (sub.credentialMode_ == CredentialMode.Default)
						{
							sub.isPrivate_ = true;
						}
						else if (sub.credentialMode_ == CredentialMode.NGOS)
						{
							sub.isPrivate_ = false;
						}
						else if (ConfigInfo.GlobalSubNGOSSync == false)
						{
							sub.isPrivate_ = true;
						}
						else
						{
							sub.isPrivate_ = SubscriptionIsPrivate(sub.url_);
						}
					}
				}
				else
				{
					if (ConfigInfo.ActivationRequired==false)
					{
					sub.isPrivate_ = false;
					}
					else
					{
						sub.isPrivate_ = true;
					}
				}
			}
			return sub;
		}

		/// <summary>
		/// Looks up attributes by their qualified names with the ng prefix, so an outline using
		/// another prefix for the same namespace is not matched here. All outputs start empty.
		/// </summary>
		public static void ReadCredentialsFromOPML( ref XmlNodeReader reader, out String userName, out String password, out String domain, out Subscription.CredentialMode credentialMode )
		{
			userName = "";
			password = "";
			domain = "";

			String useDefaultCredentials = "false";
			if (reader.MoveToAttribute("ng:useDefaultCredentials")) 
				useDefaultCredentials = reader.Value;

			if (reader.MoveToAttribute("ng:username"))
			{
				userName = reader.Value;
			}

            // An empty passwordenc is skipped. A decryption failure is logged and the password
            // stays empty instead of stopping the import.
            if (reader.MoveToAttribute("ng:passwordenc") && reader.Value != "")
			{
				try
				{
					password = NGUtils.DecryptString(reader.Value);
				}
				catch (Exception e)
				{
					Logger.Error("Could not decrypt password: ", e);
				}
			}

			if (reader.MoveToAttribute("ng:domain")) 
				domain = reader.Value;


			// "true" always wins. "ngos" only counts with no user name. Otherwise any user name
			// gives Custom. For example, "ngos" with user "u" becomes Custom.
			if (useDefaultCredentials.Equals("true"))
				credentialMode = Subscription.CredentialMode.Default;
			else if (useDefaultCredentials.Equals("ngos") && userName == "")
				credentialMode = Subscription.CredentialMode.NGOS;
            else if (userName.Length > 0)
				credentialMode = Subscription.CredentialMode.Custom;
			else
				credentialMode = Subscription.CredentialMode.None;
		}

		/// <summary>
		/// Custom with empty credentials makes GetCredentials return null unless the sync or NGES
		/// branch applies.
		/// </summary>
		public static Subscription CreateSubscription( String url )
		{
			return CreateSubscription(url, CredentialMode.Custom, "", "", "");			
		}

		public static Subscription CreateSubscription(String url, 
			CredentialMode credentialMode, 
			String username, 
			String password, 
			String domain)
		{
			// The URL must parse as a Uri, because the scheme test runs before either constructor.
			if (IsNNTPSubscription(url) == true)
			{
				return new NNTPSubscription(url, credentialMode, username, password, domain);
			}
			else
			{

				return new RSSSubscription(url, credentialMode, username, password, domain);
			}
		}

		public static Subscription Discover( String url )
		{
			return Discover( url, CredentialMode.Custom,  "", "", "" );
		}

		public static Subscription Discover(String url, 
			CredentialMode credentialMode, 
			String username, 
			String password, 
			String domain)
		{
			// ResolveSubscription is a no-op here, so the result depends on the derived type's
			// override.
			Subscription sub = CreateSubscription(url, credentialMode, username, password, domain);
			sub.ResolveSubscription();
			return sub;
		}

		/// <summary>
		/// Walks every attribute of the current element and restores the element position at the
		/// end. When several attributes map to the same field, the last one in document order wins,
		/// for example title against text, or useDefaultCredentials against username. Parse
		/// failures on most numeric, boolean and date attributes propagate to the caller.
		/// </summary>
		public void ReadFromOPML( XmlReader reader, bool readLastReadInfo )
		{
			for( bool hasAttribute=reader.MoveToFirstAttribute(); hasAttribute; hasAttribute=reader.MoveToNextAttribute() ) 
			{
				if( reader.Name == "xmlurl" || reader.Name == "xmlUrl" ) 
				{
					url = reader.Value;
				}
				else if( reader.Name == "title" ) 
				{
					title_ = reader.Value.Trim();
				}
				else if (reader.Name == "text")
				{
					title_ = reader.Value.Trim();
				}
				else if( reader.Name == "htmlurl" || reader.Name == "htmlUrl" ) 
				{
					link_ = reader.Value;
				}
				else if( reader.Name == "description" ) 
				{
					description_ = reader.Value;
				}
				else 
				{
					// Attributes outside the ng namespace that are not handled above, and ng
					// attributes not listed below, go to HandleAttribute.
					if( reader.NamespaceURI == NG_OPML_URL ) 
					{
						if( reader.LocalName == "syncXmlUrl" )
						{
							syncXmlUrl_ = reader.Value;
							// A relative sync URL here gets the base URL plus "ngws/". This
							// differs from the prefix CreateFromOPML uses for the URL it
							// constructs with.
							if( !syncXmlUrl_.StartsWith( "http" ))
							{
								syncXmlUrl_ = ConfigInfo.NGOSBaseURL + "ngws/" + syncXmlUrl_;
							}
						}
						else if( reader.LocalName == "id" )
						{
							id_ = int.Parse(reader.Value);
						}
						else if( reader.LocalName == "unseen" )
						{
							unseen_ = Boolean.Parse( reader.Value );
						}
						else if( reader.LocalName == "unread" )
						{
							unread_ = Boolean.Parse( reader.Value );
						}
						else if( reader.LocalName == "folderName" )
						{
							folderName_ = reader.Value;
						}
						else if( reader.LocalName == "folderId" || reader.LocalName == "folderID" )
						{
							// An empty folder ID keeps the current value, while a non-numeric one
							// throws.
							if (reader.Value != "")
								folderId_ = int.Parse( reader.Value );
						}
						else if( reader.LocalName == "folderEID" )
						{
							LocalFolderEID = reader.Value;
						}
						else if( reader.LocalName == "folderType" )
						{
							autoFolderName_ = ( reader.Value == "auto" );
						}
						else if( reader.LocalName == "useDefaultCredentials" )
						{
							// Any value other than "true" or "ngos" sets None. A username
							// attribute that comes later and is non-empty switches the mode to
							// Custom.
							String useDefaultCredentialsStr = reader.Value;
							if( useDefaultCredentialsStr.Equals( "true" ))
							{
								this.credentialMode_ = CredentialMode.Default;
							}
							else if( useDefaultCredentialsStr.Equals( "ngos" ))
							{
								this.credentialMode_ = CredentialMode.NGOS;
							}
							else
							{
								this.credentialMode_ = CredentialMode.None;
							}
						}
						else if( reader.LocalName == "username" )
						{
							userName_ = reader.Value;
							
							if (userName_.Length > 0)
							{
								this.credentialMode_ = CredentialMode.Custom;
							}
						}
						else if( reader.LocalName == "passwordenc" )
						{
							String encryptedPassword = reader.Value;
							// A decryption failure is logged and leaves the previous password in
							// place. An empty value clears it.
							if( encryptedPassword.Length > 0 )
							{
								try
								{
									this.password_ = NGUtils.DecryptString(encryptedPassword);
								}
								catch (Exception e)
								{
									Logger.Error("Error decrypting password: ", e);
								}
							}
							else
							{
								this.password_ = "";
							}
						}
						else if( reader.LocalName == "password" )
						{
							this.password_ = reader.Value;
						}
						else if( reader.LocalName == "domain" )
						{
							this.domain_ = reader.Value;
						}
						else if( reader.LocalName == "useGuid" )
						{
						    // Convert.ToBoolean accepts "True" or "False" in any case and throws
						    // FormatException on anything else.
						    useGuid_ = Convert.ToBoolean( reader.Value );
						}
						else if( reader.LocalName == "interval" )
						{
							// A bad interval falls back to 0 instead of aborting the read, unlike
							// the other numeric attributes.
							String interval = reader.Value;
							try 
							{
								interval_ = int.Parse( interval );
							} 
							catch( Exception ) 
							{
								interval_ = 0;
							}

						}
						else if( reader.LocalName == "newsPage" )
						{
    						includeInNewsPage_ = Convert.ToBoolean( reader.Value );
						}
						else if( reader.LocalName == "renderTransform" )
						{
							renderTransformPath_ = reader.Value;
						}
						else if( reader.LocalName == "downloadAttachments" )
						{
	    					downloadAttachments_ = Convert.ToBoolean( reader.Value );
						}
						else if( reader.LocalName == "token" )
						{
							syncToken_ = reader.Value;
						}
						else if( reader.LocalName == "private" )
						{
							// A private flag of false still becomes true when sync is off.
							// Activation not required then forces false, matching the IsPrivate
							// setter.
							isPrivate_ = Convert.ToBoolean( reader.Value ) || !(ConfigInfo.NGOSSyncSubscriptions);
							if ( ConfigInfo.ActivationRequired==false)
							{
								isPrivate_ = false;
							}

							// Stops CreateFromOPML from recomputing privacy after this method
							// returns.
							isPrivateRecorded = true;
						}
						else if( reader.LocalName == "retrieveFullContent" )
						{
							retrieveFullContent = Boolean.Parse( reader.Value );
						}
						else if( reader.LocalName == "clipPodcast" )
						{
							this.clipPodcast =Boolean.Parse( reader.Value );
						}
						else if( reader.LocalName == "feedStationPodcast" )
						{
							this.feedStationPodcast = Boolean.Parse( reader.Value );
						}
						else if( reader.LocalName == "podcastingFolderID" )
						{
							ngpodcastFolderID = reader.Value;
						}
						else if( reader.LocalName == "Unsubscribe")
						{
							unsubscribeDays = int.Parse(reader.Value);
						}
						else if( reader.LocalName == "testDriveDays")
						{
							testDriveDays = int.Parse(reader.Value);
						}
						else if( reader.LocalName == "testDriveWarnings")
						{
							testDriveWarnings = int.Parse(reader.Value);
						}
						else if( reader.LocalName == "LastUpdate")
						{
							// The value must match the shared full date format exactly, in
							// invariant culture, so round-trips with WriteToOPML succeed and any
							// other format throws.
							lastUpdate = DateTime.ParseExact(reader.Value, SyncData.DATE_TIME_FORMAT_FULL, System.Globalization.DateTimeFormatInfo.InvariantInfo);
						}
						else if( reader.LocalName == "lastUpdateLocal")
						{
							lastUpdateLocal = DateTime.ParseExact(reader.Value, SyncData.DATE_TIME_FORMAT_FULL, System.Globalization.DateTimeFormatInfo.InvariantInfo);
						}
						else if ( reader.LocalName == "lastPostPubDate")
						{
							lastPostPubDate = DateTime.ParseExact(reader.Value, SyncData.DATE_TIME_FORMAT_FULL, System.Globalization.DateTimeFormatInfo.InvariantInfo);
						}
						else if (reader.LocalName == "testDriveStarted")
						{
							testDriveStarted = DateTime.ParseExact(reader.Value, SyncData.DATE_TIME_FORMAT_FULL, System.Globalization.DateTimeFormatInfo.InvariantInfo);
						}
						else if ( reader.LocalName == "collectAttentionData")
						{
							collectAttentionData = Boolean.Parse(reader.Value);
						}
						else if ( reader.LocalName == "userActions")
						{
							userActions = reader.Value;
						}
						else if (reader.LocalName == "feedScore")
						{
							try {
							    // Parse errors are ignored because FeedScore recomputes the value
							    // from the counters anyway.
							    feedScore = Convert.ToInt16(reader.Value);
							}
							catch{}
						}
						else if ( reader.LocalName == "numPostsEverClipped")
						{
							// Convert.ToInt16 limits each counter to -32768..32767. Larger values
							// throw OverflowException, which reaches the caller.
							numPostsEverClipped = Convert.ToInt16(reader.Value);
						}
						else if ( reader.LocalName == "numPostsEverFlagged")
						{
							numPostsEverFlagged = Convert.ToInt16(reader.Value);
						}
						else if ( reader.LocalName == "numPostsEverEmailedTo")
						{
							numPostsEverEmailedTo = Convert.ToInt16(reader.Value);
						}
						else if ( reader.LocalName == "numPostsEverBlogged")
						{
							numPostsEverBlogged = Convert.ToInt16(reader.Value);
						}
						else if ( reader.LocalName == "numVisits")
						{
							numVisits = Convert.ToInt16(reader.Value);
						}
						else
						{
							// readLastReadInfo is only passed on to the derived handler. This
							// class does not use it.
							HandleAttribute( reader, readLastReadInfo );
						}
					}
					else 
					{
						HandleAttribute( reader, readLastReadInfo );
					}

				}
			}
			reader.MoveToElement();
		}


		/// <summary>
		/// Always writes the standard OPML attributes with type rss. When writeNGTags is set, it
		/// also writes every ng attribute ReadFromOPML understands, plus two derived ones, then
		/// lets the subclass add its own. The password is written only in encrypted form.
		/// </summary>
		public void WriteToOPML( XmlWriter writer, bool writeNGTags, int maxFeedScore )
		{
			writer.WriteStartElement( "outline" );
			writer.WriteAttributeString( "title", title_ );
			writer.WriteAttributeString( "text", title_ );
			writer.WriteAttributeString( "type", "rss" );
			writer.WriteAttributeString( "description", description_ );
			writer.WriteAttributeString( "xmlUrl", url_ );
			writer.WriteAttributeString( "htmlUrl", link_ );
			
			if( writeNGTags ) 
			{
				// Omitted when empty, so a re-read outline keeps the empty sync URL and stays
				// unsynchronized.
				if( syncXmlUrl_ != null && syncXmlUrl_ != "") 
				{
					writer.WriteAttributeString( "syncXmlUrl", NG_OPML_URL, this.syncXmlUrl_ );
				}

				writer.WriteAttributeString( "id", NG_OPML_URL, this.id_.ToString() );
				writer.WriteAttributeString( "folderName", NG_OPML_URL, this.folderName_ );
				writer.WriteAttributeString( "folderType", NG_OPML_URL, (this.autoFolderName_ ? "auto" : "manual"));
                writer.WriteAttributeString( "useDefaultCredentials", NG_OPML_URL, GetCredentialModeString(this.credentialMode_));
				writer.WriteAttributeString( "username", NG_OPML_URL, this.userName_);
				writer.WriteAttributeString( "passwordenc", NG_OPML_URL, this.password_.Length > 0 ? NGUtils.EncryptString( this.password_ ) : "" );
				writer.WriteAttributeString( "domain", NG_OPML_URL, this.domain_ );
				writer.WriteAttributeString( "useGuid", NG_OPML_URL, useGuid_.ToString() );
				writer.WriteAttributeString( "interval", NG_OPML_URL, interval_.ToString() );
				writer.WriteAttributeString( "newsPage", NG_OPML_URL, includeInNewsPage_.ToString() );
				writer.WriteAttributeString( "renderTransform", NG_OPML_URL, renderTransformPath_ );
				writer.WriteAttributeString( "downloadAttachments", NG_OPML_URL, downloadAttachments_.ToString() );
				writer.WriteAttributeString( "token", NG_OPML_URL, syncToken_ );
				writer.WriteAttributeString( "private", NG_OPML_URL, isPrivate_.ToString() );
				writer.WriteAttributeString( "folderEID", NG_OPML_URL, this.LocalFolderEID ); 
				writer.WriteAttributeString( "folderID", NG_OPML_URL, Convert.ToString(this.FolderId) ); 
				
				writer.WriteAttributeString( "retrieveFullContent", NG_OPML_URL, retrieveFullContent.ToString() );
				writer.WriteAttributeString( "clipPodcast", NG_OPML_URL, clipPodcast.ToString() );	
				writer.WriteAttributeString( "feedStationPodcast", NG_OPML_URL, feedStationPodcast.ToString() );
				writer.WriteAttributeString( "podcastingFolderID", NG_OPML_URL, ngpodcastFolderID.ToString() );
				writer.WriteAttributeString( "testDriveDays", NG_OPML_URL, this.testDriveDays.ToString());
				writer.WriteAttributeString( "testDriveWarnings", NG_OPML_URL, this.testDriveWarnings.ToString());
				writer.WriteAttributeString( "Unsubscribe", NG_OPML_URL, this.unsubscribeDays.ToString() );
				writer.WriteAttributeString( "LastUpdate", NG_OPML_URL, this.lastUpdate.ToString(SyncData.DATE_TIME_FORMAT_FULL, System.Globalization.DateTimeFormatInfo.InvariantInfo) );
				writer.WriteAttributeString( "lastUpdateLocal", NG_OPML_URL, this.lastUpdateLocal.ToString(SyncData.DATE_TIME_FORMAT_FULL, System.Globalization.DateTimeFormatInfo.InvariantInfo) );
				writer.WriteAttributeString( "lastPostPubDate", NG_OPML_URL, this.lastPostPubDate.ToString(SyncData.DATE_TIME_FORMAT_FULL, System.Globalization.DateTimeFormatInfo.InvariantInfo) );
				writer.WriteAttributeString( "lastPostPubDateSortableString", NG_OPML_URL, this.LastPostPubDateSortableString );
				writer.WriteAttributeString( "testDriveStarted", NG_OPML_URL, this.testDriveStarted.ToString(SyncData.DATE_TIME_FORMAT_FULL, System.Globalization.DateTimeFormatInfo.InvariantInfo) );
				writer.WriteAttributeString( "collectAttentionData", NG_OPML_URL, this.collectAttentionData.ToString() );
				writer.WriteAttributeString( "userActions", NG_OPML_URL, this.userActions );
				writer.WriteAttributeString( "feedScore", NG_OPML_URL, this.FeedScore.ToString() );
				// Scaled against the largest score passed by the caller. For example, a score of 9
				// with a maximum of 36 gives 25. A score of 0 writes 0 without dividing.
				int feedScorePercent = 0;
				if(this.FeedScore > 0)
				    feedScorePercent = this.FeedScore * 100 / maxFeedScore;
				writer.WriteAttributeString( "feedScorePercent", NG_OPML_URL, feedScorePercent.ToString() );
				writer.WriteAttributeString( "numPostsEverClipped", NG_OPML_URL, this.numPostsEverClipped.ToString() );
				writer.WriteAttributeString( "numPostsEverFlagged", NG_OPML_URL, this.numPostsEverFlagged.ToString() );
				writer.WriteAttributeString( "numPostsEverEmailedTo", NG_OPML_URL, this.numPostsEverEmailedTo.ToString() );
				writer.WriteAttributeString( "numPostsEverBlogged", NG_OPML_URL, this.numPostsEverBlogged.ToString() );
				writer.WriteAttributeString( "numVisits", NG_OPML_URL, this.numVisits.ToString() );

				// The subclass attributes must be written before WriteEndElement closes the
				// outline.
				this.WriteOPMLAttributes( writer );
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Builds an outline node with a smaller attribute set than WriteToOPML. The sync URL is
		/// always added, even when empty. The subclass appends its own attributes last.
		/// </summary>
		public System.Xml.XmlNode GetOPMLNode( System.Xml.XmlDocument parentDoc )
		{
			System.Xml.XmlNode node = parentDoc.CreateElement("outline");
			node.Attributes.Append(NewAttribute(parentDoc, "title", title_));
			node.Attributes.Append(NewAttribute(parentDoc, "text", title_));
			node.Attributes.Append(NewAttribute(parentDoc, "type", "rss"));
			node.Attributes.Append(NewAttribute(parentDoc, "description", description_));
			node.Attributes.Append(NewAttribute(parentDoc, "xmlUrl", url_));
			node.Attributes.Append(NewAttribute(parentDoc, "htmlUrl", link_));
			
			node.Attributes.Append(NewAttribute(parentDoc, "syncXmlUrl", NG_OPML_URL, this.syncXmlUrl_));
			node.Attributes.Append(NewAttribute(parentDoc, "folderName", NG_OPML_URL, this.folderName_));
			node.Attributes.Append(NewAttribute(parentDoc, "folderType", NG_OPML_URL, (this.autoFolderName_ ? "auto" : "manual")));
            node.Attributes.Append(NewAttribute(parentDoc, "useDefaultCredentials", NG_OPML_URL, GetCredentialModeString(this.credentialMode_)));
			node.Attributes.Append(NewAttribute(parentDoc, "username", NG_OPML_URL, this.userName_));
			node.Attributes.Append(NewAttribute(parentDoc, "passwordenc", NG_OPML_URL, this.password_.Length > 0 ? NGUtils.EncryptString( this.password_ ) : ""));
			node.Attributes.Append(NewAttribute(parentDoc, "domain", NG_OPML_URL, this.domain_));
			node.Attributes.Append(NewAttribute(parentDoc, "useGuid", NG_OPML_URL, useGuid_.ToString() ));
			node.Attributes.Append(NewAttribute(parentDoc, "interval", NG_OPML_URL, interval_.ToString() ));
			node.Attributes.Append(NewAttribute(parentDoc, "newsPage", NG_OPML_URL, includeInNewsPage_.ToString() ));
			node.Attributes.Append(NewAttribute(parentDoc, "renderTransform", NG_OPML_URL, renderTransformPath_ ));
			node.Attributes.Append(NewAttribute(parentDoc, "token", NG_OPML_URL, syncToken_ ));
			node.Attributes.Append(NewAttribute(parentDoc, "private", NG_OPML_URL, isPrivate_.ToString() ));

			this.AppendOPMLAttributes( node );

			return node;
		}

		/// <summary>
		/// Without a namespace URI, the attribute is created in no namespace.
		/// </summary>
		protected System.Xml.XmlAttribute NewAttribute(XmlDocument parentDoc, String name, String val) 
		{
			System.Xml.XmlAttribute at = parentDoc.CreateAttribute(name);
			at.Value = val;
			return at;
		}

		protected System.Xml.XmlAttribute NewAttribute(XmlDocument parentDoc, String name, String nsUri, String val) 
		{
			System.Xml.XmlAttribute at = parentDoc.CreateAttribute(name, nsUri);
			at.Value = val;
			return at;
		}

		/// <summary>
		/// Derived types supply attribute handling for OPML in both directions, and Go, which
		/// fetches the feed and must set Status to Succeeded for RetrieveAndParse to parse.
		/// </summary>
		protected abstract void HandleAttribute( XmlReader reader, bool readLastReadInfo );
		protected abstract void WriteOPMLAttributes( XmlWriter writer );
		protected abstract void AppendOPMLAttributes( XmlNode n );
		protected abstract Stream Go( bool addToCache, bool forceDownload );

		///////////////////////////////////////////////////////////
		// public methods - begin
		public void Reset() 
		{
			// Clears the outcome of the last retrieval so the subscription looks fresh, without
			// touching any feed data.
			this.status_ = State.Idle;
			this.errorMessage_ = "";
		}

		protected virtual void ResolveSubscription()
		{ 
		}

		public ICredentials GetCredentials() 
		{
            // Synchronized subscriptions while the sync service is up, and every NGES
            // installation, use the service-wide credentials for SyncUrl instead of the
            // per-subscription mode.
            if ((IsSynchronized && !ConfigInfo.SyncServiceUnavailable)
                || ConfigInfo.InstallationType == InstallType.NGES)
			{
				return NetworkCredentialUtil.GetNetworkCredentials( SyncUrl, 
					ConfigInfo.UseLoginCredentials, ConfigInfo.NGOSUsername, 
					ConfigInfo.NGOSPassword, ConfigInfo.DefaultDomainName );
			}

			switch (this.credentialMode_)
			{
			    case CredentialMode.Default:
			    case CredentialMode.None:
			        // Default and None both return the process's default credentials.
			        return CredentialCache.DefaultCredentials;

			    case CredentialMode.NGOS:
			        return new NetworkCredential(ConfigInfo.NGOSUsername, ConfigInfo.NGOSPassword);

                // Custom builds a NetworkCredential and includes the domain only when it is
                // non-empty. An empty user name returns null.
                default:
			        if (this.userName_.Length > 0)
			        {
			            if (this.domain_.Length > 0)
			            {
			                return new NetworkCredential(this.userName_, this.password_, this.domain_);
			            }
			            else
			            {
			                return new NetworkCredential(this.userName_, this.password_);
			            }
			        }
			        return null;
            }
			
		}

		protected XmlDocument ParseAndPullInfo(Stream stream)
		{
			XmlDocument aggregatedDoc = null;
		
		    // Passing checkMD5 false skips the item loop. The call refreshes the channel fields
		    // and token, and the returned document is null.
		    aggregatedDoc = ParseIntoAggregateForm(stream, true, false);

			return aggregatedDoc;
		}

		/// <summary>
		/// Marks the subscription as holding invalid XML with the given message. The returned value
		/// is not used by the caller here.
		/// </summary>
		private bool ParseIntoAggregateFormError(String message)
		{
			status_ = State.InvalidXml;
			errorMessage_ = message;
			return true;
		}

		/// <summary>
		/// Writes a Subscription element with the sanitized channel title, link and description.
		/// The error text goes out as-is.
		/// </summary>
		public void WriteSubscriptionError(ref XmlTextWriter writer)
		{
			writer.WriteStartElement("Subscription");
				writer.WriteStartElement("channel");
					writer.WriteStartElement("title");
						writer.WriteString(StringUtils.SanitizeMarkup(this.title_));
						writer.WriteEndElement();
						writer.WriteStartElement("link");
						writer.WriteString(StringUtils.SanitizeMarkup(this.link_));
						writer.WriteEndElement();
						writer.WriteStartElement("description");
						writer.WriteString(StringUtils.SanitizeMarkup(this.description_));
						writer.WriteEndElement();
						writer.WriteStartElement("errors");
						writer.WriteString(this.errorMessage_);
						writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
		}

		/// <summary>
		/// Takes identity and sync fields from a server copy but keeps local settings such as
		/// credentials and folder name. A blank server title leaves the current title. Clearing
		/// moveOnline marks the subscription as no longer pending an online move.
		/// </summary>
		public void CopyServerProperties(Subscription newSub)
		{
			if (! newSub.title_.Equals(""))
			{
				title_ = newSub.title_.Trim();
			}
			else
			{
				Logger.Log(Logger.Level.WARN, "Subscription.CopyServerProperties - Subscription info from the server has a blank title.  Leaving old title ('{0}')", title_);
			}
			url_ = newSub.url_;
			link_ = newSub.link_;
			syncXmlUrl_ = newSub.syncXmlUrl_;
			moveOnline = false;

			this.folderId_ = newSub.folderId_;
			unseen_ = newSub.unseen_;
			unread_ = newSub.unread_;

			id_ = newSub.id_;
		}

		protected void SetStatus(State newValue)
		{
			this.status_= newValue;
		}
		
		/// <summary>
		/// PrepareParse always runs first. A load failure sets InvalidXml and rethrows before the
		/// try whose finally calls FinishParse, so FinishParse runs only after the stream loads.
		/// The channel title, link, description and token are always refreshed. The aggregate
		/// document is built only when checkMD5 is true.
		/// </summary>
		private XmlDocument ParseIntoAggregateForm(Stream stream, bool showOldItems, bool checkMD5)
		{
        	PrepareParse(checkMD5);
        	int numItemsInFeed = 0;

			// xmldoc
			// read rss file into document and parse item info
			// recast any retrieved rss document to the common rss model

			RssDocument rssDoc = new RssDocument();
			try 
			{
				rssDoc.Load(stream);
			} 
			catch (Exception e) 
			{
				// load failed..
				status_ = State.InvalidXml;
				errorMessage_ = e.Message;
				throw;
			}
			RssChannelInfo channel = rssDoc.Channel;
			
			// the subscription takes its title from the feed
			title_ = channel.Title;
            if (title_ != null)
            {
                title_ = title_.Trim();
                title_ = HttpUtility.HtmlDecode(title_);
            }
            link_ = channel.Link;
			description_ = channel.Description;
			// Copies the current error message into the channel, so GetChannelNode can carry it
			// into the aggregate root.
			channel["errors"] = errorMessage_;

			syncToken_ = channel.Token;
			String comments = channel.Comments;

			// final form
			RssItemInfo[] items = channel.Items;
			bool docCreated = false;
			XmlDocument aggregateDoc = null;
			try 
			{
				int currentIndex = 0;
				// process into new xml doc
				if( checkMD5 ) 
				{
					Logger.Debug("NG: processing {0} items for '{1}'", items.Length, title_);
					foreach (RssItemInfo rssItem in items) 
					{
						numItemsInFeed++;

						// Old items pass without checking when showOldItems is set and the
						// subscription is public. Otherwise IsItemNew decides, and its base
						// version accepts every item.
						bool itemIsNew = (showOldItems && !isPrivate_) || IsItemNew(rssItem);
						
						if (itemIsNew) 
						{
							currentIndex++;
							// The document is created on the first accepted item. A feed with no
							// accepted items returns null instead of an empty channel.
							if( !docCreated ) 
							{
								aggregateDoc = new XmlDocument();
								XmlNode rootNode = channel.GetChannelNode(aggregateDoc);

								aggregateDoc.AppendChild( rootNode );
								docCreated = true;
							}
							
							XmlNode itemNode = rssItem.GetItemNode(aggregateDoc);
							aggregateDoc.DocumentElement.AppendChild(itemNode);
						}
					}
				}
			} 
			catch (Exception e) 
			{
				ParseIntoAggregateFormError(e.Message);
				throw;
			}
			finally 
			{
				// Runs even when processing throws, so the item count and FinishParse stay in step
				// with PrepareParse.
				this.iNumItemsInFeed = numItemsInFeed;
				FinishParse(checkMD5, numItemsInFeed);
			}

			return aggregateDoc;
		}
		/// <summary>
		/// Overridable no-ops in this class.
		/// </summary>
		public virtual void RemoveNewMd5Guids()
		{ 
		}
		public virtual void ClearTmpData()
		{
		}
		protected virtual void PrepareParse(bool checkMD5) 
		{ 
		}
		protected virtual void FinishParse(bool checkMD5, int numItemsInFeed) 
		{ 
		}
		/// <summary>
		/// Base rule treats every item as new.
		/// </summary>
		protected virtual bool IsItemNew(GarbeBex.Syndication.RssItemInfo item) 
		{ 
			return true; 
		}

		/// <summary>
		/// Stores the retrieve time only when asked to. ShowReadItems is set before Go, so SyncUrl
		/// built during the download already carries the matching unread flag.
		/// </summary>
		public XmlDocument RetrieveAndParse(DateTime retrieveTime, 
			bool showOldItems,
			bool forceDownload, 
			bool checkMD5, 
			Object lockObj, 
			bool updateRetrieveTime)
		{
			if (updateRetrieveTime)
				LastChecked = retrieveTime;
			
			ShowReadItems = showOldItems;
			// Go's stream is disposed on every exit. A status other than Succeeded, or a null
			// stream, returns null without parsing.
			using (Stream stream = Go(true, forceDownload)) 
			{
				if (Status != State.Succeeded || stream == null)
					return null;
                
				XmlDocument aggregatedDoc = null;
				// The caller's lock serializes parsing, and with it the subclass hooks and shared
				// fields that the parse touches.
				lock( lockObj ) 
				{
					aggregatedDoc = ParseIntoAggregateForm(stream, showOldItems, checkMD5);
				}
				return aggregatedDoc;
			}
		}

		/// <summary>
		/// Returns true for hosts that are private addresses, loopback, broadcast or any-address,
		/// or that have no dot. Named hosts are resolved through DNS. Any failure is logged and
		/// gives false.
		/// </summary>
		public static bool SubscriptionIsPrivate( String url )
		{
			bool result = false;

			try
			{
				Uri uri = new Uri(url);
				
				// Four dot-separated groups, each limited to 0..255. This lets byte.Parse below
				// take the first two groups without overflow.
				string ipAddressRegex = @"([01]?\d\d?|2[0-4]\d|25[0-5])\." + 
					@"([01]?\d\d?|2[0-4]\d|25[0-5])\." +
					@"([01]?\d\d?|2[0-4]\d|25[0-5])\." +
					@"([01]?\d\d?|2[0-4]\d|25[0-5])"; 


				Regex rex = new Regex(ipAddressRegex);
				Match matches = rex.Match(uri.Host);
				if (matches.Success == true)
				{
					byte b1 = byte.Parse(matches.Groups[1].Value);
					byte b2 = byte.Parse(matches.Groups[2].Value);
					result = IsPrivateNetwork(b1, b2);

					if (uri.Host == IPAddress.Loopback.ToString() 
						|| uri.Host == IPAddress.Broadcast.ToString() 
						|| uri.Host == IPAddress.Any.ToString())
					{
						result = true;
					}
				}
                // a host without a domain suffix is considered a local intranet site
				else if(uri.Host.IndexOf(".")==-1)
				{
					// A host with no dot counts as an intranet name.
					result=true;
				}
				else
				{
					IPHostEntry addresses = Dns.GetHostEntry(uri.Host);
					foreach(var ipAddress in addresses.AddressList)
					{
						// Each address overwrites the result, so the last address returned
						// decides. IPv4 addresses use the private ranges and IPv6 addresses use
						// link-local.
						result = ipAddress.AddressFamily == AddressFamily.InterNetwork
							? IsPrivateNetwork(ipAddress.GetAddressBytes()[0], ipAddress.GetAddressBytes()[1])
							: ipAddress.IsIPv6LinkLocal;
					}
				}
			}
			catch (SocketException e)
			{
				// This is some kind of error
				Logger.Log(Logger.Level.WARN, "Error resolving host {0} : {1} ({2})", url, e.Message, e.ErrorCode);
			}
			catch (Exception) 
			{
				// Malformed URLs and other errors leave the result false.
				Logger.Log(Logger.Level.DEBUG, "Error parsing URL {0}", url);
			}
		
			return result;
		}

		/// <summary>
		/// Covers 10.x, 172.16 through 172.31 and 192.168. For 172, masking keeps the top four
		/// bits, so 20 gives 16, which matches, while 32 gives 32, which does not.
		/// </summary>
		private static bool IsPrivateNetwork(byte b1, byte b2)
		{
			if (b1 == 10)
			{
				return true;
			}	
			else if (b1 == 172)
			{
				if ((b2 & 0xF0) == 16)
				{
					return true;
				}
			}
			else if (b1 == 192)
			{
				if (b2 == 168)
				{
					return true;
				}
			}

			return false;
		}

		private static readonly char[] FOLDER_SEPARATOR_SPLITTER = { FOLDER_SEPARATOR };

		/// <summary>
		/// Splits a path built by GetFolderName back into levels. A null folder name throws
		/// NullReferenceException.
		/// </summary>
		public static String[] GetFolderComponents(String folderName) 
		{
			return folderName.Split( FOLDER_SEPARATOR_SPLITTER );
		}
	}

}
