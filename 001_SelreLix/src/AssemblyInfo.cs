using System.Resources;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: NeutralResourcesLanguageAttribute("en-US")]

//
// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//
[assembly: AssemblyTitle(BuildInfo.BuildType + " " + BuildInfo.Configuration)]
#if DEBUG
#if !COMTEST
#if INTERNAL
[assembly: AssemblyDescription("GarbeBex Inbox DEBUG INTERNAL " + BuildInfo.VersionString)]
#else
[assembly: AssemblyDescription("GarbeBex Inbox DEBUG " + BuildInfo.VersionString)]
#endif
#else
#if INTERNAL
[assembly: AssemblyDescription("COM " + BuildInfo.Configuration + " " + BuildInfo.VersionString)]
#else
[assembly: AssemblyDescription("COM " + BuildInfo.Configuration + " " + BuildInfo.VersionString)]
#endif
#endif
#else
#if INTERNAL
[assembly: AssemblyDescription("GarbeBex Inbox " + BuildInfo.VersionString)]
#else
[assembly: AssemblyDescription("GarbeBex Inbox " + BuildInfo.VersionString)]
#endif
#endif
[assembly: ComVisible(false)]

//
// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
#if COMTEST
[assembly: BuildInfo(3, 0, 5)]
#else
[assembly: BuildInfo(3, 0, 5)]
#endif
[assembly: AssemblyVersion(BuildInfo.VersionString)]
