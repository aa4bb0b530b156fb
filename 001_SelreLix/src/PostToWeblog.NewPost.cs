using System;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix
{
	public partial class PostToWeblog
	{
		/// <summary>
		/// Opens an Outlook compose window on a new post in the news folder's Posted Items (Drafts
		/// when there is no news folder), quoting the given post or mail if any. Saving it there
		/// (Write) asks Post or Save, and Post sends it through the plug-in; closing it ends this
		/// instance. Until then the instance waits in pendingList, so Cleanup can unhook it at shutdown.
		/// </summary>
		public void StartNewPost(object quoteItem)
		{
			string title = "";
			string body = "";
			string categories = "";
			Outlook.PostItem quotedPost = quoteItem as Outlook.PostItem;
			Outlook.MailItem quotedMail = quoteItem as Outlook.MailItem;
			if (null != quotedPost)
			{
				body = _mapiHelp.GetHtmlBody(quotedPost.MAPIOBJECT);
				title = quotedPost.Subject;
				categories = quotedPost.Categories;
				saveFeedName = GetFeedNameFromPost(quotedPost);
				savePostLink = GetPostLinkFromPost(quotedPost);
				saveCustomData = GetCustomDataFromPost(quotedPost);
				quotedPostEid = quotedPost.EntryID;
			}
			else if (null != quotedMail)
			{
				body = _mapiHelp.GetHtmlBody(quotedMail.MAPIOBJECT);
				title = quotedMail.Subject;
				categories = quotedMail.Categories;
			}
			body = RemoveStylesheetLink(body);
			if (ConfigInfo.QuoteWithFeedName && saveFeedName.Length > 0)
			{
				body = AdjustQuoteLink(body, saveFeedName, savePostLink);
			}

			Outlook.MAPIFolder folder = postManager.GetSentPostsFolder();
			if (null == folder)
			{
				folder = new Outlook.Application().Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDrafts);
			}
			thePost = (Outlook.PostItem)folder.Items.Add(Outlook.OlItemType.olPostItem);
			NGUtils.ReleaseComObject(folder);
			thePost.Subject = title;
			thePost.Categories = categories;
			thePost.HTMLBody = body;

			((Outlook.ItemEvents_10_Event)thePost).Write += new Outlook.ItemEvents_10_WriteEventHandler(thePost_Write);
			((Outlook.ItemEvents_10_Event)thePost).Close += new Outlook.ItemEvents_10_CloseEventHandler(thePost_Close);
			pendingList.Add(this);
			thePost.Display(false);
		}

		public void RemovePostItemHandler()
		{
			if (null != thePost)
			{
				((Outlook.ItemEvents_10_Event)thePost).Write -= new Outlook.ItemEvents_10_WriteEventHandler(thePost_Write);
				((Outlook.ItemEvents_10_Event)thePost).Close -= new Outlook.ItemEvents_10_CloseEventHandler(thePost_Close);
			}
		}

		/// <summary>
		/// The user saved the item and is asked to post or save it: on Post its subject, HTML body
		/// and categories, with the quoted feed's name, link and custom data, go to the plug-in as
		/// an edited item; on Save it is only kept.
		/// </summary>
		private void thePost_Write(ref bool Cancel)
		{
			using (PostSavePrompt prompt = new PostSavePrompt())
			{
				if (prompt.ShowDialog() != DialogResult.Yes)
				{
					return;
				}
			}
			using (PostingStatus psForm = new PostingStatus(postManager, quotedPostEid))
			{
				psForm.Rss = GetRssFragment(thePost.Subject, thePost.HTMLBody, thePost.Categories, saveFeedName, savePostLink, saveCustomData, true);
				psForm.PlugIn = plugIn;
				psForm.Edited = true;
				psForm.ShowDialog();
			}
		}

		private void thePost_Close(ref bool Cancel)
		{
			RemovePostItemHandler();
			pendingList.Remove(this);
			Dispose();
		}
	}
}
