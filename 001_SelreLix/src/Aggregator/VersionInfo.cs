/*
 * Builds a static user agent string once from the executing assembly's major and minor version;
 * version 3.2 yields a string ending "/3.2".
 */
using System;
using System.Reflection;

namespace SelreLix.Aggregator
{
	public class VersionInfo
	{
        public static string UserAgent;

        static VersionInfo()
        {
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            UserAgent = string.Format("GarbeBex/{0}.{1}", v.Major, v.Minor);
        }
	}
}
