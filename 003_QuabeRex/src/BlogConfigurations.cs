using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;

namespace QuabeRex
{
	/// <summary>
	/// The configured blogs, kept as XML in the user's application data folder
	/// (GarbeBex\ZenveVia\ZenveViaConfig.xml); Load(file)/Save(file) import and export the same format.
	/// </summary>
	public class BlogConfigurations
	{
		private ArrayList allBlogConfigs = new ArrayList();
		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(BlogConfigInfo[]), new XmlRootAttribute("BlogConfigurations"));

		public BlogConfigurations()
		{
		}

		public ArrayList AllBlogConfigs
		{
			get { return allBlogConfigs; }
		}

		private static string ConfigFile
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarbeBex", "ZenveVia", "ZenveViaConfig.xml"); }
		}

		/// <summary>
		/// Adds the stored blogs; none are stored before the first Save.
		/// </summary>
		public void Load()
		{
			if (File.Exists(ConfigFile))
				Load(ConfigFile);
		}

		public void Load(string file)
		{
			using (StreamReader reader = new StreamReader(file))
				allBlogConfigs.AddRange((BlogConfigInfo[])serializer.Deserialize(reader));
		}

		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
			Save(ConfigFile);
		}

		public void Save(string file)
		{
			using (StreamWriter writer = new StreamWriter(file))
				serializer.Serialize(writer, (BlogConfigInfo[])allBlogConfigs.ToArray(typeof(BlogConfigInfo)));
		}

		/// <summary>
		/// False when a blog with the same alias is already there.
		/// </summary>
		public bool AddConfiguration(BlogConfigInfo blogConfig)
		{
			if (AliasExists(blogConfig.BlogAlias))
				return false;
			allBlogConfigs.Add(blogConfig);
			return true;
		}

		public void RemoveConfig(BlogConfigInfo blogConfig)
		{
			allBlogConfigs.Remove(blogConfig);
		}

		public void Clear()
		{
			allBlogConfigs.Clear();
		}

		public bool AliasExists(string alias)
		{
			foreach (BlogConfigInfo blogConfig in allBlogConfigs)
				if (blogConfig.BlogAlias == alias)
					return true;
			return false;
		}
	}
}
