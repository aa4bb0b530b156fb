// Stands in for the outside MIME core's address fields (Elnovik.Mime.AddressList, Address, Mailbox,
// Group), handed on to MimeKit's address parser and encoder.
using System.Text;
using MK = MimeKit;

namespace Elnovik.Mime
{
	public abstract class Address
	{
		internal abstract MK.InternetAddress Inner { get; }
	}

	public class Mailbox : Address
	{
		private string mString = "";
		private MK.MailboxAddress mBox;
		private string mCharset = "US-ASCII";

		public Mailbox() { }

		internal Mailbox(MK.MailboxAddress box, string charset) { mBox = box; mCharset = charset; }

		internal override MK.InternetAddress Inner { get { return mBox; } }

		public ByteString String { set { mString = value.ToString(); } }

		public void Parse() { mBox = MK.MailboxAddress.Parse(mString); }

		public string DisplayName
		{
			get { return mBox.Name ?? ""; }
			set { mBox.Name = value; }
		}

		/// <summary>Sets the display name to be encoded in the given charset.</summary>
		public void SetDisplayName(string name, string charset)
		{
			Encoding enc;
			try
			{
				enc = Encoding.GetEncoding(charset);
			}
			catch (System.ArgumentException)
			{
				throw new System.NotSupportedException(charset);
			}
			mBox.Encoding = enc;
			mBox.Name = name;
			mCharset = charset;
		}

		public string LocalPart { get { return mBox.LocalPart; } }
		public string Domain { get { return mBox.Domain; } }
		public string Charset { get { return mCharset; } }
	}

	public class Group : Address
	{
		private MK.GroupAddress mGroup;

		internal Group(MK.GroupAddress group) { mGroup = group; }

		internal override MK.InternetAddress Inner { get { return mGroup; } }

		public string GroupName { get { return mGroup.Name; } }
	}

	/// <summary>The addresses of one address field (From, To, Cc, ...); adding one rewrites the field.</summary>
	public class AddressList : FieldBody
	{
		private MK.InternetAddressList mList;

		internal AddressList(MK.HeaderList list, string name, MK.Header header) : base(list, name, header)
		{
			if (header == null || !MK.InternetAddressList.TryParse(header.RawValue, out mList))
				mList = new MK.InternetAddressList();
		}

		public int NumAddresses { get { return mList.Count; } }

		public Address AddressAt(int index)
		{
			MK.InternetAddress a = mList[index];
			if (a is MK.GroupAddress)
				return new Group((MK.GroupAddress)a);
			return new Mailbox((MK.MailboxAddress)a, Headers.CharsetOf(Header));
		}

		public void AddAddress(Address address)
		{
			mList.Add(address.Inner);
			SetRaw(mList.ToString(Headers.Fmt, true));
		}
	}
}
