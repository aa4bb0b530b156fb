// Stands in for the Windows RSS platform (msfeeds.dll, Microsoft.Feeds.Interop): the common feed
// list. Here it is the folder tree under <local app data>/Microsoft/Feeds: each subdirectory is a
// feed folder and each NAME.feed file a feed, holding "Url=", "Link=" and "Description=" lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Feeds.Interop
{
	public interface IFeedsManager
	{
		object RootFolder { get; }
	}

	/// <summary>
	/// The platform's IFeedFolder also has members such as Path, Parent, CreateFeed and
	/// CreateSubfolder; this stub keeps only these three, all read-only.
	/// </summary>
	public interface IFeedFolder
	{
		string Name { get; }
		object Subfolders { get; }
		object Feeds { get; }
	}

	public interface IFeed
	{
		string Name { get; }
		string Url { get; }
		string Link { get; }
		string Description { get; }
	}

	/// <summary>
	/// The platform's IFeedsEnum also has an Item(index) method; this stub offers only Count and
	/// enumeration.
	/// </summary>
	public interface IFeedsEnum : IEnumerable
	{
		int Count { get; }
	}

	public class FeedsManager : IFeedsManager
	{
		internal static string RootDir
		{
			get { return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft"), "Feeds"); }
		}

		public object RootFolder
		{
			get
			{
				Directory.CreateDirectory(RootDir);
				return new FeedFolder(RootDir);
			}
		}
	}

	class FeedsEnum : List<object>, IFeedsEnum { }

	class FeedFolder : IFeedFolder
	{
		readonly string dir;
		internal FeedFolder(string dir) { this.dir = dir; }

		public string Name { get { return dir == FeedsManager.RootDir ? "" : Path.GetFileName(dir); } }

		public object Subfolders
		{
			get
			{
				FeedsEnum e = new FeedsEnum();
				string[] dirs = Directory.GetDirectories(dir);
				Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
				foreach (string d in dirs) e.Add(new FeedFolder(d));
				return e;
			}
		}

		public object Feeds
		{
			get
			{
				FeedsEnum e = new FeedsEnum();
				string[] files = Directory.GetFiles(dir, "*.feed");
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				foreach (string f in files) e.Add(new Feed(f));
				return e;
			}
		}
	}

	class Feed : IFeed
	{
		readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal Feed(string file)
		{
			Name = Path.GetFileNameWithoutExtension(file);
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (eq > 0) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
		}

		string Get(string key) { string v; return values.TryGetValue(key, out v) ? v : null; }

		public string Name { get; private set; }
		public string Url { get { return Get("Url"); } }
		public string Link { get { return Get("Link"); } }
		public string Description { get { return Get("Description"); } }
	}
}
