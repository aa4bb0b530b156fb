using System;
using System.Collections;
using System.Windows.Forms;
using SelreLix.Util;

namespace SelreLix
{
    /// <summary>
    /// Summary description for SummaryPageFolderInfo.
    /// </summary>
    internal class SummaryPageFolderInfo
    {
        /// <summary>
        /// FolderEID is not set by the constructor and stays null until assigned.
        /// </summary>
        public string FolderName;
        public string RenderStr;
        public string FolderEID;

        public SummaryPageFolderInfo( string folderName, string renderStr )
        {
            this.FolderName = folderName;
            this.RenderStr = renderStr;
        }
    }

    /// <summary>
    /// Orders folders by FolderName using culture-sensitive string comparison. A null FolderName on
    /// the first argument throws.
    /// </summary>
    internal class SummaryPageFolderInfoComparer : IComparer
    {
        public int Compare( object x, object y )
        {
            SummaryPageFolderInfo _x = (SummaryPageFolderInfo) x;
            SummaryPageFolderInfo _y = (SummaryPageFolderInfo) y;
            return _x.FolderName.CompareTo( _y.FolderName );
        }
    }
}
