// Stands in for Outlook's Items collection (with Find/FindNext/Restrict over Jet filters of the
// form [Name] = 'value' joined by "and"), PostItem, MailItem and their UserProperties,
// Attachments and Recipients. Items live in the folder's store file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Web;

namespace Microsoft.Office.Interop.Outlook
{
	public delegate void ItemsEvents_ItemAddEventHandler(object Item);
	public delegate void ItemsEvents_ItemChangeEventHandler(object Item);
	public delegate void ItemsEvents_ItemRemoveEventHandler();

	public class Items : IEnumerable
	{
		readonly MAPIFolder folder;
		readonly List<StoredItem> found;
		string filter;
		int pos;
		public event ItemsEvents_ItemAddEventHandler ItemAdd;
		public event ItemsEvents_ItemChangeEventHandler ItemChange;
		public event ItemsEvents_ItemRemoveEventHandler ItemRemove;

		internal Items(MAPIFolder folder, List<StoredItem> found)
		{
			this.folder = folder;
			this.found = found;
		}

		List<StoredItem> List { get { return found ?? folder.Contents; } }

		internal void RaiseAdd(object i) { if (ItemAdd != null) Sink(() => ItemAdd(i)); }
		internal void RaiseChange(object i) { if (ItemChange != null) Sink(() => ItemChange(i)); }
		internal void RaiseRemove() { if (ItemRemove != null) Sink(() => ItemRemove()); }

		/// <summary>As over COM, a handler that fails does not stop the host's own save, copy or move.</summary>
		static void Sink(Action handler)
		{
			try { handler(); }
			catch (Exception e) { Console.Error.WriteLine(e); }
		}

		public int Count { get { return List.Count; } }
		/// <summary>
		/// Only a 1-based number is taken here. Outlook also matches a string against the default
		/// property, such as Subject, which here fails in Convert.ToInt32.
		/// </summary>
		public object this[object Index] { get { return List[Convert.ToInt32(Index) - 1]; } }

		public object Add(object Type)
		{
			// Any type other than olMailItem gives a PostItem, including an omitted one. Outlook
			// creates the type asked for, and without one it creates the folder's default item
			// type.
			StoredItem i = Type is OlItemType && (OlItemType)Type == OlItemType.olMailItem ? (StoredItem)new MailItem() : new PostItem();
			i.Folder = folder;
			return i;
		}

		public object Find(string Filter)
		{
			filter = Filter;
			pos = 0;
			return FindNext();
		}

		public object FindNext()
		{
			List<StoredItem> l = List;
			while (filter != null && pos < l.Count)
				if (l[pos++].Matches(filter)) return l[pos - 1];
			return null;
		}

		public Items Restrict(string Filter)
		{
			List<StoredItem> r = new List<StoredItem>();
			foreach (StoredItem i in List) if (i.Matches(Filter)) r.Add(i);
			return new Items(folder, r);
		}

		public IEnumerator GetEnumerator() { return new List<StoredItem>(List).GetEnumerator(); }
	}

	/// <summary>What PostItem and MailItem share: their stored fields and their life in a folder.</summary>
	[DataContract, KnownType(typeof(PostItem)), KnownType(typeof(MailItem))]
	public abstract class StoredItem
	{
		[DataMember] internal string Id = Store.NewId();
		[DataMember] internal string subject, body, htmlBody, categories, SenderName, SenderAddress, ConversationTopic;
		[DataMember] internal OlBodyFormat format = OlBodyFormat.olFormatPlain;
		[DataMember] internal bool unread = true;
		[DataMember] internal DateTime Received = DateTime.Now, Sent = DateTime.Now, Created = DateTime.Now;
		[DataMember] internal int FlagStatus, FlagIcon;
		[DataMember] internal List<UserProperty> Props = new List<UserProperty>();
		[DataMember] internal List<Attachment> Files = new List<Attachment>();
		internal MAPIFolder Folder;

