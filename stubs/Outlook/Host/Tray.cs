// Stands in for the Windows notification area: Shell_NotifyIcon calls reach it through the
// native libShell32.so (Host/Shell32.c); it shows the icon's tip and balloon as a label in the
// Explorer window's status bar, and a click on it goes to the icon's window as the shell sends it.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Outlook.Host
{
	static class Tray
	{
		delegate int NotifyHandler(int message, IntPtr data);
		[DllImport("Shell32")] static extern void SetNotifyIconHandler(NotifyHandler handler);

		const int NIM_ADD = 0, NIM_MODIFY = 1, NIM_DELETE = 2, NIF_TIP = 4, NIF_INFO = 0x10;
		const int WM_LBUTTONDBLCLK = 0x203, WM_RBUTTONUP = 0x205;
		static readonly NotifyHandler handler = OnNotify;
		static IntPtr window;
		static int callbackMessage;
		internal static readonly ToolStripStatusLabel Label = new ToolStripStatusLabel { Visible = false };

		internal static void Init()
		{
			SetNotifyIconHandler(handler);
			Label.Click += delegate { Send(WM_LBUTTONDBLCLK); };
			Label.MouseUp += delegate(object s, MouseEventArgs e) { if (e.Button == MouseButtons.Right) Send(WM_RBUTTONUP); };
		}

		/// <summary>Reads NOTIFYICONDATA (either layout): cbSize, hWnd, uID, uFlags, uCallbackMessage, hIcon, then the UTF-16 tip.</summary>
		static int OnNotify(int message, IntPtr data)
		{
			int size = Marshal.ReadInt32(data);
			int flags = Marshal.ReadInt32(data, 2 * IntPtr.Size + 4);
			IntPtr hwnd = Marshal.ReadIntPtr(data, IntPtr.Size);
			int callback = Marshal.ReadInt32(data, 2 * IntPtr.Size + 8);
			int tipOffset = 4 * IntPtr.Size + 8, tipChars = size > tipOffset + 128 ? 128 : 64;
			string text = Marshal.PtrToStringUni(data + tipOffset);
			if ((flags & NIF_INFO) != 0 && size > tipOffset + 2 * 128 + 8)
			{
				string info = Marshal.PtrToStringUni(data + tipOffset + 2 * tipChars + 8);
				if (!string.IsNullOrEmpty(info)) text = info;
			}
			MethodInvoker apply = delegate
			{
				if (message == NIM_DELETE) { Label.Visible = false; return; }
				window = hwnd; callbackMessage = callback;
				if (message == NIM_ADD) Label.Visible = true;
				if (message == NIM_ADD || (flags & (NIF_TIP | NIF_INFO)) != 0) Label.Text = "[tray] " + text;
			};
			Control strip = Label.GetCurrentParent();
			if (strip != null && strip.IsHandleCreated && strip.InvokeRequired) strip.BeginInvoke(apply);
			else apply();
			return 1;
		}

		static void Send(int mouseMessage)
		{
			Control c = Control.FromHandle(window);
			if (c == null) return;
			Message m = Message.Create(window, callbackMessage, IntPtr.Zero, (IntPtr)mouseMessage);
			typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { m });
		}
	}
}
