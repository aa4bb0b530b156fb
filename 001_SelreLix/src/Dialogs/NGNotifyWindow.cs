/*
 * Hidden off-screen form that receives tray-icon callback messages and forwards them to the
 * NGNotifyIcon it was built with. The constructor creates the window handle, and WndProc reads
 * each callback's LParam to choose between the icon's context menu, its status window and its
 * balloon handlers.
 */
using System.Drawing;
using System.Windows.Forms;

using MapiHelp;

namespace SelreLix.Dialogs
{
	public class NGNotifyWindow : Form
	{
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_LBUTTONDBLCLK = 0x0203;

        public const int NIN_BALLOONSHOW = 0x0400 + 2;
        public const int NIN_BALLOONHIDE = 0x0400 + 3;
        public const int NIN_BALLOONTIMEOUT = 0x0400 + 4;
        public const int NIN_BALLOONUSERCLICK = 0x0400 + 5;

        protected NGNotifyIcon ni;

		public NGNotifyWindow(NGNotifyIcon ni)
		{
            this.ni = ni;

            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Size = new System.Drawing.Size(100, 100);
            Location = new System.Drawing.Point(-5000, -5000);
            // Show followed by Hide makes the window handle exist so messages can arrive, and the
            // far off-screen location keeps that brief Show from being seen.
            Show();
            Hide();
		}

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == NIN_BALLOONSHOW)
            {
                // LParam carries the mouse or balloon event; for right-button-up the cursor's
                // screen position is turned into this form's client coordinates by subtracting the
                // client origin.
                if (m.LParam.ToInt32() == WM_RBUTTONUP)
                {
                    Activate();
                    Point cursor = Cursor.Position;
                    Point adjusted = new Point(cursor.X - this.PointToScreen(new Point(0, 0)).X, Cursor.Position.Y - this.PointToScreen(new Point(0, 0)).Y);
                    ni.ShowContextMenu(this, adjusted);
                }
                else if (m.LParam.ToInt32() == WM_LBUTTONDBLCLK)
                {
                    ni.ShowStatusWindow();
                }
                else if (m.LParam.ToInt32() == NIN_BALLOONUSERCLICK)
                {
                    ni.OnBalloonClick();
                    ni.OnUserClick();
                }
                else if (m.LParam.ToInt32() == NIN_BALLOONTIMEOUT)
                {
                    ni.OnBalloonClick();
                }
            }

            // Every message, handled above or not, still reaches the base Form handling.
            base.WndProc (ref m);
        }
	}
}
