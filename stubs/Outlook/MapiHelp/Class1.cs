// Stands in for the add-in's native Extended-MAPI helper (MapiHelp.dll). It sets on a post what
// the Outlook object model cannot (sender, sent date, conversation, read state, flag), acting on
// the host's item behind MAPIOBJECT.
using System;
using System.Web;
using Microsoft.Office.Interop.Outlook;

namespace MapiHelp
{
	public class Class1
	{
		static StoredItem Item(object mapiObject)
		{
			StoredItem i = mapiObject as StoredItem;
			if (i == null) throw new ArgumentException("Not a MAPI message object.");
			return i;
		}

		public void FixPost(object mapiObject, string senderName, string fromAddr, DateTime sent, string conversationTopic,
			bool isRead, string storeId, bool setFlag, int requestFlag, int flagValue)
		{
			StoredItem i = Item(mapiObject);
			i.SenderName = senderName;
			i.SenderAddress = fromAddr;
			i.Sent = sent;
			i.ConversationTopic = conversationTopic;
			i.UnRead = !isRead;
			if (setFlag) SetFlag(mapiObject, requestFlag, flagValue);
		}

		/// <summary>requestFlag: 0 no flag, 1 complete, 2 marked with icon flagValue.</summary>
		public void SetFlag(object mapiObject, int requestFlag, int flagValue)
		{
			StoredItem i = Item(mapiObject);
			i.FlagStatus = requestFlag;
			i.FlagIcon = requestFlag == 2 ? flagValue : 0;
		}

		/// <summary>The EntryID of the Deleted Items folder of the store.</summary>
		public string GetWasteBasketID(string storeId)
		{
			foreach (Store s in NameSpace.Current.Stores)
				if (s.Id == storeId) return s.WasteBasketId;
			return null;
		}

		public string GetHtmlBody(object mapiObject)
		{
			StoredItem i = Item(mapiObject);
			if (i.BodyFormat == OlBodyFormat.olFormatHTML) return i.HTMLBody;
			return HttpUtility.HtmlEncode(i.Body ?? "").Replace("\n", "<br>\n");
		}
	}
}
