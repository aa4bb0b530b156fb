using System;
using System.Xml;

namespace NGExtension
{
	/// <summary>
	/// The contract of an extension registered under Extensions in the settings. It sees every
	/// item of a retrieval before it becomes a post (and may stop it), then the post made of it.
	/// </summary>
	public interface IGarbeBexExtension
	{
		void BeginRetrieve();

		/// <summary>Returns an object that is handed back to PostProcessItem for the same item.</summary>
		object PreProcessItem(PostInfo postInfo, XmlNode originalItem, out bool createPost);

		void PostProcessItem(object refObject, object postItem, object appObj);

		void EndRetrieve();
	}

	/// <summary>
	/// What an extension learns of an item before it is filed.
	/// </summary>
	public class PostInfo
	{
		public string Title;
		public string Description;
		public string FeedName;
		public DateTime pubDate;
		public string Author;
		public string Categories;
		public string FromAddr;
		public string PostLink;
	}
}
