/*
 * Modal editor for two lists of mappings: namespace prefix/URI pairs and custom columns (name,
 * type, XPath). On Load the dialog restores its saved window geometry, builds a ColMappingInfo,
 * loads it and fills both list views. Each row's Tag is the rule that governs editing. Public
 * entries are drawn bold and have a null Tag, so they are read-only. Other entries carry their
 * model object in Tag, which the double-click edit and delete handlers use. Edits go into that
 * shared cmi instance and are written back only when OK is clicked; window geometry is saved on
 * every close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using SelreLix.Util;

namespace SelreLix.Dialogs
{
	/// <summary>
	/// Dialog for editing namespace and custom column mappings.
	/// </summary>
	public class ColMappingDlg : GlobalizedForm
	{
		/// <summary>
		/// Registry subkey under HKEY_CURRENT_USER that holds the dialog's Top, Left, Height and
		/// Width between sessions; Load reads it and Closing writes it.
		/// </summary>
		public static string REG_KEY = ConfigInfo.KEY_NAME + @"\ColumnMappingDialog";

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.Panel pnlColMapping;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Panel pnlNamespaces;
		private System.Windows.Forms.ListView lstNamespaces;
		private System.Windows.Forms.Panel pnlNamespacesButtons;
		private System.Windows.Forms.Button btnAddNamespace;
		private System.Windows.Forms.Button btnDeleteNamespace;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Panel pnlColumns;
		private System.Windows.Forms.ListView lstColumns;
		private System.Windows.Forms.Panel pnlColumnButtons;
		private System.Windows.Forms.Button btnAddColumn;
		private System.Windows.Forms.Button btnDeleteColumn;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnExport;
		private System.Windows.Forms.Button btnImport;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Created in Load and used by every handler afterwards, so no handler can run before Load
		/// has finished.
		/// </summary>
		private ColMappingInfo cmi;


		public ColMappingDlg()
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();
		}

		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region <windows form designer generated code>

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ColMappingDlg));
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.pnlColMapping = new System.Windows.Forms.Panel();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnExport = new System.Windows.Forms.Button();
			this.btnImport = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.pnlColumns = new System.Windows.Forms.Panel();
			this.lstColumns = new System.Windows.Forms.ListView();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.pnlColumnButtons = new System.Windows.Forms.Panel();
			this.btnAddColumn = new System.Windows.Forms.Button();
			this.btnDeleteColumn = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.pnlNamespaces = new System.Windows.Forms.Panel();
			this.lstNamespaces = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.pnlNamespacesButtons = new System.Windows.Forms.Panel();
			this.btnAddNamespace = new System.Windows.Forms.Button();
			this.btnDeleteNamespace = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pnlColMapping.SuspendLayout();
			this.pnlButtons.SuspendLayout();
			this.pnlColumns.SuspendLayout();
			this.pnlColumnButtons.SuspendLayout();
			this.pnlNamespaces.SuspendLayout();
			this.pnlNamespacesButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlColMapping
			// 
			this.pnlColMapping.Controls.Add(this.pnlButtons);
			this.pnlColMapping.Controls.Add(this.pnlColumns);
			this.pnlColMapping.Controls.Add(this.label10);
			this.pnlColMapping.Controls.Add(this.pnlNamespaces);
			this.pnlColMapping.Controls.Add(this.label7);
			this.pnlColMapping.Controls.Add(this.label1);
			this.pnlColMapping.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlColMapping.DockPadding.All = 10;
			this.pnlColMapping.Name = "pnlColMapping";
			this.pnlColMapping.Size = new System.Drawing.Size(654, 448);
			this.pnlColMapping.TabIndex = 13;
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnExport);
			this.pnlButtons.Controls.Add(this.btnImport);
			this.pnlButtons.Controls.Add(this.btnOk);
			this.pnlButtons.Controls.Add(this.btnCancel);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(10, 402);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(634, 36);
			this.pnlButtons.TabIndex = 18;
			// 
			// btnExport
			// 
			this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnExport.Location = new System.Drawing.Point(170, 12);
			this.btnExport.Name = "btnExport";
			this.btnExport.Size = new System.Drawing.Size(150, 23);
			this.btnExport.TabIndex = 23;
			this.btnExport.Text = "[btnExport]";
			this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
			// 
			// btnImport
			// 
			this.btnImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnImport.Location = new System.Drawing.Point(14, 12);
			this.btnImport.Name = "btnImport";
			this.btnImport.Size = new System.Drawing.Size(150, 23);
			this.btnImport.TabIndex = 22;
			this.btnImport.Text = "[btnImport]";
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(326, 12);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(150, 23);
			this.btnOk.TabIndex = 24;
			this.btnOk.Text = "[btnOk]";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCancel.Location = new System.Drawing.Point(482, 12);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(150, 23);
			this.btnCancel.TabIndex = 25;
			this.btnCancel.Text = "[btnCancel]";
			// 
			// pnlColumns
			// 
			this.pnlColumns.Controls.Add(this.lstColumns);
			this.pnlColumns.Controls.Add(this.pnlColumnButtons);
			this.pnlColumns.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlColumns.DockPadding.Bottom = 10;
			this.pnlColumns.DockPadding.Top = 10;
			this.pnlColumns.Location = new System.Drawing.Point(10, 229);
			this.pnlColumns.Name = "pnlColumns";
			this.pnlColumns.Size = new System.Drawing.Size(634, 155);
			this.pnlColumns.TabIndex = 17;
			// 
			// lstColumns
			// 
			this.lstColumns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.columnHeader3,
																						 this.columnHeader4,
																						 this.columnHeader5});
			this.lstColumns.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstColumns.FullRowSelect = true;
			this.lstColumns.HideSelection = false;
			this.lstColumns.Location = new System.Drawing.Point(0, 10);
			this.lstColumns.MultiSelect = false;
			this.lstColumns.Name = "lstColumns";
			this.lstColumns.Size = new System.Drawing.Size(546, 135);
			this.lstColumns.TabIndex = 16;
			this.lstColumns.View = System.Windows.Forms.View.Details;
			this.lstColumns.DoubleClick += new System.EventHandler(this.lstColumns_DoubleClick);
			this.lstColumns.SelectedIndexChanged += new System.EventHandler(this.lstColumns_SelectedIndexChanged);
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "[columnHeader3]";
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "[columnHeader4]";
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "[columnHeader5]";
			this.columnHeader5.Width = 120;
			// 
			// pnlColumnButtons
			// 
			this.pnlColumnButtons.Controls.Add(this.btnAddColumn);
			this.pnlColumnButtons.Controls.Add(this.btnDeleteColumn);
			this.pnlColumnButtons.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlColumnButtons.DockPadding.Left = 20;
			this.pnlColumnButtons.Location = new System.Drawing.Point(546, 10);
			this.pnlColumnButtons.Name = "pnlColumnButtons";
			this.pnlColumnButtons.Size = new System.Drawing.Size(88, 135);
			this.pnlColumnButtons.TabIndex = 15;
			// 
			// btnAddColumn
			// 
			this.btnAddColumn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddColumn.Location = new System.Drawing.Point(12, 0);
			this.btnAddColumn.Name = "btnAddColumn";
			this.btnAddColumn.TabIndex = 9;
			this.btnAddColumn.Text = "[btnAddColumn]";
			this.btnAddColumn.Click += new System.EventHandler(this.btnAddColumn_Click);
			// 
			// btnDeleteColumn
			// 
			this.btnDeleteColumn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDeleteColumn.Enabled = false;
			this.btnDeleteColumn.Location = new System.Drawing.Point(12, 28);
			this.btnDeleteColumn.Name = "btnDeleteColumn";
			this.btnDeleteColumn.TabIndex = 10;
			this.btnDeleteColumn.Text = "[btnDeleteColumn]";
			this.btnDeleteColumn.Click += new System.EventHandler(this.btnDeleteColumn_Click);
			// 
			// label10
			// 
			this.label10.Dock = System.Windows.Forms.DockStyle.Top;
			this.label10.Location = new System.Drawing.Point(10, 213);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(634, 16);
			this.label10.TabIndex = 16;
			this.label10.Text = "[label10]";
			// 
			// pnlNamespaces
			// 
			this.pnlNamespaces.Controls.Add(this.lstNamespaces);
			this.pnlNamespaces.Controls.Add(this.pnlNamespacesButtons);
			this.pnlNamespaces.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlNamespaces.DockPadding.Bottom = 10;
			this.pnlNamespaces.DockPadding.Top = 10;
			this.pnlNamespaces.Location = new System.Drawing.Point(10, 58);
			this.pnlNamespaces.Name = "pnlNamespaces";
			this.pnlNamespaces.Size = new System.Drawing.Size(634, 155);
			this.pnlNamespaces.TabIndex = 15;
			// 
			// lstNamespaces
			// 
			this.lstNamespaces.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.columnHeader1,
																							this.columnHeader2});
			this.lstNamespaces.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstNamespaces.FullRowSelect = true;
			this.lstNamespaces.HideSelection = false;
			this.lstNamespaces.Location = new System.Drawing.Point(0, 10);
			this.lstNamespaces.MultiSelect = false;
			this.lstNamespaces.Name = "lstNamespaces";
			this.lstNamespaces.Size = new System.Drawing.Size(546, 135);
			this.lstNamespaces.TabIndex = 17;
			this.lstNamespaces.View = System.Windows.Forms.View.Details;
			this.lstNamespaces.DoubleClick += new System.EventHandler(this.lstNamespaces_DoubleClick);
			this.lstNamespaces.SelectedIndexChanged += new System.EventHandler(this.lstNamespaces_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "[columnHeader1]";
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "[columnHeader2]";
			this.columnHeader2.Width = 180;
			// 
			// pnlNamespacesButtons
			// 
			this.pnlNamespacesButtons.Controls.Add(this.btnAddNamespace);
			this.pnlNamespacesButtons.Controls.Add(this.btnDeleteNamespace);
			this.pnlNamespacesButtons.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlNamespacesButtons.DockPadding.Left = 20;
			this.pnlNamespacesButtons.Location = new System.Drawing.Point(546, 10);
			this.pnlNamespacesButtons.Name = "pnlNamespacesButtons";
			this.pnlNamespacesButtons.Size = new System.Drawing.Size(88, 135);
			this.pnlNamespacesButtons.TabIndex = 16;
			// 
			// btnAddNamespace
			// 
			this.btnAddNamespace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddNamespace.Location = new System.Drawing.Point(12, 0);
			this.btnAddNamespace.Name = "btnAddNamespace";
			this.btnAddNamespace.TabIndex = 5;
			this.btnAddNamespace.Text = "[btnAddNamespace]";
			this.btnAddNamespace.Click += new System.EventHandler(this.btnAddNamespace_Click);
			// 
			// btnDeleteNamespace
			// 
			this.btnDeleteNamespace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDeleteNamespace.Enabled = false;
			this.btnDeleteNamespace.Location = new System.Drawing.Point(12, 28);
			this.btnDeleteNamespace.Name = "btnDeleteNamespace";
			this.btnDeleteNamespace.TabIndex = 6;
			this.btnDeleteNamespace.Text = "[btnDeleteNamespace]";
			this.btnDeleteNamespace.Click += new System.EventHandler(this.btnDeleteNamespace_Click);
			// 
			// label7
			// 
			this.label7.Dock = System.Windows.Forms.DockStyle.Top;
			this.label7.Location = new System.Drawing.Point(10, 42);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(634, 16);
			this.label7.TabIndex = 2;
			this.label7.Text = "[label7]";
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Location = new System.Drawing.Point(10, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(634, 32);
			this.label1.TabIndex = 1;
			this.label1.Text = "[label1]";
			// 
			// ColMappingDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(654, 448);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnlColMapping});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.helpProvider1.SetHelpKeyword(this, "refrenderingcols.htm");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(660, 480);
			this.Name = "ColMappingDlg";
			this.helpProvider1.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.Text = "[Title]";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ColMappingDlg_Closing);
			this.Load += new System.EventHandler(this.ColMappingDlg_Load);
			this.pnlColMapping.ResumeLayout(false);
			this.pnlButtons.ResumeLayout(false);
			this.pnlColumns.ResumeLayout(false);
			this.pnlColumnButtons.ResumeLayout(false);
			this.pnlNamespaces.ResumeLayout(false);
			this.pnlNamespacesButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Window placement is set to Manual before the saved values are read, so the restored
		/// Top/Left take effect.
		/// </summary>
		private void ColMappingDlg_Load(object sender, System.EventArgs e)
		{
			// Restore window size and position
			try
			{
				// OpenSubKey returns null when the key has never been written, for example on
				// first use. The GetValue call below then throws, and the catch falls back to the
				// default placement.
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(REG_KEY);
				this.StartPosition = FormStartPosition.Manual;
				this.Top = Convert.ToInt32(key.GetValue("Top"));
				this.Left = Convert.ToInt32(key.GetValue("Left"));
				this.Height = Convert.ToInt32(key.GetValue("Height"));
				this.Width = Convert.ToInt32(key.GetValue("Width"));
			}
			catch (Exception ex)
			{
				Logger.Log(Logger.Level.ERROR, "Exception retrieving column mapping dialog window size and position.", ex);
				// Also undoes the Manual setting if a failure happens after some values were
				// already applied.
				this.StartPosition = FormStartPosition.WindowsDefaultLocation;
			}
			
			// Setup localized resources
			GlobalizeControl(this.columnHeader1, "columnHeader1");
			GlobalizeControl(this.columnHeader2, "columnHeader2");
			GlobalizeControl(this.columnHeader3, "columnHeader3");
			GlobalizeControl(this.columnHeader4, "columnHeader4");
			GlobalizeControl(this.columnHeader5, "columnHeader5");

			// Set help file
			this.helpProvider1.HelpNamespace = ConfigInfo.HelpPath;		

			// Load mappings
			cmi = new ColMappingInfo();
			// Must run before PopulateColumnMappings, which reads only from cmi.
			cmi.LoadMappings();

			// Populate list views
			PopulateColumnMappings();
		}



		/// <summary>
		/// Rebuilds both lists from scratch from cmi, listing public entries first and then the
		/// others. Clearing first lets Import call it again without leaving duplicate rows.
		/// </summary>
		private void PopulateColumnMappings()
		{
			this.lstNamespaces.Items.Clear();
			this.lstColumns.Items.Clear();

			// Add namespaces
			ParsingNamespace[] pns = cmi.GetNamespaces(true);
			foreach (ParsingNamespace pn in pns)
			{
				this.AddNamespaceToList(pn, true);
			}
			pns = cmi.GetNamespaces(false);
			foreach (ParsingNamespace pn in pns)
			{
				this.AddNamespaceToList(pn, false);
			}

			// Add columns
			{	
				PostItemCustomFieldInternal[] cols = cmi.GetCustomFields(true);
				foreach (PostItemCustomFieldInternal col in cols)
				{
					this.AddColumnToList(col, true);
				}

				cols = cmi.GetCustomFields(false);
				foreach (PostItemCustomFieldInternal col in cols)
				{
					this.AddColumnToList(col, false);
				}
			}

		}


		/// <summary>
		/// Creates one namespace row with the prefix as text and the URI as a sub-item. The Tag set
		/// here decides whether the row can later be edited or deleted.
		/// </summary>
		private void AddNamespaceToList(ParsingNamespace ns, bool isPublic)
		{
			ListViewItem newItem = new ListViewItem( ns.Prefix );
			newItem.SubItems.Add(ns.NamespaceURI);
			if (isPublic)
			{
				newItem.Font = new Font(newItem.Font, newItem.Font.Style | FontStyle.Bold);
				// A null Tag marks the row as read-only: the delete button stays disabled and
				// double-click does nothing.
				newItem.Tag = null;
			}
			else
			{
				newItem.Tag = ns;
			}
			this.lstNamespaces.Items.Add(newItem);
		}

		private void AddColumnToList(PostItemCustomFieldInternal field, bool isPublic)
		{
			ListViewItem newItem = new ListViewItem( field.FieldName );
			// Shows the type as a display string; the edit dialog converts it back with
			// TypeFromString.
			newItem.SubItems.Add(cmi.StringFromType(field.PropType));
			newItem.SubItems.Add(field.Xpath);
			if (isPublic)
			{
				newItem.Font = new Font(newItem.Font, newItem.Font.Style | FontStyle.Bold);
				newItem.Tag = null;
			}
			else
			{
				newItem.Tag = field;
			}
			this.lstColumns.Items.Add(newItem);
		}

		/// <summary>
		/// Keeps the delete button in step with the selection. It is enabled only when a row is
		/// selected and that row carries a model object in its Tag.
		/// </summary>
		private void lstNamespaces_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.lstNamespaces.SelectedItems.Count > 0)
			{
				ListViewItem item = this.lstNamespaces.SelectedItems[0];
				this.btnDeleteNamespace.Enabled = (item.Tag != null);
			}
			else
			{
				this.btnDeleteNamespace.Enabled = false;
			}
		}

		private void lstColumns_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.lstColumns.SelectedItems.Count > 0)
			{
				ListViewItem item = this.lstColumns.SelectedItems[0];
				this.btnDeleteColumn.Enabled = (item.Tag != null);			
			}
			else
			{
				this.btnDeleteColumn.Enabled = false;
			}
		}

		/// <summary>
		/// Checks the Tag again instead of relying on the button state. The row is removed from cmi
		/// first and then from the list, so the two stay in step.
		/// </summary>
		private void btnDeleteNamespace_Click(object sender, System.EventArgs e)
		{
			if (this.lstNamespaces.SelectedItems.Count > 0)
			{
				ListViewItem item = this.lstNamespaces.SelectedItems[0];
				if (item.Tag != null)
				{
					ParsingNamespace ns = (ParsingNamespace) item.Tag;
					cmi.DeleteNamespace(ns);
					this.lstNamespaces.Items.Remove(item);
				}
			}		
		}

		private void btnDeleteColumn_Click(object sender, System.EventArgs e)
		{
			if (this.lstColumns.SelectedItems.Count > 0)
			{
				ListViewItem item = this.lstColumns.SelectedItems[0];
				if (item.Tag != null)
				{
					PostItemCustomFieldInternal col = (PostItemCustomFieldInternal) item.Tag;
					cmi.DeleteColumn(col);
					this.lstColumns.Items.Remove(item);
				}
			}	
		}

		/// <summary>
		/// A new namespace is created through cmi, and the object it returns becomes the row's Tag,
		/// making the new row editable and deletable.
		/// </summary>
		private void btnAddNamespace_Click(object sender, System.EventArgs e)
		{
			EditNamespace en = new EditNamespace();
			if (DialogResult.OK == en.ShowDialog(this))
			{
				ParsingNamespace ns = cmi.AddNamespace(en.Prefix, en.URI);
				this.AddNamespaceToList(ns, false);
			}
		}

		/// <summary>
		/// Opens the editor pre-filled from the selected row's object. Public rows (null Tag) are
		/// ignored.
		/// </summary>
		private void lstNamespaces_DoubleClick(object sender, System.EventArgs e)
		{
			if (this.lstNamespaces.SelectedItems.Count > 0)
			{
				ListViewItem item = this.lstNamespaces.SelectedItems[0];
				if (item.Tag != null)
				{
					ParsingNamespace ns = (ParsingNamespace) item.Tag;
					EditNamespace en = new EditNamespace();
					en.Prefix = ns.Prefix;
					en.URI = ns.NamespaceURI;
					if (DialogResult.OK == en.ShowDialog(this))
					{
						// The edited values are written onto the object held in Tag and then
						// copied into the row text. No further cmi call is made here.
						ns.Prefix = en.Prefix;
						ns.NamespaceURI = en.URI;
						item.Text = ns.Prefix;
						item.SubItems[1].Text = ns.NamespaceURI;
					}
				}
			}
		}

		private void btnAddColumn_Click(object sender, System.EventArgs e)
		{
			EditColumnDlg ec = new EditColumnDlg();
			// Gives the editor the list of type strings that cmi can convert back with
			// TypeFromString.
			ec.ColumnTypeStrings = cmi.GetColumnTypeStrings();
			if (DialogResult.OK == ec.ShowDialog(this))
			{
				PostItemCustomFieldInternal col = cmi.AddColumn(ec.ColumnName, ec.ColumnType, ec.XPath);
				this.AddColumnToList(col, false);
			}
		}

		private void lstColumns_DoubleClick(object sender, System.EventArgs e)
		{
			if (this.lstColumns.SelectedItems.Count > 0)
			{
				ListViewItem item = this.lstColumns.SelectedItems[0];
				if (item.Tag != null)
				{
					PostItemCustomFieldInternal col = (PostItemCustomFieldInternal) item.Tag;
					EditColumnDlg ec = new EditColumnDlg();
					ec.ColumnName = col.FieldName;
					// The stored type is converted to its display string for the editor and parsed
					// back with TypeFromString after OK.
					ec.ColumnType = cmi.StringFromType(col.PropType);				
					ec.XPath = col.Xpath;
					ec.ColumnTypeStrings = cmi.GetColumnTypeStrings();
					if (DialogResult.OK == ec.ShowDialog(this))
					{
						col.FieldName = ec.ColumnName;
						col.PropType = cmi.TypeFromString(ec.ColumnType);
						col.Xpath = ec.XPath;
						item.Text = col.FieldName;
						item.SubItems[1].Text = cmi.StringFromType(col.PropType);
						item.SubItems[2].Text = col.Xpath;
					}
				}
			}
		}

		/// <summary>
		/// btnOk also has DialogResult.OK, so the form closes after this handler returns. All edits
		/// made in this session are saved only here; Cancel discards them.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			cmi.SaveMappings();
		}

		/// <summary>
		/// Imports mappings from the chosen file into cmi. Nothing is saved until OK is clicked.
		/// </summary>
		private void btnImport_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Title = _S("ImportTitle");
			dlg.Filter = _S("FilterList");
			dlg.FilterIndex = 1;
			dlg.RestoreDirectory = true;

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// Fetch the selected file
				string fileName = dlg.FileName;
				this.cmi.ImportMappings(fileName);
				// Rebuilds both lists so they show what cmi holds after the import.
				this.PopulateColumnMappings();
			}
		}

		/// <summary>
		/// Writes the mappings that cmi currently holds to the chosen file, including unsaved edits
		/// from this session. Nothing is persisted through SaveMappings here.
		/// </summary>
		private void btnExport_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Title = _S("ExportTitle");
			dlg.Filter = _S("FilterList");
			dlg.FilterIndex = 1;
			dlg.RestoreDirectory = true;

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// Fetch the selected file
				string fileName = dlg.FileName;
				this.cmi.ExportMappings(fileName);
			}
		}

		/// <summary>
		/// Runs on every close, whether through OK, Cancel or the window frame. Geometry is
		/// therefore remembered even when the mapping edits are discarded.
		/// </summary>
		private void ColMappingDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Save window size and position
			try
			{
				// CreateSubKey opens the key for writing and creates it first if it does not
				// exist, so the first save also creates the key that Load reads.
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(REG_KEY);
				key.SetValue("Top", this.Top);
				key.SetValue("Left", this.Left);
				key.SetValue("Height", this.Height);
				key.SetValue("Width", this.Width);
			}
			catch (Exception ex)
			{
				Logger.Log(Logger.Level.ERROR, "Exception saving column mapping dialog window size and position.", ex);
			}
		}
	}
}
