/*
 * Holds one post's sync state, flags, lock, publish date, folder, content hashes and user actions,
 * and sorts such records by publish date with a nested comparer.
 */
using System;
using System.Collections;

namespace SelreLix.Aggregator
{

	public class PostSyncRecord
	{
		// post sync fields
		public string postId;
		public int state;
		public int flagState;
		public DateTime lastUpdated;
		public string entryId;
		public bool locked;

		public DateTime publishDate;
		public string folderEntryId;

		public string guidHash;
		public string titleHash;
		public string linkHash;
		public string descriptionHash;
		public string feedXmlUrlHash;

		public string userActions;

		public PostSyncRecord (string postId, int state, int flagState, DateTime pubDate, DateTime lastUpdated, string entryId, bool locked, string folderEID, string guidHash, string titleHash, string linkHash, string descriptionHash, string feedXmlUrlHash, string userActions)
		{
			this.postId = postId;
			this.state = state;
			this.flagState = flagState;
			this.lastUpdated = lastUpdated;
			this.entryId = entryId;
			this.locked = locked;

			this.publishDate = pubDate;
			this.folderEntryId = folderEID;

			this.guidHash = guidHash;
			this.titleHash = titleHash;
			this.linkHash = linkHash;
			this.descriptionHash = descriptionHash;
			this.feedXmlUrlHash = feedXmlUrlHash;

			this.userActions = userActions;
		}

		/// <summary>
		/// Orders records by publish date, oldest first, and breaks ties by postId read as a
		/// number, so "9" sorts before "10".
		/// </summary>
		public class PublishDateComparer : IComparer 
		{
			#region IComparer Members

			public int Compare(object x, object y)
			{
				PostSyncRecord rx = x as PostSyncRecord;
				PostSyncRecord ry = y as PostSyncRecord;

				// An earlier publishDate sorts first; only an exact tie falls through to the
				// postId comparison.
				int result = rx.publishDate.CompareTo(ry.publishDate);
				if (result == 0)
				{
					// datetime is precise to the second so if our items were
					// posted at the same time, we have to use postId to distinguish
					try { result = long.Parse(rx.postId).CompareTo(long.Parse(ry.postId)); } catch {}
				}

				// If either postId fails to parse as a long, the exception is swallowed and result
				// stays 0, so the two records count as equal.
				return result;
			}

			#endregion
		}
	}
}
