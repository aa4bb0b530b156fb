/*
 * Converts between a flat mail model (originator, To/Cc/Bcc arrays, subject, date, memo text and
 * attachments) and the lower-level Elnovik.Mime message tree. Parse has Elnovik.Mime.Message split
 * the bytes, then fills every field through static helpers: addresses from the From/To/Cc/Bcc
 * fields, the memo from the first text leaf, and attachments from the non-text parts. Serialize
 * goes the other way. It builds fresh headers, then writes either a single text/plain body or a
 * multipart/mixed body with the memo part first and one base64 part per attachment, and finally
 * calls Assemble. The Add methods replace each array with a copy one element longer, so arrays
 * fetched earlier from a getter keep their old contents. Parse overwrites every field, so anything
 * added before it is discarded.
 */
namespace Elnovik.Mime.Mail
{
	using System;
	using System.Text;
	using System.Collections;
	using Elnovik.Mime;

	/// <summary>	
	/// A class for representing a mail message.
	/// Gives easy access to message fields.
	/// </summary>
	public class Message
	{
		/// <summary>
		/// Charset names are compared case-insensitively in selectEncoding. The two prefix
		/// constants are matched only on their first 8 and 10 characters, so any ISO-8859-n or
		/// windows-12xx name falls into their branches.
		/// </summary>
		private const string CHSET_ASCII = "US-ASCII" ;
		private const string CHSET_ISO8859 = "ISO-8859" ;
		private const string CHSET_WINDOWS12 = "windows-12" ;
		private const string ISO_8859_1 = "ISO-8859-1" ;
		private const string ISO_8859_2 = "ISO-8859-2" ;
		private const string ISO_8859_3 = "ISO-8859-3" ;
		private const string ISO_8859_4 = "ISO-8859-4" ;
		private const string ISO_8859_9 = "ISO-8859-9" ;
		private const string WINDOWS_1250 = "windows-1250" ;
		private const string WINDOWS_1252 = "windows-1252" ;
		private const string WINDOWS_1254 = "windows-1254" ;
		private const string WINDOWS_1257 = "windows-1257" ;

		/// <summary>
		/// The constructor never leaves these null. The arrays start empty and the texts start as
		/// empty US-ASCII, so Serialize and the Add methods can read Length straight away.
		/// </summary>
		private Date mDate ;
		private Address mOriginator ;
		private Address[] mToRecipients ;
		private Address[] mCcRecipients ;
		private Address[] mBccRecipients ;
		private Text mSubject ;
		private Text mMemoText ;
		private Attachment[] mAttachments ;

		// -----------------------------------------------------
		// Constructor
		// -----------------------------------------------------
		/// <summary>
		/// Initializes new instance of <code>Message</code> class.
		/// </summary>
		public Message()
		{
			this.mDate = new Date() ;
			this.mOriginator = new Address() ;
			this.mToRecipients = new Address[0] ;
			this.mCcRecipients = new Address[0] ;
			this.mBccRecipients = new Address[0] ;
			// Empty US-ASCII text makes selectEncoding return 'N', so a fresh message serializes
			// its memo with no Content-Transfer-Encoding.
			this.mSubject = new Text("", "US-ASCII") ;
			this.mMemoText = new Text("", "US-ASCII") ;
			this.mAttachments = new Attachment[0] ;
		}

		// -----------------------------------------------------
		// Properties
		// -----------------------------------------------------
		/// <summary>
		/// Gets and sets originator of this message.
		/// </summary>
		public Address Originator
		{
			get
			{
				return mOriginator ;
			}
			set
			{
				mOriginator = value ;
			}
		}

		/// <summary>
		/// Gets primary addressed recipients of this message.
		/// </summary>
		public Address[] ToRecipients
		{
			// Returns the live array, so writing into an element changes the message.
			// AddToRecipient swaps in a new array, so a reference taken earlier does not see later
			// additions.
			get
			{
				return mToRecipients ;
			}
		}

		/// <summary>
		/// Add primary addressed recipient. 
		/// </summary>
		/// <param name="addr">primary addressed recipient of the message to be added</param>
		public void AddToRecipient(Address addr)
		{
			// Grows by copying into a new array one element longer. Example: with 2 recipients, a
			// 3-slot array is made, indices 0 and 1 are copied, and addr goes into index 2, which
			// keeps the insertion order that Serialize writes out.
			int len = mToRecipients.Length ;
			Address[] newToRecipients = new Address[len+1] ;
			Array.Copy(mToRecipients, 0, newToRecipients, 0, len) ;
			newToRecipients[len] = addr ;
			mToRecipients = newToRecipients ;
		}

		/// <summary>
		/// Gets secondary addressed recipients of this message.
		/// </summary>
		public Address[] CcRecipients
		{
			get
			{
				return mCcRecipients ;
			}
		}

		/// <summary>
		/// Add secondary addressed recipient. 
		/// </summary>
		/// <param name="addr">secondary addressed recipient of the message to be added</param>
		public void AddCcRecipient(Address addr)
		{
			// Same grow-by-copy pattern as AddToRecipient, applied to the Cc array.
			int len = mCcRecipients.Length ;
			Address[] newCcRecipients = new Address[len+1] ;
			Array.Copy(mCcRecipients, 0, newCcRecipients, 0, len) ;
			newCcRecipients[len] = addr ;
			mCcRecipients = newCcRecipients ;
		}

		/// <summary>
		/// Gets blind carbon copied recipients of this message.
		/// </summary>
		public Address[] BccRecipients
		{
			get
			{
				return mBccRecipients ;
			}
		}

