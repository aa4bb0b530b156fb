/*
 * TreeView that catches left-button double-click messages in WndProc and raises
 * OnDoubleClickSelect instead of passing them to the base control, so the default double-click
 * handling never runs.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SelreLix
{
	public class CustomTreeView : System.Windows.Forms.TreeView
	{
		public event EventHandler OnDoubleClickSelect;

		protected void DoubleClickSelect()
		{
			if (OnDoubleClickSelect != null)
				OnDoubleClickSelect(this, null);
		}

		protected override void WndProc(ref Message m) 
		{
			const int WM_LBUTTONDBLCLK = 0x0203;

			switch (m.Msg) 
			{
				case WM_LBUTTONDBLCLK:
					DoubleClickSelect();
					break;
				default:
					base.WndProc (ref m);
				break;
			}
		}
	}
}
