/*
 * Loads each dialog image from the assembly's embedded PNGs on demand. Every property read decodes
 * a new Bitmap, and the caller owns it.
 */
using System.Drawing;
using System.IO;

namespace SelreLix.Properties
{
	/// <summary>
	/// The images of the dialogs, embedded from Properties/Images (blank placeholders for now).
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// Maps a name to its resource, so "question" reads
		/// "SelreLix.Properties.Images.question.png". The image is copied because a GDI+ bitmap
		/// needs its stream open for as long as it lives. This copy outlives both usings.
		/// </summary>
		private static Bitmap Get(string name)
		{
			using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("SelreLix.Properties.Images." + name + ".png"))
			using (Bitmap loaded = new Bitmap(stream))
				return new Bitmap(loaded);
		}

		/// <summary>
		/// Each read returns a new Bitmap, so cache or dispose it.
		/// </summary>
		internal static Bitmap GoToPreviousMessage { get { return Get("GoToPreviousMessage"); } }
		internal static Bitmap question { get { return Get("question"); } }
		internal static Bitmap warning { get { return Get("warning"); } }
		internal static Bitmap _32x32ownfolder_syncd { get { return Get("_32x32ownfolder_syncd"); } }
		internal static Bitmap _32x32parent_syncd { get { return Get("_32x32parent_syncd"); } }
		internal static Bitmap _32x32ownfolder_notsyncd { get { return Get("_32x32ownfolder_notsyncd"); } }
		internal static Bitmap _32x32parent_notsyncd { get { return Get("_32x32parent_notsyncd"); } }
	}
}
