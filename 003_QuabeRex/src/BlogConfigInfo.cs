using System;

namespace QuabeRex
{
	/// <summary>
	/// One configured blog: where and how to post, and its categories. Strings are never null.
	/// </summary>
	public class BlogConfigInfo
	{
		public BlogConfigInfo()
		{
		}

		public string BlogAlias { get; set; } = "";
		public string BlogName { get; set; } = "";
		public string Url { get; set; } = "";
		public string PostingUrl { get; set; } = "";
		public string FeedUrl { get; set; } = "";
		public string UploadUrl { get; set; } = "";
		public string CategoryUrl { get; set; } = "";
		public string BlogID { get; set; } = "";
		public string Username { get; set; } = "";
		public string Password { get; set; } = "";
		public string CategoryPrefix { get; set; } = "";
		public string LogFile { get; set; } = "";
		public BlogTypeEnum BlogType { get; set; }
		public PublishTypeEnum PublishByDefault { get; set; }
		public bool PostByDefault { get; set; }
		public bool EnableLogging { get; set; }
		public bool AlwaysAppendLog { get; set; }
		public CategoryInfo[] Categories { get; set; }

		public bool CategoryExists(string name)
		{
			if (Categories != null)
				foreach (CategoryInfo c in Categories)
					if (c.CategoryName == name)
						return true;
			return false;
		}

		public bool HasCategoriesInMasterList()
		{
			if (Categories != null)
				foreach (CategoryInfo c in Categories)
					if (c.InMasterList)
						return true;
			return false;
		}

		/// <summary>
		/// A category of the blog; InMasterList says whether it is in Outlook's master category list.
		/// </summary>
		public class CategoryInfo
		{
			public CategoryInfo()
			{
			}

			public CategoryInfo(string name, bool inMasterList)
			{
				CategoryName = name;
				InMasterList = inMasterList;
			}

			public string CategoryName { get; set; } = "";
			public bool InMasterList { get; set; }
		}
	}
}