		/// <summary>
		/// Add blind carbon copied recipient. 
		/// </summary>
		/// <param name="addr">blind carbon copied recipient of the message to be added</param>
		public void AddBccRecipient(Address addr)
		{
			// Same grow-by-copy pattern, applied to the Bcc array. Serialize writes these entries
			// into a Bcc header of the output.
			int len = mBccRecipients.Length ;
			Address[] newBccRecipients = new Address[len+1] ;
			Array.Copy(mBccRecipients, 0, newBccRecipients, 0, len) ;
			newBccRecipients[len] = addr ;
			mBccRecipients = newBccRecipients ;
		}

		/// <summary>
		/// Gets and Sets subject of this message.
		/// </summary>
		public Text Subject
		{
			get
			{
				return mSubject ;
			}
			set
			{
				mSubject = value ;
			}
		}

		/// <summary>
		/// Gets and Sets date of this message.
		/// </summary>
		public Date Date
		{
			get
			{
				return mDate ;
			}
			set
			{
				mDate = value ;
			}
		}

		/// <summary>
		/// Gets and Sets memo text in this message.
		/// </summary>
		public Text MemoText
		{
			get
			{
				return mMemoText ;
			}
			set
			{
				mMemoText = value ;
			}
		}

		/// <summary>
		/// Gets attachements of the message.
		/// </summary>
		public Attachment[] Attachments
		{
			get
			{
				return mAttachments ;
			}
		}

		/// <summary>
		/// Adds a attachment
		/// </summary>
		/// <param name="attach">attachment of message to be added</param>
		public void AddAttachment(Attachment attach)
		{
			// Same grow-by-copy pattern. The resulting count decides Serialize's layout: zero
			// attachments give a single text/plain message, and one or more give multipart/mixed.
			int len = mAttachments.Length ;
			Attachment[] newArray = new Attachment[len+1] ;
			Array.Copy(mAttachments, 0, newArray, 0, len) ;
			newArray[len] = attach ;
			mAttachments = newArray ;
		}


		// -----------------------------------------------------
		// Other public method
		// -----------------------------------------------------
		/// <summary>
		/// Parses RFC822 message into its parts and embeds each part to 
		/// RFC822 message's header and body.
		/// </summary>
		/// <param name="messageString">byte string of message to be parsed. Must be rfc822 message.</param>
		public void Parse(ByteString messageString)
		{

			// The incoming bytes are wrapped in the MIME-level message, and its Parse runs before
			// any header or body is read by the helpers below.
			Elnovik.Mime.Message rfc822 = 
				new Elnovik.Mime.Message(messageString) ;
			rfc822.Parse() ;
			Headers headers = rfc822.Headers ;

			// Each recipient helper gathers addresses from every header field with that name. Two
			// separate To lines therefore merge into one array, in header order.
			this.mOriginator		= parseOriginator(rfc822) ;
			this.mToRecipients		= parseRecipients(rfc822, "To") ;
			this.mCcRecipients		= parseRecipients(rfc822, "Cc") ;
			this.mBccRecipients		= parseRecipients(rfc822, "Bcc") ;

			// The date parts, zone included, are copied one by one into the mail-level Date.
			// Without a Date header, the field becomes a default-constructed Date rather than
			// keeping its previous value.
			if (headers.HasField("Date"))
			{
				Elnovik.Mime.DateTime time = headers.Date ;
				int year = time.Year ;
				int month = time.Month ;
				int day = time.Day ;
				int hour = time.Hour ;
				int minute = time.Minute ;
				int second = time.Second ;
				int zone = time.Zone ;
				this.mDate =
					new Date(
						year,
						month,
						day,
						hour,
						minute,
						second,
						zone) ;
			}
			else
			{
				this.mDate = new Date() ;
			}


			// Memo and attachments both come from the same top-level Content-Type. In a multipart
			// message, part 0 is read as the memo, and it is left out of the attachments only when
			// it contains text.
			this.mSubject			= parseSubject(rfc822) ;
			this.mMemoText			= parseMemoText(rfc822) ;
			this.mAttachments		= parseAttachments(rfc822) ;
		}

