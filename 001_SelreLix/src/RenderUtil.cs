using System;
using System.Web;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;

using SelreLix.Aggregator;
using SelreLix.Util;


namespace SelreLix
{
	public class RenderUtil
	{
		public RenderUtil()
		{
		}

		/// <summary>
		/// Renders one feed item through an XSL stylesheet. The description and install path go in
		/// only after the transform, by replacing placeholders, so the description text is inserted
		/// into the output unchanged by the stylesheet.
		/// </summary>
		public static String GetDescriptionFromXslTransform(XmlNode itemNode, String transformPath, 
			String link, String postDescription)
		{
			// Link tags (such as to stylesheets) are removed first because they would not resolve
			// in the rendered output.
			postDescription = RenderUtil.StripLinksToExternalFiles(postDescription);

			//encode link
			String encodedLink = System.Web.HttpUtility.UrlEncode(link);

			//make new doc with the item and the encoded link added to it
			XmlDocument renderDoc = new XmlDocument();
			// The item belongs to another document, so it must be imported (deep copy) before it
			// can be appended here; the source node is left untouched.
			XmlNode newItemNode = renderDoc.ImportNode(itemNode, true);
			renderDoc.AppendChild(newItemNode);

			XmlNode linkNode = renderDoc.CreateElement("encodedlink");
			linkNode.InnerText = encodedLink;
			// The encoded link becomes a child of the item so the stylesheet can read it as
			// "encodedlink".
			newItemNode.AppendChild(linkNode);

			XslTransform renderTransform = RenderUtil.GetTransform(transformPath);
			
			//transform the item
			StringWriter renderWriter = new StringWriter();
			renderTransform.Transform(newItemNode, null, renderWriter);
			string renderedDescription = renderWriter.ToString();
			renderWriter.Close();

			//there is annoying problem with the transformer that spits out the encoding string at the
			//beginning of the document even if we say not to in the stylesheet:
			//<?xml version="1.0" encoding="utf-16"?>
			//look for the end of the tag and take out the whole thing
			int endpos = renderedDescription.IndexOf("?>");
			
			// Only the first "?>" is used. The declaration is dropped only when something follows
			// it, e.g. "<?xml version=\"1.0\" encoding=\"utf-16\"?><div/>" becomes "<div/>".
			if (endpos >= 0 && renderedDescription.Length > (endpos+2))
			{
				renderedDescription = renderedDescription.Substring(endpos+2);
			}

			//put the orginal description into the transform
			return renderedDescription.Replace("$ng:description$", postDescription).Replace("$ng:installpath$", NGUtils.GetAssemblyDir());
		
		}

		/// <summary>
		/// An item without a description element renders with an empty description.
		/// </summary>
		public static String GetDescriptionFromXslTransform(XmlNode itemNode, String transformPath,
			String link)
		{
			XmlNode descriptionNode = itemNode.SelectSingleNode("description");
			string description = descriptionNode != null ? descriptionNode.InnerText : "";
			return RenderUtil.GetDescriptionFromXslTransform(itemNode, transformPath, link, description);
		}

		/// <summary>
		/// A null subscription or an empty path falls back to the default stylesheet. The result is
		/// always passed through GetRootedTransformPath.
		/// </summary>
		public static String GetTransformPathForSubscription(Subscription s)
		{
			//render in thread view
			String renderTransformPath = "";
			if (s != null)
			{
				renderTransformPath = s.RenderTransformPath;
			}
			if (renderTransformPath.Length == 0)
			{
				//use default
				renderTransformPath = ConfigInfo.DefaultRenderStylesheet;
			}
			return RenderUtil.GetRootedTransformPath(renderTransformPath);
		}

		/// <summary>
		/// Relative paths are resolved against the render stylesheet directory; rooted paths are
		/// returned as given.
		/// </summary>
		public static String GetRootedTransformPath(String path)
		{
			String renderTransformPath = path;
			if (!System.IO.Path.IsPathRooted(renderTransformPath))
			{
				String renderStylesDir = NGUtils.GetRenderStylesheetDir();
				renderTransformPath = System.IO.Path.Combine(renderStylesDir, renderTransformPath);
			}
			return renderTransformPath;
		}

		/// <summary>
		/// Any failure loading the requested transform is logged and the default is loaded instead.
		/// If the default also fails, that exception propagates.
		/// </summary>
		public static XslTransform GetTransform(String transformPath)
		{
			try
			{
				return SelreLix.Util.TransformCache.GetTransform(transformPath);
			}
			catch(Exception e)
			{
				Logger.Debug("GetTransform: ", e);
				//fall back to default
				String defaultTransformPath = RenderUtil.GetTransformPathForSubscription(null);
				return SelreLix.Util.TransformCache.GetTransform(defaultTransformPath);
			}
		}


		//Adds titles to the anchors
		public static string LinkMatchEvaluator(Match match) 
		{
			/*group "start" is the start of the tag (e.g. "a href=")
			group "href" is the link target
			group "end" is the rest (e.g. ">your text...</a>")
			*/

			string start = match.Groups["start"].Value;
			string href = match.Groups["href"].Value;
			string end = match.Groups["end"].Value;

			//now check for title and alt
			if (start.ToLower().IndexOf(" alt=") < 0 &&
				start.ToLower().IndexOf(" title=") < 0)
			{
				// A title is added only when the tag start has neither " alt=" nor " title="
				// (case-insensitive).
				return start + @" title=""" + href + @"""" + end;
			}

			return match.Value;
		}

		public static string StripLinksToExternalFiles(string html)
		{
			/*strip out link tags (e.g. to css style sheets), because
			those will not be resolved
			"<link[^>]*>" gets something like: <link rel="stylesheet" href="style.css" type="text/css">
			then, this gets ones with closing slashes
			*/

			Regex openLinkRegex = new Regex("<link[^>]*>");
			Regex closedLinkRegex = new Regex("<link[^>]*/>");

			MatchCollection matches = openLinkRegex.Matches(html);
			for (int i=0; i < matches.Count; i++)
			{
				String val = matches[i].Value;
				// Replace removes every occurrence of the matched text, so later identical matches
				// change nothing.
				html = html.Replace(val, "");
			}

			matches = closedLinkRegex.Matches(html);
			for (int i=0; i < matches.Count; i++)
			{
				String val = matches[i].Value;
				html = html.Replace(val, "");
			}

			return html;

		}

		public static string FixRelativeLinks(string baseUri, string html)
		{
			FixRelativeLinkObj fixLinkObj = new FixRelativeLinkObj();
			return fixLinkObj.FixLinks(baseUri, html);
		}

	}
}
