using System;
using System.Collections;

namespace SelreLix
{
	/// <summary>
	/// Summary description for ArticleInfo.
	/// </summary>
	public class ArticleInfo
	{
		public string Subject;
		public string FolderPath;
		public string FeedName;
		public DateTime PublishDateTime;
		public string EntryId;
		public string StoreId;
		public string Excerpt;
		public string Link;
		public string Author;

        public ArticleInfo( string subject, string folderPath, string feedName, DateTime publishDateTime, string entryId, string storeId, string excerpt, string link, string author )
		{
			this.Subject = subject;
			this.FolderPath = folderPath;
			this.FeedName = feedName;
			this.PublishDateTime = publishDateTime;
			this.EntryId = entryId;
			this.StoreId = storeId;
            this.Excerpt = excerpt;
			this.Link = link;
			this.Author = author;
		}
	}

	/// <summary>
	/// Orders articles by publish time, oldest first. Both arguments must be ArticleInfo; anything
	/// else throws InvalidCastException, and a null argument throws NullReferenceException.
	/// </summary>
	public class ArticleInfoComparer : IComparer
	{
		public int Compare( object x, object y )
		{
			ArticleInfo _x = (ArticleInfo) x;
			ArticleInfo _y = (ArticleInfo) y;
			// Ties on PublishDateTime return zero, so equal-time articles keep no guaranteed order
			// under an unstable sort.
			return _x.PublishDateTime.CompareTo(_y.PublishDateTime);
		}
	}
}
