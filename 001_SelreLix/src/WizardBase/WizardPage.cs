using System.Windows.Forms;

// One source for both assemblies: pages override protected internal members, which only works
// inside the assembly that declares them. QuabeRex compiles it with QUABEREX defined.
#if QUABEREX
namespace GarbeBex.WizardBase
#else
namespace SelreLix.WizardBase
#endif
{
	/// <summary>
	/// A page of a WizardForm; the form finds it by its Name.
	/// </summary>
#if QUABEREX
	public class WizardPage : UserControl
#else
	public class WizardPage : SelreLix.GlobalizedUserControl
#endif
	{
		public WizardPage()
		{
		}

		public WizardForm Wizard
		{
			get { return (WizardForm)this.Parent; }
		}

		/// <summary>
		/// Called before the page is shown; false keeps the current page.
		/// </summary>
		protected internal virtual bool OnSetActive()
		{
			return true;
		}

		/// <summary>
		/// null stays on this page, "" goes to the next page in order, a name goes to that page.
		/// </summary>
		protected internal virtual string OnWizardNext()
		{
			return "";
		}

		/// <summary>
		/// null stays on this page, "" goes to the page visited before, a name goes to that page.
		/// </summary>
		protected internal virtual string OnWizardBack()
		{
			return "";
		}

		/// <summary>
		/// Called on Finish; false keeps the wizard open.
		/// </summary>
		protected internal virtual bool OnWizardFinish()
		{
			return true;
		}
	}
}
