namespace SelreLix
{
	/// <summary>
	/// One registered extension: the assembly file and the type that implements IGarbeBexExtension.
	/// </summary>
	public class ExtensionConfig
	{
		private string assemblyPath;
		private string typeName;

		public ExtensionConfig(string assemblyPath, string typeName)
		{
			this.assemblyPath = assemblyPath;
			this.typeName = typeName;
		}

		public string AssemblyPath
		{
			get { return assemblyPath; }
		}

		public string TypeName
		{
			get { return typeName; }
		}
	}
}