		public string EntryID { get { return Id; } }
		public DateTime CreationTime { get { return Created; } }
		public bool IsMarkedAsTask { get { return FlagStatus != 0; } }
		public string Subject { get { return subject; } set { subject = value; } }
		public string Body
		{
			get { return body; }
			set { body = value; if (format == OlBodyFormat.olFormatHTML) htmlBody = HttpUtility.HtmlEncode(value ?? "").Replace("\n", "<br>\n"); }
		}
		public string HTMLBody
		{
			get { return htmlBody; }
			set
			{
				// As Outlook does, what stands after </html> is moved into the body, before </body>.
				htmlBody = value == null ? null : Regex.Replace(value, @"(</body>\s*</html>)([\s\S]+)$", "$2$1", RegexOptions.IgnoreCase);
				format = OlBodyFormat.olFormatHTML;
				body = HttpUtility.HtmlDecode(Regex.Replace(value ?? "", "<[^>]*>", ""));
			}
		}
		/// <summary>
		/// Only the flag changes here. In Outlook, setting BodyFormat converts the existing body to
		/// the new format.
		/// </summary>
		public OlBodyFormat BodyFormat { get { return format; } set { format = value; } }
		public string Categories { get { return categories; } set { categories = value; } }
		public bool UnRead { get { return unread; } set { unread = value; } }
		public UserProperties UserProperties { get { return new UserProperties(this); } }
		public Attachments Attachments { get { return new Attachments(this); } }
		/// <summary>The MAPI object handed to MapiHelp.Class1: here the item itself.</summary>
		public object MAPIOBJECT { get { return this; } }
		public object Parent { get { return Folder; } }

		bool Stored { get { return Folder != null && Folder.Contents.Contains(this); } }

		/// <summary>Writes the item: the first save puts it in its folder (ItemAdd), later ones raise ItemChange.</summary>
		public void Save()
		{
			if (Folder == null) throw new InvalidOperationException("The item has no folder.");
			if (Stored)
				Folder.Items.RaiseChange(this);
			else
			{
				Received = DateTime.Now;
				lock (Store.Sync) Folder.Contents.Add(this);
				Folder.Items.RaiseAdd(this);
			}
			Folder.RaiseChange();
			OnWrite();
		}

		internal virtual void OnWrite() { }
		/// <summary>The item's compose window is closing; false when a Close handler cancels.</summary>
		internal virtual bool OnClose() { return true; }

		public void Delete()
		{
			MAPIFolder bin = Folder.Store.WasteBasket;
			if (bin != null && !Folder.IsUnder(bin))
			{
				Move(bin);
				return;
			}
			Remove();
		}

		internal void Remove()
		{
			MAPIFolder old = Folder;
			lock (Store.Sync) old.Contents.Remove(this);
			old.Items.RaiseRemove();
			old.RaiseChange();
		}

		public object Copy()
		{
			DataContractSerializer s = new DataContractSerializer(typeof(StoredItem));
			MemoryStream m = new MemoryStream();
			s.WriteObject(m, this);
			m.Position = 0;
			StoredItem c = (StoredItem)s.ReadObject(m);
			c.Id = Store.NewId();
			c.Folder = Folder;
			if (Stored) c.Save();
			return c;
		}

		public object Move(MAPIFolder DestFldr)
		{
			if (Stored) Remove();
			Folder = DestFldr;
			Save();
			return this;
		}

		/// <summary>Evaluates a Jet filter: [Name] = 'value' terms joined by "and", over Subject and user properties.</summary>
		internal bool Matches(string filter)
		{
			foreach (string term in Regex.Split(filter, @"\s+and\s+(?=\[)", RegexOptions.IgnoreCase))
			{
				Match m = Regex.Match(term.Trim(), @"^\[([^\]]+)\]\s*=\s*'((?:[^']|'')*)'$");
				if (!m.Success) throw new ArgumentException("Cannot parse the condition: " + term);
				string name = m.Groups[1].Value, want = m.Groups[2].Value.Replace("''", "'");
				string have;
				if (name.Equals("Subject", StringComparison.OrdinalIgnoreCase)) have = subject;
				else if (name.Equals("Categories", StringComparison.OrdinalIgnoreCase)) have = categories;
				else
				{
					UserProperty p = UserProperties[name];
					have = p == null || p.Value == null ? null : Convert.ToString(p.Value);
				}
				if (!string.Equals(have ?? "", want, StringComparison.OrdinalIgnoreCase)) return false;
			}
			return true;
		}
	}

	[DataContract]
	public class PostItem : StoredItem, ItemEvents_10_Event
	{
		public event ItemEvents_10_WriteEventHandler Write;
		public event ItemEvents_10_SendEventHandler Send;
		public event ItemEvents_10_CloseEventHandler Close;

		public void Post() { Save(); }

		/// <summary>Opens the item in a compose window (an Inspector); Post there writes it.</summary>
		public void Display(object Modal = null) { Host.InspectorForm.Open(this); }

		internal override void OnWrite()
		{
			bool cancel = false;
			// Cancel is ignored, and Write is raised only after the item is already stored. In
			// Outlook, setting Cancel in Write stops the save.
			if (Write != null) Write(ref cancel);
		}

