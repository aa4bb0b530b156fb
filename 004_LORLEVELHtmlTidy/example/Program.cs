/*
 * Runs the HtmlTidy wrapper's option and parsing calls on two Documents and prints each result.
 * The first document gets four options set, then a snapshot, a reset to defaults and a restore
 * from the snapshot, with its options printed after each step. Its options are then copied to the
 * second document. The second document parses the input HTML, cleans and diagnoses it, and prints
 * its counts and error text. Both documents are disposed when the using block ends.
 */
using System;
using System.IO;
using LORLEVEL.HtmlTidy;

namespace TidyExample
{
    internal static class Program
    {
        /// <summary>
        /// Prints one option read through each typed getter (int, bool, auto-bool and string), so
        /// each kind of option is shown after every step.
        /// </summary>
        private static void Show(string title, Document doc)
        {
            Console.WriteLine("{0}: WrapLen={1} IndentSpaces={2} XhtmlOut={3} IndentContent={4} Doctype={5}", title,
                doc.GetOptionInt(OptionId.WrapLen), doc.GetOptionInt(OptionId.IndentSpaces),
                doc.GetOptionBool(OptionId.XhtmlOut), doc.GetOptionAutoBool(OptionId.IndentContent),
                doc.GetOptionString(OptionId.Doctype));
        }

        // The HTML to tidy comes from the file named on the command line, or from standard input.
        private static void Main(string[] args)
        {
            // File.ReadAllText picks the encoding from a byte-order mark and otherwise reads
            // UTF-8.
            string html = args.Length > 0 ? File.ReadAllText(args[0]) : Console.In.ReadToEnd();
            Console.WriteLine("libtidy release date: " + Document.LibraryReleaseDate());
            using (Document first = new Document())
            using (Document second = new Document())
            {
                Show("defaults", first);
                Console.WriteLine("set: {0} {1} {2} {3}", first.SetOption(OptionId.WrapLen, 100),
                    first.SetOption(OptionId.IndentSpaces, 4), first.SetOption(OptionId.XhtmlOut, true),
                    first.SetOption(OptionId.IndentContent, AutoBool.Auto));
                Show("read back", first);
                Console.WriteLine("snapshot: " + first.SnapshotOptions());
                first.ResetAllOptionsToDefault();
                // This runs after the reset and before the restore, so the snapshot comparison is
                // against the four values set above.
                Console.WriteLine("diff than default={0} diff than snapshot={1}", first.OptionsDiffThanDefault(), first.OptionsDiffThanSnapshot());
                Show("after reset", first);
                first.ResetOptionsToSnapshot();
                Show("after snapshot restore", first);
                // The copy comes after the snapshot restore, so the second document receives the
                // four values set on the first, not the defaults.
                Console.WriteLine("copy: " + second.CopyOptions(first));
                Show("second document", second);

                // Parse, clean and diagnose run in libtidy's order, and the counts and error text
                // printed below come after all three.
                Console.WriteLine("ParseString: " + second.ParseString(html));
                Console.WriteLine("CleanAndRepair: {0}  RunDiagnostics: {1}", second.CleanAndRepair(), second.RunDiagnostics());
                Console.WriteLine("Status={0} Errors={1} Warnings={2} AccessWarnings={3} ConfigErrors={4} HtmlVersion={5}",
                    second.Status, second.ErrorCount, second.WarningCount, second.AccessWarningCount,
                    second.ConfigErrorCount, second.DetectedHtmlVersion);
                Console.WriteLine("Errors:");
                Console.WriteLine(second.Errors);
            }
        }
    }
}
