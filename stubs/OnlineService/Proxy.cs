// Stands in for the web proxy the program's own proxy setting (ConfigInfo.ProxyAddress, applied by
// SubscriptionManager.InitProxy) points at and the service stand-in's own feed reads go through, for the
// hosts the code checks for reachability (www.google.com in ConnectTester) and the addresses outside this
// machine (the other service's list, search engines' feeds): an absolute-URI GET or HEAD gets the file
// DIR/host/path of the folder it was given (a path ending in / gets DIR/host/path/index.html; the query is
// ignored), 404 where there is none, anything else 400.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OnlineService
{
	public class Proxy
	{
		readonly TcpListener listener;
		readonly string dir;

		public Proxy(int port, string dir) { listener = new TcpListener(IPAddress.Loopback, port); this.dir = dir; }

		public void Start()
		{
			listener.Start();
			new Thread(() =>
			{
				for (;;)
				{
					TcpClient c;
					try { c = listener.AcceptTcpClient(); } catch { return; }
					ThreadPool.QueueUserWorkItem(_ => { try { Answer(c); } catch (Exception e) { Console.Error.WriteLine(e.Message); } });
				}
			}) { IsBackground = true }.Start();
		}

		public void Stop() { listener.Stop(); }

		void Answer(TcpClient c)
		{
			using (c)
			{
				NetworkStream s = c.GetStream();
				StreamReader r = new StreamReader(s, Encoding.ASCII);
				string[] line = (r.ReadLine() ?? "").Split(' ');
				while (!string.IsNullOrEmpty(r.ReadLine())) { }
				Uri target = null;
				bool ok = line.Length == 3 && (line[0] == "GET" || line[0] == "HEAD") && Uri.TryCreate(line[1], UriKind.Absolute, out target);
				Console.WriteLine("proxy " + string.Join(" ", line));
				string file = null;
				if (ok && dir != null)
				{
					string path = Uri.UnescapeDataString(target.AbsolutePath);
					file = Path.Combine(dir, target.Host + (path.EndsWith("/") ? path + "index.html" : path));
				}
				bool found = file != null && File.Exists(file);
				byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes(ok ? "Not found" : "Bad request");
				string head = "HTTP/1.1 " + (found ? "200 OK" : ok ? "404 Not Found" : "400 Bad Request") + "\r\nContent-Type: "
					+ (!found ? "text/plain" : file.EndsWith(".html") ? "text/html" : "text/xml") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
				byte[] data = Encoding.ASCII.GetBytes(head);
				s.Write(data, 0, data.Length);
				if (line[0] != "HEAD")
					s.Write(body, 0, body.Length);
			}
		}
	}
}