		/// <summary>
		/// Gets string representation of the message.
		/// </summary>
		/// <returns>string representation of the message (rfc822 formatted)</returns>
		/// <remarks>
		/// Embedded into body part, serialized memo text becomes quoted-printable or base64 encoded string.
		/// Embedded into body part, serialized attachements are converted to base64 encoded string.
		/// </remarks>
		public ByteString Serialize()
		{
			// Each call starts from a new MIME message. Headers from an earlier Parse, such as the
			// original Message-ID, are not carried over; only this model's fields are written.
			Elnovik.Mime.Message rfc822 = new Elnovik.Mime.Message() ;
			Headers headers  = rfc822.Headers ;
			Body	body = rfc822.Body ;

			headers.FieldBody("Mime-Version").Text =
				new ByteString("1.0") ;

			///////
			/// Set up From headers
			Mailbox mailbox = new Mailbox() ;
			// The originator's address string is parsed into a Mailbox first, and the display name
			// is attached afterwards.
			mailbox.String = new ByteString(this.mOriginator.InetName) ;
			mailbox.Parse() ;

			string displayName = this.mOriginator.DisplayName ;
			string charset = this.mOriginator.Charset ;
			if  (displayName.Length > 0)
			{
				// An explicit charset is used only when it is non-empty and not us-ascii in any
				// letter case. Example: charset "ISO-8859-1" goes through SetDisplayName, while ""
				// or "US-ASCII" assigns the name plainly. If SetDisplayName throws
				// NotSupportedException, the plain assignment is used instead.
				if (
					charset.Length > 0  &&
					string.Compare(charset, "us-ascii", true) != 0)
				{
					try
					{
						mailbox.SetDisplayName(displayName, charset) ;
					}
					catch (System.NotSupportedException)
					{
						mailbox.DisplayName = displayName ;
					}
				}
				else
				{
					mailbox.DisplayName = displayName ;
				}
			}
			// The cast lets the Mailbox be added through the general address-list API. One mailbox
			// is added to From on each call.
			headers.From.AddAddress((Elnovik.Mime.Address) mailbox) ;


			///////
			/// Set up To headers
			for (int i = 0; i < this.mToRecipients.Length; i++)
			{
				// Each To recipient goes through the same steps as the originator, in array order.
				// An empty display name leaves the mailbox holding the address alone.
				Address addr = this.mToRecipients[i] ;
				
				mailbox = new Mailbox() ;
				mailbox.String = new ByteString(addr.InetName) ;
				mailbox.Parse() ;

				displayName = addr.DisplayName ;
				charset = addr.Charset ;
				if  (displayName.Length > 0)
				{
					if (
						charset.Length > 0  &&
						string.Compare(charset, "us-ascii", true) != 0)
					{
						try
						{
							mailbox.SetDisplayName(displayName, charset) ;
						}
						catch (System.NotSupportedException)
						{
							mailbox.DisplayName = displayName ;
						}
					}
					else
					{
						mailbox.DisplayName = displayName ;
					}
				}
				headers.To.AddAddress((Elnovik.Mime.Address) mailbox) ;
			}

			///////
			/// Set up Cc headers
			for (int i = 0; i < this.mCcRecipients.Length; i++)
			{
				// Cc recipients use the same mailbox-building steps as the To loop.
				Address addr = this.mCcRecipients[i] ;
				
				mailbox = new Mailbox() ;
				mailbox.String = new ByteString(addr.InetName) ;
				mailbox.Parse() ;

				displayName = addr.DisplayName ;
				charset = addr.Charset ;
				if  (displayName.Length > 0)
				{
					if (
						charset.Length > 0  &&
						string.Compare(charset, "us-ascii", true) != 0)
					{
						try
						{
							mailbox.SetDisplayName(displayName, charset) ;
						}
						catch (System.NotSupportedException)
						{
							mailbox.DisplayName = displayName ;
						}
					}
					else
					{
						mailbox.DisplayName = displayName ;
					}
				}
				headers.Cc.AddAddress((Elnovik.Mime.Address) mailbox) ;
			}

			///////
			/// Set up Bcc headers
			for (int i = 0; i < this.mBccRecipients.Length; i++)
			{
				// Bcc recipients are built the same way and are written into the output's Bcc
				// header.
				Address addr = this.mBccRecipients[i] ;
				
				mailbox = new Mailbox() ;
				mailbox.String = new ByteString(addr.InetName) ;
				mailbox.Parse() ;

				displayName = addr.DisplayName ;
				charset = addr.Charset ;
				if  (displayName.Length > 0)
				{
					if (
						charset.Length > 0  &&
						string.Compare(charset, "us-ascii", true) != 0)
					{
						try
						{
							mailbox.SetDisplayName(displayName, charset) ;
						}
						catch (System.NotSupportedException)
						{
							mailbox.DisplayName = displayName ;
						}
					}
					else
					{
						mailbox.DisplayName = displayName ;
					}
				}
				headers.Bcc.AddAddress((Elnovik.Mime.Address) mailbox) ;
			}


			///////
			/// Set up subject
			setSubject(rfc822, this.mSubject) ;


			///////
			/// Set up date
			headers.Date.SetValuesLiteral(
				this.mDate.Year,
				this.mDate.Month,
				this.mDate.Day,
				this.mDate.Hour,
				this.mDate.Minute,
				this.mDate.Second,
				this.mDate.Zone
				) ;

			///////
			/// Set up message-id
			headers.MessageId.CreateDefault() ;


			///////
			/// Set up memo-text
			string memoValue		= this.mMemoText.Value ;
			// The memo is turned into bytes with the .NET Encoding named by its charset.
			// Encoding.GetEncoding throws for an unknown name, which ends Serialize at this point.
			string memoCharset	= this.mMemoText.Charset ;
			string memoLanguage	= this.mMemoText.Language ;
			System.Text.Encoder encoder = 
				System.Text.Encoding.GetEncoding(memoCharset).GetEncoder();
			char[] charValue = memoValue.ToCharArray();
			// The bytes are counted first and then written into an array of exactly that size.
			// Flush is true so that any final encoder state is emitted. Example: "héllo" gives 5
			// bytes in ISO-8859-1 and 6 in UTF-8.
			int byteCount = 
				encoder.GetByteCount(charValue, 0, charValue.Length, true);
			byte[] byteValue = new byte[byteCount];
			encoder.GetBytes(charValue, 0, charValue.Length, byteValue, 0, true);
			ByteString byteStringValue = 
				new ByteString(byteValue) ;
			byteValue = null;

			// With no attachments, the memo's content headers go on the top-level message itself
			// rather than on a body part.
			if (this.mAttachments.Length == 0)
			{
				///
				/// Simple format
				headers.ContentType.Type = "text" ;
				headers.ContentType.Subtype = "plain" ;
				headers.ContentType.Charset = memoCharset ;
				if (memoLanguage.Length > 0)
				{
					headers.FieldBody("Content-Language").Text = 
						new ByteString(memoLanguage) ;
				}

				///
				/// Encode memo-text
				char encoding = selectEncoding(mMemoText) ;
				// selectEncoding's letter picks the transfer encoding: 'B' gives base64 and 'Q'
				// gives quoted-printable. 'N' matches neither branch, so the raw bytes are stored
				// and no Content-Transfer-Encoding header is written.
				if (encoding == 'B')
				{
					headers.ContentTransferEncoding.FromEnum(Elnovik.Mime.EType.base64) ;

					Base64Encoder base64En = new Base64Encoder() ;
					byteStringValue = base64En.Encode(byteStringValue) ;
				}
				else if (encoding == 'Q')
				{
					headers.ContentTransferEncoding.FromEnum(Elnovik.Mime.EType.quotedPrintable) ;

					QuotedPrintableEncoder qpEn = new QuotedPrintableEncoder() ;
					byteStringValue = qpEn.Encode(byteStringValue) ;
				}

				body.String = byteStringValue ;
			}
			else
			{
				///
				/// Multi part format
				headers.ContentType.Type = "multipart" ;
				headers.ContentType.Subtype = "mixed" ;
				headers.ContentType.CreateBoundary(0) ;

				// The memo becomes the first body part and gets the same header and encoding steps
				// as the single-part case, set on the part instead of the message.
				BodyPart bp = new BodyPart() ;
				Headers bodyHeaders = bp.Headers ;
				
				bodyHeaders.ContentType.Type = "text" ;
				bodyHeaders.ContentType.Subtype = "plain" ;
				bodyHeaders.ContentType.Charset = memoCharset ;
				if (memoLanguage.Length > 0)
				{
					bodyHeaders.FieldBody("Content-Language").Text = 
						new ByteString(memoLanguage) ;
				}

				///
				/// Encode memo-text
				char encoding = selectEncoding(mMemoText) ;
				if (encoding == 'B')
				{
					bodyHeaders.ContentTransferEncoding.FromEnum(Elnovik.Mime.EType.base64) ;

					Base64Encoder base64En = new Base64Encoder() ;
					byteStringValue = base64En.Encode(byteStringValue) ;
				}
				else if (encoding == 'Q')
				{
					bodyHeaders.ContentTransferEncoding.FromEnum(Elnovik.Mime.EType.quotedPrintable) ;

					QuotedPrintableEncoder qpEn = new QuotedPrintableEncoder() ;
					byteStringValue = qpEn.Encode(byteStringValue) ;
				}

				bp.Body.String = byteStringValue ;
				body.AddBodyPart(bp) ;		// Add first body part contain memo-text
				bp = null ;					// and release memory

				///
				/// Encode attachements (mime bodypart) for email.
				for (int i = 0; i < this.mAttachments.Length; i++)
				{
					// Every attachment part is base64 whatever its type. The file name is written
					// both as the Content-Type name and as the Content-Disposition filename, and
					// getAttachment reads either on a later Parse. Only Type, Subtype, FileName
					// and Content are copied into the part.
					Attachment attachment = this.mAttachments[i] ;

					bp = new BodyPart() ;
					bodyHeaders = bp.Headers ;

					bodyHeaders.ContentTransferEncoding.FromEnum(Elnovik.Mime.EType.base64) ;
					bodyHeaders.ContentType.Type = attachment.Type ;
					bodyHeaders.ContentType.Subtype = attachment.Subtype ;
					bodyHeaders.ContentType.Name = attachment.FileName ;
					bodyHeaders.ContentDisposition.FromEnum(Elnovik.Mime.DType.attachment) ;
					bodyHeaders.ContentDisposition.Filename = attachment.FileName ;
					ByteString byteBodyContent = 
						(new Base64Encoder()).Encode(attachment.Content) ;
					bp.Body.String = byteBodyContent ;
					body.AddBodyPart(bp) ;		// Add attachement body part
				}
			}

			// Assemble turns the header and body tree into bytes, and String is read only after it
			// has run.
			rfc822.Assemble() ;
			return rfc822.String;
		}

