/*
 * Declares shared enums for activation, credentials, retrieval mode, manual sync and install type,
 * plus delegates for retrieve and folder events. The explicit numeric values fix each enum's
 * integer code wherever those numbers are stored or compared.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel.Design;

using SelreLix.Dialogs;
using SelreLix.Aggregator;

using GarbeBex;

#pragma warning disable 1591

namespace SelreLix
{
    public enum ActivationStateEnum
    {
        Synced = 0,
        NotSynced = 1,
        Disabled = 2,
        NGES = 3
    }

    public enum CredentialType { 
        None = 0, 
        System = 1, 
        Other = 2 
    }

    public enum RetrieveMode
    {
        All = 0,
        Interval = 1,
        Global = 2,
        Specific = 3
    }

    public enum ManualSyncMode
    {
        ReplaceOnlineWithLocal = 0,
        ReplaceLocalWithOnline = 1,
        Merge = 2
    }

    public enum InstallType
    {
        NGOS = 0,
        /// <summary>
        /// NGES takes the value 1 implicitly, one past NGOS.
        /// </summary>
        NGES
    }

    #region Outlook Event Definitions and GarbeBex Delegates

    public delegate void StartRetrieveEventHandler(object sender, EventArgs e);
    public delegate void EndRetrieveEventHandler(object sender, RetrieveCompleteEventArgs e);

    /// <summary>
    /// Event args for folder changes.
    /// </summary>
    public delegate void FolderEventHandler(object sender, FolderEventArgs eventArgs);

    /// <summary>
    /// Same shape as FolderEventHandler, plus the type of the added folder.
    /// </summary>
    public delegate void FolderAddEventHandler(object sender, FolderEventArgs eventArgs, FolderInfo.FolderType ftype);

    #endregion

    /// <summary>
    /// Used to signal the folder information has been changed
    /// </summary>
    public delegate void FolderInfoChangedEventHandler(object sender, object args);
}
#pragma warning restore 1591
