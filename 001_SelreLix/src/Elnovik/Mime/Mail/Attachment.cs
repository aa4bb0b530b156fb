namespace Elnovik.Mime.Mail
{
	using System;

	/// <summary>
	/// Abstracts file attachement on mail client.
	/// </summary>
	public class Attachment
	{
		/// <summary>
		/// All string fields start empty and Content starts as ByteString.Empty, so a new
		/// Attachment has no null fields.
		/// </summary>
		private string mType ;
		private string mSubtype ;
		/// <summary>
		/// Charset is set nowhere in Message; parsing leaves it empty and Serialize does not write
		/// it.
		/// </summary>
		private string mCharset ;
		private string mFileName ;
		private string mDescription ;
		private ByteString mContent ;

		// -----------------------------------------------------
		// Constructor
		// -----------------------------------------------------
		/// <summary>
		/// Create instance of Attachment.  Most of field are initialized with empty
		/// value.
		/// </summary>
		public Attachment()
		{
			mType = "" ;
			mSubtype = "" ;
			mCharset = "" ;
			mFileName = "" ;
			mDescription = "" ;

			mContent = ByteString.Empty ;
		}
		
		// -----------------------------------------------------
		// properties
		// -----------------------------------------------------
		/// <summary>
		/// File type of Attachment, such as "text", "image", "application", etc.
		/// </summary>
		public string Type
		{
			get
			{
				return mType ;
			}
			set
			{
				mType = value ;
			}
		}

		/// <summary>
		/// File sub-type of Attachment, such as "plain", "gif", "binary", etc.
		/// </summary>
		public string Subtype
		{
			get
			{
				return mSubtype ;
			}
			set
			{
				mSubtype = value ;
			}
		}

		/// <summary>
		/// Charset value used by the attachement, such as "us-ascii", etc.  This value is important
		/// if the attachement is not binary.
		/// </summary>
		public string Charset
		{
			get
			{
				return mCharset ;
			}
			set
			{
				mCharset = value ;
			}
		}

		/// <summary>
		/// Size of attachment in bytes.  
		/// </summary>
		public int Size
		{
			// Counts the content bytes as stored; after parsing, transfer encoding is already
			// removed, so this is the decoded size.
			get
			{
				return mContent.Length ;
			}
		}

		/// <summary>
		/// File name of the attachement.
		/// </summary>
		public string FileName
		{
			get
			{
				return mFileName ;
			}
			set
			{
				mFileName = value ;
			}
		}

		/// <summary>
		/// Description of the attachment.
		/// </summary>
		public string Description
		{
			get
			{
				return mDescription ;
			}
			set
			{
				mDescription = value ;
			}
		}
			
		/// <summary>
		/// Content of the attachment.
		/// There is no specific limit of length of the byte string.  Specifying appropriate Type
		/// and Subtype , end user can recognize the content of attachment.
		/// </summary>
		public ByteString Content
		{
			// Serialize base64-encodes this value on output, so it should hold the raw bytes.
			get
			{
				return mContent ;
			}
			set
			{
				mContent = value ;
			}
		}
	}
}
