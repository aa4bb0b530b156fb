// Stands in for the online service's web methods that the add-in's WebServiceManager and ConnectTester
// call (Subscription, Folder, Post, Location, KeywordSvc, FindFeeds, AsyncResult, ClientProductInfo and
// AccountManagment services), and for the feed pages built from the same store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml;

namespace OnlineService
{
	public partial class Server
	{
		static readonly string[] serverSetAttributes = { "id", "syncXmlUrl", "folderId", "folderID", "folderEID", "username",
			"passwordenc", "password", "domain", "useDefaultCredentials", "token", "private" };

		object Call(string service, string method, XmlElement m, XmlElement header, Account a, string baseUrl)
		{
			switch (service + "." + method)
			{
				case "Subscription.AddSubscription":
					return AddSubscription(a, Xml(m, "outline"));
				case "Subscription.DeleteSubscriptions":
					foreach (string id in Strings(m, "feedIds"))
					{
						int feedId = int.Parse(id);
						a.Subs.Remove(SubOf(a, feedId));
						a.Locations.ForEach(l => l.Feeds.Remove(feedId));
					}
					a.Seq++;
					return Void;
				case "Subscription.MoveSubscription":
					SubOf(a, I(m, "feedId")).FolderId = a.CheckFolder(I(m, "folderId"), Account.NEWS);
					a.Seq++;
					return Void;
				case "Subscription.RenameSubscription":
					SubOf(a, I(m, "feedId")).Title = S(m, "title");
					a.Seq++;
					return Void;
				case "Subscription.GetSubscriptions":
					return SubscriptionList(a, true);
				case "Subscription.GetGlobalSubscriptionList":
					return SubscriptionList(a, false);
				case "Subscription.MergeSubscriptions":
					MergeOutlines(a, Body(Xml(m, "opml")), 0, null, null);
					return SubscriptionList(a, true);
				case "Subscription.ReplaceSubscriptions":
				{
					a.Subs.Clear();
					List<int> kept = new List<int>();
					MergeOutlines(a, Body(Xml(m, "opml")), 0, kept, null);
					a.Folders.RemoveAll(f => f.Type == Account.NEWS && !kept.Contains(f.Id));
					a.Seq++;
					return SubscriptionList(a, true);
				}
				case "Subscription.MergeSubscriptionsAsync":
					return StartMerge(a, Body(Xml(m, "opml")), a.CheckFolder(I(m, "folderId"), Account.NEWS), baseUrl);
				case "AsyncResult.GetStatus":
					return JobOf(a, I(m, "handle")).Status;
				case "AsyncResult.GetResults":
				{
					Job j = JobOf(a, I(m, "handle"));
					if (j.Result == null)
						throw new SoapFault("soap:Client", "The job has no result: " + j.Status);
					XmlDocument d = new XmlDocument();
					XmlElement r = d.CreateElement("ng", "Result", Feeds.EXT);
					r.AppendChild(d.CreateTextNode(j.Result));
					return r;
				}

				case "Folder.GetFolders":
					return FolderList(a, baseUrl);
				case "Folder.GetOrCreateFolder":
					return GetOrCreateFolder(a, S(m, "name"), I(m, "parentId"), I(m, "folderType") == 0 ? Account.NEWS : Account.CLIP);
				case "Folder.DeleteFolder":
					a.RemoveFolder(FolderOf(a, I(m, "folderId")));
					a.Seq++;
					return Void;
				case "Folder.MoveFolder":
				{
					Folder f = FolderOf(a, I(m, "folderId"));
					int parent = a.CheckFolder(I(m, "parentId"), f.Type);
					for (Folder up = a.FindFolder(parent); up != null; up = a.FindFolder(up.ParentId))
						if (up == f)
							throw new SoapFault("soap:Client", "A folder cannot move into itself");
					f.ParentId = parent;
					a.Seq++;
					return Void;
				}
				case "Folder.RenameFolder":
					FolderOf(a, I(m, "folderId")).Name = S(m, "name");
					a.Seq++;
					return Void;
				case "Folder.GetClippingsFolderContentsv2":
					return ClipChanges(a, Token(S(m, "syncToken")));
				case "Folder.SetClippingsFolderPublic":
				{
					int id = a.CheckFolder(I(m, "folderId"), Account.CLIP);
					bool isPublic = B(m, "isPublic");
					if (id == 0) a.ClipRootPublic = isPublic;
					else a.FindFolder(id).Public = isPublic;
					a.Seq++;
					return isPublic ? ClippingUrl(a, id, baseUrl) : "";
				}

				case "Post.ClipPosts":
					foreach (XmlElement p in Param(m, "posts").ChildNodes.Elements())
					{
						Clip c = new Clip { FolderId = a.CheckFolder(I(p, "FolderId"), Account.CLIP), Deleted = B(p, "Deleted"), Seq = ++a.Seq };
						a.Clips[S(p, "PostId")] = c;
					}
					return Void;
				case "Post.UnClipPosts":
					foreach (string id in Strings(m, "postIds"))
					{
						Clip c;
						if (a.Clips.TryGetValue(id, out c))
						{
							c.Deleted = true;
							c.Seq = ++a.Seq;
						}
					}
					return Void;
				case "Post.SetState":
					foreach (string id in Strings(m, "readPostIds"))
						Change(a, id, FeedOfPost(id)).State |= 1;
					foreach (string id in Strings(m, "deletedPostIds"))
						Change(a, id, FeedOfPost(id)).State |= 2;
					foreach (string id in Strings(m, "unreadPostIds"))
						Change(a, id, FeedOfPost(id)).State &= ~1;
					return true;
				case "Post.UpdatePostMetadatav2":
					return UpdatePostMetadata(a, Token(S(m, "syncToken")), Param(m, "feeds"));

				case "Location.GetLocations":
					return a.Locations.ConvertAll(l => l.Name).ToArray();
				case "Location.CreateLocation":
				{
					string name = S(m, "name");
					Location l = a.Locations.Find(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
					if (l == null)
						a.Locations.Add(l = new Location { Id = NextId(), Name = name });
					return l.Id;
				}
				case "Location.AddSubscription":
				{
					Location l = LocationOf(a, I(m, "locationId"));
					int feedId = SubOf(a, I(m, "feedId")).FeedId;
					if (!l.Feeds.Contains(feedId))
						l.Feeds.Add(feedId);
					return Void;
				}
				case "Location.RemoveSubscription":
					LocationOf(a, I(m, "locationId")).Feeds.Remove(I(m, "feedId"));
					return Void;

				case "KeywordSvc.AddFeed":
				case "KeywordSvc.AddRelatedFeed":
				{
					bool keyword = method == "AddFeed";
					string text = S(m, keyword ? "keyword" : "url");
					if (string.IsNullOrEmpty(text))
						throw new SoapFault("soap:Client", "Missing " + (keyword ? "keyword" : "url"));
					Feed f = Catalog.Find(x => (keyword ? x.Keyword : x.Related) == text);
					if (f != null)
						return f.Id;
					// The limit counts the smart feeds the account is subscribed to.
					if (a.Subs.FindAll(x => Catalog.Exists(c => c.Id == x.FeedId && (c.Keyword != null || c.Related != null))).Count >= SmartFeedLimit)
						return 0;
					f = new Feed { Id = NextId(), Keyword = keyword ? text : null, Related = keyword ? null : text };
					f.Title = keyword ? "Keyword search for " + text : "Related to " + text;
					f.XmlUrl = baseUrl + "ngws/svc/" + (keyword ? "KeywordRSS" : "RelatedRSS") + ".aspx?fid=" + f.Id;
					Catalog.Add(f);
					return f.Id;
				}

				case "FindFeeds.SearchForFeeds":
					return SearchForFeeds(S(m, "searchTerms") ?? "");

				case "ClientProductInfo.TestSoapHeaders":
					if (header == null || string.IsNullOrEmpty(S(header, "ProductName")) || string.IsNullOrEmpty(S(header, "ProductToken")))
						throw new SoapFault("soap:Client", "Server was unable to process request. ---> Please supply a valid soap action header");
					return "OK " + S(header, "ProductName") + " " + S(header, "Version");
				case "ClientProductInfo.CheckForUpdates":
				{
					System.Version offered, client;
					if (System.Version.TryParse(Version, out offered) && System.Version.TryParse(S(m, "versionName") ?? "", out client) && offered > client)
						return Version + "|" + baseUrl + "ngws/Download.aspx";
					return "";
				}

				case "AccountManagment.CreateUserAccount":
				{
					string name = S(m, "userName");
					if (string.IsNullOrEmpty(name) || Users.ContainsKey(name))
						throw new SoapFault("soap:Client", "The user name is empty or taken: " + name);
					Account n = new Account { Name = name, Password = S(m, "password") ?? "", Id = NextId().ToString(), Email = S(m, "emailAddress") ?? "",
						FirstName = S(m, "firstName") ?? "", LastName = S(m, "lastName") ?? "", AllowEmailNews = B(m, "allowEmailNews") };
					Users[name] = n;
					return (Action<XmlWriter>)(w => WriteAccount(w, n));
				}
				case "AccountManagment.UpdateUserAccount":
				{
					XmlElement acct = Param(m, "account");
					a.Email = S(acct, "UserEmailAddress") ?? a.Email;
					a.FirstName = S(acct, "UserFirstName") ?? a.FirstName;
					a.LastName = S(acct, "UserLastName") ?? a.LastName;
					a.AllowEmailNews = B(acct, "AllowEmailNews");
					if (!string.IsNullOrEmpty(S(acct, "UserPassword")))
						a.Password = S(acct, "UserPassword");
					return Void;
				}
			}
			throw new SoapFault("soap:Client", "Server did not recognize the value of HTTP Header SOAPAction: " + method);
		}