		// -----------------------------------------------------
		// Private methods
		// -----------------------------------------------------
		/// <summary>
		/// Extracts originator information from message.
		/// </summary>
		/// <param name="aMessage">RFC822 message to be parsed.</param>
		/// <returns>Originator's address.</returns>
		private static Address parseOriginator(Elnovik.Mime.Message aMessage)
		{
			// These empty strings remain when From is absent, lists no address, or starts with a
			// group. The result is then an Address with empty values rather than null. Only the
			// first From entry is read.
			string address = "" ;
			string name = "" ;
			string charset = "" ;

			Headers headers = aMessage.Headers ;
			if (headers.HasField("From"))
			{
				AddressList addrFrom = headers.From ;
				if (addrFrom.NumAddresses > 0)
				{
					Elnovik.Mime.Address addr = addrFrom.AddressAt(0) ;
					if (addr is Mailbox)
					{
						Mailbox mailbox = (Mailbox) addr ;
						StringBuilder buffer = new StringBuilder(20) ;
						// The address is rebuilt as local part, "@" and domain. The display name
						// and charset are taken from the same mailbox.
						buffer.Append(mailbox.LocalPart) ;
						buffer.Append("@") ;
						buffer.Append(mailbox.Domain) ;
						address = buffer.ToString() ;
						buffer = null ;
						name = mailbox.DisplayName ;
						charset = mailbox.Charset.ToString() ;
					}
				}
			}
	
			return new Address(address, name, charset);
		}

