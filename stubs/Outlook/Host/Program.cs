// Stands in for Outlook.exe's start: it creates the Application, loads the add-in assembly named
// on the command line, creates its SelreLix.Connect and connects it (OnConnection with its
// COMAddIn, kept in Application.COMAddIns; OnStartupComplete), shows one Explorer window, and on
// close calls OnBeginShutdown and OnDisconnection and writes the stores.
using System;
using System.Reflection;
using Extensibility;
using Microsoft.Office.Core;
using WinForms = System.Windows.Forms;

// The tests play the host's part: they open its windows and press its buttons.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SelreLix.Tests")]

namespace Microsoft.Office.Interop.Outlook.Host
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			WinForms.Application.EnableVisualStyles();
			Tray.Init();
			Application app = new Application();
			Explorer explorer = Application.AllExplorers.Open(app.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
			ExplorerForm form = new ExplorerForm(explorer);
			IDTExtensibility2 addIn = null;
			Array custom = new object[0];
			if (args.Length > 0)
			{
				// The add-in's own dependencies are found in its folder, as the host's loader probes there.
				string addInDir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(args[0]));
				AppDomain.CurrentDomain.AssemblyResolve += delegate(object s, ResolveEventArgs e)
				{
					string file = System.IO.Path.Combine(addInDir, new AssemblyName(e.Name).Name + ".dll");
					return System.IO.File.Exists(file) ? Assembly.LoadFrom(file) : null;
				};
				Type t = Assembly.LoadFrom(args[0]).GetType("SelreLix.Connect");
				if (t == null)
					Console.Error.WriteLine("{0} has no class SelreLix.Connect; no add-in loaded.", args[0]);
				else
					try
					{
						addIn = (IDTExtensibility2)Activator.CreateInstance(t);
						COMAddIn comAddIn = new COMAddIn { ProgId = t.FullName };
						Application.AllAddIns.List.Add(comAddIn);
						addIn.OnConnection(app, ext_ConnectMode.ext_cm_Startup, comAddIn, ref custom);
						addIn.OnStartupComplete(ref custom);
					}
					catch (Exception e)
					{
						// As Outlook does, an add-in that fails to start is left out.
						Console.Error.WriteLine("The add-in failed to start: " + e);
						addIn = null;
					}
			}
			Application.RaiseStartup();
			WinForms.Application.Run(form);
			Application.RaiseQuit();
			if (addIn != null)
			{
				addIn.OnBeginShutdown(ref custom);
				addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			}
			NameSpace.Current.SaveAll();
			return 0;
		}
	}
}
