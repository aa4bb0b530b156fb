using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.XPath;
using Outlook = Microsoft.Office.Interop.Outlook;
using ZenveVia;
using Syndication.Extensibility;

namespace QuabeRex
{
	/// <summary>
	/// This is the main component for the Publisher blog plug-in
	/// </summary>
	public class ZenveViaBlogExt : IBlogExtension
	{
		public ZenveViaBlogExt()
		{
		}

		#region IBlogExtension Members

		public string DisplayName
		{
			get
			{
				Version ver = Assembly.GetExecutingAssembly().GetName().Version;
				return string.Format("Publisher plug-in v{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
			}
		}

		public bool HasConfiguration
		{
			get
			{
				return true;
			}
		}

		public void Configure(IWin32Window parent)
		{
			ConfigurationManager cm = new ConfigurationManager(this);
			cm.ShowDialog(parent);
		}

		public bool HasEditingGUI
		{
			get
			{
				return false;
			}
		}

		public void BlogItem(IXPathNavigable rssFragment, bool edited)
		{
			try
			{
				string title = "";
				string body = "";
				string itemID = "";
				
				XPathNavigator nav = rssFragment.CreateNavigator();
				XPathNodeIterator it = nav.Select("/rss/channel/item/description");
				// Each loop keeps only the last matching node, so a fragment with several items
				// yields the values of the final one.
				while(it.MoveNext())
					body = it.Current.Value;

				it = nav.Select("/rss/channel/item/title");
				while(it.MoveNext())
					title = it.Current.Value;

				it = nav.Select("/rss/channel/item/link");
				while(it.MoveNext())
					itemID = it.Current.Value;


				// Categories are gathered once and then checked again for each selected blog,
				// since each blog has its own prefix and category list.
				ArrayList entryCategories = new ArrayList();

				it = nav.Select("/rss/channel/item/category");
				while(it.MoveNext())
					entryCategories.Add(it.Current.Value);


				BlogConfigurations blogConfigs = new BlogConfigurations(); 
				blogConfigs.Load();

				//check blogInfo[] for blogs that automatically post (without asking the user)
				SelectBlogsToPostToDialog dialog = new SelectBlogsToPostToDialog(blogConfigs.AllBlogConfigs);
				DialogResult dr = DialogResult.Cancel;

				// A single configured blog marked PostByDefault skips the selection dialog, so the
				// loop below reads SelectedBlogs from a dialog that was never shown.
				if(blogConfigs.AllBlogConfigs.Count == 1 && ((BlogConfigInfo)blogConfigs.AllBlogConfigs[0]).PostByDefault == true)
					dr = DialogResult.OK;
				else
					dr = dialog.ShowDialog();

				if(dr == DialogResult.OK)
				{
					foreach(BlogConfigInfo blogInfo in dialog.SelectedBlogs)
					{
						//check categories
						ArrayList validCategories = new ArrayList();
						ArrayList invalidCategories = new ArrayList();
						string prefix = blogInfo.CategoryPrefix + ": ";

						for(int i=0; i<entryCategories.Count; i++)
						{
							string currentCategory = (string)entryCategories[i];
							
							//first check to see if prefix exists in the category.  If so, 
							//strip off the prefix because we're going to check it against
							//the categories that are available on the blog
							if(blogInfo.CategoryPrefix.Length > 0 && currentCategory.IndexOf(prefix) > -1)
								currentCategory = currentCategory.Substring(prefix.Length, currentCategory.Length - prefix.Length);

							
							//now check it
							if(blogInfo.CategoryExists(currentCategory))
								validCategories.Add(currentCategory);
							else
								invalidCategories.Add(currentCategory);
						}

						//if invalid categories exist, prompt user whether to ignore and continue posting
						//or to stop posting the entry.
						if(invalidCategories.Count > 0)
						{
							CategoryErrors ce = new CategoryErrors(blogInfo.BlogAlias, invalidCategories, validCategories);

							// Cancel skips only this blog; the remaining selected blogs are still
							// posted.
							if(ce.ShowDialog() == DialogResult.Cancel)
								continue;
						}


						//used for logging
						StringWriter requestSBW = new StringWriter();
						StringWriter responseSBW = new StringWriter();
						string postLocation = "";

						try
						{
							string[] postCategories = null;
							bool publish = false;

							switch(blogInfo.PublishByDefault)
							{
								case PublishTypeEnum.Always:
									publish = true;
									break;
								case PublishTypeEnum.Never:
									publish = false;
									break;
								case PublishTypeEnum.Ask:
									publish = (MessageBox.Show("Would you like this entry to be published for '" + blogInfo.BlogAlias + "'?\r\n\r\nSelecting 'No' will still post this entry but it will be saved as a draft", "Publish Post?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) ? true : false;
									break;
								// An unset publish choice is treated as publishing rather than
								// saving a draft.
								case PublishTypeEnum.Unknown:
									publish = true;
									break;
							}

							MetaWeblogPost postInfo = null;

							//NOTE: In order for categories to work properly, the title should go before the body
							switch(blogInfo.BlogType)
							{
								case BlogTypeEnum.MSNSpaces:
								case BlogTypeEnum.MetaWeblogAPI:
									postInfo = new MetaWeblogPost();
									postInfo.Description = body;
									postInfo.Title = title;
									postInfo.Categories = (string[])validCategories.ToArray(typeof(string));
									postLocation = blogInfo.PostingUrl;

									try
									{
										// The boolean format is tried first; if the call throws,
										// it is retried with 0 and 1, and a plain MetaWeblog blog
										// is switched to the integer type for later posts.
										MetaWeblogAPI.NewPost(blogInfo.PostingUrl, blogInfo.BlogID, blogInfo.Username, blogInfo.Password, postInfo, publish, true, requestSBW, responseSBW);
									}
									catch
									{
										try
										{
											MetaWeblogAPI.NewPost(blogInfo.PostingUrl, blogInfo.BlogID, blogInfo.Username, blogInfo.Password, postInfo, publish, false, requestSBW, responseSBW);
											//if we're here, then the blog only accepts the 0 or 1 for publishing

											//if we're talking to an actual MetaWeblog blog (as opposed to a WP, Harbor, or CS),
											//then let's change this blog to handle 1's and 0's so we don't have failed ws requests the next time
											if(blogInfo.BlogType == BlogTypeEnum.MetaWeblogAPI)
												blogInfo.BlogType = BlogTypeEnum.MetaWeblogAPIIntBool;
										}
										catch(Exception ex)
										{
											throw ex;
										}
									}

									break;
								case BlogTypeEnum.MetaWeblogAPIIntBool:
								case BlogTypeEnum.BlogHarbor:
								case BlogTypeEnum.WordPress:
								case BlogTypeEnum.CommunityServer:
									postInfo = new MetaWeblogPost();
									postInfo.Description = body;
									postInfo.Title = title;
									postInfo.Categories = (string[])validCategories.ToArray(typeof(string));
									postLocation = blogInfo.PostingUrl;

									try
									{
										// Mirror of the case above: integer booleans first, then
										// TRUE and FALSE, switching an integer-typed blog back to
										// plain MetaWeblog when the second form succeeds.
										MetaWeblogAPI.NewPost(blogInfo.PostingUrl, blogInfo.BlogID, blogInfo.Username, blogInfo.Password, postInfo, publish, false, requestSBW, responseSBW);
									}
									catch
									{
										try
										{
											MetaWeblogAPI.NewPost(blogInfo.PostingUrl, blogInfo.BlogID, blogInfo.Username, blogInfo.Password, postInfo, publish, true, requestSBW, responseSBW);
											//if we're here, then the blog only accepts the TRUE and FALSE
											//see comments from above

											if(blogInfo.BlogType == BlogTypeEnum.MetaWeblogAPIIntBool)
												blogInfo.BlogType = BlogTypeEnum.MetaWeblogAPI;
										}
										catch(Exception ex)
										{
											throw ex;
										}
									}

									break;
								case BlogTypeEnum.AtomApiWsse:
								case BlogTypeEnum.MoveableType:
								case BlogTypeEnum.TypePad:
									//Note: format of title and body seem to matter for Moveable Type and
									//TypePad.  In other words, let's make sure the categories work.
									postCategories = (string[])validCategories.ToArray(typeof(string));
									postLocation = blogInfo.PostingUrl;
									ZenveVia.AtomAPI.PostToWeblog(blogInfo.PostingUrl, blogInfo.Username, blogInfo.Password, title, postCategories, body, publish, true, requestSBW, responseSBW);
									break;
								case BlogTypeEnum.AtomApi:
								case BlogTypeEnum.Blogger:
									postCategories = (string[])validCategories.ToArray(typeof(string));
									postLocation = blogInfo.PostingUrl;
									AtomAPI.PostToWeblog(blogInfo.PostingUrl, blogInfo.Username, blogInfo.Password, title, postCategories, body, publish, false, requestSBW, responseSBW);
									break;
								case BlogTypeEnum.BloggerAPI:
								case BlogTypeEnum.LiveJournal:
									//LiveJournal depends on appending "<title>" + title + "</title>" in front of the body because title is not allowed.
									postLocation = blogInfo.PostingUrl;
									BloggerAPI.NewPost(blogInfo.PostingUrl, blogInfo.BlogID, blogInfo.Username, blogInfo.Password, "<title>" + title + "</title>" + body, publish, requestSBW, responseSBW);
									break;
								// Unknown blogs post nothing but still reach the logging in
								// finally, with an empty location.
								case BlogTypeEnum.Unknown:
									break;
								default:
									throw new Exception("NGWConfirmBlogInfo.OnWizardBack(): Switch statement does not contain all possible cases (" + blogInfo.BlogType.ToString() + ")");
							}
						}
						catch(Exception ex)
						{
							// A failure for one blog is reported and the loop moves on to the next
							// blog.
							MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
						}
						finally
						{
							if(blogInfo.EnableLogging)
							{
								// A new logger is opened and closed for every blog so each log
								// file receives its own entry.
								WebServiceLogger wsLogger = new WebServiceLogger(blogInfo.LogFile, blogInfo.AlwaysAppendLog);
								wsLogger.AddWSCallToLog(postLocation, requestSBW.ToString(), responseSBW.ToString());
								wsLogger.CloseLogFile();
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				// Anything thrown before or outside the per-blog handling, such as loading
				// configurations, ends up here and stops the whole post.
				MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
			}
		}

		#endregion

		private void CheckCategories(ArrayList categories)
		{
		}

	}
}
