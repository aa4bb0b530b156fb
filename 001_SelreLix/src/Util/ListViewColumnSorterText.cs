/*
 * Compare casts both arguments to ListViewItem, compares their SortColumn text and negates the
 * result unless Order is Ascending.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace SelreLix.Util
{
	/// <summary>
	/// Sorts list view items by the text of one column, ignoring case.
	/// </summary>
	public class ListViewColumnSorterText : IComparer
	{
		private int sortColumn = 0;
		private SortOrder order = SortOrder.None;

		public int SortColumn
		{
			get { return sortColumn; }
			set { sortColumn = value; }
		}

		public SortOrder Order
		{
			get { return order; }
			set { order = value; }
		}

		public int Compare(object x, object y)
		{
			// With None every pair counts as equal.
			if (order == SortOrder.None)
				return 0;
			int result = String.Compare(ColumnText((ListViewItem)x), ColumnText((ListViewItem)y), StringComparison.CurrentCultureIgnoreCase);
			return order == SortOrder.Ascending ? result : -result;
		}

		private string ColumnText(ListViewItem item)
		{
			// An item with too few subitems, e.g. column 3 of two, sorts as empty text.
			return sortColumn < item.SubItems.Count ? item.SubItems[sortColumn].Text : "";
		}
	}
}
