/*
 * Finds and starts the external Feed Station program at ConfigInfo.FeedStationExePath, optionally
 * passing a URL and a source as command-line switches. Launch reports success as a bool rather
 * than throwing.
 */
using System;
using SelreLix.Util;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;

namespace SelreLix
{
	public class FeedStation
	{
		public FeedStation()
		{
			
		}

		//Do we have the ability to launch a feed station client
		public static bool IsInstalled
		{
			get
			{
				bool isFSInstalled = false;
					
				if (System.IO.File.Exists(ConfigInfo.FeedStationExePath))
				{
					isFSInstalled = true;
				}
				
				return isFSInstalled;
			}
		}

		
		
		public static bool Launch()
		{
			return Launch("", "");
		}

		public static bool Launch(string url, string source)
		{
			bool launched = false;

			string launchArgs = "";
			
			// Quotes inside the URL become %22 so they cannot end the quoted argument. Example:
			// a"b becomes /url:"a%22b".
			if (url != null && url.Length > 0)
			{
				launchArgs += "/url:\"" + url.Replace("\"", "%22") + "\"";
				
			}

			if (source != null && source.Length > 0)
			{
				// Quotes are removed from the source, and the leading space stays even when no URL
				// switch precedes it.
				launchArgs += " /src:\"" + source.Replace("\"", "") + "\"";
			}

			try
			{
			
				// No IsInstalled check is made first; a missing executable throws, and the catch
				// logs it and returns false.
				Process.Start(ConfigInfo.FeedStationExePath, launchArgs);

				launched = true;
			}
			catch (Exception e)
			{
				Logger.Error("FeedStation.Launch {0} {1} : {2}", e, url, source, launchArgs);
				launched = false;
			}
			
		
			return launched;
		}
		
		
	}
}
