/*
 * First page of the advanced add-subscription wizard: it enables Back and Next when shown and, on
 * Next, names the page for whichever of the four radio options is checked.
 */
using System.Windows.Forms;
using SelreLix.WizardBase;

namespace SelreLix.WizardAddSubscriptions
{
    public partial class wpAddSubscriptionAdvancedStart : ExtWizardPage
    {
        public wpAddSubscriptionAdvancedStart()
        {
            InitializeComponent();
        }

        protected internal override bool OnSetActive()
        {
            if (!base.OnSetActive())
                return false;

            Wizard.SetWizardButtons(WizardBase.WizardButton.Back | WizardButton.Next);

            return true;
        }

        /// <summary>
        /// Returns null if no option is checked; the designer checks rbEnterAddress at start, so by
        /// default the address page follows.
        /// </summary>
        protected internal override string OnWizardNext()
        {
                string next = null;

                if (this.rbEnterAddress.Checked)
                    next = "wpAddSubscriptionEnterUrl";
                else if (this.rbImport.Checked)
                    next = "wpAddSubscriptionImportOpml";
                else if (this.rbNNTPFeed.Checked)
                    next = "wpAddSubscriptionNNTPServer";
                else if (this.rbNGSmartFeed.Checked)
                    next = "wpAddSubscriptionNGSmartFeed";

                return next;
            }
    }

}
