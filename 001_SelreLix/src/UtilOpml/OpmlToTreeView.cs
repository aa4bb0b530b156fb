using System;
using System.Xml; 
using System.Windows.Forms;
using SelreLix.UtilXml;

namespace SelreLix.UtilOpml
{
	/// <summary>
	/// Creates tree view from OPML
	/// </summary>
	public class OpmlToTreeView
	{
		public event AddTreeNodeDelegate OnAddTreeNode;
		private bool foldersOnly=false;
		private bool includeEmptyFolders=false;
		
		public OpmlToTreeView() {}

        public TreeView TransformOpmlToTreeView(TreeView treeView, string opml, bool isFile) 
        {
            return TransformOpmlToTreeView(treeView, opml, isFile, false, false, false, "");
        }
		/// <summary>
		/// The folder flags are stored in fields because the recursive outline walk reads them
		/// instead of taking them as parameters.
		/// </summary>
		public TreeView TransformOpmlToTreeView(TreeView treeView, string opml, bool isFile, bool foldersOnly, bool includeEmptyFolders, bool includeBaseFolder, string baseFolderName) 
		{
			this.foldersOnly = foldersOnly;
			this.includeEmptyFolders = includeEmptyFolders;
			
			// create doc object
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities are never fetched while the OPML loads.
			doc.XmlResolver = null;

			// load from file if isFile=true, else from xml string
			if (isFile)
				doc.Load(opml);
			else
				doc.LoadXml(opml);

			// check for linked OPML
			XmlNodeList xmlNodes = doc.SelectNodes("//outline[@type='link']");
			// Any link outline anywhere in the document rejects the whole load before any node
			// reaches the tree.
			if (xmlNodes.Count > 0)
			{
				throw new LinkedOpmlException("The opml document passed in includes other linked OPML documents which is not supported");
			}

			// add to tree view...
			TreeNodeCollection AddNodeColl = treeView.Nodes;
			if (includeBaseFolder) 
			{
				TreeNode baseNode = new TreeNode(baseFolderName);
				// Nodes reach the tree only through OnAddTreeNode; with no handler, the base
				// folder and every node under it are never added.
				if(OnAddTreeNode != null)
					OnAddTreeNode(AddNodeColl, baseNode);
				AddNodeColl = baseNode.Nodes;
			} 


			XmlNodeList outlines = doc.SelectNodes("/opml/body/outline");
		
			foreach (XmlNode outline in outlines)
			{
				ProcessOutlineElement(outline, AddNodeColl);
			}

			// Always returns null; callers see the result only through the TreeView passed in.
			return null;
		}

		void ProcessOutlineElement(XmlNode xnOutline, TreeNodeCollection tvNodeCollection)
		{
			// A missing attribute gives an empty string once trimmed, so each empty check below
			// also covers a missing attribute.
			string xmlUrl = SelreLix.UtilXml.UtilXmlNode.GetAttributeValueByXPath(xnOutline,"@xmlurl|@xmlUrl", null).Trim();
			string outlineType = SelreLix.UtilXml.UtilXmlNode.GetAttributeValueByXPath(xnOutline,"@type", null).Trim();
			string title = SelreLix.UtilXml.UtilXmlNode.GetAttributeValueByXPath(xnOutline,"@title|@text", null).Trim();
			bool isFolder = false;
			TreeNode tvNode=null;

			// Add node to the tree view
			if (xmlUrl.Length > 0 && !foldersOnly) 
			{
				// add feed data to tree node
				if (outlineType=="" || outlineType.ToLower() == "rss") 
				{ 
					// Get feed data
					string feedDescription = SelreLix.UtilXml.UtilXmlNode.GetAttributeValueByXPath(xnOutline,"@description", null).Trim();
					string feedHtmlUrl = SelreLix.UtilXml.UtilXmlNode.GetAttributeValueByXPath(xnOutline,"@htmlurl|@htmlUrl", null).Trim();
					string subscriberCount = SelreLix.UtilXml.UtilXmlNode.GetAttributeValueByXPath(xnOutline,"@SubscriberCount", null).Trim();
					string ngUsername = SelreLix.UtilXml.UtilXmlNode.GetAttributeValue(xnOutline,"username", ConfigInfo.NG_OPML_URL).Trim();
					string ngPassword = SelreLix.UtilXml.UtilXmlNode.GetAttributeValue(xnOutline,"passwordenc", ConfigInfo.NG_OPML_URL).Trim();
					// Only a non-empty value is decrypted, so an empty password stays empty.
					if (ngPassword.Length > 0) 
						ngPassword = NGUtils.DecryptString(ngPassword);
					string domain = SelreLix.UtilXml.UtilXmlNode.GetAttributeValue(xnOutline,"domain", ConfigInfo.NG_OPML_URL).Trim();

					// set feed data
					TreeViewFeedInfo tvFI = new TreeViewFeedInfo();
					tvFI.Title = title;
					tvFI.Description = feedDescription;
					tvFI.XmlUrl = xmlUrl;
					tvFI.HtmlUrl = feedHtmlUrl;
					tvFI.Username = ngUsername;
					tvFI.Password = ngPassword;
					tvFI.Domain = domain;
					// A missing or non-numeric count becomes 0 instead of stopping the load.
					try { tvFI.SubscriberCount = Int32.Parse(subscriberCount); } 
						catch { tvFI.SubscriberCount = 0; }

					tvNode = new TreeNode(title);
					tvNode.Tag = tvFI;
					tvNode.SelectedImageIndex = tvNode.ImageIndex;
					if(OnAddTreeNode != null)
						OnAddTreeNode(tvNodeCollection,tvNode);
				}
			}
			else if (xmlUrl.Length == 0 && (outlineType=="" || outlineType=="rss")) 
			{
				// add empty node
				tvNode = new TreeNode(title);
				// A null Tag marks a folder, while feeds carry a TreeViewFeedInfo.
				tvNode.Tag = null;
				isFolder=true;
			}
			else if (xmlUrl.Length == 0) 
			{
				// add any other type nodes...
				if (outlineType=="link" || outlineType=="rss") 
				{ 
					tvNode = new TreeNode(title);
					tvNode.Tag = null;
					if(OnAddTreeNode != null)
						OnAddTreeNode(tvNodeCollection,tvNode);
				}
			}

			// get innner outlines:
			XmlNodeList innerOutlines = xnOutline.SelectNodes("outline");
			// A folder is added only after its children are counted, so an empty folder is dropped
			// unless includeEmptyFolders is set.
			if (isFolder) 
			{
				// add folder nodes if they are not empty, or we have chosen to display empty folders
				if (innerOutlines.Count > 0 || includeEmptyFolders) 
				{
					// add folders
					if(OnAddTreeNode != null)
						OnAddTreeNode(tvNodeCollection, tvNode);
				}
			}

			foreach(XmlNode outline in innerOutlines)
			{
				// tvNode stays null for an outline with a URL when foldersOnly is set, or one with
				// a type other than rss, so its child outlines go into the parent collection.
				this.ProcessOutlineElement(outline, tvNode != null ? tvNode.Nodes : tvNodeCollection);
			}
		}

	}

}
