// Stands in for Outlook's message stores (the default mailbox and the .pst files added with
// NameSpace.AddStore) and its MAPIFolder/Folders objects. Each store is one XML file; a change
// marks it dirty and it is written shortly after and at exit, so what one run writes is there in
// the next.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;

namespace Microsoft.Office.Interop.Outlook
{
	[DataContract]
	internal class Store
	{
		internal static readonly object Sync = new object();
		internal static volatile bool Changed;
		[DataMember] internal string Id;
		[DataMember] internal MAPIFolder Root;
		[DataMember] internal string WasteBasketId;
		internal string Path;
		bool dirty;
		static Timer timer;

		internal Store(string path, string rootName)
		{
			Path = path;
			Id = NewId();
			Root = new MAPIFolder(rootName, OlItemType.olMailItem);
			Root.Attach(this, null);
			WasteBasketId = Root.AddChild("Deleted Items", OlItemType.olMailItem).EntryID;
		}

		internal static string NewId() { return Guid.NewGuid().ToString("N").ToUpper(); }

		internal static Store Load(string path)
		{
			Store s;
			using (FileStream f = File.OpenRead(path))
				s = (Store)new DataContractSerializer(typeof(Store)).ReadObject(f);
			s.Path = path;
			s.Root.Attach(s, null);
			return s;
		}

		internal MAPIFolder WasteBasket { get { return Root.Find(WasteBasketId) as MAPIFolder; } }

		internal void Touch()
		{
			Changed = true;
			lock (Sync)
			{
				dirty = true;
				if (timer == null) timer = new Timer(delegate { NameSpace.Current.SaveAll(); });
				timer.Change(1500, Timeout.Infinite);
			}
		}

		internal void Save()
		{
			lock (Sync)
			{
				if (!dirty && File.Exists(Path)) return;
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
				using (FileStream f = File.Create(Path + ".tmp"))
					new DataContractSerializer(typeof(Store)).WriteObject(f, this);
				if (File.Exists(Path)) File.Delete(Path);
				File.Move(Path + ".tmp", Path);
				dirty = false;
			}
		}
	}

	public delegate void FoldersEvents_FolderAddEventHandler(MAPIFolder Folder);
	public delegate void FoldersEvents_FolderChangeEventHandler(MAPIFolder Folder);
	public delegate void FoldersEvents_FolderRemoveEventHandler();

	[DataContract]
	public class MAPIFolder
	{
		[DataMember] string id;
		[DataMember] string name;
		[DataMember] OlItemType itemType;
		[DataMember] string webViewUrl;
		[DataMember] bool webViewOn;
		[DataMember] internal List<MAPIFolder> Children = new List<MAPIFolder>();
		[DataMember] internal List<StoredItem> Contents = new List<StoredItem>();
		internal Store Store;
		internal MAPIFolder ParentFolder;
		Folders folders;
		Items items;

		internal MAPIFolder(string name, OlItemType type)
		{
			id = Store.NewId();
			this.name = name;
			itemType = type;
		}

		internal void Attach(Store store, MAPIFolder parent)
		{
			Store = store;
			ParentFolder = parent;
			foreach (MAPIFolder c in Children) c.Attach(store, this);
			foreach (StoredItem i in Contents) i.Folder = this;
		}

		internal MAPIFolder AddChild(string name, OlItemType type)
		{
			MAPIFolder f = new MAPIFolder(name, type);
			lock (Store.Sync) Children.Add(f);
			f.Attach(Store, this);
			Store.Touch();
			return f;
		}

		/// <summary>The folder or item with this id in this folder's subtree, or null.</summary>
		internal object Find(string entryId)
		{
			if (id == entryId) return this;
			foreach (StoredItem i in Contents) if (i.EntryID == entryId) return i;
			foreach (MAPIFolder c in Children)
			{
				object o = c.Find(entryId);
				if (o != null) return o;
			}
			return null;
		}

		internal bool IsUnder(MAPIFolder other)
		{
			for (MAPIFolder f = this; f != null; f = f.ParentFolder) if (f == other) return true;
			return false;
		}

		/// <summary>Raises FolderChange for this folder on its parent's Folders.</summary>
		internal void RaiseChange()
		{
			Store.Touch();
			if (ParentFolder != null) ParentFolder.Folders.RaiseChange(this);
		}

