/*
 * Drives a single Windows notification-area icon by keeping one shell record (the full
 * NOTIFYICONDATA, or the shorter V1 record on older systems), editing its fields in place and
 * re-sending it to Shell_NotifyIcon. Init must run first: it picks the record, creates the
 * NGNotifyWindow whose handle receives the icon's messages, and fills the fixed fields. Text,
 * Icon, Visible and the balloon methods then edit that record, sending it only while the icon is
 * shown. A Forms timer shared with Visible later clears a balloon or removes the icon.
 */
namespace SelreLix.Dialogs
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	public class NGNotifyIcon : IDisposable
	{
		/// <summary>
		/// The NIF_ values are bits OR-ed into uFlags, e.g. Init's 1|2|4 = 7, and the NIM_ values
		/// select add, modify or delete.
		/// </summary>
		public const int NIF_MESSAGE = 1;
		public const int NIF_ICON = 2;
		public const int NIF_STATE = 8;
		public const int NIF_INFO = 0x10;
		public const int NIF_TIP = 4;
		public const int NIM_ADD = 0;
		public const int NIM_MODIFY = 1;
		public const int NIM_DELETE = 2;
		public const int NIM_SETVERSION = 4;
		public const int NOTIFYICON_VERSION = 5;
		
		/// <summary>
		/// Field order and the Unicode character set must match the shell's native record, because
		/// it is passed by reference as laid out here; cbSize tells the shell which layout it got.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		public struct NOTIFYICONDATA
		{
			public int cbSize;
			public IntPtr hwnd;
			public int uID;
			public int uFlags;
			public int uCallbackMessage;
			public IntPtr hIcon;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)] public string szTip;
			public int dwState;
			public int dwStateMask;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)] public string szInfo;
			public int uVersion;	// Can't get a C-style union working in C#, so use only for timeout right now
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)] public string szInfoTitle;
			public int dwInfoFlags;
		}
		/// <summary>
		/// A shorter record with a 64-character tip and no balloon fields, used when usev1 is set.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		public struct NOTIFYICONDATA_V1
		{
			public int cbSize;
			public IntPtr hwnd;
			public int uID;
			public int uFlags;
			public int uCallbackMessage;
			public IntPtr hIcon;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)] public string szTip;
		}

		/// <summary>
		/// Only one of the two records is used, chosen in Init; both persist so each later call
		/// re-sends every earlier setting.
		/// </summary>
		private NOTIFYICONDATA nid = new NOTIFYICONDATA();
		private NOTIFYICONDATA_V1 nidv1 = new NOTIFYICONDATA_V1();

		[DllImport("Shell32", CharSet=CharSet.Auto)] public static extern short Shell_NotifyIcon(int dwMessage, ref NOTIFYICONDATA lpData); 
		[DllImport("Shell32", EntryPoint="Shell_NotifyIcon", CharSet=CharSet.Auto)] public static extern short Shell_NotifyIcon_V1(int dwMessage, ref NOTIFYICONDATA_V1 lpData);

		/// <summary>
		/// Each InitStatusCallback or InitUserClickCallback call replaces the stored handler
		/// instead of adding to it.
		/// </summary>
		protected System.EventHandler statusCallback;
		protected System.EventHandler userClickCallback;

		private bool visible = false;
		private Icon icon = null;
		private ContextMenu contextMenu = null;
		private NGNotifyWindow notifyWnd = null;
		/// <summary>
		/// At most one timer exists at a time; disposing it stops it so its Tick never runs.
		/// </summary>
		private System.Windows.Forms.Timer hideTimer = null;
		private bool usev1 = false;

		public enum BalloonIcon
		{
			None = 0,
			Error = 3,
			Info = 1,
			Warning = 2
		}

		public NGNotifyIcon()
		{
		}

		~NGNotifyIcon()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the managed window is released, and only on an explicit Dispose; the finalizer path
		/// releases nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (notifyWnd != null)
				{
					notifyWnd.Dispose();
					notifyWnd = null;
				}
			}
		}


		/// <summary>
		/// Initialize the notification icon
		/// </summary>
		public void Init()
		{
			OperatingSystem verInfo = Environment.OSVersion;
			// Non-NT platforms and NT below major version 5 get the V1 record, e.g. NT 4.0 gives
			// true and version 5.0 gives false.
			usev1 = !(verInfo.Platform == PlatformID.Win32NT && verInfo.Version.Major >= 5);

			notifyWnd = new NGNotifyWindow(this);

			if( usev1 )
			{
				// Setup NOTIFYICONDATA_V1

				nidv1.cbSize = Marshal.SizeOf(typeof(NOTIFYICONDATA_V1));
				nidv1.hwnd = notifyWnd.Handle;
				nidv1.uFlags = NIF_MESSAGE|NIF_ICON|NIF_TIP;
				// Message id the shell posts to hwnd for mouse activity on the icon.
				nidv1.uCallbackMessage = 1026; 
				nidv1.szTip = "";
				nidv1.uID = 0; // 0 based ID for identifiing this icon in callbacks
			}
			else
			{
				nid.cbSize = Marshal.SizeOf(typeof(NOTIFYICONDATA));
				nid.hwnd = notifyWnd.Handle;
				nid.uFlags = NIF_MESSAGE|NIF_ICON|NIF_TIP;
				// ShowBalloon later overwrites this with the balloon timeout, because both values
				// share this slot.
				nid.uVersion = NOTIFYICON_VERSION;
				nid.uCallbackMessage = 1026; 
				nid.szTip = "";
				nid.uID = 0; // 0 based ID for identifiing this icon in callbacks
			}
		}

		public void InitStatusCallback(EventHandler h)
		{
			statusCallback = h;
		}

		public void InitUserClickCallback(EventHandler h)
		{
			userClickCallback = h;
		}

		public void PostInit()
		{
			// Hide window
			notifyWnd.Hide();
		}

		// Show/Hide icon
		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				visible = value;
				if (visible)
				{
					// A pending hide is cancelled so it cannot remove the icon that is about to be
					// added.
					if (hideTimer != null)
					{
						hideTimer.Dispose();
						hideTimer = null;
					}

					if( usev1 )
						Shell_NotifyIcon_V1(NIM_ADD, ref nidv1);
					else
						Shell_NotifyIcon(NIM_ADD, ref nid);
				}
				else
				{
					// The shell finds the icon to delete by the record's hwnd and uID.
					if( usev1 )
						Shell_NotifyIcon_V1(NIM_DELETE, ref nidv1);
					else
						Shell_NotifyIcon(NIM_DELETE, ref nid);

					if (hideTimer != null)
					{
						hideTimer.Dispose();
						hideTimer = null;
					}
				}
			}
		}

		// Sets/gets tooltip
		public string Text
		{
			get
			{
				if (usev1)
					return nidv1.szTip;

				return nid.szTip;
			}
			set
			{
				// Longer strings are cut to the fixed buffer, 64 characters for V1 and 128
				// otherwise; while hidden, the tip is only stored and goes out with the next add.
				if (usev1)
				{
					nidv1.szTip = value;
					if (visible)
					{
						nidv1.uFlags |= NIF_TIP;
						Shell_NotifyIcon_V1(NIM_MODIFY, ref nidv1);
					}
				}
				else
				{
					nid.szTip = value;
					if (visible)
					{
						nid.uFlags |= NIF_TIP;
						Shell_NotifyIcon(NIM_MODIFY, ref nid);
					}
				}
			}
		}


		// Gets/sets icon
		public Icon Icon
		{
			get
			{
				return icon;
			}
			set
			{
				// value must not be null because its Handle is read at once; while hidden, the
				// handle is only stored until the next add.
				if (usev1)
				{
					icon = value;
					nidv1.uFlags |= NIF_ICON;
					nidv1.hIcon = icon.Handle;

					if (visible)
						Shell_NotifyIcon_V1(NIM_MODIFY, ref nidv1);
				}
				else
				{
					icon = value;
					nid.uFlags |= NIF_ICON;
					nid.hIcon = icon.Handle;

					if (visible)
					{
						Shell_NotifyIcon(NIM_MODIFY, ref nid);
					}
				}
			}
		}

		// Gets/sets context menu
		public ContextMenu ContextMenu
		{
			get
			{
				return contextMenu;
			}
			set
			{
				contextMenu = value;
			}
		}
		
		// Shows a balloon with info
		public void ShowBalloon(BalloonIcon icon, string text, string title, int timeout) 
		{
			// Balloons exist only in the full record, so on V1 systems this does nothing.
			if (!usev1)
			{
				nid.uFlags |= NIF_INFO;
				nid.uVersion = timeout;
				nid.szInfo = text;
				nid.szInfoTitle = title;
				// The enum's underlying value becomes the shell's icon flag, e.g. Warning gives 2.
				nid.dwInfoFlags = Convert.ToInt32(icon);
				Shell_NotifyIcon(NIM_MODIFY, ref nid);
				// Clearing the bit after sending keeps later Text or Icon changes from showing the
				// balloon again.
				nid.uFlags &= ~NIF_INFO;
			}
		}

		// Shows a balloon with info that stays 5 seconds
		public void ShowBalloonLeaveIcon(BalloonIcon icon, string text, string title, int timeout)
		{
			// With no balloon support, the icon is removed at once instead.
			if (usev1)
			{
				Visible = false;
				return;
			}

			// Disposing the previous timer cancels its tick, so only the newest request acts,
			// always after 5000 ms whatever timeout was passed.
			if (hideTimer != null)
				hideTimer.Dispose();
			hideTimer = new System.Windows.Forms.Timer();
			hideTimer.Interval = 5000;
			hideTimer.Tick += new System.EventHandler(this.OnBalloonTimerTick); // Hide icon when timer elapses
			ShowBalloon(icon, text, title, timeout);
			hideTimer.Start();
		}

		public void ShowBalloonAndHide(BalloonIcon icon, string text, string title, int timeout)
		{
			if (usev1)
			{
				Visible = false;
				return;
			}

			if (hideTimer != null)
				hideTimer.Dispose();
			hideTimer = new System.Windows.Forms.Timer();
			hideTimer.Interval = 5000;
			hideTimer.Tick += new System.EventHandler(this.OnTimerTick); // Hide icon when timer elapses
			ShowBalloon(icon, text, title, timeout);
			hideTimer.Start();
		}

		/// <summary>
		/// Re-sending with NIF_INFO and an empty info string removes the balloon but leaves the
		/// icon in place.
		/// </summary>
		private void OnBalloonTimerTick(Object obj, EventArgs args)
		{
			if (hideTimer != null)
			{
				hideTimer.Dispose();
				hideTimer = null;
			}
			
			nid.uFlags |= NIF_INFO;
			nid.szInfo = "";
			Shell_NotifyIcon(NIM_MODIFY, ref nid);
		}

		/// <summary>
		/// Unlike OnBalloonTimerTick, this removes the icon entirely.
		/// </summary>
		private void OnTimerTick(Object obj, EventArgs args)
		{
			if (hideTimer != null)
			{
				hideTimer.Dispose();
				hideTimer = null;
			}
			Visible = false;
		}

		public void OnBalloonClick()
		{
			Visible = false;
		}

		/// <summary>
		/// p is relative to f's client area; f is made visible first and stays visible afterwards.
		/// </summary>
		public void ShowContextMenu(Form f, Point p)
		{
			if (contextMenu != null)
			{
				if (!f.Visible)
				{
					f.Visible = true;
				}
				contextMenu.Show(f, p);
			}
		}

		// Status callback
		public void ShowStatusWindow()
		{
				// Does nothing when no handler is set; the sender passed on is this icon.
				if (statusCallback != null)
				{
					statusCallback(this, new EventArgs());
				}
		}

		// Click callback
		public void OnUserClick()
		{
			if (userClickCallback != null)
			{
				userClickCallback(this, new EventArgs());
			}
		}

	}

}
