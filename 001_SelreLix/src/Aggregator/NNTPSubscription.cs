using System;
using System.IO;
using System.Xml;

namespace SelreLix.Aggregator
{
	/// <summary>
	/// A newsgroup (news:// or nntp://server/group) fetched through NntpManager; only articles
	/// after the last article number (ng:lastArticleId) are downloaded.
	/// </summary>
	public class NNTPSubscription : Subscription
	{
		private int mostRecentId_ = -1;
		private int previousId_ = -1;

		public NNTPSubscription(String uri, CredentialMode credentialMode, String username, String password, String domain)
			: base(uri, credentialMode, username, password, domain)
		{
			IsPrivate = true;
		}

		protected override Stream Go(bool addToCache, bool forceDownload)
		{
			Stream stream;
			int id = forceDownload ? -1 : mostRecentId_;
			previousId_ = mostRecentId_;
			SetStatus(State.Working);
			try
			{
				NntpManager.Download(url, UserName, Password, DownloadAttachments, ref id, out stream);
			}
			catch (Exception e)
			{
				SetErrorMessage(e.Message);
				SetStatus(State.Failed);
				throw;
			}
			if (id > mostRecentId_)
				mostRecentId_ = id;
			SetErrorMessage("");
			SetStatus(State.Succeeded);
			return stream;
		}

		/// <summary>
		/// Filing failed: the articles of the last fetch are fetched again next time.
		/// </summary>
		public override void RemoveNewMd5Guids()
		{
			mostRecentId_ = previousId_;
		}

		protected override void HandleAttribute(XmlReader reader, bool readLastReadInfo)
		{
			if (readLastReadInfo && reader.NamespaceURI == NG_OPML_URL && reader.LocalName == "lastArticleId")
				int.TryParse(reader.Value, out mostRecentId_);
		}

		protected override void WriteOPMLAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("lastArticleId", NG_OPML_URL, mostRecentId_.ToString());
		}

		protected override void AppendOPMLAttributes(XmlNode n)
		{
			n.Attributes.Append(NewAttribute(n.OwnerDocument, "lastArticleId", NG_OPML_URL, mostRecentId_.ToString()));
		}
	}
}
