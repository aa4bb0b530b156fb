namespace Elnovik.Mime.Mail
{
	/// <summary>
	/// A mail address: the Internet address (local@domain), its display name and the charset of
	/// the display name.  The parameterless form has all three empty.
	/// </summary>
	public class Address
	{
		private string mInetName;
		private string mDisplayName;
		private string mCharset;

		public Address()
		{
			mInetName = "";
			mDisplayName = "";
			mCharset = "";
		}

		public Address(string inetName, string displayName, string charset)
		{
			mInetName = inetName;
			mDisplayName = displayName;
			mCharset = charset;
		}

		public string InetName
		{
			get { return mInetName; }
		}

		public string DisplayName
		{
			get { return mDisplayName; }
		}

		public string Charset
		{
			get { return mCharset; }
		}
	}
}
