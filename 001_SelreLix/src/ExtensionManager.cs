/*
 * Runs the configured extensions through each feed retrieval. The static constructor calls
 * LoadExtensions once, keeping only the configured entries whose type can actually be
 * instantiated. Each manager then wraps every kept entry in its own ExtensionInstance, and every
 * retrieval call is passed on to all of them in array order. PostProcessItem takes the id that
 * PreProcessItem returned, which ties the two calls for one item together across the instances.
 */
using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;

using NGExtension;

namespace SelreLix
{
	/// <summary>
	/// Summary description for ExtensionManager.
	/// </summary>
	public class ExtensionManager : IDisposable
	{
		#region Static
		static ExtensionInfo[] extensions;

        static ExtensionManager()
        {
            LoadExtensions();
        }

        public static bool ExtensionsLoaded()
        {
            // False when ConfigInfo.Extensions was null at load time, in which case no array was
            // built.
            return (extensions != null);
        }
		#endregion

		ExtensionInstance[] extInstances;

        int nextMsgId;

		#region instance vars
		#endregion instance vars

		#region constructor/destructors
		/// <summary>
		/// Requires ExtensionsLoaded() to be true; with extensions null, reading its Length throws
		/// NullReferenceException.
		/// </summary>
		public ExtensionManager()
		{
			// create the plugin instances
			this.extInstances = new ExtensionInstance[extensions.Length];
			for(int i = 0; i < extensions.Length; i++)
				extInstances[i] = new ExtensionInstance(extensions[i]);
		}

		~ExtensionManager()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Instances are disposed only on an explicit Dispose call; the finalizer passes false
			// and releases nothing.
			if (disposing)
			{
				foreach (ExtensionInstance ext in extInstances)
					ext.Dispose();
			}
		}
		#endregion constructor/destructors

		#region overrides
		#endregion overrides

		#region pseudo-overrides
		#endregion pseudo-overrides

		#region class methods

        ///////////////////////////////////////////////////////////////////////
        public void BeginRetrieve()
        {
            foreach (ExtensionInstance ext in extInstances)
                ext.BeginRetrieve();
        }

        ///////////////////////////////////////////////////////////////////////
        public int PreProcessItem(PostInfo postInfo, XmlNode originalItem, out bool createPost)
        {
            // default is true

            bool createItem = true;

            // for each extension
            this.nextMsgId++;

            // Every extension is called even after one has vetoed, and a single false suppresses
            // the post; for example, true, false, true gives createPost false. With no extensions,
            // createPost stays true. The id is 1 on the first call and grows by one per item.
            foreach (ExtensionInstance ext in this.extInstances)
            {
                bool tmpCreateItem = true;
                ext.PreProcessItem(this.nextMsgId, postInfo, originalItem, out tmpCreateItem);

                // clear the createItem flag if the extension says so
                if (tmpCreateItem == false)
                    createItem = false;
            }

            createPost = createItem;

            return this.nextMsgId;
        }

        ///////////////////////////////////////////////////////////////////////
        public void PostProcessItem(int msgId, object postItem, object appObj)
        {
            // call each extension
            foreach (ExtensionInstance ext in this.extInstances)
                ext.PostProcessItem(msgId, postItem, appObj);
        }

        ///////////////////////////////////////////////////////////////////////
        public void EndRetrieve()
        {
            foreach (ExtensionInstance ext in extInstances)
                ext.EndRetrieve();
        }

        ///////////////////////////////////////////////////////////////////////
        static void LoadExtensions()
        {
            ExtensionConfig[] extArray = ConfigInfo.Extensions;

            if (extArray != null)
            {
                ArrayList extInfos = new ArrayList();
                foreach (ExtensionConfig extConfig in extArray)
                {
                    ExtensionInfo extInfo = new ExtensionInfo(extConfig.AssemblyPath, extConfig.TypeName);

                    // The test instance only shows that the assembly and type can be created and
                    // is not kept; entries whose creation yields null are dropped.
                    IGarbeBexExtension extTest = extInfo.CreateInstance();

                    if (extTest != null)
                    {
                        extInfos.Add(extInfo);
                    }
                    
                }
                extensions = (ExtensionInfo[])extInfos.ToArray(typeof(ExtensionInfo));
            }
        }
        #endregion class methods

    }
}
