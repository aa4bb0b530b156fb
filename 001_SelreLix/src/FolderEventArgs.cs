/*
 * Carries a folder's ids and names, with its previous parent and name, as event data.
 */
using System;

namespace SelreLix
{
	public class FolderEventArgs : System.EventArgs
	{
		public string FolderEID;
		public string ParentEID;
		public string OldParentEID;
		public string FolderName;
		public string OldFolderName;

		public FolderEventArgs()
		{
		}
	}
}
