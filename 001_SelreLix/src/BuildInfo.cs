using System;

/// <summary>
/// The product build: version, kind and configuration, used by AssemblyInfo.cs.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class BuildInfo : Attribute
{
	public const string VersionString = "3.0.5";
	public const string BuildType = "GarbeBex Inbox";
#if DEBUG
	public const string Configuration = "Debug";
#else
	public const string Configuration = "Release";
#endif

	public BuildInfo(int major, int minor, int build)
	{
	}
}
