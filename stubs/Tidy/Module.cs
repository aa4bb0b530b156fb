// Stands in for the native HTML Tidy module that LORLEVEL.HtmlTidy's Document.cs calls (the C++/CLI
// "Module" class with the tidy library linked in, plus its C runtime helpers). Hands on to Debian's
// libtidy 5.6 (libtidy.so.5deb1) by P/Invoke, keeping the old option numbers and the 16-byte error buffer.
using System;
using System.Runtime.InteropServices;

namespace LORLEVEL.HtmlTidy
{
    /// <summary>Opaque tidy document (TidyDoc).</summary>
    public struct _TidyDoc { }

    /// <summary>The error buffer Document.cs allocates: 16 bytes, text pointer first.</summary>
    public struct _TidyBuffer { }

    public static unsafe class Module
    {
        private const string Lib = "libtidy.so.5deb1";

        // The 5.6 TidyBuffer (allocator, bp, size, allocated, next: 32 bytes, bp at offset 8)
        // lives right behind the 16-byte block that Document.cs sees.
        private const int OldSize = 16, BufSize = 32;

        // Old tidy option names, indexed by the option numbers Document.cs's OptionId uses.
        private static readonly string[] OldNames =
        {
            null, "indent-spaces", "wrap", "tab-size", "char-encoding", "input-encoding", "output-encoding",
            "newline", "doctype-mode", "doctype", "repeated-attributes", "alt-text", "slide-style", "error-file",
            "output-file", "write-back", "markup", "show-warnings", "quiet", "indent", "hide-endtags", "input-xml",
            "output-xml", "output-xhtml", "output-html", "add-xml-decl", "uppercase-tags", "uppercase-attributes",
            "bare", "clean", "logical-emphasis", "drop-proprietary-attributes", "drop-font-tags", "drop-empty-paras",
            "fix-bad-comments", "break-before-br", "split", "numeric-entities", "quote-marks", "quote-nbsp",
            "quote-ampersand", "wrap-attributes", "wrap-script-literals", "wrap-sections", "wrap-asp", "wrap-jste",
            "wrap-php", "fix-backslash", "indent-attributes", "assume-xml-procins", "add-xml-space", "enclose-text",
            "enclose-block-text", "keep-time", "word-2000", "tidy-mark", "gnu-emacs", "gnu-emacs-file",
            "literal-attributes", "show-body-only", "fix-uri", "lower-literals", "hide-comments", "indent-cdata",
            "force-output", "show-errors", "ascii-chars", "join-classes", "join-styles", "escape-cdata", "language",
            "ncr", "output-bom", "replace-color", "css-prefix", "new-inline-tags", "new-blocklevel-tags",
            "new-empty-tags", "new-pre-tags", "accessibility-check", "vertical-space", "punctuation-wrap",
        };

        private static int[] s_ids;
        private static int s_count;

        /// <summary>Module initialisation: maps the old option numbers onto 5.6's by name. Options 5.6 lacks get
        /// its N_TIDY_OPTIONS, which libtidy answers as "no such option".</summary>
        public static void n()
        {
            if (s_ids != null)
            {
                return;
            }
            while (tidyOptGetName(tidyGetOption(IntPtr.Zero, s_count)) != IntPtr.Zero)
            {
                s_count++;
            }
            int[] ids = new int[OldNames.Length];
            for (int i = 1; i < ids.Length; i++)
            {
                ids[i] = tidyOptGetIdForName(OldNames[i]);
            }
            s_ids = ids;
        }

        private static int Id(int oldId)
        {
            // Old numbers outside the table, negative ones too through the uint cast, map to
            // s_count, which 5.6 treats as no such option. Until n() has run, s_ids is null and
            // every option call throws.
            return (uint)oldId < (uint)s_ids.Length ? s_ids[oldId] : s_count;
        }

        public static void* @new(uint size)
        {
            // Allocates 32 bytes more than asked for, where a plain C++ new asks for just size
            // bytes. The extra room sits behind the 16-byte block the caller sees and holds
            // libtidy 5.6's own TidyBuffer, which tidySetErrorBuffer and tidyBufFree reach at
            // OldSize.
            return (void*)Marshal.AllocHGlobal((int)size + BufSize);
        }

        public static void @delete(void* p)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }

        public static void* memset(void* p, int c, uint count)
        {
            for (uint i = 0; i < count; i++)
            {
                ((byte*)p)[i] = (byte)c;
            }
            return p;
        }

        public static int tidySetErrorBuffer(_TidyDoc* doc, _TidyBuffer* buf)
        {
            byte* real = (byte*)buf + OldSize;
            tidyBufInit(real);
            // Unlike libtidy's own tidySetErrorBuffer, this also stores the caller's block as the
            // document's app data, replacing any value set before. Sync can then find the block
            // from the document alone and copy bp into its first field.
            tidySetAppData(doc, buf);
            return tidySetErrorBuffer(doc, real);
        }

        public static void tidyBufFree(_TidyBuffer* buf)
        {
            tidyBufFree((byte*)buf + OldSize);
            *(sbyte**)buf = null;
        }

        // Copies 5.6's text pointer (bp) into the first field, where Document.Errors reads it.
        private static T Sync<T>(_TidyDoc* doc, T result)
        {
            byte* buf = (byte*)tidyGetAppData(doc);
            if (buf != null)
            {
                *(IntPtr*)buf = *(IntPtr*)(buf + OldSize + 8);
            }
            return result;
        }

