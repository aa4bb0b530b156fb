/*
 * Loads a blog-posting plug-in assembly from a plugins folder next to the running assembly, turns
 * a quoted Outlook post or mail item into an RSS 2.0 fragment, and hands that fragment with the
 * plug-in to a PostingStatus dialog. Callers construct an instance, call Init to load the plug-in,
 * then call Configure or PostThisItem; Configure and the dialog path of PostThisItem end in
 * Dispose, which drops the plug-in. The quoted body passes through stylesheet-link removal,
 * optional quote-link rewriting and ProcessDescription's regex clean-up before it becomes the item
 * description. A static list lets Cleanup release every instance placed in it.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using MapiHelp;
using Syndication.Extensibility;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SelreLix
{
	public partial class PostToWeblog : GlobalizedObject, IDisposable
	{
        private PostManager postManager;
        private Outlook.PostItem thePost = null;
        /// <summary>
        /// Static and shared by all instances, so Cleanup can reach each instance it holds.
        /// </summary>
        private static ArrayList pendingList = new ArrayList();
        private IBlogExtension plugIn;
        private Connect _connect;
        private MapiHelp.Class1 _mapiHelp;
		public PostToWeblog(PostManager postManager, Connect connect)
        {
            this.postManager = postManager;
            _connect = connect;
            _mapiHelp = _connect.GetMapiHelp();
        }

        /// <summary>
        /// Returns false when loading throws; a missing plug-in file also shows a message and
        /// clears the configured path, so the next LoadPlugin call returns null at once. A run
        /// without an exception returns true, including when LoadPlugin returns null for an empty
        /// path or for an assembly with no matching type.
        /// </summary>
        public bool Init()
        {
            try
            {
                plugIn = LoadPlugin();            
            }
            catch (System.IO.FileNotFoundException)
            {
                MsgBox("CantFindPlugin");
                ConfigInfo.PostingPlugInPath = "";
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the plug-in's own settings (the blog list) when it has any.
        /// </summary>
        public void Configure()
        {
            try
            {
                if (plugIn.HasConfiguration)
                    plugIn.Configure(null);
            }
            catch (Exception e)
            {
                MsgBox("PluginError", e.Message);
            }
            finally
            {
                // Runs whether or not the plug-in throws, so the plug-in is released after this
                // call and Init must run again before further use.
                Dispose();
            }
        }

        public void Dispose()
        {
            // Only plug-ins that implement IDisposable are disposed; the reference is cleared
            // either way, and the held Outlook post's COM wrapper is released.
            IDisposable pi = plugIn as IDisposable;
            if (null != pi)
            {
                pi.Dispose();
            }
            plugIn = null;
            if (null != thePost)
            {
                NGUtils.ReleaseComObject(thePost);
            }
        }

        /// <summary>
        /// Set only when the quoted item is a PostItem, then passed to PostingStatus.
        /// </summary>
        private string quotedPostEid = "";
        private string saveFeedName = "";
        private string savePostLink = "";
        private string saveCustomData = "";

        public void PostThisItem(object quoteItem)
        {
            bool pluginHasEditingGUI = false;         // does the plugin have an editing gui?
            // If the plug-in throws while reporting HasEditingGUI, the error is shown and nothing
            // else happens.
            try
            {
                pluginHasEditingGUI = plugIn.HasEditingGUI;
            }
            catch (Exception e)
            {
                MsgBox("PluginError", e.Message);
                return;
            }

            // The dialog path runs only when the plug-in has an editing GUI and PostAlwaysEdit is
            // off; otherwise StartNewPost takes the item.
            if (!ConfigInfo.PostAlwaysEdit && pluginHasEditingGUI)
            {
                string title = "";          // the subject of the post
                string quoteFeedName = "";
                string categories = ""; // supplied categories
                string feedname = "";   // the name of the feed
                string link = "";       // a link to the original item post
                string customData = ""; // a supplied entry for custom data
                string quotedPostBody = "";
                // A PostItem supplies feed name, link and custom data from user properties; a
                // MailItem supplies only body, subject and categories, so its fragment gets no
                // source or custom-data element; any other object leaves every field empty.
                Outlook.PostItem quotedPost = quoteItem as Outlook.PostItem;
                if (null != quotedPost)
                {
                    quotedPostBody = _mapiHelp.GetHtmlBody(quotedPost.MAPIOBJECT);
                    title = quotedPost.Subject;
                    categories = quotedPost.Categories;
                    feedname = GetFeedNameFromPost(quotedPost);
                    link = GetPostLinkFromPost(quotedPost);
                    customData = GetCustomDataFromPost(quotedPost);
                    quotedPostEid = quotedPost.EntryID;

                    // Set only when the feed name is quoted: AdjustQuoteLink then adds the source
                    // link.
                    if (ConfigInfo.QuoteWithFeedName)
                    {
                        quoteFeedName = feedname;
                    }
                }
                else
                {
                    Outlook.MailItem quotedMail = quoteItem as Outlook.MailItem;
                    if (null != quotedMail)
                    {
                        quotedPostBody = _mapiHelp.GetHtmlBody(quotedMail.MAPIOBJECT);
                        title = quotedMail.Subject;
                        categories = quotedMail.Categories;
                    }
                }

                // The ^ anchor without Multiline limits removal to a link tag at the very start of
                // the body.
                quotedPostBody = RemoveStylesheetLink(quotedPostBody);
                if (quoteFeedName.Length > 0)
                {
                    quotedPostBody = AdjustQuoteLink(quotedPostBody, quoteFeedName, link);
                }

                PostingStatus psForm = null;
                try
                {
                    psForm = new PostingStatus(postManager, quotedPostEid);
                    // Passing true routes the body through ProcessDescription before it becomes
                    // the item description.
                    psForm.Rss = GetRssFragment(title, quotedPostBody, categories, feedname, link, customData, true);
                    psForm.PlugIn = plugIn;
                    psForm.Edited = false;

                    psForm.ShowDialog();

                }
                catch (Exception e)
                {
                    MsgBox("PluginError", e.Message);
                }
                finally
                {
                    // Runs even if the dialog throws, releasing the plug-in once the dialog has
                    // closed.
                    Dispose();
                }
            }
            else
            {
                StartNewPost(quoteItem);
            }
        }

        /// <summary>
        /// Reads one named user property as a string and releases the property and collection COM
        /// wrappers in reverse order of acquisition; a missing collection or property gives an
        /// empty string, a null value gives null, and a non-string value makes the cast throw.
        /// </summary>
        protected string GetFeedNameFromPost(Outlook.PostItem pi)
        {
            string retval = "";
            Outlook.UserProperties ups = pi.UserProperties;
            if (null != ups)
            {
                Outlook.UserProperty up = ups[this._S("FeedName")];
                if (null != up)
                {
                    retval = (string)up.Value;
                    NGUtils.ReleaseComObject(up);
                    up = null;
                }
                NGUtils.ReleaseComObject(ups);
                ups = null;
            }
            return retval;
        }

        /// <summary>
        /// Same pattern as GetFeedNameFromPost, for the post's link property.
        /// </summary>
        protected string GetPostLinkFromPost(Outlook.PostItem pi)
        {
            string retval = "";
            Outlook.UserProperties ups = pi.UserProperties;
            if (null != ups)
            {
                Outlook.UserProperty up = ups[this._S("PostLink")];
                if (null != up)
                {
                    retval = (string)up.Value;
                    NGUtils.ReleaseComObject(up);
                    up = null;
                }
                NGUtils.ReleaseComObject(ups);
                ups = null;
            }
            return retval;
        }

        /// <summary>
        /// Same pattern again, but the property is looked up by a literal name rather than through
        /// _S.
        /// </summary>
        protected string GetCustomDataFromPost(Outlook.PostItem pi)
        {
            string retval = "";
            Outlook.UserProperties ups = pi.UserProperties;
            if (null != ups)
            {
                Outlook.UserProperty up = ups["PostCustomData"];
                if (null != up)
                {
                    retval = (string)up.Value;
                    NGUtils.ReleaseComObject(up);
                    up = null;
                }
                NGUtils.ReleaseComObject(ups);
                ups = null;
            }
            return retval;
        }

        protected string AdjustQuoteLink(string body, string feedname, string link)
        {
            // The non-greedy .*? removes each ngpostlinks paragraph on its own; without Singleline
            // the dot does not cross line breaks, so only paragraphs written on one line match.
            System.Text.RegularExpressions.Regex reLink = new System.Text.RegularExpressions.Regex("<p class=\"ngpostlinks\">.*?</p>");
            string newBody = reLink.Replace(body, "");

            // With link L and feed name F this appends <br>[<a class="ngquotelink"
            // href="L">F</a>]; an empty link adds nothing, leaving the body with only the
            // paragraphs removed.
            if (link.Length > 0)
            {
                newBody += string.Format("<br>[<a class=\"ngquotelink\" href=\"{0}\">{1}</a>]", link, feedname);
            }

            return newBody;
        }

        protected string RemoveStylesheetLink(string body)
        {
            System.Text.RegularExpressions.Regex rePost = new System.Text.RegularExpressions.Regex("^<link[^>]*>");
            return rePost.Replace(body, "");
        }

        protected XmlDocument GetRssFragment(string subject, string body, string categories, string feedName, string postLink, string customData, bool processDescription)
        {
            XmlDocument doc = new XmlDocument();

            // Builds rss version 2.0 with one channel whose title, link and description are fixed
            // literal texts, and a single item that carries the actual content.
            XmlNode rssNode = doc.CreateElement("rss");
            XmlAttribute xa = doc.CreateAttribute("version");
            xa.Value = "2.0";
            rssNode.Attributes.Append(xa);
            doc.AppendChild(rssNode);

            XmlNode channelNode = doc.CreateElement("channel");
            rssNode.AppendChild(channelNode);

            XmlNode titleNode = doc.CreateElement("title");
            titleNode.InnerText = "channelTitle";
            channelNode.AppendChild(titleNode);

            XmlNode linkNode = doc.CreateElement("link");
            linkNode.InnerText = "channelLink";
            channelNode.AppendChild(linkNode);

            XmlNode descNode = doc.CreateElement("description");
            descNode.InnerText = "channelDescription";
            channelNode.AppendChild(descNode);

            XmlNode itemNode = doc.CreateElement("item");
            channelNode.AppendChild(itemNode);

            XmlNode itemTitleNode = doc.CreateElement("title");
            itemTitleNode.InnerText = subject;
            itemNode.AppendChild(itemTitleNode);

            XmlNode itemDescNode = doc.CreateElement("description");
            if (processDescription)
            {
                itemDescNode.InnerText = ProcessDescription(body);
            }
            else
            {
                itemDescNode.InnerText = body;
            }
            itemNode.AppendChild(itemDescNode);

            // add categories
            if (categories != null && categories.Length > 0)
            {
                // Categories are split on commas, trimmed, and empty pieces skipped: "News, ,Tech
                // " yields two category elements, News and Tech.
                string[] categoryArray = categories.Split(new char[] { ',' });

                foreach (string s in categoryArray)
                {
                    string scat = s.Trim();
                    if (scat.Length > 0)
                    {
                        XmlNode itemCatNode = doc.CreateElement("category");
                        itemCatNode.InnerText = scat;
                        itemNode.AppendChild(itemCatNode);
                    }
                }
            }

            // A source element appears when either value is set, so its url attribute is empty
            // when only the feed name is known.
            if (feedName.Length > 0 || postLink.Length > 0)
            {
                XmlNode itemSourceNode = doc.CreateElement("source");
                XmlAttribute urlAttrib = doc.CreateAttribute("url");
                urlAttrib.Value = postLink;
                itemSourceNode.Attributes.Append(urlAttrib);
                itemSourceNode.InnerText = feedName;
                itemNode.AppendChild(itemSourceNode);
            }

            if (customData.Length > 0)
            {
                // The three-argument CreateElement puts the element in the given namespace under
                // the ng prefix, and serialization adds the matching xmlns declaration.
                XmlNode ng = doc.CreateElement("ng", "customData", "http://garbebex.com/schema/extensions");
                ng.InnerText = customData;
                itemNode.AppendChild(ng);
            }

            return doc;
        }

        /// <summary>
        /// Returns null for an empty configured path; otherwise the path is taken relative to the
        /// plugins folder, and the first type in the assembly that IsAssignableFrom accepts is
        /// created through its parameterless constructor. Load and creation exceptions pass up to
        /// Init.
        /// </summary>
        private IBlogExtension LoadPlugin()
        {
            string pluginPath = ConfigInfo.PostingPlugInPath;
            if (pluginPath.Length == 0)
            {
                return null;
            }
            string fullPluginPath = GetPlugInDirectory() + pluginPath;

            Type interfaceType = typeof(IBlogExtension);
            Assembly newPlugInAssembly = System.Reflection.Assembly.LoadFrom(fullPluginPath);
            Type[] assemblyTypes = newPlugInAssembly.GetTypes();
            foreach (Type assemblyType in assemblyTypes)
            {
                if (interfaceType.IsAssignableFrom(assemblyType))
                {
                    return (IBlogExtension)System.Activator.CreateInstance(assemblyType);
                }
            }

            return null;
        }

        private string GetPlugInDirectory()
        {
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string directory = System.IO.Path.GetDirectoryName(path);
            // For an assembly at C:\App\Addin.dll this yields C:\App\plugins\; the EndsWith check
            // avoids a doubled separator when the directory is a drive root such as C:\.
            if (!directory.EndsWith("\\"))
            {
                directory += "\\";
            }
            return directory + @"plugins\";
        }

        protected string ProcessDescription(string desc)
        {
            // An empty description is returned unchanged, skipping every later step.
            if (desc.Length == 0)
            {
                return desc;
            }

            // Greedy [\s\S]* spans from the first body tag to the last closing body tag, across
            // line breaks; without a body element the whole text is kept.
            Regex regex = new Regex("<body[^>]*>(?<content>[\\s\\S]*)</body>", RegexOptions.IgnoreCase);
            Match m = regex.Match(desc);
            if (m.Success)
            {
                desc = m.Groups["content"].Value;
            }

            if (ConfigInfo.PostRemoveFontTags)
            {
                // The four font regexes strip face and size attributes from font tags, the quoted
                // form first and then the unquoted one; the greedy start group backtracks to the
                // last such attribute, so <font face="Arial" color=red> becomes <font  color=red>.
                regex = new Regex("(?<start><font[^>]*)(?<face>face=['\"][^'\"]*['\"][^ >]*)(?<end>[ >])", RegexOptions.IgnoreCase);
                desc = regex.Replace(desc, "${start}${end}");

                regex = new Regex("(?<start><font[^>]*)(?<face>face=[^ >]*)(?<end>[ >])", RegexOptions.IgnoreCase);
                desc = regex.Replace(desc, "${start}${end}");

                regex = new Regex("(?<start><font[^>]*)(?<size>size=['\"][^'\"]*['\"][^ >]*)(?<end>[ >])", RegexOptions.IgnoreCase);
                desc = regex.Replace(desc, "${start}${end}");

                regex = new Regex("(?<start><font[^>]*)(?<size>size=[^ >]*)(?<end>[ >])", RegexOptions.IgnoreCase);
                desc = regex.Replace(desc, "${start}${end}");

                // These remove a font-size or font-face declaration only when it is the first in
                // the style value, since [^'";]* cannot cross a semicolon: style="font-size:10pt"
                // becomes style="", which the span step below then unwraps.
                regex = new Regex("(?<start><[^>]*style=['\"][^'\";]*)(?<size>font-size:[^'\";]*)(?<end>['\";][^>]*[ >])", RegexOptions.IgnoreCase);
                desc = regex.Replace(desc, "${start}${end}");

                regex = new Regex("(?<start><[^>]*style=['\"][^'\";]*)(?<size>font-face:[^'\";]*)(?<end>['\";][^>]*[ >])", RegexOptions.IgnoreCase);
                desc = regex.Replace(desc, "${start}${end}");

                // nested fonts
                regex = new Regex(@"<font\s*> (?<middle>(?> <font (?<DEPTH>) | </font (?<-DEPTH>) | .? )*?) (?(DEPTH)(?!)) </font>", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                // The nested-font pattern unwraps font tags left with no attributes and keeps
                // their content; the DEPTH balancing group counts inner font tags so the matched
                // closing tag is the partner, (?(DEPTH)(?!)) rejects unbalanced text, and
                // IgnorePatternWhitespace makes the pattern's spaces insignificant.
                string last = "", next = desc;
                // Repeats while a pass still changes the text, at most five passes, because one
                // Replace call does not rescan the content it has just inserted, so inner layers
                // need another pass.
                for (int i = 0; last != next && i < 5; ++i)
                {
                    last = next;
                    next = regex.Replace(last, "${middle}");
                }
                desc = next;

                // nested spans
                regex = new Regex(@"<span\ +(style=(''|""""))?\s*> (?<middle>(?> <span (?<DEPTH>) | </span (?<-DEPTH>) | .? )*?) (?(DEPTH)(?!)) </span>", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                // The span pattern unwraps spans with an empty style attribute or none; its
                // escaped space requires at least one real space after span, so a bare <span> does
                // not match.
                last = ""; next = desc;
                for (int i = 0; last != next && i < 5; ++i)
                {
                    last = next;
                    next = regex.Replace(last, "${middle}");
                }
                desc = next;
            }

            if (ConfigInfo.PostCleanHtml)
            {
                if (ConfigInfo.PostCleanRemovePrefixes)
                {
                    // Removes any opening or closing tag whose name has a prefix, such as <o:p>
                    // and </o:p>, keeping the text between them; ordinary attributes with colons
                    // do not match because the colon must follow the name directly.
                    regex = new Regex(@"<[\s]*/?\w*:[^>]*>");
                    desc = regex.Replace(desc, "");
                }

                if (ConfigInfo.PostCleanRemoveSpans)
                {
                    // unwrap spans with class names generated by Word 2003
                    regex = new Regex(@"<span\s+class=['""]?[0-9]{9}-[0-9]{8}['""]?\s*> (?<middle>(?> <span (?<DEPTH>) | </span (?<-DEPTH>) | .? )*?) (?(DEPTH)(?!)) </span>", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                    // The class value must be nine digits, a hyphen and eight digits, optionally
                    // quoted; unwrapping works as for fonts, with up to five passes.
                    string last = "", next = desc;
                    for (int i = 0; last != next && i < 5; ++i)
                    {
                        last = next;
                        next = regex.Replace(last, "${middle}");
                    }
                    desc = next;
                }

                if (ConfigInfo.PostCleanRemoveXmlns)
                {
                    // remove Word 2003 xmlns
                    regex = new Regex(@"< *\?xml:namespace[^>]*?>");
                    // Drops each <?xml:namespace ...> instruction wherever it appears in the text.
                    desc = regex.Replace(desc, "");
                }
            }

            // keep <pre> </pre> blocks together, eliminate vertical whitespace, return only the resulting horizontal whitespace
            regex = new Regex(@"(<pre\s*>(?> <pre (?<DEPTH>) | </pre (?<-DEPTH>) | .? )* (?(DEPTH)(?!))</pre\s*>) | [^\r\n]+", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
            // Each match is either a whole pre block, line breaks included through Singleline, or
            // a run of characters without line breaks; joining them with single spaces turns
            // "a\r\nb" into "a b" while pre content keeps its lines, and text made only of line
            // breaks becomes empty.
            MatchCollection matches = regex.Matches(desc);

            string newDesc = "";
            for (int i = 0; i < matches.Count; ++i)
            {
                if (newDesc.Length > 0)
                {
                    newDesc += " ";
                }
                newDesc += matches[i].Value;
            }
            desc = newDesc;

            return desc;
        }

        /// <summary>
        /// Removes the post-item handler and disposes each non-null instance in the shared list.
        /// </summary>
        public static void Cleanup()
        {
            foreach (PostToWeblog p2w in pendingList)
            {
                if (null != p2w)
                {
                    p2w.RemovePostItemHandler();
                    p2w.Dispose();
                }
            }
        }
    }
}
