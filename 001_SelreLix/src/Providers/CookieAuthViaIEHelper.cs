using System;
using System.IO;
using System.Net;
using System.Threading;
using SHDocVw;

namespace SelreLix.Providers
{
	/// <summary>
	/// Signs in to another feed service through the browser and fetches a resource with the
	/// service's cookie. The user signs in in the shown browser; once it holds a cookie for the
	/// service's domain the browser is hidden and the resource is fetched. Events are raised off
	/// the UI thread.
	/// </summary>
	public class CookieAuthViaIEHelper
	{
		public delegate void ResourceRetrievalCompleteEvent(string serviceName, string content);
		public delegate void ResourceRetrieveFailedEvent();
		public delegate void IEStateChangeEvent(IE_STATES currentIEState);

		public enum IE_STATES { CREATING_IE, HIDING_IE, SHOWING_IE }

		public event ResourceRetrievalCompleteEvent OnResourceRetrievalComplete;
		public event ResourceRetrieveFailedEvent OnResourceRetrievalFailed;
		public event IEStateChangeEvent OnIEStateChange;

		private string serviceName;
		private string loginHost;
		private string resourceUrl;
		private string cookieDomain;
		private InternetExplorer ie;
		private bool finished = false;

		public CookieAuthViaIEHelper(string serviceName, string loginHost, string resourceUrl, string cookieDomain)
		{
			this.serviceName = serviceName;
			this.loginHost = loginHost;
			this.resourceUrl = resourceUrl;
			this.cookieDomain = cookieDomain;
		}

		public void RetrieveResource()
		{
			new Thread(new ThreadStart(StartBrowser)).Start();
		}

		private void StartBrowser()
		{
			try
			{
				SetState(IE_STATES.CREATING_IE);
				ie = new InternetExplorer();
				ie.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(ie_DocumentComplete);
				ie.OnQuit += new DWebBrowserEvents2_OnQuitEventHandler(ie_OnQuit);
				SetState(IE_STATES.SHOWING_IE);
				ie.Visible = true;
				ie.Navigate("https://" + loginHost);
			}
			catch (Exception ex)
			{
				SelreLix.Util.Logger.Error("CookieAuthViaIEHelper.StartBrowser: ", ex);
				Fail();
			}
		}

		private void ie_DocumentComplete(object pDisp, ref object URL)
		{
			string cookie = WinInet.InternetGetCookie("http://" + cookieDomain);
			if (finished || cookie == null || cookie.Length == 0)
				return;
			finished = true;

			ie.Visible = false;
			SetState(IE_STATES.HIDING_IE);
			string content;
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(resourceUrl);
				request.Headers.Add(HttpRequestHeader.Cookie, cookie);
				using (WebResponse response = request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
					content = reader.ReadToEnd();
			}
			catch (Exception ex)
			{
				SelreLix.Util.Logger.Error("CookieAuthViaIEHelper.ie_DocumentComplete: ", ex);
				ie.Quit();
				Fail();
				return;
			}
			ie.Quit();
			if (OnResourceRetrievalComplete != null)
				OnResourceRetrievalComplete(serviceName, content);
		}

		/// <summary>
		/// The user closed the browser before signing in.
		/// </summary>
		private void ie_OnQuit()
		{
			if (!finished)
			{
				finished = true;
				Fail();
			}
		}

		private void Fail()
		{
			if (OnResourceRetrievalFailed != null)
				OnResourceRetrievalFailed();
		}

		private void SetState(IE_STATES state)
		{
			if (OnIEStateChange != null)
				OnIEStateChange(state);
		}
	}
}
