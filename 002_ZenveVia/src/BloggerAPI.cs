/*
 * Builds Blogger 1 XML-RPC calls as XmlDocuments, sends them through XmlRpcToolkit and reads the
 * results out of the methodResponse. Each public method creates a methodCall element and fills its
 * params through CreateStringParams, in positional order. It then appends the methodCall as the
 * document root and sends doc.OuterXml; swInput and swOutput are handed on to the toolkit
 * unchanged. GetUserBlogs turns each struct of the reply array into a BloggerBlogInfo, and NewPost
 * returns the value of the reply's first param.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;

namespace ZenveVia
{
	/// <summary>
	/// Static helpers for the Blogger 1 XML-RPC calls (blogger.getUsersBlogs, blogger.newPost).
	/// </summary>
	public class BloggerAPI
	{
		/// <summary>
		/// Sent as the first param, the appkey, of both calls in this class.
		/// </summary>
		private const string AppKey = "ZenveVia";

		public BloggerAPI()
		{
		}

		/// <summary>
		/// Returns one BloggerBlogInfo per struct of the reply array; no blogs gives a zero-length array.
		/// </summary>
		public static BloggerBlogInfo[] GetUserBlogs(string url, string username, string password, StringWriter swInput, StringWriter swOutput)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode xnMethodCall = XmlRpcToolkit.CreateMethodCall("blogger.getUsersBlogs", doc);
			// Positional order matters: appkey, username, password.
			xnMethodCall.AppendChild(CreateStringParams(doc, AppKey, username, password));
			doc.AppendChild(xnMethodCall);
			string ret = XmlRpcToolkit.SendXmlRpcRequest(url, doc.OuterXml, swInput, swOutput);
			XmlDocument retDoc = new XmlDocument();
			retDoc.LoadXml(ret);
			ArrayList alBlogs = new ArrayList();
			// Matches only the nested methodResponse > params > param > value > array > data >
			// value > struct path; a reply of any other shape matches no node and gives a
			// zero-length array.
			foreach (XmlNode xnBlog in retDoc.SelectNodes("methodResponse/params/param/value/array/data/value/struct"))
			{
				BloggerBlogInfo bbi = new BloggerBlogInfo();
				// Member names are compared case-sensitively, and unknown members are ignored; a
				// missing member leaves its field at "".
				foreach (XmlRpcMember member in XmlRpcToolkit.GetStructMembers(xnBlog))
					if (member.Name.Equals("blogid"))
						bbi.BlogID = member.Value;
					else if (member.Name.Equals("blogName"))
						bbi.BlogName = member.Value;
					else if (member.Name.Equals("url"))
						bbi.Url = member.Value;
				alBlogs.Add(bbi);
			}
			return (BloggerBlogInfo[])alBlogs.ToArray(typeof(BloggerBlogInfo));
		}

		/// <summary>
		/// Sends content as the whole post (Blogger 1 has no title) and returns the new post id.
		/// </summary>
		public static string NewPost(string url, string blogid, string username, string password, string content, bool publish, StringWriter swInput, StringWriter swOutput)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode xnMethodCall = XmlRpcToolkit.CreateMethodCall("blogger.newPost", doc);
			XmlNode xnParams = CreateStringParams(doc, AppKey, blogid, username, password, content);
			// The publish flag is the only param that isn't a string; it is sent as boolean "1" or
			// "0" after the five strings.
			xnParams.AppendChild(XmlRpcToolkit.CreateParam(new XmlRpcParam(publish ? "1" : "0", XmlRpcValueType.xrv_boolean), doc));
			xnMethodCall.AppendChild(xnParams);
			doc.AppendChild(xnMethodCall);
			string ret = XmlRpcToolkit.SendXmlRpcRequest(url, doc.OuterXml, swInput, swOutput);
			XmlDocument retDoc = new XmlDocument();
			retDoc.LoadXml(ret);
			return XmlRpcToolkit.ParseParam(retDoc.SelectSingleNode("methodResponse/params/param")).Value;
		}

		/// <summary>
		/// Wraps each value in a string-typed param under one params element, keeping argument
		/// order; params lets callers list the values inline.
		/// </summary>
		private static XmlNode CreateStringParams(XmlDocument doc, params string[] values)
		{
			XmlNode xnParams = doc.CreateElement("params");
			foreach (string value in values)
				xnParams.AppendChild(XmlRpcToolkit.CreateParam(new XmlRpcParam(value, XmlRpcValueType.xrv_string), doc));
			return xnParams;
		}
	}

	/// <summary>
	/// One blog of blogger.getUsersBlogs; fields start as "".
	/// </summary>
	public class BloggerBlogInfo
	{
		private string sBlogID = "";
		private string sBlogName = "";
		private string sUrl = "";

		public BloggerBlogInfo()
		{
		}

		public string BlogID {get{return sBlogID;} set{sBlogID = value;}}
		public string BlogName {get{return sBlogName;} set{sBlogName = value;}}
		public string Url {get{return sUrl;} set{sUrl = value;}}
	}
}
