/*
 * Edits the global default subscription settings held in ConfigInfo. The Load handler copies each
 * stored setting into its control, records the resulting control values in the private fields, and
 * then runs both CheckedChanged handlers so the dependent controls start with the right enabled
 * state. When OK is clicked, the controls are compared with those recorded values. Only if
 * something differs are all values written back to ConfigInfo and HasChanged set, so a caller can
 * read HasChanged after the dialog closes to learn whether anything was saved.
 */
using System;
using System.Windows.Forms;

namespace SelreLix.Dialogs.SubscriptionSettings {
	public partial class DialogSubscriptionSettingsGeneral : GlobalizedForm {

        /// <summary>
        /// Stays false unless OK finds a difference from the values recorded in Load; Cancel leaves
        /// it false.
        /// </summary>
        private bool hasChanged;
        /// <summary>
        /// Control values as they stood at the end of Load, which btnOk_Click compares against to
        /// detect edits.
        /// </summary>
        private bool displayWebpage;
        private bool includeInNewspage;
        private bool overrideInterval;
        private bool sync;
        private bool treatModifiedAsNew;
        private bool collectAttentionData;

        private decimal updateInterval;

		public DialogSubscriptionSettingsGeneral() {
			InitializeComponent();
		}

        private void DialogSubscriptionSettingsGeneral_Load(object sender, EventArgs e) {

            this.chkDisplayWebpage.Checked              = ConfigInfo.GlobalSubRetrieveWebPage;
            this.chkIncludeInNewsPage.Checked           = ConfigInfo.GlobalSubIncludeInNewsPage;
            this.chkOverrideInterval.Checked            = ConfigInfo.GlobalSubOverrideRetrieval;
            this.chkSynchronize.Checked                 = ConfigInfo.GlobalSubNGOSSync;
            this.chkTreatModifiedAsNew.Checked          = ConfigInfo.GlobalSubTreatModAsNew;
            // The stored interval must fall within the control's 5 to 500 range, since
            // NumericUpDown throws ArgumentOutOfRangeException for a value outside Minimum and
            // Maximum.
            this.numUpdateInterval.Value                = ConfigInfo.GlobalSubOverridInterval;
            this.chkCollectAttentionData.Checked        = ConfigInfo.GlobalSubCollectAttention;

            // If NGES and feeds are only sync, force the user to the online setting.
            if(ConfigInfo.InstallationType == InstallType.NGES && !ConfigInfo.AllowNonSyncFeeds){
                // The values are recorded after this, so a forced tick counts as the starting
                // state and does not by itself register as a change on OK.
                this.chkSynchronize.Checked          = true;
                this.chkSynchronize.Enabled          = false;
            }

            this.hasChanged                             = false;
            this.displayWebpage                         = this.chkDisplayWebpage.Checked;
            this.includeInNewspage                      = this.chkIncludeInNewsPage.Checked;
            this.overrideInterval                       = this.chkOverrideInterval.Checked;
            this.sync                                   = this.chkSynchronize.Checked;
            this.treatModifiedAsNew                     = this.chkTreatModifiedAsNew.Checked;
            this.updateInterval                         = this.numUpdateInterval.Value;
            this.collectAttentionData                   = this.chkCollectAttentionData.Checked;

            // CheckedChanged fires only when Checked actually changes, so a stored false on an
            // unticked box never triggers it; calling the handlers directly sets the enabled
            // states either way. Both handlers ignore their arguments, so null is fine.
            this.chkSynchronize_CheckedChanged(null, null);
            this.chkOverrideInterval_CheckedChanged(null, null);
        }

        private void chkSynchronize_CheckedChanged(object sender, EventArgs e) {
            this.chkTreatModifiedAsNew.Enabled = !this.chkSynchronize.Checked;
        }

        private void chkOverrideInterval_CheckedChanged(object sender, EventArgs e) {
            this.numUpdateInterval.Enabled = this.chkOverrideInterval.Checked;
            this.lblMinutes.Enabled = this.chkOverrideInterval.Checked;
        }

        public bool HasChanged {
            get { return this.hasChanged; }
        }

        private void btnOk_Click(object sender, EventArgs e){
            if (this.displayWebpage != this.chkDisplayWebpage.Checked ||
                this.includeInNewspage != this.chkIncludeInNewsPage.Checked ||
                this.overrideInterval != this.chkOverrideInterval.Checked ||
                this.sync != this.chkSynchronize.Checked ||
                this.treatModifiedAsNew != this.chkTreatModifiedAsNew.Checked ||
                this.updateInterval != this.numUpdateInterval.Value ||
                this.collectAttentionData != this.chkCollectAttentionData.Checked) {

                this.hasChanged = true;

                ConfigInfo.GlobalSubRetrieveWebPage     = this.chkDisplayWebpage.Checked;
                ConfigInfo.GlobalSubIncludeInNewsPage   = this.chkIncludeInNewsPage.Checked;
                ConfigInfo.GlobalSubOverrideRetrieval   = this.chkOverrideInterval.Checked;
                ConfigInfo.GlobalSubNGOSSync            = this.chkSynchronize.Checked;
                // A ticked box that is disabled because sync is on is saved as false; for example,
                // sync ticked with treat-modified ticked stores false.
                ConfigInfo.GlobalSubTreatModAsNew       = this.chkTreatModifiedAsNew.Checked && this.chkTreatModifiedAsNew.Enabled;
                // The control shows whole numbers only, so the value is rounded to whole minutes.
                ConfigInfo.GlobalSubOverridInterval     = (int)Math.Round(this.numUpdateInterval.Value);
                ConfigInfo.GlobalSubCollectAttention    = this.chkCollectAttentionData.Checked;
            }
        }
	}
}
