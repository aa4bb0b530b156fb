/*
 * Renders one parsed RSS item through default.xslt and checks four things. The title keeps its
 * escaped ampersand, the escaped description comes out as real markup, the page links ngstyles.css
 * from the assembly's folder, and no XML declaration leads the output.
 */
using System.IO;
using System.Text;
using System.Xml;
using GarbeBex.Syndication;
using Xunit;

namespace SelreLix.Tests.Aggregator
{
	public class RenderTests
	{
		[Fact]
		public void DefaultStylesheetRendersAnItem()
		{
			RssDocument doc = new RssDocument();
			doc.Load(new MemoryStream(Encoding.UTF8.GetBytes("<rss><channel><title>F</title><item><title>Hello &amp; bye</title>" +
				"<link>http://h/1</link><description>&lt;b&gt;body&lt;/b&gt;</description><comments>http://h/c</comments></item></channel></rss>")));
			XmlDocument agg = new XmlDocument();
			XmlNode item = agg.AppendChild(doc.Channel.Items[0].GetItemNode(agg));
			string html = RenderUtil.GetDescriptionFromXslTransform(item, RenderUtil.GetRootedTransformPath("default.xslt"), "http://h/1");
			Assert.Contains("Hello &amp; bye", html);
			Assert.Contains("<b>body</b>", html);
			Assert.Contains(NGUtils.GetAssemblyDir() + "ngstyles.css", html);
			Assert.DoesNotContain("<?xml", html);
		}
	}
}
