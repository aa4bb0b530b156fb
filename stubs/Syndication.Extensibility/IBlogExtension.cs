// Stands in for the outside blog plug-in contract (Syndication.Extensibility.IBlogExtension) that the
// add-in loads plug-ins by and the blog plug-in implements; one assembly both reference.
using System.Windows.Forms;
using System.Xml.XPath;

namespace Syndication.Extensibility
{
	public interface IBlogExtension
	{
		string DisplayName { get; }
		bool HasConfiguration { get; }
		void Configure(IWin32Window parent);
		bool HasEditingGUI { get; }
		void BlogItem(IXPathNavigable rssFragment, bool edited);
	}
}
