/*
 * Checks that WebServiceManager.GetLocations sends its request to the Location service under the
 * configured base URL, with Basic credentials taken from ConfigInfo. A local HttpListener serves
 * requests on a background task. It answers a 401 challenge until a request carries an
 * Authorization header, then returns a SOAP response holding one location. The four ConfigInfo
 * settings are saved first and restored in finally.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SelreLix;
using Xunit;

namespace SelreLix.Tests.Services
{
	/// <summary>
	/// xUnit does not run tests in the same collection in parallel, which matters because these
	/// tests change static ConfigInfo settings.
	/// </summary>
	[Collection("ServiceSettings")]
	public class WebServiceManagerTests
	{
		[Fact]
		public void CallGoesToTheBaseUrlWithTheUsersCredentials()
		{
			// Binding port 0 gets a free port from the system. It is released at once so
			// HttpListener can take it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();

			string path = null, auth = null;
			// The task answers at most three requests. The path and auth values always come from
			// the last request it read.
			Task server = Task.Run(() =>
			{
				// The first try carries no credentials: a challenge, then the answer.
				for (int i = 0; i < 3; i++)
				{
					HttpListenerContext c = listener.GetContext();
					path = c.Request.Url.AbsolutePath;
					auth = c.Request.Headers["Authorization"];
					if (auth == null)
					{
						c.Response.StatusCode = 401;
						c.Response.AddHeader("WWW-Authenticate", "Basic realm=\"ngws\"");
						c.Response.Close();
						continue;
					}
					// This is a SOAP envelope whose GetLocationsResult is a string array with the
					// single entry "Home".
					byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
						+ "<GetLocationsResponse xmlns=\"http://services.garbebex.com/ngws/\"><GetLocationsResult><string>Home</string></GetLocationsResult></GetLocationsResponse></soap:Body></soap:Envelope>");
					c.Response.ContentType = "text/xml; charset=utf-8";
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
					return;
				}
			});

			string oldBase = ConfigInfo.NGOSBaseURL, oldMethod = ConfigInfo.AuthenticationMethod, oldUser = ConfigInfo.NGOSUsername, oldPassword = ConfigInfo.NGOSPassword;
			try
			{
				ConfigInfo.NGOSBaseURL = "http://127.0.0.1:" + port + "/base/";
				ConfigInfo.AuthenticationMethod = "Basic";
				ConfigInfo.NGOSUsername = "ann";
				ConfigInfo.NGOSPassword = "s3cret";

				string[] locations = WebServiceManager.GetLocations();

				// Wait returns false if no authenticated request arrived within 10 seconds, and
				// the test then fails here.
				Assert.True(server.Wait(10000));
				Assert.Equal("/base/ngws/svc/Location.asmx", path);
				// A Basic header is "Basic " followed by the Base64 of "user:password" in UTF-8.
				Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ann:s3cret")), auth);
				Assert.Equal(new string[] { "Home" }, locations);
			}
			finally
			{
				ConfigInfo.NGOSBaseURL = oldBase;
				ConfigInfo.AuthenticationMethod = oldMethod;
				ConfigInfo.NGOSUsername = oldUser;
				ConfigInfo.NGOSPassword = oldPassword;
				// Closing the listener in finally frees the port even when an assertion fails.
				listener.Close();
			}
		}
	}
}