		/// <summary>
		/// Extracts recipients information from message.
		/// </summary>
		/// <param name="aMessage">RFC822 message to be parsed.</param>
		/// <returns>Addressed recipients.</returns>
		private static Address[] parseRecipients(
			Elnovik.Mime.Message aMessage,
			string aWhich)
		{
			// Every header field is scanned, with names compared case-insensitively. The body of a
			// matching field is cast to AddressList, and a body of another type throws
			// InvalidCastException.
			Headers headers = aMessage.Headers ;

			Address[] recipients = new Address[0] ;

			int numFields = headers.NumFields ;
			for (int p = 0; p < numFields; p++) 
			{
				Field field = headers.FieldAt(p) ;

				if (string.Compare(field.FieldName, aWhich, true) == 0) 
				{
					AddressList abs = (AddressList) field.FieldBody ;

					int numAddresses = abs.NumAddresses ;
					for (int q = 0; q < numAddresses; q++) 
					{
						Elnovik.Mime.Address ab = abs.AddressAt(q) ;

						// A Mailbox becomes a full Address. A Group becomes a single entry with an
						// empty address and the group name as its display name, and its members
						// are not listed one by one. Any other address kind is skipped.
						if (ab is Mailbox) 
						{
							Mailbox mb = (Mailbox) ab ;
						
							StringBuilder buf = new StringBuilder(20) ;
							buf.Append(mb.LocalPart) ;
							buf.Append("@") ;
							buf.Append(mb.Domain) ;
							string address = buf.ToString() ;
							buf = null ;

							string name = mb.DisplayName ;
							string charset = mb.Charset.ToString() ;
							Address addObj = new Address(address, name, charset) ;
						
							// The result grows by one slot per accepted address, using the same
							// copy pattern as the Add methods.
							Address[] recipientsCopy = new Address[recipients.Length+1] ;
							Array.Copy(recipients, 0, recipientsCopy, 0, recipients.Length) ;
							recipientsCopy[recipients.Length] = addObj ;
							recipients = recipientsCopy ;
						} 
						else if (ab is Group) 
						{
							Group g = (Group) ab ;
							Address addObj = new Address("", g.GroupName, "") ;
						
							Address[] recipientsCopy = new Address[recipients.Length+1] ;
							Array.Copy(recipients, 0, recipientsCopy, 0, recipients.Length) ;
							recipientsCopy[recipients.Length] = addObj ;
							recipients = recipientsCopy ;
						} 
					}
				}
			}

			return recipients ;
		}

		/// <summary>
		/// Extracts subject information from message.
		/// </summary>
		/// <param name="aMessage">RFC822 message to be parsed.</param>
		/// <returns>subject of message.</returns>
		private static Text parseSubject(Elnovik.Mime.Message aMessage)
		{
			Text returningText = null ;
			Headers headers = aMessage.Headers ;

			if (headers.HasField("Subject"))
			{
				// The subject is read as decoded Unicode together with its charset. Without a
				// Subject header, the parameterless Text constructor supplies the value.
				string strValue = headers.Subject.UnicodeText ;
				string strCharset = headers.Subject.Charset ;
				returningText = new Text(strValue, strCharset) ;
			}

			if (returningText == null)
			{
				returningText = new Text() ;
			}

			return returningText ;
		}

		/// <summary>
		/// Extracts memo text from message.
		/// </summary>
		/// <param name="aMessage">RFC822 message to be parsed.</param>
		/// <returns>memo text of message.</returns>
		private static Text parseMemoText(Elnovik.Mime.Message aMessage)
		{
			Text ret = null ;

			string type = "text" ;
			string subtype = "plain" ;
			Headers headers = aMessage.Headers ;

			// A missing Content-Type is treated as text/plain. Only message/rfc822 is routed to
			// the message handler.
			if (headers.HasField("Content-Type"))
			{
				type = headers.ContentType.Type ;
				subtype = headers.ContentType.Subtype ;
			}

			if (string.Compare(type, "text", true) == 0)
			{
				ret = parseMemoText_Text(aMessage) ;
			}
			else if (
				string.Compare(type, "message", true) == 0 &&
				string.Compare(subtype, "rfc822", true) == 0)
			{
				ret = parseMemoText_Message(aMessage) ;
			}
			else if (string.Compare(type, "multipart", true) == 0)
			{
				ret = parseMemoText_Multipart(aMessage) ;
			}
			else
			{
				// Any other top-level type, such as image/gif, yields an empty US-ASCII memo.
				// parseAttachments_Simple then takes the whole body as the single attachment.
				ret = new Text("", "US-ASCII") ;
			}

			return ret ;
		}
		
