/*
 * Builds XML-RPC requests for a blog's MetaWeblog methods and for update pings, sends them through
 * XmlRpcToolkit, and reads results out of the XML reply. Most public calls follow one path: a
 * private Create...Call method makes a fresh XmlDocument with a methodCall node, a Create...Params
 * method adds the positional params, the document's OuterXml goes to SendXmlRpcRequest, and the
 * reply text is loaded and queried with XPath. The overloads without writers pass null for both
 * StringWriters to the fuller overload. The post and enclosure classes feed the request builders,
 * and the category class is filled from replies. The request and reply methods are static and keep
 * no state between calls.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Collections;

namespace ZenveVia
{
    /// <summary>
    /// Client for the metaWeblog methods: each public operation takes the endpoint url and
    /// credentials, and the credentials travel as plain string params in the order the builders
    /// append them.
    /// </summary>
    public class MetaWeblogAPI
    {
        public MetaWeblogAPI()
        {
        }

		public static string NewPost(string url, string blogid, string username, string password, MetaWeblogPost mwlPost, bool publish, bool boolAsWord)
		{
			return NewPost(url, blogid, username, password, mwlPost, publish, boolAsWord, null, null);
		}

		/// <summary>
		/// Returns the text of the reply's first param unchanged. The first request param here is
		/// blogid, and the publish flag is encoded according to boolAsWord in CreatePostParams.
		/// </summary>
		public static string NewPost(string url, string blogid, string username, string password, MetaWeblogPost mwlPost, bool publish, bool boolAsWord, StringWriter swInput, StringWriter swOutput)
		{
			XmlDocument xmlCall = CreateNewPostCall(blogid, username, password, mwlPost, publish, boolAsWord);
			string xmlText = xmlCall.OuterXml;
			string ret = XmlRpcToolkit.SendXmlRpcRequest(url, xmlText, swInput, swOutput);
			XmlDocument retDoc = new XmlDocument();
			retDoc.LoadXml(ret);
			XmlNode retPropertyParam = retDoc.SelectSingleNode("methodResponse/params/param");
			XmlRpcParam param = XmlRpcToolkit.ParseParam(retPropertyParam);
			return param.Value;
		}

		public static bool EditPost(string url, string postid, string username, string password, MetaWeblogPost mwlPost, bool publish, bool boolAsWord)
		{
			return EditPost(url, postid, username, password, mwlPost, publish, boolAsWord, null, null);
		}

		/// <summary>
		/// Shares CreatePostParams with NewPost, with postid in the first slot instead of blogid.
		/// The result comes from the reply's single param: "true" in any letter case or "1" gives
		/// true, and anything else, such as "0" or "false", gives false.
		/// </summary>
		public static bool EditPost(string url, string postid, string username, string password, MetaWeblogPost mwlPost, bool publish, bool boolAsWord, StringWriter swInput, StringWriter swOutput)
		{
			bool bRet = false;
			XmlDocument xmlCall = CreateEditPostCall(postid, username, password, mwlPost, publish, boolAsWord);
			string xmlText = xmlCall.OuterXml;
			string ret = XmlRpcToolkit.SendXmlRpcRequest(url, xmlText, swInput, swOutput);
			XmlDocument retDoc = new XmlDocument();
			retDoc.LoadXml(ret);
			XmlNode retPropertyParam = retDoc.SelectSingleNode("methodResponse/params/param");
			XmlRpcParam param = XmlRpcToolkit.ParseParam(retPropertyParam);
            // Nothing is trimmed first. A reply of "True" lowercases to "true" and passes, but "
            // 1" with a leading space matches neither test and gives false.
            if (param.Value.ToLower().Equals("true") || param.Value.Equals("1"))
                bRet = true;
            return bRet;
		}

		public static MetaWeblogPost GetPost(string url, string postid, string username, string password)
		{
			return GetPost(url, postid, username, password, null, null);
		}

		public static MetaWeblogPost GetPost(string url, string postid, string username, string password, StringWriter swInput, StringWriter swOutput)
		{
			XmlDocument xmlCall = CreateGetPostCall(postid, username, password);
			string xmlText = xmlCall.OuterXml;
			string ret = XmlRpcToolkit.SendXmlRpcRequest(url, xmlText, swInput, swOutput);
			XmlDocument retDoc = new XmlDocument();
			retDoc.LoadXml(ret);
            return null;
		}

		public static string NewMediaObject(string url, string blogid, string username, string password, MetaWeblogMediaObject mwMediaObject)
		{
			return "";
		}

		public static MetaWeblogCategory[] GetCategories(string url, string blogid, string username, string password)
		{
			return GetCategories(url, blogid, username, password, null, null);
		}

		/// <summary>
		/// Turns each category struct in the reply into a MetaWeblogCategory, collects them in an
		/// ArrayList and copies them to a typed array. A reply with no matching structs yields an
		/// empty array, not null.
		/// </summary>
		public static MetaWeblogCategory[] GetCategories(string url, string blogid, string username, string password, StringWriter swInput, StringWriter swOutput)
		{
			ArrayList alCategories = new ArrayList();
			XmlDocument xmlCall = CreateGetCategoriesCall(blogid, username, password);
			string xmlText = xmlCall.OuterXml;
			string ret = XmlRpcToolkit.SendXmlRpcRequest(url, xmlText, swInput, swOutput);
            XmlDocument retDoc = new XmlDocument();
			retDoc.LoadXml(ret);
			// The first query reads the array shape, where each array entry is a struct. When a
			// reply instead holds one struct whose members each carry a category struct as their
			// value, the first query finds nothing and the second reads that shape.
			XmlNodeList xnlCategories = retDoc.SelectNodes("methodResponse/params/param/value/array/data/value/struct");
			if (xnlCategories.Count == 0)
				xnlCategories = retDoc.SelectNodes("methodResponse/params/param/value/struct/member/value/struct");
			foreach (XmlNode xnCategory in xnlCategories)
				alCategories.Add(ParseCategory(xnCategory));
            // ToArray with the element type builds an array whose runtime type is
            // MetaWeblogCategory[], which is what lets this cast succeed.
            return (MetaWeblogCategory[])alCategories.ToArray(typeof(MetaWeblogCategory));
		}

		public static MetaWeblogPost[] GetRecentPosts(string url, string blogid, string username, string password, int numberOfPosts)
		{
			return GetRecentPosts(url, blogid, username, password, numberOfPosts, null, null);
		}

		public static MetaWeblogPost[] GetRecentPosts(string url, string blogid, string username, string password, int numberOfPosts, StringWriter swInput, StringWriter swOutput)
		{
			XmlDocument xmlCall = CreateGetRecentPostsCall(blogid, username, password, numberOfPosts);
			string xmlText = xmlCall.OuterXml;
			string ret = XmlRpcToolkit.SendXmlRpcRequest(url, xmlText, swInput, swOutput);
			XmlDocument retDoc = new XmlDocument();
			retDoc.LoadXml(ret);
            return null;
		}

		#region private methods
		/// <summary>
		/// getCategories takes blogid, username and password as three string params, in that order,
		/// because XML-RPC params are read by position.
		/// </summary>
		private static XmlDocument CreateGetCategoriesCall(string blogid, string username, string password)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode xnMethodCall = XmlRpcToolkit.CreateMethodCall("metaWeblog.getCategories", doc);
			XmlNode xnParams = CreateGetCategoriesParams(blogid, username, password, doc);
			xnMethodCall.AppendChild(xnParams);
			doc.AppendChild(xnMethodCall);
			return doc;
		}

		/// <summary>
		/// Adds numberOfPosts as a fourth, int-tagged param after the three string params.
		/// </summary>
		private static XmlDocument CreateGetRecentPostsCall(string blogid, string username, string password, int numberOfPosts)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode xnMethodCall = XmlRpcToolkit.CreateMethodCall("metaWeblog.getRecentPosts", doc);
			XmlNode xnParams = CreateGetRecentPostsParams(blogid, username, password, numberOfPosts, doc);
			xnMethodCall.AppendChild(xnParams);
			doc.AppendChild(xnMethodCall);
			return doc;
		}

		/// <summary>
		/// newPost and editPost differ only in the method name and in whether the first param slot
		/// holds a blogid or a postid.
		/// </summary>
		private static XmlDocument CreateNewPostCall(string blogid, string username, string password, MetaWeblogPost mwlPost, bool publish, bool boolAsWord)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode xnMethodCall = XmlRpcToolkit.CreateMethodCall("metaWeblog.newPost", doc);
			XmlNode xnParams = CreatePostParams(blogid, username, password, mwlPost, publish, boolAsWord, doc);
			xnMethodCall.AppendChild(xnParams);
			doc.AppendChild(xnMethodCall);
			return doc;
		}

		private static XmlDocument CreateEditPostCall(string postid, string username, string password, MetaWeblogPost mwlPost, bool publish, bool boolAsWord)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode xnMethodCall = XmlRpcToolkit.CreateMethodCall("metaWeblog.editPost", doc);
			XmlNode xnParams = CreatePostParams(postid, username, password, mwlPost, publish, boolAsWord, doc);
			xnMethodCall.AppendChild(xnParams);
			doc.AppendChild(xnMethodCall);
			return doc;
		}

		/// <summary>
		/// getPost takes postid, username and password as three string params.
		/// </summary>
		private static XmlDocument CreateGetPostCall(string postid, string username, string password)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode xnMethodCall = XmlRpcToolkit.CreateMethodCall("metaWeblog.getPost", doc);
			XmlNode xnParams = CreateGetPostParams(postid, username, password, doc);
			xnMethodCall.AppendChild(xnParams);
			doc.AppendChild(xnMethodCall);
			return doc;
		}

		private static XmlNode CreateGetCategoriesParams(string blogid, string username, string password, XmlDocument doc)
		{
			XmlNode xnParams = doc.CreateElement("params");
			XmlNode xnBlogid = XmlRpcToolkit.CreateParam(new XmlRpcParam(blogid, XmlRpcValueType.xrv_string), doc);
			XmlNode xnUsername = XmlRpcToolkit.CreateParam(new XmlRpcParam(username, XmlRpcValueType.xrv_string), doc);
			XmlNode xnPassword = XmlRpcToolkit.CreateParam(new XmlRpcParam(password, XmlRpcValueType.xrv_string), doc);
			xnParams.AppendChild(xnBlogid);
			xnParams.AppendChild(xnUsername);
			xnParams.AppendChild(xnPassword);
			return xnParams;
		}

		/// <summary>
		/// Same three-string shape as the getCategories params, with postid in place of blogid.
		/// </summary>
		private static XmlNode CreateGetPostParams(string postid, string username, string password, XmlDocument doc)
		{
			XmlNode xnParams = doc.CreateElement("params");
			XmlNode xnPostid = XmlRpcToolkit.CreateParam(new XmlRpcParam(postid, XmlRpcValueType.xrv_string), doc);
			XmlNode xnUsername = XmlRpcToolkit.CreateParam(new XmlRpcParam(username, XmlRpcValueType.xrv_string), doc);
			XmlNode xnPassword = XmlRpcToolkit.CreateParam(new XmlRpcParam(password, XmlRpcValueType.xrv_string), doc);
			xnParams.AppendChild(xnPostid);
			xnParams.AppendChild(xnUsername);
			xnParams.AppendChild(xnPassword);
			return xnParams;
		}

		/// <summary>
		/// Appends five params in a fixed order: id, username, password, the post struct and the
		/// publish flag. The server reads them by position, so reordering the AppendChild calls
		/// would change their meaning.
		/// </summary>
		private static XmlNode CreatePostParams(string id, string username, string password, MetaWeblogPost mwlPost, bool publish, bool boolAsWord, XmlDocument doc)
		{
			XmlNode xnParams = doc.CreateElement("params");
            XmlNode xnIdParam = XmlRpcToolkit.CreateParam(new XmlRpcParam(id, XmlRpcValueType.xrv_string), doc);
			XmlNode xnUsername = XmlRpcToolkit.CreateParam(new XmlRpcParam(username, XmlRpcValueType.xrv_string), doc);
			XmlNode xnPassword = XmlRpcToolkit.CreateParam(new XmlRpcParam(password, XmlRpcValueType.xrv_string), doc);
			XmlNode xnPostParam = CreatePostStructParam(mwlPost, doc);
            XmlNode xnPublish = null;
            // With boolAsWord the flag is sent as bool.ToString(), so publish=true sends "True"
            // and false sends "False". Without it the flag is sent as "1" or "0".
            if (boolAsWord)
                xnPublish = XmlRpcToolkit.CreateParam(new XmlRpcParam(publish.ToString(), XmlRpcValueType.xrv_boolean), doc);
            else if (publish)
                xnPublish = XmlRpcToolkit.CreateParam(new XmlRpcParam("1", XmlRpcValueType.xrv_boolean), doc);
            else
                xnPublish = XmlRpcToolkit.CreateParam(new XmlRpcParam("0", XmlRpcValueType.xrv_boolean), doc);
			xnParams.AppendChild(xnIdParam);
			xnParams.AppendChild(xnUsername);
			xnParams.AppendChild(xnPassword);
			xnParams.AppendChild(xnPostParam);
			xnParams.AppendChild(xnPublish);
			return xnParams;
		}

		/// <summary>
		/// Builds the param, value and struct nodes by hand and adds a member only for a field that
		/// is set. Categories and Enclosure must be non-null, DateCreated must differ from
		/// DateTime.MinValue, and each string field must be non-empty. A post with only Title set
		/// yields a struct with a single title member.
		/// </summary>
		private static XmlNode CreatePostStructParam(MetaWeblogPost mwlPost, XmlDocument doc)
		{
			XmlNode xnParam = doc.CreateElement("param");
			XmlNode xnValue = doc.CreateElement("value");
			XmlNode xnStruct = doc.CreateElement("struct");
			XmlNode xnCategories;
			if (mwlPost.Categories != null)
			{
				xnCategories = XmlRpcToolkit.CreateMemberArray(new XmlRpcMemberArray("categories", mwlPost.Categories,
					XmlRpcValueType.xrv_string), doc);
				xnStruct.AppendChild(xnCategories);
			}
			XmlNode xnDateCreated;
			// An unset DateTime field stays at its default, DateTime.MinValue, so that value means
			// no date is sent. A set date is written with XmlRpcToolkit.ISO8601Format.
			if (mwlPost.DateCreated != DateTime.MinValue)
			{
				xnDateCreated = XmlRpcToolkit.CreateMember(new XmlRpcMember("dateCreated", mwlPost.DateCreated.ToString(XmlRpcToolkit.ISO8601Format),
					XmlRpcValueType.xrv_datetime), doc);
				xnStruct.AppendChild(xnDateCreated);
			}
			XmlNode xnDescription;
			// MetaWeblogPost starts Description, Link, PermaLink, PostID, Title and UserID as
			// empty strings, so these length checks skip any field that was never assigned.
			if (mwlPost.Description.Length > 0)
			{
				xnDescription = XmlRpcToolkit.CreateMember(new XmlRpcMember("description", mwlPost.Description,
					XmlRpcValueType.xrv_string), doc);
				xnStruct.AppendChild(xnDescription);
			}
			XmlNode xnEnclosure;
			if (mwlPost.Enclosure != null)
			{
				xnEnclosure = CreateEnclosureMember(mwlPost.Enclosure, doc);
				xnStruct.AppendChild(xnEnclosure);
			}
			XmlNode xnLink;
			if (mwlPost.Link.Length > 0)
			{
				xnLink = XmlRpcToolkit.CreateMember(new XmlRpcMember("link", mwlPost.Link,
					XmlRpcValueType.xrv_string), doc);
				xnStruct.AppendChild(xnLink);
			}
			XmlNode xnPermaLink;
			if (mwlPost.PermaLink.Length > 0)
			{
				xnPermaLink = XmlRpcToolkit.CreateMember(new XmlRpcMember("permaLink", mwlPost.PermaLink,
					XmlRpcValueType.xrv_string), doc);
				xnStruct.AppendChild(xnPermaLink);
			}
			XmlNode xnPostID;
			if (mwlPost.PostID.Length > 0)
			{
				// postid and userid are held as strings on the post but are tagged with the int
				// value type here.
				xnPostID = XmlRpcToolkit.CreateMember(new XmlRpcMember("postid", mwlPost.PostID,
					XmlRpcValueType.xrv_int), doc);
				xnStruct.AppendChild(xnPostID);
			}
			XmlNode xnTitle;
			if (mwlPost.Title.Length > 0)
			{
				xnTitle = XmlRpcToolkit.CreateMember(new XmlRpcMember("title", mwlPost.Title,
					XmlRpcValueType.xrv_string), doc);
				xnStruct.AppendChild(xnTitle);
			}
			XmlNode xnUserID;
			if (mwlPost.UserID.Length > 0)
			{
				xnUserID = XmlRpcToolkit.CreateMember(new XmlRpcMember("userid", mwlPost.UserID,
					XmlRpcValueType.xrv_int), doc);
				xnStruct.AppendChild(xnUserID);
			}
			// The struct is wrapped in value and param only after all members are added. The
			// result is a complete param element that CreatePostParams appends as it is, without
			// going through CreateParam.
			xnValue.AppendChild(xnStruct);
			xnParam.AppendChild(xnValue);
			return xnParam;
		}

		/// <summary>
		/// The count is sent as its decimal text, for example 10 as "10", and tagged as int.
		/// </summary>
		private static XmlNode CreateGetRecentPostsParams(string blogid, string username, string password, int numberOfPosts, XmlDocument doc)
		{
			XmlNode xnParams = doc.CreateElement("params");
			XmlNode xnBlogidParam = XmlRpcToolkit.CreateParam(new XmlRpcParam(blogid, XmlRpcValueType.xrv_string), doc);
			XmlNode xnUsername = XmlRpcToolkit.CreateParam(new XmlRpcParam(username, XmlRpcValueType.xrv_string), doc);
			XmlNode xnPassword = XmlRpcToolkit.CreateParam(new XmlRpcParam(password, XmlRpcValueType.xrv_string), doc);
			XmlNode xnNumberOfPosts = XmlRpcToolkit.CreateParam(new XmlRpcParam(numberOfPosts.ToString(), XmlRpcValueType.xrv_int), doc);
			xnParams.AppendChild(xnBlogidParam);
			xnParams.AppendChild(xnUsername);
			xnParams.AppendChild(xnPassword);
			xnParams.AppendChild(xnNumberOfPosts);
			return xnParams;
		}

		/// <summary>
		/// Builds an enclosure member whose struct holds length, type and url members, in that
		/// order, from the enclosure's string properties. A null enclosure gives null.
		/// </summary>
		private static XmlNode CreateEnclosureMember(MetaWeblogEnclosure mwlEnclosure, XmlDocument doc)
		{
			if (mwlEnclosure != null)
			{
				XmlRpcMember length = new XmlRpcMember("length", mwlEnclosure.Length);
				XmlRpcMember type = new XmlRpcMember("type", mwlEnclosure.Type);
				XmlRpcMember url = new XmlRpcMember("url", mwlEnclosure.Url);
				XmlRpcMember[] members = { length, type, url};
				XmlRpcMemberStruct enclosureStruct = new XmlRpcMemberStruct("enclosure", members);
				return XmlRpcToolkit.CreateMemberStruct(enclosureStruct, doc);
			}
			else
				return null;
		}


		/// <summary>
		/// Maps struct members onto the category by exact, case-sensitive name. Unknown names are
		/// ignored, and a repeated name overwrites the earlier value.
		/// </summary>
		private static MetaWeblogCategory ParseCategory(XmlNode xnCategory)
		{
			MetaWeblogCategory mwlCategory = new MetaWeblogCategory();
			XmlRpcMember[] members = XmlRpcToolkit.GetStructMembers(xnCategory);
			foreach (XmlRpcMember member in members)
				if (member.Name.Equals("categoryId"))
					mwlCategory.ID = member.Value;
				else if (member.Name.Equals("description"))
					mwlCategory.Description = member.Value;
				else if (member.Name.Equals("categoryName"))
					mwlCategory.Name = member.Value;
				else if (member.Name.Equals("htmlUrl"))
					mwlCategory.HtmlUrl = member.Value;
				else if (member.Name.Equals("rssUrl"))
					mwlCategory.RssUrl = member.Value;
			// Name falls back to the description when the reply had no categoryName. A struct with
			// only description "News" gives Name and Description both "News".
			if (mwlCategory.Name.Length == 0)
				mwlCategory.Name = mwlCategory.Description;
			return mwlCategory;
		}

		private static MetaWeblogPost ParseMetaWeblogPost(XmlNode xnMwlPost)
		{
			MetaWeblogPost mwlPost = new MetaWeblogPost();
			XmlRpcMember[] members = XmlRpcToolkit.GetStructMembers(xnMwlPost);
			foreach (XmlRpcMember member in members)
				if (member.Name.Equals("dateCreated"))
					mwlPost.DateCreated = DateTime.ParseExact(
						member.Value, XmlRpcToolkit.ISO8601Format, System.Globalization.DateTimeFormatInfo.InvariantInfo);
				else if (member.Name.Equals("userid"))
					mwlPost.UserID = member.Value;
				else if (member.Name.Equals("postid"))
					mwlPost.PostID = member.Value;
				else if (member.Name.Equals("description"))
					mwlPost.Description = member.Value;
				else if (member.Name.Equals("title"))
					mwlPost.Title = member.Value;
				else if (member.Name.Equals("link"))
					mwlPost.Link = member.Value;
				else if (member.Name.Equals("permaLink"))
					mwlPost.PermaLink = member.Value;
			return mwlPost;
		}
		#endregion
    }

	/// <summary>
	/// Property bag for an outgoing post. Its string fields start as "" and Categories and
	/// Enclosure start as null, which is what CreatePostStructParam's set-or-skip checks test
	/// against.
	/// </summary>
	public class MetaWeblogPost
	{
		private string[] saCategories;
		/// <summary>
		/// Left at default(DateTime), which is DateTime.MinValue, until assigned; that value means
		/// no dateCreated member is sent.
		/// </summary>
		private DateTime dtDateCreated;
		private string sDescription = "";
		private MetaWeblogEnclosure mweEnclosure;
		private string sLink = "";
		private string sPermaLink = "";
		private string sPostID = "";
		private string sTitle = "";
		private string sUserID = "";

		public MetaWeblogPost()
		{
		}
		/// <summary>
		/// A null array leaves out the categories member entirely, while an empty array is still
		/// passed to CreateMemberArray.
		/// </summary>
		public string[] Categories
		{
			get
			{
				return saCategories;
			}
			set
			{
				saCategories = value;
			}
		}

		public DateTime DateCreated
		{
			get
			{
				return dtDateCreated;
			}
			set
			{
				dtDateCreated = value;
			}
		}

		public string Description
		{
			get
			{
				return sDescription;
			}
			set
			{
				sDescription = value;
			}
		}

		public MetaWeblogEnclosure Enclosure
		{
			get
			{
				return mweEnclosure;
			}
			set
			{
				mweEnclosure = value;
			}
		}

		public string Link
		{
			get
			{
				return sLink;
			}
			set
			{
				sLink = value;
			}
		}

		public string PermaLink
		{
			get
			{
				return sPermaLink;
			}
			set
			{
				sPermaLink = value;
			}
		}

		public string PostID
        {
			get
			{
				return sPostID;
			}
			set
			{
				sPostID = value;
			}
		}

		public string Title
		{
			get
			{
				return sTitle;
			}
			set
			{
				sTitle = value;
			}
		}

		public string UserID
		{
			get
			{
				return sUserID;
			}
			set
			{
				sUserID = value;
			}
		}

	}

	/// <summary>
	/// Unlike MetaWeblogPost's strings, all three fields start as null; they go into the enclosure
	/// struct as they are.
	/// </summary>
	public class MetaWeblogEnclosure
	{
		private string sLength;
		private string sType;
		private string sUrl;

		public MetaWeblogEnclosure()
		{
		}
		public string Length
		{
			get
			{
				return sLength;
			}
			set
			{
				sLength = value;
			}
		}

		public string Type
		{
			get
			{
				return sType;
			}
			set
			{
				sType = value;
			}
		}

		public string Url
		{
			get
			{
				return sUrl;
			}
			set
			{
				sUrl = value;
			}
		}
	}

	public class MetaWeblogMediaObject
	{
		private string sName;
		private string sType;
		private string sBits;

		public MetaWeblogMediaObject()
		{
		}
		public string Name
		{
			get
			{
				return sName;
			}
			set
			{
				sName = value;
			}
		}

		public string Type
		{
			get
			{
				return sType;
			}
			set
			{
				sType = value;
			}
		}

		public string Bits
		{
			get
			{
				return sBits;
			}
			set
			{
				sBits = value;
			}
		}
	}

	/// <summary>
	/// Every field starts as "", so ParseCategory's Name.Length check works when a reply has no
	/// categoryName member.
	/// </summary>
	public class MetaWeblogCategory
	{
		private string sID = "";
		private string sName = "";
		private string sDescription = "";
		private string sHtmlUrl = "";
		private string sRssUrl = "";

		public MetaWeblogCategory()
		{
		}

		public string ID
		{
			get
			{
				return sID;
			}
			set
			{
				sID = value;
			}
		}

		public string Name
		{
			get
			{
				return sName;
			}
			set
			{
				sName = value;
			}
		}

		public string Description
		{
			get
			{
				return sDescription;
			}
			set
			{
				sDescription = value;
			}
		}

		public string HtmlUrl
		{
			get
			{
				return sHtmlUrl;
			}
			set
			{
				sHtmlUrl = value;
			}
		}

		public string RssUrl
		{
			get
			{
				return sRssUrl;
			}
			set
			{
				sRssUrl = value;
			}
		}
	}

	/// <summary>
	/// Sends update notifications either as a weblogUpdates.ping XML-RPC call or as a form-encoded
	/// body. Both forms return true on success and throw XmlRpcFaultException with code "1" when
	/// the reply reports an error.
	/// </summary>
	public class XmlRpcPing
	{
		public XmlRpcPing()
		{
		}

        /// <summary>
        /// Sends title, excerpt, url and blog_name as form fields through the same toolkit send
        /// call, then loads the reply as XML. A null argument becomes an empty field.
        /// </summary>
        public static bool PingRest(string url, string blogName, string blogUrl, string entryTitle, string entryExcerpt)
        {
            // Each value is percent-encoded, so an excerpt "a&b" becomes "a%26b" and cannot be
            // read as a field separator.
            string postData = "title=" + Uri.EscapeDataString(entryTitle ?? "") + "&excerpt=" + Uri.EscapeDataString(entryExcerpt ?? "")
                + "&url=" + Uri.EscapeDataString(blogUrl ?? "") + "&blog_name=" + Uri.EscapeDataString(blogName ?? "");
            string ret = XmlRpcToolkit.SendXmlRpcRequest(url, postData, null, null);
            XmlDocument retDoc = new XmlDocument();
            retDoc.LoadXml(ret);
            // Matches the first error element at any depth. Only the exact text "1" raises a
            // fault, so an error of "0" or no error element at all returns true.
            XmlNode errorNode = retDoc.SelectSingleNode("//error");
            if (errorNode != null && errorNode.InnerText.Equals("1"))
            {
                string mesg = "Unknown Error";
                // The fault text is the first message element anywhere in the reply, or "Unknown
                // Error" when there is none.
                XmlNode messageNode = retDoc.SelectSingleNode("//message");
                if (messageNode != null)
                    mesg = messageNode.InnerText;
                throw new XmlRpcFaultException("1", mesg);
            }
            return true;
        }

		public static bool Ping(string url, string blogName, string blogUrl)
		{
			return Ping(url, blogName, blogUrl, null, null);
		}

		/// <summary>
		/// Sends the blog name and URL as the call's two string params and inspects the reply for
		/// an error indication before returning true.
		/// </summary>
		public static bool Ping(string url, string blogName, string blogUrl, StringWriter swInput, StringWriter swOutput)
		{
			XmlDocument xmlCall = CreatePingCall(blogName, blogUrl);
			string xmlText = xmlCall.OuterXml;
			string ret = XmlRpcToolkit.SendXmlRpcRequest(url, xmlText, swInput, swOutput);
			XmlDocument retDoc = new XmlDocument();
			retDoc.LoadXml(ret);
			// Unlike the REST variant, any error element at all raises a fault, whatever its text;
			// so does a true flerror member. A fault reply already throws in the toolkit.
			XmlNode errorNode = retDoc.SelectSingleNode("//error");
			if (errorNode == null)
			{
				// normalize-space lets a member name with surrounding whitespace still match. The
				// flag counts only when its trimmed text is "1" or "true" in any case. A value of
				// " TRUE " therefore raises a fault, while "0" or "false" leaves errorNode null.
				XmlNode flerrorNode = retDoc.SelectSingleNode("//member[normalize-space(name)='flerror']/value");
				if (flerrorNode != null && (flerrorNode.InnerText.Trim().Equals("1") || flerrorNode.InnerText.Trim().ToLower().Equals("true")))
					errorNode = flerrorNode;
			}
			if (errorNode != null)
			{
				string mesg = "Unknown Error";
				// The message is looked up first as a bare message element, then as the value of a
				// struct member named message. For example, flerror set to 1 with a message member
				// "Invalid URL" throws with that text.
				XmlNode messageNode = retDoc.SelectSingleNode("//message");
				if (messageNode == null)
					messageNode = retDoc.SelectSingleNode("//member[normalize-space(name)='message']/value");
				if (messageNode != null)
					mesg = messageNode.InnerText;
				throw new XmlRpcFaultException("1", mesg);
			}
			return true;
		}

		#region private methods
		private static XmlDocument CreatePingCall(string blogName, string blogUrl)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode xnMethodCall = XmlRpcToolkit.CreateMethodCall("weblogUpdates.ping", doc);
			XmlNode xnParams = CreatePingParams(blogName, blogUrl, doc);
			xnMethodCall.AppendChild(xnParams);
			doc.AppendChild(xnMethodCall);
			return doc;
		}

		/// <summary>
		/// The blog name must come before the URL because the params are read by position.
		/// </summary>
		private static XmlNode CreatePingParams(string blogName, string blogUrl, XmlDocument doc)
		{
			XmlNode xnParams = doc.CreateElement("params");
			XmlNode xnBlogName = XmlRpcToolkit.CreateParam(new XmlRpcParam(blogName, XmlRpcValueType.xrv_string), doc);
			XmlNode xnBlogUrl = XmlRpcToolkit.CreateParam(new XmlRpcParam(blogUrl, XmlRpcValueType.xrv_string), doc);
			xnParams.AppendChild(xnBlogName);
			xnParams.AppendChild(xnBlogUrl);
			return xnParams;
		}
		#endregion
	}
}
