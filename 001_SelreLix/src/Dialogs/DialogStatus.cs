using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SelreLix.Dialogs
{
    /// <summary>
    /// Displays a temporary dialog.
    /// </summary>
    public partial class DialogStatus : GlobalizedForm
    {
        //For stay on top-less form
        [DllImport("user32.dll")]
        protected static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        
        //For stay on top-less form
        private const int HWND_TOPMOST = -1;
        private const int SWP_NOACTIVATE = 0x0010;
        private const uint SWP_SHOWWINDOW = 0x0040;
        private const int SW_SHOWNOACTIVATE = 4;
        private const int SW_SHOW = 5;

        //Set to true to allow closure of the dialog
        public bool allowClose = false;

        private System.Windows.Forms.Form parentForm;
        private string title;
        private string message;
        private object[] args;

        //Constructor
        public DialogStatus(System.Windows.Forms.Form parentForm, string title, string message, params object[] args)
        {
            InitializeComponent();
            this.parentForm = parentForm; //Used for centering
            this.title = title;
            this.message = message;
            this.args = args;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The title, message and args given to the constructor are applied here, once the form
            // loads.
            SetStatus(title, message, args);
        }

        private void DialogStatus_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close, including the title-bar button, is cancelled until CloseStatusDialog sets
            // allowClose.
            e.Cancel = !allowClose;
        }

        /// <summary>
        /// Closes the dialog and unlocks the allowClose variable.
        /// </summary>
        public void CloseStatusDialog()
        {
            // Dispose, not Close: Mono ignores Close on a modeless form while a modal dialog runs.
            allowClose = true;
            this.Dispose();
        }

        /// <summary>
        /// Sets the text on the status label
        /// </summary>
        /// <param name="status">Status text to display</param>
        public void SetStatus(string status)
        {
            // With no args, params supplies an empty array rather than null, so the formatting
            // branch is used.
            SetStatus(null, status);
        }

        /// <summary>
        /// Sets the text on the status label
        /// </summary>
        /// <param name="statusTitle">Title text to use</param>
        /// <param name="status">Format text to use</param>
        /// <param name="args">Args used along with the format text</param>
        public void SetStatus(string statusTitle, string status, params object[] args)
        {
            // The args are passed to the translation so that
            // direct string-formatting syntax will work.
            if (status != null)
            {
                if (args != null)
                {
                    this.lblStatus.Text = _S(status, args);
                }
                else
                {
                    this.lblStatus.Text = _S(status);
                }
            }

            if (statusTitle != null)
            {
                this.Title = _S(statusTitle);
            }

            // Repaints at once, so the new text shows even while the calling thread keeps working.
            this.Update();
        }
    }
}