		/// <summary>
		/// Takes an Entity so that the multipart walk can pass body parts as well as whole
		/// messages. It undoes the transfer encoding, settles the charset, keeps the first language
		/// tag, and decodes the bytes to Unicode.
		/// </summary>
		private static Text parseMemoText_Text(Entity aEntity)		// accept MessagePart or aMessage
		{
			Headers headers = aEntity.Headers ;
			Body body = aEntity.Body ;

			ByteString bstr = body.String ;

			// Decode transfer encoding
			EType encodingType = EType.unknown ;
			if (headers.HasField("Content-Transfer-Encoding"))
			{
				encodingType = headers.ContentTransferEncoding.AsEnum() ;
			}

			// An absent or unrecognised Content-Transfer-Encoding (7bit, 8bit, binary) leaves the
			// bytes unchanged.
			if (encodingType == EType.quotedPrintable)
			{
				bstr = (new QuotedPrintableDecoder()).Decode(bstr) ;
			}
			else if (encodingType == EType.base64)
			{
				bstr = (new Base64Decoder()).Decode(bstr) ;
			}

			// Get character set
			string charset = "US-ASCII" ;
			if (headers.HasField("Content-Type"))
			{
				// A Content-Type without a charset parameter also falls back to US-ASCII, so the
				// decoder below always gets a name.
				charset = headers.ContentType.Charset ;
				if (charset.Length == 0)
				{
					charset = "US-ASCII" ;
				}
			}

			// Get Language information
			string language = "" ;
			if (headers.HasField("Content-Language"))
			{
				string languageValue = headers.FieldBody("Content-Language").Text.ToString() ;
				// Only the first tag of a comma list is kept. Example: "en, fr" becomes "en".
				int delim = languageValue.IndexOf(',') ;
				if (delim >= 0)
				{
					languageValue = languageValue.Substring(0, delim) ;
				}
				language = languageValue ;
			}

			// Decode body string to Unicode
			System.Text.Decoder decoder = 
				System.Text.Encoding.GetEncoding(charset).GetDecoder() ;
			// Only the ByteString's slice is decoded: Data from Offset, for Length bytes.
			// Characters are counted first, then filled into an exact-size array. GetEncoding
			// throws on an unknown charset name.
			int charCount = 
				decoder.GetCharCount(bstr.Data, bstr.Offset, bstr.Length) ;
			char[] chars = new char[charCount] ;
			decoder.GetChars(bstr.Data, bstr.Offset, bstr.Length, chars, 0) ;
			string value = new string(chars) ;

			// Create return value
			if (language.Length > 0)
			{
				// The language is passed on only when a Content-Language tag was found.
				return new Text(value, charset, language) ;
			}
			else 
			{
				return new Text(value, charset) ;
			}
		}
		
		private static Text parseMemoText_Message(Elnovik.Mime.Message aMessage)
		{
			Text ret ;

			Headers headers = aMessage.Headers ;
			Body body = aMessage.Body ;

			// With any subtype other than partial or external-body, the body bytes are returned as
			// US-ASCII text without any transfer decoding.
			string subtype = headers.ContentType.Subtype ;
			if (string.Compare(subtype, "partial", true) == 0)
			{
				ret = parseMemoText_MessagePartial(aMessage) ;
			}
			else if (string.Compare(subtype, "external-body", true) == 0)
			{
				ret = parseMemoText_MessageExternalBody(aMessage) ;
			} 
			else
			{
				ret = new Text(body.String.ToString(), "US-ASCII") ;
			}

			return ret ;
		}
		
		/// <summary>
		/// Builds a placeholder from the number and total parameters. Example: number=2, total=5
		/// gives "[This is part 2 of a total of 5 parts]". A missing total shows "?", and a missing
		/// number leaves a blank.
		/// </summary>
		private static Text parseMemoText_MessagePartial(Entity aEntity)
		{
			string number = "" ;
			string total = "" ;

			MediaType mediaType = aEntity.Headers.ContentType ;
			
			int numParams = mediaType.NumParameters ;
			for (int i = 0; i < numParams; i++)
			{
				Parameter param = mediaType.ParameterAt(i) ;
				string name = param.Name ;
				string val = param.Value ;

				if (string.Compare(name, "number", true) == 0)
				{
					number = val ;
				}

				if (string.Compare(name, "total", true) == 0)
				{
					total = val ;
				}
			}

			if (total.Length == 0)
			{
				total = "?" ;
			}

			StringBuilder buf = new StringBuilder(30) ;
			buf.Append("[This is part ") ;
			buf.Append(number) ;
			buf.Append(" of a total of ") ;
			buf.Append(total) ;
			buf.Append(" parts]") ;

			return new Text(buf.ToString(), "US-ASCII") ;
		}

		/// <summary>
		/// A shared line break used when building the external-body placeholder.
		/// </summary>
		private static readonly ByteString CRLF = new ByteString("\r\n") ;

		private static Text parseMemoText_MessageExternalBody(Entity aEntity)
		{
			// The notice is followed by one "name: value" line per Content-Type parameter (the two
			// bytes are colon and space), a blank line, and then the embedded message's raw bytes
			// when the body holds one.
			ByteString init = new ByteString("[The body of this message is stored elsewhere]\r\n\r\n") ;

			MediaType type = aEntity.Headers.ContentType ;
			ByteStringBuilder buf = new ByteStringBuilder(30) ;
			
			buf.Append(init) ;
			int numParams = type.NumParameters ;
			for (int i = 0; i < numParams; i++)
			{
				Parameter param = type.ParameterAt(i) ;
				buf.Append(param.Name) ;
				buf.Append((byte) 0x3a) ;
				buf.Append((byte) 0x20) ;
				buf.Append(param.Value) ;
				buf.Append(CRLF) ;
			}
			buf.Append(CRLF) ;

			Elnovik.Mime.Message embeddedMessage = aEntity.Body.Message ;
			if (embeddedMessage != null)
			{
				buf.Append(embeddedMessage.String) ;
			}

			return new Text(buf.ToString(), "US-ASCII") ;
		}
		
		private static Text parseMemoText_Multipart(Elnovik.Mime.Message aMessage)
		{
			return parseMemoText_Multipart_Recursive(aMessage) ;
		}

