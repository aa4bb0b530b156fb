// Stands in for the web proxy the program's own proxy setting (ConfigInfo.ProxyAddress, applied by
// SubscriptionManager.InitProxy) points at, for the hosts the code checks for reachability (www.google.com
// in ConnectTester): an absolute-URI GET or HEAD gets 200 and a short page, anything else 400.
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

		public Proxy(int port) { listener = new TcpListener(IPAddress.Loopback, port); }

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

		static void Answer(TcpClient c)
		{
			using (c)
			{
				NetworkStream s = c.GetStream();
				StreamReader r = new StreamReader(s, Encoding.ASCII);
				string[] line = (r.ReadLine() ?? "").Split(' ');
				while (!string.IsNullOrEmpty(r.ReadLine())) { }
				Uri target;
				bool ok = line.Length == 3 && (line[0] == "GET" || line[0] == "HEAD") && Uri.TryCreate(line[1], UriKind.Absolute, out target);
				Console.WriteLine("proxy " + string.Join(" ", line));
				string body = ok ? "<html><body>" + WebUtility.HtmlEncode(line[1]) + "</body></html>" : "Bad request";
				string head = "HTTP/1.1 " + (ok ? "200 OK" : "400 Bad Request") + "\r\nContent-Type: text/html\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
				byte[] data = Encoding.ASCII.GetBytes(line[0] == "HEAD" ? head : head + body);
				s.Write(data, 0, data.Length);
			}
		}
	}
}
