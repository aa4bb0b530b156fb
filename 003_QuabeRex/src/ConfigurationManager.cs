/*
 * Shows a window where the user reviews and edits stored blog configurations. The constructor
 * loads them into a BlogConfigurations collection and lists each one, keeping its BlogConfigInfo
 * in the list row's Tag. Selecting a row copies that record into the edit fields and remembers it
 * in currentBlogConfig and lvConfigsCurrent. Any edit enables Apply, and btnApplyChanges_Click
 * writes the fields back to that record. Adding, deleting, importing, changing a prefix and
 * refreshing categories from the server all keep the shared master category list in step through
 * AddCategories and DeleteCategories, and the collection is saved when the window closes.
 */
namespace QuabeRex
{
	using Microsoft.Win32;
	using System;
	using System.Drawing;
	using System.IO;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Lets the user manage the configured blogs.
	/// </summary>
	public class ConfigurationManager : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem miFile;
		private System.Windows.Forms.MenuItem miNewBlog;
		private System.Windows.Forms.MenuItem miExit;
		private ZenveViaBlogExt blogExt;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.ContextMenu cmBlogConfig;
		private System.Windows.Forms.MenuItem miDelete;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtBlogName;
		private System.Windows.Forms.TextBox txtBlogUrl;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.TextBox txtBlogType;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox chkPostByDefault;
		private System.Windows.Forms.TextBox txtBlogAlias;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button btnApplyChanges;
		private System.Windows.Forms.Button btnUpdateCategories;
		private System.Windows.Forms.MenuItem miAddBlog;
		/// <summary>
		/// Holds every configuration. The list rows' Tags hold the records enumerated from it, and
		/// Save on close persists it.
		/// </summary>
		private BlogConfigurations blogConfigs;
		/// <summary>
		/// The record being edited, or null when no row is selected. lvConfigs_SelectedIndexChanged
		/// sets it, and btnApplyChanges_Click and the logging handlers read it.
		/// </summary>
		private BlogConfigInfo 	currentBlogConfig;
		private System.Windows.Forms.Button btnLogging;
		private System.Windows.Forms.CheckBox chkEnableLogging;
		/// <summary>
		/// The row that goes with currentBlogConfig. It is kept apart from SelectedItems because
		/// the save prompt in lvConfigs_SelectedIndexChanged runs after the selection has already
		/// moved, and the alias must be written to the row that was being edited.
		/// </summary>
		private System.Windows.Forms.ListViewItem lvConfigsCurrent;
		/// <summary>
		/// Pending append flag for the current record. It is held here until Apply copies it into
		/// AlwaysAppendLog, because LogSettings edits it before the user commits.
		/// </summary>
		private bool bAlwaysAppend;
		private System.Windows.Forms.OpenFileDialog dlgOpenFile;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem miImport;
		private System.Windows.Forms.MenuItem miExport;
		private System.Windows.Forms.SaveFileDialog dlgSaveFile;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBar toolBar2;
		private System.Windows.Forms.ListView lvConfigs;
		private System.Windows.Forms.ToolBarButton btnAdd;
		private System.Windows.Forms.ToolBarButton btnRemove;
		private System.Windows.Forms.TextBox txtCategoryPrefix;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox cbxPublishByDefault;
		private System.Windows.Forms.Label lblAsk;
		/// <summary>
		/// Pending log file path, paired with bAlwaysAppend. Apply copies it into LogFile, and it
		/// is reset to empty when no row is selected.
		/// </summary>
		private string sLogFile;

