/*
 * Turns a blog type value into the label shown for it.
 */
using System;

namespace QuabeRex
{
	public class SupportedBlogSoftware
	{
		public SupportedBlogSoftware()
		{
		}
		
		public static string GetBlogTypeString(BlogTypeEnum btEnum)
		{
			// Unknown and any value with no case return this empty string.
			string btString = "";

			switch(btEnum)
			{
				// Both MetaWeblog values get the same label, so the label cannot tell them apart.
				case BlogTypeEnum.MetaWeblogAPI:
				case BlogTypeEnum.MetaWeblogAPIIntBool:
					btString = "MetaWeblog API";
					break;
				case BlogTypeEnum.MoveableType:
					btString = "Moveable Type";
					break;
				case BlogTypeEnum.TypePad:
				case BlogTypeEnum.WordPress:
				case BlogTypeEnum.Blogger:
				case BlogTypeEnum.LiveJournal:
				case BlogTypeEnum.BlogHarbor:
					// These use the enum member's own name; for example, WordPress gives
					// "WordPress".
					btString = btEnum.ToString();
					break;
				case BlogTypeEnum.AtomApi:
				case BlogTypeEnum.AtomApiWsse:
					btString = "Atom API";
					break;
				case BlogTypeEnum.BloggerAPI:
					btString = "Blogger API";
					break;
				case BlogTypeEnum.MSNSpaces:
					btString = "MSN Spaces";
					break;
				case BlogTypeEnum.CommunityServer:
					btString = "Community Server";
					break;
				case BlogTypeEnum.Unknown:
					btString = "";
					break;
			}

			return btString;
		}
	}
}