		static long Token(string s)
		{
			long t;
			return long.TryParse(s, out t) ? t : 0;
		}

		/// <summary>The number the client knows a post by (it keeps only ids that parse as Int32), given when first served.</summary>
		string NumberOf(string key, int feedId)
		{
			string id;
			if (!postIds.TryGetValue(key, out id))
			{
				postIds[key] = id = NextId().ToString();
				postFeeds[id] = feedId;
			}
			return id;
		}

		int FeedOfPost(string postId)
		{
			int feedId;
			return postFeeds.TryGetValue(postId, out feedId) ? feedId : 0;
		}

		static PostState Change(Account a, string postId, int feedId)
		{
			PostState s = a.State(postId, feedId);
			s.Seq = ++a.Seq;
			return s;
		}

		static Sub SubOf(Account a, int feedId)
		{
			Sub s = a.FindSub(feedId);
			if (s == null)
				throw new SoapFault("soap:Client", "No such subscription: " + feedId);
			return s;
		}

		static Folder FolderOf(Account a, int id)
		{
			Folder f = a.FindFolder(id);
			if (f == null)
				throw new SoapFault("soap:Client", "No such folder: " + id);
			return f;
		}

		static Location LocationOf(Account a, int id)
		{
			Location l = a.Locations.Find(x => x.Id == id);
			if (l == null)
				throw new SoapFault("soap:Client", "No such location: " + id);
			return l;
		}

