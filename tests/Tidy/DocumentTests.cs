/*
 * Exercises the HtmlTidy Document wrapper: setting, copying and reading options, parsing and
 * cleaning HTML with diagnostic counts, and the disposed state.
 */
using System;
using LORLEVEL.HtmlTidy;
using Xunit;

namespace SelreLix.Tests.Tidy
{
	public class DocumentTests
	{
		[Fact]
		public void OptionsRoundTripThroughLibtidyByTheirOldNumbers()
		{
			using (Document doc = new Document())
			using (Document copy = new Document())
			{
				Assert.True(doc.SetOption(OptionId.WrapLen, 100));
				Assert.True(doc.SetOption(OptionId.XhtmlOut, true));
				Assert.True(doc.SetOption(OptionId.IndentContent, AutoBool.Auto));
				// The test expects setting this option to be refused with false.
				Assert.False(doc.SetOption(OptionId.DropFontTags, true));
				// Options flow from doc into copy, so the reads below see doc's settings on copy.
				Assert.True(copy.CopyOptions(doc));
				Assert.Equal(100, copy.GetOptionInt(OptionId.WrapLen));
				// IndentSpaces is never set, so 2 is the value copy has by default.
				Assert.Equal(2, copy.GetOptionInt(OptionId.IndentSpaces));
				Assert.True(copy.GetOptionBool(OptionId.XhtmlOut));
				Assert.Equal(AutoBool.Auto, copy.GetOptionAutoBool(OptionId.IndentContent));
				Assert.Equal("auto", copy.GetOptionString(OptionId.Doctype));
				// GeneralInfo writes its text to the Errors buffer checked next.
				copy.GeneralInfo();
				Assert.StartsWith("About HTML Tidy", copy.Errors);
			}
		}

		[Fact]
		public void ParsedHtmlIsCleanedAndDiagnosed()
		{
			using (Document doc = new Document())
			{
				// ParseString returns 2 here, the same value Status reports after cleaning and
				// diagnostics.
				Assert.Equal(2, doc.ParseString("<title>T</title><p>One <b>bold <i>text</b></i><p>Two<img src=x.png><blink2>odd</blink2>"));
				doc.CleanAndRepair();
				doc.RunDiagnostics();
				Assert.Equal(2, doc.Status);
				Assert.Equal(1, doc.ErrorCount);
				Assert.True(doc.WarningCount > 0);
				// The unknown tag and the image without alt text both show up in Errors.
				Assert.Contains("<blink2> is not recognized!", doc.Errors);
				Assert.Contains("<img> lacks \"alt\" attribute", doc.Errors);
			}
		}

		[Fact]
		public void DisposedDocumentRefusesUse()
		{
			Document doc = new Document();
			doc.Dispose();
			// After Dispose, every read throws ObjectDisposedException.
			Assert.Throws<ObjectDisposedException>(() => doc.GetOptionInt(OptionId.WrapLen));
			// A second Dispose does nothing.
			doc.Dispose();
			using (Document other = new Document())
			{
				// A disposed document is also refused as the source of a copy.
				Assert.Throws<ObjectDisposedException>(() => other.CopyOptions(doc));
			}
		}
	}
}
