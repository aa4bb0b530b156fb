// Stands in for the online service's store: the feeds it knows, and per user the subscriptions, the
// feed and clippings folders, post states, clippings, smart feeds, locations and merge jobs.
// Kept in memory for the life of the process.
using System.Collections.Generic;
using System.Xml;

namespace OnlineService
{
	public class Feed
	{
		public int Id;
		public string XmlUrl, Title = "", HtmlUrl = "", Description = "";
		// Set on a smart feed: the keyword, or the URL it finds posts related to.
		public string Keyword, Related;
	}

	public class Sub
	{
		public int FeedId, FolderId;
		public string Title;
		// The outline as the client sent it, for the settings the service keeps for it.
		public XmlElement Outline;
	}

	public class Folder
	{
		public int Id, ParentId, Type;
		public string Name;
		public bool Public;
	}

	public class PostState
	{
		public int FeedId, State, Flag;
		public long Seq;
	}

	public class Clip
	{
		public int FolderId;
		public bool Deleted;
		public long Seq;
	}

	public class Location
	{
		public int Id;
		public string Name;
		public List<int> Feeds = new List<int>();
	}

	public class Job
	{
		public Account Owner;
		public string Status = "PENDING", Result;
	}

	public class Account
	{
		public const int NEWS = 0, CLIP = 1;

		public string Name, Password, Id, Email = "", FirstName = "", LastName = "";
		public bool AllowEmailNews, ClipRootPublic;
		// The sync token: every change to the account takes the next value.
		public long Seq;
		public List<Sub> Subs = new List<Sub>();
		public List<Folder> Folders = new List<Folder>();
		public Dictionary<string, PostState> States = new Dictionary<string, PostState>();
		public Dictionary<string, Clip> Clips = new Dictionary<string, Clip>();
		public List<Location> Locations = new List<Location>();

		public Sub FindSub(int feedId)
		{
			return Subs.Find(s => s.FeedId == feedId);
		}

		public Folder FindFolder(int id)
		{
			return Folders.Find(f => f.Id == id);
		}

		/// <summary>The folder's id, or fails for an id that is neither a folder of that kind nor its root (0).</summary>
		public int CheckFolder(int id, int type)
		{
			Folder f = FindFolder(id);
			if (id != 0 && (f == null || f.Type != type))
				throw new SoapFault("soap:Client", "No such folder: " + id);
			return id;
		}

		public void RemoveFolder(Folder f)
		{
			foreach (Folder child in Folders.FindAll(c => c.ParentId == f.Id))
				RemoveFolder(child);
			Folders.Remove(f);
			foreach (Sub s in Subs)
				if (s.FolderId == f.Id)
					s.FolderId = f.ParentId;
			foreach (Clip c in Clips.Values)
				if (c.FolderId == f.Id && !c.Deleted)
				{
					c.Deleted = true;
					c.Seq = ++Seq;
				}
		}

		public PostState State(string postId, int feedId)
		{
			PostState s;
			if (!States.TryGetValue(postId, out s))
				States[postId] = s = new PostState { FeedId = feedId };
			return s;
		}
	}
}