		Job JobOf(Account a, int handle)
		{
			Job j;
			if (!jobs.TryGetValue(handle, out j) || j.Owner != a)
				throw new SoapFault("soap:Client", "No such job: " + handle);
			return j;
		}

		Feed FeedFor(string url, string title, string htmlUrl, string description)
		{
			Feed f = Catalog.Find(x => string.Equals(x.XmlUrl, url, StringComparison.OrdinalIgnoreCase));
			if (f == null)
				Catalog.Add(f = new Feed { Id = NextId(), XmlUrl = url, Title = title, HtmlUrl = htmlUrl, Description = description });
			return f;
		}

		int GetOrCreateFolder(Account a, string name, int parentId, int type)
		{
			a.CheckFolder(parentId, type);
			Folder f = a.Folders.Find(x => x.Type == type && x.ParentId == parentId && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
			if (f == null)
			{
				a.Folders.Add(f = new Folder { Id = NextId(), ParentId = parentId, Type = type, Name = name });
				a.Seq++;
			}
			return f.Id;
		}

		// ---- subscriptions as OPML

		static string Attr(XmlElement e, string name)
		{
			return e.HasAttribute(name) ? e.GetAttribute(name) : e.GetAttribute(name.ToLowerInvariant());
		}

		static void Ng(XmlElement e, string name, string value)
		{
			XmlAttribute at = e.OwnerDocument.CreateAttribute("ng", name, OPML_NS);
			at.Value = value;
			e.Attributes.Append(at);
		}

		static XmlElement Body(XmlElement opml)
		{
			foreach (XmlElement e in opml.ChildNodes.Elements())
				if (e.LocalName == "body")
					return e;
			return opml;
		}

		XmlElement AddSubscription(Account a, XmlElement outline)
		{
			string url = Attr(outline, "xmlUrl");
			if (url.Length == 0)
				throw new SoapFault("soap:Client", "The outline has no xmlUrl");
			string title = outline.GetAttribute("title");
			if (title.Length == 0)
				title = outline.GetAttribute("text");
			Feed f = FeedFor(url, title, Attr(outline, "htmlUrl"), outline.GetAttribute("description"));
			if (a.FindSub(f.Id) != null)
				throw new SoapFault("ng:FFFFD7C4", "The subscription already exists: " + url);
			int folder;
			if (!int.TryParse(outline.GetAttribute("folderID", OPML_NS) + outline.GetAttribute("folderId", OPML_NS), out folder)
				|| a.FindFolder(folder) == null || a.FindFolder(folder).Type != Account.NEWS)
				folder = 0;
			Sub s = new Sub { FeedId = f.Id, FolderId = folder, Title = title.Length > 0 ? title : f.Title, Outline = (XmlElement)new XmlDocument().ImportNode(outline, true) };
			a.Subs.Add(s);
			a.Seq++;
			XmlDocument d = new XmlDocument();
			return SubOutline(d, s);
		}

		XmlElement SubOutline(XmlDocument d, Sub s)
		{
			Feed f = Catalog.Find(x => x.Id == s.FeedId);
			XmlElement o = d.CreateElement("outline");
			string title = string.IsNullOrEmpty(s.Title) ? (string.IsNullOrEmpty(f.Title) ? f.XmlUrl : f.Title) : s.Title;
			o.SetAttribute("title", title);
			o.SetAttribute("text", title);
			o.SetAttribute("type", "rss");
			o.SetAttribute("description", f.Description ?? "");
			o.SetAttribute("xmlUrl", f.XmlUrl);
			o.SetAttribute("htmlUrl", f.HtmlUrl ?? "");
			if (s.Outline != null)
				foreach (XmlAttribute at in s.Outline.Attributes)
					if (at.NamespaceURI == OPML_NS && Array.IndexOf(serverSetAttributes, at.LocalName) < 0)
						Ng(o, at.LocalName, at.Value);
			Ng(o, "id", s.FeedId.ToString());
			Ng(o, "syncXmlUrl", "svc/Feed.aspx/" + s.FeedId);
			Ng(o, "folderId", s.FolderId.ToString());
			Ng(o, "private", "false");
			return o;
		}

		static XmlElement NewOpml(XmlDocument d, string title)
		{
			XmlElement opml = d.CreateElement("opml");
			d.AppendChild(opml);
			opml.SetAttribute("version", "1.1");
			opml.SetAttribute("xmlns:ng", OPML_NS);
			XmlElement head = d.CreateElement("head");
			head.AppendChild(d.CreateElement("title")).InnerText = title;
			opml.AppendChild(head);
			return opml;
		}

		/// <summary>The account's subscriptions with the sync token: in their folders, or as one flat list.</summary>
		XmlElement SubscriptionList(Account a, bool inFolders)
		{
			XmlDocument d = new XmlDocument();
			XmlElement opml = NewOpml(d, "Subscriptions of " + a.Name);
			Ng(opml, "token", a.Seq.ToString());
			XmlElement body = (XmlElement)opml.AppendChild(d.CreateElement("body"));
			if (inFolders)
				AddFolderTree(a, body, 0, Account.NEWS, true, null);
			else
				foreach (Sub s in a.Subs)
					body.AppendChild(SubOutline(d, s));
			return opml;
		}

		void AddFolderTree(Account a, XmlElement parent, int folderId, int type, bool withSubs, string baseUrl)
		{
			XmlDocument d = parent.OwnerDocument;
			foreach (Folder f in a.Folders)
			{
				if (f.ParentId != folderId || f.Type != type)
					continue;
				XmlElement o = (XmlElement)parent.AppendChild(d.CreateElement("outline"));
				o.SetAttribute("title", f.Name);
				o.SetAttribute("text", f.Name);
				Ng(o, "id", f.Id.ToString());
				if (type == Account.CLIP)
				{
					Ng(o, "clippingUrl", f.Public ? ClippingUrl(a, f.Id, baseUrl) : "");
					Ng(o, "isPublic", f.Public ? "true" : "false");
				}
				AddFolderTree(a, o, f.Id, type, withSubs, baseUrl);
			}
			if (withSubs)
				foreach (Sub s in a.Subs)
					if (s.FolderId == folderId)
						parent.AppendChild(SubOutline(d, s));
		}

		/// <summary>The folder trees: feeds under the outline ng:id MYF, clippings under MYC.</summary>
		XmlElement FolderList(Account a, string baseUrl)
		{
			XmlDocument d = new XmlDocument();
			XmlElement opml = NewOpml(d, "Folders of " + a.Name);
			XmlElement body = (XmlElement)opml.AppendChild(d.CreateElement("body"));
			XmlElement feeds = (XmlElement)body.AppendChild(d.CreateElement("outline"));
			feeds.SetAttribute("title", "My Feeds");
			Ng(feeds, "id", "MYF");
			AddFolderTree(a, feeds, 0, Account.NEWS, false, baseUrl);
			XmlElement clips = (XmlElement)body.AppendChild(d.CreateElement("outline"));
			clips.SetAttribute("title", "My Clippings");
			Ng(clips, "id", "MYC");
			Ng(clips, "clippingUrl", a.ClipRootPublic ? ClippingUrl(a, 0, baseUrl) : "");
			Ng(clips, "isPublic", a.ClipRootPublic ? "true" : "false");
			AddFolderTree(a, clips, 0, Account.CLIP, false, baseUrl);
			return opml;
		}

		/// <summary>
		/// Adds the feeds of the outline the account lacks, in folders found or made by title under
		/// folderId; a feed marked private, or one usable refuses, stays out. kept gets the folders used.
		/// </summary>
		void MergeOutlines(Account a, XmlElement parent, int folderId, List<int> kept, Predicate<string> usable)
		{
			foreach (XmlElement o in parent.ChildNodes.Elements())
			{
				if (o.LocalName != "outline")
					continue;
				string url = Attr(o, "xmlUrl");
				if (url.Length == 0)
				{
					string title = o.GetAttribute("title");
					int id = GetOrCreateFolder(a, title.Length > 0 ? title : o.GetAttribute("text"), folderId, Account.NEWS);
					if (kept != null)
						kept.Add(id);
					MergeOutlines(a, o, id, kept, usable);
					continue;
				}
				Feed known = Catalog.Find(x => string.Equals(x.XmlUrl, url, StringComparison.OrdinalIgnoreCase));
				if (o.GetAttribute("private", OPML_NS).ToLowerInvariant() == "true" || (known != null && a.FindSub(known.Id) != null)
					|| (usable != null && !usable(url)))
					continue;
				string name = o.GetAttribute("title");
				if (name.Length == 0)
					name = o.GetAttribute("text");
				Feed f = FeedFor(url, name, Attr(o, "htmlUrl"), o.GetAttribute("description"));
				a.Subs.Add(new Sub { FeedId = f.Id, FolderId = folderId, Title = name, Outline = (XmlElement)new XmlDocument().ImportNode(o, false) });
				a.Seq++;
			}
		}

		/// <summary>A merge run on its own thread: each feed the account lacks is read first, and one that can't be read stays out.</summary>
		int StartMerge(Account a, XmlElement body, int folderId, string baseUrl)
		{
			int handle = NextId();
			Job job = new Job { Owner = a };
			jobs[handle] = job;
			XmlElement copy = (XmlElement)new XmlDocument().ImportNode(body, true);
			new Thread(() =>
			{
				try
				{
					Dictionary<string, bool> readable = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
					foreach (XmlElement o in copy.GetElementsByTagName("outline"))
					{
						string url = Attr(o, "xmlUrl");
						if (url.Length == 0 || readable.ContainsKey(url))
							continue;
						try { Source(url, a, baseUrl); readable[url] = true; }
						catch (Exception) { readable[url] = false; }
					}
					lock (this)
					{
						MergeOutlines(a, copy, folderId, null, url => readable[url]);
						job.Result = SubscriptionList(a, true).OuterXml;
						job.Status = "SUCCESS";
					}
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("merge " + handle + ": " + e.Message);
					job.Status = "FAIL";
				}
			}) { IsBackground = true }.Start();
			return handle;
		}

		// ---- post states, clippings, feed search

		Action<XmlWriter> UpdatePostMetadata(Account a, long token, XmlElement feeds)
		{
			if (feeds != null)
				foreach (XmlElement fm in feeds.ChildNodes.Elements())
				{
					int feedId;
					int.TryParse(S(fm, "FeedID"), out feedId);
					XmlElement list = Param(fm, "PostMetadata");
					if (list == null)
						continue;
					foreach (XmlElement pm in list.ChildNodes.Elements())
					{
						PostState s = Change(a, S(pm, "PostID"), feedId);
						if (Param(pm, "State") != null) s.State = I(pm, "State");
						if (Param(pm, "FlagState") != null) s.Flag = I(pm, "FlagState");
					}
				}
			// The service's states of every post changed since the client's token, per feed.
			Dictionary<int, List<KeyValuePair<string, PostState>>> changed = new Dictionary<int, List<KeyValuePair<string, PostState>>>();
			foreach (KeyValuePair<string, PostState> kv in a.States)
				if (kv.Value.Seq > token)
				{
					if (!changed.ContainsKey(kv.Value.FeedId))
						changed[kv.Value.FeedId] = new List<KeyValuePair<string, PostState>>();
					changed[kv.Value.FeedId].Add(kv);
				}
			return w =>
			{
				foreach (KeyValuePair<int, List<KeyValuePair<string, PostState>>> feed in changed)
				{
					w.WriteStartElement("FeedMetadata", NGWS);
					w.WriteElementString("FeedID", NGWS, feed.Key.ToString());
					w.WriteStartElement("PostMetadata", NGWS);
					foreach (KeyValuePair<string, PostState> kv in feed.Value)
					{
						w.WriteStartElement("PostMetadata", NGWS);
						w.WriteElementString("PostID", NGWS, kv.Key);
						w.WriteElementString("State", NGWS, kv.Value.State.ToString());
						w.WriteElementString("FlagState", NGWS, kv.Value.Flag.ToString());
						w.WriteEndElement();
					}
					w.WriteEndElement();
					w.WriteEndElement();
				}
			};
		}

		Item PostOf(string postId)
		{
			Item i;
			return posts.TryGetValue(postId, out i) ? i : new Item { Title = postId };
		}

		Action<XmlWriter> ClipChanges(Account a, long token)
		{
			List<KeyValuePair<string, Clip>> changed = new List<KeyValuePair<string, Clip>>();
			foreach (KeyValuePair<string, Clip> kv in a.Clips)
				if (kv.Value.Seq > token)
					changed.Add(kv);
			string now = a.Seq.ToString();
			return w =>
			{
				w.WriteStartElement("channel", NGWS);
				w.WriteElementString("token", NGWS, now);
				foreach (KeyValuePair<string, Clip> kv in changed)
				{
					Item i = PostOf(kv.Key);
					DateTime date;
					w.WriteStartElement("item", NGWS);
					w.WriteElementString("postId", NGWS, kv.Key);
					w.WriteElementString("deleted", NGWS, kv.Value.Deleted ? "true" : "false");
					w.WriteElementString("folderId", NGWS, kv.Value.FolderId.ToString());
					w.WriteElementString("feedId", NGWS, FeedOfPost(kv.Key).ToString());
					w.WriteElementString("title", NGWS, i.Title);
					w.WriteElementString("description", NGWS, i.Description);
					w.WriteElementString("link", NGWS, i.Link);
					w.WriteElementString("pubDate", NGWS, DateTime.TryParse(i.PubDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? i.PubDate : DateTime.UtcNow.ToString("R"));
					w.WriteElementString("author", NGWS, i.Author);
					w.WriteEndElement();
				}
				w.WriteEndElement();
			};
		}

		string ClippingUrl(Account a, int folderId, string baseUrl)
		{
			return baseUrl + "ngws/svc/Clippings.aspx?u=" + Uri.EscapeDataString(a.Name) + "&f=" + folderId;
		}

		Action<XmlWriter> SearchForFeeds(string terms)
		{
			string[] words = terms.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			List<Feed> found = Catalog.FindAll(f => f.Keyword == null && f.Related == null
				&& Array.TrueForAll(words, word => (f.Title + " " + f.Description + " " + f.XmlUrl).IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0));
			return w =>
			{
				foreach (Feed f in found)
				{
					int subscribers = 0;
					foreach (Account u in Users.Values)
						if (u.FindSub(f.Id) != null)
							subscribers++;
					w.WriteStartElement("FeedInfo", NGWS);
					w.WriteElementString("Title", NGWS, f.Title ?? "");
					w.WriteElementString("Description", NGWS, f.Description ?? "");
					w.WriteElementString("XmlUrl", NGWS, f.XmlUrl);
					w.WriteElementString("HtmlUrl", NGWS, f.HtmlUrl ?? "");
					w.WriteElementString("SubscriberCount", NGWS, subscribers.ToString());
					w.WriteEndElement();
				}
			};
		}

		static void WriteAccount(XmlWriter w, Account n)
		{
			w.WriteElementString("UserID", NGWS, n.Id);
			w.WriteElementString("UserName", NGWS, n.Name);
			w.WriteElementString("UserPassword", NGWS, "");
			w.WriteElementString("UserFirstName", NGWS, n.FirstName);
			w.WriteElementString("UserLastName", NGWS, n.LastName);
			w.WriteElementString("UserEmailAddress", NGWS, n.Email);
			w.WriteElementString("AllowEmailNews", NGWS, n.AllowEmailNews ? "true" : "false");
		}

		// ---- feed pages

		/// <summary>A feed's channel: this service's own pages are built here, files of its folder read, others downloaded.</summary>
		Channel Source(string url, Account a, string baseUrl)
		{
			Uri u = new Uri(url);
			if (u.IsLoopback && u.Port == port)
			{
				int ngws = u.AbsolutePath.IndexOf("/ngws/", StringComparison.OrdinalIgnoreCase);
				string token;
				if (ngws >= 0)
					return Page(a, u.AbsolutePath.Substring(ngws + 6), u.Query, baseUrl, out token);
				if (feedDir != null)
					return Feeds.Parse(LoadFile(System.IO.Path.Combine(feedDir, System.IO.Path.GetFileName(u.AbsolutePath))));
			}
			return Feeds.Parse(Feeds.Download(url));
		}

		Feed FeedById(int id)
		{
			lock (this)
			{
				Feed f = Catalog.Find(x => x.Id == id);
				if (f == null)
					throw new SoapFault("soap:Client", "No such feed: " + id);
				return f;
			}
		}

		Channel Page(Account a, string rest, string query, string baseUrl, out string token)
		{
			token = null;
			if (rest == "svc/KeywordRSS.aspx" || rest == "svc/RelatedRSS.aspx")
			{
				Feed smart = FeedById(int.Parse(Query(query, "fid")));
				if (smart.Keyword == null && smart.Related == null)
					throw new SoapFault("soap:Client", "Not a smart feed: " + smart.Id);
				return SmartPage(a, smart, baseUrl);
			}
			if (!rest.StartsWith("svc/Feed.aspx/"))
				throw new SoapFault("soap:Client", "No such page: " + rest);
			// A synced feed: the feed's posts with the service's ids and this user's states.
			Feed f = FeedById(int.Parse(rest.Substring(14)));
			Channel c = f.Keyword != null || f.Related != null ? SmartPage(a, f, baseUrl) : Source(f.XmlUrl, a, baseUrl);
			bool unreadOnly = Query(query, "unread").ToLowerInvariant() == "true";
			lock (this)
			{
				List<Item> items = new List<Item>();
				foreach (Item i in c.Items)
				{
					i.PostId = NumberOf(Feeds.PostId(f.Id, i), f.Id);
					posts[i.PostId] = i;
					PostState s;
					if (a.States.TryGetValue(i.PostId, out s))
					{
						i.State = s.State;
						i.Flag = s.Flag;
					}
					if (!unreadOnly || (i.State & 1) == 0)
						items.Add(i);
				}
				c.Items = items;
				token = a.Seq.ToString();
			}
			return c;
		}

		/// <summary>The posts of the feeds the service knows that hold the keyword, or that name the related URL's host.</summary>
		Channel SmartPage(Account a, Feed smart, string baseUrl)
		{
			Channel page = new Channel { Title = smart.Title, Link = smart.XmlUrl, Description = smart.Title };
			string text = smart.Keyword;
			if (text == null)
			{
				Uri related;
				text = Uri.TryCreate(smart.Related, UriKind.Absolute, out related) ? related.Host : smart.Related;
			}
			List<Feed> sources;
			lock (this)
				sources = Catalog.FindAll(f => f.Keyword == null && f.Related == null && !f.XmlUrl.Contains("/ngws/"));
			foreach (Feed f in sources)
			{
				try
				{
					foreach (Item i in Source(f.XmlUrl, a, baseUrl).Items)
						if ((i.Title + " " + i.Link + " " + i.Description).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
							page.Items.Add(i);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(f.XmlUrl + ": " + e.Message);
				}
			}
			return page;
		}

		Channel PublicClippings(string user, string folder)
		{
			lock (this)
			{
				Account a;
				int id;
				if (!Users.TryGetValue(user, out a) || !int.TryParse(folder, out id) || !(id == 0 ? a.ClipRootPublic : a.FindFolder(id) != null && a.FindFolder(id).Public))
					throw new SoapFault("soap:Client", "No such public clippings folder");
				Channel c = new Channel { Title = "Clippings of " + a.Name, Description = id == 0 ? "My Clippings" : a.FindFolder(id).Name };
				foreach (KeyValuePair<string, Clip> kv in a.Clips)
					if (!kv.Value.Deleted && kv.Value.FolderId == id)
						c.Items.Add(PostOf(kv.Key));
				return c;
			}
		}
	}
}
