// Stands in for the outside MIME core's byte strings (Elnovik.Mime.ByteString, ByteStringBuilder):
// raw bytes, shown as text one byte to one character (ISO-8859-1).
using System.IO;
using System.Text;

namespace Elnovik.Mime
{
	public class ByteString
	{
		internal static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
		public static readonly ByteString Empty = new ByteString(new byte[0]);
		private byte[] mData;

		public ByteString(string s) { mData = Latin1.GetBytes(s); }
		public ByteString(byte[] data) { mData = data; }

		public byte[] Data { get { return mData; } }
		public int Offset { get { return 0; } }
		public int Length { get { return mData.Length; } }
		public byte[] ToByteArray() { return (byte[])mData.Clone(); }
		public override string ToString() { return Latin1.GetString(mData); }
	}

	public class ByteStringBuilder
	{
		private MemoryStream mBuf;

		public ByteStringBuilder() : this(256) { }
		public ByteStringBuilder(int capacity) { mBuf = new MemoryStream(capacity); }

		public void Append(byte[] data, int offset, int count) { mBuf.Write(data, offset, count); }
		public void Append(ByteString s) { Append(s.Data, s.Offset, s.Length); }
		public void Append(string s) { Append(new ByteString(s)); }
		public void Append(byte b) { mBuf.WriteByte(b); }
		public ByteString ToByteString() { return new ByteString(mBuf.ToArray()); }
		public override string ToString() { return ToByteString().ToString(); }
	}
}
