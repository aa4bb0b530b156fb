using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace SelreLix.UtilCursors
{
	/// <summary>
	/// A drag cursor: the base cursor drawn over an image, built as a 32-bit .cur in memory so it
	/// loads through Cursor(Stream).
	/// </summary>
	public class BitmapCursor
	{
		private Cursor cursor;

		public BitmapCursor(Bitmap image, Cursor baseCursor)
		{
			int width = Math.Min(image.Width, 256), height = Math.Min(image.Height, 256);
			using (Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.DrawImage(image, 0, 0);
					baseCursor.Draw(g, new Rectangle(Point.Empty, baseCursor.Size));
				}
				cursor = new Cursor(new MemoryStream(ToCur(bmp)));
			}
		}

		public Cursor Cursor
		{
			get { return cursor; }
		}

		private static byte[] ToCur(Bitmap bmp)
		{
			int w = bmp.Width, h = bmp.Height, maskStride = ((w + 31) / 32) * 4;
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write((short)0); bw.Write((short)2); bw.Write((short)1);
			bw.Write((byte)(w & 0xFF)); bw.Write((byte)(h & 0xFF)); bw.Write((byte)0); bw.Write((byte)0);
			bw.Write((short)0); bw.Write((short)0); // hot spot at the top left, where the base cursor is
			bw.Write(40 + w * h * 4 + maskStride * h); bw.Write(22);
			bw.Write(40); bw.Write(w); bw.Write(h * 2); bw.Write((short)1); bw.Write((short)32);
			bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0);
			for (int y = h - 1; y >= 0; y--)
				for (int x = 0; x < w; x++)
					bw.Write(bmp.GetPixel(x, y).ToArgb());
			for (int y = h - 1; y >= 0; y--)
			{
				byte[] row = new byte[maskStride];
				for (int x = 0; x < w; x++)
					if (bmp.GetPixel(x, y).A == 0)
						row[x / 8] |= (byte)(0x80 >> (x % 8));
				bw.Write(row);
			}
			return ms.ToArray();
		}
	}
}
