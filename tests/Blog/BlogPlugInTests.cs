/*
 * Drives the blog plug-in end to end, against an in-process blog server and through its Blog
 * Manager window. Both tests point XDG_CONFIG_HOME at a random temporary directory and save
 * configurations there through BlogConfigurations. In finally, each restores the variable and
 * deletes the directory. A WinForms timer answers the modal windows the code under test opens by
 * scanning Application.OpenForms every 50 ms. Config builds the configuration shape both tests
 * use, and Private reads non-public fields to reach controls the forms don't expose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using BlogServer;
using QuabeRex;
using Xunit;

namespace SelreLix.Tests.Blog
{
	// 003's plug-in posting an item, as 001 hands it over, to two blogs of its configuration store.
	public class BlogPlugInTests
	{
		[Fact]
		public void BlogItemPostsOnceToEachChosenBlog()
		{
			// Binding port 0 lets the system pick a free loopback port; the listener stops at once
			// so the blog server can take that port.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			// The account entry matches the user and password that Config writes, and names the
			// blogs Alpha and Beta, read below as Blogs[0] and Blogs[1].
			Server server = new Server(port, new[] { "alice:secret:Alpha,Beta" });
			server.Start();
			string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
			try
			{
				BlogServer.Blog alpha = server.Blogs[0], beta = server.Blogs[1];
				beta.Categories.Add(new Category { Id = "99", Name = "Travel" });
				BlogConfigurations configs = new BlogConfigurations();
				configs.AddConfiguration(Config("Alpha", alpha.Id, BlogTypeEnum.BloggerAPI, server.Url + "xmlrpc"));
				configs.AddConfiguration(Config("Beta", beta.Id, BlogTypeEnum.MetaWeblogAPI, server.Url + "xmlrpc"));
				configs.Save();

				// The fragment as 001's PostToWeblog.GetRssFragment builds it.
				XmlDocument rss = new XmlDocument();
				rss.LoadXml("<rss version=\"2.0\"><channel><title>channelTitle</title><link>channelLink</link><description>channelDescription</description>"
					+ "<item><title>Fish &amp; chips</title><description>&lt;p&gt;Hot&lt;/p&gt;</description><category>General</category><category>Travel</category>"
					+ "<source url=\"http://127.0.0.1/post\">Feed</source></item></channel></rss>");

				// The blog selection dialog is accepted as it opens; any other window of the plug-in (an error) is recorded and closed.
				List<string> others = new List<string>();
				Timer timer = new Timer { Interval = 50 };
				timer.Tick += delegate
				{
					// OpenForms is copied first, because closing a form while enumerating the live
					// collection would change it.
					foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
						if (f is SelectBlogsToPostToDialog)
							f.DialogResult = DialogResult.OK;
						else if (f.GetType().Namespace == "QuabeRex" || f.GetType().Name == "MessageBoxForm")
						{
							others.Add(f.GetType().Name + " " + f.Text);
							f.Close();
						}
				};
				timer.Start();
				// The timer keeps ticking during this call, since a modal dialog runs its own
				// message loop on this same thread.
				new ZenveViaBlogExt().BlogItem(rss, false);
				timer.Stop();

				Assert.Empty(others);
				Post a = alpha.Posts.Single(), b = beta.Posts.Single();
				// The fragment's entity-escaped text arrives decoded: "Fish &amp; chips" becomes
				// "Fish & chips" and "&lt;p&gt;Hot&lt;/p&gt;" becomes "<p>Hot</p>".
				Assert.Equal(new[] { "Fish & chips", "<p>Hot</p>" }, new[] { a.Title, a.Body });
				// Only Beta, posted over MetaWeblog, is checked for the fragment's categories,
				// General then Travel; Travel was added to its server-side categories above.
				Assert.Equal(new[] { "Fish & chips", "<p>Hot</p>", "General", "Travel" }, new[] { b.Title, b.Body }.Concat(b.Categories));
				Assert.True(a.Publish && b.Publish);
			}
			finally
			{
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
				server.Stop();
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// Reads a non-public instance field, declared on type, from the object of.
		/// </summary>
		static object Private(Type type, string name, object of)
		{
			return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(of);
		}

		/// <summary>Blog Manager's Import of a saved file that holds no blogs: the blogs listed before, and the details of the one selected, go.</summary>
		[Fact]
		public void BlogManager_ImportOfAFileWithNoBlogsEmptiesTheList()
		{
			string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
			try
			{
				BlogConfigurations configs = new BlogConfigurations();
				configs.AddConfiguration(Config("Alpha", "1", BlogTypeEnum.MetaWeblogAPI, "http://127.0.0.1:1/xmlrpc"));
				configs.Save();
				string none = Path.Combine(dir, "none.xml");
				new BlogConfigurations().Save(none);
				using (ConfigurationManager manager = new ConfigurationManager(new ZenveViaBlogExt()))
				using (Timer timer = new Timer { Interval = 50 })
				{
					manager.Show();
					ListView list = (ListView)manager.Controls.Find("lvConfigs", true)[0];
					TextBox alias = (TextBox)manager.Controls.Find("txtBlogAlias", true)[0];
					// Selecting the row fills the details pane, and the alias check shows the
					// selection took before the import has to clear it.
					list.Items[0].Selected = true;
					Assert.Equal("Alpha", alias.Text);
					// The replace question is answered Yes; the file dialog is given the file and opens it.
					OpenFileDialog open = (OpenFileDialog)Private(typeof(ConfigurationManager), "dlgOpenFile", manager);
					timer.Tick += delegate
					{
						foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
							if (f.GetType().Name == "MessageBoxForm")
								f.DialogResult = DialogResult.Yes;
							else if (f.Visible && f.GetType().Name == "DialogForm")
							{
								((ComboBox)Private(typeof(FileDialog), "fileNameComboBox", open)).Text = none;
								((Button)Private(typeof(FileDialog), "openSaveButton", open)).PerformClick();
							}
					};
					timer.Start();
					((MenuItem)Private(typeof(ConfigurationManager), "miImport", manager)).PerformClick();
					// After the import, neither the list row nor the previously selected blog's
					// alias remains, and the alias box is disabled.
					Assert.Equal(0, list.Items.Count);
					Assert.Equal("", alias.Text);
					Assert.False(alias.Enabled);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// Both configurations share the credentials the server was started with, so only alias,
		/// blog id, API type and posting address differ between them.
		/// </summary>
		static BlogConfigInfo Config(string alias, string id, BlogTypeEnum type, string url)
		{
			BlogConfigInfo c = new BlogConfigInfo { BlogAlias = alias, BlogID = id, BlogType = type, PostingUrl = url, Username = "alice", Password = "secret" };
			c.PostByDefault = true;
			c.PublishByDefault = PublishTypeEnum.Always;
			c.Categories = new[] { new BlogConfigInfo.CategoryInfo("General", true), new BlogConfigInfo.CategoryInfo("Travel", false) };
			return c;
		}
	}
}
