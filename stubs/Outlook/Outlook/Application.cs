// Stands in for Outlook's Application, NameSpace (the MAPI session with its stores), Explorers,
// Inspectors, COMAddIns, Selection, Views and the Ol* enums. Every Application shares one
// session, as a second "new Application()" reaches the running Outlook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Outlook
{
	public enum OlItemType { olMailItem = 0, olPostItem = 6 }
	public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderInbox = 6, olFolderDrafts = 16 }
	public enum OlBodyFormat { olFormatPlain = 1, olFormatHTML = 2 }
	public enum OlUserPropertyType { olText = 1, olNumber = 3, olDateTime = 5 }

	public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
	public delegate void ApplicationEvents_11_StartupEventHandler();
	public delegate void ApplicationEvents_11_QuitEventHandler();

	public interface ApplicationEvents_11_Event
	{
		event ApplicationEvents_11_ItemSendEventHandler ItemSend;
		event ApplicationEvents_11_StartupEventHandler Startup;
		event ApplicationEvents_11_QuitEventHandler Quit;
	}

	public class Application : ApplicationEvents_11_Event
	{
		static ApplicationEvents_11_ItemSendEventHandler itemSend;
		static ApplicationEvents_11_StartupEventHandler startup;
		static ApplicationEvents_11_QuitEventHandler quit;
		internal static readonly Explorers AllExplorers = new Explorers();
		internal static readonly Inspectors AllInspectors = new Inspectors();
		internal static readonly Microsoft.Office.Core.COMAddIns AllAddIns = new Microsoft.Office.Core.COMAddIns();

		public event ApplicationEvents_11_ItemSendEventHandler ItemSend { add { itemSend += value; } remove { itemSend -= value; } }
		public event ApplicationEvents_11_StartupEventHandler Startup { add { startup += value; } remove { startup -= value; } }
		public event ApplicationEvents_11_QuitEventHandler Quit { add { quit += value; } remove { quit -= value; } }

		internal static void RaiseItemSend(object item, ref bool cancel) { if (itemSend != null) itemSend(item, ref cancel); }
		internal static void RaiseStartup() { if (startup != null) startup(); }
		internal static void RaiseQuit() { if (quit != null) quit(); }

		/// <summary>Outlook 2007.</summary>
		public string Version { get { return "12.0.0.6212"; } }
		/// <summary>
		/// The Type argument is ignored here, while Outlook accepts only "MAPI".
		/// </summary>
		public NameSpace GetNamespace(string Type) { return NameSpace.Current; }
		public NameSpace Session { get { return NameSpace.Current; } }
		public Explorers Explorers { get { return AllExplorers; } }
		public Inspectors Inspectors { get { return AllInspectors; } }
		public Microsoft.Office.Core.COMAddIns COMAddIns { get { return AllAddIns; } }
		/// <summary>
		/// The last Explorer opened counts as active, not the one with focus as in Outlook.
		/// ActiveInspector below picks the same way, taking the last Inspector opened.
		/// </summary>
		public Explorer ActiveExplorer() { return AllExplorers.Count > 0 ? AllExplorers[AllExplorers.Count] : null; }
		public Inspector ActiveInspector() { return AllInspectors.Count > 0 ? AllInspectors[AllInspectors.Count] : null; }
		/// <summary>A new item, kept in Drafts once it is saved.</summary>
		public object CreateItem(OlItemType ItemType) { return NameSpace.Current.GetDefaultFolder(OlDefaultFolders.olFolderDrafts).Items.Add(ItemType); }
	}

	public class NameSpace
	{
		static NameSpace current;
		internal static readonly string HostDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Outlook");
		internal readonly List<Store> Stores = new List<Store>();
		readonly List<MAPIFolder> roots = new List<MAPIFolder>();
		Folders folders;
		Store Default { get { return Stores[0]; } }
		string ProfileFile { get { return Path.Combine(HostDir, "Profile.txt"); } }

		internal static NameSpace Current
		{
			get
			{
				lock (Store.Sync)
					if (current == null)
					{
						current = new NameSpace();
						AppDomain.CurrentDomain.ProcessExit += delegate { current.SaveAll(); };
					}
				return current;
			}
		}

		NameSpace()
		{
			string mailbox = Path.Combine(HostDir, "Mailbox.xml");
			if (File.Exists(mailbox))
				Open(Store.Load(mailbox));
			else
			{
				Store s = new Store(mailbox, "Mailbox");
				s.Root.AddChild("Inbox", OlItemType.olMailItem);
				s.Root.AddChild("Drafts", OlItemType.olMailItem);
				Open(s);
			}
			if (File.Exists(ProfileFile))
				foreach (string pst in File.ReadAllLines(ProfileFile))
					if (File.Exists(pst)) Open(Store.Load(pst));
		}

		void Open(Store s)
		{
			Stores.Add(s);
			roots.Add(s.Root);
		}

		/// <summary>Closes the store whose root folder this is and takes it out of the profile.</summary>
		public void RemoveStore(MAPIFolder Folder)
		{
			lock (Outlook.Store.Sync)
			{
				Store s = Stores.Find(delegate(Store x) { return x.Root == Folder; });
				if (s == null || s == Default) return;
				s.Save();
				Stores.Remove(s);
				roots.Remove(s.Root);
				File.WriteAllLines(ProfileFile, Stores.GetRange(1, Stores.Count - 1).ConvertAll(delegate(Store x) { return x.Path; }).ToArray());
			}
		}

		internal void SaveAll()
		{
			lock (Store.Sync)
				foreach (Store s in Stores) s.Save();
		}

		/// <summary>The root folders of the stores.</summary>
		public Folders Folders { get { return folders ?? (folders = new Folders(roots, null)); } }
		/// <summary>
		/// Always false in this stub.
		/// </summary>
		public bool Offline { get { return false; } }

		/// <summary>Opens the .pst at Store, creating it (root "Personal Folders") when it does not exist.</summary>
		public void AddStore(object Store)
		{
			string path = Path.GetFullPath(((string)Store).Replace('\\', Path.DirectorySeparatorChar));
			foreach (Store s in Stores) if (s.Path == path) return;
			Store st;
			if (File.Exists(path))
				st = Outlook.Store.Load(path);
			else
			{
				st = new Store(path, "Personal Folders");
				st.Save();
			}
			lock (Outlook.Store.Sync)
			{
				Open(st);
				Directory.CreateDirectory(HostDir);
				File.AppendAllText(ProfileFile, path + "\n");
			}
		}

		public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
		{
			if (FolderType == OlDefaultFolders.olFolderDeletedItems) return Default.WasteBasket;
			return Default.Root.Folders[FolderType == OlDefaultFolders.olFolderInbox ? "Inbox" : "Drafts"];
		}

		/// <summary>
		/// storeId is ignored: every store is searched in order and the first match wins. Outlook
		/// looks the EntryID up in the store it is given.
		/// </summary>
		object FindId(string id, object storeId)
		{
			if (!string.IsNullOrEmpty(id))
				foreach (Store s in Stores)
				{
					object o = s.Root.Find(id);
					if (o != null) return o;
				}
			throw new ArgumentException("The item or folder '" + id + "' could not be found.");
		}

		public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore)
		{
			MAPIFolder f = FindId(EntryIDFolder, EntryIDStore) as MAPIFolder;
			if (f == null) throw new ArgumentException("'" + EntryIDFolder + "' is not a folder.");
			return f;
		}

		public object GetItemFromID(string EntryIDItem, object EntryIDStore)
		{
			object o = FindId(EntryIDItem, EntryIDStore);
			if (o is MAPIFolder) throw new ArgumentException("'" + EntryIDItem + "' is not an item.");
			return o;
		}

		/// <summary>The Select Folder dialog; null on Cancel.</summary>
		public MAPIFolder PickFolder()
		{
			using (Form f = new Form { Text = "Select Folder", Width = 320, Height = 400, StartPosition = FormStartPosition.CenterParent })
			{
				TreeView tv = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
				FlowLayoutPanel p = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
				Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
				p.Controls.Add(cancel);
				p.Controls.Add(ok);
				f.Controls.Add(tv);
				f.Controls.Add(p);
				f.AcceptButton = ok;
				f.CancelButton = cancel;
				FillTree(tv.Nodes, Folders);
				tv.ExpandAll();
				// Mono's tree forgets its selection when the dialog closes: kept as it is made.
				MAPIFolder picked = null;
				tv.AfterSelect += (s, e) => picked = (MAPIFolder)e.Node.Tag;
				if (f.ShowDialog() != DialogResult.OK) return null;
				return picked;
			}
		}

		internal static void FillTree(TreeNodeCollection nodes, Folders folders)
		{
			foreach (MAPIFolder f in folders)
			{
				TreeNode n = nodes.Add(f.EntryID, f.Name);
				n.Tag = f;
				FillTree(n.Nodes, f.Folders);
			}
		}
	}

	public delegate void ExplorerEvents_10_ActivateEventHandler();
	public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
	public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
	public delegate void ExplorerEvents_10_CloseEventHandler();

	public interface ExplorerEvents_10_Event
	{
		event ExplorerEvents_10_ActivateEventHandler Activate;
		event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
		event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
		event ExplorerEvents_10_CloseEventHandler Close;
	}

	/// <summary>An Outlook main window; the host's ExplorerForm shows it and raises its events.</summary>
	public class Explorer : ExplorerEvents_10_Event
	{
		MAPIFolder current;
		internal List<object> Selected = new List<object>();
		internal readonly Microsoft.Office.Core.CommandBars Bars = new Microsoft.Office.Core.CommandBars();
		public event ExplorerEvents_10_ActivateEventHandler Activate;
		public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
		public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
		public event ExplorerEvents_10_CloseEventHandler Close;

		internal Explorer(MAPIFolder folder) { current = folder; }

		public Microsoft.Office.Core.CommandBars CommandBars { get { return Bars; } }
		public Selection Selection { get { return new Selection(new List<object>(Selected)); } }
		public MAPIFolder CurrentFolder
		{
			get { return current; }
			set
			{
				if (value == current) return;
				current = value;
				Selected.Clear();
				if (FolderSwitch != null) FolderSwitch();
			}
		}

		internal void OnActivate() { if (Activate != null) Activate(); }
		internal void OnSelectionChange() { if (SelectionChange != null) SelectionChange(); }
		internal void OnClose() { if (Close != null) Close(); AllExplorersRemove(); }
		void AllExplorersRemove() { Application.AllExplorers.List.Remove(this); }
	}

	public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);

	public class Explorers : IEnumerable
	{
		internal readonly List<Explorer> List = new List<Explorer>();
		public event ExplorersEvents_NewExplorerEventHandler NewExplorer;
		public int Count { get { return List.Count; } }
		public Explorer this[object Index] { get { return List[Convert.ToInt32(Index) - 1]; } }
		public IEnumerator GetEnumerator() { return List.GetEnumerator(); }

		internal Explorer Open(MAPIFolder folder)
		{
			Explorer e = new Explorer(folder);
			List.Add(e);
			if (NewExplorer != null) NewExplorer(e);
			return e;
		}
	}

	public delegate void InspectorEvents_10_ActivateEventHandler();
	public delegate void InspectorEvents_10_CloseEventHandler();

	public interface InspectorEvents_10_Event
	{
		event InspectorEvents_10_ActivateEventHandler Activate;
		event InspectorEvents_10_CloseEventHandler Close;
	}

	/// <summary>A compose window; the host's InspectorForm shows it and raises its events.</summary>
	public class Inspector : InspectorEvents_10_Event
	{
		readonly object item;
		public event InspectorEvents_10_ActivateEventHandler Activate;
		public event InspectorEvents_10_CloseEventHandler Close;
		internal Inspector(object item) { this.item = item; }
		public object CurrentItem { get { return item; } }
		public Application Application { get { return new Application(); } }
		internal void OnActivate() { if (Activate != null) Activate(); }
		internal void OnClose() { if (Close != null) Close(); Application.AllInspectors.List.Remove(this); }
	}

	public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);

	public class Inspectors : IEnumerable
	{
		internal readonly List<Inspector> List = new List<Inspector>();
		public event InspectorsEvents_NewInspectorEventHandler NewInspector;
		public int Count { get { return List.Count; } }
		public Inspector this[object Index] { get { return List[Convert.ToInt32(Index) - 1]; } }
		public IEnumerator GetEnumerator() { return List.GetEnumerator(); }

		internal Inspector Open(object item)
		{
			Inspector i = new Inspector(item);
			List.Add(i);
			if (NewInspector != null) NewInspector(i);
			return i;
		}
	}

	public class Selection
	{
		readonly List<object> items;
		internal Selection(List<object> items) { this.items = items; }
		public int Count { get { return items.Count; } }
		public object this[object Index] { get { return items[Convert.ToInt32(Index) - 1]; } }
	}

	/// <summary>The folder's named views. This host keeps no custom views, so a name finds none.</summary>
	public class Views
	{
		public View this[object Index] { get { return null; } }
	}

	public class View
	{
		/// <summary>
		/// Does nothing here, whereas Outlook's View.Apply switches the folder's display to this
		/// view.
		/// </summary>
		public void Apply() { }
	}
}
