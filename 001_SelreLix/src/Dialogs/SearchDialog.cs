using System;
using System.Windows.Forms;
using System.Web.Services.Protocols;
using System.Net.Sockets;


using SelreLix.FeedWebService;

using SelreLix.FindFeedsService;
using System.Xml.XPath;

#pragma warning disable 1591

namespace SelreLix.Dialogs
{
    internal delegate void SearchForFeedsDelegate(string[] searchTerms,
       Microsoft.Office.Core.CommandBarComboBox cbcmb, bool startSearch);

    internal delegate void UpdateAvailableDelegate(string currentVersion, string downloadUrl);

    internal delegate void ShowAlertsIconDelegate(bool show, int numAlerts, string message);
    internal delegate void ConnectionFailedAlertDeletage(string message);

    internal delegate void ShowBusyIconDelegate(bool show, int numNewPosts);

    internal delegate void ShowSyncServiceAvailableDelegate();

    internal delegate void ShowMachineIdErrorDelegate();

    internal delegate void ShowCredentialsErrorDelegate();

    internal delegate void SetFeedDispositionDelegate(int index, string disposition, bool feedComplete);
    /// <summary>
    /// Reports back through the return value and two out parameters. When called through
    /// BeginInvoke, numNewItems and itemsAddComplete are only filled in by EndInvoke.
    /// </summary>
    internal delegate string DoAddItemsDelegate(string folderName, string folderEID, PostItemInfo[] items,
        ExtensionManager extManager, int siteIndex, string disposition, int subscriptionID, bool folderType,
        FolderInfo.FolderType ftype, string podcastFolderID, out int numNewItems, out bool itemsAddComplete);

    internal delegate void DoAddItemDelegate(string folderName, string title, string description,
        string feedName, DateTime pubDate);

    internal delegate void ShowSubscriptionOverloadDelegate();

    internal delegate void MarkAllPostsReadDelegate();

    internal delegate void ShowTestConnectionDelegate();

    internal delegate void AddFeedsDelegate(string[] feeds);

    /// <summary>
    /// Callers may pass any number of extra values after statusMessage. With none, args is an empty
    /// array, but an explicit null passes null.
    /// </summary>
    public delegate void SetStatusDialogDelegate(string statusTitle, string statusMessage, params object[] args);

    public delegate void CloseStatusDialogDelegate();

    internal delegate void ManualFolderDoesNotExistDelegate(string folderName);
    internal delegate void ShowFetchFromSourceDelegate();

    internal delegate void DoSetTaskTrayTextDelegate(string text);
    internal delegate bool DoIsOnlineDelegate();

    internal delegate void InitGUIElementsDelegate(Connect connectObj);
    internal delegate void AddOutlookComboBox(Microsoft.Office.Core.CommandBarComboBox cbcmb, Connect connObj);
}

#pragma warning restore 1591
