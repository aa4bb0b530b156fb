namespace SelreLix.WizardWelcome
{
	/// <summary>
	/// Page of the welcome wizard; the options are shared by all its pages through the form.
	/// </summary>
	public class wpWelcomeBase : SelreLix.WizardBase.ExtWizardPage
	{
		protected WelcomeWizardOptions WelcomeOptions
		{
			get { return ((WizardFormWelcome)this.Wizard).welcomeWizardOptions; }
		}
	}
}
