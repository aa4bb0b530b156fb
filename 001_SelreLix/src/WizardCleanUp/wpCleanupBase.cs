namespace SelreLix.WizardCleanUp
{
	/// <summary>
	/// Page of the cleanup wizard; the options are shared by all its pages through the form.
	/// </summary>
	public class wpCleanupBase : SelreLix.WizardBase.ExtWizardPage
	{
		protected CleanupOptionsObj CleanupOptions
		{
			get { return ((WizardFormCleanUp)this.Wizard).CleanupOptions; }
		}
	}
}
