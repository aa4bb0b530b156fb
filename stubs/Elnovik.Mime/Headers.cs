// Stands in for the outside MIME core's header model (Elnovik.Mime.Headers, Field, FieldBody, MediaType,
// Parameter, DispositionType, ContentTransferEncoding, DateTime, MessageId and the Subject text):
// views over a MimeKit HeaderList that read and write the header fields themselves.
using System.Text;
using System.Text.RegularExpressions;
using MK = MimeKit;

namespace Elnovik.Mime
{
	public enum EType { unknown, base64, quotedPrintable }
	public enum DType { attachment }

	public class Headers
	{
		internal static readonly MK.FormatOptions Fmt = NewFormat();
		private static readonly string[] AddressFields = { "From", "To", "Cc", "Bcc", "Sender", "Reply-To" };
		internal readonly MK.HeaderList List;

		internal Headers(MK.HeaderList list) { List = list; }

		private static MK.FormatOptions NewFormat()
		{
			MK.FormatOptions f = MK.FormatOptions.Default.Clone();
			f.NewLineFormat = MK.NewLineFormat.Dos;
			return f;
		}

		internal static string CharsetOf(MK.Header h)
		{
			Match m = h == null ? Match.Empty : Regex.Match(ByteString.Latin1.GetString(h.RawValue), @"=\?([^?*]+)[?*]");
			return m.Success ? m.Groups[1].Value : "US-ASCII";
		}

		internal static bool IsAddress(string name)
		{
			foreach (string f in AddressFields)
				if (string.Compare(f, name, true) == 0)
					return true;
			return false;
		}

		public bool HasField(string name) { return List.Contains(name); }
		public int NumFields { get { return List.Count; } }
		public Field FieldAt(int index) { return new Field(List, List[index]); }

		public FieldBody FieldBody(string name)
		{
			int i = List.IndexOf(name);
			MK.Header h = i < 0 ? null : List[i];
			return IsAddress(name) ? new AddressList(List, name, h) : new FieldBody(List, name, h);
		}

		public AddressList From { get { return (AddressList)FieldBody("From"); } }
		public AddressList To { get { return (AddressList)FieldBody("To"); } }
		public AddressList Cc { get { return (AddressList)FieldBody("Cc"); } }
		public AddressList Bcc { get { return (AddressList)FieldBody("Bcc"); } }
		public DateTime Date { get { return new DateTime(FieldBody("Date")); } }
		public EncodedText Subject { get { return new EncodedText(List); } }
		public MediaType ContentType { get { return new MediaType(FieldBody("Content-Type")); } }
		public DispositionType ContentDisposition { get { return new DispositionType(FieldBody("Content-Disposition")); } }
		public ContentTransferEncoding ContentTransferEncoding { get { return new ContentTransferEncoding(FieldBody("Content-Transfer-Encoding")); } }
		public MessageId MessageId { get { return new MessageId(FieldBody("Message-Id")); } }
	}

	public class Field
	{
		private MK.HeaderList mList;
		private MK.Header mHeader;

		internal Field(MK.HeaderList list, MK.Header header) { mList = list; mHeader = header; }

		public string FieldName { get { return mHeader.Field; } }

		public FieldBody FieldBody
		{
			get
			{
				return Headers.IsAddress(mHeader.Field) ? new AddressList(mList, mHeader.Field, mHeader) : new FieldBody(mList, mHeader.Field, mHeader);
			}
		}
	}

	/// <summary>The body of one header field; a field that is not there yet is added on the first write.</summary>
	public class FieldBody
	{
		private MK.HeaderList mList;
		private string mName;
		internal MK.Header Header;

		internal FieldBody(MK.HeaderList list, string name, MK.Header header) { mList = list; mName = name; Header = header; }

		/// <summary>The raw text of the field body, unfolded.</summary>
		public ByteString Text
		{
			get { return Header == null ? ByteString.Empty : new ByteString(Regex.Replace(ByteString.Latin1.GetString(Header.RawValue), "\r?\n", "").Trim()); }
			set { SetRaw(value.ToString()); }
		}

		internal void SetRaw(string value)
		{
			if (Header != null)
				Header.SetRawValue(ByteString.Latin1.GetBytes(" " + value + "\r\n"));
			else if (MK.Header.TryParse(ByteString.Latin1.GetBytes(mName + ": " + value + "\r\n"), out Header))
				mList.Add(Header);
		}
	}

	/// <summary>An unstructured field (Subject) as Unicode text and the charset it was encoded in.</summary>
	public class EncodedText
	{
		private MK.HeaderList mList;

		internal EncodedText(MK.HeaderList list) { mList = list; }

