using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Xml;

namespace SelreLix
{
	/// <summary>
	/// The user text of the add-in: Strings.xml, embedded in the assembly, holds one
	/// &lt;class name="..."&gt; per resource class with &lt;s key="_Name"&gt; (for _S) and
	/// &lt;s key=".Control"&gt; (for _C) entries.
	/// </summary>
	public static class StringResourceTable
	{
		private static Dictionary<string, Dictionary<string, string>> table;

		/// <summary>
		/// Looks the key up under the class, then under each alternate class in order; null when
		/// none has it.
		/// </summary>
		public static string Get(string className, StringCollection alternateClassNames, string key)
		{
			string value = Lookup(className, key);
			if (value == null && alternateClassNames != null)
			{
				foreach (string alternate in alternateClassNames)
				{
					value = Lookup(alternate, key);
					if (value != null)
						break;
				}
			}
			return value;
		}

		private static string Lookup(string className, string key)
		{
			Dictionary<string, string> entries;
			string value;
			if (className != null && Table.TryGetValue(className, out entries) && entries.TryGetValue(key, out value))
				return value;
			return null;
		}

		private static Dictionary<string, Dictionary<string, string>> Table
		{
			get
			{
				if (table == null)
				{
					Dictionary<string, Dictionary<string, string>> t = new Dictionary<string, Dictionary<string, string>>();
					using (Stream stream = typeof(StringResourceTable).Assembly.GetManifestResourceStream("SelreLix.Strings.xml"))
					{
						XmlDocument doc = new XmlDocument();
						doc.Load(stream);
						foreach (XmlElement cls in doc.SelectNodes("/strings/class"))
						{
							Dictionary<string, string> entries = new Dictionary<string, string>();
							foreach (XmlElement s in cls.SelectNodes("s"))
								entries[s.GetAttribute("key")] = s.InnerText;
							t[cls.GetAttribute("name")] = entries;
						}
					}
					table = t;
				}
				return table;
			}
		}
	}
}
