// Stands in for the outside MIME core's transfer codecs (Elnovik.Mime.Base64Encoder/Decoder,
// QuotedPrintableEncoder/Decoder, Uuencode), handed on to MimeKit's encoders and decoders.
using MK = MimeKit.Encodings;

namespace Elnovik.Mime
{
	internal static class Codec
	{
		internal static ByteString Encode(MK.IMimeEncoder enc, ByteString s)
		{
			byte[] buf = new byte[enc.EstimateOutputLength(s.Length)];
			int n = enc.Flush(s.Data, s.Offset, s.Length, buf);
			// MimeKit ends lines with LF; MIME text on the wire ends them with CRLF
			ByteStringBuilder sb = new ByteStringBuilder(n + n / 32 + 2);
			for (int i = 0; i < n; i++)
			{
				if (buf[i] == 10 && (i == 0 || buf[i - 1] != 13))
					sb.Append((byte)13);
				sb.Append(buf[i]);
			}
			return sb.ToByteString();
		}

		internal static ByteString Decode(MK.IMimeDecoder dec, ByteString s)
		{
			byte[] buf = new byte[dec.EstimateOutputLength(s.Length)];
			int n = dec.Decode(s.Data, s.Offset, s.Length, buf);
			byte[] ret = new byte[n];
			System.Array.Copy(buf, ret, n);
			return new ByteString(ret);
		}
	}

	public class Base64Encoder
	{
		public ByteString Encode(ByteString s) { return Codec.Encode(new MK.Base64Encoder(), s); }
	}

	public class Base64Decoder
	{
		public ByteString Decode(ByteString s) { return Codec.Decode(new MK.Base64Decoder(), s); }
	}

	public class QuotedPrintableEncoder
	{
		public ByteString Encode(ByteString s) { return Codec.Encode(new MK.QuotedPrintableEncoder(), s); }
	}

	public class QuotedPrintableDecoder
	{
		public ByteString Decode(ByteString s) { return Codec.Decode(new MK.QuotedPrintableDecoder(), s); }
	}

	/// <summary>A uuencoded block ("begin MODE NAME" ... "end") and what it decodes to.</summary>
	public class Uuencode
	{
		private ByteString mAsciiChars = ByteString.Empty;
		private ByteString mBytes = ByteString.Empty;
		private string mFileName = "";

		public ByteString AsciiChars
		{
			get { return mAsciiChars; }
			set { mAsciiChars = value; }
		}

		public ByteString Bytes { get { return mBytes; } }
		public string FileName { get { return mFileName; } }

		public void Decode()
		{
			string text = mAsciiChars.ToString();
			int begin = ("\n" + text).IndexOf("\nbegin ");
			if (begin < 0)
				return;
			int eol = text.IndexOf('\n', begin);
			string[] words = text.Substring(begin, (eol < 0 ? text.Length : eol) - begin).Trim().Split(new char[] { ' ' }, 3);
			mFileName = words.Length == 3 ? words[2] : "";
			mBytes = Codec.Decode(new MK.UUDecoder(), mAsciiChars);
		}
	}
}
