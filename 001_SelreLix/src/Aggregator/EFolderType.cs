namespace SelreLix.Aggregator
{
	/// <summary>
	/// Folder types of the sync store and the online service (type 2, a manual news folder, has no name).
	/// </summary>
	public static class EFolderType
	{
		public const int NewsFolderType = 0;
		public const int SubscriptionFolderType = 1;
		public const int ClippedFolderType = 5;
	}
}
