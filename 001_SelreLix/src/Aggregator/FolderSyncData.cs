/*
 * Keeps an in-memory table of InboxFolderInfo entries that links each folder's online id to its
 * local EID, and saves it as an XML file of Folder elements. Lookups scan a snapshot array of the
 * list and match on id or EID plus a folder type; when nothing matches they return null, "" or -1.
 * SetAllFoldersDeleted, the Update methods (which clear that mark and set Renamed or Moved) and
 * RemoveDeletedFolders together let a caller drop every folder the online list no longer names.
 * The list doubles as the lock for single changes, and the clippings root with id "0" is added
 * again whenever the table is loaded or cleared.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;
using SelreLix.Util;

namespace SelreLix.Aggregator
{
	/// <summary>
	/// The folder table: online id, local EID, name, parent id and type (0 web, 1 subscription,
	/// 2 manual, 5 clip) with the found/deleted/moved/renamed marks. Saved to folders.db beside
	/// the other stores. LockFolderSyncData is re-entrant and Locked tells that a sync holds it.
	/// </summary>
	public class FolderSyncData : IDisposable
	{
		/// <summary>
		/// Built by plain concatenation, so the file lands wherever the returned path string leads;
		/// the field is static and not readonly, so it can be reassigned before a parameterless
		/// instance is made.
		/// </summary>
		public static string FOLDER_SYNC_STORE = NGUtils.GetUserAppDataPath() + @"folders.db";

		/// <summary>
		/// Holds the entries and is also the lock object for changes to them; the Monitor behind
		/// lock is re-entrant, so a method holding it can still call All.
		/// </summary>
		private ArrayList folders_ = new ArrayList();
		/// <summary>
		/// A separate lock from folders_: it is held for as long as a caller keeps
		/// LockFolderSyncData open, while folders_ is locked only for the length of one call.
		/// </summary>
		private object syncLock_ = new object();
		/// <summary>
		/// Counts nested LockFolderSyncData calls so Locked stays true until the last matching
		/// Unlock.
		/// </summary>
		private int lockCount_;
		/// <summary>
		/// Only stored and returned here; nothing in this class reads it.
		/// </summary>
		private bool newsFolderIsValid_ = true;
		private string fileName_;

		public FolderSyncData() : this(FOLDER_SYNC_STORE)
		{
		}

		public FolderSyncData(string fileName)
		{
			fileName_ = fileName;
			try
			{
				// A missing file is not an error: the table starts empty and only the clip root is
				// added.
				if (File.Exists(fileName_))
					Load();
			}
			catch (Exception ex)
			{
				// A malformed file, or a type attribute that int.Parse rejects, lands here;
				// entries Load added before the failure are thrown away so no half-read table
				// survives.
				Logger.Error("FolderSyncData: cannot load {0}: {1}", fileName_, ex);
				folders_.Clear();
			}
			// Runs after Load, so a saved root is kept and not doubled.
			AddClipRoot();
		}

		public void Dispose()
		{
			// Only empties the list; nothing is saved here, so unsaved changes are lost.
			lock (folders_)
				folders_.Clear();
		}

		public bool NewsFolderIsValid
		{
			get { return newsFolderIsValid_; }
			set { newsFolderIsValid_ = value; }
		}

		public bool Locked
		{
			// True while any thread holds the sync lock, because the count only drops in
			// UnlockFolderSyncData.
			get { return lockCount_ > 0; }
		}

		public void LockFolderSyncData()
		{
			// Enter comes before the increment so the count is only changed by the thread that
			// owns the monitor; each call must be matched by one UnlockFolderSyncData on the same
			// thread.
			Monitor.Enter(syncLock_);
			lockCount_++;
		}

		public void UnlockFolderSyncData()
		{
			lockCount_--;
			Monitor.Exit(syncLock_);
		}

		#region store
		private void Load()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName_);
			lock (folders_)
			{
				// Clears first so reloading replaces the table instead of appending to it.
				folders_.Clear();
				foreach (XmlElement e in doc.SelectNodes("/FolderData/Folder"))
				{
					InboxFolderInfo f = new InboxFolderInfo(e.GetAttribute("id"), e.GetAttribute("name"), e.GetAttribute("eid"),
						int.Parse(e.GetAttribute("type")), e.GetAttribute("parentId"), null,
						e.GetAttribute("clippingsRssUrl"), e.GetAttribute("clippingsPublic") == "true");
					f.FolderEID = e.GetAttribute("eid");
					// Only the literal "true" sets a mark; a missing attribute reads as "" and so
					// as false.
					f.Moved = e.GetAttribute("moved") == "true";
					f.Renamed = e.GetAttribute("renamed") == "true";
					f.Deleted = e.GetAttribute("deleted") == "true";
					folders_.Add(f);
				}
			}
		}

		public void Save()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("FolderData");
			doc.AppendChild(root);
			// Works on a snapshot, so other threads may change the list during the write.
			// FoundLocal, FoundOnline and Locked are not written and do not survive a reload.
			foreach (InboxFolderInfo f in All())
			{
				XmlElement e = doc.CreateElement("Folder");
				e.SetAttribute("id", f.FolderID);
				e.SetAttribute("name", f.FolderName);
				e.SetAttribute("eid", f.FolderEID);
				e.SetAttribute("type", f.FolderType.ToString());
				e.SetAttribute("parentId", f.ParentFolderID);
				e.SetAttribute("clippingsRssUrl", f.ClippingsRssUrl == null ? "" : f.ClippingsRssUrl);
				e.SetAttribute("clippingsPublic", f.ClippingsPublic ? "true" : "false");
				e.SetAttribute("moved", f.Moved ? "true" : "false");
				e.SetAttribute("renamed", f.Renamed ? "true" : "false");
				e.SetAttribute("deleted", f.Deleted ? "true" : "false");
				root.AppendChild(e);
			}
			// Overwrites the whole file on each call.
			doc.Save(fileName_);
		}

		public void ClearFolderData()
		{
			lock (folders_)
				folders_.Clear();
			// Keeps the clippings root present after a clear, as the constructor does.
			AddClipRoot();
		}

		/// <summary>
		/// The clippings root (MYC on the account) stands from the start, not shared; the account's
		/// folder list updates it.
		/// </summary>
		private void AddClipRoot()
		{
			// The root has id "0", parent "0" and an empty EID; because ByEid rejects an empty
			// EID, the root can only be found by id.
			if (ById("0", EFolderType.ClippedFolderType) == null)
				AddNewFolder("0", "", "", EFolderType.ClippedFolderType, "0", "", false);
		}
		#endregion

		#region lookups
		private InboxFolderInfo[] All()
		{
			// Returns a copy, so callers may change the list while iterating the result.
			lock (folders_)
				return (InboxFolderInfo[])folders_.ToArray(typeof(InboxFolderInfo));
		}

		private InboxFolderInfo ById(string id, int type)
		{
			// Linear scan; when several entries share id and type, the first in list order wins.
			foreach (InboxFolderInfo f in All())
				if (f.FolderID == id && f.FolderType == type)
					return f;
			return null;
		}

		/// <summary>
		/// Type -1 matches any type.
		/// </summary>
		private InboxFolderInfo ByEid(string eid, int type)
		{
			// Guarding the empty EID keeps entries that have no EID yet, such as the clip root,
			// from matching an empty query.
			if (eid == null || eid.Length == 0)
				return null;
			foreach (InboxFolderInfo f in All())
				if (f.FolderEID == eid && (type == -1 || f.FolderType == type))
					return f;
			return null;
		}

		/// <summary>
		/// These helpers turn a failed lookup into "" instead of null, so the string getters below
		/// never return null for a missing folder.
		/// </summary>
		private static string Id(InboxFolderInfo f) { return f == null ? "" : f.FolderID; }
		private static string Eid(InboxFolderInfo f) { return f == null ? "" : f.FolderEID; }
		private static string Name(InboxFolderInfo f) { return f == null ? "" : f.FolderName; }
		private static string Parent(InboxFolderInfo f) { return f == null ? "" : f.ParentFolderID; }

		public InboxFolderInfo GetFolderById(string id, int type) { return ById(id, type); }
		public InboxFolderInfo GetFolderByEid(string eid, int type) { return ByEid(eid, type); }
		public InboxFolderInfo GetWebFolderById(string id) { return ById(id, EFolderType.NewsFolderType); }
		public InboxFolderInfo GetWebFolderByEid(string eid) { return ByEid(eid, EFolderType.NewsFolderType); }
		public InboxFolderInfo GetSubFolderById(string id) { return ById(id, EFolderType.SubscriptionFolderType); }
		public InboxFolderInfo GetClipFolderById(string id) { return ById(id, EFolderType.ClippedFolderType); }
		public InboxFolderInfo GetClipFolderByEid(string eid) { return ByEid(eid, EFolderType.ClippedFolderType); }

		public bool WebFolderIdExists(string id) { return ById(id, EFolderType.NewsFolderType) != null; }
		public bool SubFolderIdExists(string id) { return ById(id, EFolderType.SubscriptionFolderType) != null; }
		public bool ClipFolderIdExists(string id) { return ById(id, EFolderType.ClippedFolderType) != null; }
		public bool WebFolderEidExists(string eid) { return ByEid(eid, EFolderType.NewsFolderType) != null; }
		public bool FolderEidExists(string eid, int type) { return ByEid(eid, type) != null; }

		public int GetFolderTypeFromEid(string eid)
		{
			InboxFolderInfo f = ByEid(eid, -1);
			// -1 means no folder has this EID; it is not a folder type.
			return f == null ? -1 : f.FolderType;
		}

		public string GetFolderId(string eid, int type) { return Id(ByEid(eid, type)); }
		public string GetWebFolderIdFromEid(string eid) { return Id(ByEid(eid, EFolderType.NewsFolderType)); }
		public string GetClipFolderIdFromEid(string eid) { return Id(ByEid(eid, EFolderType.ClippedFolderType)); }
		public string GetFolderEid(string id, int type) { return Eid(ById(id, type)); }
		public string GetWebFolderEidFromId(string id) { return Eid(ById(id, EFolderType.NewsFolderType)); }
		public string GetClipFolderEidFromId(string id) { return Eid(ById(id, EFolderType.ClippedFolderType)); }
		public string GetFolderNameById(string id, int type) { return Name(ById(id, type)); }
		public string GetWebFolderNameFromId(string id) { return Name(ById(id, EFolderType.NewsFolderType)); }
		public string GetClipFolderNameFromId(string id) { return Name(ById(id, EFolderType.ClippedFolderType)); }
		public string GetFolderNameFromEid(string eid, int type) { return Name(ByEid(eid, type)); }
		public string GetFolderParentIdFromEid(string eid, int type) { return Parent(ByEid(eid, type)); }
		public string GetSubFolderParentIdFromEid(string eid) { return Parent(ByEid(eid, EFolderType.SubscriptionFolderType)); }

		public string GetWebFolderIdByName(string name)
		{
			foreach (InboxFolderInfo f in All())
				if (f.FolderType == EFolderType.NewsFolderType && f.FolderName == name)
					return f.FolderID;
			return "";
		}

		public string GetSubFolderIdByName(string name)
		{
			foreach (InboxFolderInfo f in All())
				if (f.FolderType == EFolderType.SubscriptionFolderType && f.FolderName == name)
					return f.FolderID;
			return "";
		}

		public bool IsFolderLockedById(string id, int type)
		{
			InboxFolderInfo f = ById(id, type);
			return f != null && f.Locked;
		}

		public bool IsFolderLockedByEid(string eid, int type)
		{
			InboxFolderInfo f = ByEid(eid, type);
			return f != null && f.Locked;
		}

		/// <summary>
		/// A folder known only locally: its id is still its EID.
		/// </summary>
		public bool IsPrivateFolder(string eid)
		{
			InboxFolderInfo f = ByEid(eid, -1);
			// For example, a folder created locally with id "X" and EID "X" counts as private
			// until SetFolderId gives it a different online id.
			return f != null && f.FolderID == f.FolderEID;
		}

		public bool FolderNameExistsForParent(string name, string parentId, int type)
		{
			// Names are compared with ==, which is ordinal and case-sensitive, and folders marked
			// Deleted still count.
			foreach (InboxFolderInfo f in All())
				if (f.FolderType == type && f.ParentFolderID == parentId && f.FolderName == name)
					return true;
			return false;
		}

		/// <summary>
		/// Clip folders (5) have clip children; the web tree (0) holds web, subscription and
		/// manual folders.
		/// </summary>
		public InboxFolderInfo[] GetChildrenById(string id, int type)
		{
			ArrayList children = new ArrayList();
			foreach (InboxFolderInfo f in All())
				if (f.ParentFolderID == id && f.FolderID != id && (f.FolderType == EFolderType.ClippedFolderType) == (type == EFolderType.ClippedFolderType))
					children.Add(f);
			return (InboxFolderInfo[])children.ToArray(typeof(InboxFolderInfo));
		}

		public bool HasChildren(string id, int type)
		{
			return GetChildrenById(id, type).Length > 0;
		}

		public InboxFolderInfo[] GetDeletedFolders()
		{
			ArrayList deleted = new ArrayList();
			foreach (InboxFolderInfo f in All())
				if (f.Deleted)
					deleted.Add(f);
			return (InboxFolderInfo[])deleted.ToArray(typeof(InboxFolderInfo));
		}

		/// <summary>
		/// Children of an online parent, keyed by name: localHash gets the local-only ones
		/// (name to EID), remoteHash those with an online id (name to id).
		/// </summary>
		public void GetChildrenForNGOSID(string parentId, Hashtable localHash, Hashtable remoteHash)
		{
			string parentEid = GetWebFolderEidFromId(parentId);
			foreach (InboxFolderInfo f in All())
			{
				// Clip folders and the parent itself never go into either table.
				if (f.FolderType == EFolderType.ClippedFolderType || f.FolderID == parentId)
					continue;
				// A local-only child may still name its parent by the parent's EID, until
				// SetParentIDs rewrites it; the Length check stops an unknown parent (EID "") from
				// matching children whose parent is "". Keys are names, so for duplicate names the
				// later entry overwrites the earlier one.
				if (f.FolderID == f.FolderEID && (f.ParentFolderID == parentId || (parentEid.Length > 0 && f.ParentFolderID == parentEid)))
					localHash[f.FolderName] = f.FolderEID;
				else if (f.FolderID != f.FolderEID && f.ParentFolderID == parentId)
					remoteHash[f.FolderName] = f.FolderID;
			}
		}
		#endregion

		#region changes
		public void AddNewFolder(string id, string name, string eid, int type, string parentId, string clippingsRssUrl, bool clippingsPublic)
		{
			lock (folders_)
			{
				// Adding an id and type that already exist replaces that entry: the new object
				// goes to the end of the list and carries none of the old marks or EID.
				InboxFolderInfo old = ById(id, type);
				if (old != null)
					folders_.Remove(old);
				folders_.Add(new InboxFolderInfo(id, name, eid, type, parentId, null, clippingsRssUrl, clippingsPublic));
			}
		}

		public void RemoveFolderByEid(string eid, int type)
		{
			lock (folders_)
			{
				// Removes only the first match.
				InboxFolderInfo f = ByEid(eid, type);
				if (f != null)
					folders_.Remove(f);
			}
		}

		public void RemoveDeletedFolders()
		{
			lock (folders_)
			{
				// GetDeletedFolders returns a separate array, so removing from folders_ inside
				// this loop does not disturb the enumeration.
				foreach (InboxFolderInfo f in GetDeletedFolders())
					folders_.Remove(f);
			}
		}

		public void SetAllFoldersDeleted()
		{
			// Runs without taking the folders_ lock; it changes the entries' marks, not the list.
			foreach (InboxFolderInfo f in All())
				f.Deleted = true;
		}

		/// <summary>
		/// From the online list: a changed name marks the folder renamed, a changed parent moved.
		/// </summary>
		private static void Update(InboxFolderInfo f, string name, string parentId)
		{
			if (f == null)
				return;
			// Renamed and Moved are only ever set here, never cleared; SetFolderRenamedByEid and
			// SetFolderMovedByEid reset them.
			if (f.FolderName != name)
			{
				f.Renamed = true;
				f.FolderName = name;
			}
			if (f.ParentFolderID != parentId)
			{
				f.Moved = true;
				f.ParentFolderID = parentId;
			}
			// Any folder that reaches Update survives RemoveDeletedFolders, even after
			// SetAllFoldersDeleted.
			f.Deleted = false;
		}

		public void UpdateFolderById(string id, int type, string name, string parentId) { Update(ById(id, type), name, parentId); }
		public void UpdateWebFolderById(string id, string name, string parentId) { Update(ById(id, EFolderType.NewsFolderType), name, parentId); }
		public void UpdateSubFolderById(string id, string name, string parentId) { Update(ById(id, EFolderType.SubscriptionFolderType), name, parentId); }

		/// <summary>
		/// Unlike Update, this neither marks Renamed or Moved nor clears Deleted.
		/// </summary>
		public void UpdateFolderByEid(string eid, int type, string name, string parentId)
		{
			InboxFolderInfo f = ByEid(eid, type);
			if (f != null)
			{
				f.FolderName = name;
				f.ParentFolderID = parentId;
			}
		}

		public void UpdateClipFolderById(string id, string name, string parentId, string clippingsRssUrl, bool clippingsPublic)
		{
			InboxFolderInfo f = ById(id, EFolderType.ClippedFolderType);
			if (f == null)
			{
				// An unknown clip id is added with an empty EID.
				AddNewFolder(id, name, "", EFolderType.ClippedFolderType, parentId, clippingsRssUrl, clippingsPublic);
				return;
			}
			Update(f, name, parentId);
			f.ClippingsRssUrl = clippingsRssUrl;
			f.ClippingsPublic = clippingsPublic;
		}

		/// <summary>
		/// Does nothing when no folder matches.
		/// </summary>
		public void SetFolderEid(string id, int type, string eid)
		{
			InboxFolderInfo f = ById(id, type);
			if (f != null)
				f.FolderEID = eid;
		}

		public void SetWebFolderEid(string id, string eid) { SetFolderEid(id, EFolderType.NewsFolderType, eid); }
		public void SetSubFolderEid(string id, string eid) { SetFolderEid(id, EFolderType.SubscriptionFolderType, eid); }
		public void SetClipFolderEid(string id, string eid) { SetFolderEid(id, EFolderType.ClippedFolderType, eid); }

		/// <summary>
		/// Gives the folder with this EID a new id.
		/// </summary>
		public void SetFolderId(string id, int type, string eid)
		{
			// Found by EID and given the new id; the parameter order is (id, type, eid), which
			// SetSubFolderId passes as (eid, id).
			InboxFolderInfo f = ByEid(eid, type);
			if (f != null)
				f.FolderID = id;
		}

		public void SetSubFolderId(string eid, string id) { SetFolderId(id, EFolderType.SubscriptionFolderType, eid); }

		/// <summary>
		/// Children recorded under the parent's EID take its new id.
		/// </summary>
		public void SetParentIDs(string folderId, string eid)
		{
			// Matches folders of any type. For example, when a local folder with EID "E7" gets
			// online id "42", each child whose parent is "E7" now has parent "42".
			foreach (InboxFolderInfo f in All())
				if (f.ParentFolderID == eid)
					f.ParentFolderID = folderId;
		}

		public void SetFolderName(string eid, int type, string name)
		{
			InboxFolderInfo f = ByEid(eid, type);
			if (f != null)
				f.FolderName = name;
		}

		public void SetFolderFoundLocalByEid(string eid, bool found)
		{
			// Type -1: the first folder with this EID is marked, whatever its type.
			InboxFolderInfo f = ByEid(eid, -1);
			if (f != null)
				f.FoundLocal = found;
		}

		public void SetFolderFoundOnlineById(string id, bool found)
		{
			// Unlike the other setters, this marks every folder with this id across all types, not
			// just the first.
			foreach (InboxFolderInfo f in All())
				if (f.FolderID == id)
					f.FoundOnline = found;
		}

		public void SetFolderDeletedById(string id, int type, bool deleted)
		{
			InboxFolderInfo f = ById(id, type);
			if (f != null)
				f.Deleted = deleted;
		}

		public void SetFolderDeletedByEid(string eid, int type, bool deleted)
		{
			InboxFolderInfo f = ByEid(eid, type);
			if (f != null)
				f.Deleted = deleted;
		}

		public void SetFolderMovedByEid(string eid, int type, bool moved)
		{
			InboxFolderInfo f = ByEid(eid, type);
			if (f != null)
				f.Moved = moved;
		}

		public void SetFolderRenamedByEid(string eid, int type, bool renamed)
		{
			InboxFolderInfo f = ByEid(eid, type);
			if (f != null)
				f.Renamed = renamed;
		}
		#endregion
	}
}
