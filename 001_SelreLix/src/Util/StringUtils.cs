using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace SelreLix.Util
{
	public static class StringUtils
	{
		private static readonly Regex tags = new Regex("<[^>]*>", RegexOptions.Compiled);

		/// <summary>
		/// Plain text of a feed field for an XML writer: markup tags and characters XML cannot hold
		/// are dropped; null gives "".
		/// </summary>
		public static string SanitizeMarkup(string text)
		{
			if (text == null)
				return "";
			string plain = tags.Replace(text, "");
			StringBuilder sb = new StringBuilder(plain.Length);
			foreach (char c in plain)
			{
				if (XmlConvert.IsXmlChar(c) || char.IsSurrogate(c))
					sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
