using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using GarbeBex.Syndication;

namespace SelreLix.Aggregator
{
	/// <summary>
	/// A feed fetched over HTTP through the HTTP cache. It keeps the MD5 signatures (title, link,
	/// description) and GUID signatures of the items last seen, saved as ng:md5Sigs/ng:guidSigs,
	/// and an item is new when its signature is not among them (the GUID when UseGuid is set).
	/// </summary>
	public class RSSSubscription : Subscription
	{
		private ArrayList md5Sigs_ = new ArrayList();
		private ArrayList guidSigs_ = new ArrayList();
		private ArrayList newMd5Sigs_ = new ArrayList();
		private ArrayList newGuidSigs_ = new ArrayList();
		private bool isRedirected_;
		private string redirectURL_ = "";

		public RSSSubscription()
		{
		}

		public RSSSubscription(String uri, CredentialMode credentialMode, String username, String password, String domain)
			: base(uri, credentialMode, username, password, domain)
		{
		}

		/// <summary>
		/// Set when the last fetch met a permanent redirect; RedirectURL is its target.
		/// </summary>
		public bool IsRedirected
		{
			get { return isRedirected_; }
		}

		public string RedirectURL
		{
			get { return redirectURL_; }
		}

		/// <summary>
		/// Null with Succeeded when the cache says not modified; a 410 sets Gone and returns null;
		/// any other failure sets Failed with the message and is rethrown.
		/// </summary>
		protected override Stream Go(bool addToCache, bool forceDownload)
		{
			string newPermUrl, redirectingServer;
			Stream stream = null;
			isRedirected_ = false;
			redirectURL_ = "";
			SetStatus(State.Working);
			try
			{
				HttpCacheManager.Download(new HttpCacheManager.CreateRequestDelegate(AggregatorRequest.CreateRequest),
					SyncUrl, GetCredentials(), addToCache, forceDownload, out newPermUrl, out redirectingServer, out stream);
				if (newPermUrl.Length > 0)
				{
					isRedirected_ = true;
					redirectURL_ = newPermUrl;
				}
				SetErrorMessage("");
				SetStatus(State.Succeeded);
				return stream;
			}
			catch (WebException e)
			{
				HttpWebResponse res = e.Response as HttpWebResponse;
				SetErrorMessage(e.Message);
				if (res != null && res.StatusCode == HttpStatusCode.Gone)
				{
					SetStatus(State.Gone);
					return null;
				}
				SetStatus(State.Failed);
				throw;
			}
			catch (Exception e)
			{
				SetErrorMessage(e.Message);
				SetStatus(State.Failed);
				throw;
			}
		}

		private static string Sig(string s)
		{
			using (MD5 md5 = MD5.Create())
				return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(s == null ? "" : s)));
		}

		protected override void PrepareParse(bool checkMD5)
		{
			ClearTmpData();
			newMd5Sigs_.Clear();
			newGuidSigs_.Clear();
		}

		protected override bool IsItemNew(RssItemInfo item)
		{
			string md5 = Sig(item.Title + item.Link + item.Description);
			string guid = item.Guid.Length > 0 ? Sig(item.Guid) : "";
			tmpMD5Sigs_.Add(md5);
			if (guid.Length > 0)
				tmpGuidSigs_.Add(guid);
			if (UseGuid && guid.Length > 0)
				return !guidSigs_.Contains(guid);
			return !md5Sigs_.Contains(md5);
		}

		/// <summary>
		/// The signatures of the items now in the feed replace the old ones; those not seen
		/// before are kept apart so RemoveNewMd5Guids can forget them when filing fails.
		/// </summary>
		protected override void FinishParse(bool checkMD5, int numItemsInFeed)
		{
			if (!checkMD5 || (tmpMD5Sigs_.Count == 0 && numItemsInFeed > 0))
				return;
			foreach (string s in tmpMD5Sigs_)
				if (!md5Sigs_.Contains(s))
					newMd5Sigs_.Add(s);
			foreach (string s in tmpGuidSigs_)
				if (!guidSigs_.Contains(s))
					newGuidSigs_.Add(s);
			md5Sigs_ = new ArrayList(tmpMD5Sigs_);
			guidSigs_ = new ArrayList(tmpGuidSigs_);
		}

		public override void RemoveNewMd5Guids()
		{
			foreach (string s in newMd5Sigs_)
				md5Sigs_.Remove(s);
			foreach (string s in newGuidSigs_)
				guidSigs_.Remove(s);
			newMd5Sigs_.Clear();
			newGuidSigs_.Clear();
		}

		public override void ClearTmpData()
		{
			tmpMD5Sigs_.Clear();
			tmpGuidSigs_.Clear();
		}

		protected override void HandleAttribute(XmlReader reader, bool readLastReadInfo)
		{
			if (!readLastReadInfo || reader.NamespaceURI != NG_OPML_URL)
				return;
			if (reader.LocalName == "md5Sigs")
				md5Sigs_ = new ArrayList(reader.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			else if (reader.LocalName == "guidSigs")
				guidSigs_ = new ArrayList(reader.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		}

		protected override void WriteOPMLAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("md5Sigs", NG_OPML_URL, String.Join(" ", (string[])md5Sigs_.ToArray(typeof(string))));
			writer.WriteAttributeString("guidSigs", NG_OPML_URL, String.Join(" ", (string[])guidSigs_.ToArray(typeof(string))));
		}

		protected override void AppendOPMLAttributes(XmlNode n)
		{
		}
	}
}