		public string EntryID { get { return id; } }
		public string StoreID { get { return Store.Id; } }
		public string Name { get { return name; } set { name = value; RaiseChange(); } }
		/// <summary>The parent folder; at the root of a store the NameSpace, as in Outlook.</summary>
		public object Parent { get { return ParentFolder != null ? (object)ParentFolder : NameSpace.Current; } }
		public Folders Folders { get { return folders ?? (folders = new Folders(Children, this)); } }
		public Items Items { get { return items ?? (items = new Items(this, null)); } }
		public OlItemType DefaultItemType { get { return itemType; } }
		public string WebViewURL { get { return webViewUrl; } set { webViewUrl = value; RaiseChange(); } }
		public bool WebViewOn { get { return webViewOn; } set { webViewOn = value; RaiseChange(); } }
		public string FolderPath { get { return (ParentFolder != null ? ParentFolder.FolderPath : "\\") + "\\" + name; } }
		public Application Application { get { return new Application(); } }
		public NameSpace Session { get { return NameSpace.Current; } }
		public int UnReadItemCount
		{
			get { int n = 0; foreach (StoredItem i in Contents) if (i.UnRead) n++; return n; }
		}
		public Views Views { get { return new Views(); } }

		public void MoveTo(MAPIFolder DestinationFolder)
		{
			if (DestinationFolder.IsUnder(this)) throw new InvalidOperationException("Cannot move a folder into itself.");
			MAPIFolder old = ParentFolder;
			if (old == null) throw new InvalidOperationException("A store's root folder cannot be moved.");
			lock (Store.Sync)
			{
				old.Children.Remove(this);
				DestinationFolder.Children.Add(this);
			}
			Store oldStore = Store;
			Attach(DestinationFolder.Store, DestinationFolder);
			oldStore.Touch();
			Store.Touch();
			old.Folders.RaiseRemove();
			DestinationFolder.Folders.RaiseAdd(this);
		}

		/// <summary>Moves the folder to its store's Deleted Items, or removes it when it is already there.</summary>
		public void Delete()
		{
			MAPIFolder bin = Store.WasteBasket;
			if (ParentFolder == null || this == bin) throw new InvalidOperationException("This folder cannot be deleted.");
			if (bin != null && !IsUnder(bin))
			{
				MoveTo(bin);
				return;
			}
			MAPIFolder old = ParentFolder;
			lock (Store.Sync) old.Children.Remove(this);
			Store.Touch();
			old.Folders.RaiseRemove();
		}
	}

	/// <summary>The subfolders of a folder, or the root folders of the stores (NameSpace.Folders).</summary>
	public class Folders : IEnumerable
	{
		readonly List<MAPIFolder> list;
		readonly MAPIFolder owner;
		int pos;
		public event FoldersEvents_FolderAddEventHandler FolderAdd;
		public event FoldersEvents_FolderChangeEventHandler FolderChange;
		public event FoldersEvents_FolderRemoveEventHandler FolderRemove;

		internal Folders(List<MAPIFolder> list, MAPIFolder owner)
		{
			this.list = list;
			this.owner = owner;
		}

		internal void RaiseAdd(MAPIFolder f) { if (FolderAdd != null) FolderAdd(f); if (owner != null) owner.RaiseChange(); }
		internal void RaiseChange(MAPIFolder f) { if (FolderChange != null) FolderChange(f); }
		internal void RaiseRemove() { if (FolderRemove != null) FolderRemove(); if (owner != null) owner.RaiseChange(); }

		public int Count { get { return list.Count; } }

		/// <summary>By 1-based index or by name; a missing folder throws, as in Outlook.</summary>
		public MAPIFolder this[object Index]
		{
			get
			{
				if (Index is int) return list[(int)Index - 1];
				foreach (MAPIFolder f in list)
					if (string.Equals(f.Name, (string)Index, StringComparison.OrdinalIgnoreCase)) return f;
				throw new ArgumentException("The folder '" + Index + "' does not exist.");
			}
		}

		public MAPIFolder Add(string Name, object Type)
		{
			if (owner == null) throw new InvalidOperationException("Use NameSpace.AddStore to add a store.");
			foreach (MAPIFolder f in list)
				if (string.Equals(f.Name, Name, StringComparison.OrdinalIgnoreCase))
					throw new ArgumentException("A folder named '" + Name + "' already exists.");
			// An omitted Type, or one that is not an OlItemType, gives a mail folder here. In
			// Outlook, the new folder takes the type of the folder it is created in.
			MAPIFolder nf = owner.AddChild(Name, Type is OlItemType ? (OlItemType)Type : OlItemType.olMailItem);
			RaiseAdd(nf);
			return nf;
		}

		public MAPIFolder GetFirst() { pos = 0; return GetNext(); }
		public MAPIFolder GetNext() { return pos < list.Count ? list[pos++] : null; }
		public MAPIFolder GetLast() { pos = list.Count; return list.Count > 0 ? list[list.Count - 1] : null; }

		public IEnumerator GetEnumerator() { return new List<MAPIFolder>(list).GetEnumerator(); }
	}
}
