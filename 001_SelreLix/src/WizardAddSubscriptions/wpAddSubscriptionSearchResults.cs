/*
 * Wizard page that lists the feeds found for the wizard's search, with a checkbox per feed, and
 * can also add generated search feeds for the search term from one or several search engines.
 * OnSetActive rebuilds the search-source combo box and two lookup maps, resets the page and calls
 * LoadFeedInfos. LoadFeedInfos restores earlier choices from the wizard's NewFeeds list, so going
 * Back and Next again keeps the user's picks. OnWizardNext writes that list again from the checked
 * rows plus one feed per selected engine, each tagged with a marker description so a later visit
 * can recognise it. Event handlers are detached while the code sets controls itself, so those
 * changes don't clear the selection or reopen the engine dialog.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelreLix.WizardAddSubscriptions
{
    public class wpAddSubscriptionSearchResults : SelreLix.WizardBase.ExtWizardPage
    {
        #region Private Variables

        /// <summary>
        /// Engines to build search feeds for. It is recreated on each activation and filled by
        /// LoadFeedInfos, the combo box and checkbox handlers, and the engine dialog.
        /// </summary>
        private ArrayList alSelectedSearchEngines;
        /// <summary>
        /// Maps a combo box index to its SearchEngineInfo. Index 0, the "Multiple" entry, has no
        /// key, so a lookup there gives null.
        /// </summary>
        Hashtable htSearchEngineComboBoxMap;
        /// <summary>
        /// Maps an engine's ShortName back to its combo box index. Hashtable.Add throws if two
        /// engines share a ShortName.
        /// </summary>
        Hashtable htSearchEngineComboBoxMapReverse;

        /// <summary>
        /// Description written on generated search feeds, so LoadFeedInfos can tell them apart from
        /// the found feeds.
        /// </summary>
        private readonly string INBOX_CREATED_SEARCH_FEED = "*****InboxCreatedSearchFeed*****";

        /// <summary>
        /// Column header texts need setting only once, on the first activation.
        /// </summary>
        private Boolean bFirstLoad = true;

        #endregion

        #region Designer

        public wpAddSubscriptionSearchResults()
        {
            InitializeComponent();

            //this is a workaround for the designer bug where the items get duplicated each time the wizard
            // is resume through the design editor
            this.cmbSearchSource.Items.Clear();
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox gbSearchFeed;
        private System.Windows.Forms.CheckBox chkCreateSearchFeed;
        private System.Windows.Forms.ComboBox cmbSearchSource;
        private System.Windows.Forms.Label lblSelectFeeds;
        private System.Windows.Forms.ListView lvFeeds;
        private System.Windows.Forms.Button btnPreview;
        private System.Windows.Forms.ColumnHeader colFeedTitle;
        private System.Windows.Forms.ColumnHeader colFeedDescription;
        private System.Windows.Forms.ColumnHeader colFeedUrl;
        private System.Windows.Forms.ColumnHeader colSelect;
        private System.Windows.Forms.ColumnHeader colFeedLink;
        private System.Windows.Forms.Button btnSelect;

        #endregion

        #region Properties

        protected ArrayList SupportedSearchEngines
        {
            // All four properties cast Wizard to WizardFormAddSubscriptions, which throws
            // InvalidCastException under any other wizard type.
            get { return ((SelreLix.WizardAddSubscriptions.WizardFormAddSubscriptions)(this.Wizard)).SupportedSearchEngines; }
        }

        protected System.Collections.ArrayList FeedInfos
        {
            get { return ((SelreLix.WizardAddSubscriptions.WizardFormAddSubscriptions)(this.Wizard)).FeedInfos; }
        }

        protected System.Collections.ArrayList NewFeedInfos
        {
            // State shared with the next page. OnWizardNext fills it and LoadFeedInfos reads it
            // back.
            get { return ((SelreLix.WizardAddSubscriptions.WizardFormAddSubscriptions)(this.Wizard)).NewFeeds; }
        }

        public string SearchTerm
        {
            get { return ((SelreLix.WizardAddSubscriptions.WizardFormAddSubscriptions)(this.Wizard)).SearchTerm; }
       }

        #endregion

        #region Event Handlers

        protected internal override Boolean OnSetActive()
        {
            // If the base page refuses activation, nothing here is reset.
            if (!base.OnSetActive())
            {
                return false;
            }

            // Items are rebuilt on every activation from SupportedSearchEngines, which replaces
            // the designer list. For engines A and B the items are [Multiple, A, B], the map is
            // {1→A, 2→B} and the reverse map is {A→1, B→2}.
            this.cmbSearchSource.Items.Clear();

            htSearchEngineComboBoxMap = new Hashtable();
            htSearchEngineComboBoxMapReverse = new Hashtable();
            this.cmbSearchSource.Items.Add(_S("Multiple"));
            int index;
            foreach (SelreLix.Data.Search.SearchEngineInfo engine in SupportedSearchEngines)
            {
                index = this.cmbSearchSource.Items.Add(engine.ShortName);
                htSearchEngineComboBoxMap.Add(index, engine);
                htSearchEngineComboBoxMapReverse.Add(engine.ShortName, index);
            }

            if (bFirstLoad)
            {
                bFirstLoad = false;

                this.colFeedDescription.Text = _S("colFeedDescription");
                this.colFeedTitle.Text = _S("colFeedTitle");
                this.colFeedUrl.Text = _S("colFeedUrl");
                this.colFeedLink.Text = _S("colFeedLink");
            }

            // Resets happen before LoadFeedInfos, so the checkbox and engine list are rebuilt only
            // from NewFeeds.
            this.chkCreateSearchFeed.Checked = false;
            this.alSelectedSearchEngines = new ArrayList();

            // Preview needs a selected row, and the list is refilled below with none selected.
            this.btnPreview.Enabled = false;
            this.btnSelect.Visible = false;

            LoadFeedInfos();

            this.Wizard.SetWizardButtons(SelreLix.WizardBase.WizardButton.Back | SelreLix.WizardBase.WizardButton.Next);
            return true;
        }

        protected internal override String OnWizardNext()
        {
            // Cleared and rebuilt each time, so unchecked feeds and deselected engines drop out.
            NewFeedInfos.Clear();
            foreach (ListViewItem item in lvFeeds.Items)
            {
                if (item.Checked)
                {
                    NewFeedInfos.Add((SelreLix.FindFeedsService.FeedInfo)item.Tag);
                }
            }

            if (this.chkCreateSearchFeed.Checked)
            {
                SelreLix.FindFeedsService.FeedInfo fi;
                foreach (SelreLix.Data.Search.SearchEngineInfo engine in alSelectedSearchEngines)
                {
                    fi = new SelreLix.FindFeedsService.FeedInfo();
                    // Example: engine "X" and term "cats" give Title "X" + _S("keyword") + "cats",
                    // and XmlUrl comes from X.BuildUrl("cats").
                    fi.Title = engine.ShortName + _S("keyword") + this.SearchTerm;
                    fi.XmlUrl = engine.BuildUrl(this.SearchTerm);
                    fi.Description = INBOX_CREATED_SEARCH_FEED;
                    NewFeedInfos.Add(fi);
                }
            }

            // With nothing chosen it shows an error and returns null instead of the next page
            // name.
            if (NewFeedInfos.Count == 0)
            {
                MessageBox.Show(_S("NoFeedsSelected"), _S("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            return "wpAddSubscriptionSelectFolders";
        }

        #endregion

        #region Support Functions

        /// <summary>
        /// Populate the FeedInfos into the list view
        /// </summary>
        private void LoadFeedInfos()
        {
            // Detached so that setting Checked and SelectedIndex below doesn't run the handlers,
            // which would clear alSelectedSearchEngines or open the engine dialog.
            this.chkCreateSearchFeed.CheckedChanged -= new System.EventHandler(this.chkCreateSearchFeed_CheckedChanged);
            this.cmbSearchSource.SelectedIndexChanged -= new System.EventHandler(this.cmbSearchSource_SelectedIndexChanged);

            lvFeeds.Items.Clear();

            // Rows are de-duplicated by XmlUrl. For two results with the same XmlUrl only the
            // first, with its Title, is shown.
            ArrayList seenIt = new ArrayList();
            ListViewItem lvItem;
            foreach (SelreLix.FindFeedsService.FeedInfo feedResult in FeedInfos)
            {
                if (!seenIt.Contains(feedResult.XmlUrl))
                {
                    // The item's own text stays empty and sits under the checkbox column. The
                    // subitems follow the title, description, URL and link columns in order.
                    lvItem = new ListViewItem();
                    lvItem.SubItems.Add(feedResult.Title);
                    lvItem.SubItems.Add(feedResult.Description);
                    lvItem.SubItems.Add(feedResult.XmlUrl);
                    lvItem.SubItems.Add(feedResult.HtmlUrl);
                    lvItem.Tag = feedResult;

                    // Rechecks feeds chosen on an earlier visit, matched with ArrayList.Contains,
                    // which uses Equals.
                    if (NewFeedInfos.Contains(feedResult))
                        lvItem.Checked = true;

                    lvFeeds.Items.Add(lvItem);
                    seenIt.Add(feedResult.XmlUrl);
                }
            }

            // set the value of the search source dropdown if a search feed has been created
            SelreLix.Data.Search.SearchEngineInfo searchInfo;
            // Rebuilds the engine selection from earlier generated feeds by matching each URL
            // against the engines in the combo map. A URL that matches no engine is skipped.
            foreach (SelreLix.FindFeedsService.FeedInfo feed in NewFeedInfos)
            {
                if (feed.Description.Equals(INBOX_CREATED_SEARCH_FEED))
                {
                    searchInfo = SelreLix.Data.Search.SearchEngineInfo.GetSearchEngineInfoByUrl(new ArrayList(htSearchEngineComboBoxMap.Values), feed.XmlUrl);
                    if (searchInfo != null)
                    {
                        alSelectedSearchEngines.Add(searchInfo);
                    }
                }
            }

            // set the value of the search dropdown
            if (alSelectedSearchEngines.Count > 0)
            {
                this.chkCreateSearchFeed.Checked = true;

                // A single engine selects its own entry through the reverse map. Several engines
                // select "Multiple" at index 0 and show the Select button.
                if (alSelectedSearchEngines.Count == 1)
                {
                    int selectedIndex = (int)htSearchEngineComboBoxMapReverse[((SelreLix.Data.Search.SearchEngineInfo)alSelectedSearchEngines[0]).ShortName];
                    this.cmbSearchSource.SelectedIndex = selectedIndex;
                }
                else
                {
                    this.cmbSearchSource.SelectedIndex = 0;
                    this.btnSelect.Visible = true;
                }
            }
            else
            {
                // defaults to blogs from google if no search feed has been created
                this.cmbSearchSource.SelectedIndex = 4; 
            }
            
            // Handlers are reattached only after all the changes above.
            this.chkCreateSearchFeed.CheckedChanged += new System.EventHandler(this.chkCreateSearchFeed_CheckedChanged);
            this.cmbSearchSource.SelectedIndexChanged += new System.EventHandler(this.cmbSearchSource_SelectedIndexChanged);
        }
        #endregion

        #region UI Event Handlers

        private void wpAddSubscriptionSearchResults_Load(object sender, EventArgs e)
        {
            //default to google blog search
            this.cmbSearchSource.SelectedIndex = 4;
        }

        private void cmbSearchSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The "Multiple" entry is found by its item text. Any other entry replaces the
            // selection with that one engine, looked up by index.
            if ((string)this.cmbSearchSource.Items[this.cmbSearchSource.SelectedIndex] == @"(Multiple)")
            {
                SelectSearchEngines();
                this.btnSelect.Visible = true;
            }
            else
            {
                this.btnSelect.Visible = false;
                alSelectedSearchEngines.Clear();
                alSelectedSearchEngines.Add(htSearchEngineComboBoxMap[this.cmbSearchSource.SelectedIndex]); 
            }
        }

        private void btnPreview_Click(object sender, EventArgs e)
        {
            if (lvFeeds.SelectedItems.Count > 0)
            {
                // MultiSelect is false, so the first selected row is the only one.
                SelreLix.Dialogs.DialogFeedPreview dlg = new SelreLix.Dialogs.DialogFeedPreview((SelreLix.FindFeedsService.FeedInfo)lvFeeds.SelectedItems[0].Tag, true);
                dlg.ShowDialog();
            }
        }

        private void lvFeeds_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvFeeds.SelectedItems.Count > 0)
            {
                this.btnPreview.Enabled = true;
            }
            else
            {
                this.btnPreview.Enabled = false;
            }
        }

        private void chkCreateSearchFeed_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking leaves the selection empty. Checking while on "Multiple" opens the
            // dialog, otherwise it selects the current engine.
            alSelectedSearchEngines.Clear();
            if (this.chkCreateSearchFeed.Checked)
            {
                if (this.cmbSearchSource.SelectedIndex == 0)
                {
                    this.SelectSearchEngines();
                    return;
                }

                alSelectedSearchEngines.Add(htSearchEngineComboBoxMap[this.cmbSearchSource.SelectedIndex]);
            }
        }

        void SelectSearchEngines()
        {
            // The dialog starts from the current selection. On OK the selection is replaced and
            // the checkbox is forced on; on any other result nothing changes.
            DialogSelectSearchEngines dlg = new DialogSelectSearchEngines(SupportedSearchEngines, alSelectedSearchEngines);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                alSelectedSearchEngines.Clear();
                // The handler is detached while Checked is set, as in LoadFeedInfos, so it does not
                // open the engine dialog again.
                this.chkCreateSearchFeed.CheckedChanged -= new System.EventHandler(this.chkCreateSearchFeed_CheckedChanged);
                this.chkCreateSearchFeed.Checked = true;
                this.chkCreateSearchFeed.CheckedChanged += new System.EventHandler(this.chkCreateSearchFeed_CheckedChanged);
                // Copies into the existing list rather than assigning it, so the field keeps the
                // same instance.
                foreach (SelreLix.Data.Search.SearchEngineInfo engine in dlg.SelectedSearchEngines)
                {
                    alSelectedSearchEngines.Add(engine);
                }	
            }
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            this.SelectSearchEngines();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components is disposed only when it was created and disposing is true.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Designer layout. The combo items added here are replaced in OnSetActive, and the
        /// handlers wired here are the ones LoadFeedInfos detaches for a while.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(wpAddSubscriptionSearchResults));
            gbSearchFeed = new System.Windows.Forms.GroupBox();
            this.btnSelect = new System.Windows.Forms.Button();
            this.cmbSearchSource = new System.Windows.Forms.ComboBox();
            this.chkCreateSearchFeed = new System.Windows.Forms.CheckBox();
            this.lblSelectFeeds = new System.Windows.Forms.Label();
            this.lvFeeds = new System.Windows.Forms.ListView();
            this.colSelect = new System.Windows.Forms.ColumnHeader();
            this.colFeedTitle = new System.Windows.Forms.ColumnHeader();
            this.colFeedDescription = new System.Windows.Forms.ColumnHeader();
            this.colFeedUrl = new System.Windows.Forms.ColumnHeader();
            this.colFeedLink = new System.Windows.Forms.ColumnHeader();
            this.btnPreview = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).BeginInit();
            gbSearchFeed.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoEllipsis = true;
            this.titleLabel.Size = new System.Drawing.Size(390, 26);
            this.titleLabel.Text = "Add Subscriptions";
            // 
            // gbSearchFeed
            // 
            gbSearchFeed.Controls.Add(this.btnSelect);
            gbSearchFeed.Controls.Add(this.cmbSearchSource);
            gbSearchFeed.Controls.Add(this.chkCreateSearchFeed);
            gbSearchFeed.Location = new System.Drawing.Point(91, 264);
            gbSearchFeed.Name = "gbSearchFeed";
            gbSearchFeed.Size = new System.Drawing.Size(387, 49);
            gbSearchFeed.TabIndex = 3;
            gbSearchFeed.TabStop = false;
            gbSearchFeed.Text = "Create a Search Feed";
            // 
            // btnSelect
            // 
            this.btnSelect.Location = new System.Drawing.Point(315, 16);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(67, 23);
            this.btnSelect.TabIndex = 2;
            this.btnSelect.Text = "Select";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // cmbSearchSource
            // 
            this.cmbSearchSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSearchSource.FormattingEnabled = true;
            this.cmbSearchSource.Items.AddRange(new object[] {
            "(Multiple)",
            "GarbeBex",
            "del.icio.us",
            "Flickr Photo",
            "Google Blog",
            "Google News",
            "MSN Search",
            "Technorati",
            "YouTube Video"});
            this.cmbSearchSource.Location = new System.Drawing.Point(169, 17);
            this.cmbSearchSource.Name = "cmbSearchSource";
            this.cmbSearchSource.Size = new System.Drawing.Size(140, 21);
            this.cmbSearchSource.TabIndex = 1;
            this.cmbSearchSource.SelectedIndexChanged += new System.EventHandler(this.cmbSearchSource_SelectedIndexChanged);
            // 
            // chkCreateSearchFeed
            // 
            this.chkCreateSearchFeed.Location = new System.Drawing.Point(6, 17);
            this.chkCreateSearchFeed.Name = "chkCreateSearchFeed";
            this.chkCreateSearchFeed.Size = new System.Drawing.Size(160, 24);
            this.chkCreateSearchFeed.TabIndex = 0;
            this.chkCreateSearchFeed.Text = "Create a search feed using";
            this.chkCreateSearchFeed.UseVisualStyleBackColor = true;
            this.chkCreateSearchFeed.CheckedChanged += new System.EventHandler(this.chkCreateSearchFeed_CheckedChanged);
            // 
            // lblSelectFeeds
            // 
            this.lblSelectFeeds.AutoSize = true;
            this.lblSelectFeeds.Location = new System.Drawing.Point(88, 54);
            this.lblSelectFeeds.Name = "lblSelectFeeds";
            this.lblSelectFeeds.Size = new System.Drawing.Size(242, 13);
            this.lblSelectFeeds.TabIndex = 4;
            this.lblSelectFeeds.Text = "Select which feeds you would like to subscribe to:";
            // 
            // lvFeeds
            // 
            this.lvFeeds.CheckBoxes = true;
            this.lvFeeds.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colSelect,
            this.colFeedTitle,
            this.colFeedDescription,
            this.colFeedUrl,
            this.colFeedLink});
            this.lvFeeds.FullRowSelect = true;
            this.lvFeeds.HideSelection = false;
            this.lvFeeds.Location = new System.Drawing.Point(91, 73);
            this.lvFeeds.MultiSelect = false;
            this.lvFeeds.Name = "lvFeeds";
            this.lvFeeds.Size = new System.Drawing.Size(387, 163);
            this.lvFeeds.TabIndex = 5;
            this.lvFeeds.UseCompatibleStateImageBehavior = false;
            this.lvFeeds.View = System.Windows.Forms.View.Details;
            this.lvFeeds.SelectedIndexChanged += new System.EventHandler(this.lvFeeds_SelectedIndexChanged);
            // 
            // colSelect
            // 
            this.colSelect.Text = "";
            this.colSelect.Width = 27;
            // 
            // colFeedTitle
            // 
            this.colFeedTitle.Width = 200;
            // 
            // colFeedDescription
            // 
            this.colFeedDescription.Width = 200;
            // 
            // colFeedUrl
            // 
            this.colFeedUrl.Width = 200;
            // 
            // colFeedLink
            // 
            this.colFeedLink.Width = 200;
            // 
            // btnPreview
            // 
            this.btnPreview.Enabled = false;
            this.btnPreview.Image = ((System.Drawing.Image)(resources.GetObject("btnPreview.Image")));
            this.btnPreview.Location = new System.Drawing.Point(377, 241);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(101, 23);
            this.btnPreview.TabIndex = 6;
            this.btnPreview.Text = "Preview";
            this.btnPreview.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnPreview.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnPreview.UseVisualStyleBackColor = true;
            this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
            // 
            // wpAddSubscriptionSearchResults
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.btnPreview);
            this.Controls.Add(this.lvFeeds);
            this.Controls.Add(this.lblSelectFeeds);
            this.Controls.Add(gbSearchFeed);
            this.Name = "wpAddSubscriptionSearchResults";
            this.Load += new System.EventHandler(this.wpAddSubscriptionSearchResults_Load);
            this.Controls.SetChildIndex(this.watermarkPicture, 0);
            this.Controls.SetChildIndex(this.titleLabel, 0);
            this.Controls.SetChildIndex(gbSearchFeed, 0);
            this.Controls.SetChildIndex(this.lblSelectFeeds, 0);
            this.Controls.SetChildIndex(this.lvFeeds, 0);
            this.Controls.SetChildIndex(this.btnPreview, 0);
            ((System.ComponentModel.ISupportInitialize)(this.watermarkPicture)).EndInit();
            gbSearchFeed.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
