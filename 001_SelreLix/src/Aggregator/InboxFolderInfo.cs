/*
 * Models one inbox folder as a node in a folder tree. It holds the folder's identifiers, name,
 * type, parent id, raw child-folder XML, sync status flags and clippings settings, plus a list of
 * child folder objects. Callers link parents to children through AddChildFolder and
 * RemoveChildFolder. The string ParentFolderID is stored apart from that list and is not updated
 * when the list changes. The status flags are plain settable booleans with no logic of their own.
 */
using System;
using System.Collections;
using SelreLix.Util;

namespace SelreLix.Aggregator
{
		public class InboxFolderInfo
		{
			private string folderId;
			private string folderName;
			private string folderEid;
			private int folderType;
			private string parentFolderId;
			/// <summary>
			/// Holds child InboxFolderInfo objects; both constructors create it, so it is never
			/// null.
			/// </summary>
			private ArrayList alChildFolders;
			/// <summary>
			/// Only the full constructor sets this; after the parameterless constructor it stays
			/// null, unlike the string fields, which start as "".
			/// </summary>
			private string childFolderXml;
			private bool moved;
			private bool renamed;
			private bool deleted;
			private bool locked;
			private bool foundLocal;
			private bool foundOnline;
			private bool clippingsPublic;
			private string clippingsRssUrl;

			public InboxFolderInfo()
			{
				folderId = "";
				folderName = "";
				folderEid = "";
				// -1 marks a type that has not been set; the full constructor takes the caller's
				// value as given.
				folderType = -1;
				parentFolderId = "";
				alChildFolders = new ArrayList();
			}

			public InboxFolderInfo(string id, string name, 
				string eid, int type, 
				string parentId, string xmlChildFolders,
				string clippingsRssUrl, bool clippingsPublic)
			{
				Logger.Debug("InboxFolderInfo Object Created: {0} : {1}", name, parentId);
				folderId = id;
				folderName = name;
				folderEid = eid;
				folderType = type;
				parentFolderId = parentId;
                childFolderXml = xmlChildFolders;
				alChildFolders = new ArrayList();
				deleted = false;
				
				// An id of "0" forces the EID to "0" whatever eid was passed; a null id throws
				// here.
				if(id.Equals("0"))
					folderEid = "0";

				this.clippingsRssUrl = clippingsRssUrl;
				this.clippingsPublic = clippingsPublic;
			}

			public string FolderID
			{
				set
				{
					folderId = value;
				}
				get
				{
					return folderId;
				}
			}
			public string FolderName
			{
				set
				{
					folderName = value;
				}
				get
				{
					return folderName;
				}
			}
			public string FolderEID
			{
				set
				{
					folderEid = value;
				}
				get
				{
					return folderEid;
				}
			}
			public int FolderType
			{
				set
				{
					folderType = value;
				}
				get
				{
				return folderType;
				}
			}
			public string ParentFolderID
			{
				set
				{
					parentFolderId = value;
				}
				get
				{
					return parentFolderId;
				}
			}
			public string ChildFolderXml
			{
				set
				{
					childFolderXml = value;
				}
				get
				{
					return childFolderXml;
				}
			}


			public bool Moved
			{
				set
				{
					moved = value;
				}
				get
				{
					return moved;
				}
			}
			public bool Renamed
			{
				set
				{
					renamed = value;
				}
				get
				{
					return renamed;
				}
			}

			public bool Deleted
			{
				set
				{
					deleted = value;
				}
				get
				{
					return deleted;
				}
			}

			public bool HasChildFolders
			{
				get
				{
					// True only when the object list has at least one entry; ChildFolderXml is not
					// consulted.
					return !(alChildFolders.Count == 0);
				}
			}

			public bool Locked
			{
				set 
				{
					locked = value; 
				}
				get 
				{
					return locked;
				}
			}

			public int ChildFoldersCount
			{
				get
				{
					return alChildFolders.Count;
				}
			}

			public bool FoundLocal
			{
				set
				{
					foundLocal = value;
				}
				get
				{
					return foundLocal;
				}
			}
			public bool FoundOnline
			{
				set
				{
					foundOnline = value;
				}
				get
				{
					return foundOnline;
				}
			}
			public InboxFolderInfo GetChildFolder(int index)
			{
				// Throws ArgumentOutOfRangeException for an index outside 0 to ChildFoldersCount -
				// 1.
				return (InboxFolderInfo) alChildFolders[index];
			}

			public InboxFolderInfo[] GetAllChildFolders()
			{
				// Returns a new array each call, so reordering or replacing entries in it leaves
				// the list unchanged.
				return (InboxFolderInfo[]) alChildFolders.ToArray(typeof(InboxFolderInfo));
			}

			public void AddChildFolder(InboxFolderInfo childFolder)
			{
				// Contains uses Equals, which this class does not override, so only the same
				// instance is skipped; a second object with the same FolderID is still added.
				if(!alChildFolders.Contains(childFolder))
					alChildFolders.Add(childFolder);
			}

			public void RemoveChildFolder(InboxFolderInfo childFolder)
			{
				// Reading childFolder.FolderName throws on null before Remove runs; removing a
				// folder that is not in the list does nothing.
				Logger.Debug("RemoveChildFolder: {0} : {1}",childFolder.FolderName, FolderName );
				alChildFolders.Remove(childFolder);
			}

			public string ClippingsRssUrl{get {return clippingsRssUrl;} set {clippingsRssUrl=value;}}
			public bool ClippingsPublic{get {return clippingsPublic;} set {clippingsPublic = value;}}
	}
}
