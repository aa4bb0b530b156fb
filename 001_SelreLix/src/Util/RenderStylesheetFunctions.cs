using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace SelreLix.Util
{
	public static class RenderStylesheetFunctions
	{
		/// <summary>Fills the box with the file names of the stylesheets in the stylesheet folder.</summary>
		public static void PopulateDefaultStylesheets(ComboBox comboBox)
		{
			comboBox.Items.Clear();
			string dir = NGUtils.GetRenderStylesheetDir();
			if (!Directory.Exists(dir))
				return;
			List<string> names = new List<string>();
			foreach (string file in Directory.GetFiles(dir, "*.xsl*"))
				names.Add(Path.GetFileName(file));
			names.Sort(StringComparer.OrdinalIgnoreCase);
			comboBox.Items.AddRange(names.ToArray());
		}
	}
}