		internal override bool OnClose()
		{
			bool cancel = false;
			if (Close != null) Close(ref cancel);
			return !cancel;
		}
	}

	public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
	public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
	public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);

	public interface ItemEvents_10_Event
	{
		event ItemEvents_10_WriteEventHandler Write;
		event ItemEvents_10_SendEventHandler Send;
		event ItemEvents_10_CloseEventHandler Close;
	}

	[DataContract]
	public class MailItem : StoredItem, ItemEvents_10_Event
	{
		[DataMember] internal List<string> To = new List<string>();
		public event ItemEvents_10_WriteEventHandler Write;
		public event ItemEvents_10_SendEventHandler Send;
		public event ItemEvents_10_CloseEventHandler Close;

		internal override bool OnClose()
		{
			bool cancel = false;
			if (Close != null) Close(ref cancel);
			return !cancel;
		}
		public Recipients Recipients { get { return new Recipients(To); } }
		/// <summary>Opens the mail in a compose window (an Inspector).</summary>
		public void Display(object Modal = null) { Host.InspectorForm.Open(this); }

		internal override void OnWrite()
		{
			bool cancel = false;
			// As in PostItem, Cancel does not undo the save, unlike Outlook, where it stops the
			// save.
			if (Write != null) Write(ref cancel);
		}

		/// <summary>The compose window's Send: Send and Application.ItemSend may cancel; there is no
		/// transport here, so a sent mail is written and then leaves its folder.</summary>
		internal bool DoSend()
		{
			bool cancel = false;
			if (Send != null) Send(ref cancel);
			if (!cancel) Application.RaiseItemSend(this, ref cancel);
			if (cancel) return false;
			Save();
			Remove();
			return true;
		}
	}

	[DataContract]
	public class UserProperty
	{
		[DataMember] internal string name;
		[DataMember] internal OlUserPropertyType type;
		[DataMember] object value;
		public string Name { get { return name; } }
		public object Value
		{
			get { return value; }
			set
			{
				switch (type)
				{
					case OlUserPropertyType.olNumber: this.value = value == null ? 0.0 : Convert.ToDouble(value); break;
					case OlUserPropertyType.olDateTime: this.value = value == null ? DateTime.MinValue : Convert.ToDateTime(value); break;
					default: this.value = value == null ? "" : Convert.ToString(value); break;
				}
			}
		}
	}

	public class UserProperties
	{
		readonly StoredItem item;
		internal UserProperties(StoredItem item) { this.item = item; }

		public int Count { get { return item.Props.Count; } }

		/// <summary>By name (null when absent) or by 1-based index.</summary>
		public UserProperty this[object Index]
		{
			get
			{
				if (Index is int) return item.Props[(int)Index - 1];
				foreach (UserProperty p in item.Props)
					if (string.Equals(p.name, (string)Index, StringComparison.OrdinalIgnoreCase)) return p;
				return null;
			}
		}

		/// <summary>
		/// AddToFolderFields and DisplayFormat are ignored here. In Outlook, AddToFolderFields set
		/// to true also adds the property to the folder's fields.
		/// </summary>
		public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
		{
			UserProperty p = this[Name];
			if (p != null) return p;
			p = new UserProperty { name = Name, type = Type };
			p.Value = null;
			item.Props.Add(p);
			return p;
		}
	}

	[DataContract]
	public class Attachment
	{
		[DataMember] internal string FileName, DisplayName, Path;
	}

	public class Attachments
	{
		readonly StoredItem item;
		internal Attachments(StoredItem item) { this.item = item; }

		public int Count { get { return item.Files.Count; } }

		/// <summary>Copies the file beside the item's store file (by value, as type 1 asks).</summary>
		public Attachment Add(object Source, object Type, object Position, object DisplayName)
		{
			string src = (string)Source;
			string dir = (item.Folder != null ? item.Folder.Store.Path : NameSpace.HostDir) + ".files";
			Directory.CreateDirectory(dir);
			Attachment a = new Attachment { FileName = System.IO.Path.GetFileName(src), DisplayName = (DisplayName as string) ?? System.IO.Path.GetFileName(src) };
			a.Path = System.IO.Path.Combine(dir, Store.NewId() + "_" + a.FileName);
			File.Copy(src, a.Path);
			item.Files.Add(a);
			return a;
		}
	}

	/// <summary>
	/// Only Count is given here. Outlook's Recipients can also add, remove and resolve recipients.
	/// </summary>
	public class Recipients
	{
		readonly List<string> to;
		internal Recipients(List<string> to) { this.to = to; }
		public int Count { get { return to.Count; } }
	}
}
