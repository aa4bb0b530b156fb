/*
 * Collects search engine descriptors by loading each "*.ngsrch" file in the Data\Search folder
 * under the install path, parsing each with LoadSearchEngineInfoFromFile.
 */
using System.Collections;

namespace SelreLix.Data.Search {
    public class SearchFeedUtils {

        public static ArrayList GetSupportedSearchEngines() {
            ArrayList engines = new ArrayList();

            string searchDir = ConfigInfo.InstallPath + @"\Data\Search";
            string[] searchEngineFiles = System.IO.Directory.GetFiles(searchDir, "*.ngsrch");

            foreach (string file in searchEngineFiles) {
                // No exception is caught here, so one file that fails to load stops the whole list
                // from being returned.
                engines.Add(SearchEngineInfo.LoadSearchEngineInfoFromFile(file));
            }
            return engines;
        }
    }
}
