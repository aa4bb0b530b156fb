#pragma warning disable 1591

namespace SelreLix.Alerts
{
    /// <summary>
    /// The list of alerts currently available in the system.  Each individual alert within this
    /// grouping can be enabled or disabled from the Inbox preferences dialog
    /// </summary>
    public enum NGAlertType
    {
        //BEGIN SIDEBAR v1.x ALERTS
        /// <summary>
        /// Alert indicating that a feed has been removed from your synchronized subscription list
        /// </summary>
        DinoFeedRemoved,

        /// <summary>
        /// Alert indicating that the feed subscription the user is currently enjoying was
        /// imported from a test drive
        /// </summary>
        TestDriveRemoved,

        /// <summary>
        /// Alert indicating that the active Test Drive will expire soon.
        /// </summary>
        TestDriveWarning,

        /// <summary>
        /// Indicates a general failure with the sync process
        /// </summary>
        SyncFailed,
        //END SIDEBAR v1.x ALERTS

        /// <summary>
        /// Alert indicating that a feed has been removed from your online subscription list
        /// </summary>
        OnlineFeedRemoved,

        /// <summary>
        /// Alert indicating that a feed folder has been removed from your online subscription list
        /// </summary>
        OnlineFolderRemoved,

        /// <summary>
        /// Alert indicating that a feed redirected to another address
        /// </summary>
        FeedRedirect,

        /// <summary>
        /// Alert indicating that an update is available
        /// </summary>
        UpdateAvailable,

        /// <summary>
        /// Alert indicating that Inbox is not connected to the internet
        /// </summary>
        FailedInternetConnection,
    }

    /// <summary>
    /// Numbers follow declaration order: warnIcon 0, errorIcon 1, infoIcon 2. Inserting a member
    /// before the end shifts every later number, changing any value stored or compared as an
    /// integer.
    /// </summary>
    public enum NGAlertIcon
    {
        warnIcon,
        errorIcon,
        infoIcon
    }
}
#pragma warning restore 1591