		/// <summary>
		/// Walks depth-first along first children only. A multipart entity recurses into part 0, a
		/// text entity is decoded, and anything else leaves ret null. Example:
		/// mixed[alternative[text/plain, text/html], pdf] reaches text/plain through part 0 of part
		/// 0. If part 0 is an image, no memo is found even when a later part is text.
		/// </summary>
		private static Text parseMemoText_Multipart_Recursive(Entity aEntity)
		{
			Text ret = null ;

			Headers headers = aEntity.Headers ;
			Body body = aEntity.Body ;

			string type = "text" ;
			if (headers.HasField("Content-Type"))
			{
				type = headers.ContentType.Type ;
			}

			if (string.Compare(type, "multipart", true) == 0)
			{
				if (body.NumBodyParts > 0)
				{
					BodyPart bodyPart0 = body.BodyPartAt(0) ;
					ret = parseMemoText_Multipart_Recursive(bodyPart0) ;
				}
			}
			else if (string.Compare(type, "text", true) == 0)
			{
				ret = parseMemoText_Text(aEntity) ;
			}

			if (ret == null)
			{
				// If this point is reached, can't found the text/plain part in 
				//  multipart message.
				ret = new Text("", "US-ASCII") ;
			}

			return ret ;
		}

		private Attachment[] parseAttachments(Elnovik.Mime.Message aMessage)
		{
			Attachment[] ret ;

			// A missing Content-Type counts as text, which has no attachments.
			string type = "text" ;
			Headers headers = aMessage.Headers ;
			Body body = aMessage.Body ;

			if (headers.HasField("Content-Type"))
			{
				type = headers.ContentType.Type ;
				string subtype = headers.ContentType.Subtype ;
			}

			if (string.Compare(type, "text", true) == 0)
			{
				// no attachment
				ret = new Attachment[0] ;
			}
			else if (string.Compare(type, "message", true) == 0)
			{
				ret = parseAttachments_Message(aMessage) ;
			}
			else if (string.Compare(type, "multipart", true) == 0)
			{
				ret = parseAttachments_Multipart(aMessage) ;
			}
			else
			{
				ret = parseAttachments_Simple(aMessage) ;
			}

			return ret ;
		}

		/// <summary>
		/// A non-text, non-message, non-multipart top level is treated as one attachment holding
		/// the whole body.
		/// </summary>
		private Attachment[] parseAttachments_Simple(Elnovik.Mime.Message aMessage)
		{
			Attachment[] ret = new Attachment[1] ;
			ret[0] = getAttachment(aMessage) ;
			return ret ;
		}

		private Attachment[] parseAttachments_Message(Elnovik.Mime.Message aMessage)
		{
			Attachment[] ret = null ;

			Headers headers = aMessage.Headers ;
			Body body = aMessage.Body ;

			// When the body parsed into an embedded message, its raw bytes become the content;
			// otherwise the raw body string is used. Type and subtype come from the outer header,
			// and no file name or transfer decoding is applied.
			Elnovik.Mime.Message embeddedMessage = body.Message ;
			if (embeddedMessage != null)
			{
				// Enclosed message is returned as one attachement.
				Attachment ac = new Attachment() ;
				string acType = aMessage.Headers.ContentType.Type.ToString();
				string acSubtype = aMessage.Headers.ContentType.Subtype.ToString();
				ac.Type = acType ;
				ac.Subtype = acSubtype ;
				ac.Content = embeddedMessage.String ;

				ret = new Attachment[1] ;
				ret[0] = ac ;
			}
			else
			{
				Attachment ac = new Attachment() ;
				string acType = headers.ContentType.Type.ToString();
				string acSubtype = headers.ContentType.Subtype.ToString();
				ac.Type = acType ;
				ac.Subtype = acSubtype ;
				ac.Content = aMessage.Body.String ;

				ret = new Attachment[1] ;
				ret[0] = ac ;
			}

			return ret ;
		}

		private Attachment[] parseAttachments_Multipart(Elnovik.Mime.Message aMessage)
		{
			ArrayList attachmentList = new ArrayList() ;

			Body body = aMessage.Body ;

			// Part 0 is dropped when text appears anywhere inside it, because the memo is read
			// from there. Parts 1 and up always become attachments, text and nested multiparts
			// included, and they are not descended into. Example: [text, pdf, txt] gives 2
			// attachments.
			int numParts = body.NumBodyParts ;
			if (numParts > 0)
			{
				// Check contents of part[0]
				BodyPart bodyPart0 = body.BodyPartAt(0) ;
				if (!partContainsText(bodyPart0))
				{
					// If part[0] contains text, it's not the attachment.
					Attachment ac = getAttachment(bodyPart0) ;
					attachmentList.Add(ac) ;
				}
			}

			for (int i = 1; i < numParts; i++)
			{
				// Get attachment of part[i]
				BodyPart bodyPart = body.BodyPartAt(i) ;
				Attachment ac = getAttachment(bodyPart) ;
				attachmentList.Add(ac) ;
			}

			// The typed ToArray makes the cast valid, and it gives an empty array when there are
			// no parts.
			return (Attachment[]) attachmentList.ToArray(typeof(Attachment));
		}

		private Attachment getAttachment(Entity aEntity)
		{
			Headers headers = aEntity.Headers ;
			Body body = aEntity.Body ;

			// Content-Disposition's filename is preferred, and the Content-Type name parameter is
			// used when that is empty.
			string type = headers.ContentType.Type.ToString();
			string subtype = headers.ContentType.Subtype.ToString();
			string fileName = "" ;
			if (headers.HasField("Content-Disposition"))
			{
				DispositionType dispositionType = headers.ContentDisposition ;
				fileName = dispositionType.Filename.ToString() ;
			}
			if (fileName.Length == 0)
			{
				MediaType mimeType = headers.ContentType ;
				fileName = mimeType.Name.ToString() ;
			}
			string description = "" ;

			ByteString body_content = body.String ;
			// The encoding name is compared as text, case-insensitively. Only base64 and
			// quoted-printable are decoded; any other value keeps the raw bytes. Description is
			// left empty.
			if (headers.HasField("Content-Transfer-Encoding"))
			{
				string encodingType = 
					headers.ContentTransferEncoding.String.ToString() ;
				if (string.Compare(encodingType, "base64", true) == 0)
				{
					body_content = (new Base64Decoder()).Decode(body_content) ;
				}
				else if (string.Compare(encodingType, "quoted-printable", true) == 0)
				{
					body_content = (new QuotedPrintableDecoder()).Decode(body_content) ;
				}
			}

			Attachment ret = new Attachment() ;
			ret.Type = type ;
			ret.Subtype = subtype ;
			ret.FileName = fileName ;
			ret.Description = description ;
			ret.Content = body_content ;

			return ret ;
		}

