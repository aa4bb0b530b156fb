// Stands in for the online service's web host (ngws) on 127.0.0.1: the SOAP 1.1 document/literal web
// services the add-in's proxies call (.../ngws/svc/*.asmx, .../ngws/ClientProductInfo.asmx), HTTP Basic
// and Digest sign-in against the users it was started with (401 otherwise), and the pages it serves:
// synced feeds (ngws/svc/Feed.aspx/ID), keyword and related smart feeds (ngws/svc/KeywordRSS.aspx?fid=,
// RelatedRSS.aspx?fid=), public clippings feeds (ngws/svc/Clippings.aspx), the update page
// (ngws/Download.aspx) and, outside /ngws/, the feed files of the folder it was given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace OnlineService
{
	public class SoapFault : Exception
	{
		public string Code;
		public SoapFault(string code, string message) : base(message) { Code = code; }
	}

	public partial class Server
	{
		public const string NGWS = "http://services.garbebex.com/ngws/";
		public const string OPML_NS = "http://garbebex.com/schema/opml";
		const string SOAP = "http://schemas.xmlsoap.org/soap/envelope/";
		const string REALM = "ngws";
		static readonly object Void = new object();

		public readonly string Url, Version;
		public int SmartFeedLimit = 10;
		public readonly Dictionary<string, Account> Users = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
		public readonly List<Feed> Catalog = new List<Feed>();
		readonly Dictionary<string, Item> posts = new Dictionary<string, Item>();
		readonly Dictionary<int, Job> jobs = new Dictionary<int, Job>();
		readonly Dictionary<string, string> postIds = new Dictionary<string, string>();
		readonly Dictionary<string, int> postFeeds = new Dictionary<string, int>();
		readonly string feedDir, nonce = Guid.NewGuid().ToString("N");
		readonly int port;
		readonly HttpListener listener = new HttpListener();
		int lastId;

		public Server(int port, IEnumerable<string> users, string version, string feedDir)
		{
			this.port = port;
			this.feedDir = feedDir;
			Version = version;
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			foreach (string u in users)
			{
				int colon = u.IndexOf(':');
				Users[u.Substring(0, colon)] = new Account { Name = u.Substring(0, colon), Password = u.Substring(colon + 1), Id = NextId().ToString() };
			}
			if (feedDir != null)
			{
				foreach (string file in Directory.GetFiles(feedDir))
				{
					try
					{
						Channel c = Feeds.Parse(LoadFile(file));
						Catalog.Add(new Feed { Id = NextId(), XmlUrl = Url + Path.GetFileName(file), Title = c.Title, HtmlUrl = c.Link, Description = c.Description });
					}
					catch (Exception) { }
				}
			}
		}

		int NextId() { return ++lastId; }

		public void Start()
		{
			listener.Start();
			new Thread(() =>
			{
				for (;;)
				{
					HttpListenerContext ctx;
					try { ctx = listener.GetContext(); } catch { return; }
					ThreadPool.QueueUserWorkItem(_ =>
					{
						try { Handle(ctx); }
						catch (Exception e)
						{
							Console.Error.WriteLine(e);
							try { Reply(ctx, 500, "text/plain", e.Message); } catch { }
						}
					});
				}
			}) { IsBackground = true }.Start();
		}

		public void Stop() { listener.Close(); }

		void Handle(HttpListenerContext ctx)
		{
			HttpListenerRequest rq = ctx.Request;
			string body = new StreamReader(rq.InputStream, Encoding.UTF8).ReadToEnd();
			string path = rq.Url.AbsolutePath;
			Console.WriteLine(rq.HttpMethod + " " + rq.Url.PathAndQuery);
			int ngws = path.IndexOf("/ngws/", StringComparison.OrdinalIgnoreCase);
			if (ngws < 0)
			{
				string file = feedDir == null ? null : Path.Combine(feedDir, Path.GetFileName(path));
				if (file != null && File.Exists(file))
					Reply(ctx, 200, file.EndsWith(".html") ? "text/html" : "text/xml", File.ReadAllText(file));
				else
					Reply(ctx, 404, "text/plain", "Not found");
				return;
			}
			// The service's base as the client addresses it, for the addresses it hands out.
			string baseUrl = rq.Url.GetLeftPart(UriPartial.Authority) + path.Substring(0, ngws + 1);
			string rest = path.Substring(ngws + 6);
			if (rest.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase))
			{
				string service = Path.GetFileNameWithoutExtension(rest);
				// ASP.NET ASMX answers a GET with a help page that lists the service's operations
				// and serves its WSDL for ?WSDL. This stub answers every GET the same way,
				// whatever the query, with a fixed page that names only the service.
				if (rq.HttpMethod == "GET")
					Reply(ctx, 200, "text/html", "<html><body><h1>" + service + "</h1><p>SOAP 1.1 web service.</p></body></html>");
				else
					Soap(ctx, service, body, baseUrl);
				return;
			}
			if (rest == "Download.aspx")
			{
				Reply(ctx, 200, "text/html", "<html><body><h1>Version " + Version + "</h1></body></html>");
				return;
			}
			string token = null;
			Channel page;
			try
			{
				if (rest == "svc/Clippings.aspx")
					page = PublicClippings(Query(rq.Url.Query, "u"), Query(rq.Url.Query, "f"));
				else
				{
					Account a = Authenticate(ctx);
					if (a == null)
						return;
					page = Page(a, rest, rq.Url.Query, baseUrl, out token);
				}
			}
			catch (SoapFault e)
			{
				Reply(ctx, 404, "text/plain", e.Message);
				return;
			}
			Reply(ctx, 200, "text/xml", Feeds.Write(page, token));
		}

		static string Query(string query, string key)
		{
			foreach (string pair in query.TrimStart('?').Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && pair.Substring(0, eq) == key)
					return Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
			}
			return "";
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

		XmlDocument LoadFile(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(file);
			return doc;
		}

		// ---- sign-in

		static string Md5(string s)
		{
			using (MD5 md5 = MD5.Create())
				return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLowerInvariant();
		}

		Account FindUser(string name)
		{
			// A domain the client puts before the name ("DOMAIN\user") is not the service's.
			name = name.Substring(name.LastIndexOf('\\') + 1);
			Account a;
			lock (this)
				return Users.TryGetValue(name, out a) ? a : null;
		}

		/// <summary>The signed-in user; otherwise answers 401 with a Digest and a Basic challenge and gives null.</summary>
		Account Authenticate(HttpListenerContext ctx)
		{
			string h = ctx.Request.Headers["Authorization"];
			Account a = null;
			if (h != null && h.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
			{
				string[] up = Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(6).Trim())).Split(new[] { ':' }, 2);
				a = FindUser(up[0]);
				if (a != null && (up.Length < 2 || up[1] != a.Password))
					a = null;
			}
			else if (h != null && h.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
			{
				Dictionary<string, string> p = new Dictionary<string, string>();
				foreach (Match m in Regex.Matches(h.Substring(7), "(\\w+)\\s*=\\s*(?:\"([^\"]*)\"|([^,\\s]*))"))
					p[m.Groups[1].Value.ToLowerInvariant()] = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
				string user, realm, n, uri, response;
				if (p.TryGetValue("username", out user) && p.TryGetValue("realm", out realm) && p.TryGetValue("nonce", out n)
					&& p.TryGetValue("uri", out uri) && p.TryGetValue("response", out response) && n == nonce)
				{
					a = FindUser(user);
					if (a != null)
					{
						string ha1 = Md5(user + ":" + realm + ":" + a.Password), ha2 = Md5(ctx.Request.HttpMethod + ":" + uri);
						string expected = p.ContainsKey("qop")
							? Md5(ha1 + ":" + n + ":" + p["nc"] + ":" + p["cnonce"] + ":" + p["qop"] + ":" + ha2)
							: Md5(ha1 + ":" + n + ":" + ha2);
						if (expected != response.ToLowerInvariant())
							a = null;
					}
				}
			}
			if (a != null)
				return a;
			ctx.Response.AppendHeader("WWW-Authenticate", "Digest realm=\"" + REALM + "\", nonce=\"" + nonce + "\", qop=\"auth\", algorithm=MD5");
			ctx.Response.AppendHeader("WWW-Authenticate", "Basic realm=\"" + REALM + "\"");
			Reply(ctx, 401, "text/plain", "Wrong user name or password");
			return null;
		}

		// ---- SOAP 1.1 document/literal, wrapped

		void Soap(HttpListenerContext ctx, string service, string body, string baseUrl)
		{
			XmlDocument env = new XmlDocument();
			XmlElement call = null, header = null;
			try
			{
				env.LoadXml(body);
				foreach (XmlElement part in env.DocumentElement.ChildNodes.Elements())
				{
					XmlElement first = part.ChildNodes.Elements().Count > 0 ? part.ChildNodes.Elements()[0] : null;
					if (part.LocalName == "Body") call = first;
					else if (part.LocalName == "Header") header = (XmlElement)part.SelectSingleNode("*[local-name()='ClientInfoHeader']");
				}
			}
			catch (XmlException) { }
			if (call == null)
			{
				Reply(ctx, 400, "text/plain", "Not a SOAP 1.1 request");
				return;
			}
			// Product information and feed search are open; so is making an account (it has no credentials yet).
			bool open = service == "ClientProductInfo" || service == "FindFeeds" || (service == "AccountManagment" && call.LocalName == "CreateUserAccount");
			Account a = open ? null : Authenticate(ctx);
			if (!open && a == null)
				return;
			string answer;
			try
			{
				lock (this)
					answer = Envelope(call.LocalName, call.NamespaceURI, Call(service, call.LocalName, call, header, a, baseUrl));
			}
			catch (Exception e)
			{
				SoapFault f = e as SoapFault ?? new SoapFault("soap:Server", "Server was unable to process request. ---> " + e.Message);
				Utf8Writer sb = new Utf8Writer();
				using (XmlWriter w = XmlWriter.Create(sb))
				{
					w.WriteStartElement("soap", "Envelope", SOAP);
					w.WriteStartElement("Body", SOAP);
					w.WriteStartElement("Fault", SOAP);
					w.WriteStartElement("faultcode", "");
					w.WriteAttributeString("xmlns", "ng", null, NGWS);
					w.WriteString(f.Code);
					w.WriteEndElement();
					w.WriteElementString("faultstring", "", f.Message);
					// A fault with a detail element is about the body (one without is about a header).
					w.WriteElementString("detail", "", "");
					w.WriteEndElement();
				}
				Reply(ctx, 500, "text/xml", sb.ToString());
				return;
			}
			Reply(ctx, 200, "text/xml", answer);
		}

		static string Envelope(string method, string ns, object result)
		{
			Utf8Writer sb = new Utf8Writer();
			using (XmlWriter w = XmlWriter.Create(sb))
			{
				w.WriteStartElement("soap", "Envelope", SOAP);
				w.WriteStartElement("Body", SOAP);
				w.WriteStartElement(method + "Response", ns);
				if (result != Void)
				{
					w.WriteStartElement(method + "Result", ns);
					if (result is XmlNode)
						((XmlNode)result).WriteTo(w);
					else if (result is Action<XmlWriter>)
						((Action<XmlWriter>)result)(w);
					else if (result is string[])
						foreach (string s in (string[])result)
							w.WriteElementString("string", ns, s);
					else if (result is bool)
						w.WriteString((bool)result ? "true" : "false");
					else if (result != null)
						w.WriteString(Convert.ToString(result, CultureInfo.InvariantCulture));
					w.WriteEndElement();
				}
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteEndElement();
			}
			return sb.ToString();
		}

		static XmlElement Param(XmlElement call, string name)
		{
			foreach (XmlElement e in call.ChildNodes.Elements())
				if (e.LocalName == name)
					return e;
			return null;
		}

		static string S(XmlElement call, string name)
		{
			XmlElement e = Param(call, name);
			return e == null ? null : e.InnerText;
		}

		static int I(XmlElement call, string name)
		{
			string s = S(call, name);
			return string.IsNullOrEmpty(s) ? 0 : int.Parse(s, CultureInfo.InvariantCulture);
		}

		static bool B(XmlElement call, string name)
		{
			string s = S(call, name);
			return s == "true" || s == "1";
		}

		static List<string> Strings(XmlElement call, string name)
		{
			List<string> list = new List<string>();
			XmlElement e = Param(call, name);
			if (e != null)
				foreach (XmlElement item in e.ChildNodes.Elements())
					list.Add(item.InnerText);
			return list;
		}

		/// <summary>An XML parameter: the element the client passed, inside its parameter element or as it.</summary>
		static XmlElement Xml(XmlElement call, string name)
		{
			XmlElement e = Param(call, name);
			if (e == null)
				throw new SoapFault("soap:Client", "Missing parameter " + name);
			List<XmlElement> inner = e.ChildNodes.Elements();
			return inner.Count == 1 && inner[0].LocalName == name ? inner[0] : e;
		}
	}

	static class NodeListExtensions
	{
		public static List<XmlElement> Elements(this XmlNodeList nodes)
		{
			List<XmlElement> list = new List<XmlElement>();
			foreach (XmlNode n in nodes)
				if (n is XmlElement)
					list.Add((XmlElement)n);
			return list;
		}
	}
}
