/*
 * Merges subscriptions from an OPML outline into the inbox through an asynchronous web-service
 * job, then works out which feed URLs did not make it. MergeSubscriptions collects every outline's
 * xmlUrl and starts the job. It then polls the job's status, reloads the inbox from the returned
 * OPML and reports the URLs that are missing or private. GetFeedsThatFailedMerge takes that failed
 * list, re-fetches each feed and returns the titles of those still failing, marking them private.
 * Errors in either method are shown in a message box rather than thrown.
 */
using System;
using System.Collections;
using System.Threading;
using System.Xml;
using SelreLix.Aggregator;
using SelreLix.UtilXml;
using SelreLix.Util;
using System.Windows.Forms;

namespace SelreLix.UtilMergeSubscriptions {
    public class MergeSubscriptionsAsync
    {
        public static void MergeSubscriptions(SubscriptionManager inboxSubs, XmlDocument mergeOpml, int folderId, out ArrayList newXmlUrls, out ArrayList failedXmlUrls)
        {
            MergeSubscriptions(inboxSubs, mergeOpml.DocumentElement, folderId, out newXmlUrls, out failedXmlUrls);
        }

        /// <summary>
        /// Both out lists are created before the try block, so callers always get non-null lists,
        /// even when an error is shown and the merge stops partway.
        /// </summary>
        public static void MergeSubscriptions(SubscriptionManager inboxSubs, XmlElement mergeOpml, int folderId, out ArrayList newXmlUrls, out ArrayList failedXmlUrls)
        {
            newXmlUrls = new ArrayList();
            failedXmlUrls = new ArrayList();

            try
            {

                // The token is saved here and written back at the end, so whatever value the merge
                // or ReadFromOPML leaves in it is discarded.
                string globalSyncToken = inboxSubs != null ? inboxSubs.GlobalSyncToken : "";

                //Get xmlUrls added as seperate list so we can check if they are valid
                XmlNodeList mergeOutlines = mergeOpml.SelectNodes("//outline[@xmlUrl]");
                string mergeOutlineUrl;
                foreach (XmlNode mergeOutline in mergeOutlines)
                {
                    mergeOutlineUrl = UtilXmlNode.GetAttributeValue(mergeOutline, "xmlUrl");
                    newXmlUrls.Add(mergeOutlineUrl);
                }

                int handle = WebServiceManager.MergeSubscriptionsAsyc(mergeOpml, 0);

                string status = "";
                // Polls up to 30 times, sleeping 5 seconds after each unfinished check, so about
                // 150 seconds at most; if neither SUCCESS nor FAIL arrives, both branches below
                // are skipped and failedXmlUrls stays empty.
                for (int i = 0; i < 30; i++)
                {
                    status = WebServiceManager.GetAsyncStatus(handle);
                    if (status.ToUpper().Equals("SUCCESS") || status.ToUpper().Equals("FAIL")) break;
                    Thread.Sleep(5000);
                }

                if (status.ToUpper().Equals("SUCCESS") && inboxSubs != null)
                {
                    XmlElement result = WebServiceManager.GetAsyncResults(handle);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(result.OuterXml);

                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                    nsmgr.AddNamespace("ng", ConfigInfo.NG_EXT_NAMESPACE);
                    // The result element wraps the merged OPML as text in ng:Result, so it is
                    // parsed a second time into its own document.
                    string opmlXml = UtilXmlDoc.GetXmlNodeValue(doc, "//ng:Result", nsmgr);
                    doc = new XmlDocument();
                    doc.LoadXml(opmlXml);

                    inboxSubs.ReadFromOPML(doc.DocumentElement);

                    //Check for failed xmlUrls
                    foreach (string xmlUrl in newXmlUrls)
                    {
                        Subscription sub = inboxSubs.GetSubscriptionByXmlUrlHash(PostManager.CreateHash(xmlUrl));
                        // A URL counts as failed when no subscription has its hash or the matching
                        // one is private.
                        if (sub == null || sub.IsPrivate)
                        {
                            failedXmlUrls.Add(xmlUrl);
                        }
                    }
                }
                else if (status.ToUpper().Equals("FAIL"))
                {
                    // On FAIL every URL from the input is reported as failed, even when inboxSubs
                    // is null.
                    failedXmlUrls.AddRange(newXmlUrls);
                }
                if (inboxSubs != null)
                {
                    inboxSubs.GlobalSyncToken = globalSyncToken;
                }

            }
            catch (Exception e)
            {
                MessageBox.Show("ERROR: " + e.Message);
            }
            
        }

        public static ArrayList GetFeedsThatFailedMerge(SubscriptionManager inboxSubs, ArrayList failedXmlUrls)
        {
            ArrayList failedFeeds = new ArrayList();

            try
            {
                if (inboxSubs != null)
                {
                    foreach (string failedXmlUrl in failedXmlUrls)
                    {
                        Subscription feed = inboxSubs.GetSubscriptionByXmlUrlHash(PostManager.CreateHash(failedXmlUrl));
                        if (feed != null)
                        {
                            try
                            {
                                object miscObj = new object();
                                feed.RetrieveAndParse(DateTime.Now, false, false, false, miscObj, false);

                                RSSSubscription rssSub = feed as RSSSubscription;
                                // Only a redirect to a URL already in the inbox keeps the feed;
                                // any other outcome, including a fetch without error, marks it
                                // private and records its title.
                                if (rssSub != null && rssSub.IsRedirected && inboxSubs.GetSubscriptionByXmlUrlHash(PostManager.CreateHash(rssSub.RedirectURL)) != null)
                                {
                                    feed.url = rssSub.RedirectURL;
                                }
                                else
                                {
                                    feed.IsPrivate = true;
                                    failedFeeds.Add(feed.title);
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.Error("Error retrieving feed: ", e);
                                feed.IsPrivate = true;
                                failedFeeds.Add(feed.title);
                            }
                        }
                        else
                        {
                            Logger.Error("Could not find sub for xmlUrl '" + failedXmlUrl + "'");
                        }
                        
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            
            return failedFeeds;
        }
    }
}
