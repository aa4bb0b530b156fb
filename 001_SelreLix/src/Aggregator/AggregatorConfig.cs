/*
 * Resolves where the subscription list lives: a per-user directory fetched once by the static
 * constructor and shared by all instances, a timestamped backup name built there, and a path
 * beside the running assembly. The private constructor means instances come only from Create.
 * InstallDir and InstallPath return the same static value.
 */
using System;
using System.IO;
using System.Reflection;


namespace SelreLix.Aggregator
{
	public class AggregatorConfig
	{
        // USER PROVIDED DATA
        public string subscriptionListFileName_ = "GarbeBexSubs.opml";
        public string backupSubscriptionListFileName_ = "GarbeBexSubs.opml.backup";

        const string defaultSubscriptionListFileName = "GarbeBexSubs.opml";
        private static string installDir;

        static AggregatorConfig()
        {
            installDir = NGUtils.GetUserAppDataPath();
        }

        public string InstallDir
        {
            get { return installDir; }
        }

        public static string InstallPath
        {
            get { return installDir; }
        }
        public string GetSubListFilenameWithTimestamp
        {
            get 
            {
                // Only the text before the first dot is kept, e.g. "GarbeBexSubs.opml" at
                // 14:05:09 on 3 Jul 2024 gives "GarbeBexSubs07032024020509.opml" in InstallPath.
                string[] nameParts =  subscriptionListFileName_.Split('.');
                // "hh" is a 12-hour clock with no AM/PM marker, so 02:05:09 and 14:05:09 on the
                // same day give the same name.
                return Path.Combine(InstallPath, nameParts[0] + DateTime.Now.ToString("MMddyyyyhhmmss") + ".opml"); 
            }
        }
        public string OriginalSubscriptionPath
        {
            get 
            {
                // Get the executing assembly to find its directory.
                string thisAssemPath = Assembly.GetExecutingAssembly().Location;
                string thisAssemDir = Path.GetDirectoryName(thisAssemPath);
                // The backslash is added here, and Path.Combine then adds no separator of its own.
                if (!thisAssemDir.EndsWith("\\"))
                {
                    thisAssemDir = thisAssemDir + "\\";
                }

                return Path.Combine(thisAssemDir, subscriptionListFileName_);
            }
        }

        private AggregatorConfig()
        {
        }

        public static AggregatorConfig Create()
        {
            return new AggregatorConfig();
        }
    }
}
