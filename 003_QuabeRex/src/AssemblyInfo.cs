using System.Reflection;

[assembly: AssemblyTitle("QuabeRex")]
[assembly: AssemblyVersion("1.0.0.0")]