		public string UnicodeText { get { return mList.Contains("Subject") ? mList["Subject"].Trim() : ""; } }
		public string Charset { get { int i = mList.IndexOf("Subject"); return Headers.CharsetOf(i < 0 ? null : mList[i]); } }

		public void SetUnicodeText(string text, string charset)
		{
			mList.Replace(new MK.Header(Encoding.GetEncoding(charset), MK.HeaderId.Subject, text));
		}
	}

	public class MediaType
	{
		private FieldBody mBody;
		private MK.ContentType mType;

		internal MediaType(FieldBody body)
		{
			mBody = body;
			if (body.Header == null || !MK.ContentType.TryParse(body.Header.RawValue, out mType))
				mType = new MK.ContentType("text", "plain");
		}

		private void Save()
		{
			string s = mType.ToString(Headers.Fmt, Encoding.UTF8, true);
			mBody.SetRaw(s.Substring(s.IndexOf(':') + 1).Trim());
		}

		public string Type { get { return mType.MediaType; } set { mType.MediaType = value; Save(); } }
		public string Subtype { get { return mType.MediaSubtype; } set { mType.MediaSubtype = value; Save(); } }
		public string Charset { get { return mType.Charset ?? ""; } set { mType.Charset = value; Save(); } }
		public string Name { get { return mType.Name ?? ""; } set { mType.Name = value; Save(); } }
		internal string Boundary { get { return mType.Boundary; } }
		public int NumParameters { get { return mType.Parameters.Count; } }
		public Parameter ParameterAt(int index) { return new Parameter(mType.Parameters[index].Name, mType.Parameters[index].Value); }

		/// <summary>Sets a new boundary parameter; level tells nested multiparts apart.</summary>
		public void CreateBoundary(int level)
		{
			mType.Boundary = "=_" + level + "_" + System.Guid.NewGuid().ToString("N");
			Save();
		}
	}

	public class Parameter
	{
		private string mName;
		private string mValue;

		internal Parameter(string name, string value) { mName = name; mValue = value; }

		public string Name { get { return mName; } }
		public string Value { get { return mValue; } }
	}

	public class DispositionType
	{
		private FieldBody mBody;
		private MK.ContentDisposition mDisposition;

		internal DispositionType(FieldBody body)
		{
			mBody = body;
			if (body.Header == null || !MK.ContentDisposition.TryParse(body.Header.RawValue, out mDisposition))
				mDisposition = new MK.ContentDisposition();
		}

		private void Save()
		{
			string s = mDisposition.ToString(Headers.Fmt, Encoding.UTF8, true);
			mBody.SetRaw(s.Substring(s.IndexOf(':') + 1).Trim());
		}

		public string Filename { get { return mDisposition.FileName ?? ""; } set { mDisposition.FileName = value; Save(); } }
		public void FromEnum(DType type) { mDisposition.Disposition = type.ToString(); Save(); }
	}

	public class ContentTransferEncoding
	{
		private FieldBody mBody;

		internal ContentTransferEncoding(FieldBody body) { mBody = body; }

		public ByteString String { get { return mBody.Text; } }

		public EType AsEnum()
		{
			switch (mBody.Text.ToString().ToLowerInvariant())
			{
				case "base64": return EType.base64;
				case "quoted-printable": return EType.quotedPrintable;
				default: return EType.unknown;
			}
		}

		public void FromEnum(EType type)
		{
			mBody.SetRaw(type == EType.base64 ? "base64" : type == EType.quotedPrintable ? "quoted-printable" : "7bit");
		}
	}

	/// <summary>The Date field as its parts; Zone is the offset from UTC in minutes.</summary>
	public class DateTime
	{
		private FieldBody mBody;
		private System.DateTimeOffset mValue;

		internal DateTime(FieldBody body)
		{
			mBody = body;
			MK.Utils.DateUtils.TryParse(body.Text.ToString(), out mValue);
		}

		public int Year { get { return mValue.Year; } }
		public int Month { get { return mValue.Month; } }
		public int Day { get { return mValue.Day; } }
		public int Hour { get { return mValue.Hour; } }
		public int Minute { get { return mValue.Minute; } }
		public int Second { get { return mValue.Second; } }
		public int Zone { get { return (int)mValue.Offset.TotalMinutes; } }

		public void SetValuesLiteral(int year, int month, int day, int hour, int minute, int second, int zone)
		{
			mValue = new System.DateTimeOffset(year, month, day, hour, minute, second, System.TimeSpan.FromMinutes(zone));
			mBody.SetRaw(MK.Utils.DateUtils.FormatDate(mValue));
		}
	}

	public class MessageId
	{
		private FieldBody mBody;

		internal MessageId(FieldBody body) { mBody = body; }

		public void CreateDefault() { mBody.SetRaw("<" + MK.Utils.MimeUtils.GenerateMessageId() + ">"); }
	}
}
