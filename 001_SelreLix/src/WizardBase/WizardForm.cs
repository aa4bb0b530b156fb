using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

// One source for both assemblies (see WizardPage.cs).
#if QUABEREX
namespace GarbeBex.WizardBase
#else
namespace SelreLix.WizardBase
#endif
{
	/// <summary>
	/// Wizard host: every WizardPage added to Controls is a page, in the order added. Pages are
	/// picked by the name OnWizardNext/OnWizardBack return; Back follows the pages visited.
	/// </summary>
	public class WizardForm : Form
	{
		protected Button btnWizardBack;
		protected Button btnWizardNext;
		protected Button btnWizardFinish;
		protected Button btnWizardCancel;
		protected Label separator;

		private ArrayList pages = new ArrayList();
		private Stack history = new Stack();
		private WizardPage currentPage = null;

		public WizardForm()
		{
			btnWizardBack = NewButton("< &Back", new EventHandler(OnClickBack));
			btnWizardNext = NewButton("&Next >", new EventHandler(OnClickNext));
			btnWizardFinish = NewButton("&Finish", new EventHandler(OnClickFinish));
			btnWizardCancel = NewButton("Cancel", new EventHandler(OnClickCancel));
			btnWizardFinish.Visible = false;
			separator = new Label();
			separator.Name = "separator";
			separator.BorderStyle = BorderStyle.Fixed3D;
			separator.Height = 2;
			this.CancelButton = btnWizardCancel;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Controls.AddRange(new Control[] { btnWizardBack, btnWizardNext, btnWizardFinish, btnWizardCancel, separator });
		}

		private Button NewButton(string text, EventHandler click)
		{
			Button b = new Button();
			b.Name = "btnWizard" + text.Replace("&", "").Replace("<", "").Replace(">", "").Trim();
			b.Text = text;
			b.Size = new Size(75, 23);
			b.Click += click;
			return b;
		}

		public WizardPage CurrentPage
		{
			get { return currentPage; }
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			WizardPage page = e.Control as WizardPage;
			if (page != null && !pages.Contains(page))
			{
				pages.Add(page);
				page.Visible = false;
				PlacePage(page);
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			// The buttons sit from the bottom right corner, so any ClientSize works.
			int y = ClientSize.Height - 31;
			int x = ClientSize.Width - 11 - 75;
			btnWizardCancel.Location = new Point(x, y);
			x -= 75 + 11;
			btnWizardFinish.Location = new Point(x, y);
			btnWizardNext.Location = new Point(x, y);
			btnWizardBack.Location = new Point(x - 75, y);
			separator.SetBounds(0, y - 9, ClientSize.Width, 2);
			foreach (WizardPage page in pages)
				PlacePage(page);
			base.OnLayout(levent);
		}

		private void PlacePage(WizardPage page)
		{
			page.SetBounds(0, 0, ClientSize.Width, ClientSize.Height - 40);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (currentPage == null && pages.Count > 0)
				ShowPage((WizardPage)pages[0]);
		}

		public void SetWizardButtons(WizardButton buttons)
		{
			btnWizardBack.Enabled = (buttons & WizardButton.Back) != 0;
			btnWizardNext.Enabled = (buttons & WizardButton.Next) != 0;
			bool finish = (buttons & (WizardButton.Finish | WizardButton.DisabledFinish)) != 0;
			btnWizardFinish.Visible = finish;
			btnWizardFinish.Enabled = (buttons & WizardButton.Finish) != 0;
			btnWizardNext.Visible = !finish;
			btnWizardCancel.Enabled = (buttons & WizardButton.DisabledCancel) == 0;
			this.AcceptButton = finish ? btnWizardFinish : btnWizardNext;
		}

		/// <summary>
		/// Runs the current page's OnWizardNext and moves as it says; pages call it after
		/// background work.
		/// </summary>
		public void OnClickNext(object sender, EventArgs e)
		{
			if (currentPage == null)
				return;
			string next = currentPage.OnWizardNext();
			if (next == null)
				return;
			if (next.Length == 0)
			{
				int index = pages.IndexOf(currentPage) + 1;
				if (index >= pages.Count)
					return;
				next = ((WizardPage)pages[index]).Name;
			}
			ActivatePage(next);
		}

		private void OnClickBack(object sender, EventArgs e)
		{
			if (currentPage == null)
				return;
			string back = currentPage.OnWizardBack();
			if (back == null)
				return;
			if (back.Length == 0)
			{
				back = GetPreviousPageName();
				if (back == null)
				{
					int index = pages.IndexOf(currentPage) - 1;
					if (index < 0)
						return;
					back = ((WizardPage)pages[index]).Name;
				}
			}
			ActivatePage(back);
		}

		private void OnClickFinish(object sender, EventArgs e)
		{
			if (currentPage != null && !currentPage.OnWizardFinish())
				return;
			this.DialogResult = DialogResult.OK;
			if (!this.Modal)
				this.Close();
		}

		private void OnClickCancel(object sender, EventArgs e)
		{
			if (!OnWizardCancel())
				return;
			this.DialogResult = DialogResult.Cancel;
			if (!this.Modal)
				this.Close();
		}

		/// <summary>
		/// Called on Cancel; false keeps the wizard open.
		/// </summary>
		protected virtual bool OnWizardCancel()
		{
			return true;
		}

		/// <summary>
		/// The page shown before the current one, or null at the first page.
		/// </summary>
		public string GetPreviousPageName()
		{
			return history.Count > 0 ? ((WizardPage)history.Peek()).Name : null;
		}

		/// <summary>
		/// Shows the page of that name. A page already in the history is gone back to (the history
		/// is unwound to it); any other page is a step forward.
		/// </summary>
		public bool ActivatePage(string pageName)
		{
			WizardPage page = null;
			foreach (WizardPage p in pages)
			{
				if (p.Name == pageName)
				{
					page = p;
					break;
				}
			}
			if (page == null || page == currentPage)
				return false;
			WizardPage from = currentPage;
			object[] saved = history.ToArray();
			if (history.Contains(page))
			{
				while (history.Pop() != page) ;
			}
			else if (from != null)
				history.Push(from);
			if (!ShowPage(page))
			{
				history.Clear();
				for (int i = saved.Length - 1; i >= 0; i--)
					history.Push(saved[i]);
				return false;
			}
			return true;
		}

		private bool ShowPage(WizardPage page)
		{
			// OnSetActive runs before the page becomes visible, so its Load handler sees what
			// OnSetActive set up.
			WizardPage from = currentPage;
			currentPage = page;
			if (!page.OnSetActive())
			{
				currentPage = from;
				return false;
			}
			page.Visible = true;
			page.BringToFront();
			if (from != null)
				from.Visible = false;
			return true;
		}
	}
}
