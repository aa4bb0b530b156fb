/*
 * Checks FolderSyncData's folder records in two ways. First, folders added and saved to a temp
 * file are read back by a fresh instance on the same path, with type, parent, moved flag, web EID
 * and public clippings intact. Second, an online rename and move by id mark the record and change
 * its name.
 */
using System.IO;
using SelreLix.Aggregator;
using Xunit;

namespace SelreLix.Tests.Aggregator
{
	public class FolderSyncDataTests
	{
		[Fact]
		public void FoldersAreSavedAndReadBack()
		{
			string file = Path.GetTempFileName();
			FolderSyncData fsd = new FolderSyncData(file);
			fsd.AddNewFolder("12", "Tech", "EID-T", 0, "0", "", false);
			fsd.AddNewFolder("7", "Feed", "EID-F", 1, "12", "", false);
			fsd.AddNewFolder("3", "Clips", "EID-C", 5, "0", "http://h/c.rss", true);
			fsd.SetFolderMovedByEid("EID-F", 1, true);
			fsd.Save();

			FolderSyncData back = new FolderSyncData(file);
			File.Delete(file);
			Assert.Equal(1, back.GetFolderTypeFromEid("EID-F"));
			Assert.Equal("12", back.GetFolderParentIdFromEid("EID-F", 1));
			Assert.True(back.GetFolderByEid("EID-F", 1).Moved);
			Assert.Equal("EID-T", back.GetWebFolderEidFromId("12"));
			Assert.True(back.GetClipFolderById("3").ClippingsPublic);
			Assert.Single(back.GetChildrenById("12", 0));
			Assert.Equal(-1, back.GetFolderTypeFromEid("nope"));
		}

		[Fact]
		public void OnlineRenameAndMoveAreMarked()
		{
			// This path has no file behind it, and the instance is never saved in this test.
			FolderSyncData fsd = new FolderSyncData(Path.Combine(Path.GetTempPath(), "none.db"));
			fsd.AddNewFolder("12", "Tech", "EID-T", 0, "0", "", false);
			// Both the name and the parent differ from what the folder was added with (Tech under
			// "0"), and both the Renamed and Moved flags are expected to be set.
			fsd.UpdateWebFolderById("12", "Science", "4");
			InboxFolderInfo f = fsd.GetWebFolderById("12");
			Assert.True(f.Renamed && f.Moved);
			Assert.Equal("Science", fsd.GetFolderNameFromEid("EID-T", 0));
		}
	}
}
