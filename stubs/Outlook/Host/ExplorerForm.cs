// Stands in for Outlook's main window (an Explorer) and its compose window (an Inspector): the
// command bars as tool strips, the folder tree, the current folder's items, a preview of the
// selected one; a compose form with To (mail), Subject, Categories (posts) and Body. Both raise
// the Outlook events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook.Host
{
	class ExplorerForm : Form
	{
		readonly Explorer explorer;
		readonly Panel strips = new Panel { Dock = DockStyle.Top, AutoSize = true };
		readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
		readonly ListView list = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, HideSelection = false };
		readonly Control preview;
		/// <summary>
		/// Add-in changes to bars, folders and items appear on the next 300 ms tick, not at once as
		/// in Outlook, because the form polls the Changed flags instead of listening for each
		/// change.
		/// </summary>
		readonly Timer timer = new Timer { Interval = 300 };
		MAPIFolder shown;
		bool filling;

		internal ExplorerForm(Explorer explorer)
		{
			this.explorer = explorer;
			Text = "Outlook";
			Size = new Size(1000, 700);
			if (Type.GetType("Mono.Runtime") != null)
				preview = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };
			else
				preview = new WebBrowser { Dock = DockStyle.Fill };
			list.Columns.Add("From", 160);
			list.Columns.Add("Subject", 320);
			list.Columns.Add("Received", 140);
			SplitContainer right = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
			right.Panel1.Controls.Add(list);
			right.Panel2.Controls.Add(preview);
			SplitContainer main = new SplitContainer { Dock = DockStyle.Fill };
			main.Panel1.Controls.Add(tree);
			main.Panel2.Controls.Add(right);
			Controls.Add(main);
			Controls.Add(strips);
			Controls.Add(new StatusStrip { Items = { Tray.Label } });
			tree.AfterSelect += delegate { if (!filling) explorer.CurrentFolder = (MAPIFolder)tree.SelectedNode.Tag; };
			list.SelectedIndexChanged += delegate { if (!filling) OnSelect(); };
			Load += delegate { main.SplitterDistance = 220; right.SplitterDistance = 250; };
			Activated += delegate { explorer.OnActivate(); };
			FormClosed += delegate { timer.Stop(); explorer.OnClose(); };
			timer.Tick += delegate { Poll(); };
			timer.Start();
			Poll();
		}

		/// <summary>Redraws what the add-in or the store changed since the last look.</summary>
		void Poll()
		{
			if (explorer.Bars.Changed) BuildStrips();
			if (Store.Changed || shown != explorer.CurrentFolder)
			{
				Store.Changed = false;
				shown = explorer.CurrentFolder;
				FillTree();
				FillList();
			}
		}

		void FillTree()
		{
			filling = true;
			List<string> open = new List<string>();
			Walk(tree.Nodes, n => { if (n.IsExpanded) open.Add(n.Name); });
			tree.BeginUpdate();
			tree.Nodes.Clear();
			NameSpace.FillTree(tree.Nodes, NameSpace.Current.Folders);
			Walk(tree.Nodes, n =>
			{
				if (open.Contains(n.Name) || n.Parent == null) n.Expand();
				if (n.Tag == shown) tree.SelectedNode = n;
			});
			tree.EndUpdate();
			filling = false;
		}

		static void Walk(TreeNodeCollection nodes, Action<TreeNode> a)
		{
			foreach (TreeNode n in nodes) { a(n); Walk(n.Nodes, a); }
		}

		void FillList()
		{
			filling = true;
			list.BeginUpdate();
			list.Items.Clear();
			if (shown != null)
				foreach (StoredItem i in shown.Items)
				{
					ListViewItem li = list.Items.Add(new ListViewItem(new[] { i.SenderName, i.Subject, i.Sent.ToString("g") }));
					li.Tag = i;
					if (i.UnRead) li.Font = new Font(list.Font, FontStyle.Bold);
					li.Selected = explorer.Selected.Contains(i);
				}
			list.EndUpdate();
			filling = false;
		}

		/// <summary>Shows the selected item and marks it read, as Outlook's reading pane does.</summary>
		void OnSelect()
		{
			explorer.Selected.Clear();
			foreach (ListViewItem li in list.SelectedItems) explorer.Selected.Add(li.Tag);
			explorer.OnSelectionChange();
			StoredItem i = explorer.Selected.Count == 1 ? (StoredItem)explorer.Selected[0] : null;
			string text = "";
			if (i != null)
			{
				text = "Subject: " + i.Subject + "\r\nFrom: " + i.SenderName + "\r\n";
				foreach (Attachment a in i.Files) text += "Attachment: " + a.DisplayName + "\r\n";
				text += "\r\n" + (i.Body ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
			}
			WebBrowser wb = preview as WebBrowser;
			if (wb != null)
				wb.DocumentText = i == null ? "" : i.BodyFormat == OlBodyFormat.olFormatHTML ? i.HTMLBody : System.Web.HttpUtility.HtmlEncode(text).Replace("\r\n", "<br>");
			else
				preview.Text = text;
			if (i != null && i.UnRead)
			{
				i.UnRead = false;
				i.Save();
			}
		}

		void BuildStrips()
		{
			explorer.Bars.Changed = false;
			strips.SuspendLayout();
			// Each Dispose takes the strip out of the collection: from the end, so none is skipped.
			for (int i = strips.Controls.Count - 1; i >= 0; i--) strips.Controls[i].Dispose();
			strips.Controls.Clear();
			ToolStrip own = new ToolStrip { Dock = DockStyle.Top };
			own.Items.Add("New Mail", null, delegate { Compose(null); });
			// Forward acts only on a single selection and does nothing with none or several.
			// Outlook instead forwards several selected items as attachments.
			own.Items.Add("Forward", null, delegate { if (explorer.Selected.Count == 1) Compose((StoredItem)explorer.Selected[0]); });
			own.Items.Add("Delete", null, delegate { foreach (StoredItem i in new List<object>(explorer.Selected)) i.Delete(); explorer.Selected.Clear(); });
			own.Items.Add("Copy to Folder", null, delegate
			{
				MAPIFolder to = explorer.Selected.Count > 0 ? NameSpace.Current.PickFolder() : null;
				if (to != null) foreach (StoredItem i in new List<object>(explorer.Selected)) ((StoredItem)i.Copy()).Move(to);
			});
			own.Items.Add("New Folder", null, delegate { NewFolder(); });
			own.Items.Add("Exit", null, delegate { Close(); });
			strips.Controls.Add(own);
			List<CommandBar> bars = new List<CommandBar>(explorer.Bars.List);
			bars.Reverse();
			foreach (CommandBar b in bars)
			{
				if (!b.Visible) continue;
				ToolStrip s = new ToolStrip { Dock = DockStyle.Top };
				foreach (CommandBarControl c in b.Controls.List) Add(s.Items, c, false);
				strips.Controls.Add(s);
			}
			strips.ResumeLayout();
		}

		static void Add(ToolStripItemCollection items, CommandBarControl c, bool inMenu)
		{
			if (!c.Visible) return;
			if (c.BeginGroup && items.Count > 0) items.Add(new ToolStripSeparator());
			ToolStripItem t;
			CommandBarButton b = c as CommandBarButton;
			CommandBarPopup p = c as CommandBarPopup;
			CommandBarComboBox cb = c as CommandBarComboBox;
			if (b != null)
			{
				t = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
				t.Image = b.Face ?? Picture.ToImage(b.Picture);
				if (b.Style == MsoButtonStyle.msoButtonIcon && t.Image != null) t.DisplayStyle = ToolStripItemDisplayStyle.Image;
				t.Click += delegate { b.Execute(); };
			}
			else if (p != null)
			{
				ToolStripDropDownItem d = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
				foreach (CommandBarControl child in p.Controls.List) Add(d.DropDownItems, child, true);
				t = d;
			}
			else
			{
				ToolStripComboBox box = new ToolStripComboBox();
				if (cb.Width > 0) box.Width = cb.Width;
				box.Items.AddRange(cb.Items.ToArray());
				box.Text = cb.Text;
				box.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) cb.Commit(box.Text); };
				box.SelectedIndexChanged += delegate { cb.Commit(box.Text); };
				t = box;
			}
			if (cb == null) t.Text = c.Caption;
			t.ToolTipText = c.TooltipText;
			t.Enabled = c.Enabled;
			items.Add(t);
		}

		/// <summary>Asks for a name and adds a folder of the same kind under the selected one, as Outlook's New Folder does.</summary>
		void NewFolder()
		{
			MAPIFolder parent = explorer.CurrentFolder;
			TextBox name = new TextBox { Dock = DockStyle.Top };
			Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
			using (Form f = new Form { Text = "New Folder", ClientSize = new Size(300, 60), AcceptButton = ok, FormBorderStyle = FormBorderStyle.FixedDialog })
			{
				f.Controls.Add(name);
				f.Controls.Add(ok);
				if (parent == null || f.ShowDialog(this) != DialogResult.OK || name.Text.Trim().Length == 0) return;
			}
			try { parent.Folders.Add(name.Text.Trim(), parent.DefaultItemType); }
			catch (ArgumentException e) { MessageBox.Show(e.Message, "New Folder"); }
		}

		/// <summary>Opens a compose window on a new mail in Drafts, forwarding the given item if any.</summary>
		void Compose(StoredItem original)
		{
			MailItem m = (MailItem)NameSpace.Current.GetDefaultFolder(OlDefaultFolders.olFolderDrafts).Items.Add(OlItemType.olMailItem);
			if (original != null)
			{
				// Unlike Outlook's Forward, only the subject, the plain-text body and the user
				// properties are carried over. The original's attachments and HTML formatting are
				// not.
				m.Subject = "FW: " + original.Subject;
				m.Body = original.Body;
				foreach (UserProperty up in original.Props)
					m.UserProperties.Add(up.Name, up.type, false, null).Value = up.Value;
			}
			InspectorForm.Open(m);
		}

		class Picture : AxHost
		{
			Picture() : base(null) { }
			internal static Image ToImage(object p)
			{
				try { return p == null ? null : GetPictureFromIPictureDisp(p); }
				catch { return null; }
			}
		}
	}

	/// <summary>A mail's window has To and Send; a post's has Post, which writes it to its folder.</summary>
	class InspectorForm : Form
	{
		internal static void Open(StoredItem item) { new InspectorForm(Application.AllInspectors.Open(item), item).Show(); }

		InspectorForm(Inspector inspector, StoredItem item)
		{
			MailItem mail = item as MailItem;
			Text = mail != null ? "Untitled - Message" : "Untitled - Post";
			Size = new Size(600, 450);
			TextBox to = new TextBox { Dock = DockStyle.Top };
			TextBox subject = new TextBox { Dock = DockStyle.Top, Text = item.Subject };
			TextBox categories = new TextBox { Dock = DockStyle.Top, Text = item.Categories };
			TextBox body = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, Text = item.Body };
			ToolStrip bar = new ToolStrip { Dock = DockStyle.Top };
			bar.Items.Add(mail != null ? "Send" : "Post", null, delegate
			{
				item.Subject = subject.Text;
				if (mail == null) item.Categories = categories.Text;
				// An unchanged body keeps the item's HTML.
				if (body.Text != (item.Body ?? "")) item.Body = body.Text;
				if (mail == null)
				{
					item.Save();
					Close();
					return;
				}
				mail.To.Clear();
				foreach (string r in to.Text.Split(';', ','))
					if (r.Trim().Length > 0) mail.To.Add(r.Trim());
				if (mail.DoSend()) Close();
			});
			Controls.Add(body);
			if (mail == null) Controls.Add(Labeled("Categories:", categories));
			Controls.Add(Labeled("Subject:", subject));
			if (mail != null) Controls.Add(Labeled("To:", to));
			Controls.Add(bar);
			Activated += delegate { inspector.OnActivate(); };
			FormClosing += (s, e) => { if (!item.OnClose()) e.Cancel = true; };
			FormClosed += delegate { inspector.OnClose(); };
		}

		static Control Labeled(string label, TextBox box)
		{
			Panel p = new Panel { Dock = DockStyle.Top, Height = box.Height + 6 };
			p.Controls.Add(box);
			p.Controls.Add(new Label { Text = label, Dock = DockStyle.Left, Width = 70 });
			return p;
		}
	}
}
