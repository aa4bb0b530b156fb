// Stands in for a blog host that 002_ZenveVia and 003_QuabeRex post to: an XML-RPC endpoint (Blogger 1 and
// MetaWeblog calls) and an Atom 0.3 API (service document, categories, entry post), posts and categories in memory.
// Usage: BlogServer.exe PORT USER:PASSWORD[:BLOG[,BLOG...]] ...   (listens on 127.0.0.1 only)
//   XML-RPC: POST /xmlrpc   Atom service: GET /atom   feed of a blog: GET /blog/ID
//   POST /admin/category?blog=ID&name=NAME adds a category at runtime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace BlogServer
{
	public class Post { public string Id, Title, Body; public string[] Categories; public bool Publish; public DateTime Created; }
	public class Category { public string Id, Name; }
	public class Blog { public string Id, Name, User; public List<Category> Categories = new List<Category>(); public List<Post> Posts = new List<Post>(); }

	class Fault : Exception { public int Code; public Fault(int code, string message) : base(message) { Code = code; } }

	public class Server
	{
		public readonly List<Blog> Blogs = new List<Blog>();
		public readonly string Url;
		readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
		readonly HttpListener listener = new HttpListener();
		int lastId;

		public Server(int port, IEnumerable<string> users)
		{
			foreach (string u in users)
			{
				string[] p = u.Split(new[] { ':' }, 3);
				passwords[p[0]] = p[1];
				foreach (string name in (p.Length > 2 ? p[2] : p[0]).Split(','))
				{
					Blog b = new Blog { Id = NextId(), Name = name, User = p[0] };
					b.Categories.Add(new Category { Id = NextId(), Name = "General" });
					Blogs.Add(b);
				}
			}
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
		}

		string NextId() { return (++lastId).ToString(); }

		public void Start()
		{
			listener.Start();
			new Thread(() =>
			{
				for (;;)
				{
					HttpListenerContext ctx;
					try { ctx = listener.GetContext(); } catch { return; }
					try { Handle(ctx); } catch (Exception e) { Console.Error.WriteLine(e.Message); }
				}
			}) { IsBackground = true }.Start();
		}

		public void Stop() { listener.Close(); }

		void Handle(HttpListenerContext ctx)
		{
			HttpListenerRequest rq = ctx.Request;
			string path = rq.Url.AbsolutePath.TrimEnd('/');
			string body = new StreamReader(rq.InputStream, Encoding.UTF8).ReadToEnd();
			Console.WriteLine(rq.HttpMethod + " " + rq.Url.PathAndQuery);
			lock (Blogs)
			{
				if (path == "/xmlrpc" && rq.HttpMethod == "POST")
					Reply(ctx, 200, "text/xml", XmlRpc(body));
				else if (path == "/admin/category" && rq.HttpMethod == "POST")
				{
					Blog b = Blogs.Find(x => x.Id == rq.QueryString["blog"]);
					Category c = new Category { Id = NextId(), Name = rq.QueryString["name"] };
					if (b == null || string.IsNullOrEmpty(c.Name)) { Reply(ctx, 404, "text/plain", "No such blog"); return; }
					b.Categories.Add(c);
					Reply(ctx, 200, "text/plain", c.Id);
				}
				else if (path.StartsWith("/blog/") && rq.HttpMethod == "GET")
				{
					Blog b = Blogs.Find(x => "/blog/" + x.Id == path);
					if (b == null) Reply(ctx, 404, "text/plain", "No such blog"); else Reply(ctx, 200, "application/atom+xml", Feed(b));
				}
				else if (path.StartsWith("/atom"))
					Atom(ctx, path, body);
				else
					Reply(ctx, 404, "text/plain", "Not found");
			}
		}

		static void Reply(HttpListenerContext ctx, int status, string type, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type + "; charset=utf-8";
			ctx.Response.ContentLength64 = data.Length;
			ctx.Response.OutputStream.Write(data, 0, data.Length);
			ctx.Response.Close();
		}

		static string Esc(string s) { return SecurityElement.Escape(s ?? ""); }

		// ---- XML-RPC
		string XmlRpc(string body)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(body);
				string method = doc.SelectSingleNode("methodCall/methodName").InnerText.Trim();
				List<object> a = new List<object>();
				foreach (XmlNode v in doc.SelectNodes("methodCall/params/param/value"))
					a.Add(Parse(v));
				Console.WriteLine("  " + method);
				return "<?xml version=\"1.0\"?><methodResponse><params><param>" + Value(Call(method, a)) + "</param></params></methodResponse>";
			}
			catch (Exception e)
			{
				Hashtable f = new Hashtable { { "faultCode", e is Fault ? ((Fault)e).Code : 0 }, { "faultString", e.Message } };
				return "<?xml version=\"1.0\"?><methodResponse><fault>" + Value(f) + "</fault></methodResponse>";
			}
		}

		object Call(string method, List<object> a)
		{
			Blog blog;
			switch (method)
			{
				case "blogger.getUsersBlogs":
					string user = Login(a[1], a[2]);
					return Blogs.Where(b => b.User == user).Select(b => (object)new Hashtable { { "blogid", b.Id }, { "blogName", b.Name }, { "url", Url + "blog/" + b.Id } }).ToArray();
				case "blogger.newPost":
					blog = UserBlog(a[1], a[2], a[3]);
					string content = (string)a[4];
					Match m = Regex.Match(content, "^<title>(.*?)</title>", RegexOptions.Singleline);
					return AddPost(blog, m.Success ? m.Groups[1].Value : "", content.Substring(m.Length), new string[0], (bool)a[5], DateTime.Now);
				case "metaWeblog.newPost":
					blog = UserBlog(a[0], a[1], a[2]);
					Hashtable s = (Hashtable)a[3];
					string[] cats = ((object[])s["categories"] ?? new object[0]).Cast<string>().ToArray();
					return AddPost(blog, (string)s["title"], (string)s["description"], cats, (bool)a[4], s.ContainsKey("dateCreated") ? (DateTime)s["dateCreated"] : DateTime.Now);
				case "metaWeblog.getCategories":
					blog = UserBlog(a[0], a[1], a[2]);
					return blog.Categories.Select(c => (object)new Hashtable { { "categoryId", c.Id }, { "categoryName", c.Name }, { "description", c.Name }, { "rssUrl", Url + "blog/" + blog.Id } }).ToArray();
			}
			// Only these four calls are served. Other Blogger and MetaWeblog calls that a real
			// host answers, such as metaWeblog.editPost, metaWeblog.getPost or blogger.deletePost,
			// get fault 1 here.
			throw new Fault(1, "Unknown method " + method);
		}

		string Login(object user, object password)
		{
			string pw;
			if (!(user is string) || !passwords.TryGetValue((string)user, out pw) || pw != password as string)
				throw new Fault(403, "Wrong user name or password");
			return (string)user;
		}

		Blog UserBlog(object blogId, object user, object password)
		{
			string u = Login(user, password);
			Blog b = Blogs.Find(x => x.Id == blogId as string && x.User == u);
			if (b == null)
				throw new Fault(404, "No such blog: " + blogId);
			return b;
		}

		string AddPost(Blog blog, string title, string body, string[] categories, bool publish, DateTime created)
		{
			Post p = new Post { Id = NextId(), Title = title ?? "", Body = body ?? "", Categories = categories, Publish = publish, Created = created };
			blog.Posts.Add(p);
			return p.Id;
		}

		// A word boolean (True/False) is not XML-RPC and gets a fault, as do dates not in yyyyMMddTHH:mm:ss.
		static object Parse(XmlNode v)
		{
			XmlElement t = v.FirstChild as XmlElement;
			if (t == null)
				return v.InnerText;
			string s = t.InnerText;
			switch (t.Name)
			{
				case "i4":
				case "int":
					return int.Parse(s);
				case "boolean":
					if (s != "0" && s != "1")
						throw new Fault(2, "Bad boolean value: " + s);
					return s == "1";
				case "double":
					return double.Parse(s, CultureInfo.InvariantCulture);
				case "dateTime.iso8601":
					DateTime d;
					if (!DateTime.TryParseExact(s, "yyyyMMdd'T'HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
						throw new Fault(2, "Bad dateTime.iso8601 value: " + s);
					return d;
				case "base64":
					return Convert.FromBase64String(s);
				case "struct":
					Hashtable h = new Hashtable();
					foreach (XmlNode m in t.SelectNodes("member"))
						h[m.SelectSingleNode("name").InnerText] = Parse(m.SelectSingleNode("value"));
					return h;
				case "array":
					return t.SelectNodes("data/value").Cast<XmlNode>().Select(Parse).ToArray();
			}
			return s;
		}

		static string Value(object o)
		{
			StringBuilder sb = new StringBuilder("<value>");
			if (o is int)
				sb.Append("<int>" + o + "</int>");
			else if (o is Hashtable)
			{
				sb.Append("<struct>");
				foreach (DictionaryEntry e in (Hashtable)o)
					sb.Append("<member><name>" + Esc((string)e.Key) + "</name>" + Value(e.Value) + "</member>");
				sb.Append("</struct>");
			}
			else if (o is object[])
				sb.Append("<array><data>" + string.Concat(((object[])o).Select(Value)) + "</data></array>");
			else
				sb.Append("<string>" + Esc((string)o) + "</string>");
			return sb.Append("</value>").ToString();
		}

		// ---- Atom 0.3
		const string AtomNs = "http://purl.org/atom/ns#", DcNs = "http://purl.org/dc/elements/1.1/";

		void Atom(HttpListenerContext ctx, string path, string body)
		{
			string user = AtomUser(ctx.Request);
			if (user == null)
			{
				ctx.Response.AddHeader("WWW-Authenticate", "WSSE profile=\"UsernameToken\"");
				Reply(ctx, 401, "text/plain", "Wrong user name or password");
				return;
			}
			string[] parts = path.Split('/');  // "", "atom", ID, "categories"
			string method = ctx.Request.HttpMethod;
			if (parts.Length == 2 && method == "GET")
			{
				StringBuilder sb = new StringBuilder("<feed xmlns=\"" + AtomNs + "\" version=\"0.3\">");
				foreach (Blog b in Blogs.Where(x => x.User == user))
				{
					sb.Append(Link("service.post", Url + "atom/" + b.Id, b.Name));
					sb.Append(Link("service.feed", Url + "blog/" + b.Id, b.Name));
					sb.Append(Link("service.categories", Url + "atom/" + b.Id + "/categories", b.Name));
				}
				Reply(ctx, 200, "application/atom+xml", sb.Append("</feed>").ToString());
				return;
			}
			Blog blog = parts.Length > 2 ? Blogs.Find(x => x.Id == parts[2] && x.User == user) : null;
			if (blog == null)
				Reply(ctx, 404, "text/plain", "No such blog");
			else if (parts.Length == 4 && parts[3] == "categories" && method == "GET")
				Reply(ctx, 200, "application/atom+xml", "<categories xmlns=\"http://sixapart.com/atom/category#\" xmlns:dc=\"" + DcNs + "\">"
					+ string.Concat(blog.Categories.Select(c => "<dc:subject>" + Esc(c.Name) + "</dc:subject>")) + "</categories>");
			else if (parts.Length == 3 && method == "POST")
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(body);
				XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
				ns.AddNamespace("a", AtomNs);
				ns.AddNamespace("dc", DcNs);
				XmlNode draft = doc.SelectSingleNode("/a:entry/*[local-name()='draft']", ns);
				string id = AddPost(blog, doc.SelectSingleNode("/a:entry/a:title", ns)?.InnerText, doc.SelectSingleNode("/a:entry/a:content", ns)?.InnerText,
					doc.SelectNodes("/a:entry/dc:subject", ns).Cast<XmlNode>().Select(x => x.InnerText).ToArray(), draft == null || draft.InnerText.Trim() != "true", DateTime.Now);
				// The Location given is atom/BLOG/POST, but this stub answers any request to that
				// address with 405. The Atom API lets a client read, edit with PUT or delete an
				// entry at its address.
				ctx.Response.AddHeader("Location", Url + "atom/" + blog.Id + "/" + id);
				Reply(ctx, 201, "application/atom+xml", Entry(blog.Posts.Last()));
			}
			else
				Reply(ctx, 405, "text/plain", "Not allowed");
		}

		static string Link(string rel, string href, string title)
		{
			return "<link rel=\"" + rel + "\" href=\"" + Esc(href) + "\" title=\"" + Esc(title) + "\" type=\"application/x.atom+xml\"/>";
		}

		static string Entry(Post p)
		{
			return "<entry xmlns=\"" + AtomNs + "\" xmlns:dc=\"" + DcNs + "\"><id>" + p.Id + "</id><title>" + Esc(p.Title) + "</title><issued>"
				+ p.Created.ToString("yyyy-MM-dd'T'HH:mm:ss") + "</issued><content mode=\"escaped\" type=\"text/html\">" + Esc(p.Body) + "</content>"
				+ string.Concat(p.Categories.Select(c => "<dc:subject>" + Esc(c) + "</dc:subject>"))
				+ "<draft xmlns=\"http://purl.org/atom-blog/ns#\">" + (p.Publish ? "false" : "true") + "</draft></entry>";
		}

		static string Feed(Blog b)
		{
			return "<feed xmlns=\"" + AtomNs + "\" version=\"0.3\"><title>" + Esc(b.Name) + "</title>" + string.Concat(b.Posts.Select(Entry)) + "</feed>";
		}

		// WSSE UsernameToken (PasswordDigest = Base64(SHA1(nonce + created + password))) or Basic.
		string AtomUser(HttpListenerRequest rq)
		{
			string wsse = rq.Headers["X-WSSE"], auth = rq.Headers["Authorization"], pw;
			if (wsse != null)
			{
				Dictionary<string, string> f = Regex.Matches(wsse, "(\\w+)=\"([^\"]*)\"").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
				string user;
				if (!f.TryGetValue("Username", out user) || !passwords.TryGetValue(user, out pw) || !f.ContainsKey("Nonce") || !f.ContainsKey("Created"))
					return null;
				byte[] input = Convert.FromBase64String(f["Nonce"]).Concat(Encoding.UTF8.GetBytes(f["Created"] + pw)).ToArray();
				return Convert.ToBase64String(SHA1.Create().ComputeHash(input)) == (f.ContainsKey("PasswordDigest") ? f["PasswordDigest"] : null) ? user : null;
			}
			if (auth != null && auth.StartsWith("Basic "))
			{
				string[] up = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(new[] { ':' }, 2);
				return up.Length == 2 && passwords.TryGetValue(up[0], out pw) && pw == up[1] ? up[0] : null;
			}
			return null;
		}
	}

	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: BlogServer.exe PORT USER:PASSWORD[:BLOG[,BLOG...]] ...");
				return 2;
			}
			Server server = new Server(int.Parse(args[0]), args.Skip(1));
			server.Start();
			Console.WriteLine("BlogServer at " + server.Url + " (XML-RPC: " + server.Url + "xmlrpc, Atom: " + server.Url + "atom)");
			foreach (Blog b in server.Blogs)
				Console.WriteLine("blog " + b.Id + " \"" + b.Name + "\" of " + b.User);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
