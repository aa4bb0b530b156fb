/*
 * Builds an OPML document from the Windows common feed list, and loads and drives optional
 * post-processing extensions. GetOPML walks the feed store's folder tree recursively, writing each
 * folder as an outline that wraps its subfolders and feeds. ExtensionInfo loads an assembly and
 * creates the extension type, yielding null on failure. ExtensionInstance wraps one extension and
 * pairs each message id's pre-processing result with its later post-processing call.
 */
using System;
using System.Collections;
using System.Resources;
using System.Reflection;
using Extensibility;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using SelreLix.Util;

namespace SelreLix
{
    public class MSCommonFeedListUtil
    {
        public MSCommonFeedListUtil()
        { }

        /// <summary>
        /// Returns the finished document from the OpmlCreator. Any failure is logged and rethrown,
        /// so callers never receive a partial document.
        /// </summary>
        public static System.Xml.XmlDocument GetOPML()
        {
            System.Xml.XmlDocument opml = null;
            try
            {
                OpmlCreator opmlCreator = new OpmlCreator();
                opmlCreator.StartOpmlDoc();

                Microsoft.Feeds.Interop.IFeedsManager feedsManager = new Microsoft.Feeds.Interop.FeedsManager();
                // The root is passed with isRoot true so it gets no folder outline of its own, and
                // its feeds and subfolders sit directly in the document.
                ReadFeedFolder(opmlCreator, (Microsoft.Feeds.Interop.IFeedFolder)feedsManager.RootFolder, true);

                opmlCreator.CloseOpmlDoc();

                opml = opmlCreator.OpmlDoc;
            }
            catch (Exception ex)
            {
                Logger.Error("MSCommonFeedListUtil.GetOPML: ", ex);
                throw ex;
            }


            return opml;
        }

        private static void ReadFeedFolder(OpmlCreator opmlCreator, Microsoft.Feeds.Interop.IFeedFolder ffParent)
        {
            ReadFeedFolder(opmlCreator, ffParent, false);
        }

        private static void ReadFeedFolder(OpmlCreator opmlCreator, Microsoft.Feeds.Interop.IFeedFolder ffParent, bool isRoot)
        {
            if (!isRoot)
            {
                opmlCreator.StartFolder(ffParent.Name);
            }

            // Subfolders are recursed into before this folder's feeds are added, so nested folders
            // come first within each folder.
            foreach (Microsoft.Feeds.Interop.IFeedFolder ff in (Microsoft.Feeds.Interop.IFeedsEnum)ffParent.Subfolders)
            {
                ReadFeedFolder(opmlCreator, ff);
            }


            foreach (Microsoft.Feeds.Interop.IFeed f in (Microsoft.Feeds.Interop.IFeedsEnum)ffParent.Feeds)
            {
                // A failure reading or adding one feed is swallowed, so the remaining feeds are
                // still listed.
                try
                {
                    // Null feed properties become empty strings. The name is passed as both of the
                    // first two arguments.
                    string title = f.Name == null ? "" : f.Name;
                    string description = f.Description == null ? "" : f.Description;
                    string xmlUrl = f.Url == null ? "" : f.Url;
                    string htmlUrl = f.Link == null ? "" : f.Link;

                    opmlCreator.AddSubscription(title, title, description, xmlUrl, htmlUrl);
                }
                catch { }

            }

            // Closes the outline opened by StartFolder above, keeping the nesting balanced.
            if (!isRoot)
            {
                opmlCreator.EndFolder();
            }

        }

    }

    internal class ExtensionInstance
    {
        private NGExtension.IGarbeBexExtension extension;
        /// <summary>
        /// Maps each message id to the object PreProcessItem returned, so PostProcessItem can pass
        /// it back to the extension.
        /// </summary>
        private Hashtable refObjects = new Hashtable();

        public ExtensionInstance(ExtensionInfo extInfo)
        {
            extension = extInfo.CreateInstance();
        }

        /// <summary>
        /// After this, extension is null and every other call does nothing.
        /// </summary>
        public void Dispose()
        {
            IDisposable disposable = extension as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }

            extension = null;
        }

        public void BeginRetrieve()
        {
            if (extension != null)
            {
                extension.BeginRetrieve();
            }
        }

        /// <summary>
        /// Without a loaded extension, createPost is true so the item is still posted.
        /// </summary>
        public void PreProcessItem(int msgId, NGExtension.PostInfo postInfo, System.Xml.XmlNode originalItem, out bool createPost)
        {
            if (extension != null)
            {
                object refObject = extension.PreProcessItem(postInfo, originalItem, out createPost);
                AddRefObject(msgId, refObject);
            }
            else
            {
                createPost = true;
            }
        }

        public void PostProcessItem(int msgId, object postItem, object appObj)
        {
            if (extension != null)
            {
                object refObject = GetRefObject(msgId);
                extension.PostProcessItem(refObject, postItem, appObj);
            }
        }

        public void EndRetrieve()
        {
            if (extension != null)
            {
                extension.EndRetrieve();
            }
        }

        private void AddRefObject(int msgId, object refObject)
        {
            // Hashtable.Add throws on a duplicate key, so each message id can be pre-processed
            // only once per instance.
            refObjects.Add(msgId, refObject);
        }

        private object GetRefObject(int msgId)
        {
            // An id that was never added gives null.
            return refObjects[msgId];
        }
    }

    /// <summary>
    /// Holds the assembly and type name for one extension. Load or creation failures surface only
    /// as a null instance.
    /// </summary>
    internal class ExtensionInfo
    {
        private Assembly assembly;
        private string typeName;

        public ExtensionInfo(string assemblyPath, string typeName)
        {
            this.typeName = typeName;
            try
            {
                // A load failure leaves assembly null, so CreateInstance returns null.
                assembly = Assembly.LoadFrom(assemblyPath);
            }
            catch (Exception)
            {
                assembly = null;
            }
        }

        public NGExtension.IGarbeBexExtension CreateInstance()
        {
            if (assembly == null)
            {
                return null;
            }

            try
            {
                // Returns null if the type is not found. A failed cast is caught below and also
                // gives null.
                return (NGExtension.IGarbeBexExtension)assembly.CreateInstance(typeName);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
