using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using LORLEVEL.HtmlTidy;

namespace TidyExample
{
    internal static class Program
    {
        // Document has no parse member; the example hands it its HTML through libtidy directly.
        [DllImport("libtidy.so.5deb1")]
        private static extern int tidyParseString(IntPtr doc, string html);

        // Reads the private document pointer (Mono's FieldInfo.GetValue crashes on pointer fields).
        private static IntPtr Handle(Document doc)
        {
            DynamicMethod get = new DynamicMethod("tdoc", typeof(IntPtr), new[] { typeof(Document) }, typeof(Document), true);
            ILGenerator il = get.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, typeof(Document).GetField("m_tdoc", BindingFlags.NonPublic | BindingFlags.Instance));
            il.Emit(OpCodes.Ret);
            return (IntPtr)get.Invoke(null, new object[] { doc });
        }

        private static void Show(string title, Document doc)
        {
            Console.WriteLine("{0}: WrapLen={1} IndentSpaces={2} XhtmlOut={3} IndentContent={4} Doctype={5}", title,
                doc.GetOptionInt(OptionId.WrapLen), doc.GetOptionInt(OptionId.IndentSpaces),
                doc.GetOptionBool(OptionId.XhtmlOut), doc.GetOptionAutoBool(OptionId.IndentContent),
                doc.GetOptionString(OptionId.Doctype));
        }

        private static void Main()
        {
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
                Console.WriteLine("diff than default={0} diff than snapshot={1}", first.OptionsDiffThanDefault(), first.OptionsDiffThanSnapshot());
                Show("after reset", first);
                first.ResetOptionsToSnapshot();
                Show("after snapshot restore", first);
                Console.WriteLine("copy: " + second.CopyOptions(first));
                Show("second document", second);

                tidyParseString(Handle(second), "<title>Sloppy</title><p>One <b>bold <i>text</b></i><p>Two<img src=x.png><font color=red>red");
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
