/*
 * Holds a text value together with a charset name and a language tag; the values are read-only
 * after construction. The parameterless constructor gives empty text, "US-ASCII" and an empty
 * language, and the two-argument constructor leaves the language empty.
 */
namespace Elnovik.Mime.Mail
{
	public class Text
	{
		#region Fields

		private string mText;
		private string mEncoding;
		private string mLanguage;

		#endregion

		#region Constructor

		public Text()
		{
			mText = string.Empty;
			mEncoding = "US-ASCII";
			mLanguage = string.Empty;
		}

		public Text(string text, string encoding)
		{
			mText = text;
			mEncoding = encoding;
			mLanguage = string.Empty;
		}

		public Text(string text, string encoding, string language)
		{
			mText = text;
			mEncoding = encoding;
			mLanguage = language;
		}

		#endregion

		#region Public

		public string Value
		{
			get { return mText; }
		}

		public string Charset
		{
			get { return mEncoding; }
		}

		public string Language
		{
			get { return mLanguage; }
		}

		#endregion

	}
}
