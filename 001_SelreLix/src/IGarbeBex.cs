/*
 * Exposes adding subscriptions, rendering post summaries and related links, showing options and
 * wizards, and handling posts to COM callers under a fixed interface ID. A post is addressed by an
 * entry ID and store ID pair.
 */
using System;
using System.Runtime.InteropServices;

namespace SelreLix
{
    [ComVisible(true)]
    [Guid("946E85E8-2C26-4ad0-BCD4-1EF7DD943055")]
    public interface IGarbeBex
    {
        string AddSubscription(string url);

        string AddSubscription2(string feedUrl, bool defaultCredentials, bool NGOSCredentials, 
            string user, string password, string domain, ref int statusCode);

        string RenderSummary(string entryId, string storeId, [In, Out] ref string summary, [In, Out] ref string stylesheetName);

        string RenderSummaryForFolder(string entryId, string storeId, string prefix);

        void ShowOptions();

        void PostEntryToWeblog(string entryId, string storeId);

        string RenderRelatedLinks(string entryId, string storeId);

        void ShowFeedWizard();

        /// <summary>
        /// The argument order differs here: storeId comes first, unlike RenderSummary,
        /// PostEntryToWeblog and ClipPost, which take entryId first.
        /// </summary>
        void MarkPostRead(string storeId, string entryId);

        void DeletePost(string storeId, string entryId);

        void SyncReadStates();

        void GetNews();

        void ClipPost(string entryId, string storeId);
    }
}
