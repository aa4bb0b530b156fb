/*
 * Interop declarations for hosting an MSHTML browser: a COM interface through which a host adjusts
 * the browser's UI, the OLE client-site and control interfaces, flag enums, and Win32 structs such
 * as window-creation, message, rectangle and OS-version layouts. Each type only describes a native
 * layout or vtable, so field and method order and field widths are the contract with native code.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;

#pragma warning disable 1591

namespace GarbeBex.ComDefinitions
{
    #region IDocHostuIHandler

    #region Structures

    /// <summary>
    /// Filled in by the host in GetHostInfo; cbSize must hold the struct's size, dwFlags takes
    /// DOCHOSTUIFLAG bits, and the two strings travel as BSTRs.
    /// </summary>
    public struct _DOCHOSTUIINFO
    {
        public uint cbSize;
        public uint dwFlags;
        public uint dwDoubleClick;
        [MarshalAs(UnmanagedType.BStr)]
        public string pchHostCss;
        [MarshalAs(UnmanagedType.BStr)]
        public string pchHostNS;
    }
    #endregion
    #region Enums
    /// <summary>
    /// Each value is a single bit, so flags are combined with OR: NO3DBORDER | SCROLL_NO gives 4 |
    /// 8 = 12. Without a [Flags] attribute, ToString prints such combinations as plain numbers.
    /// </summary>
    public enum DOCHOSTUIFLAG
    {
        DOCHOSTUIFLAG_DIALOG = 1,
        DOCHOSTUIFLAG_DISABLE_HELP_MENU = 2,
        DOCHOSTUIFLAG_NO3DBORDER = 4,
        DOCHOSTUIFLAG_SCROLL_NO = 8,
        DOCHOSTUIFLAG_DISABLE_SCRIPT_INACTIVE = 16,
        DOCHOSTUIFLAG_OPENNEWWIN = 32,
        DOCHOSTUIFLAG_DISABLE_OFFSCREEN = 64,
        DOCHOSTUIFLAG_FLAT_SCROLLBAR = 128,
        DOCHOSTUIFLAG_DIV_BLOCKDEFAULT = 256,
        // Use on Win98 or IE5 or above
        DOCHOSTUIFLAG_ACTIVATE_CLIENTHIT_ONLY = 512,
        // Use on win98, or IE5 or above
        DOCHOSTUIFLAG_OVERRIDEBEHAVIORFACTORY = 1024,
        // Use on NT, IE5 or above
        DOCHOSTUIFLAG_CODEPAGELINKEDFONTS = 2048,
        // Use on IE5.01 or above
        DOCHOSTUIFLAG_URL_ENCODING_DISABLE_UTF8 = 4096,
        // Use on IE5.01 or above
        DOCHOSTUIFLAG_URL_ENCODING_ENABLE_UTF8 = 8192,
        // use on IE5.01 or above
        DOCHOSTUIFLAG_ENABLE_FORMS_AUTOCOMPLETE = 16384,
        // Use on IE5.01(SP1) and IE5.5
        DOCHOSTUIFLAG_ENABLE_INPLACE_NAVIGATION = 65536,
        // Use on IE5.01(SP2) or IE5.5 or above
        // Tell the hsoting FE that the WebOC is IME aware in windowless mode
        DOCHOSTUIFLAG_IME_ENABLE_RECONVERSION = 131072,
        DOCHOSTUIFLAG_THEME = 262144,
        DOCHOSTUIFLAG_NOTHEME = 524288,
        DOCHOSTUIFLAG_NOPICS = 1048576,
        DOCHOSTUIFLAG_NO3DOUTERBORDER = 2097152,
        DOCHOSTUIFLAG_DELEGATESIDOFDISPATCH = 4194304,
    }

    /// <summary>
    /// The base type is uint because OfflineIfNotConnected is 2^31 = 2147483648, one more than
    /// int.MaxValue 2147483647; the values are single bits meant to be combined with OR.
    /// </summary>
    public enum BrowserOptions : uint
    {
        None = 0,
        Images = 16,
        Videos = 32,
        BackgroundSounds = 64,
        NoScripts = 128,
        NoJava = 256,
        DontRunActiveX = 512,
        NoActiveXDownload = 1024,
        IgnoreCache = 8192,
        IgnoreProxy = 16384,
        NoBehaviours = 32768,
        NoCharSets = 65536,
        UTF8 = 262144,
        NoFrameDownload = 524288,
        AlwaysOffline = 268435456,
        NoClientPull = 536870912,
        OfflineIfNotConnected = 2147483648,
    }
    #endregion

    /// <summary>
    /// The interface ID is the well-known one for IDocHostUIHandler. Because the interface is
    /// IUnknown-based, the runtime binds members by vtable slot, not by name, so the member order
    /// below must not change.
    /// </summary>
    [ComImport(),
     Guid("bd3f23c0-d43e-11cf-893b-00aa00bdce1a"),
    System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown),
    ]
    public interface IDocHostUIHandler
    {
        /// <summary>
        /// PreserveSig on these members stops the runtime from adding an HRESULT return and
        /// exception translation, so each signature is used exactly as written.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void ShowContextMenu(System.UInt32 dwID, ref mshtml.tagPOINT ppt, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pcmdtReserved, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pdispReserved);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void GetHostInfo(ref _DOCHOSTUIINFO pInfo);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void ShowUI(uint dwID, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] IntPtr pActiveObject, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] IntPtr pCommandTarget, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] IntPtr pFrame, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] IntPtr pDoc);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void HideUI();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void UpdateUI();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void EnableModeless(System.Int32 fEnable);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void OnDocWindowActivate(System.Int32 fActivate);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void OnFrameWindowActivate(System.Int32 fActivate);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void ResizeBorder(ref mshtml.tagRECT prcBorder, [System.Runtime.InteropServices.MarshalAs(UnmanagedType.Interface)] IntPtr pUIWindow, System.Int32 fRameWindow);

        /// <summary>
        /// Takes the message as tagMSG, whose fields have fixed 32-bit widths, rather than the
        /// pointer-sized MSG used by IOleControl.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void TranslateAccelerator(ref tagMSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void GetOptionKeyPath(ref string pchKey, uint dw);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void GetDropTarget(System.Windows.Forms.IDropTarget pDropTarget, out System.Windows.Forms.IDropTarget ppDropTarget);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void GetExternal([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] out object ppDispatch);

        /// <summary>
        /// The translated URL comes back through ppchURLOut as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void TranslateUrl(uint dwTranslate, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pchURLIn, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string ppchURLOut);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void FilterDataObject(System.Windows.Forms.IDataObject pDO, ref System.Windows.Forms.IDataObject ppDORet);
    }

    #endregion
    #region IOleClientSite

    /// <summary>
    /// The interface ID is the well-known one for IOleClientSite; the members follow the native
    /// vtable order, which must be kept.
    /// </summary>
    [ComImport, Guid("00000118-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleClientSite
    {
        int SaveObject();
        int GetMoniker(int dwAssign, int dwWhichMoniker, out object moniker);
        int GetContainer(out object container);
        int ShowObject();
        int OnShowWindow(int fShow);
        int RequestNewObjectLayout();
    }

    #endregion
    #region OleControls
    /// <summary>
    /// The interface ID is the well-known one for IOleControl; with PreserveSig, each int return is
    /// the raw HRESULT, 0 meaning success.
    /// </summary>
    [ComImport]
    [GuidAttribute("B196B288-BAB4-101A-B69C-00AA00341D07")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleControl
    {
        /// <summary>
        /// The attribute applies to GetControlInfo despite the blank line in between.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]

        int GetControlInfo([System.Runtime.InteropServices.Out]object pCI);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OnMnemonic([System.Runtime.InteropServices.In]ref MSG pMsg);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OnAmbientPropertyChange(int dispID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int FreezeEvents(int bFreeze);
    }
    #endregion

    /// <summary>
    /// Follows the layout of the Win32 CBT_CREATEWND structure; lpcs is a raw pointer that has to
    /// be read separately as an LPCREATESTRUCT.
    /// </summary>
    internal struct LPCBT_CREATEWND
    {
      public IntPtr lpcs;
      public IntPtr hwndInsertAfter;
    };

    /// <summary>
    /// The fields follow the native CREATESTRUCT order, with cy before cx and y before x; swapping
    /// them would read the width as the height.
    /// </summary>
    internal struct LPCREATESTRUCT
    {
      public IntPtr pCreateParams;
      public IntPtr hInstance;
      public uint   hMenu;
      public IntPtr hwndParent;
      public int       cy;
      public int       cx;
      public int       y;
      public int       x;
      public int       style;
      public IntPtr lpszName;
      public IntPtr lpszClass;
      public int    dwExStyle;
    };

    /// <summary>
    /// Stores edges, not a size: width is right - left, so left 10 and right 110 give a width of
    /// 100.
    /// </summary>
    internal struct RECT
    {
      public int left;
      public int top;
      public int right;
      public int bottom;
    }

    /// <summary>
    /// wParam and lParam are IntPtr so they match the pointer width, and the point is split into
    /// pt_x and pt_y, the same layout as an inline POINT.
    /// </summary>
    [Serializable]
    public struct MSG
    {
      public IntPtr hwnd;
      public int    message;
      public IntPtr wParam;
      public IntPtr lParam;
      public int    time;
      public int    pt_x;
      public int    pt_y;
    };

    /// <summary>
    /// A second message layout with 32-bit wParam and lParam and an mshtml point, matching the
    /// TranslateAccelerator signature above.
    /// </summary>
    public struct tagMSG
    {
        public IntPtr hwnd;
        public UInt32 message;
        public UInt32 wParam;
        public Int32 lParam;
        public UInt32 time;
        public mshtml.tagPOINT pt;
    }


    #region API Structs
    /// <summary>
    /// A caller must set dwOSVersionInfoSize to the marshalled size of this struct before passing
    /// it to the OS, which uses the field to tell the layout version apart.
    /// </summary>
    internal struct OSVERSIONINFOEX
    {
        public int dwOSVersionInfoSize;
        public int dwMajorVersion;
        public int dwMinorVersion;
        public int dwBuildNumber;
        public int dwPlatformId;
        /// <summary>
        /// An inline buffer of 128 characters; their width follows the struct's charset, which is
        /// Ansi by default, giving 128 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szCSDVersion;
        public UInt16 wServicePackMajor;
        public UInt16 wServicePackMinor;
        public UInt16 wSuiteMask;
        public byte wProductType;
        public byte wReserved;
    }
    #endregion
}

#pragma warning restore 1591
