/*
 * Adds user name, password and domain strings to FeedInfo, each starting empty and read or set
 * through plain properties.
 */
using System.Windows.Forms;

using SelreLix.FindFeedsService;

namespace SelreLix.UtilOpml
{
	public class TreeViewFeedInfo : FeedInfo
	{
		
		string userName = "";
		string password = "";
		string domain = "";

		public TreeViewFeedInfo()
		{
		}

		public string Username
		{
			get{return userName;}
			set{userName = value;}
		}

		public string Password
		{
			get{return password;}
			set{password = value;}
		}

		public string Domain
		{
			get{return domain;}
			set{domain = value;}
		}
	}




}
