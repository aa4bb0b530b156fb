// Stands in for Internet Explorer as a program drives it (the SHDocVw automation object) and for
// the cookie store it shares with WinInet. There is no browser here: Navigate fetches the page
// over HTTP on a worker thread, keeping the cookies it is given, then raises DocumentComplete.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace SHDocVw
{
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object pDisp, ref object URL);
	public delegate void DWebBrowserEvents2_OnQuitEventHandler();

	public class InternetExplorer
	{
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
		public event DWebBrowserEvents2_OnQuitEventHandler OnQuit;

		public bool Visible;
		public string LocationURL = "";
		public string DocumentText = "";

		public void Navigate(string url)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
					request.CookieContainer = WinInet.Cookies;
					using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
					using (StreamReader reader = new StreamReader(response.GetResponseStream()))
					{
						DocumentText = reader.ReadToEnd();
						LocationURL = response.ResponseUri.ToString();
					}
				}
				catch (WebException)
				{
					// Like a browser, a failed page still completes, showing nothing.
					DocumentText = "";
					LocationURL = url;
				}
				object location = LocationURL;
				if (DocumentComplete != null)
					DocumentComplete(this, ref location);
			});
		}

		public void Quit()
		{
			if (OnQuit != null)
				OnQuit();
		}
	}

	public static class WinInet
	{
		internal static CookieContainer Cookies = new CookieContainer();

		/// <summary>
		/// The cookies the browser holds for that address, as a Cookie header value.
		/// </summary>
		public static string InternetGetCookie(string url)
		{
			return Cookies.GetCookieHeader(new Uri(url));
		}
	}
}