        public static int tidyParseString(_TidyDoc* doc, sbyte* html) { return Sync(doc, tidyParseString_(doc, html)); }
        public static int tidyCleanAndRepair(_TidyDoc* doc) { return Sync(doc, tidyCleanAndRepair_(doc)); }
        public static int tidyRunDiagnostics(_TidyDoc* doc) { return Sync(doc, tidyRunDiagnostics_(doc)); }
        public static void tidyErrorSummary(_TidyDoc* doc) { tidyErrorSummary_(doc); Sync(doc, 0); }
        public static void tidyGeneralInfo(_TidyDoc* doc) { tidyGeneralInfo_(doc); Sync(doc, 0); }

        public static sbyte* tidyOptGetValue(_TidyDoc* doc, int id) { return tidyOptGetValue_(doc, Id(id)); }
        public static uint tidyOptGetInt(_TidyDoc* doc, int id) { return (uint)tidyOptGetInt_(doc, Id(id)); }
        public static int tidyOptGetBool(_TidyDoc* doc, int id) { return tidyOptGetBool_(doc, Id(id)); }
        public static int tidyOptSetInt(_TidyDoc* doc, int id, uint value) { return tidyOptSetInt_(doc, Id(id), value); }
        public static int tidyOptSetBool(_TidyDoc* doc, int id, int value) { return tidyOptSetBool_(doc, Id(id), value); }
        public static int tidyOptResetToDefault(_TidyDoc* doc, int id) { return tidyOptResetToDefault_(doc, Id(id)); }

        [DllImport(Lib)] public static extern _TidyDoc* tidyCreate();
        [DllImport(Lib)] public static extern void tidyRelease(_TidyDoc* doc);
        [DllImport(Lib)] public static extern sbyte* tidyReleaseDate();
        [DllImport(Lib)] public static extern int tidyOptResetAllToDefault(_TidyDoc* doc);
        [DllImport(Lib)] public static extern int tidyOptSnapshot(_TidyDoc* doc);
        [DllImport(Lib)] public static extern int tidyOptResetToSnapshot(_TidyDoc* doc);
        [DllImport(Lib)] public static extern int tidyOptDiffThanDefault(_TidyDoc* doc);
        [DllImport(Lib)] public static extern int tidyOptDiffThanSnapshot(_TidyDoc* doc);
        [DllImport(Lib)] public static extern int tidyOptCopyConfig(_TidyDoc* to, _TidyDoc* from);
        [DllImport(Lib)] public static extern int tidyStatus(_TidyDoc* doc);
        [DllImport(Lib)] public static extern int tidyDetectedHtmlVersion(_TidyDoc* doc);
        [DllImport(Lib)] public static extern int tidyDetectedXhtml(_TidyDoc* doc);
        [DllImport(Lib)] public static extern int tidyDetectedGenericXml(_TidyDoc* doc);
        [DllImport(Lib)] public static extern uint tidyErrorCount(_TidyDoc* doc);
        [DllImport(Lib)] public static extern uint tidyWarningCount(_TidyDoc* doc);
        [DllImport(Lib)] public static extern uint tidyAccessWarningCount(_TidyDoc* doc);
        [DllImport(Lib)] public static extern uint tidyConfigErrorCount(_TidyDoc* doc);

        [DllImport(Lib)] private static extern int tidySetErrorBuffer(_TidyDoc* doc, byte* buf);
        [DllImport(Lib)] private static extern void tidyBufInit(byte* buf);
        [DllImport(Lib)] private static extern void tidyBufFree(byte* buf);
        [DllImport(Lib)] private static extern void tidySetAppData(_TidyDoc* doc, void* data);
        [DllImport(Lib)] private static extern void* tidyGetAppData(_TidyDoc* doc);
        [DllImport(Lib)] private static extern int tidyOptGetIdForName(string name);
        [DllImport(Lib)] private static extern IntPtr tidyGetOption(IntPtr doc, int id);
        [DllImport(Lib)] private static extern IntPtr tidyOptGetName(IntPtr opt);
        [DllImport(Lib, EntryPoint = "tidyParseString")] private static extern int tidyParseString_(_TidyDoc* doc, sbyte* html);
        [DllImport(Lib, EntryPoint = "tidyCleanAndRepair")] private static extern int tidyCleanAndRepair_(_TidyDoc* doc);
        [DllImport(Lib, EntryPoint = "tidyRunDiagnostics")] private static extern int tidyRunDiagnostics_(_TidyDoc* doc);
        [DllImport(Lib, EntryPoint = "tidyErrorSummary")] private static extern void tidyErrorSummary_(_TidyDoc* doc);
        [DllImport(Lib, EntryPoint = "tidyGeneralInfo")] private static extern void tidyGeneralInfo_(_TidyDoc* doc);
        [DllImport(Lib, EntryPoint = "tidyOptGetValue")] private static extern sbyte* tidyOptGetValue_(_TidyDoc* doc, int id);
        // C unsigned long: 64-bit on Linux x64.
        [DllImport(Lib, EntryPoint = "tidyOptGetInt")] private static extern nuint tidyOptGetInt_(_TidyDoc* doc, int id);
        [DllImport(Lib, EntryPoint = "tidyOptSetInt")] private static extern int tidyOptSetInt_(_TidyDoc* doc, int id, nuint value);
        [DllImport(Lib, EntryPoint = "tidyOptGetBool")] private static extern int tidyOptGetBool_(_TidyDoc* doc, int id);
        [DllImport(Lib, EntryPoint = "tidyOptSetBool")] private static extern int tidyOptSetBool_(_TidyDoc* doc, int id, int value);
        [DllImport(Lib, EntryPoint = "tidyOptResetToDefault")] private static extern int tidyOptResetToDefault_(_TidyDoc* doc, int id);
    }
}
