using System.Windows.Forms;

namespace SelreLix.UtilOpml
{
	/// <summary>Asks the owner of the tree to add node to the collection parent.</summary>
	public delegate void AddTreeNodeDelegate(TreeNodeCollection parent, TreeNode node);
}
