/*
 * Shows a plain text popup beside a point on a form by calling the native HtmlHelpA function in
 * hhctrl.ocx. ShowMessage fills an HH_POPUP structure with the message, position, colours, margins
 * and font, and passes it by reference along with the caller's window handle.
 */
using System.Runtime.InteropServices;

namespace QuabeRex
{
	/// <summary>
	/// Used to popup the error messages
	/// </summary>
	public class PopupHelp
	{
		private struct HH_POPUP
		{
			public int    cbStruct;
			public int    hInst;
			public int    idString;
			public string pszText;
			public System.Drawing.Point pt;
			public int    clrForeground;
			public int    clrBackground;
			public RECT rcMargins;
			public string pszFont;
		}

		private struct RECT
		{
			public int left, top, right, bottom;
		}

		[DllImport("hhctrl.ocx")]
		private static extern int HtmlHelpA(int hwnd, string lpHelpFile, int wCommand, ref HH_POPUP dwData);

		public static void ShowMessage(System.Windows.Forms.Form parent, int hwnd, int right, int top, string message)
		{
			HH_POPUP hi = new HH_POPUP();
			// The native side reads cbStruct to learn the size of the structure it receives, so
			// this must be the marshalled size.
			hi.cbStruct = Marshal.SizeOf(typeof(HH_POPUP));
			hi.hInst = 0;
			hi.idString = 0;
			hi.pszText = message;
			// right and top are taken relative to the parent form's client area and converted to
			// screen coordinates.
			hi.pt = parent.PointToScreen(new System.Drawing.Point(right, top));
			hi.clrForeground = -1;
			hi.clrBackground = -1;
			hi.rcMargins.left = -1;
			hi.rcMargins.top = -1;
			hi.rcMargins.right = -1;
			hi.rcMargins.bottom = -1;
			hi.pszFont = "";

			// No help file is named because the popup text comes from pszText.
			HtmlHelpA(hwnd, null, 14, ref hi);
		}
	}
}
