/* Stands in for the Windows shell's Shell_NotifyIcon (shell32.dll): each call is handed to the
   host's notification area (Host/Tray.cs), which registers itself with SetNotifyIconHandler. */
typedef int (*notify_handler)(int message, void *data);
static notify_handler handler;

void SetNotifyIconHandler(notify_handler h) { handler = h; }

int Shell_NotifyIcon(int message, void *data) { return handler ? handler(message, data) : 0; }
