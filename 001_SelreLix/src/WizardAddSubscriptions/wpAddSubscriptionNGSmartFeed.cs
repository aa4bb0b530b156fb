/*
 * Runs a wizard page that asks for either a keyword or a url, creates the matching smart feed
 * through WebServiceManager on a background thread, and appends an RSS subscription for it to the
 * wizard's shared NewSubscriptions list. Next is pressed twice in one pass: the user's click
 * validates the input, shows a status dialog and starts the worker, and the worker's completion,
 * marshalled back to the UI thread, clicks Next again. The fields firstNextClick and exception
 * carry state between those two calls, and OnSetActive resets both whenever the page is shown.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SelreLix.Aggregator;
using SelreLix.Dialogs;
using SelreLix.Util;
using SelreLix.WizardBase;

namespace SelreLix.WizardAddSubscriptions
{
    /// <summary>
    /// Wizard page that creates a smart feed on the online service, either from a
    /// keyword search or from a search for content related to a url.
    /// </summary>
    public class wpAddSubscriptionNGSmartFeed : ExtWizardPage
    {
        /// <summary>
        /// Status dialog shown while the worker runs; OnAddSmartFeedComplete closes it through the
        /// dialog's own Invoke.
        /// </summary>
        private DialogStatus dlgStatus;
        /// <summary>
        /// Set by the worker thread when creating the feed fails, then read and cleared by the
        /// replayed OnWizardNext call.
        /// </summary>
        private Exception exception;
        private IContainer components;
        private Label lblEnterKeyword;
        private TextBox txtKeyword;
        private RadioButton rbSearchFeed;
        private RadioButton rbUrlSearch;
        private TextBox txtUrl;
        private Label lblEnterUrl;

        protected ArrayList NewFeedInfos
        {
            get
            {
                return ((WizardFormAddSubscriptions)Wizard).NewFeeds;
            }
        }

        /// <summary>
        /// List held by the wizard form; each subscription created here is appended to it.
        /// </summary>
        protected ArrayList NewSubscriptions
        {
            get
            {
                return ((WizardFormAddSubscriptions)Wizard).NewSubscriptions;
            }
        }

        /// <summary>
        /// True until the worker has been started; the replayed Next click from
        /// OnAddSmartFeedComplete sees false and moves on to the finish page.
        /// </summary>
        private bool firstNextClick = true;

        /// <summary>
        /// Copies of the text boxes taken on the UI thread before the worker starts, so the worker
        /// reads these strings instead of the controls.
        /// </summary>
        private string keywordText;

        private string urlText;

        private delegate void OnAddSmartFeedCompleteDelegate();

        public wpAddSubscriptionNGSmartFeed()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Showing the page again clears any earlier run's state, so the next Next click validates
        /// the input and starts a fresh worker.
        /// </summary>
        protected internal override bool OnSetActive()
        {
            if (!base.OnSetActive())
            {
                return false;
            }

            firstNextClick = true;
            exception = null;
            Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Next);
            return true;
        }

        /// <summary>
        /// Wired to both radio buttons, so a change on either enables the input under the checked
        /// option and disables the other one.
        /// </summary>
        private void rbSearchFeed_CheckedChanged(object sender, EventArgs e)
        {
            lblEnterKeyword.Enabled = rbSearchFeed.Checked;
            txtKeyword.Enabled = rbSearchFeed.Checked;
            lblEnterUrl.Enabled = rbUrlSearch.Checked;
            txtUrl.Enabled = rbUrlSearch.Checked;
        }

        /// <summary>
        /// Returns null to stay on this page and a page name to move on. Cases in order: a stored
        /// worker error is shown and the page resets for a retry; on the first click, an empty box
        /// for the selected option stops with a message, otherwise the worker starts; any later
        /// click goes to wpAddSubscriptionFinish.
        /// </summary>
        protected internal override string OnWizardNext()
        {
            // The background worker finished with an error: report it and stay on this page.
            if (exception != null)
            {
                MsgBox("CouldNotAddSmartFeed", MessageBoxButtons.OK, MessageBoxIcon.Hand, new object[] { exception.Message });
                firstNextClick = true;
                exception = null;
                return null;
            }

            if (firstNextClick)
            {
                if (rbSearchFeed.Checked && txtKeyword.Text.Length == 0)
                {
                    MsgBox("EnterKeyword", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return null;
                }

                if (rbUrlSearch.Checked && txtUrl.Text.Length == 0)
                {
                    MsgBox("EnterUrl", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return null;
                }

                keywordText = txtKeyword.Text;
                urlText = txtUrl.Text;
                // The dialog is created and shown before the thread starts, so it exists when the
                // completion callback closes it.
                dlgStatus = new DialogStatus(null, "AddingNewSubs", "AddingNewSubs", new object[0]);
                Thread worker = new Thread(new ThreadStart(AddSmartFeed));
                dlgStatus.Show();
                worker.Start();
                firstNextClick = false;
                return null;
            }

            return "wpAddSubscriptionFinish";
        }

        /// <summary>
        /// Runs on the worker thread. Any exception from creating the feed is kept in exception
        /// instead of escaping the thread, and the finally block hands control back to the UI
        /// thread on success or failure, so the status dialog closes and Next is replayed.
        /// </summary>
        private void AddSmartFeed()
        {
            try
            {
                try
                {
                    if (rbSearchFeed.Checked)
                    {
                        AddKeywordSearchFeed();
                    }
                    else if (rbUrlSearch.Checked)
                    {
                        AddRelatedSearchFeed();
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    Logger.Error("AddSmartFeed: ", ex);
                }
            }
            finally
            {
                this.Invoke(new OnAddSmartFeedCompleteDelegate(OnAddSmartFeedComplete), null);
            }
        }

        /// <summary>
        /// A positive id from the service means the feed was made; zero or less is thrown as the
        /// smart feed limit being reached and ends up in exception. Example: id 42 on a non-NGES
        /// install gives the base URL followed by ngws/svc/KeywordRSS.aspx?fid=42, and on NGES
        /// ngws/svc/Feed.aspx/42.
        /// </summary>
        private void AddKeywordSearchFeed()
        {
            int feedId = WebServiceManager.CreateKeywordSearchFeed(keywordText);
            if (feedId > 0)
            {
                string feedUrl = ConfigInfo.NGOSBaseURL;
                if (ConfigInfo.InstallationType == InstallType.NGES)
                {
                    feedUrl = string.Concat(feedUrl, "ngws/svc/Feed.aspx/", feedId);
                }
                else
                {
                    feedUrl = string.Concat(feedUrl, "ngws/svc/KeywordRSS.aspx?fid=", feedId);
                }

                Subscription subscription = new RSSSubscription();
                subscription.url = feedUrl;
                subscription.SubscriptionCredentialMode = Subscription.CredentialMode.NGOS;
                WebServiceManager.SubscriptionAdded(subscription);
                subscription.title = "Feedhub: Keyword search for " + keywordText;
                NewSubscriptions.Add(subscription);
                return;
            }

            throw new Exception(_S("SmartFeedLimitReached"));
        }

        /// <summary>
        /// Same flow and failure rule as AddKeywordSearchFeed, but the address comes from
        /// RelatedFeedUrl and the title names the url.
        /// </summary>
        private void AddRelatedSearchFeed()
        {
            int feedId = WebServiceManager.CreateRelatedSearchFeed(urlText);
            if (feedId > 0)
            {
                Subscription subscription = new RSSSubscription();
                subscription.url = RelatedFeedUrl(feedId);
                subscription.SubscriptionCredentialMode = Subscription.CredentialMode.NGOS;
                WebServiceManager.SubscriptionAdded(subscription);
                subscription.title = "Feedhub: Related to " + urlText;
                NewSubscriptions.Add(subscription);
                return;
            }

            throw new Exception(_S("SmartFeedLimitReached"));
        }

        /// <summary>
        /// The address of a related feed: the keyword feed's address rules, except that non-NGES
        /// installations use RelatedRSS.aspx. The news pages' related links read it too.
        /// </summary>
        internal static string RelatedFeedUrl(int feedId)
        {
            string feedUrl = ConfigInfo.NGOSBaseURL;
            if (ConfigInfo.InstallationType == InstallType.NGES)
            {
                feedUrl = string.Concat(feedUrl, "ngws/svc/Feed.aspx/", feedId);
            }
            else
            {
                feedUrl = string.Concat(feedUrl, "ngws/svc/RelatedRSS.aspx?fid=", feedId);
            }
            return feedUrl;
        }

        /// <summary>
        /// Runs on the UI thread via Invoke. Closing the dialog and then calling OnClickNext
        /// re-enters OnWizardNext with firstNextClick false, which either reports exception or
        /// advances.
        /// </summary>
        private void OnAddSmartFeedComplete()
        {
            dlgStatus.Invoke(new CloseStatusDialogDelegate(dlgStatus.CloseStatusDialog), null);
            Wizard.OnClickNext(this, null);
        }

        private void wpAddSubscriptionNGSmartFeed_Load(object sender, EventArgs e)
        {
            // Text on the clipboard pre-fills both boxes, trimmed, whichever option the user then
            // picks; an empty clipboard (no data object on Mono) leaves them empty.
            IDataObject clipboard = Clipboard.GetDataObject();
            if (clipboard != null && clipboard.GetDataPresent(DataFormats.Text))
            {
                txtKeyword.Text = clipboard.GetData(DataFormats.Text).ToString().Trim();
                txtUrl.Text = clipboard.GetData(DataFormats.Text).ToString().Trim();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// txtUrl and lblEnterUrl start disabled to match rbSearchFeed being checked by default;
        /// both radio buttons share one CheckedChanged handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblEnterKeyword = new Label();
            this.txtKeyword = new TextBox();
            this.rbSearchFeed = new RadioButton();
            this.rbUrlSearch = new RadioButton();
            this.txtUrl = new TextBox();
            this.lblEnterUrl = new Label();
            ((ISupportInitialize)(this.watermarkPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Size = new Size(292, 26);
            this.titleLabel.Text = "Feedhub Smart Feed";
            // 
            // lblEnterKeyword
            // 
            this.lblEnterKeyword.AutoSize = true;
            this.lblEnterKeyword.Location = new Point(107, 89);
            this.lblEnterKeyword.Name = "lblEnterKeyword";
            this.lblEnterKeyword.Size = new Size(143, 13);
            this.lblEnterKeyword.TabIndex = 2;
            this.lblEnterKeyword.Text = "Enter a keyword or a phrase:";
            // 
            // txtKeyword
            // 
            this.txtKeyword.Location = new Point(110, 106);
            this.txtKeyword.Name = "txtKeyword";
            this.txtKeyword.Size = new Size(334, 20);
            this.txtKeyword.TabIndex = 3;
            // 
            // rbSearchFeed
            // 
            this.rbSearchFeed.AutoSize = true;
            this.rbSearchFeed.Checked = true;
            this.rbSearchFeed.Location = new Point(91, 67);
            this.rbSearchFeed.Name = "rbSearchFeed";
            this.rbSearchFeed.Size = new Size(189, 17);
            this.rbSearchFeed.TabIndex = 4;
            this.rbSearchFeed.TabStop = true;
            this.rbSearchFeed.Text = "I  want to create a keyword search";
            this.rbSearchFeed.UseVisualStyleBackColor = true;
            this.rbSearchFeed.CheckedChanged += new EventHandler(this.rbSearchFeed_CheckedChanged);
            // 
            // rbUrlSearch
            // 
            this.rbUrlSearch.AutoSize = true;
            this.rbUrlSearch.Location = new Point(91, 132);
            this.rbUrlSearch.Name = "rbUrlSearch";
            this.rbUrlSearch.Size = new Size(160, 17);
            this.rbUrlSearch.TabIndex = 7;
            this.rbUrlSearch.Text = "I  want to create a url search";
            this.rbUrlSearch.UseVisualStyleBackColor = true;
            this.rbUrlSearch.CheckedChanged += new EventHandler(this.rbSearchFeed_CheckedChanged);
            // 
            // txtUrl
            // 
            this.txtUrl.Enabled = false;
            this.txtUrl.Location = new Point(110, 171);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.Size = new Size(334, 20);
            this.txtUrl.TabIndex = 6;
            // 
            // lblEnterUrl
            // 
            this.lblEnterUrl.AutoSize = true;
            this.lblEnterUrl.Enabled = false;
            this.lblEnterUrl.Location = new Point(107, 154);
            this.lblEnterUrl.Name = "lblEnterUrl";
            this.lblEnterUrl.Size = new Size(58, 13);
            this.lblEnterUrl.TabIndex = 5;
            this.lblEnterUrl.Text = "Enter a url:";
            // 
            // wpAddSubscriptionNGSmartFeed
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.Controls.Add(this.rbUrlSearch);
            this.Controls.Add(this.txtUrl);
            this.Controls.Add(this.lblEnterUrl);
            this.Controls.Add(this.rbSearchFeed);
            this.Controls.Add(this.txtKeyword);
            this.Controls.Add(this.lblEnterKeyword);
            this.Name = "wpAddSubscriptionNGSmartFeed";
            this.Load += new EventHandler(this.wpAddSubscriptionNGSmartFeed_Load);
            this.Controls.SetChildIndex(this.titleLabel, 0);
            this.Controls.SetChildIndex(this.lblEnterKeyword, 0);
            this.Controls.SetChildIndex(this.watermarkPicture, 0);
            this.Controls.SetChildIndex(this.txtKeyword, 0);
            this.Controls.SetChildIndex(this.rbSearchFeed, 0);
            this.Controls.SetChildIndex(this.lblEnterUrl, 0);
            this.Controls.SetChildIndex(this.txtUrl, 0);
            this.Controls.SetChildIndex(this.rbUrlSearch, 0);
            ((ISupportInitialize)(this.watermarkPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
