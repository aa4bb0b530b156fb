/*
 * Lets the user move subscriptions from a full list into an update list, then copies the current
 * global subscription defaults onto each chosen subscription when OK is pressed. On load, a worker
 * thread reads the subscriptions and adds each list item on the UI thread through Invoke, while a
 * modeless status dialog is shown until loading ends. Items move between the two lists by arrow
 * buttons, double-click or drag and drop. Both lists share one set of handlers, which tell the
 * lists apart by comparing sender. Each ListViewItem carries its Subscription in Tag, and
 * btnOk_Click reads it back from there.
 */
namespace SelreLix.Dialogs.SubscriptionSettings {
    using System;
    using System.IO;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Resources;
    using System.Reflection;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using SelreLix.Aggregator;
    using SelreLix.Util;
    using SelreLix.UtilCursors;
    
    public class DialogChooseSubsToApplyNewSettings : GlobalizedForm {
        /// <summary>
        /// Used with Control.Invoke so that the loader thread only touches the list views on the UI
        /// thread.
        /// </summary>
        private delegate void AddListViewItemDelegate(ListView lst, ListViewItem lvi);
        private delegate void LoadSubscriptionsCompleteDelegate();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblChooseFeeds;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.ImageList ilMain;
        private System.Windows.Forms.Button btnRightOne;
        private System.Windows.Forms.Button btnRightAll;
        private System.Windows.Forms.Button btnLeftAll;
        private System.Windows.Forms.Button btnLeftOne;
        private System.Windows.Forms.GroupBox gbAllSubs;
        private System.Windows.Forms.ListView lstAllSubs;
        private System.Windows.Forms.GroupBox gbApplySubs;
        private System.Windows.Forms.ListView lstApply;
        private System.Windows.Forms.ColumnHeader colAllFeedName;
        private System.Windows.Forms.ColumnHeader colApplyFeedName;
		
        // Modeless Opening Progress
        private DialogStatus dlgStatus;

        /// <summary>
        /// Source of the subscription list; set once by the constructor and read by the loader
        /// thread.
        /// </summary>
        private SubscriptionManager inboxSubs;
        /// <summary>
        /// Set by a left mouse-down in the matching list and cleared by a left mouse-up. MouseMove
        /// starts a drag only while its list's flag is set, and DragOver and DragDrop do nothing
        /// unless one of the flags is set.
        /// </summary>
        bool bLVAllSubsLeftMouseDown, bLVApplySubsLeftMouseDown;
        /// <summary>
        /// Cached drag image. It is cleared on each left mouse-down and mouse-up, so the next drag
        /// rebuilds it from the selection at that time.
        /// </summary>
        BitmapCursor dragBitmapCursor;

