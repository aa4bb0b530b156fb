using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Collections;
using System.Security;
using System.Security.Cryptography;

namespace ZenveVia
{
	/// <summary>
	/// Static helpers for the Atom 0.3 API: the service document, the categories document and
	/// posting an entry. Requests carry a WSSE UsernameToken or, without WSSE, Basic credentials.
	/// </summary>
	public class AtomAPI
	{
		public AtomAPI()
		{
		}

		/// <summary>
		/// Reads the service document at url; its service.* links that share a title make one blog.
		/// </summary>
		public static BlogInfo[] GetBlogs(string url, string username, string password, bool useWSSE)
		{
			XmlDocument retDoc = new XmlDocument();
			retDoc.LoadXml(SendAtomRequest("GET", url, username, password, useWSSE, null, null, null));
			ArrayList alBlogs = new ArrayList();
			Hashtable htBlogs = new Hashtable();
			foreach (XmlElement xeLink in retDoc.SelectNodes("//*[local-name()='link']"))
			{
				string title = xeLink.GetAttribute("title");
				string href = new Uri(new Uri(url), xeLink.GetAttribute("href")).ToString();
				BlogInfo bi = (BlogInfo)htBlogs[title];
				if (bi == null)
				{
					bi = new BlogInfo();
					bi.Name = title;
					htBlogs[title] = bi;
					alBlogs.Add(bi);
				}
				switch (xeLink.GetAttribute("rel"))
				{
					case "service.post":
						bi.PostUrl = href;
						break;
					case "service.feed":
						bi.FeedUrl = href;
						break;
					case "service.upload":
						bi.UploadUrl = href;
						break;
					case "service.categories":
						bi.CategoryUrl = href;
						break;
				}
			}
			return (BlogInfo[])alBlogs.ToArray(typeof(BlogInfo));
		}

		/// <summary>
		/// Returns the text of each dc:subject of the categories document at url.
		/// </summary>
		public static string[] GetCategories(string url, string username, string password, bool useWSSE, StringWriter swOutput)
		{
			XmlDocument retDoc = new XmlDocument();
			retDoc.LoadXml(SendAtomRequest("GET", url, username, password, useWSSE, null, null, swOutput));
			ArrayList alNames = new ArrayList();
			foreach (XmlNode xnSubject in retDoc.SelectNodes("//*[local-name()='subject']"))
				alNames.Add(xnSubject.InnerText);
			return (string[])alNames.ToArray(typeof(string));
		}

		/// <summary>
		/// Posts one entry to url (the blog's service.post link) and returns the id of the created entry.
		/// An unpublished entry is sent as a draft.
		/// </summary>
		public static string PostToWeblog(string url, string username, string password, string title, string[] categories, string body, bool publish, bool useWSSE, StringWriter swInput, StringWriter swOutput)
		{
			StringBuilder sbEntry = new StringBuilder();
			sbEntry.Append("<entry xmlns=\"http://purl.org/atom/ns#\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\">");
			sbEntry.Append("<title mode=\"escaped\" type=\"text/html\">" + SecurityElement.Escape(title) + "</title>");
			sbEntry.Append("<issued>" + DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'") + "</issued>");
			sbEntry.Append("<content mode=\"escaped\" type=\"text/html\">" + SecurityElement.Escape(body) + "</content>");
			if (categories != null)
				foreach (string category in categories)
					sbEntry.Append("<dc:subject>" + SecurityElement.Escape(category) + "</dc:subject>");
			sbEntry.Append("<draft xmlns=\"http://purl.org/atom-blog/ns#\">" + (publish ? "false" : "true") + "</draft>");
			sbEntry.Append("</entry>");
			XmlDocument retDoc = new XmlDocument();
			retDoc.LoadXml(SendAtomRequest("POST", url, username, password, useWSSE, sbEntry.ToString(), swInput, swOutput));
			XmlNode xnId = retDoc.SelectSingleNode("//*[local-name()='id']");
			return xnId == null ? "" : xnId.InnerText;
		}

		#region private methods
		/// <summary>
		/// Sends request (null for a GET) and returns the reply text; a 4xx/5xx reply throws WebException.
		/// </summary>
		private static string SendAtomRequest(string method, string url, string username, string password, bool useWSSE, string request, StringWriter swInput, StringWriter swOutput)
		{
			if (swInput != null && request != null)
				swInput.Write(request);
			HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
			httpRequest.Method = method;
			if (useWSSE)
			{
				httpRequest.Headers.Add("Authorization", "WSSE profile=\"UsernameToken\"");
				httpRequest.Headers.Add("X-WSSE", CreateWsseToken(username, password));
			}
			else
				httpRequest.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password)));
			if (request != null)
			{
				httpRequest.ContentType = "application/atom+xml";
				StreamWriter swStream = new StreamWriter(httpRequest.GetRequestStream());
				swStream.Write(request);
				swStream.Close();
			}
			HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
			StreamReader respStream = new StreamReader(httpResponse.GetResponseStream());
			string ret = respStream.ReadToEnd();
			respStream.Close();
			if (swOutput != null)
				swOutput.Write(ret);
			return ret;
		}

		/// <summary>
		/// PasswordDigest = Base64(SHA1(nonce + created + password)).
		/// </summary>
		private static string CreateWsseToken(string username, string password)
		{
			byte[] nonce = new byte[16];
			new RNGCryptoServiceProvider().GetBytes(nonce);
			string created = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
			byte[] rest = Encoding.UTF8.GetBytes(created + password);
			byte[] digestInput = new byte[nonce.Length + rest.Length];
			nonce.CopyTo(digestInput, 0);
			rest.CopyTo(digestInput, nonce.Length);
			string digest = Convert.ToBase64String(SHA1.Create().ComputeHash(digestInput));
			return "UsernameToken Username=\"" + username + "\", PasswordDigest=\"" + digest + "\", Nonce=\"" + Convert.ToBase64String(nonce) + "\", Created=\"" + created + "\"";
		}
		#endregion
	}

	/// <summary>
	/// One blog of an Atom service document; fields start as "".
	/// </summary>
	public class BlogInfo
	{
		private string sName = "";
		private string sPostUrl = "";
		private string sFeedUrl = "";
		private string sUploadUrl = "";
		private string sCategoryUrl = "";

		public BlogInfo()
		{
		}

		public string Name {get{return sName;} set{sName = value;}}
		public string PostUrl {get{return sPostUrl;} set{sPostUrl = value;}}
		public string FeedUrl {get{return sFeedUrl;} set{sFeedUrl = value;}}
		public string UploadUrl {get{return sUploadUrl;} set{sUploadUrl = value;}}
		public string CategoryUrl {get{return sCategoryUrl;} set{sCategoryUrl = value;}}
	}
}
