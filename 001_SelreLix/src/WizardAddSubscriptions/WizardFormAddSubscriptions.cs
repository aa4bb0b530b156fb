/*
 * Builds the add-subscriptions wizard and holds the values its pages can share through public
 * properties. The constructor picks which pages to add. With no FeedInfo arguments it adds the
 * full set of start, URL, OPML, newsgroup and search pages. With feeds supplied it adds only the
 * closing pages and stores those feeds as the new feeds. Folder selection and finish pages are
 * appended last in both cases. Lists start empty, except the search engine list, which is filled
 * once at construction.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SelreLix;
using SelreLix.FindFeedsService;
using SelreLix.Data.Search;
using SelreLix.WizardBase;

namespace SelreLix.WizardAddSubscriptions
{
	public class WizardFormAddSubscriptions : WizardForm
	{
		private System.ComponentModel.IContainer components;

        public string OpmlFile
        {
            get { return m_sOpmlFile; }
            set { m_sOpmlFile = value; }
        }
        
        /// <summary>
        /// Created empty in the constructor and never filled here; with no setter, callers can only
        /// change the list's contents, not replace it.
        /// </summary>
        public ArrayList FeedInfos
        {
            get { return m_alFeedInfo; }
        }

        /// <summary>
        /// Filled once from SearchFeedUtils.GetSupportedSearchEngines when the form is constructed
        /// and never reloaded.
        /// </summary>
        public ArrayList SupportedSearchEngines
        {
            get { return m_alSupportedSearchEngines; }
        }

        /// <summary>
        /// Holds the FeedInfo objects passed to the constructor when there are any, otherwise
        /// starts empty.
        /// </summary>
        public ArrayList NewFeeds
        {
            get { return m_alNewFeeds; }
        }

        /// <summary>
        /// Unlike the getter-only lists, this list and NewSubscriptions have setters, so callers
        /// may swap in a different list instance.
        /// </summary>
        public ArrayList NntpGroups 
        {
            get { return m_alNntpGroups; }
            set { m_alNntpGroups = value; }
        }

        public ArrayList NewSubscriptions 
        {
            get { return m_alNewSubscriptions; }
            set { m_alNewSubscriptions = value; }
        }

        public ArrayList SelectedNntpGroups
        {
            get { return m_alSelectedNntpGroups; }
        }

        public string SearchTerm
        {
            get { return m_sSearchTerm; }
            set { m_sSearchTerm = value; }
        }

        public bool OpmlIsFile
        {
            get { return m_bOpmlIsFile; }
            set { m_bOpmlIsFile = value; }
        }

        public FolderMonitor folderMonitor
        {
            get { return m_folderMonitor; }
        }

        public Aggregator.SubscriptionManager inboxSubs
        {
            get { return m_inboxSubs; }
        }

        public bool StartDownload
        {
            get { return m_bStartDownload; }
            set { m_bStartDownload = value; }
        }

        /// <summary>
        /// True exactly when the constructor received at least one FeedInfo, which is also the case
        /// where only the folder selection and finish pages are added.
        /// </summary>
        public bool SelectFoldersIsStart
        {
            get { return m_bSelectFolderIsStart; }
        }

        public string NntpServerName
        {
            get { return m_nntpServerName; }
            set { m_nntpServerName = value; }
        }

        public string NntpUserName
        {
            get { return m_nntpUserName; }
            set { m_nntpUserName = value; }
        }

        public string NntpPassword
        {
            get { return m_nntpPassword; }
            set { m_nntpPassword = value; }
        }

        private string m_sOpmlFile;
        private ArrayList m_alFeedInfo;
        private ArrayList m_alSupportedSearchEngines;
        private ArrayList m_alNewFeeds;
        private ArrayList m_alNntpGroups;
        private ArrayList m_alSelectedNntpGroups;
        private ArrayList m_alNewSubscriptions;
        private string m_sSearchTerm;
        private bool m_bOpmlIsFile;
        private FolderMonitor m_folderMonitor;
        private Aggregator.SubscriptionManager m_inboxSubs;
        private bool m_bStartDownload;
        private bool m_bSelectFolderIsStart;
        private string m_nntpServerName;
        private string m_nntpUserName;
        private string m_nntpPassword;

		/// <summary>
		/// InitializeComponent runs first so the form's size and caption are set before any page is
		/// added; with params, a call with no feeds passes an empty array, and an explicit null is
		/// handled the same way.
		/// </summary>
		public WizardFormAddSubscriptions(FolderMonitor folderMonitor, Aggregator.SubscriptionManager inboxSubs, params FeedInfo[] feedInfos)
		{
			InitializeComponent();
            m_folderMonitor = folderMonitor;
            m_inboxSubs = inboxSubs;
            m_bStartDownload = false;
            m_alFeedInfo = new ArrayList();
            m_alNewFeeds = new ArrayList();
            m_alNntpGroups = new ArrayList();
            m_alNewSubscriptions = new ArrayList();
            m_alSelectedNntpGroups = new ArrayList();
            m_alSupportedSearchEngines = SearchFeedUtils.GetSupportedSearchEngines();
            m_nntpServerName = "";
            // Example: calling with no feeds adds these ten pages plus the two below, twelve in
            // all; calling with two FeedInfo objects adds only the two below and puts both feeds
            // into m_alNewFeeds.
            if( feedInfos == null || feedInfos.Length == 0 )
            {
                m_bSelectFolderIsStart = false;
                Controls.AddRange(new Control[] {										
											new wpAddSubscriptionStart(),
                                            new wpAddSubscriptionAdvancedStart(),
											new wpAddSubscriptionEnterUrl(),
                                            new wpAddSubscriptionImportOpml(),
                                            new wpAddSubscriptionOpmlBrowser(),
											new wpAddSubscriptionNGSmartFeed(),
                                            new wpAddSubscriptionNNTPServer(),
											new wpAddSubscriptionSearchForFeeds(),
                                            new wpAddSubscriptionSearchResults(),
											new wpAddSubscriptionNNTPChooseGroups()
										});
            }
            else
            {
                m_bSelectFolderIsStart = true;
                m_alNewFeeds.AddRange(feedInfos);
            }

            // Added after the branch so these two pages come last in the control list whichever
            // path was taken.
            Controls.AddRange(new Control[] {
                                            new wpAddSubscriptionSelectFolders(),
											new wpAddSubscriptionFinish() });
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.SuspendLayout();
			// 
			// WizardFormAddSubscriptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(498, 354);
			this.Name = "WizardFormAddSubscriptions";
			this.ShowInTaskbar = false;
			this.Text = "Add Subscriptions";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