		/// <summary>
		/// blogConfigs.Load fills the collection before the list is built, and each stored record
		/// gets one row.
		/// </summary>
		public ConfigurationManager(ZenveViaBlogExt _blogExt)
		{
			InitializeComponent();

			blogExt = _blogExt;

			blogConfigs = new BlogConfigurations();
			blogConfigs.Load();

			if (blogConfigs.AllBlogConfigs.Count > 0)
			{
				foreach (BlogConfigInfo blogConfig in blogConfigs.AllBlogConfigs)
					AddConfiguration(blogConfig);
			}
			else
			{
				// miAddBlog_Click forwards to miNewBlog_Click, so an empty store starts the
				// new-blog wizard while the form is still being constructed.
				miAddBlog_Click(null, null);
			}
			// No row is selected at this point, so the edit fields are emptied and disabled and
			// Apply ends switched off.
			lvConfigs_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ConfigurationManager));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miFile = new System.Windows.Forms.MenuItem();
			this.miNewBlog = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.miImport = new System.Windows.Forms.MenuItem();
			this.miExport = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.miExit = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.cmBlogConfig = new System.Windows.Forms.ContextMenu();
			this.miDelete = new System.Windows.Forms.MenuItem();
			this.miAddBlog = new System.Windows.Forms.MenuItem();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lvConfigs = new System.Windows.Forms.ListView();
			this.panel1 = new System.Windows.Forms.Panel();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btnAdd = new System.Windows.Forms.ToolBarButton();
			this.btnRemove = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.toolBar2 = new System.Windows.Forms.ToolBar();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.cbxPublishByDefault = new System.Windows.Forms.ComboBox();
			this.lblAsk = new System.Windows.Forms.Label();
			this.txtCategoryPrefix = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.chkEnableLogging = new System.Windows.Forms.CheckBox();
			this.btnLogging = new System.Windows.Forms.Button();
			this.txtBlogAlias = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.btnApplyChanges = new System.Windows.Forms.Button();
			this.btnUpdateCategories = new System.Windows.Forms.Button();
			this.chkPostByDefault = new System.Windows.Forms.CheckBox();
			this.txtBlogType = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtBlogName = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.txtBlogUrl = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.dlgOpenFile = new System.Windows.Forms.OpenFileDialog();
			this.dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.miFile,
																					  this.menuItem7,
																					  this.menuItem1});
			// 
			// miFile
			// 
			this.miFile.Index = 0;
			this.miFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.miNewBlog,
																				   this.menuItem5,
																				   this.miImport,
																				   this.miExport,
																				   this.menuItem13,
																				   this.miExit});
			this.miFile.Text = "&File";
			// 
			// miNewBlog
			// 
			this.miNewBlog.Index = 0;
			this.miNewBlog.Text = "New Blog";
			this.miNewBlog.Click += new System.EventHandler(this.miNewBlog_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 1;
			this.menuItem5.Text = "-";
			// 
			// miImport
			// 
			this.miImport.Index = 2;
			this.miImport.Text = "Import Configuration File";
			this.miImport.Click += new System.EventHandler(this.miImport_Click);
			// 
			// miExport
			// 
			this.miExport.Index = 3;
			this.miExport.Text = "Export Configuration File";
			this.miExport.Click += new System.EventHandler(this.miExport_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 4;
			this.menuItem13.Text = "-";
			// 
			// miExit
			// 
			this.miExit.Index = 5;
			this.miExit.ShowShortcut = false;
			this.miExit.Text = "E&xit";
			this.miExit.Click += new System.EventHandler(this.miExit_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 1;
			this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem8,
																					  this.menuItem9,
																					  this.menuItem10,
																					  this.menuItem11,
																					  this.menuItem12});
			this.menuItem7.Text = "&Help";
			// 
			// menuItem8
			// 
			this.menuItem8.Enabled = false;
			this.menuItem8.Index = 0;
			this.menuItem8.Text = "Content...";
			this.menuItem8.Visible = false;
			// 
			// menuItem9
			// 
			this.menuItem9.Enabled = false;
			this.menuItem9.Index = 1;
			this.menuItem9.Text = "Index...";
			this.menuItem9.Visible = false;
			// 
			// menuItem10
			// 
			this.menuItem10.Enabled = false;
			this.menuItem10.Index = 2;
			this.menuItem10.Text = "Search...";
			this.menuItem10.Visible = false;
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 3;
			this.menuItem11.Text = "-";
			this.menuItem11.Visible = false;
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 4;
			this.menuItem12.Text = "About GarbeBex Publisher";
			this.menuItem12.Click += new System.EventHandler(this.menuItem12_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem2});
			this.menuItem1.Text = "Debug";
			this.menuItem1.Visible = false;
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "Select Blogs";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// cmBlogConfig
			// 
			this.cmBlogConfig.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.miDelete,
																						 this.miAddBlog});
			this.cmBlogConfig.Popup += new System.EventHandler(this.cmBlogConfig_Popup);
			// 
			// miDelete
			// 
			this.miDelete.Index = 0;
			this.miDelete.Text = "Delete Blog";
			this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
			// 
			// miAddBlog
			// 
			this.miAddBlog.Index = 1;
			this.miAddBlog.Text = "Add New Blog";
			this.miAddBlog.Click += new System.EventHandler(this.miAddBlog_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.lvConfigs,
																					this.panel1});
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Left;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(200, 305);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Blogs";
			// 
			// lvConfigs
			// 
			this.lvConfigs.ContextMenu = this.cmBlogConfig;
			this.lvConfigs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvConfigs.FullRowSelect = true;
			this.lvConfigs.Location = new System.Drawing.Point(3, 16);
			this.lvConfigs.MultiSelect = false;
			this.lvConfigs.Name = "lvConfigs";
			this.lvConfigs.Size = new System.Drawing.Size(194, 262);
			this.lvConfigs.TabIndex = 8;
			this.lvConfigs.View = System.Windows.Forms.View.List;
			this.lvConfigs.SelectedIndexChanged += new System.EventHandler(this.lvConfigs_SelectedIndexChanged);
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.toolBar1,
																				 this.toolBar2});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(3, 278);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(194, 24);
			this.panel1.TabIndex = 7;
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.btnAdd,
																						this.btnRemove});
			this.toolBar1.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(74, -1);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(125, 25);
			this.toolBar1.TabIndex = 6;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// btnAdd
			// 
			this.btnAdd.ImageIndex = 0;
			this.btnAdd.ToolTipText = "Add Blog";
			// 
			// btnRemove
			// 
			this.btnRemove.ImageIndex = 1;
			this.btnRemove.ToolTipText = "Remove Blog";
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// toolBar2
			// 
			this.toolBar2.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar2.DropDownArrows = true;
			this.toolBar2.ImageList = this.imageList1;
			this.toolBar2.Location = new System.Drawing.Point(0, -1);
			this.toolBar2.Name = "toolBar2";
			this.toolBar2.ShowToolTips = true;
			this.toolBar2.Size = new System.Drawing.Size(80, 39);
			this.toolBar2.TabIndex = 7;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.cbxPublishByDefault,
																					this.lblAsk,
																					this.txtCategoryPrefix,
																					this.label6,
																					this.chkEnableLogging,
																					this.btnLogging,
																					this.txtBlogAlias,
																					this.label7,
																					this.btnApplyChanges,
																					this.btnUpdateCategories,
																					this.chkPostByDefault,
																					this.txtBlogType,
																					this.label5,
																					this.txtBlogName,
																					this.label4,
																					this.txtPassword,
																					this.txtUsername,
																					this.txtBlogUrl,
																					this.label3,
																					this.label2,
																					this.label1});
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox2.Location = new System.Drawing.Point(200, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(368, 305);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Configuration Info";
			this.groupBox2.Enter += new System.EventHandler(this.groupBox2_Enter);
			// 
			// cbxPublishByDefault
			// 
			this.cbxPublishByDefault.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxPublishByDefault.Items.AddRange(new object[] {
																	 "Always publish",
																	 "Always post as a draft",
																	 "Always ask"});
			this.cbxPublishByDefault.Location = new System.Drawing.Point(104, 192);
			this.cbxPublishByDefault.Name = "cbxPublishByDefault";
			this.cbxPublishByDefault.Size = new System.Drawing.Size(256, 21);
			this.cbxPublishByDefault.TabIndex = 24;
			this.cbxPublishByDefault.SelectedIndexChanged += new System.EventHandler(this.txtBlogAlias_TextChanged);
			// 
			// lblAsk
			// 
			this.lblAsk.Location = new System.Drawing.Point(8, 194);
			this.lblAsk.Name = "lblAsk";
			this.lblAsk.Size = new System.Drawing.Size(80, 16);
			this.lblAsk.TabIndex = 23;
			this.lblAsk.Text = "When posting: ";
			// 
			// txtCategoryPrefix
			// 
			this.txtCategoryPrefix.Location = new System.Drawing.Point(104, 48);
			this.txtCategoryPrefix.Name = "txtCategoryPrefix";
			this.txtCategoryPrefix.Size = new System.Drawing.Size(256, 20);
			this.txtCategoryPrefix.TabIndex = 22;
			this.txtCategoryPrefix.Text = "";
			this.txtCategoryPrefix.TextChanged += new System.EventHandler(this.txtBlogAlias_TextChanged);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 48);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(88, 16);
			this.label6.TabIndex = 21;
			this.label6.Text = "Category Prefix:";
			// 
			// chkEnableLogging
			// 
			this.chkEnableLogging.Enabled = false;
			this.chkEnableLogging.Location = new System.Drawing.Point(9, 246);
			this.chkEnableLogging.Name = "chkEnableLogging";
			this.chkEnableLogging.Size = new System.Drawing.Size(327, 16);
			this.chkEnableLogging.TabIndex = 20;
			this.chkEnableLogging.Text = "Enable Logging";
			this.chkEnableLogging.CheckedChanged += new System.EventHandler(this.chkEnableLogging_CheckedChanged);
			// 
			// btnLogging
			// 
			this.btnLogging.Enabled = false;
			this.btnLogging.Location = new System.Drawing.Point(8, 270);
			this.btnLogging.Name = "btnLogging";
			this.btnLogging.Size = new System.Drawing.Size(112, 23);
			this.btnLogging.TabIndex = 19;
			this.btnLogging.Text = "Log Settings";
			this.btnLogging.Click += new System.EventHandler(this.btnLogging_Click);
			// 
			// txtBlogAlias
			// 
			this.txtBlogAlias.Location = new System.Drawing.Point(104, 24);
			this.txtBlogAlias.Name = "txtBlogAlias";
			this.txtBlogAlias.Size = new System.Drawing.Size(256, 20);
			this.txtBlogAlias.TabIndex = 17;
			this.txtBlogAlias.Text = "";
			this.txtBlogAlias.TextChanged += new System.EventHandler(this.txtBlogAlias_TextChanged);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 24);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(72, 16);
			this.label7.TabIndex = 16;
			this.label7.Text = "Blog Alias:";
			// 
			// btnApplyChanges
			// 
			this.btnApplyChanges.Enabled = false;
			this.btnApplyChanges.Location = new System.Drawing.Point(248, 270);
			this.btnApplyChanges.Name = "btnApplyChanges";
			this.btnApplyChanges.Size = new System.Drawing.Size(112, 23);
			this.btnApplyChanges.TabIndex = 15;
			this.btnApplyChanges.Text = "Apply Changes";
			this.btnApplyChanges.Click += new System.EventHandler(this.btnApplyChanges_Click);
			// 
			// btnUpdateCategories
			// 
			this.btnUpdateCategories.Enabled = false;
			this.btnUpdateCategories.Location = new System.Drawing.Point(128, 270);
			this.btnUpdateCategories.Name = "btnUpdateCategories";
			this.btnUpdateCategories.Size = new System.Drawing.Size(112, 23);
			this.btnUpdateCategories.TabIndex = 14;
			this.btnUpdateCategories.Text = "Update Categories";
			this.btnUpdateCategories.Click += new System.EventHandler(this.btnUpdateCategories_Click);
			// 
			// chkPostByDefault
			// 
			this.chkPostByDefault.Location = new System.Drawing.Point(9, 222);
			this.chkPostByDefault.Name = "chkPostByDefault";
			this.chkPostByDefault.Size = new System.Drawing.Size(264, 16);
			this.chkPostByDefault.TabIndex = 10;
			this.chkPostByDefault.Text = "Select this blog by default when posting";
			this.chkPostByDefault.CheckedChanged += new System.EventHandler(this.txtBlogAlias_TextChanged);
			// 
			// txtBlogType
			// 
			this.txtBlogType.Location = new System.Drawing.Point(104, 96);
			this.txtBlogType.Name = "txtBlogType";
			this.txtBlogType.ReadOnly = true;
			this.txtBlogType.Size = new System.Drawing.Size(256, 20);
			this.txtBlogType.TabIndex = 9;
			this.txtBlogType.Text = "";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 96);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(72, 16);
			this.label5.TabIndex = 8;
			this.label5.Text = "Blog Type:";
			// 
			// txtBlogName
			// 
			this.txtBlogName.Location = new System.Drawing.Point(104, 72);
			this.txtBlogName.Name = "txtBlogName";
			this.txtBlogName.ReadOnly = true;
			this.txtBlogName.Size = new System.Drawing.Size(256, 20);
			this.txtBlogName.TabIndex = 7;
			this.txtBlogName.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 72);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(72, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Blog Name:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(104, 168);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(256, 20);
			this.txtPassword.TabIndex = 5;
			this.txtPassword.Text = "";
			this.txtPassword.TextChanged += new System.EventHandler(this.txtBlogAlias_TextChanged);
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(104, 144);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(256, 20);
			this.txtUsername.TabIndex = 4;
			this.txtUsername.Text = "";
			this.txtUsername.TextChanged += new System.EventHandler(this.txtBlogAlias_TextChanged);
			// 
			// txtBlogUrl
			// 
			this.txtBlogUrl.Location = new System.Drawing.Point(104, 120);
			this.txtBlogUrl.Name = "txtBlogUrl";
			this.txtBlogUrl.ReadOnly = true;
			this.txtBlogUrl.Size = new System.Drawing.Size(256, 20);
			this.txtBlogUrl.TabIndex = 3;
			this.txtBlogUrl.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 168);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "Password:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 144);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Username:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 120);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "URL:";
			// 
			// dlgOpenFile
			// 
			this.dlgOpenFile.CheckFileExists = false;
			this.dlgOpenFile.CheckPathExists = false;
			this.dlgOpenFile.FileName = "ZenveViaConfig.xml";
			this.dlgOpenFile.Filter = "xml (*.xml) | *.xml|All files|*.*";
			// 
			// dlgSaveFile
			// 
			this.dlgSaveFile.FileName = "ZenveViaConfig.xml";
			this.dlgSaveFile.Filter = "xml (*.xml) | *.xml|All files|*.*";
			// 
			// ConfigurationManager
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(568, 305);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.groupBox2,
																		  this.groupBox1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "ConfigurationManager";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "GarbeBex Publisher - Blog Manager";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ConfigurationManager_KeyDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ConfigurationManager_Closing);
			this.groupBox1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void miExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void menuItem12_Click(object sender, System.EventArgs e)
		{
			AboutDialog About = new AboutDialog();
			About.ShowDialog();
		}

		/// <summary>
		/// Offers to apply pending edits, then saves the collection whatever the answer. Answering
		/// No drops only the field values that were never applied.
		/// </summary>
		private void ConfigurationManager_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (btnApplyChanges.Enabled)
			{
				if ( MessageBox.Show("You have made changes to this configuration!!\r\n\r\nWould you like to save these changes?", "Save Changes?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					btnApplyChanges_Click(sender, e);
			}

			blogConfigs.Save();
		}

		/// <summary>
		/// Adds only the list row; the caller has already put the record into blogConfigs. The row
		/// text is the alias, and the record rides in Tag so handlers can reach it from the
		/// selection.
		/// </summary>
		private void AddConfiguration(BlogConfigInfo blogConfig)
		{
			ListViewItem Element = new ListViewItem(blogConfig.BlogAlias);
			Element.Tag = blogConfig;

			lvConfigs.Items.Add(Element);
		}

		/// <summary>
		/// KeyPreview is set, so the form sees Delete before the focused control. The key acts only
		/// when the list has focus and a row is selected.
		/// </summary>
		private void ConfigurationManager_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (lvConfigs.Focused && e.KeyCode == Keys.Delete && lvConfigs.SelectedItems.Count > 0)
				DeleteSelectedBlogConfig((BlogConfigInfo)lvConfigs.SelectedItems[0].Tag);
		}

		/// <summary>
		/// Asks first. When the blog has categories in the master list it also offers to remove
		/// them, then drops the record from blogConfigs and removes the selected row. Callers pass
		/// the selected row's Tag, so the removed row matches the record.
		/// </summary>
		private void DeleteSelectedBlogConfig(BlogConfigInfo blogConfig)
		{
			if ( MessageBox.Show("Are you sure you want to delete this configuration?", "Delete Configuration?", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
			{
				if (blogConfig.HasCategoriesInMasterList() && MessageBox.Show("Would you like to delete this blogs categories\r\nfrom your Outlook Master Categories list?", "Delete Categories?", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
					DeleteCategories(blogConfig.Categories, blogConfig.CategoryPrefix);

				blogConfigs.RemoveConfig(blogConfig);

				lvConfigs.SelectedItems[0].Remove();
			}
		}

		/// <summary>
		/// Opens the blog-selection dialog over all stored configurations. Its parent menu is set
		/// invisible in InitializeComponent.
		/// </summary>
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			SelectBlogsToPostToDialog SelectBlogs = new SelectBlogsToPostToDialog(blogConfigs.AllBlogConfigs);
			SelectBlogs.ShowDialog();
		}

		/// <summary>
		/// The wizard receives the whole collection. Its result is listed, and its categories
		/// merged into the master list, only when blogConfigs.AddConfiguration returns true, so a
		/// rejected record never gets a row.
		/// </summary>
		private void miNewBlog_Click(object sender, System.EventArgs e)
		{
			NewBlogWizard.NewBlogWizardForm	NewBlogWizardForm = new QuabeRex.NewBlogWizard.NewBlogWizardForm(blogConfigs);

			if (NewBlogWizardForm.ShowDialog() == DialogResult.OK)
			{
				if (blogConfigs.AddConfiguration(NewBlogWizardForm.blogConfigInfo))
				{
					AddConfiguration(NewBlogWizardForm.blogConfigInfo);
					AddCategories(NewBlogWizardForm.blogConfigInfo.Categories, NewBlogWizardForm.blogConfigInfo.CategoryPrefix);
				}
			}
		}

		/// <summary>
		/// Rebuilds the context menu each time it opens, so it shows Delete Blog when a row is
		/// selected and Add New Blog otherwise, never both.
		/// </summary>
		private void cmBlogConfig_Popup(object sender, System.EventArgs e)
		{
			cmBlogConfig.MenuItems.Clear();
			if (lvConfigs.SelectedItems.Count > 0)
				cmBlogConfig.MenuItems.Add(miDelete);
			else
				cmBlogConfig.MenuItems.Add(miAddBlog);
		}

		/// <summary>
		/// Also reached from the Remove toolbar button. The selection handler enables that button
		/// only while a row is selected, so SelectedItems[0] exists on that path.
		/// </summary>
		private void miDelete_Click(object sender, System.EventArgs e)
		{
			DeleteSelectedBlogConfig((BlogConfigInfo)lvConfigs.SelectedItems[0].Tag);
		}

		/// <summary>
		/// The save prompt uses currentBlogConfig and lvConfigsCurrent, which still point at the
		/// record shown before. Pending edits therefore go to that blog before the fields are
		/// reloaded.
		/// </summary>
		private void lvConfigs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (btnApplyChanges.Enabled)
			{
				if ( MessageBox.Show("You have made changes to this configuration!!\r\n\r\nWould you like to save these changes?", "Save Changes?", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
					btnApplyChanges_Click(sender, e);
			}

			if (lvConfigs.SelectedItems.Count > 0)
			{
				txtBlogAlias.Enabled = true;
				txtUsername.Enabled = true;
				txtPassword.Enabled = true;
				chkPostByDefault.Enabled = true;
				chkEnableLogging.Enabled = true;
				txtCategoryPrefix.Enabled = true;
				cbxPublishByDefault.Enabled = true;

				lvConfigsCurrent = lvConfigs.SelectedItems[0];
				currentBlogConfig = (BlogConfigInfo)lvConfigs.SelectedItems[0].Tag;

				// Each assignment below fires the TextChanged or CheckedChanged handlers wired in
				// InitializeComponent, which enable Apply. The last step of this method switches
				// Apply off again.
				txtBlogAlias.Text = currentBlogConfig.BlogAlias;
				txtBlogName.Text = currentBlogConfig.BlogName;
				txtBlogType.Text = SupportedBlogSoftware.GetBlogTypeString(currentBlogConfig.BlogType);
				txtBlogUrl.Text = currentBlogConfig.Url;
				txtUsername.Text = currentBlogConfig.Username;
				txtPassword.Text = currentBlogConfig.Password;
				txtCategoryPrefix.Text = currentBlogConfig.CategoryPrefix;
				chkPostByDefault.Checked = currentBlogConfig.PostByDefault;
				// If this turns the box on, chkEnableLogging_CheckedChanged opens the log settings
				// dialog when the stored LogFile is empty.
				chkEnableLogging.Checked = currentBlogConfig.EnableLogging;
				btnLogging.Enabled = chkEnableLogging.Checked;
				bAlwaysAppend =  currentBlogConfig.AlwaysAppendLog;
				sLogFile = currentBlogConfig.LogFile;

				btnRemove.Enabled = true;

				// Category refresh is enabled for the first group of types, and for the two Atom
				// types only when a category URL is stored. Any enum value not named in a case
				// throws, so a new blog type must be listed here and in btnUpdateCategories_Click.
				switch (currentBlogConfig.BlogType)
				{
					case BlogTypeEnum.BlogHarbor:
					case BlogTypeEnum.CommunityServer:
					case BlogTypeEnum.MetaWeblogAPI:
					case BlogTypeEnum.MetaWeblogAPIIntBool:
					case BlogTypeEnum.MoveableType:
						this.btnUpdateCategories.Enabled = true;
						break;
					case BlogTypeEnum.AtomApi:
					case BlogTypeEnum.AtomApiWsse:
						this.btnUpdateCategories.Enabled = currentBlogConfig.CategoryUrl.Length > 0;
						break;

					case BlogTypeEnum.WordPress:
						this.btnUpdateCategories.Enabled = true;
						break;

					case BlogTypeEnum.Unknown:
					case BlogTypeEnum.BloggerAPI:
					case BlogTypeEnum.MSNSpaces:
					case BlogTypeEnum.Blogger:
					case BlogTypeEnum.LiveJournal:
					case BlogTypeEnum.TypePad:
						break;
					default:
						throw new Exception("ConfigurationManager.lvConfigs_SelectedIndexChanged: Switch statement does not contain all possible cases (" + currentBlogConfig.BlogType.ToString() + ")");
				}

				// Overrides the enabling done above: the first group cannot choose a publish mode,
				// so the combo is disabled for them. A type not named here keeps the combo
				// enabled.
				switch (currentBlogConfig.BlogType)
				{
					case BlogTypeEnum.Unknown:
					case BlogTypeEnum.LiveJournal:
					case BlogTypeEnum.TypePad:
                    case BlogTypeEnum.MoveableType:
					case BlogTypeEnum.AtomApi:
					case BlogTypeEnum.AtomApiWsse:
						this.cbxPublishByDefault.Enabled = false;
						break;
					case BlogTypeEnum.MSNSpaces:
					case BlogTypeEnum.WordPress:
					case BlogTypeEnum.Blogger:
					case BlogTypeEnum.BlogHarbor:
					case BlogTypeEnum.CommunityServer:
					case BlogTypeEnum.BloggerAPI:
					case BlogTypeEnum.MetaWeblogAPI:
					case BlogTypeEnum.MetaWeblogAPIIntBool:
						this.cbxPublishByDefault.Enabled = true;
						break;
				}

				// Indexes follow the order of the combo's Items: 0 publish, 1 draft, 2 ask.
				// Unknown shows as index 0, so an Unknown record saved through Apply becomes
				// Always.
				switch (currentBlogConfig.PublishByDefault)
				{
					case PublishTypeEnum.Always:
						cbxPublishByDefault.SelectedIndex = 0;
						break;
					case PublishTypeEnum.Never:
						cbxPublishByDefault.SelectedIndex = 1;
						break;
					case PublishTypeEnum.Ask:
						cbxPublishByDefault.SelectedIndex = 2;
						break;
					case PublishTypeEnum.Unknown:
						cbxPublishByDefault.SelectedIndex = 0;
						break;
				}
			}
			else
			{
				// No row is selected. Clearing the fields fires their change handlers too.
				// Unchecking logging does not open the dialog, because the Checked test in
				// chkEnableLogging_CheckedChanged comes before currentBlogConfig is read.
				currentBlogConfig = null;
				lvConfigsCurrent = null;

				txtBlogAlias.Text = "";
				txtBlogName.Text = "";
				txtBlogType.Text = "";
				txtBlogUrl.Text = "";
				txtUsername.Text = "";
				txtPassword.Text = "";
				txtCategoryPrefix.Text = "";
				sLogFile = "";
				 cbxPublishByDefault.Text = "";

				chkPostByDefault.Checked = false;
				bAlwaysAppend = false;
				chkEnableLogging.Checked = false;

				txtBlogAlias.Enabled = false;
				txtUsername.Enabled = false;
				txtPassword.Enabled = false;
				chkPostByDefault.Enabled = false;
				chkEnableLogging.Enabled = false;
				btnRemove.Enabled = false;
				btnUpdateCategories.Enabled = false;
				txtCategoryPrefix.Enabled = false;
				cbxPublishByDefault.Enabled = false;

			}
			// Cleared last, after every assignment above has fired the change handlers, so showing
			// a record never leaves Apply enabled.
			btnApplyChanges.Enabled = false;
		}

		/// <summary>
		/// Shared change handler for the alias, prefix, username, password, default-post check box
		/// and publish combo. It only marks the form as having unapplied edits.
		/// </summary>
		private void txtBlogAlias_TextChanged(object sender, System.EventArgs e)
		{
			btnApplyChanges.Enabled = true;
		}

		/// <summary>
		/// A changed password must be confirmed first. Cancelling or a mismatch returns before any
		/// field is written, and Apply stays enabled.
		/// </summary>
		private void btnApplyChanges_Click(object sender, System.EventArgs e)
		{
			if (currentBlogConfig.Password.Equals(txtPassword.Text) == false)
			{
				ConfirmPassword ConfirmPassword = new ConfirmPassword();
				if (ConfirmPassword.ShowDialog() == DialogResult.Cancel)
					return;
				if (ConfirmPassword.Password.Equals(txtPassword.Text) == false)
				{
					MessageBox.Show("Your confirmation password does not\r\nmatch your entered password.", "Passwords Do Not Match", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				currentBlogConfig.Password = txtPassword.Text;
			}

			// A prefix change renames this blog's entries in the master list. All names under the
			// old prefix are removed, then those flagged InMasterList are added under the new one,
			// e.g. 'Work: News' becomes 'Home: News', or just 'News' with an empty prefix.
			if (!currentBlogConfig.CategoryPrefix.Equals(txtCategoryPrefix.Text))
			{
				DeleteCategories(currentBlogConfig.Categories, currentBlogConfig.CategoryPrefix);
				currentBlogConfig.CategoryPrefix = txtCategoryPrefix.Text;
				AddCategories(currentBlogConfig.Categories, currentBlogConfig.CategoryPrefix);
			}

			// Uses lvConfigsCurrent rather than the selection, which may already point at another
			// row when this runs from the selection handler.
			this.lvConfigsCurrent.Text = this.txtBlogAlias.Text;
			currentBlogConfig.BlogAlias = this.txtBlogAlias.Text;
			currentBlogConfig.Username = this.txtUsername.Text;
			currentBlogConfig.PostByDefault = this.chkPostByDefault.Checked;
			currentBlogConfig.EnableLogging = this.chkEnableLogging.Checked;
			currentBlogConfig.AlwaysAppendLog = bAlwaysAppend;
			currentBlogConfig.LogFile = sLogFile;

			// Maps the combo text back to the enum. The strings must match the combo's Items
			// exactly; anything else, such as an empty text, stores Unknown.
			switch (cbxPublishByDefault.Text)
			{
				case "Always publish":
					currentBlogConfig.PublishByDefault = PublishTypeEnum.Always;
					break;
				case "Always post as a draft":
					currentBlogConfig.PublishByDefault = PublishTypeEnum.Never;
					break;
				case "Always ask":
					currentBlogConfig.PublishByDefault = PublishTypeEnum.Ask;
					break;
				default :
					currentBlogConfig.PublishByDefault = PublishTypeEnum.Unknown;
					break;
			}

			btnApplyChanges.Enabled = false;
		}

		private void miAddBlog_Click(object sender, System.EventArgs e)
		{
			miNewBlog_Click(sender, e);
		}

		private void groupBox2_Enter(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Turning logging on with no stored log file opens the settings dialog straight away. The
		/// test reads the saved LogFile, not the pending sLogFile.
		/// </summary>
		private void chkEnableLogging_CheckedChanged(object sender, System.EventArgs e)
		{
			btnApplyChanges.Enabled = true;
			btnLogging.Enabled = chkEnableLogging.Checked;
			if (chkEnableLogging.Checked && currentBlogConfig.LogFile.Length == 0)
				btnLogging_Click(sender, e);
		}

		/// <summary>
		/// Edits only the pending values. Apply is enabled if it already was or if the dialog
		/// reports changes. Cancelling while no log file is stored unchecks logging; that re-enters
		/// chkEnableLogging_CheckedChanged with Checked false, so the dialog does not reopen.
		/// </summary>
		private void btnLogging_Click(object sender, System.EventArgs e)
		{
			LogSettings LogSettings = new LogSettings(sLogFile, bAlwaysAppend);
			if (LogSettings.ShowDialog() == DialogResult.OK)
			{
				this.btnApplyChanges.Enabled = this.btnApplyChanges.Enabled || LogSettings.ChangesMade;
				bAlwaysAppend = LogSettings.AlwaysAppend;
				sLogFile = LogSettings.LogFile;
			}
			else if (currentBlogConfig.LogFile.Length == 0)
				chkEnableLogging.Checked = false;
		}

		/// <summary>
		/// Writes the whole collection to the chosen file.
		/// </summary>
		private void miExport_Click(object sender, System.EventArgs e)
		{
			if (dlgSaveFile.ShowDialog() == DialogResult.OK)
				blogConfigs.Save(dlgSaveFile.FileName);
		}

		/// <summary>
		/// Asks before replacing only when the list has rows. Declining or cancelling the file
		/// dialog leaves everything as it was. Each current blog's categories are removed from the
		/// master list before the collection is cleared. Then each imported blog is listed and its
		/// flagged categories are added, so the master list follows the imported set.
		/// </summary>
		private void miImport_Click(object sender, System.EventArgs e)
		{
			if (lvConfigs.Items.Count != 0 && MessageBox.Show("This will replace all current configurations!!\r\n\r\nAre you sure you wish to continue?", "Replace Configurations?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
				return;
			if (dlgOpenFile.ShowDialog() == DialogResult.OK)
			{
				foreach (BlogConfigInfo blogConfigInfo in blogConfigs.AllBlogConfigs)
				{
					DeleteCategories(blogConfigInfo.Categories, blogConfigInfo.CategoryPrefix);
				}
				blogConfigs.Clear();
				blogConfigs.Load(dlgOpenFile.FileName);

				lvConfigs.Items.Clear();
				if (blogConfigs.AllBlogConfigs.Count > 0)
				{
					foreach (BlogConfigInfo blogConfig in blogConfigs.AllBlogConfigs)
					{
						AddConfiguration(blogConfig);
						AddCategories(blogConfig.Categories, blogConfig.CategoryPrefix);
					}
				}
				// Nothing is selected now, and Clear need not raise SelectedIndexChanged: the
				// details of the blog shown before are emptied here.
				lvConfigs_SelectedIndexChanged(null, null);
			}
		}

		/// <summary>
		/// Routes the two toolbar buttons to the menu handlers. The Remove button is disabled while
		/// no row is selected.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button == btnAdd)
				miNewBlog_Click(null, null);
			else if (e.Button == btnRemove)
				miDelete_Click(null, null);
		}

		/// <summary>
		/// Removes one blog's category names from the semicolon-separated master list and rebuilds
		/// the string. Names are prefixed as 'prefix: name' when the prefix is non-empty. A null
		/// array leaves the list alone.
		/// </summary>
		private void DeleteCategories(BlogConfigInfo.CategoryInfo[] blogCategories, string prefix)
		{
			if (blogCategories == null)
				return;

			string sMasterCategoriesList = ConfigInfo.MasterCategoriesList;
			string[] sMasterCategories = sMasterCategoriesList.Split(';');
			ArrayList alMasterCategories = new ArrayList(sMasterCategories);

			foreach (BlogConfigInfo.CategoryInfo categoryInfo in blogCategories)
			{
				string categoryName = prefix.Length > 0 ? prefix + ": " + categoryInfo.CategoryName : categoryInfo.CategoryName;

				// ArrayList.Remove drops only the first match, so a name listed twice keeps one
				// copy.
				if (alMasterCategories.Contains(categoryName))
					alMasterCategories.Remove(categoryName);
			}
			string sNewMasterCategories = "";
			foreach (string sCategory in alMasterCategories)
			{
				// Keeps entries whose UTF-16 bytes are non-empty with a non-zero first byte, so
				// empty pieces from the split are dropped. E.g. 'A;B;' splits to A, B and an empty
				// string and is written back as 'A;B;', each kept entry followed by ';'.
				byte[] b = System.Text.UnicodeEncoding.Unicode.GetBytes(sCategory);
				if (b.Length > 0 && (int)b[0] != 0)
					sNewMasterCategories += sCategory + ";";
			}

			ConfigInfo.MasterCategoriesList = sNewMasterCategories;
		}

		/// <summary>
		/// Mirrors DeleteCategories but adds names. Only categories flagged InMasterList are added,
		/// and a name already present is not added again, so repeating the call leaves the list
		/// unchanged.
		/// </summary>
		private void AddCategories(BlogConfigInfo.CategoryInfo[] blogCategories, string prefix)
		{
			if (blogCategories == null)
				return;

			string sMasterCategoriesList = ConfigInfo.MasterCategoriesList;
			string[] sMasterCategories = sMasterCategoriesList.Split(';');
			ArrayList alMasterCategories = new ArrayList(sMasterCategories);

			foreach (BlogConfigInfo.CategoryInfo categoryInfo in blogCategories)
			{
				if (categoryInfo.InMasterList)
				{
					string categoryName = prefix.Length > 0 ? prefix + ": " + categoryInfo.CategoryName : categoryInfo.CategoryName;

					if (!alMasterCategories.Contains(categoryName))
						alMasterCategories.Add(categoryName);
				}
			}

			string sNewMasterCategories = "";
			foreach (string sCategory in alMasterCategories)
			{
				byte[] b = System.Text.UnicodeEncoding.Unicode.GetBytes(sCategory);
				if (b.Length > 0 && (int)b[0] != 0)
					sNewMasterCategories += sCategory + ";";
			}

			ConfigInfo.MasterCategoriesList = sNewMasterCategories;
		}

		/// <summary>
		/// Refreshes this blog's categories from the server. Server names are gathered into
		/// updatedCategories, and stored categories missing from it are treated as deleted. The
		/// user is told about them and, when any was in the master list, asked whether to remove
		/// them there. Any exception, including from the network calls, ends in an error box.
		/// </summary>
		private void btnUpdateCategories_Click(object sender, System.EventArgs e)
		{
			try
			{
				StringWriter request = new StringWriter();
				StringWriter response = new StringWriter();
				string[] newCategories = null;
				ArrayList deletedCategories = new ArrayList();
				ArrayList updatedCategories = new ArrayList();
				bool masterListCats = false;

				Cursor.Current = Cursors.WaitCursor;
				try
				{
					// The types here match those for which the selection handler enables the
					// button. Unlisted enum values throw, and the listed no-category types leave
					// updatedCategories empty.
					switch (currentBlogConfig.BlogType)
					{
						case BlogTypeEnum.WordPress:
						case BlogTypeEnum.BlogHarbor:
						case BlogTypeEnum.CommunityServer:
						case BlogTypeEnum.MetaWeblogAPI:
						case BlogTypeEnum.MetaWeblogAPIIntBool:
							ZenveVia.MetaWeblogCategory[] mwCategories = ZenveVia.MetaWeblogAPI.GetCategories(currentBlogConfig.PostingUrl,
																								currentBlogConfig.BlogID,
																								currentBlogConfig.Username, 
																								currentBlogConfig.Password, 
																								request, response);
							foreach (ZenveVia.MetaWeblogCategory cat in mwCategories)
								updatedCategories.Add(cat.Name);

							break;
						case BlogTypeEnum.MoveableType:
                        case BlogTypeEnum.AtomApiWsse: 
							newCategories = ZenveVia.AtomAPI.GetCategories(currentBlogConfig.CategoryUrl, currentBlogConfig.Username, currentBlogConfig.Password, true, response);
							updatedCategories.AddRange(newCategories);
							break;
						case BlogTypeEnum.AtomApi:
							newCategories = ZenveVia.AtomAPI.GetCategories(currentBlogConfig.CategoryUrl, currentBlogConfig.Username, currentBlogConfig.Password, true, response);
							updatedCategories.AddRange(newCategories);
							break;
						case BlogTypeEnum.Unknown:
						case BlogTypeEnum.BloggerAPI:
						case BlogTypeEnum.MSNSpaces:
						case BlogTypeEnum.Blogger:
						case BlogTypeEnum.LiveJournal:
						case BlogTypeEnum.TypePad:
							break;
						default:
							throw new Exception("ConfigurationManager.btnUpdateCategories_Click: Switch statement does not contain all possible cases (" + currentBlogConfig.BlogType.ToString() + ")");
					}

					// Build the list of categories that need to be deleted
					if (currentBlogConfig.Categories != null)
					{
						foreach (BlogConfigInfo.CategoryInfo categoryInfo in currentBlogConfig.Categories)
						{
							if (!updatedCategories.Contains(categoryInfo.CategoryName))
							{
								// Once any deleted category is found in the master list this stays
								// true. It decides whether the user is asked about removing names.
								masterListCats = masterListCats ? masterListCats : categoryInfo.InMasterList;
								deletedCategories.Add(categoryInfo);
							}
						}
					}
				}
				finally
				{
					// Restores the cursor even when the fetch throws; the outer catch then shows
					// the error.
					Cursor.Current = Cursors.Default;
				}

				// Stays None unless a Yes/No question was asked, so only an explicit Yes removes
				// names.
				DialogResult removeCats = DialogResult.None;

				if (deletedCategories.Count == 1 && masterListCats)
					removeCats = MessageBox.Show("The category '" + ((BlogConfigInfo.CategoryInfo)deletedCategories[0]).CategoryName + "' no longer exists.\r\n\r\nWould you like to remove this category\r\nfrom your Outlook Master Category list?", "Remove Category?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				else if (deletedCategories.Count == 1)
					MessageBox.Show("The category '" + ((BlogConfigInfo.CategoryInfo)deletedCategories[0]).CategoryName + "' no longer exists", "Category Removed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				else if (deletedCategories.Count > 1)
				{
					string categories = "";
					// Builds a quoted, comma-separated list: three names give 'a', 'b', 'c' with
					// no trailing comma.
					for (int i = 0; i < deletedCategories.Count; i++)
					{
						BlogConfigInfo.CategoryInfo categoryInfo = (BlogConfigInfo.CategoryInfo)deletedCategories[i];
						categories += "'" + categoryInfo.CategoryName + "'";
						if (i != deletedCategories.Count - 1)
							categories += ", ";
					}

					if (masterListCats)
						removeCats = MessageBox.Show("The following categories no longer exists:\r\n\r\n" + categories + "\r\n\r\nWould you like to remove these categories\r\nfrom your Outlook Master Category list?", "Remove Categories?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					else
						MessageBox.Show("The following categories no longer exists:\r\n\r\n" + categories, "Categories Removed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				// Only the deleted categories are removed here. If the user says No, their names
				// stay in the master list, because they are dropped from the record below and the
				// later delete and add pass no longer touches them.
				if (removeCats == DialogResult.Yes)
				{
					Cursor.Current = Cursors.WaitCursor;
					try
					{
						DeleteCategories((BlogConfigInfo.CategoryInfo[])deletedCategories.ToArray(typeof(BlogConfigInfo.CategoryInfo)), currentBlogConfig.CategoryPrefix);
					}
					finally
					{
						Cursor.Current = Cursors.Default;
					}
				}

				// The list shown to the user is the stored categories minus the deleted ones, plus
				// each server name the record does not yet hold, added with InMasterList false.
				ArrayList displayCategories = currentBlogConfig.Categories != null ? new ArrayList(currentBlogConfig.Categories) : new ArrayList();
				foreach (BlogConfigInfo.CategoryInfo deletedCategory in deletedCategories)
					displayCategories.Remove(deletedCategory);

				foreach (string categoryName in updatedCategories)
				{
					if (!currentBlogConfig.CategoryExists(categoryName))
					{
						BlogConfigInfo.CategoryInfo categoryInfo = new BlogConfigInfo.CategoryInfo(categoryName, false);
						displayCategories.Add(categoryInfo);
					}
				}

				UpdateCategories updateCategories = new UpdateCategories(displayCategories);
				// Cancelling keeps the merged list, so the server changes are stored either way.
				if (updateCategories.ShowDialog() == DialogResult.OK)
					displayCategories = updateCategories.Categories;

				currentBlogConfig.Categories = (BlogConfigInfo.CategoryInfo[])displayCategories.ToArray(typeof(BlogConfigInfo.CategoryInfo));

				// Removing and then re-adding under the current prefix makes the master list match
				// the new flags. Categories the user unflagged disappear and newly flagged ones
				// appear.
				DeleteCategories(currentBlogConfig.Categories, currentBlogConfig.CategoryPrefix);
				AddCategories(currentBlogConfig.Categories, currentBlogConfig.CategoryPrefix);
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
