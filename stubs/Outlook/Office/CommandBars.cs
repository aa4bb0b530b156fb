// Stands in for the Office command bars (office.dll, Microsoft.Office.Core): the toolbars and
// menus an add-in adds to an Outlook Explorer, its buttons, popups and combo boxes, and the
// COMAddIn object handed to OnConnection, kept in the Application's COMAddIns where a news page's
// script finds it. The host shows each bar as a tool strip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Office.Core
{
	public enum MsoControlType { msoControlButton = 1, msoControlEdit = 2, msoControlDropdown = 3, msoControlComboBox = 4, msoControlPopup = 10 }
	public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }
	public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4, msoBarPopup = 5, msoBarMenuBar = 6 }

	public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);
	public delegate void _CommandBarComboBoxEvents_ChangeEventHandler(CommandBarComboBox Ctrl);

	public class COMAddIn
	{
		public object Object { get; set; }
		public string ProgId { get; internal set; }
	}

	/// <summary>The add-ins the host loaded; Item finds one by its ProgId.</summary>
	public class COMAddIns
	{
		internal readonly List<COMAddIn> List = new List<COMAddIn>();

		public COMAddIn Item(object Index)
		{
			// Only a ProgId string finds an add-in here. Office's COMAddIns.Item also takes a
			// 1-based number, which this cast rejects with an InvalidCastException.
			COMAddIn a = List.Find(x => x.ProgId == (string)Index);
			if (a == null) throw new ArgumentException("No add-in '" + Index + "' is loaded.");
			return a;
		}
	}

	public class CommandBars : IEnumerable
	{
		internal readonly List<CommandBar> List = new List<CommandBar>();
		/// <summary>Set whenever a bar or control changes, so the host redraws its strips.</summary>
		internal volatile bool Changed = true;

		internal CommandBars()
		{
			// The menu bar gets only empty File, View, Tools and Help popups. Outlook's menu bar
			// has more menus, such as Edit and Actions, each filled with built-in commands.
			CommandBar menu = Add("Menu Bar", MsoBarPosition.msoBarMenuBar, true, false);
			foreach (string name in new[] { "&File", "&View", "&Tools", "&Help" })
				menu.Controls.Add(MsoControlType.msoControlPopup, null, null, null, false).Caption = name;
		}

		public int Count { get { return List.Count; } }
		public CommandBar ActiveMenuBar { get { return List[0]; } }

		/// <summary>By name or 1-based index; a missing bar throws, as in Office.</summary>
		public CommandBar this[object Index]
		{
			get
			{
				if (Index is int) return List[(int)Index - 1];
				foreach (CommandBar b in List) if (b.Name == (string)Index) return b;
				throw new ArgumentException("The command bar '" + Index + "' does not exist.");
			}
		}

		/// <summary>
		/// MenuBar and Temporary are ignored. In Office, MenuBar true makes the new bar replace the
		/// active menu bar, while here ActiveMenuBar always stays the first bar.
		/// </summary>
		public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
		{
			CommandBar b = new CommandBar(this) { Name = Name as string ?? "Custom " + (List.Count + 1) };
			if (Position is MsoBarPosition || Position is int) b.Position = (MsoBarPosition)Convert.ToInt32(Position);
			List.Add(b);
			Changed = true;
			return b;
		}

		public IEnumerator GetEnumerator() { return new List<CommandBar>(List).GetEnumerator(); }
	}

	public class CommandBar
	{
		internal readonly CommandBars Owner;
		bool visible;
		MsoBarPosition position = MsoBarPosition.msoBarTop;
		internal CommandBar(CommandBars owner) { Owner = owner; Controls = new CommandBarControls(owner); }

		public string Name { get; set; }
		public CommandBarControls Controls { get; private set; }
		public bool Visible { get { return visible || this == Owner.ActiveMenuBar; } set { visible = value; Owner.Changed = true; } }
		public MsoBarPosition Position { get { return position; } set { position = value; Owner.Changed = true; } }
		public int Left { get; set; }
		public int Top { get; set; }
		public int RowIndex { get; set; }

		public void Delete()
		{
			Owner.List.Remove(this);
			Owner.Changed = true;
		}

		/// <summary>The first control (searched into popups when Recursive) matching the given type, id and tag.</summary>
		public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive)
		{
			// The Visible argument is ignored, so hidden controls are found too. Office's
			// FindControl skips them when Visible is true.
			return Controls.Find(Type, Id, Tag as string, Recursive is bool && (bool)Recursive);
		}
	}

	public class CommandBarControls : IEnumerable
	{
		readonly CommandBars owner;
		internal readonly List<CommandBarControl> List = new List<CommandBarControl>();
		internal CommandBarControls(CommandBars owner) { this.owner = owner; }

		public int Count { get { return List.Count; } }

		/// <summary>By caption or 1-based index; a missing control throws.</summary>
		public CommandBarControl this[object Index]
		{
			get
			{
				if (Index is int) return List[(int)Index - 1];
				foreach (CommandBarControl c in List)
					if (c.Caption != null && c.Caption.Replace("&", "") == ((string)Index).Replace("&", "")) return c;
				throw new ArgumentException("The control '" + Index + "' does not exist.");
			}
		}

		public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
		{
			MsoControlType t = Type == null || Type == System.Type.Missing ? MsoControlType.msoControlButton : (MsoControlType)Convert.ToInt32(Type);
			CommandBarControl c;
			if (t == MsoControlType.msoControlPopup) c = new CommandBarPopup(owner);
			else if (t == MsoControlType.msoControlButton) c = new CommandBarButton();
			else c = new CommandBarComboBox();
			c.Owner = owner;
			c.Parent = this;
			c.Type = t;
			// An Id is only recorded, so the control stays blank. Office instead adds the built-in
			// control with that Id, including its caption and action.
			if (Id is int) c.Id = (int)Id;
			if (Parameter is string) c.Parameter = (string)Parameter;
			int at = Before is int ? Math.Min((int)Before - 1, List.Count) : List.Count;
			List.Insert(at, c);
			owner.Changed = true;
			return c;
		}

		internal CommandBarControl Find(object type, object id, string tag, bool recursive)
		{
			foreach (CommandBarControl c in List)
			{
				if ((type == null || type == System.Type.Missing || (int)c.Type == Convert.ToInt32(type))
					&& (!(id is int) || c.Id == (int)id) && (tag == null || c.Tag == tag)) return c;
				CommandBarPopup p = c as CommandBarPopup;
				if (recursive && p != null)
				{
					CommandBarControl f = p.Controls.Find(type, id, tag, true);
					if (f != null) return f;
				}
			}
			return null;
		}

		public IEnumerator GetEnumerator() { return new List<CommandBarControl>(List).GetEnumerator(); }
	}

	public class CommandBarControl
	{
		internal CommandBars Owner;
		internal CommandBarControls Parent;
		string caption, tooltip;
		bool visible = true, enabled = true, beginGroup;
		internal MsoControlType Type;

		internal void Touch() { if (Owner != null) Owner.Changed = true; }

		public int Id { get; internal set; }
		public string Parameter { get; set; }
		public string Tag { get; set; }
		public string Caption { get { return caption; } set { caption = value; Touch(); } }
		public string TooltipText { get { return tooltip; } set { tooltip = value; Touch(); } }
		public bool Visible { get { return visible; } set { visible = value; Touch(); } }
		public bool Enabled { get { return enabled; } set { enabled = value; Touch(); } }
		public bool BeginGroup { get { return beginGroup; } set { beginGroup = value; Touch(); } }

		public void Delete(object Temporary)
		{
			Parent.List.Remove(this);
			Touch();
		}
	}

	public class CommandBarButton : CommandBarControl
	{
		MsoButtonStyle style;
		public event _CommandBarButtonEvents_ClickEventHandler Click;
		/// <summary>The face shown by the host: from PasteFace or Picture.</summary>
		internal Image Face;

		public MsoButtonStyle Style { get { return style; } set { style = value; Touch(); } }
		/// <summary>
		/// FaceId is only stored and the host never draws it, while Office shows the built-in icon
		/// with that number. Here only PasteFace or Picture give a face, and Mask is never used.
		/// </summary>
		public int FaceId { get; set; }
		public stdole.IPictureDisp Picture { get; set; }
		public stdole.IPictureDisp Mask { get; set; }

		/// <summary>Takes the button face from the image on the clipboard.</summary>
		public void PasteFace()
		{
			Image i = Clipboard.GetImage();
			if (i == null) throw new InvalidOperationException("The clipboard holds no image.");
			Face = i;
			Touch();
		}

		internal void Execute()
		{
			bool cancel = false;
			if (Click != null) Click(this, ref cancel);
		}
	}

	public class CommandBarPopup : CommandBarControl
	{
		internal CommandBarPopup(CommandBars owner) { Controls = new CommandBarControls(owner); }
		public CommandBarControls Controls { get; private set; }
	}

	/// <summary>An edit, drop-down or combo box control. Change is raised when the user commits text.</summary>
	public class CommandBarComboBox : CommandBarControl
	{
		internal readonly List<string> Items = new List<string>();
		string text;
		public event _CommandBarComboBoxEvents_ChangeEventHandler Change;

		public string Text { get { return text; } set { text = value; Touch(); } }
		public int Width { get; set; }
		public int ListCount { get { return Items.Count; } }

		public void AddItem(string Text, object Index)
		{
			Items.Insert(Index is int ? Math.Min((int)Index - 1, Items.Count) : Items.Count, Text);
			Touch();
		}

		public void Clear()
		{
			Items.Clear();
			Touch();
		}

		internal void Commit(string value)
		{
			text = value;
			if (Change != null) Change(this);
		}
	}
}
