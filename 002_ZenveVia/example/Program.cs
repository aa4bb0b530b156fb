/*
 * Command-line example that signs in to an XML-RPC blog host using the URL, user and password
 * arguments. It takes the first blog the Blogger call returns and fetches that blog's MetaWeblog
 * categories. It then posts one item, filed under the first category when there is one. Finally it
 * reads the categories again and prints each id and name. Exit code 0 means posted, 1 means no
 * blogs or an XML-RPC fault, and 2 means too few arguments.
 */
using System;
using ZenveVia;

namespace ZenveViaExample
{
	/// <summary>
	/// Posts one item to the user's first blog on a MetaWeblog host, then lists that blog's categories.
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine("usage: ZenveViaExample.exe XMLRPC_URL USER PASSWORD [TITLE]");
				return 2;
			}
			string url = args[0], user = args[1], password = args[2];
			try
			{
				BloggerBlogInfo[] blogs = BloggerAPI.GetUserBlogs(url, user, password, null, null);
				if (blogs.Length == 0)
				{
					Console.Error.WriteLine("No blogs were found");
					return 1;
				}
				BloggerBlogInfo blog = blogs[0];
				MetaWeblogCategory[] categories = MetaWeblogAPI.GetCategories(url, blog.BlogID, user, password);
				MetaWeblogPost post = new MetaWeblogPost();
				post.Title = args.Length > 3 ? args[3] : "Hello from ZenveVia";
				post.Description = "<p>Posted by the ZenveVia example.</p>";
				// Only the first category's name is sent; a blog with no categories gets an empty
				// array, not null.
				post.Categories = categories.Length > 0 ? new string[] { categories[0].Name } : new string[0];
				post.DateCreated = DateTime.Now;
				string postId = MetaWeblogAPI.NewPost(url, blog.BlogID, user, password, post, true, false);
				Console.WriteLine("Posted \"" + post.Title + "\" as post " + postId + " to blog " + blog.BlogID + " \"" + blog.BlogName + "\" (" + blog.Url + ")");
				Console.WriteLine("Categories:");
				foreach (MetaWeblogCategory category in MetaWeblogAPI.GetCategories(url, blog.BlogID, user, password))
					Console.WriteLine("  " + category.ID + "\t" + category.Name);
				return 0;
			}
			catch (XmlRpcFaultException ex)
			{
				Console.Error.WriteLine("Fault " + ex.FaultCode + ": " + ex.FaultString);
				return 1;
			}
		}
	}
}
