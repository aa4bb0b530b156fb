using System;

namespace LORLEVEL.HtmlTidy
{
    /// <summary>
    /// Specifies a three-state value: no, yes or automatic.
    /// </summary>
    public enum AutoBool
    {
        /// <summary>Auto</summary>
        Auto = 2,
        /// <summary>Yes</summary>
        Yes = 1,
        /// <summary>No</summary>
        No = 0,
    }

    /// <summary>
    /// Specifies the character encoding used for input or output.
    /// </summary>
    public enum CharEncId
    {
        /// <summary>Japanese encoding</summary>
        ShiftJis = 13, 
        /// <summary>Traditional chineese</summary>
        Big5 = 12,
        /// <summary>2 byte unicode with byte-order mark detection</summary>
        Utf16 = 11,
        /// <summary>big-endian UTF-16.</summary>
        Utf16BE = 10,
        /// <summary>little-endian UTF-16.</summary>
        Utf16LE = 9,
        /// <summary>code page 850 with Euro character</summary>
        Ibm858 = 8,
        /// <summary>Windows-1252</summary>
        Win1252 = 7,
        /// <summary>Old Macintosh</summary>
        Mac = 6,
        /// <summary>HTML-friendly Japanese (ISO-2022-JP)</summary>
        Iso2022 = 5,
        /// <summary>variable byte coding of 16 bit chars</summary>
        Utf8 = 4,
        /// <summary>iso-8859-1</summary>
        Latin1 = 3,
        /// <summary>ISO Latin0 (CP 28605) with Euro character </summary>
        Latin0 = 2,
        /// <summary>output ASCII and named entities for chars > 127</summary>
        Ascii = 1,
        /// <summary>Output chars > 127 as raw values: (invalid HTML) </summary>
        Raw = 0,
    }
    
    /// <summary>
    /// Defines an enumeration that determines 
    /// how the doctype is handled.
    /// </summary>
    public enum DoctypeModes
    {
        /// <summary>Use the doctype given by the user</summary>
        DoctypeUser = 4,
        /// <summary>Add loose doctype</summary>
        DoctypeLoose = 3,
        /// <summary>Add strict doctype</summary>
        DoctypeStrict = 2,
        /// <summary>Detect automatically</summary>
        DoctypeAuto = 1,
        /// <summary>Omits the doctype</summary>
        DoctypeOmit = 0,
    }

    /// <summary>
    /// Determines which of duplicate attributes is kept
    /// </summary>
    public enum DupAttrModes
    {
        /// <summary>Keep the last attribute</summary>
        KeepLast = 1,
        /// <summary>Keep the first attribute</summary>
        KeepFirst = 0,
    }

    /// <summary>
    /// Determines the treatment of a line ending in a text area
    /// </summary>
    public enum LineEnding
    {   
        /// <summary>Use CR</summary>
        CR = 2,
        /// <summary>Use CR LF</summary>
        CRLF = 1,
        /// <summary>Use LF</summary>
        LF = 0,
    }

    /// <summary>
    /// Enumeration to get option value from Document instance.
    /// </summary>
    public enum OptionId
    {
        /// <summary>
        /// Each value is passed to the engine as its option id, so the numbers must match the
        /// engine's own numbering. N_TIDY_OPTIONS is the count of ids, one more than the highest
        /// one.
        /// </summary>
        PunctWrap = 81, 
        VertSpace = 80, 
        AccessibilityCheckLevel = 79, 
        PreTags = 78, 
        EmptyTags = 77, 
        BlockTags = 76, 
        InlineTags = 75, 
        CSSPrefix = 74, 
        ReplaceColor = 73, 
        OutputBOM = 72, 
        NCR = 71, 
        Language = 70, 
        EscapeCdata = 69, 
        JoinStyles = 68, 
        JoinClasses = 67, 
        AsciiChars = 66, 
        ShowErrors = 65, 
        ForceOutput = 64, 
        IndentCdata = 63, 
        HideComments = 62, 
        LowerLiterals = 61, 
        FixUri = 60, 
        BodyOnly = 59, 
        LiteralAttribs = 58, 
        EmacsFile = 57, 
        Emacs = 56, 
        Mark = 55, 
        Word2000 = 54, 
        KeepFileTimes = 53, 
        EncloseBlockText = 52, 
        EncloseBodyText = 51, 
        XmlSpace = 50, 
        XmlPIs = 49, 
        IndentAttributes = 48, 
        FixBackslash = 47, 
        WrapPhp = 46, 
        WrapJste = 45, 
        WrapAsp = 44, 
        WrapSection = 43, 
        WrapScriptlets = 42, 
        WrapAttVals = 41, 
        QuoteAmpersand = 40, 
        QuoteNbsp = 39, 
        QuoteMarks = 38, 
        NumEntities = 37, 
        BurstSlides = 36, 
        BreakBeforeBR = 35, 
        FixComments = 34, 
        DropEmptyParas = 33, 
        DropFontTags = 32, 
        DropPropAttrs = 31, 
        LogicalEmphasis = 30, 
        MakeClean = 29, 
        MakeBare = 28, 
        UpperCaseAttrs = 27, 
        UpperCaseTags = 26, 
        XmlDecl = 25, 
        HtmlOut = 24, 
        XhtmlOut = 23,
        XmlOut = 22,
        XmlTags = 21, 
        HideEndTags = 20, 
        IndentContent = 19, 
        Quiet = 18, 
        ShowWarnings = 17, 
        ShowMarkup = 16, 
        WriteBack = 15, 
        OutFile = 14, 
        ErrFile = 13, 
        SlideStyle = 12, 
        AltText = 11, 
        DuplicateAttrs = 10, 
        Doctype = 9, 
        DoctypeMode = 8, 
        Newline = 7, 
        OutCharEncoding = 6, 
        InCharEncoding = 5, 
        CharEncoding = 4, 
        TabSize = 3, 
        WrapLen = 2, 
        IndentSpaces = 1,
        UnknownOption = 0, 
        N_TIDY_OPTIONS = 82,
    }

