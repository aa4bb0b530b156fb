using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using SelreLix.UtilOpml;

namespace SelreLix.Providers
{
	/// <summary>
	/// Gets subscription lists (OPML) from another feed service, a file or address, or the starter
	/// set shipped with the program.
	/// </summary>
	public class OtherServiceOpmlHelper
	{
		private static readonly string BloglinesListUrl = "http://rpc.bloglines.com/listsubs";

		public OtherServiceOpmlHelper()
		{
		}

		/// <summary>
		/// Asks for the Bloglines account and fetches its list; null when the user cancels. A reply
		/// that is not OPML throws, as a failed download does.
		/// </summary>
		public XmlDocument GetBloglineSubs(string prompt, string userLabel, string pwdLabel)
		{
			string user, password;
			if (!AskCredentials(prompt, userLabel, pwdLabel, out user, out password))
				return null;

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BloglinesListUrl);
			request.Credentials = new NetworkCredential(user, password);
			request.PreAuthenticate = true;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			using (WebResponse response = request.GetResponse())
				doc.Load(response.GetResponseStream());
			// A reply that is not OPML (a sign-in or error page) is no subscription list.
			if (!OpmlValidator.IsOpml(doc.OuterXml))
				throw new XmlException("Not an OPML list: " + BloglinesListUrl);
			return doc;
		}

		public XmlDocument GetUrlSubs(string fileOrUrl)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(fileOrUrl);
			return doc;
		}

		public XmlDocument GetDefaultSubs()
		{
			return GetUrlSubs(ConfigInfo.InstallPath + @"\Data\DefaultSubscriptions.opml");
		}

		private static bool AskCredentials(string prompt, string userLabel, string pwdLabel, out string user, out string password)
		{
			Form dlg = new Form();
			dlg.Text = "Bloglines";
			dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
			dlg.StartPosition = FormStartPosition.CenterParent;
			dlg.MinimizeBox = dlg.MaximizeBox = false;
			dlg.ClientSize = new Size(320, 130);
			Label lblPrompt = new Label();
			lblPrompt.Text = prompt;
			lblPrompt.SetBounds(10, 8, 300, 30);
			Label lblUser = new Label();
			lblUser.Text = userLabel;
			lblUser.SetBounds(10, 44, 100, 20);
			TextBox txtUser = new TextBox();
			txtUser.SetBounds(115, 41, 195, 20);
			Label lblPwd = new Label();
			lblPwd.Text = pwdLabel;
			lblPwd.SetBounds(10, 70, 100, 20);
			TextBox txtPwd = new TextBox();
			txtPwd.PasswordChar = '*';
			txtPwd.SetBounds(115, 67, 195, 20);
			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.SetBounds(154, 98, 75, 23);
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(235, 98, 75, 23);
			dlg.AcceptButton = btnOK;
			dlg.CancelButton = btnCancel;
			dlg.Controls.AddRange(new Control[] { lblPrompt, lblUser, txtUser, lblPwd, txtPwd, btnOK, btnCancel });
			bool ok = dlg.ShowDialog() == DialogResult.OK;
			user = txtUser.Text;
			password = txtPwd.Text;
			dlg.Dispose();
			return ok;
		}
	}
}
