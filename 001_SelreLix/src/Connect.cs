using System;
using System.Threading;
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
				string updateVersion = "";
				string updateMessage = "";

				if (WebServiceManager.CheckForUpdates(out updateVersion, out updateMessage) == true) {
					GlobalizedObject localizer = new GlobalizedObject();
					// The description is formatted with the new version.
					connectObj.NGAlerts.CreateNewAlert(NGAlertType.UpdateAvailable, NGAlertIcon.infoIcon, localizer._S("UpdatesAvailableDescription", updateVersion),localizer._S("UpdatesAvailableMessage"),
						DateTime.Now, updateMessage, null, null, null, false);
					
					Connect.SyncForm.ShowAlertsIcon(true);
				}
			}
		}

	}
}
