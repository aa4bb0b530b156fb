using System;
using System.Net;
using Microsoft.Win32;

namespace SelreLix.Aggregator
{
	/// <summary>
	/// Base class for all requests to the aggregator that simplifies 
	/// things like proxy server support.
	/// </summary>
	public class AggregatorRequest
	{
		/// <summary>
		/// Built once in the static constructor and shared by every request, so the version and OS
		/// text cannot change while the process runs.
		/// </summary>
		private static readonly string userAgent_;

		/// <summary>
		/// Milliseconds, so each request times out after 60 seconds.
		/// </summary>
		private const int defaultTimeout_ = 60000;

		static AggregatorRequest()
		{
			userAgent_ = VersionInfo.UserAgent+" (http://www.brightfeed.example; "+
				Environment.OSVersion + "; .NET CLR "+Environment.Version.ToString()+")";
		}

		/// <summary>
		/// Credentials are applied only when not null; otherwise the request keeps whatever
		/// WebRequest.Create gave it.
		/// </summary>
		public static WebRequest CreateRequest(string url, ICredentials credentials, bool allowZip)
		{
			WebRequest request;

			request = WebRequest.Create(url);
			if(credentials != null)
				request.Credentials = credentials;

			// Applied to every scheme, not just http, so file and ftp requests also give up after
			// the same 60 seconds.
			request.Timeout = defaultTimeout_;

			// Only http supports user-agents and gzip compression.
			if( request is HttpWebRequest )
			{
				// user agent string
				request.Headers["X-NGAPIToken"] = ConfigInfo.PRODUCT_TOKEN;
				((HttpWebRequest)request).UserAgent = userAgent_;

				// compression
				if(allowZip)
					request.Headers["Accept-Encoding"] = "deflate, gzip";

                ((HttpWebRequest)request).ConnectionGroupName = request.RequestUri.Host;

				// Keepalive is disabled when we have no credentials
				// because, for Proxy servers, keepalive uses NTLM 
				// authentication by default, which we do not 
				// use.  (We use Basic.)  In these cases, 
				// use of keepalive means that we only authenticate the first 
				// connection to the server on multiple threads, then re-use
				// connections on the thread.  Then these connections try to 
				// re-authenticate themselves, and fail to connect.  This solves
				// that.
				if (credentials == null && !IsAuthenticatedProxy())
					((HttpWebRequest)request).KeepAlive = false;
			}

			return request;
		}

		/// <summary>
		/// True when a proxy is configured and either default credentials or a named proxy user are
		/// set; a proxy with an empty user name counts as unauthenticated.
		/// </summary>
		public static bool IsAuthenticatedProxy()
		{
            ConfigInfo.ProxyType proxyType = ConfigInfo.ProxyServerType;

			// No proxy
			if (proxyType == ConfigInfo.ProxyType.NoProxy)
				return false;

			// Use default Credentials
			if (ConfigInfo.ProxyUseDefaultCredentials) 
				return true;

			// specific user defined
			if (ConfigInfo.ProxyUser.Length > 0) 
				return true;

			return false;
		}

	}
}
