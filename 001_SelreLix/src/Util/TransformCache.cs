using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Xsl;

namespace SelreLix.Util
{
	/// <summary>
	/// Loaded XSLT stylesheets by full path, loaded again when the file changes.
	/// </summary>
	public static class TransformCache
	{
		private static readonly Dictionary<string, KeyValuePair<DateTime, XslTransform>> cache = new Dictionary<string, KeyValuePair<DateTime, XslTransform>>();

		/// <summary>Throws when the file is missing or is not a stylesheet.</summary>
		public static XslTransform GetTransform(string path)
		{
			string fullPath = Path.GetFullPath(path);
			DateTime stamp = File.GetLastWriteTimeUtc(fullPath);
			lock (cache)
			{
				KeyValuePair<DateTime, XslTransform> entry;
				if (cache.TryGetValue(fullPath, out entry) && entry.Key == stamp)
					return entry.Value;
				if (!File.Exists(fullPath))
					throw new FileNotFoundException("Stylesheet not found", fullPath);
				XslTransform transform = new XslTransform();
				transform.Load(fullPath);
				cache[fullPath] = new KeyValuePair<DateTime, XslTransform>(stamp, transform);
				return transform;
			}
		}
	}
}
