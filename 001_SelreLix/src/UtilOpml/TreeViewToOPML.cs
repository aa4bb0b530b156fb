/*
 * Turns the nodes of a Windows Forms TreeView into nested OPML outline elements and returns them
 * as an XmlDocument. CreateOPML picks the tag mode, resets the feed counter, then recurses through
 * WriteNodeInfoToXml, which reads each node's Tag as a FeedInfo or a Subscription. A null Tag
 * marks a folder: its outline element stays open until all children are written. Each feed written
 * raises CheckedFeedsCount and appends its URL to NewXmlUrls, which CreateOPML does not reset
 * between calls. The XML is written as text into a StringWriter and then parsed back into the
 * returned document.
 */
using System.Collections;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using SelreLix.Aggregator;
using SelreLix.FindFeedsService;

namespace SelreLix.UtilOpml
{
	public class TreeViewToOPML : GlobalizedObject
	{
		public enum TAG_TYPE
		{
			FEED_INFO = 0,
			SUBSCRIPTION = 1
		}

		/// <summary>
		/// Set on each CreateOPML call; decides which type every node's Tag is cast to.
		/// </summary>
		private TAG_TYPE tagType;
		private TreeView treeView;
		private int iCheckedFeedsCount;
		/// <summary>
		/// When false, only the children of the first top-level node are exported, and any other
		/// top-level nodes are ignored.
		/// </summary>
		private bool bIncludeFirstLevel;
		private ArrayList alNewXmlUrls;
		/// <summary>
		/// Only consulted in SUBSCRIPTION mode.
		/// </summary>
		private bool ignorePrivateSubscriptions = true;

		public TreeViewToOPML(TreeView tv, bool includeFirstLevel)
		{
			treeView = tv;
			bIncludeFirstLevel = includeFirstLevel;
			alNewXmlUrls = new ArrayList();
		}

		public ArrayList NewXmlUrls
		{
			get{return alNewXmlUrls;}
		}

		public bool IgnorePrivateSubscriptions
		{
			get{return ignorePrivateSubscriptions;}
			set{ignorePrivateSubscriptions = value;}
		}

		public int CheckedFeedsCount
		{
			get{return iCheckedFeedsCount;}
		}

		public XmlDocument CreateOPML(bool includeAllNodes)
		{
			return CreateOPML(includeAllNodes, TAG_TYPE.FEED_INFO);
		}

		public XmlDocument CreateOPML(bool includeAllNodes, TAG_TYPE tagType)
		{
			this.tagType = tagType;
			iCheckedFeedsCount = 0;

			XmlDocument opmlDoc = new XmlDocument();
			StringWriter stringWriter = new StringWriter();
			TreeNode rootNode = null;

			XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
			xmlWriter.Formatting = Formatting.Indented;
			xmlWriter.WriteStartDocument();
			xmlWriter.WriteStartElement("opml");
			xmlWriter.WriteAttributeString("version", "1.0");
			xmlWriter.WriteStartElement("body");

			if (bIncludeFirstLevel)
			{
				foreach (TreeNode node in treeView.Nodes)
				{
					WriteNodeInfoToXml(xmlWriter, node, includeAllNodes);
				}
			}
			else
			{
				//skip the root node and write its children
				rootNode = treeView.Nodes[0];
				// Needs at least one top-level node; Nodes[0] throws on an empty tree.
				foreach (TreeNode node in rootNode.Nodes)
				{
					WriteNodeInfoToXml(xmlWriter, node, includeAllNodes);
				}
			}

			// Closes body, then opml.
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndDocument();
			xmlWriter.Flush();
			xmlWriter.Close();

			opmlDoc.LoadXml(stringWriter.ToString());
			stringWriter.Close();
			return opmlDoc;
		}

		private void WriteNodeInfoToXml(XmlWriter xmlWriter, TreeNode currentNode, bool includeAllNodes)
		{
			bool folderOpened = false;

			// An unchecked node is not written but its children are still visited, so a checked
			// feed under an unchecked folder lands at the enclosing level, outside any folder
			// outline.
			if (currentNode.Checked || includeAllNodes)
			{
				if (tagType == TAG_TYPE.FEED_INFO)
				{
					// Throws if a Tag holds any other type.
					FeedInfo feedInfo = (FeedInfo)currentNode.Tag;
					if (feedInfo != null)
					{
						WriteSubInfoToXml(xmlWriter, feedInfo);
					}
					else
					{
						folderOpened = true;
						WriteFolderInfoToXml(xmlWriter, currentNode.Text);
					}
				}
				else if (tagType == TAG_TYPE.SUBSCRIPTION)
				{
					Subscription sub = (Subscription)currentNode.Tag;
					if (sub != null)
					{
						//subscriptions with credentials are not exported
						if (ignorePrivateSubscriptions && sub.UserName.Length > 0)
						{
							// Returning here also skips any child nodes.
							return;
						}
						WriteSubInfoToXml(xmlWriter, sub);
					}
					else
					{
						folderOpened = true;
						WriteFolderInfoToXml(xmlWriter, currentNode.Text);
					}
				}
			}

			foreach (TreeNode childNode in currentNode.Nodes)
			{
				WriteNodeInfoToXml(xmlWriter, childNode, includeAllNodes);
			}

			if (folderOpened)
			{
				// Pairs with the start element left open by WriteFolderInfoToXml, so children end
				// up nested inside the folder.
				xmlWriter.WriteEndElement();
			}
		}

		private void WriteSubInfoToXml(XmlWriter xmlWriter, FeedInfo subInfo)
		{
			// Counts every feed written, including unchecked ones when includeAllNodes is true.
			iCheckedFeedsCount++;
			xmlWriter.WriteStartElement("outline");
			xmlWriter.WriteAttributeString("text", subInfo.Title);
			xmlWriter.WriteAttributeString("title", subInfo.Title);
			xmlWriter.WriteAttributeString("type", "rss");
			xmlWriter.WriteAttributeString("description", subInfo.Description);
			xmlWriter.WriteAttributeString("xmlUrl", subInfo.XmlUrl);
			xmlWriter.WriteAttributeString("htmlUrl", subInfo.HtmlUrl);
			xmlWriter.WriteEndElement();
			alNewXmlUrls.Add(subInfo.XmlUrl);
		}

		private void WriteSubInfoToXml(XmlWriter xmlWriter, Subscription sub)
		{
			iCheckedFeedsCount++;
			xmlWriter.WriteStartElement("outline");
			xmlWriter.WriteAttributeString("text", sub.title);
			xmlWriter.WriteAttributeString("title", sub.title);
			xmlWriter.WriteAttributeString("type", "rss");
			xmlWriter.WriteAttributeString("description", sub.description);
			xmlWriter.WriteAttributeString("xmlUrl", sub.url);
			xmlWriter.WriteAttributeString("htmlUrl", sub.link);
			xmlWriter.WriteEndElement();
			alNewXmlUrls.Add(sub.url);
		}

		//leaves the outline element open so child nodes are nested inside it
		private void WriteFolderInfoToXml(XmlWriter xmlWriter, string folderName)
		{
			xmlWriter.WriteStartElement("outline");
			xmlWriter.WriteAttributeString("title", folderName);
			xmlWriter.WriteAttributeString("text", folderName);
		}
	}
}
