/*
 * Holds one clipped post's record: the post's two identifiers, its folder's two identifiers, a
 * numeric state and a last-modified time, as mutable public fields.
 */
using System;

namespace SelreLix.Aggregator
{
	public class ClipPostInfo
	{
		public string postID;
		public string postEID;
		public string folderID;
		public string folderEID;
		public int state;

		public DateTime lastModified;

		public ClipPostInfo(string PostID, string PostEID, string FolderID, string FolderEID, DateTime LastModified, int State)
		{
		    this.postID = PostID;
		    this.postEID = PostEID;
		    this.folderID = FolderID;
		    this.folderEID = FolderEID;
		    this.state = State;
			this.lastModified = LastModified;
		}	
	}
}