    /// <summary>
    /// Encapsulates all document-related functionality for the library.
    /// </summary>
    public class Document : System.IDisposable
    {
        private bool m_disposed;
        private unsafe _TidyDoc* m_tdoc;
        private unsafe _TidyBuffer* m_errbuf;

        /// <summary>
        /// Constructs a new <see cref="Document"/> object.
        /// </summary>
        public unsafe Document()
        {
            // This runs before the native document is created.
            Module.n();
            m_disposed = false;
            m_tdoc = Module.tidyCreate();
            // Allocates and zeroes a 16-byte native block so its fields start out empty before the
            // engine writes anything into it. The engine then gets it as the error sink, which is
            // where the Errors property reads its text from.
            m_errbuf = (_TidyBuffer*)Module.@new(16u);
            Module.memset((void*)m_errbuf, 0, 16u);
            // From here on, diagnostics produced by this document go to m_errbuf.
            Module.tidySetErrorBuffer(m_tdoc, m_errbuf);
        }

        /// <summary>
        /// Clean up unmanaged resources
        /// </summary>
        public virtual unsafe void Dispose()
        {
            if (m_disposed)
            {
                return;
            }
            // The flag is set before any native memory is freed. A second Dispose does nothing,
            // and any other member called afterwards throws ObjectDisposedException instead of
            // touching freed memory.
            m_disposed = true;
            // Three steps run in this order: free the buffer's contents, release the document,
            // then delete the buffer block itself. The block is deleted last because the released
            // document still held a pointer to it.
            Module.tidyBufFree(m_errbuf);
            Module.tidyRelease(m_tdoc);
            Module.@delete((void*)m_errbuf);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This function returns the release date of the library
        /// </summary>
        /// <returns>A string, where the version number is the first few characters</returns>
        public static unsafe string LibraryReleaseDate()
        {
            // The native string is copied into a managed string, and the native pointer is not
            // freed here.
            return new string(Module.tidyReleaseDate());
        }
        

        #region Option getters

        /// <summary>
        /// Gets the string value of given option.
        /// </summary>
        /// <param name="id">Option to get.</param>
        /// <returns>Option value.</returns>
        public unsafe string GetOptionString(OptionId id)
        {
            CheckDisposed();
            sbyte* optionString = Module.tidyOptGetValue(m_tdoc, (int)id);
            // A null native pointer means the option has no string value, and that null is passed
            // on to the caller rather than turned into an empty string.
            return optionString == null ? null : new string(optionString);
        }

        /// <summary>
        /// Gets the integer value of the given option.
        /// </summary>
        /// <param name="id">Option to get.</param>
        /// <returns></returns>
        public unsafe int GetOptionInt(OptionId id)
        {
            CheckDisposed();
            // The native unsigned value is cast to int, so values above int.MaxValue come back
            // negative.
            return (int)Module.tidyOptGetInt(m_tdoc, (int)id);
        }

        /// <summary>
        /// Gets the AutoBool value of the given option.
        /// </summary>
        /// <param name="id">Option to get.</param>
        /// <returns></returns>
        public unsafe AutoBool GetOptionAutoBool(OptionId id)
        {
            CheckDisposed();
            // No range check is done, so a value outside 0 to 2 yields an AutoBool with no named
            // member.
            return (AutoBool)(int)Module.tidyOptGetInt(m_tdoc, (int)id);
        }

        /// <summary>
        /// Gets the boolean value of the given option.
        /// </summary>
        /// <param name="id">Option to get.</param>
        /// <returns></returns>
        public unsafe bool GetOptionBool(OptionId id)
        {
            CheckDisposed();
            return Module.tidyOptGetBool(m_tdoc, (int)id) != 0;
        }
        #endregion // Option getters

        #region Option setters

        /// <summary>
        /// Sets the integer value of the given option.
        /// </summary>
        /// <param name="id">Option to set.</param>
        /// <returns>True if successful; otherwise false.</returns>
        public unsafe bool SetOption(OptionId id, int value)
        {
            CheckDisposed();
            // A negative int is reinterpreted as unsigned, so -1 reaches the engine as 4294967295.
            // Range checking is left to the engine, which reports it through the return value.
            return Module.tidyOptSetInt(m_tdoc, (int)id, (uint)value) != 0;
        }

        /// <summary>
        /// Sets the AutoBool value of the given option.
        /// </summary>
        /// <param name="id">Option to set.</param>
        /// <returns>True if successful; otherwise false.</returns>
        public unsafe bool SetOption(OptionId id, AutoBool value)
        {
            CheckDisposed();
            // The enum's numeric value is passed unchanged, so Auto goes through as 2, Yes as 1
            // and No as 0.
            return Module.tidyOptSetInt(m_tdoc, (int)id, (uint)value) != 0;
        }

        /// <summary>
        /// Sets the bool value of the given option.
        /// </summary>
        /// <param name="id">Option to set.</param>
        /// <returns>True if successful; otherwise false.</returns>
        public unsafe bool SetOption(OptionId id, bool value)
        {
            CheckDisposed();
            // Managed bool is mapped explicitly to the native 1 or 0.
            return Module.tidyOptSetBool(m_tdoc, (int)id, value ? 1 : 0) != 0;
        }
        #endregion

        /// <summary>
        /// Resets a single option, and returns the native success flag as a bool.
        /// </summary>
        public unsafe bool ResetOptionToDefault(OptionId id)
        {
            CheckDisposed();
            return Module.tidyOptResetToDefault(m_tdoc, (int)id) != 0;
        }

        /// <summary>
        /// Resets every option at once. A snapshot taken earlier is not touched by this call.
        /// </summary>
        public unsafe bool ResetAllOptionsToDefault()
        {
            CheckDisposed();
            return Module.tidyOptResetAllToDefault(m_tdoc) != 0;
        }

        /// <summary>
        /// Takes a snapshot of all current option settings. 
        /// This snapshot can be restored at any time, overriding any options set in between.
        /// </summary>
        /// <returns></returns>
        public unsafe bool SnapshotOptions()
        {
            CheckDisposed();
            // Each call replaces the previous snapshot, so only the most recent one can be
            // restored.
            return Module.tidyOptSnapshot(m_tdoc) != 0;
        }

        /// <summary>
        /// Restores the latest snapshot of all current option settings.
        /// </summary>
        /// <returns></returns>
        public unsafe bool ResetOptionsToSnapshot()
        {
            CheckDisposed();
            // Options set since the latest snapshot are overwritten.
            return Module.tidyOptResetToSnapshot(m_tdoc) != 0;
        }

        /// <summary>
        /// Sees if any option differs from its default.
        /// </summary>
        /// <returns></returns>
        public unsafe bool OptionsDiffThanDefault()
        {
            CheckDisposed();
            return Module.tidyOptDiffThanDefault(m_tdoc) != 0;
        }

        /// <summary>
        /// Sees if any option differs from the latest snapshot.
        /// </summary>
        /// <returns></returns>
        public unsafe bool OptionsDiffThanSnapshot()
        {
            CheckDisposed();
            return Module.tidyOptDiffThanSnapshot(m_tdoc) != 0;
        }

        /// <summary>
        /// Copies current configuration settings from one document to another. 
        /// This may be helpful if Tidy is used to tidy multiple documents.
        /// </summary>
        /// <param name="copyFrom">Document to copy the configuration settings from.</param>
        /// <returns></returns>
        public unsafe bool CopyOptions(Document copyFrom)
        {
            CheckDisposed();
            if (copyFrom == null)
            {
                throw new ArgumentNullException("copyFrom");
            }
            // A disposed source would pass a released native document pointer to the engine, so it
            // is rejected here with its own exception.
            if (copyFrom.m_disposed)
            {
                throw new ObjectDisposedException("copyFrom");
            }
            // This document is the destination and copyFrom is the source. Only option settings
            // are copied, and the return value is the native result turned into a bool.
            return Module.tidyOptCopyConfig(m_tdoc, copyFrom.m_tdoc) != 0;
        }


        #region Cleanup and diagnostics

        /// <summary>
        /// Parses the given markup into the document; its errors and warnings go to the error buffer.
        /// </summary>
        /// <param name="html">Markup to parse.</param>
        /// <returns>The engine's status code, with the same meaning as the Status property.</returns>
        public unsafe int ParseString(string html)
        {
            CheckDisposed();
            // The engine reads UTF-8 by default, so the text is handed on as zero-terminated UTF-8.
            fixed (byte* text = System.Text.Encoding.UTF8.GetBytes(html + "\0"))
            {
                return Module.tidyParseString(m_tdoc, (sbyte*)text);
            }
        }

        /// <summary>
        /// Utility to clean up errors and warnings in the markup.
        /// </summary>
        public unsafe int CleanAndRepair()
        {
            CheckDisposed();
            // Returns the engine's status code unchanged, with the same meaning as the Status
            // property.
            return Module.tidyCleanAndRepair(m_tdoc);
        }

        /// <summary>
        /// Reports diagnostics.
        /// </summary>
        /// <returns></returns>
        public unsafe int RunDiagnostics()
        {
            CheckDisposed();
            // Diagnostics output goes to the error buffer, so it shows up in Errors.
            return Module.tidyRunDiagnostics(m_tdoc);
        }

        /// <summary>
        /// Prints summary of encountered errors.
        /// </summary>
        public unsafe void ErrorSummary()
        {
            CheckDisposed();
            // The summary is written to the error buffer, not returned.
            Module.tidyErrorSummary(m_tdoc);
        }

        /// <summary>
        /// Prints general information about the processed document.
        /// </summary>
        public unsafe void GeneralInfo()
        {
            CheckDisposed();
            Module.tidyGeneralInfo(m_tdoc);
        }

        #endregion // Cleanup and diagnostics

        #region Properties

        /// <summary>
        /// Gets the document status.
        /// </summary>
        /// <returns>
        /// < 0 == Error : 
        ///   0 == no errors or warnings : 
        ///   1 == warnings : 
        ///   2 == errors
        /// </returns>
        public unsafe int Status
        {
            get
            {
                CheckDisposed();
                // The value comes straight from the engine, without caching, so it reflects the
                // latest processing step.
                return Module.tidyStatus(m_tdoc);
            }
        }

        /// <summary>
        /// Gets the detected HTML version for the document.
        /// </summary>
        /// <returns>
        /// Returns 0 for unknown,
        /// 2 for HTML 2, 
        /// 3 for HTML 3.2, 
        /// 4 for HTML 4.0, 
        /// and 5 for HTML 5.
        /// </returns>
        public unsafe int DetectedHtmlVersion
        {
            get
            {
                CheckDisposed();
                return Module.tidyDetectedHtmlVersion(m_tdoc);
            }
        }

        /// <summary>
        /// Gets if the document is XHTML or not.
        /// </summary>
        public unsafe bool DetectedXhtml
        {
            get 
            {
                CheckDisposed();
                return Module.tidyDetectedXhtml(m_tdoc) != 0;
            }
        }

        /// <summary>
        /// Gets if the document is generic XML or not.
        /// </summary>
        public unsafe bool DetectedGenericXml
        {
            get
            {
                CheckDisposed();
                return Module.tidyDetectedGenericXml(m_tdoc) != 0;
            }
        }

        /// <summary>
        /// Reports the total number of errors encountered.
        /// </summary>
        public unsafe int ErrorCount
        {
            get
            {
                CheckDisposed();
                // The native count is cast to int.
                return (int)Module.tidyErrorCount(m_tdoc);
            }
        }

        /// <summary>
        /// Reports the total number of warnings emitted.
        /// </summary>
        public unsafe int WarningCount
        {
            get
            {
                CheckDisposed();
                return (int)Module.tidyWarningCount(m_tdoc);
            }
        }

        /// <summary>
        /// Reports the total number of accessibility warnings emitted.
        /// </summary>
        public unsafe int AccessWarningCount
        {
            get
            {
                CheckDisposed();
                return (int)Module.tidyAccessWarningCount(m_tdoc);
            }
        }

        /// <summary>
        /// Reports the total number of configuration errors encountered.
        /// </summary>
        public unsafe int ConfigErrorCount
        {
            get
            {
                CheckDisposed();
                return (int)Module.tidyConfigErrorCount(m_tdoc);
            }
        }

        /// <summary>
        /// Returns a list of all errors that occurred when processing the document.
        /// </summary>
        public unsafe string Errors
        {
            get
            {
                CheckDisposed();
                // Reads the first field of the error buffer as a char pointer and copies the bytes
                // into a managed string up to the first zero byte. Each call returns a new string
                // built from the buffer's current contents.
                return new string(*(sbyte**)m_errbuf);
            }
        }

        #endregion // Properties

        private void CheckDisposed()
        {
            if (m_disposed)
            {
                // This constructor takes the disposed object's name, so the text appears as the
                // object name in the exception message.
                throw new ObjectDisposedException("Document has been disposed");
            }
        }
    }
}
