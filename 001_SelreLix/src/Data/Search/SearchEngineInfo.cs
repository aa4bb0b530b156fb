using System;
using System.Collections;

namespace SelreLix.Data.Search {

    /// <summary>
    /// This class implements a proprietary search engine descriptor
    /// </summary>

    public class SearchEngineInfo {

        static readonly string SEARCH_NAMESPACE = "http://a9.com/-/spec/opensearch/1.1/";
        static readonly string SEARCH_TERM_HOLDER = "{searchTerms}";
		
        string m_shortName;
        string m_url;

        public string ShortName {
            get { return m_shortName; }
        }

        public string Url {
            get { return m_url; }
        }

        /// <summary>
        /// Use this method to find a search engine info for the specified feed URL
        /// </summary>
        public static SearchEngineInfo GetSearchEngineInfoByUrl(ArrayList alSearchEngineInfos, string xmlUrl) {
        	
            SearchEngineInfo info = null;
            // Shorter or null addresses can never match, because only the first 20 characters are
            // compared. For example, any two addresses that share the first 20 characters count as
            // the same engine.
            if (xmlUrl == null || xmlUrl.Length < 20) {
                return info;
            }
            // get the URL part that we need - this gets everything but the search term
            // 20 chars should be enough (we don't have supported URLs less than 20 chars)
            string urlPrefix = xmlUrl.Substring(0, 20);

            string enginePrefix;
            // The first engine whose prefix matches wins, so the list order decides ties.
            foreach (SearchEngineInfo engine in alSearchEngineInfos) {
                // Engines without a usable template are skipped, since Substring would throw on
                // them.
                if (engine.Url == null || engine.Url.Length < 20) {
                    continue;
                }
                // get the URL part that we need - this gets everything but the search term
                // 20 chars should be enough (we don't have supported URLs less than 20 chars)
                enginePrefix = engine.Url.Substring(0, 20);
                if (enginePrefix.Equals(urlPrefix)) {
                    info = engine;
                    break;
                }
            }

            return info;
        }

        /// <summary>
        /// Loads a search engine descriptor from a specific file
        /// </summary>
        public static SearchEngineInfo LoadSearchEngineInfoFromFile(string fileName) {
            SearchEngineInfo result = new SearchEngineInfo();

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(fileName);
            
            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(doc.NameTable);
            // The prefix "search" is bound to the OpenSearch 1.1 namespace so the XPath queries
            // below match namespaced elements.
            nsmgr.AddNamespace("search", SEARCH_NAMESPACE);

            result.m_shortName = SelreLix.UtilXml.UtilXmlDoc.GetXmlNodeValue(doc, "/search:OpenSearchDescription/search:ShortName", nsmgr);

            // Only the Url element with type application/rss+xml is used. Without one, the address
            // stays empty.
            System.Xml.XmlNode syndicationFormatNode = doc.SelectSingleNode("/search:OpenSearchDescription/search:Url[@type='application/rss+xml']", nsmgr);
            if (syndicationFormatNode != null) {
                result.m_url = SelreLix.UtilXml.UtilXmlNode.GetAttributeValue(syndicationFormatNode, "template");
            }

            return result;
        }
        
        public SearchEngineInfo(string shortName, string url) {
            m_shortName = shortName;
            m_url = url;
        }

        public SearchEngineInfo () {
            // The fields start as empty strings, not null, so a descriptor without an RSS Url
            // still has a non-null Url.
            m_shortName = "";
            m_url = "";
        }

        /// <summary>
        /// Builds an URL using the specified term
        /// </summary>
        public string BuildUrl(string searchTerm) {
            // The term is URL-escaped before it replaces every {searchTerms} placeholder.
            return Url.Replace(SEARCH_TERM_HOLDER, Uri.EscapeDataString(searchTerm));
        }
    }

}
