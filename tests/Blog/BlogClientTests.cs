/*
 * Each test gets a fresh BlogServer on its own port with two users, alice owning blogs Alpha and
 * Beta, and drives the clients at its XML-RPC and Atom endpoints. Results are checked against the
 * server's own Blogs, Posts and Categories, so each field is seen on both sides of the wire. That
 * covers escaping, non-ASCII text, dates, categories and the publish flag, as well as the XML-RPC
 * fault or HTTP 401 a wrong password brings.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BlogServer;
using Xunit;
using ZenveVia;

namespace SelreLix.Tests.Blog
{
	// 002's XML-RPC and Atom clients against the BlogServer stand-in, started in-process on a free port.
	public class BlogClientTests : IDisposable
	{
		readonly Server server;
		readonly string xmlrpc;

		public BlogClientTests()
		{
			// Port 0 lets the system choose a free port, which is released again for the server to
			// bind.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			server = new Server(port, new[] { "alice:secret:Alpha,Beta", "bob:pw" });
			server.Start();
			xmlrpc = server.Url + "xmlrpc";
		}

		public void Dispose() { server.Stop(); }

		[Fact]
		public void XmlRpcValuesRoundTrip()
		{
			BloggerBlogInfo[] blogs = BloggerAPI.GetUserBlogs(xmlrpc, "alice", "secret", null, null);
			Assert.Equal(new[] { "Alpha", "Beta" }, blogs.Select(b => b.BlogName));
			BlogServer.Blog beta = server.Blogs[1];
			// Blog ids made by the server come back unchanged, in the same order as its Blogs
			// list.
			Assert.Equal(beta.Id, blogs[1].BlogID);

			MetaWeblogPost post = new MetaWeblogPost();
			// The ampersand and angle brackets in the title, and the ä in a category, must survive
			// XML-RPC encoding.
			post.Title = "Fish & <chips>";
			post.Description = "<p>body</p>";
			post.Categories = new[] { "General", "Näws" };
			post.DateCreated = new DateTime(2024, 5, 6, 13, 4, 5);
			string id = MetaWeblogAPI.NewPost(xmlrpc, beta.Id, "alice", "secret", post, false, false);
			Post stored = beta.Posts.Single();
			Assert.Equal(id, stored.Id);
			Assert.Equal(post.DateCreated, stored.Created);
			Assert.Equal(post.Categories, stored.Categories);
			Assert.Equal(new[] { post.Title, post.Description }, new[] { stored.Title, stored.Body });
			Assert.False(stored.Publish);

			// With BloggerAPI the title travels inside the content as a title element, and the
			// server splits it from the body.
			BloggerAPI.NewPost(xmlrpc, beta.Id, "alice", "secret", "<title>T</title><p>b</p>", true, null, null);
			Assert.Equal(new[] { "T", "<p>b</p>" }, new[] { beta.Posts[1].Title, beta.Posts[1].Body });
			Assert.True(beta.Posts[1].Publish);

			MetaWeblogCategory[] cats = MetaWeblogAPI.GetCategories(xmlrpc, beta.Id, "alice", "secret");
			Assert.Equal(beta.Categories.Select(c => c.Id + "/" + c.Name), cats.Select(c => c.ID + "/" + c.Name));
		}

		[Fact]
		public void WrongPasswordIsAFault()
		{
			XmlRpcFaultException ex = Assert.Throws<XmlRpcFaultException>(() => BloggerAPI.GetUserBlogs(xmlrpc, "alice", "nope", null, null));
			Assert.Equal("Wrong user name or password", ex.FaultString);
		}

		// 003's BlogItem posts with word booleans first and, on any error, again with 0/1.
		[Fact]
		public void WordBooleanIsRejectedAndRetriedOnce()
		{
			BlogServer.Blog alpha = server.Blogs[0];
			MetaWeblogPost post = new MetaWeblogPost();
			post.Title = "t";
			StringWriter request = new StringWriter(), response = new StringWriter();
			Assert.Throws<XmlRpcFaultException>(() => MetaWeblogAPI.NewPost(xmlrpc, alpha.Id, "alice", "secret", post, true, true, request, response));
			// The first call's request carries the word boolean, which the server answers with an
			// XML-RPC fault, so nothing is stored.
			Assert.Contains("<boolean>True</boolean>", request.ToString());
			Assert.Empty(alpha.Posts);
			// With the last flag false, the same post goes through and is stored as published.
			MetaWeblogAPI.NewPost(xmlrpc, alpha.Id, "alice", "secret", post, true, false, request, response);
			Assert.True(alpha.Posts.Single().Publish);
		}

		[Fact]
		public void AtomPostsWithCategories()
		{
			BlogInfo[] blogs = AtomAPI.GetBlogs(server.Url + "atom", "alice", "secret", true);
			Assert.Equal(new[] { "Alpha", "Beta" }, blogs.Select(b => b.Name));
			BlogServer.Blog beta = server.Blogs[1];
			// A category added on the server side is listed by the next GetCategories call.
			beta.Categories.Add(new Category { Id = "99", Name = "Travel" });
			StringWriter response = new StringWriter();
			Assert.Equal(new[] { "General", "Travel" }, AtomAPI.GetCategories(blogs[1].CategoryUrl, "alice", "secret", true, response));
			Assert.Contains("Travel", response.ToString());

			string id = AtomAPI.PostToWeblog(blogs[1].PostUrl, "alice", "secret", "A & B", new[] { "Travel" }, "<p>x</p>", false, false, new StringWriter(), response);
			Post stored = beta.Posts.Single();
			Assert.Equal(new[] { id, "A & B", "<p>x</p>", "Travel" }, new[] { stored.Id, stored.Title, stored.Body, stored.Categories.Single() });
			Assert.False(stored.Publish);

			WebException ex = Assert.Throws<WebException>(() => AtomAPI.GetBlogs(server.Url + "atom", "alice", "nope", true));
			Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)ex.Response).StatusCode);
		}
	}
}