		private static bool partContainsText(Entity aEntity)
		{
			// Returns true for a text entity, or for a multipart with a text part at any depth;
			// the search stops at the first hit. A missing Content-Type counts as text, and an
			// empty multipart returns false.
			bool ret = false ;

			string type = "text" ;
			Headers headers = aEntity.Headers ;
			Body body = aEntity.Body ;

			if (headers.HasField("Content-Type"))
			{
				type = headers.ContentType.Type ;
				string subtype = headers.ContentType.Subtype ;
			}

			if (string.Compare(type, "text", true) == 0)
			{
				ret = true ;
			}
			else if (string.Compare(type, "multipart", true) == 0)
			{
				int numParts = body.NumBodyParts ;
				for (int i = 0; i < numParts; i++)
				{
					BodyPart bodyPart = body.BodyPartAt(i) ;
					if (partContainsText(bodyPart))
					{
						ret = true ;		// Found text part
						break ;
					}
				}
			}

			return ret ;
		}

		private static void setSubject(Elnovik.Mime.Message aMessage, Text aSubject)
		{
			// The subject is handed over as Unicode plus a charset, and the header's
			// SetUnicodeText produces the encoded form.
			aMessage.Headers.Subject.SetUnicodeText(aSubject.Value, aSubject.Charset) ;
		}


		/// <summary>
		/// Selects suitable encoding ( =?charset?X?string?= )
		/// </summary>
		/// <param name="aText">Text. Value is String of "windows-1250", "windows-1252", "windows-1254", "windows-1257", "ISO-8859-1","ISO-8859-2", "ISO-8859-3", "ISO-8859-4" , "ISO-8859-9"</param>
		/// <returns>N or Q or B</returns>
		private char selectEncoding(Text aText)
		{
			// Scan string value
			string value = aText.Value ;
			int valueLen = value.Length ;
			bool containsNonASCII = false ;
			for (int i = 0; i < valueLen; i++)
			{
				// Any character outside printable 0x20 to 0x7e counts as non-ASCII here, including
				// tab, CR and LF. A multi-line memo therefore always takes the non-ASCII branches.
				int valueAt = value[i] ;
				if (valueAt < 0x20 || 0x7e < valueAt)
				{
					containsNonASCII = true ;
					break ;
				}
			}

			// Decision table: US-ASCII gives N. An ISO-8859 or windows-12 prefix gives Q for
			// printable-only text, and otherwise Q only for the listed names. Everything else
			// gives B. Example: UTF-8 "hello" gives B, and ISO-8859-5 text with a line break gives
			// B.
			char ret = 'B' ;		// Default encoding is B
			
			if (string.Compare(aText.Charset, CHSET_ASCII, true) == 0)			// charset is US-ASCII
			{
				ret = 'N' ;	// US-ASCII encoding is only one way.  Never mind string value.
			}
			else if (
				string.Compare(aText.Charset, 0, CHSET_ISO8859, 0, 8, true) == 0)	// charset matches ISO-8859-[0-9]
			{
				if (!containsNonASCII)								// string value is all ASCII
				{
					ret = 'Q' ;		// Not much important what ISO charset say,
									// ASCII characters were commonly included.
				}
				else													// string value is not US-ASCII
				{
					// Non-ASCII text keeps Q only for these exact names. Other ISO-8859 names
					// leave the default B.
					if (string.Compare(aText.Charset, ISO_8859_1, true) == 0 ||	// charset is our favorite western language
						string.Compare(aText.Charset, ISO_8859_2, true) == 0 ||
						string.Compare(aText.Charset, ISO_8859_3, true) == 0 ||
						string.Compare(aText.Charset, ISO_8859_4, true) == 0 ||
						string.Compare(aText.Charset, ISO_8859_9, true) == 0)
					{
						// 3stars is for compatibility with RFC822.
						ret = 'Q' ;	// 3star
					}
				}
			}
			else if (
				string.Compare(aText.Charset, 0, CHSET_WINDOWS12, 0, 10, true) == 0)	// charset matches windows-12[0-9][0-9]
			{
				if (!containsNonASCII)								// string value is all ASCII
				{
					ret = 'Q' ;		// Not much important what Windows charset say,
									// ASCII characters were commonly included.
				}
				else													// string value is not US-ASCII
				{
					// The same rule applies for windows charsets: only these four names keep Q for
					// non-ASCII text.
					if (string.Compare(aText.Charset, WINDOWS_1250, true) == 0 ||
						string.Compare(aText.Charset, WINDOWS_1252, true) == 0 ||
						string.Compare(aText.Charset, WINDOWS_1254, true) == 0 ||
						string.Compare(aText.Charset, WINDOWS_1257, true) == 0)
					{
						// 3star is for compatibility with RFC822.
						ret = 'Q' ;	// 3star
					}
				}
			}

			// Serialize only recognises 'B' and 'Q'. 'N' and any other letter leave the memo bytes
			// unencoded.
			return ret ;
		}
	}
}
