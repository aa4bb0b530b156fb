using System.Collections.Generic;
using System.Windows.Forms;
using GarbeBex.WizardBase;
using Xunit;

namespace SelreLix.Tests.Wizard
{
	// The framework source is one file compiled into SelreLix and QuabeRex; QuabeRex's copy is
	// used here.
	public class WizardNavigationTests
	{
		class Page : WizardPage
		{
			public string Next = "";
			public List<string> Log;
			public Page(string name, List<string> log) { Name = name; Log = log; }
			protected override bool OnSetActive()
			{
				Log.Add(Name + (Visible ? " visible" : " hidden"));
				Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Next);
				return true;
			}
			protected override string OnWizardNext() { return Next; }
		}

		class TestWizard : WizardForm
		{
			public void ClickBack() { btnWizardBack.PerformClick(); }
			public void ClickNext() { btnWizardNext.PerformClick(); }
			public void ClickFinish() { SetWizardButtons(WizardButton.Finish); btnWizardFinish.PerformClick(); }
			public string Current { get { return CurrentPage.Name; } }
		}

		[Fact]
		public void NextByNameNullAndNeighbour_BackThroughHistory_FinishIsOK()
		{
			List<string> log = new List<string>();
			Page p1 = new Page("p1", log), p2 = new Page("p2", log), p3 = new Page("p3", log), p4 = new Page("p4", log);
			p1.Next = "p3";
			using (TestWizard wizard = new TestWizard())
			{
				wizard.Controls.AddRange(new Control[] { p1, p2, p3, p4 });
				wizard.Show();
				Assert.Equal("p1", wizard.Current);

				wizard.ClickNext();
				Assert.Equal("p3", wizard.Current);
				p3.Next = null;
				wizard.ClickNext();
				Assert.Equal("p3", wizard.Current);
				p3.Next = "";
				wizard.ClickNext();
				Assert.Equal("p4", wizard.Current);
				Assert.Equal("p3", wizard.GetPreviousPageName());

				wizard.ClickBack();
				Assert.Equal("p3", wizard.Current);
				wizard.ClickBack();
				Assert.Equal("p1", wizard.Current);
				Assert.Null(wizard.GetPreviousPageName());
				Assert.Equal(new[] { "p1 hidden", "p3 hidden", "p4 hidden", "p3 hidden", "p1 hidden" }, log.ToArray());

				wizard.ClickFinish();
				Assert.Equal(DialogResult.OK, wizard.DialogResult);
			}
		}
	}
}
