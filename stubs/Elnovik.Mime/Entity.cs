// Stands in for the outside MIME core's entities (Elnovik.Mime.Entity, Message, BodyPart, Body):
// Parse reads the raw message with MimeKit's parser into headers and bodies that keep their
// transfer encoding; Assemble writes headers and bodies back as raw MIME.
using System.Collections;
using System.IO;
using MK = MimeKit;

namespace Elnovik.Mime
{
	public abstract class Entity
	{
		private Headers mHeaders = new Headers(new MK.HeaderList());
		private Body mBody = new Body();

		public Headers Headers { get { return mHeaders; } }
		public Body Body { get { return mBody; } }

		internal void Load(MK.MimeEntity entity)
		{
			mHeaders = new Headers(entity.Headers);
			mBody = new Body();
			if (entity is MK.Multipart)
			{
				foreach (MK.MimeEntity child in (MK.Multipart)entity)
				{
					BodyPart part = new BodyPart();
					part.Load(child);
					mBody.AddBodyPart(part);
				}
			}
			MK.MimePart leaf = entity as MK.MimePart;
			MemoryStream ms = new MemoryStream();
			if (leaf == null)
				entity.WriteTo(Headers.Fmt, ms, true);
			else if (leaf.Content != null)
				leaf.Content.Stream.CopyTo(ms);
			mBody.String = new ByteString(ms.ToArray());
			if (entity is MK.MessagePart)
			{
				Message inner = new Message(mBody.String);
				inner.Parse();
				mBody.Message = inner;
			}
		}

		internal void Write(Stream s)
		{
			mHeaders.List.WriteTo(Headers.Fmt, s);
			if (mBody.NumBodyParts > 0)
			{
				string boundary = mHeaders.ContentType.Boundary;
				for (int i = 0; i < mBody.NumBodyParts; i++)
				{
					WriteText(s, "--" + boundary + "\r\n");
					mBody.BodyPartAt(i).Write(s);
					WriteText(s, "\r\n");
				}
				WriteText(s, "--" + boundary + "--\r\n");
			}
			else
			{
				ByteString body = mBody.Message != null ? mBody.Message.String : mBody.String;
				s.Write(body.Data, body.Offset, body.Length);
			}
		}

		private static void WriteText(Stream s, string text)
		{
			byte[] b = ByteString.Latin1.GetBytes(text);
			s.Write(b, 0, b.Length);
		}
	}

	public class Message : Entity
	{
		private ByteString mString;

		public Message() : this(ByteString.Empty) { }
		public Message(ByteString s) { mString = s; }

		/// <summary>The raw message: what Parse reads and Assemble writes.</summary>
		public ByteString String { get { return mString; } }

		public void Parse()
		{
			using (MemoryStream ms = new MemoryStream(mString.Data, mString.Offset, mString.Length))
				Load(MK.MimeEntity.Load(ms));
		}

		public void Assemble()
		{
			MemoryStream ms = new MemoryStream();
			Write(ms);
			mString = new ByteString(ms.ToArray());
		}
	}

	public class BodyPart : Entity
	{
		public BodyPart() { }
	}

	/// <summary>A body: its raw (still transfer-encoded) bytes, its parts when multipart, the embedded message when message/*.</summary>
	public class Body
	{
		private ByteString mString = ByteString.Empty;
		private Message mMessage;
		private ArrayList mParts = new ArrayList();

		public ByteString String
		{
			get { return mString; }
			set { mString = value; }
		}

		public Message Message
		{
			get { return mMessage; }
			internal set { mMessage = value; }
		}

		public int NumBodyParts { get { return mParts.Count; } }
		public BodyPart BodyPartAt(int index) { return (BodyPart)mParts[index]; }
		public void AddBodyPart(BodyPart part) { mParts.Add(part); }
	}
}