        protected override void Dispose( bool disposing ) {
            if( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogChooseSubsToApplyNewSettings));
            this.lblChooseFeeds = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.ilMain = new System.Windows.Forms.ImageList(this.components);
            this.btnRightOne = new System.Windows.Forms.Button();
            this.btnRightAll = new System.Windows.Forms.Button();
            this.btnLeftAll = new System.Windows.Forms.Button();
            this.btnLeftOne = new System.Windows.Forms.Button();
            this.gbAllSubs = new System.Windows.Forms.GroupBox();
            this.lstAllSubs = new System.Windows.Forms.ListView();
            this.colAllFeedName = new System.Windows.Forms.ColumnHeader();
            this.gbApplySubs = new System.Windows.Forms.GroupBox();
            this.lstApply = new System.Windows.Forms.ListView();
            this.colApplyFeedName = new System.Windows.Forms.ColumnHeader();
            this.gbAllSubs.SuspendLayout();
            this.gbApplySubs.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblChooseFeeds
            // 
            this.lblChooseFeeds.Location = new System.Drawing.Point(12, 9);
            this.lblChooseFeeds.Name = "lblChooseFeeds";
            this.lblChooseFeeds.Size = new System.Drawing.Size(486, 23);
            this.lblChooseFeeds.TabIndex = 0;
            this.lblChooseFeeds.Text = "Choose which feeds you would like to apply the new default settings to...";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(425, 333);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(344, 333);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // ilMain
            // 
            this.ilMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilMain.ImageStream")));
            this.ilMain.TransparentColor = System.Drawing.Color.Transparent;
            this.ilMain.Images.SetKeyName(0, "feed-icon-16x16.png");
            // 
            // btnRightOne
            // 
            this.btnRightOne.Location = new System.Drawing.Point(245, 125);
            this.btnRightOne.Name = "btnRightOne";
            this.btnRightOne.Size = new System.Drawing.Size(28, 23);
            this.btnRightOne.TabIndex = 8;
            this.btnRightOne.Text = ">";
            this.btnRightOne.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnRightOne.UseVisualStyleBackColor = true;
            this.btnRightOne.Click += new System.EventHandler(this.btnRightOne_Click);
            // 
            // btnRightAll
            // 
            this.btnRightAll.Location = new System.Drawing.Point(245, 154);
            this.btnRightAll.Name = "btnRightAll";
            this.btnRightAll.Size = new System.Drawing.Size(28, 23);
            this.btnRightAll.TabIndex = 9;
            this.btnRightAll.Text = ">>";
            this.btnRightAll.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnRightAll.UseVisualStyleBackColor = true;
            this.btnRightAll.Click += new System.EventHandler(this.btnRightAll_Click);
            // 
            // btnLeftAll
            // 
            this.btnLeftAll.Location = new System.Drawing.Point(245, 183);
            this.btnLeftAll.Name = "btnLeftAll";
            this.btnLeftAll.Size = new System.Drawing.Size(28, 23);
            this.btnLeftAll.TabIndex = 10;
            this.btnLeftAll.Text = "<<";
            this.btnLeftAll.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnLeftAll.UseVisualStyleBackColor = true;
            this.btnLeftAll.Click += new System.EventHandler(this.btnLeftAll_Click);
            // 
            // btnLeftOne
            // 
            this.btnLeftOne.Location = new System.Drawing.Point(245, 212);
            this.btnLeftOne.Name = "btnLeftOne";
            this.btnLeftOne.Size = new System.Drawing.Size(28, 23);
            this.btnLeftOne.TabIndex = 11;
            this.btnLeftOne.Text = "<";
            this.btnLeftOne.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnLeftOne.UseVisualStyleBackColor = true;
            this.btnLeftOne.Click += new System.EventHandler(this.btnLeftOne_Click);
            // 
            // gbAllSubs
            // 
            this.gbAllSubs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.gbAllSubs.Controls.Add(this.lstAllSubs);
            this.gbAllSubs.Location = new System.Drawing.Point(15, 35);
            this.gbAllSubs.Name = "gbAllSubs";
            this.gbAllSubs.Size = new System.Drawing.Size(220, 291);
            this.gbAllSubs.TabIndex = 12;
            this.gbAllSubs.TabStop = false;
            this.gbAllSubs.Text = "All Subscriptions";
            // 
            // lstAllSubs
            // 
            this.lstAllSubs.AllowDrop = true;
            this.lstAllSubs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colAllFeedName});
            this.lstAllSubs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstAllSubs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstAllSubs.HideSelection = false;
            this.lstAllSubs.LargeImageList = this.ilMain;
            this.lstAllSubs.Location = new System.Drawing.Point(3, 16);
            this.lstAllSubs.Name = "lstAllSubs";
            this.lstAllSubs.Size = new System.Drawing.Size(214, 272);
            this.lstAllSubs.SmallImageList = this.ilMain;
            this.lstAllSubs.TabIndex = 2;
            this.lstAllSubs.UseCompatibleStateImageBehavior = false;
            this.lstAllSubs.View = System.Windows.Forms.View.Details;
            this.lstAllSubs.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_DragEnter);
            this.lstAllSubs.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_DragDrop);
            this.lstAllSubs.DragOver += new System.Windows.Forms.DragEventHandler(this.listView_DragOver);
            this.lstAllSubs.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView_MouseUp);
            this.lstAllSubs.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listView_MouseMove);
            this.lstAllSubs.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.listView_GiveFeedback);
            this.lstAllSubs.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView_MouseDown);
            // 
            // colAllFeedName
            // 
            this.colAllFeedName.Width = 208;
            // 
            // gbApplySubs
            // 
            this.gbApplySubs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.gbApplySubs.Controls.Add(this.lstApply);
            this.gbApplySubs.Location = new System.Drawing.Point(282, 35);
            this.gbApplySubs.Name = "gbApplySubs";
            this.gbApplySubs.Size = new System.Drawing.Size(220, 291);
            this.gbApplySubs.TabIndex = 13;
            this.gbApplySubs.TabStop = false;
            this.gbApplySubs.Text = "Subscriptions to Update";
            // 
            // lstApply
            // 
            this.lstApply.AllowDrop = true;
            this.lstApply.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colApplyFeedName});
            this.lstApply.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstApply.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstApply.HideSelection = false;
            this.lstApply.LargeImageList = this.ilMain;
            this.lstApply.Location = new System.Drawing.Point(3, 16);
            this.lstApply.Name = "lstApply";
            this.lstApply.Size = new System.Drawing.Size(214, 272);
            this.lstApply.SmallImageList = this.ilMain;
            this.lstApply.TabIndex = 2;
            this.lstApply.UseCompatibleStateImageBehavior = false;
            this.lstApply.View = System.Windows.Forms.View.Details;
            this.lstApply.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_DragEnter);
            this.lstApply.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_DragDrop);
            this.lstApply.DragOver += new System.Windows.Forms.DragEventHandler(this.listView_DragOver);
            this.lstApply.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView_MouseUp);
            this.lstApply.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listView_MouseMove);
            this.lstApply.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.listView_GiveFeedback);
            this.lstApply.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView_MouseDown);
            // 
            // colApplyFeedName
            // 
            this.colApplyFeedName.Width = 208;
            // 
            // DialogChooseSubsToApplyNewSettings
            // 
            this.ClientSize = new System.Drawing.Size(512, 368);
            this.Controls.Add(this.gbApplySubs);
            this.Controls.Add(this.gbAllSubs);
            this.Controls.Add(this.btnLeftOne);
            this.Controls.Add(this.btnLeftAll);
            this.Controls.Add(this.btnRightAll);
            this.Controls.Add(this.btnRightOne);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblChooseFeeds);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(528, 396);
            this.Name = "DialogChooseSubsToApplyNewSettings";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Choose Subscriptions to Update";
            this.Resize += new System.EventHandler(this.DialogChooseSubsToApplyNewSettings_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DialogChooseSubsToApplyNewSettings_KeyDown);
            this.Load += new System.EventHandler(this.DialogChooseSubsToApplyNewSettings_Load);
            this.gbAllSubs.ResumeLayout(false);
            this.gbApplySubs.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        public DialogChooseSubsToApplyNewSettings(SubscriptionManager inboxSubs) {
            InitializeComponent();
            this.inboxSubs = inboxSubs;
			
			bLVAllSubsLeftMouseDown = false;
			bLVApplySubsLeftMouseDown = false;
		}

		/// <summary>
		/// Keeps the four arrow buttons stacked around the form's vertical middle and the two group
		/// boxes equally wide on either side. At the minimum size (Width 528, Height 396, buttons
		/// 23 high), halfWidth is 264 and centerColumn is 244. The button tops come out at 144,
		/// 173, 200 and 229. Each group box is 244-24=220 wide, and the right one starts at
		/// 244+28+9=281.
		/// </summary>
		private void DialogChooseSubsToApplyNewSettings_Resize(object sender, EventArgs e) {
			int halfWidth = this.Width / 2;
			int halfHeight = this.Height / 2;
			int centerColumn = halfWidth - 20;
			btnRightOne.Left = centerColumn;
			btnRightOne.Top = halfHeight - 8 - 2 * btnRightOne.Height;
			btnRightAll.Left = centerColumn;
			btnRightAll.Top = halfHeight - 2 - btnRightAll.Height;
			btnLeftAll.Left = centerColumn;
			btnLeftAll.Top = halfHeight + 2;
			btnLeftOne.Left = centerColumn;
			btnLeftOne.Top = halfHeight + 8 + btnLeftOne.Height;

			gbAllSubs.Width = centerColumn - 9 - 15;
			gbApplySubs.Width = gbAllSubs.Width;
			gbApplySubs.Left = centerColumn + btnRightOne.Width + 9;

			// Leaves 6 pixels between the single column and the list's width.
			colAllFeedName.Width = lstAllSubs.Width - 6;
			colApplyFeedName.Width = lstAllSubs.Width - 6;
		}

		/// <summary>
		/// The thread is created before the status dialog is shown and started after it, so the
		/// dialog is already visible when loading begins.
		/// </summary>
		private void DialogChooseSubsToApplyNewSettings_Load(object sender, EventArgs e) {
			// Open a modeless dialog so the user can tell what we are doing
			dlgStatus = new DialogStatus(this,"LoadingSubscriptions","LoadingSubscriptions");
			Thread t1 = new Thread(new ThreadStart(LoadSubscriptions));
			dlgStatus.Show();
			t1.Start();
		}

		/// <summary>
		/// Runs on the worker thread. Each item is built off-thread, but Invoke blocks until the UI
		/// thread has added it, so items appear in list order. Image index 0 is the only image in
		/// ilMain.
		/// </summary>
		private void LoadSubscriptions() {
			try {
				foreach(Subscription sub in inboxSubs.GetCompleteSubscriptionList()) {
					ListViewItem item = new ListViewItem(sub.title);
					item.ImageIndex = 0;
					item.StateImageIndex = 0;
					item.Tag = sub;
					this.Invoke(new AddListViewItemDelegate(AddListViewItem),new object[] { lstAllSubs,item });
				}
				// The completion call is reached only after every item has been added, so the
				// status dialog stays open for the whole load.
				this.Invoke(new LoadSubscriptionsCompleteDelegate(LoadSubscriptionsComplete));
			} catch (ObjectDisposedException) {
				// The dialog was closed while loading; nothing is left to fill.
			} catch (InvalidOperationException) {
				// The dialog's window is gone; nothing is left to fill.
			}
		}

		private void LoadSubscriptionsComplete() {
			// Runs on this form's UI thread, then closes the status dialog through that dialog's
			// own Invoke.
			dlgStatus.Invoke(new CloseStatusDialogDelegate(dlgStatus.CloseStatusDialog));
		}

		private void AddListViewItem(ListView lst,ListViewItem lvi) {
			lst.Items.Add(lvi);
		}

		/// <summary>
		/// A double-click (Clicks == 2) moves the selection to the other list by calling the arrow
		/// handlers, which ignore their arguments. In the full list it then returns at once.
		/// </summary>
		private void listView_MouseDown(object sender, MouseEventArgs e) {
			dragBitmapCursor = null;

			if (e.Button == MouseButtons.Left) {
				Logger.Debug("listView_MouseDown");
				if (((System.Windows.Forms.ListView)sender) == lstAllSubs) {
					bLVAllSubsLeftMouseDown = true;
					if (e.Clicks == 2) { // it wants a double click!
						this.btnRightOne_Click(null,null);
						return;
					}
				}
				else {
					bLVApplySubsLeftMouseDown = true;
					if (e.Clicks == 2) {// it wants a double click!
						this.btnLeftOne_Click(null,null);
					}
				}
			}
		}

		private void listView_MouseUp(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				Logger.Debug("listView_MouseUp");
				dragBitmapCursor = null;
				if (((System.Windows.Forms.ListView)sender) == lstAllSubs) {
					bLVAllSubsLeftMouseDown = false;
				} else {
					bLVApplySubsLeftMouseDown = false;
				}
			}
		}

		/// <summary>
		/// Draws one 18-pixel row per selected item onto a transparent bitmap, with the icon at
		/// x=16 and the text from x=32, trimmed with an ellipsis. For 3 selected items, cyLVI is 54
		/// and the bitmap is 207x70. The result is reused until dragBitmapCursor is cleared. The
		/// caller must pass a non-empty selection.
		/// </summary>
		private Cursor CreateDragCursor(ListView.SelectedListViewItemCollection selectedItems) {

			if (dragBitmapCursor == null) {
				ListViewItem item0 = selectedItems[0];
				int cxLVI = 175;
				int cyLVI = 18*selectedItems.Count;
				Rectangle rectCropBand = new Rectangle(0, 0, cxLVI, cyLVI);
				using (Graphics g = this.CreateGraphics()) {
					using (Bitmap bmp = new Bitmap(cxLVI+32,cyLVI+16, g)) {
						using (Graphics bmpGraphics = Graphics.FromImage(bmp)) {
							bmpGraphics.Clear(Color.FromArgb(0,0,0,0));
							bmpGraphics.SmoothingMode = SmoothingMode.AntiAlias;
							bmpGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
							Assembly myAssembly = Assembly.GetExecutingAssembly();
							Stream myStream = myAssembly.GetManifestResourceStream("SelreLix.EmbeddedImages.feedIcon16.bmp");
							Bitmap myBmp = new Bitmap(myStream);
							int i=0;
							foreach (ListViewItem item in selectedItems) {
								bmpGraphics.DrawImage(myBmp,16,i*18,16,16);
								Brush brush = Brushes.Black;
								StringFormat format = new StringFormat(StringFormatFlags.LineLimit);
								format.Trimming = StringTrimming.EllipsisWord;
								format.LineAlignment = StringAlignment.Center;
								Rectangle rect = new Rectangle(32,i*18,cxLVI-32,16);
								bmpGraphics.DrawString(item.Text, this.Font, brush, rect, format);
								i++;
							}
							dragBitmapCursor = new BitmapCursor(bmp, Cursors.Default);
						}
					}
				}
			}
			return dragBitmapCursor.Cursor;
		}

		/// <summary>
		/// GiveFeedback fires repeatedly during a drag. Because of the cache, the bitmap is built
		/// once and the same cursor is reapplied each time. With no selection the default cursors
		/// stay in use.
		/// </summary>
		private void listView_GiveFeedback(object sender, GiveFeedbackEventArgs e) {
			ListView lv = (System.Windows.Forms.ListView) sender;
			if (lv.SelectedItems.Count == 0) return;
			e.UseDefaultCursors = false;
			System.Windows.Forms.Cursor.Current = CreateDragCursor(lv.SelectedItems);	
		}

		private void listView_DragOver(object sender, DragEventArgs e) {
			if (bLVAllSubsLeftMouseDown || bLVApplySubsLeftMouseDown) {
				Logger.Debug("listView_DragOver");
				if (e.Data.GetData(typeof(System.Windows.Forms.ListViewItem))!=null) {
					e.Effect = DragDropEffects.All;
				}
			}
		}

		/// <summary>
		/// A drop back onto the list the drag started from does nothing. Otherwise the selected
		/// items of the other list are moved into the sender: a drop on lstAllSubs pulls from
		/// lstApply, and any other drop pulls from lstAllSubs.
		/// </summary>
		private void listView_DragDrop(object sender, DragEventArgs e) {
			if (bLVAllSubsLeftMouseDown || bLVApplySubsLeftMouseDown) {
				Logger.Debug("listView_DragDrop");
				ListView.SelectedListViewItemCollection dragged = (ListView.SelectedListViewItemCollection) e.Data.GetData(typeof(ListView.SelectedListViewItemCollection));
				if (dragged != null && dragged.Count > 0 && dragged[0].ListView == (System.Windows.Forms.ListView)sender) return;
				if (((System.Windows.Forms.ListView)sender) == lstAllSubs) {
					while (lstApply.SelectedItems.Count > 0) {
						ListViewItem lvi = lstApply.SelectedItems[0];
						lstApply.Items.Remove(lvi);
						lstAllSubs.Items.Add(lvi);
					}
					return;
				} 
				while (lstAllSubs.SelectedItems.Count > 0) {
					ListViewItem lvi = lstAllSubs.SelectedItems[0];
					lstAllSubs.Items.Remove(lvi);
					lstApply.Items.Add(lvi);
				}
			}
		}

		/// <summary>
		/// DoDragDrop passes the live SelectedItems collection as the drag data and does not return
		/// until the drag ends.
		/// </summary>
		private void listView_MouseMove(object sender, MouseEventArgs e) {
			Logger.Debug("listView_MouseMove");
			if (e.Button == MouseButtons.Left) {
				if (((System.Windows.Forms.ListView)sender) == lstAllSubs && bLVAllSubsLeftMouseDown) {
					lstAllSubs.DoDragDrop(lstAllSubs.SelectedItems, DragDropEffects.All);
				} else if (((System.Windows.Forms.ListView)sender) == lstApply && bLVApplySubsLeftMouseDown) {
					lstApply.DoDragDrop(lstApply.SelectedItems, DragDropEffects.All);
				}
			}
		}

		/// <summary>
		/// Always takes index 0 until the source is empty, so removals never shift an index still
		/// to be visited. BeginUpdate and EndUpdate hold back repainting for the whole move.
		/// </summary>
		private void btnRightAll_Click(object sender, EventArgs e) {
			lstAllSubs.BeginUpdate();
			lstApply.BeginUpdate();
			while (lstAllSubs.Items.Count > 0) {
				ListViewItem lvi = lstAllSubs.Items[0];
				lstAllSubs.Items.Remove(lvi);
				lstApply.Items.Add(lvi);
			}
			lstAllSubs.EndUpdate();
			lstApply.EndUpdate();
		}

		private void btnLeftAll_Click(object sender, EventArgs e) {
			lstAllSubs.BeginUpdate();
			lstApply.BeginUpdate();
			while (lstApply.Items.Count > 0) {
				ListViewItem lvi = lstApply.Items[0];
				lstApply.Items.Remove(lvi);
				lstAllSubs.Items.Add(lvi);
			}
			lstAllSubs.EndUpdate();
			lstApply.EndUpdate();
		}

		/// <summary>
		/// Accepting whatever effect the source allows on entry lets the drag cursor show the move
		/// as allowed over either list.
		/// </summary>
		private void listView_DragEnter(object sender, DragEventArgs e) {
			e.Effect = e.AllowedEffect; // this lets the Drag Cursor behave itself
		}

		private void btnRightOne_Click(object sender, EventArgs e) {
			// Removing an item also drops it from SelectedItems, so taking [0] until the count is
			// 0 moves every selected item. A foreach over SelectedItems would change the
			// collection while it is being enumerated. With nothing selected, the loop does not
			// run.
			while (lstAllSubs.SelectedItems.Count > 0) {
				ListViewItem lvi = lstAllSubs.SelectedItems[0];
				lstAllSubs.Items.Remove(lvi);
				lstApply.Items.Add(lvi);
			}
		}

		private void btnLeftOne_Click(object sender, EventArgs e) {
			while (lstApply.SelectedItems.Count > 0) {
				ListViewItem lvi = lstApply.SelectedItems[0];
				lstApply.Items.Remove(lvi);
				lstAllSubs.Items.Add(lvi);
			}
		}

		/// <summary>
		/// KeyPreview lets the form see Ctrl+A first. It acts on whichever list has focus and on
		/// neither otherwise.
		/// </summary>
		private void DialogChooseSubsToApplyNewSettings_KeyDown(object sender, KeyEventArgs e) {
			if (e.Control && e.KeyCode == Keys.A) { // CTRL+A does Select All
				if (lstAllSubs.Focused) {
					foreach (ListViewItem lvi in lstAllSubs.Items) {
						lvi.Selected = true;
					}
				} else if (lstApply.Focused) {
					foreach (ListViewItem lvi in lstApply.Items) {
						lvi.Selected = true;
					}
				}
			}
		}

		/// <summary>
		/// Changes the Subscription objects held in each item's Tag in place; only items in
		/// lstApply are touched. Because btnOk has DialogResult OK, the form closes after this
		/// handler returns.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e) {
			Subscription sub;
			bool isPrivateUrl;
			
			foreach (ListViewItem lvi in lstApply.Items) {
				sub = (Subscription) lvi.Tag;
				if (ConfigInfo.GlobalSubNGOSSync) {
					isPrivateUrl = Subscription.SubscriptionIsPrivate(sub.url);
					// NNTP subscriptions are always marked private, whatever the URL check says.
					sub.IsPrivate = (sub.IsNNTPSubscription() ? true : isPrivateUrl); // nntp
					// after determining if it was a public or private coonnect, figure out if we should get rid of the URL or not...
					if (sub.IsPrivate) {
						sub.SyncUrl = "";
					}
				} else { // dont allow ngosSync
					sub.IsPrivate = true;
					sub.SyncUrl = "";
				}
				// Message GUIDs are used only when modified items are not to be treated as new.
				sub.UseGuid = !ConfigInfo.GlobalSubTreatModAsNew;
				if (ConfigInfo.GlobalSubOverrideRetrieval) {
					sub.Interval = ConfigInfo.GlobalSubOverridInterval; // from global sub default
				} else {
					sub.Interval = 0; // from global properties
				}	
				sub.IncludeInNewsPage = ConfigInfo.GlobalSubIncludeInNewsPage; // from global sub default
				sub.RetrieveFullContent = ConfigInfo.GlobalSubRetrieveWebPage; // from global sub default
				sub.DownloadAttachments = ConfigInfo.GlobalSubDownloadEnclosure; // from global sub default
				
				// which folder do we use 
				if (ConfigInfo.DefaultFolderTypeAuto) {
					// The auto-folder case clears the folder name and local folder id and makes
					// the subscription's own Id its folder id. The manual case clears only the
					// name and keeps LocalFolderEID and FolderId.
					sub.AutoFolderName = true;
					sub.FolderName = "";
					sub.LocalFolderEID = "";
					sub.FolderId = sub.Id;
				}else {
					sub.AutoFolderName = false;
					sub.FolderName = "";
				}
				
				// which translation/xslt do we use?
				if (ConfigInfo.GlobalSubDefaultRender) {
					// An empty path selects the default rendering.
					sub.RenderTransformPath = "";
				} else {
					sub.RenderTransformPath = ConfigInfo.DefaultRenderStylesheet;
				}

				sub.FeedStationPodcast = ConfigInfo.GlobalSubAutoFSPodcast; // from global sub default

				if (ConfigInfo.GlobalSubAutoClipPodcast) {
					sub.ClipPodcast = true;
					// The podcast folder id is stored in string form.
					sub.PodcastFolderID = ConfigInfo.GlobalSubPodcastFolderID.ToString();
				}else {
					sub.ClipPodcast = false;
					sub.PodcastFolderID = "";
				}

				if (ConfigInfo.GlobalSubUnsubscribe) {
					sub.UnsubscribeDays = ConfigInfo.GlobalSubUnsubscribeDays;
				}else {
					sub.UnsubscribeDays = 0;
				}

				if (ConfigInfo.GlobalSubTestDrive) {
					// The test-drive clock restarts at the moment OK is pressed. The warning count
					// is reset in both branches.
					sub.TestDriveDays = ConfigInfo.GlobalSubTestDriveDays;
					sub.TestDriveStarted = DateTime.Now;
				}else {
					sub.TestDriveDays = 0;
				}
				sub.TestDriveWarnings = 0;

				sub.CollectAttentionData = ConfigInfo.GlobalSubCollectAttention;
				// Engagement counters are zeroed only when attention collection is off. When it is
				// on, they keep their existing values.
				if (!sub.CollectAttentionData) {
					sub.NumPostsEverBlogged = 0;
					sub.NumPostsEverClipped = 0;
					sub.NumPostsEverEmailedTo = 0;
					sub.NumPostsEverFlagged = 0;
					sub.NumVisits = 0;
				}
			}
		}

    }
}
