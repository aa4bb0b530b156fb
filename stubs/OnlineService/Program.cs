// Stands in for the start of the online service's host: reads the command line and runs the Server.
// Usage: OnlineService.exe PORT USER:PASSWORD ... [--version X.Y] [--feeds DIR] [--limit N] [--proxy PORT] [--proxy-files DIR]
//   PORT on 127.0.0.1; the users of the sign-in part; the product version CheckForUpdates offers;
//   a folder of feed files served as plain GETs; the smart-feed limit per user; a web proxy stand-in (for the
//   service's own feed reads too) and the folder of files (DIR/host/path) it serves.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace OnlineService
{
	static class Program
	{
		static int Main(string[] args)
		{
			List<string> users = new List<string>();
			string version = "0.0", feeds = null, proxyFiles = null;
			int limit = 10, proxy = 0;
			for (int i = 1; i < args.Length; i++)
			{
				if (args[i] == "--version" && i + 1 < args.Length) version = args[++i];
				else if (args[i] == "--feeds" && i + 1 < args.Length) feeds = args[++i];
				else if (args[i] == "--limit" && i + 1 < args.Length) limit = int.Parse(args[++i]);
				else if (args[i] == "--proxy" && i + 1 < args.Length) proxy = int.Parse(args[++i]);
				else if (args[i] == "--proxy-files" && i + 1 < args.Length) proxyFiles = args[++i];
				else users.Add(args[i]);
			}
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: OnlineService.exe PORT USER:PASSWORD ... [--version X.Y] [--feeds DIR] [--limit N] [--proxy PORT] [--proxy-files DIR]");
				return 2;
			}
			Server server = new Server(port, users, version, feeds) { SmartFeedLimit = limit };
			server.Start();
			Console.WriteLine("OnlineService at " + server.Url + " (set NGOSBaseURL / BaseServicesUrl to it), version " + version);
			if (proxy > 0)
			{
				new Proxy(proxy, proxyFiles).Start();
				// The feeds the service reads for its users come through it too.
				WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + proxy, true);
				Console.WriteLine("Proxy at 127.0.0.1:" + proxy + " (set ProxyServerType 1, ProxyAddress http://127.0.0.1:" + proxy + ")");
			}
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
